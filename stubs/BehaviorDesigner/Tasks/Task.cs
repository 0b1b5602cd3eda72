// Stand-in for Behavior Designer's BehaviorDesigner.Runtime.Tasks.Task: the base of every task in a tree,
// with the hooks the game's tasks override and the runner that calls them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    [Serializable]
    public abstract class Task
    {
        /// <summary>Names this task inside its tree's Tasks list (for Children and Links).</summary>
        public int ID;

        /// <summary>Task fields of this task that get another task of the tree when the tree starts.</summary>
        public List<TaskLink> Links = new List<TaskLink>();

        [NonSerialized]
        protected GameObject gameObject;
        [NonSerialized]
        protected Transform transform;

        [NonSerialized]
        internal bool isRunning;

        /// <summary>Once per task, when its tree starts for the first time.</summary>
        public virtual void OnAwake() { }

        /// <summary>Each time the task begins running.</summary>
        public virtual void OnStart() { }

        /// <summary>Each tick while the task runs; anything but Running ends it.</summary>
        public virtual TaskStatus OnUpdate() { return TaskStatus.Success; }

        /// <summary>When the task stops running: it finished, or its tree or parent stopped it.</summary>
        public virtual void OnEnd() { }

        /// <summary>Read by the Utility Selector, which runs the child that returns the most.</summary>
        public virtual float GetUtility() { return 0f; }

        protected T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        internal void Attach(BehaviorTree tree)
        {
            gameObject = tree.gameObject;
            transform = tree.transform;
        }

        /// <summary>
        /// One tick of this task: starts it when it is not running (OnStart, then the parent's
        /// OnChildStarted), runs it, and ends it (OnEnd) when the result is not Running.
        /// </summary>
        internal TaskStatus Execute(ParentTask parent)
        {
            if (!isRunning)
            {
                isRunning = true;
                Begin();
                OnStart();
                if (parent != null)
                {
                    parent.OnChildStarted();
                }
            }

            TaskStatus status = Run();

            if (status != TaskStatus.Running && isRunning)
            {
                isRunning = false;
                OnEnd();
            }
            return status;
        }

        /// <summary>Stops a running task and everything running below it; each gets OnEnd.</summary>
        internal void Abort()
        {
            if (!isRunning)
            {
                return;
            }
            AbortChildren();
            isRunning = false;
            OnEnd();
        }

        // The runner's own steps; parent tasks replace them with their flow. They are internal so that the
        // game's tasks, which override the public hooks, keep the flow of the class they derive from.
        internal virtual void Begin() { }

        internal virtual TaskStatus Run()
        {
            return OnUpdate();
        }

        internal virtual void AbortChildren() { }
    }
}
