// Stand-in for Unity's UnityEngine.SocialPlatforms.ISocialPlatform (the platform behind UnityEngine.Social).
using System;

namespace UnityEngine.SocialPlatforms
{
    /// <summary>
    /// Declares only part of Unity's interface; Authenticate, for one, is absent.
    /// </summary>
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void LoadAchievements(Action<IAchievement[]> callback);
        void ReportScore(long score, string board, Action<bool> callback);
        void LoadScores(string leaderboardID, Action<IScore[]> callback);
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }
}
