// Stand-in for Behavior Designer's BehaviorDesigner.Runtime.Tasks.ParentTask: a task with child tasks.
using System;
using System.Collections.Generic;

namespace BehaviorDesigner.Runtime.Tasks
{
    public abstract class ParentTask : Task
    {
        /// <summary>The IDs of the children, in order, among the tree's Tasks.</summary>
        public List<int> Children = new List<int>();

        /// <summary>The child tasks, found from Children when the tree starts.</summary>
        [NonSerialized]
        internal List<Task> children = new List<Task>();

        /// <summary>Each time one of this task's children begins running (after the child's OnStart).</summary>
        public virtual void OnChildStarted() { }

        internal override void AbortChildren()
        {
            foreach (Task child in children)
            {
                child.Abort();
            }
        }
    }
}
