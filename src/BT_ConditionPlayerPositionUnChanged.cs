/*
 * Behavior tree condition that checks whether a tracked character is still within
 * DistanceTolerance of the position stored in CurrentTarget. When the character has moved too far,
 * both shared variables are cleared and the task fails, so tasks reading them see an unset target.
 * A null character or a zero target counts as success.
 */
using BehaviorDesigner.Runtime;
using UnityEngine;


public class BT_ConditionPlayerPositionUnChanged : BehaviorDesigner.Runtime.Tasks.Conditional
{
    public SharedLordeNorGameCharacter TargetGameCharacter;
    public SharedVector2 CurrentTarget;

    public string LastFailureMessage;

    public float DistanceTolerance = 10.0f;

    public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate()
    {
        if (TargetGameCharacter.Value == null || CurrentTarget.Value == Vector2.zero)
        {//If the character has been deleted, or the current target is never set
            return BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
        }

        float distance = Vector2.Distance(CurrentTarget.Value, TargetGameCharacter.Value.transform.position);
        // The comparison is strict, so a distance exactly equal to the tolerance fails.
        if(distance < DistanceTolerance)
        {//within range 
            return BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
        }
        else
        {//outside of range - reset start move task
            LastFailureMessage = "Distance greater than tolerance.";
            TargetGameCharacter.Value = null;
            CurrentTarget.Value = Vector2.zero;
            return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
        }
    }
}
