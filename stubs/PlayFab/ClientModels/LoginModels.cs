// Stand-in for PlayFab's client SDK (PlayFab.ClientModels): the login requests and their result.
namespace PlayFab.ClientModels
{
    /// <summary>
    /// Only a few SDK fields each; LoginResult here has no PlayFabId or EntityToken.
    /// </summary>
    public class LoginWithGoogleAccountRequest
    {
        public string ServerAuthCode;
        public string TitleId;
        public bool? CreateAccount;
    }

    public class LoginWithAndroidDeviceIDRequest
    {
        public string AndroidDeviceId;
        public string AndroidDevice;
        public string TitleId;
        public bool? CreateAccount;
    }

    public class LoginWithGameCenterRequest
    {
        public string PlayerId;
        public string TitleId;
        public bool? CreateAccount;
    }

    public class LoginResult
    {
        public bool NewlyCreated;
        public string SessionTicket;
    }
}
