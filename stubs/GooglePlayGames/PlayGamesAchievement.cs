// Stand-in for Google Play Games' GooglePlayGames.PlayGamesAchievement (an achievement's stored progress).
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesAchievement : IAchievement
    {
        internal PlayGamesAchievement(string id, double percentCompleted)
        {
            this.id = id;
            this.percentCompleted = percentCompleted;
        }

        public string id { get; private set; }
        public double percentCompleted { get; private set; }
    }
}
