// Stand-in for Unity's UnityEngine.SocialPlatforms.IScore (a leaderboard entry), so reported scores can be read back.
namespace UnityEngine.SocialPlatforms
{
    public interface IScore
    {
        string leaderboardID { get; }
        string userID { get; }
        long value { get; }
    }
}
