// Stand-in for Google Play Games' GooglePlayGames.OurUtils.PlayGamesHelperObject (runs an action on the game thread).
using System;
using UnityEngine.StandIn;

namespace GooglePlayGames.OurUtils
{
    public static class PlayGamesHelperObject
    {
        public static void RunOnGameThread(Action action)
        {
            Host.Post(action);
        }
    }
}
