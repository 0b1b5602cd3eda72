// Stand-in for Behavior Designer's BehaviorDesigner.Runtime.Tasks.Decorator: a parent of one child.
namespace BehaviorDesigner.Runtime.Tasks
{
    /// <summary>
    /// Runs its child (the first of Children) and ends with the child's result; with no child it fails.
    /// </summary>
    public abstract class Decorator : ParentTask
    {
        internal override TaskStatus Run()
        {
            if (children.Count == 0)
            {
                return TaskStatus.Failure;
            }
            return children[0].Execute(this);
        }
    }
}
