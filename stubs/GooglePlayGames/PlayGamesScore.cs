// Stand-in for Google Play Games' GooglePlayGames.PlayGamesScore (a stored leaderboard entry).
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    /// <summary>
    /// Unlike the plugin's score, no rank, date or formattedValue.
    /// </summary>
    public class PlayGamesScore : IScore
    {
        internal PlayGamesScore(string leaderboardID, string userID, long value)
        {
            this.leaderboardID = leaderboardID;
            this.userID = userID;
            this.value = value;
        }

        public string leaderboardID { get; private set; }
        public string userID { get; private set; }
        public long value { get; private set; }
    }
}
