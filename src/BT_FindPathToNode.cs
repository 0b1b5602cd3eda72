/*
 * Conditional task that runs a grid path search from the character's current nav-mesh node to the
 * node under TargetPoint and stores the resulting breadcrumb chain in PathToNode. On success it
 * also hands the path to the linked BT_FindNextDestinationOnPath task, so that task starts
 * stepping along the new route. On failure it clears both. The start node comes from the
 * blackboard, so AIBlackboard.UpdateNavMeshInfo must have run before a current node exists.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

public class BT_FindPathToNode : BehaviorDesigner.Runtime.Tasks.Conditional
{
    public SharedVector2 TargetPoint;
    public SharedNavMeshBreadCrumb PathToNode;

    public BT_FindNextDestinationOnPath NodesToNotifyOfPathChange;

    LordeNorPlayerMachineWithStates characterMachine;
    private GameObject character;
    private PlayerCharacterAIHelper AIHelper;

    private NodeDebugger DebugNode;

    public string LastFailMessage;

    private LineRenderer lr;

    public BT_FindPathToNode()
    {

    }
    public override void OnAwake()
    {
        character = gameObject;
        characterMachine = gameObject.GetComponent<LordeNorPlayerMachineWithStates>();
        AIHelper = gameObject.GetComponent<PlayerCharacterAIHelper>();

        if (GlobalAIHelper.Instance.IsDebugPathFindingMode)
        {
            lr = gameObject.GetComponent<LineRenderer>();
            if (lr == null)
            {
                lr = gameObject.AddComponent<LineRenderer>();
            }
        }
    }

    public override TaskStatus OnUpdate()
    {
        // Cleared first so that a failed search never leaves the previous path visible.
        PathToNode.Value = null;

        NavMeshBreadCrumb finalpath = GetPath();

        if(finalpath !=null)
        {
            PathToNode.Value = finalpath;
            // Goes through the shared type's implicit conversion, which replaces the linked task's
            // variable reference instead of setting its Value.
            NodesToNotifyOfPathChange.CurrentNodePath = finalpath;
            return TaskStatus.Success;
        }

        PathToNode.Value = null;
        NodesToNotifyOfPathChange.CurrentNodePath.Value = null;
        LastFailMessage = "Unable to find a valid path.";
        return TaskStatus.Failure;
    }

    public NavMeshBreadCrumb GetPath()
    {
        // A zero TargetPoint is the "no target" value written by the target-picking tasks, so no
        // search is attempted.
        if(TargetPoint.Value == Vector2.zero)
        {
            return null;
        }

        NavMeshNode desiredNode = GameController.AILevelHelperInstance.NavMeshGrid.WorldToGrid(TargetPoint.Value);
        if (desiredNode == null)
        {
            LastFailMessage = "Unable to find a grid point for the Target [input] world point.";
            return null;
        }

        NavMeshNode startingNode = AIHelper.Blackboard.GetCurrentNode();

        NavMeshBreadCrumb finalpath = null;

        // desiredNode cannot be null at this point. A null start node, meaning the character is
        // not yet on the grid, yields no path.
        if (desiredNode != null && startingNode != null)
        {
            finalpath = PathFinder.FindPath(GameController.AILevelHelperInstance.NavMeshGrid, startingNode, desiredNode, AIHelper);
        }

        return finalpath;
    }

}
