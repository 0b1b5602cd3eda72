// Part of the stand-in for Behavior Designer (its own, not a Behavior Designer type): in tree data, points a
// task's field at another task of the same tree, as the editor does when a task field is set to a task.
using System;

namespace BehaviorDesigner.Runtime.Tasks
{
    [Serializable]
    public class TaskLink
    {
        /// <summary>Name of the task field (e.g. BT_ActionMoveTowards.aquireTask).</summary>
        public string Field;

        /// <summary>ID of the task in the same tree that the field gets.</summary>
        public int ID;
    }
}
