/*
 * Action task that advances a shared breadcrumb path to the next point where the path changes and
 * exposes that node's position as Target. OnUpdate fails when no path is set. Otherwise
 * GetNextPointOnPath asks PathFinder.FindNextChangeInPath for the next crumb, and on success the
 * path variable is replaced by that crumb, so the next tick continues from there.
 * BT_FindPathToNode writes a fresh path into CurrentNodePath after each new search. In
 * path-finding debug mode the task also enlarges the current node's debug marker and draws the
 * remaining path with a LineRenderer.
 */
using UnityEngine;
using System;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

public class BT_FindNextDestinationOnPath : BehaviorDesigner.Runtime.Tasks.Action
{
    public SharedNavMeshBreadCrumb CurrentNodePath;
    public Vector2 Target;

    LordeNorPlayerMachineWithStates characterMachine;
    private GameObject character;
    private PlayerCharacterAIHelper AIHelper;

    private NodeDebugger DebugNode;

    public string LastFailMessage;


    private LineRenderer lr;

    public BT_FindNextDestinationOnPath()
    {
        
    }

    public override void OnAwake()
    {
        character = gameObject;
        characterMachine = gameObject.GetComponent<LordeNorPlayerMachineWithStates>();
        AIHelper = gameObject.GetComponent<PlayerCharacterAIHelper>();

        // The renderer is fetched or added only if debug mode is on at awake; otherwise lr stays
        // null and nothing is drawn later.
        if(GlobalAIHelper.Instance.IsDebugPathFindingMode)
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
        if(CurrentNodePath.Value == null)
        {
            LastFailMessage = "Current path [input] is not set.";
            return TaskStatus.Failure;
        }

        NavMeshBreadCrumb nextCrumb = GetNextPointOnPath();

        if(nextCrumb!=null)
        {
            // Assigning the crumb itself goes through the shared type's implicit conversion, so
            // the field's reference is replaced rather than Value being set on the shared instance
            // it held.
            CurrentNodePath = nextCrumb;
            Target = nextCrumb.position.NavMeshNode.Position;
            return TaskStatus.Success;
        }

        Target = Vector2.zero;
        LastFailMessage = "There is no next waypoint on the input path.";
        return TaskStatus.Failure;
    }

    public NavMeshBreadCrumb GetNextPointOnPath()
    {
        NavMeshBreadCrumb currentCrumb = CurrentNodePath.Value;
        if(currentCrumb!=null)
        {
            currentCrumb = PathFinder.FindNextChangeInPath(currentCrumb);

            if (GlobalAIHelper.Instance.IsDebugPathFindingMode && lr != null)
            {
                if(currentCrumb!=null)
                {
                    // Shrinks the previously highlighted marker back to scale 2 before
                    // highlighting the new node at scale 4.
                    if(DebugNode !=null)
                    {
                        DebugNode.gameObject.transform.localScale = new Vector3(2f, 2f, 2f);
                    }
                    if (currentCrumb.position.NavMeshNode.DebugNode != null)
                    {
                        DebugNode = currentCrumb.position.NavMeshNode.DebugNode;
                        DebugNode.gameObject.transform.localScale = new Vector3(4f, 4f, 4f);
                    }

                    int pointIndex = 0;
                    // Reserves 100 points up front. positionCount is later trimmed to the number
                    // of crumbs actually walked.
                    lr.positionCount = 100;
                    lr.startWidth = .5f;
                    lr.endWidth = .5f;
                    lr.startColor = Color.yellow;
                    NavMeshBreadCrumb crumb = currentCrumb;
                    // Follows the next links from the current crumb to the end of the chain,
                    // converting each grid position to world space.
                    while (crumb != null)
                    {
                        lr.SetPosition(pointIndex, NavMeshGrid.GridToWorld(crumb.position, GameController.AILevelHelperInstance.NavMeshGrid));
                        crumb = crumb.next;
                        pointIndex++;
                    }

                    lr.positionCount = pointIndex;
                }
            }
        }

        return currentCrumb;
    }

}
