/*
 * Behavior tree action that steers the character toward the point chosen by a
 * BT_FindNextDestinationOnPath task, pressing jump and left/right inputs each update. OnStart
 * copies that point and looks up its grid node. OnUpdate tracks distance from the blackboard's
 * current node. It succeeds on arrival while facing the target, or after one press toward a wall
 * flagged on the target node. It fails when there is no target or after too many updates that do
 * not get closer.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

public class BT_ActionMoveTowards : Action
{
    public BT_FindNextDestinationOnPath aquireTask;
    public SharedFloat AcceptableDistanceToTarget = 5f;
    private Vector2 LocalTarget;

    LordeNorPlayerMachineWithStates playerMachine;
    NavMeshNode TargetLevelNode = null;

    float DistanceAtStart = 0;
    float DistanceOnLastUpdate = 0;

    int NumberOfTimesDegredation = 0;
    public int MaxNumberOfDegredationIterations = 10;
    public string LastFailMessage;
    public override void OnAwake()
    {
        playerMachine = GetComponent<LordeNorPlayerMachineWithStates>();
    }

    public override void OnStart()
    {
        NumberOfTimesDegredation = 0;
        // Starting at the largest distance keeps the first update from counting as a failure to
        // get closer.
        DistanceOnLastUpdate = float.MaxValue;
        DistanceAtStart = float.MaxValue;
        LocalTarget = Vector2.zero;
        TargetLevelNode = null;

        // Vector2.zero marks an unset target. In that case LocalTarget stays zero and
        // DistanceAtStart stays at MaxValue, so OnUpdate fails on the first update that has a
        // current node.
        if (aquireTask.Target != Vector2.zero)
        {
            LocalTarget = aquireTask.Target;
            DistanceAtStart = Vector2.Distance(transform.position, aquireTask.Target);

            TargetLevelNode = GameController.AILevelHelperInstance.NavMeshGrid.WorldToGrid(LocalTarget);

        }

    }
    NavMeshNode currentNode = null;
    public override TaskStatus OnUpdate()
    {
        currentNode = playerMachine.AIHelper.Blackboard.GetCurrentNode();
        
        if(currentNode == null)
            return TaskStatus.Running;

        playerMachine.ClearInputBuffer();
        playerMachine.ClearInputChargingBuffer();

        if (LocalTarget == Vector2.zero)
        {
            LastFailMessage = "No target [input] is set.";
            return TaskStatus.Failure;
        }

        if(DistanceAtStart == float.MaxValue)
        {
            LastFailMessage = "Unable to compute distance. Likely target value is not set.";
            return TaskStatus.Failure;
        }

        float CurrentDistance = Vector2.Distance(currentNode.Position, LocalTarget);

        // The counter only grows during a run and only OnStart resets it, so non-improving updates
        // are counted in total, not in a row. With MaxNumberOfDegredationIterations at 10, eleven
        // such updates raise it to 11 and the twelfth fails.
        if(CurrentDistance >= DistanceOnLastUpdate)
        {//failed to get closer to last position
            if (NumberOfTimesDegredation > MaxNumberOfDegredationIterations)
            {
                //we are retrying too often, die
                return TaskStatus.Failure;
            }

            NumberOfTimesDegredation++;
        }
        DistanceOnLastUpdate = CurrentDistance;

        bool RandomJump = true;
        // True on a 25% roll, or whenever the current node's danger exceeds the platform danger
        // maximum.
        RandomJump = Random.Range(0.0f, 1.0f) < 0.25f || currentNode.NodeDangerValue > GlobalAIHelper.NavMeshNode_PlatformDangerMaxValue ? true : false;

        bool PlatformJumpToSamePlatform = TargetLevelNode != null && TargetLevelNode.IsPlatformNode == true && TargetLevelNode.LevelPlatformElement.transform == playerMachine.controller.currentGround.transform;

        // Parsed as (node x < target x) == facingRight. It is true when the target lies to the
        // right and the character faces right, or when the target lies at or left of the node and
        // the character faces left.
        bool FacingRightWay = playerMachine.AIHelper.Blackboard.GetCurrentNode().Position.x < LocalTarget.x == playerMachine.facingRight;

        if (CurrentDistance <= AcceptableDistanceToTarget.Value && FacingRightWay == true)
        {
            return TaskStatus.Success;
        }

        //If we are trying to jump towards a wall 
        if (TargetLevelNode != null && TargetLevelNode.IsWallToLeft == true)
        {
            playerMachine.DPadLeft();
            return TaskStatus.Success;
        }
        else if (TargetLevelNode != null && TargetLevelNode.IsWallToRight == true)
        {
            playerMachine.DPadRight();
            return TaskStatus.Success;
        }
        else if (playerMachine.AIHelper.Blackboard.GetCurrentNode().Position.y > LocalTarget.y)
        {

        }
        else if (playerMachine.currentState == PlayerStates.WallHang)
        {
            playerMachine.JumpTapped();
        }
        else if(PlatformJumpToSamePlatform == false && RandomJump == true)
        {
            playerMachine.JumpTapped();
        }

        // Horizontal input is pressed on every running update: left when the target is left of the
        // node, right when it is level with it or to its right.
        if (playerMachine.AIHelper.Blackboard.GetCurrentNode().Position.x > LocalTarget.x)
        {
            playerMachine.DPadLeft();
        }
        else
        {
            playerMachine.DPadRight();
        }

        return TaskStatus.Running;
    }
}
