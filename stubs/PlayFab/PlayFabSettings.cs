// Stand-in for PlayFab's client SDK (PlayFab.PlayFabSettings): the project's title id. It must match
// "TitleId" in the stand-in server's TitleData.json, or logins are refused; Host.Reset restores it.
using UnityEngine.StandIn;

namespace PlayFab
{
    public static class PlayFabSettings
    {
        private const string ProjectTitleId = "LORDENOR";

        public static string TitleId = ProjectTitleId;

        static PlayFabSettings()
        {
            Host.Resetting += () => TitleId = ProjectTitleId;
        }
    }
}
