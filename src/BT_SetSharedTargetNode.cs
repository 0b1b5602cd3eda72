/*
 * Action task that picks the least dangerous nav-mesh node on the blackboard's grid and writes
 * that node's position to TargetPoint. ChooseLocationToMoveTo scans every node not flagged bad. It
 * scores each node by the larger of its level danger and its move-derived danger, each with up to
 * 0.25 of random noise added, and keeps the lowest score.
 */
using UnityEngine;
using System;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

public class BT_SetSharedTargetNode: BehaviorDesigner.Runtime.Tasks.Action
{
    public SharedVector2 TargetPoint;

    LordeNorPlayerMachineWithStates characterMachine;
    private GameObject thischaracter;
    private PlayerCharacterAIHelper AIHelper;

    public string LastFailMessage;

    public BT_SetSharedTargetNode()
    {
        
    }

    public override void OnAwake()
    {
        thischaracter = gameObject;
        characterMachine = gameObject.GetComponent<LordeNorPlayerMachineWithStates>();
        AIHelper = gameObject.GetComponent<PlayerCharacterAIHelper>();
    }

    public override TaskStatus OnUpdate()
    {
        NavMeshNode chosenNode = ChooseLocationToMoveTo();

        if(chosenNode!=null)
        {
            TargetPoint.Value = chosenNode.Position;
            return TaskStatus.Success;
        }

        TargetPoint.Value = Vector2.zero;
        LastFailMessage = "No location found";
        return TaskStatus.Failure;
    }


    public NavMeshNode ChooseLocationToMoveTo()
    {
        NavMeshNode currentBest = null;
        // float.MaxValue lets any finite score win. If every node is bad, null is returned and the
        // task fails.
        float currentDanger = float.MaxValue;
        float nodeDanger = 0;

        NavMeshNode node;
        NavMeshNode[,] allNodes = AIHelper.Blackboard.NavGrid.Nodes;

        int xLength = allNodes.GetLength(0);
        int yLength = allNodes.GetLength(1);

        for (int xx = 0; xx < xLength; xx++)
        {
            for (int yy = 0; yy < yLength; yy++)
            {
                node = allNodes[xx, yy];
                if (node.BadNode)
                    continue;

                // Noise varies the pick between ticks. For example, dangers 0.1 and 0.3 with rolls
                // 0.2 and 0.05 score max(0.3, 0.35) = 0.35.
                nodeDanger = Mathf.Max(node.NodeDangerValue + UnityEngine.Random.Range(0f, .25f), node.NodeDangerValueFromMoves + UnityEngine.Random.Range(0f, .25f));

                if (nodeDanger < currentDanger)
                {
                    currentBest = node;
                    currentDanger = nodeDanger;
                }

            }
        }

        return currentBest;
    }


}
