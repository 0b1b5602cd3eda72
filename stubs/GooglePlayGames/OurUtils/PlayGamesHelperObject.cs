// Stand-in for Google Play Games' GooglePlayGames.OurUtils.PlayGamesHelperObject: a hidden object kept across scenes that
// runs the actions queued for the game thread from its Update, where the plugin delivers its callbacks (so after the Start
// of objects loaded the frame before). PlayGamesPlatform.Activate creates it; the real-time client (Relay/) delivers through it.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

namespace GooglePlayGames.OurUtils
{
    public class PlayGamesHelperObject : MonoBehaviour
    {
        static PlayGamesHelperObject instance;
        static readonly List<Action> queue = new List<Action>();

        static PlayGamesHelperObject()
        {
            Host.Resetting += () =>
            {
                lock (queue)
                    queue.Clear();
            };
        }

        /// <summary>Main thread only: makes the object unless it is there.</summary>
        internal static void CreateObject()
        {
            if (instance != null)
                return;
            GameObject go = new GameObject("PlayGames_QueueRunner");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<PlayGamesHelperObject>();
        }

        /// <summary>Thread-safe: `action` runs in the next Update, in the order queued.</summary>
        public static void RunOnGameThread(Action action)
        {
            lock (queue)
                queue.Add(action);
        }

        void Update()
        {
            Action[] due;
            lock (queue)
            {
                due = queue.ToArray();
                queue.Clear();
            }
            foreach (Action a in due)
            {
                try { a(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
