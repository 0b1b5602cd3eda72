// Stand-in for Unity's UnityEngine.SocialPlatforms.IUserProfile (a player known to the social platform).
namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
        Texture2D image { get; }
    }
}
