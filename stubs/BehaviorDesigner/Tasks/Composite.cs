// Stand-in for Behavior Designer's BehaviorDesigner.Runtime.Tasks.Composite: a parent of several children.
using System;

namespace BehaviorDesigner.Runtime.Tasks
{
    /// <summary>
    /// Unless a subclass here says otherwise, runs its children in order, each to its end, and stops at the
    /// first that fails: Failure then, Success when all succeed. Children that end at once run in the same
    /// tick as the next one.
    /// </summary>
    public abstract class Composite : ParentTask
    {
        [NonSerialized]
        internal int currentChild;

        internal override void Begin()
        {
            currentChild = 0;
        }

        internal override TaskStatus Run()
        {
            while (currentChild < children.Count)
            {
                TaskStatus status = children[currentChild].Execute(this);
                if (status == TaskStatus.Running || !isRunning)
                {
                    // Running, or this task was stopped from inside the child's tick.
                    return status;
                }
                if (status == TaskStatus.Failure)
                {
                    return TaskStatus.Failure;
                }
                currentChild++;
            }
            return TaskStatus.Success;
        }
    }
}
