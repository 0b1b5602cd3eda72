// Stand-in for Behavior Designer's BehaviorDesigner.Runtime.Tasks.Selector.
namespace BehaviorDesigner.Runtime.Tasks
{
    /// <summary>
    /// Runs its children in order until one succeeds (Success); Failure when all fail.
    /// </summary>
    public class Selector : Composite
    {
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
                if (status == TaskStatus.Success)
                {
                    return TaskStatus.Success;
                }
                currentChild++;
            }
            return TaskStatus.Failure;
        }
    }
}
