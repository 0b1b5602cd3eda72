// Stand-in for PlayFab's client SDK (PlayFab.PlayFabClientAPI): the calls the game makes. Each call is
// answered by the in-process stand-in server (Server/PlayFabStandInServer.cs) and its callback is
// delivered later, on the main thread, at the start of the next frame.
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;
using PlayFab.StandIn;
using UnityEngine.StandIn;

namespace PlayFab
{
    /// <summary>
    /// Every call here ignores customData and extraHeaders, whereas the PlayFab SDK hands
    /// customData back on the result object.
    /// </summary>
    public static class PlayFabClientAPI
    {
        // The session of the logged-in client: its ticket and the key of its account on the server.
        private static string sessionTicket;
        private static string sessionAccountKey;

        static PlayFabClientAPI()
        {
            Host.Resetting += () =>
            {
                sessionTicket = null;
                sessionAccountKey = null;
            };
        }

        public static bool IsClientLoggedIn()
        {
            return sessionTicket != null;
        }

        // Ends the session: later calls need a new login.
        public static void ForgetAllCredentials()
        {
            sessionTicket = null;
            sessionAccountKey = null;
        }

        public static void LoginWithGoogleAccount(LoginWithGoogleAccountRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Login("/Client/LoginWithGoogleAccount", "Google", request.ServerAuthCode, request.TitleId, request.CreateAccount, resultCallback, errorCallback);
        }

        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Login("/Client/LoginWithAndroidDeviceID", "AndroidDevice", request.AndroidDeviceId, request.TitleId, request.CreateAccount, resultCallback, errorCallback);
        }

        public static void LoginWithGameCenter(LoginWithGameCenterRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Login("/Client/LoginWithGameCenter", "GameCenter", request.PlayerId, request.TitleId, request.CreateAccount, resultCallback, errorCallback);
        }

        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call("/Client/ExecuteCloudScript", resultCallback, errorCallback, key => PlayFabStandInServer.ExecuteCloudScript(key, request));
        }

        public static void GetPlayerCombinedInfo(GetPlayerCombinedInfoRequest request, Action<GetPlayerCombinedInfoResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call("/Client/GetPlayerCombinedInfo", resultCallback, errorCallback, key => PlayFabStandInServer.GetPlayerCombinedInfo(key, request));
        }

        public static void PurchaseItem(PurchaseItemRequest request, Action<PurchaseItemResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call("/Client/PurchaseItem", resultCallback, errorCallback, key => PlayFabStandInServer.PurchaseItem(key, request));
        }

        public static void GetCatalogItems(GetCatalogItemsRequest request, Action<GetCatalogItemsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call("/Client/GetCatalogItems", resultCallback, errorCallback, key => PlayFabStandInServer.GetCatalogItems(request));
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call("/Client/UpdateUserData", resultCallback, errorCallback, key => PlayFabStandInServer.UpdateUserData(key, request));
        }

        public static void UpdateCharacterData(UpdateCharacterDataRequest request, Action<UpdateCharacterDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call("/Client/UpdateCharacterData", resultCallback, errorCallback, key => PlayFabStandInServer.UpdateCharacterData(key, request));
        }

        public static void GrantCharacterToUser(GrantCharacterToUserRequest request, Action<GrantCharacterToUserResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call("/Client/GrantCharacterToUser", resultCallback, errorCallback, key => PlayFabStandInServer.GrantCharacterToUser(key, request));
        }

        public static void GetCharacterStatistics(GetCharacterStatisticsRequest request, Action<GetCharacterStatisticsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call("/Client/GetCharacterStatistics", resultCallback, errorCallback, key => PlayFabStandInServer.GetCharacterStatistics(key, request));
        }

        public static void GetCharacterData(GetCharacterDataRequest request, Action<GetCharacterDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call("/Client/GetCharacterData", resultCallback, errorCallback, key => PlayFabStandInServer.GetCharacterData(key, request));
        }

        // A login asks the server now; the session starts when the answer is delivered, just before
        // the result callback runs.
        private static void Login(string api, string kind, string id, string titleId, bool? createAccount, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            string accountKey = null;
            LoginResult result = null;
            PlayFabError error = null;
            try
            {
                result = PlayFabStandInServer.Login(kind, id, titleId ?? PlayFabSettings.TitleId, createAccount == true, out accountKey);
            }
            catch (PlayFabStandInException e)
            {
                error = new PlayFabError(api, e.Message);
            }

            Host.Post(() =>
            {
                if (error != null)
                {
                    errorCallback?.Invoke(error);
                    return;
                }
                sessionTicket = result.SessionTicket;
                sessionAccountKey = accountKey;
                resultCallback?.Invoke(result);
            });
        }

        // Every other call needs a session; the server does the work now, the answer comes later.
        private static void Call<TResult>(string api, Action<TResult> resultCallback, Action<PlayFabError> errorCallback, Func<string, TResult> work)
        {
            TResult result = default(TResult);
            PlayFabError error = null;
            // Calling without a session reports the error through errorCallback on the next frame,
            // whereas the PlayFab SDK throws a PlayFabException at once.
            if (sessionAccountKey == null)
            {
                error = new PlayFabError(api, "Must be logged in to call this method");
            }
            else
            {
                try
                {
                    result = work(sessionAccountKey);
                }
                catch (PlayFabStandInException e)
                {
                    error = new PlayFabError(api, e.Message);
                }
            }

            Host.Post(() =>
            {
                if (error != null)
                {
                    errorCallback?.Invoke(error);
                }
                else
                {
                    resultCallback?.Invoke(result);
                }
            });
        }
    }
}
