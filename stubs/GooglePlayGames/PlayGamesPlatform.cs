// Stand-in for Google Play Games' GooglePlayGames.PlayGamesPlatform: sign-in of a local player, server auth code,
// achievements and leaderboards kept in memory (per player id, cleared by Host.Reset), and the real-time client (RealTime)
// that goes through the relay in Relay/. Callbacks arrive later on the game thread.
using System;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
using GooglePlayGames.OurUtils;
using GooglePlayGames.Relay;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.StandIn;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        static PlayGamesPlatform instance;
        static PlayGamesClientConfiguration configuration;

        readonly PlayGamesLocalUser user = new PlayGamesLocalUser();
        readonly RelayRealTimeClient realTime;
        // player id -> achievement id -> percent; player id -> leaderboard id -> best score
        readonly Dictionary<string, Dictionary<string, double>> achievements = new Dictionary<string, Dictionary<string, double>>();
        readonly Dictionary<string, Dictionary<string, long>> scores = new Dictionary<string, Dictionary<string, long>>();

        static PlayGamesPlatform()
        {
            Host.Resetting += () =>
            {
                if (instance != null)
                    instance.ResetState();
            };
        }

        PlayGamesPlatform()
        {
            realTime = new RelayRealTimeClient(this);
        }

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null)
                    instance = new PlayGamesPlatform();
                return instance;
            }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration config)
        {
            configuration = config;
        }

        public static PlayGamesPlatform Activate()
        {
            PlayGamesHelperObject.CreateObject();
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser { get { return user; } }

        public IRealTimeMultiplayerClient RealTime { get { return realTime; } }

        internal InvitationReceivedDelegate InvitationDelegate
        {
            get { return configuration != null ? configuration.InvitationDelegate : null; }
        }

        public void Authenticate(Action<bool> callback)
        {
            Authenticate(callback, false);
        }

        /// <summary>Always succeeds (silent or not) for the local player named by LORDENOR_PLAYER_ID / LORDENOR_PLAYER_NAME
        /// (defaults "player-1" and the id), read now, so devices in one process can sign in as different players.</summary>
        public void Authenticate(Action<bool> callback, bool silent)
        {
            string id = Environment.GetEnvironmentVariable("LORDENOR_PLAYER_ID");
            if (string.IsNullOrEmpty(id))
                id = "player-1";
            string name = Environment.GetEnvironmentVariable("LORDENOR_PLAYER_NAME");
            if (string.IsNullOrEmpty(name))
                name = id;
            Host.Post(() =>
            {
                if (!user.authenticated)
                {
                    user.SignIn(id, name);
                    Log("signed in " + id + " (" + name + ")");
                    // online from sign-in on, so invitations can reach this player
                    realTime.Connect();
                }
                callback(true);
            });
        }

        /// <summary>"auth-" + player id: stable per player, so the PlayFab stand-in can key the account by it.</summary>
        public string GetServerAuthCode()
        {
            return user.authenticated ? "auth-" + user.id : null;
        }

        public void GetAnotherServerAuthCode(bool reAuthenticateIfNeeded, Action<string> callback)
        {
            string code = GetServerAuthCode();
            Host.Post(() => callback(code));
        }

        public void SignOut()
        {
            realTime.Disconnect();
            user.SignOut();
            Log("signed out");
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            bool ok = user.authenticated;
            if (ok)
            {
                Dictionary<string, double> mine = Stored(achievements, user.id);
                double old;
                if (!mine.TryGetValue(achievementID, out old) || progress > old)
                    mine[achievementID] = progress;
                Log("achievement " + achievementID + " at " + mine[achievementID] + "%");
            }
            Host.Post(() => callback(ok));
        }

        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            IAchievement[] list = user.authenticated
                ? Stored(achievements, user.id).Select(a => (IAchievement)new PlayGamesAchievement(a.Key, a.Value)).ToArray()
                : new IAchievement[0];
            Host.Post(() => callback(list));
        }

        /// <summary>Keeps the player's best score per leaderboard.</summary>
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            bool ok = user.authenticated;
            if (ok)
            {
                Dictionary<string, long> mine = Stored(scores, user.id);
                long old;
                if (!mine.TryGetValue(board, out old) || score > old)
                    mine[board] = score;
                Log("leaderboard " + board + " best " + mine[board]);
            }
            Host.Post(() => callback(ok));
        }

        public void LoadScores(string leaderboardID, Action<IScore[]> callback)
        {
            List<IScore> list = new List<IScore>();
            foreach (KeyValuePair<string, Dictionary<string, long>> player in scores)
            {
                long value;
                if (player.Value.TryGetValue(leaderboardID, out value))
                    list.Add(new PlayGamesScore(leaderboardID, player.Key, value));
            }
            IScore[] sorted = list.OrderByDescending(s => s.value).ToArray();
            Host.Post(() => callback(sorted));
        }

        /// <summary>No UI: the stored achievements are written to the log.</summary>
        public void ShowAchievementsUI()
        {
            Debug.Log("[PlayGames] achievements of " + user.id + ": "
                + string.Join(", ", Stored(achievements, user.id).Select(a => a.Key + " " + a.Value + "%")));
        }

        /// <summary>No UI: the stored leaderboard scores are written to the log.</summary>
        public void ShowLeaderboardUI()
        {
            Debug.Log("[PlayGames] leaderboards of " + user.id + ": "
                + string.Join(", ", Stored(scores, user.id).Select(s => s.Key + " " + s.Value)));
        }

        static Dictionary<string, T> Stored<T>(Dictionary<string, Dictionary<string, T>> all, string playerId)
        {
            Dictionary<string, T> mine;
            if (!all.TryGetValue(playerId, out mine))
                all[playerId] = mine = new Dictionary<string, T>();
            return mine;
        }

        void ResetState()
        {
            realTime.Disconnect();
            user.SignOut();
            achievements.Clear();
            scores.Clear();
        }

        static void Log(string message)
        {
            if (DebugLogEnabled)
                Debug.Log("[PlayGames] " + message);
        }
    }
}
