// Stand-in for Unity's UnityEngine.SocialPlatforms.ILocalUser (the signed-in player).
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        IUserProfile[] friends { get; }
        void LoadFriends(Action<bool> callback);
    }
}
