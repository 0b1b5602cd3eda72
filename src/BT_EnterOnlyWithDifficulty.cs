/*
 * Behavior tree gate that fails when the global helper's current difficulty level is listed in
 * ExcludeDifficultyLevels and succeeds otherwise. An empty list lets every difficulty through.
 */
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;


public class BT_EnterOnlyWithDifficulty : BehaviorDesigner.Runtime.Tasks.Conditional
{
    public List<AIDifficultLevel> ExcludeDifficultyLevels = new List<AIDifficultLevel>();

    public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate()
    {
        if (ExcludeDifficultyLevels.Contains(GlobalAIHelper.Instance.currentDifficulty.difficulty))
            return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
        return BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
    }
}
