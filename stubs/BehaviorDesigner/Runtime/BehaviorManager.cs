// Stand-in for Behavior Designer's BehaviorDesigner.Runtime.BehaviorManager: ticks every enabled tree.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

namespace BehaviorDesigner.Runtime
{
    public class BehaviorManager : MonoBehaviour
    {
        public static BehaviorManager instance;

        /// <summary>
        /// Above 0, the trees tick once every this many seconds of game time (Time.time); otherwise every
        /// frame.
        /// </summary>
        public float UpdateIntervalSeconds;

        [NonSerialized]
        private List<BehaviorTree> trees;
        [NonSerialized]
        private float lastTickTime = float.NegativeInfinity;

        static BehaviorManager()
        {
            Host.Resetting += () => instance = null;
        }

        /// <summary>The scene's manager; an enabled tree makes one when there is none.</summary>
        internal static BehaviorManager GetOrCreate()
        {
            if (instance == null)
            {
                // Set here too: while objects are still being built, Awake comes later.
                instance = new GameObject("Behavior Manager").AddComponent<BehaviorManager>();
            }
            return instance;
        }

        void Awake()
        {
            instance = this;
        }

        void OnDestroy()
        {
            if (ReferenceEquals(instance, this))
            {
                instance = null;
            }
        }

        internal void Add(BehaviorTree tree)
        {
            if (trees == null)
            {
                trees = new List<BehaviorTree>();
            }
            if (!trees.Contains(tree))
            {
                trees.Add(tree);
            }
        }

        internal void Remove(BehaviorTree tree)
        {
            if (trees != null)
            {
                trees.Remove(tree);
            }
        }

        void Update()
        {
            if (UpdateIntervalSeconds > 0f)
            {
                // The small allowance keeps float steps of Time.time from putting a tick one frame late.
                if (Time.time - lastTickTime < UpdateIntervalSeconds - 0.0001f)
                {
                    return;
                }
                lastTickTime = Time.time;
            }

            if (trees == null)
            {
                return;
            }
            // A tick may enable or disable trees, so it walks a copy.
            foreach (BehaviorTree tree in trees.ToArray())
            {
                if (tree == null)
                {
                    trees.Remove(tree);
                    continue;
                }
                tree.Tick();
            }
        }
    }
}
