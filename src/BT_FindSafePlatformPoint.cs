/*
 * Conditional task that finds the platform nav-mesh node nearest the character and writes that
 * node's position into Target. It checks every cell of the level's NavMeshGrid and skips nodes not
 * marked as platform nodes. When the grid has no platform node, the task fails and leaves Target
 * unchanged.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

public class BT_FindSafePlatformPoint : BehaviorDesigner.Runtime.Tasks.Conditional
{
    public SharedVector2 Target;

    LordeNorPlayerMachineWithStates characterMachine;
    private GameObject character;
    private PlayerCharacterAIHelper AIHelper;

    public BT_FindSafePlatformPoint()
    {

    }

    public override void OnAwake()
    {
        character = gameObject;
        characterMachine = gameObject.GetComponent<LordeNorPlayerMachineWithStates>();
        AIHelper = gameObject.GetComponent<PlayerCharacterAIHelper>();
    }

    public override TaskStatus OnUpdate()
    {
        NavMeshNode closestNode= GetClosestPlatformPoint();

        if(closestNode != null)
        {
            Target.Value = closestNode.Position;
            return TaskStatus.Success;
        }

        return TaskStatus.Failure;
    }

    private NavMeshNode GetClosestPlatformPoint()
    {
        NavMeshNode closestNode = null;
        float smallestDist = float.PositiveInfinity;
        Vector2 Pos = transform.position;

        NavMeshNode node;
        // Reads the grid from the level helper on GameController, not from the blackboard's
        // NavGrid.
        NavMeshNode[,] allNodes = GameController.AILevelHelperInstance.NavMeshGrid.Nodes;
        int xLength = allNodes.GetLength(0);
        int yLength = allNodes.GetLength(1);

        for (int xx=0;xx< xLength; xx++)
        {
            for (int yy = 0; yy < yLength; yy++)
            {
                node = allNodes[xx, yy];
                // Every cell is dereferenced, so the grid must contain no null entries.
                if (!node.IsPlatformNode)
                {
                    continue;
                }

                float tempDist = Vector2.Distance(node.Position, Pos);
                // Strict comparison keeps the first of several equally distant nodes in x-then-y
                // scan order.
                if (tempDist < smallestDist)
                {
                    smallestDist = tempDist;
                    closestNode = node;
                }
            }
        }


        return closestNode;
    }

}
