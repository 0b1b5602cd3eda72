/*
 * Behavior tree condition that succeeds once this object is within AcceptableDistanceToTarget of
 * the shared Target, and otherwise keeps running instead of failing.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

public class BT_ConditionCloseToTarget : Conditional
{
    public SharedVector2 Target;
    public SharedFloat AcceptableDistanceToTarget;
    public override TaskStatus OnUpdate()
    {
        float CurrentDistance = Vector2.Distance(Target.Value, gameObject.transform.position);
        if(CurrentDistance <= AcceptableDistanceToTarget.Value)
            return TaskStatus.Success;
        return TaskStatus.Running;
    }
}
