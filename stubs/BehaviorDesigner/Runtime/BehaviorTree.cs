// Stand-in for Behavior Designer's BehaviorDesigner.Runtime.BehaviorTree: a component that runs a tree of tasks
// on its GameObject, ticked by the BehaviorManager.
//
// The tree as data: plain serialized fields of this component, and flat, so that no task sits deeper than
// one list in the asset (the engine's copy in Instantiate stops at a fixed nesting depth).
//
//   BehaviorTree
//     Tasks               : list of every task of the tree, each by "$type" (a BT_* class of the game, or
//                           Sequence, Selector, UtilitySelector); the first is the root
//     Variables           : list of shared variables, each by "$type" (SharedFloat, SharedVector2,
//                           SharedTransform, or a Shared* class of the game) with Name and Value
//     StartWhenEnabled    : bool, default true: the tree starts when the component is enabled (when the
//                           prefab is instantiated); false leaves it to EnableBehavior()
//     RestartWhenComplete : bool, default true: when the root ends the tree starts again on the next tick,
//                           otherwise it stops until EnableBehavior()
//
//   every task
//     ID                  : int, unique in the tree
//     Children            : (parents) list of child IDs in order; a Decorator runs the first
//     Links               : list of { Field, ID }: the task field Field (e.g. BT_ActionMoveTowards.aquireTask)
//                           gets the tree's task with that ID
//     its own fields      : by name, as any serialized object (numbers, strings, enums, lists ...)
//     shared fields       : { "Name": ... } to share the tree variable of that name, or { "Value": ... }
//                           for a value of the task's own; a shared field left out gets one of its own
//
//   e.g. in a prefab's "components":
//     { "type": "BehaviorTree", "fields": {
//         "StartWhenEnabled": false,
//         "Variables": [ { "$type": "SharedVector2", "Name": "TargetPoint" },
//                        { "$type": "SharedLordeNorGameCharacter", "Name": "Target" } ],
//         "Tasks": [
//           { "$type": "UtilitySelector", "ID": 1, "Children": [ 2 ] },
//           { "$type": "BT_UtilityDesicionTargetCharacter", "ID": 2, "Children": [ 3 ], "BehaviorDataName": "Attack" },
//           { "$type": "Sequence", "ID": 3, "Children": [ 4, 5, 6, 7 ] },
//           { "$type": "BT_SetSharedPlayerTarget", "ID": 4,
//             "Links": [ { "Field": "TargetCharacterUtilSelector", "ID": 2 } ],
//             "TargetPoint": { "Name": "TargetPoint" }, "TargetGameCharacter": { "Name": "Target" } },
//           { "$type": "BT_FindPathToNode", "ID": 5, "TargetPoint": { "Name": "TargetPoint" },
//             "Links": [ { "Field": "NodesToNotifyOfPathChange", "ID": 6 } ] },
//           { "$type": "BT_FindNextDestinationOnPath", "ID": 6 },
//           { "$type": "BT_ActionMoveTowards", "ID": 7, "AcceptableDistanceToTarget": { "Value": 5 },
//             "Links": [ { "Field": "aquireTask", "ID": 6 } ] } ] } }
//
// Flow: Sequence runs its children in order until one fails; Selector until one succeeds; UtilitySelector
// runs the child with the highest GetUtility(), asked again every tick (a child that now scores higher takes
// over; a child that fails is left out and the next best runs); a Decorator runs its child and ends with its
// result. The trees tick from the BehaviorManager, every frame or every UpdateIntervalSeconds of game time.
//
// Running: when the tree first starts, each task gets its GameObject, children, links and shared variables,
// then OnAwake runs once per task, in list order. Each tick runs the root: a task that is not running gets
// OnStart (and its parent OnChildStarted), then OnUpdate (leaves) or its parent's flow; a result other than
// Running ends it with OnEnd. Children that end at once let the next one run in the same tick.
// DisableBehavior ends the running tasks (OnEnd); EnableBehavior starts again from the root.
using System;
using System.Collections.Generic;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    public class BehaviorTree : MonoBehaviour
    {
        public List<Task> Tasks = new List<Task>();
        public List<SharedVariable> Variables = new List<SharedVariable>();
        public bool StartWhenEnabled = true;
        public bool RestartWhenComplete = true;

        [NonSerialized]
        private bool isBound;
        [NonSerialized]
        private bool isRunning;

        void OnEnable()
        {
            if (StartWhenEnabled)
            {
                EnableBehavior();
            }
        }

        void OnDisable()
        {
            DisableBehavior();
        }

        /// <summary>Starts the tree (from the root) unless it runs already.</summary>
        public void EnableBehavior()
        {
            if (isRunning)
            {
                return;
            }
            if (!isBound)
            {
                isBound = true;
                TaskBinder.Bind(this);
                foreach (Task task in Tasks)
                {
                    task.OnAwake();
                }
            }
            isRunning = true;
            BehaviorManager.GetOrCreate().Add(this);
        }

        /// <summary>Stops the tree; the running tasks get OnEnd.</summary>
        public void DisableBehavior()
        {
            if (!isRunning)
            {
                return;
            }
            isRunning = false;
            if (BehaviorManager.instance != null)
            {
                BehaviorManager.instance.Remove(this);
            }
            if (Tasks.Count > 0)
            {
                Tasks[0].Abort();
            }
        }

        internal void Tick()
        {
            if (!isRunning || Tasks.Count == 0)
            {
                return;
            }
            TaskStatus status = Tasks[0].Execute(null);
            if (status != TaskStatus.Running && !RestartWhenComplete && isRunning)
            {
                isRunning = false;
                if (BehaviorManager.instance != null)
                {
                    BehaviorManager.instance.Remove(this);
                }
            }
        }
    }
}
