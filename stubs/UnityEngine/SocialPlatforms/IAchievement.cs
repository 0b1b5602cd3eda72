// Stand-in for Unity's UnityEngine.SocialPlatforms.IAchievement (an achievement and the player's progress on it).
namespace UnityEngine.SocialPlatforms
{
    public interface IAchievement
    {
        string id { get; }
        double percentCompleted { get; }
    }
}
