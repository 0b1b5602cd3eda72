// Stand-in for Google Play Games' GooglePlayGames.PlayGamesLocalUser (PlayGamesPlatform.Instance.localUser).
// The signed-in player is a local one: id and name come from LORDENOR_PLAYER_ID / LORDENOR_PLAYER_NAME at sign-in.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.StandIn;

namespace GooglePlayGames
{
    public class PlayGamesLocalUser : ILocalUser
    {
        string playerId;
        string playerName;

        public bool authenticated { get; private set; }
        public string id { get { return authenticated ? playerId : string.Empty; } }
        public string userName { get { return authenticated ? playerName : string.Empty; } }
        // no avatar art in the stand-in
        public Texture2D image { get { return null; } }
        public IUserProfile[] friends { get { return new IUserProfile[0]; } }

        public void LoadFriends(Action<bool> callback)
        {
            bool ok = authenticated;
            Host.Post(() => callback(ok));
        }

        internal void SignIn(string id, string name)
        {
            playerId = id;
            playerName = name;
            authenticated = true;
        }

        internal void SignOut()
        {
            authenticated = false;
        }
    }
}
