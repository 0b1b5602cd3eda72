// Stand-in for Behavior Designer's BehaviorDesigner.Runtime.Tasks.UtilitySelector.
using System;
using System.Collections.Generic;

namespace BehaviorDesigner.Runtime.Tasks
{
    /// <summary>
    /// Runs the child whose GetUtility() is highest (the first of equals). Every tick it asks each child
    /// again; when another child now scores higher, the running one is stopped and that one started.
    /// A child that succeeds ends the selector with Success; one that fails is left out for the rest of
    /// the run and the best of the others runs; Failure when none is left.
    /// </summary>
    public class UtilitySelector : Composite
    {
        [NonSerialized]
        private Task runningChild;
        [NonSerialized]
        private List<Task> failedChildren;

        internal override void Begin()
        {
            base.Begin();
            runningChild = null;
            if (failedChildren == null)
            {
                failedChildren = new List<Task>();
            }
            failedChildren.Clear();
        }

        internal override TaskStatus Run()
        {
            while (true)
            {
                Task best = null;
                float bestUtility = 0f;
                foreach (Task child in children)
                {
                    if (failedChildren.Contains(child))
                    {
                        continue;
                    }
                    float utility = child.GetUtility();
                    if (best == null || utility > bestUtility)
                    {
                        best = child;
                        bestUtility = utility;
                    }
                }

                if (best == null)
                {
                    return TaskStatus.Failure;
                }

                if (runningChild != null && runningChild != best)
                {
                    runningChild.Abort();
                }
                runningChild = best;
                currentChild = children.IndexOf(best);

                TaskStatus status = best.Execute(this);
                if (status != TaskStatus.Failure || !isRunning)
                {
                    if (status == TaskStatus.Success)
                    {
                        runningChild = null;
                    }
                    return status;
                }
                runningChild = null;
                failedChildren.Add(best);
            }
        }
    }
}
