/*
 * Implements the LordeNorUserAccount hooks on Android by pairing a Google Play Games sign-in with
 * a PlayFab login. InitializeNativeGameService must run first, because it builds the Play Games
 * configuration, registers OnInvitationReceived as the invitation delegate, and activates the
 * platform that every other method reads through PlayGamesPlatform.Instance. TrySignIn and
 * TrySilentSignIn authenticate with Google and then pass a server auth code to
 * AuthenticateGoogleAccountPlayFab. IsAuthenticated is true only when both Google and PlayFab are
 * logged in. Invitation counts are written to the shared NumberOfInvitations and pushed to
 * listeners, and invitations are accepted into MultiplayerController.Instance cast to the Android
 * controller.
 */
using PlayFab;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using PlayFab.ClientModels;

public class LordeNorUserAccountAndroidNative : LordeNorUserAccount
{
    /// <summary>
    /// Built once in InitializeNativeGameService and null until then.
    /// </summary>
    PlayGamesClientConfiguration GooglePlayConfig;
    /// <summary>
    /// Holds the latest invitation that was not auto-accepted; each new one overwrites it, and
    /// nothing in this class clears it.
    /// </summary>
    public Invitation mIncomingInvitation;

    public LordeNorUserAccountAndroidNative()
    {

    }


    public override void InitializeNativeGameService()
    {
        // Requests a server auth code, which the sign-in methods later read with GetServerAuthCode
        // and hand to PlayFab, and asks for the profile and email scopes.
        GooglePlayConfig = new PlayGamesClientConfiguration.Builder()
                .WithInvitationDelegate(OnInvitationReceived)
                .AddOauthScope("profile email")
                .RequestServerAuthCode(false).Build();

        PlayGamesPlatform.DebugLogEnabled = false;
        // InitializeInstance comes before Activate so that the configuration, including the
        // invitation delegate, is in place when Play Games becomes Unity's Social.Active; the
        // Social calls further down rely on that.
        PlayGamesPlatform.InitializeInstance(GooglePlayConfig);
        PlayGamesPlatform.Activate();
    }

    public override bool IsAuthenticated()
    {
        // Stays false when there is no local user at all; otherwise both logins must hold, so a
        // Google-only session still reads as not authenticated.
        bool value = false;
        if (PlayGamesPlatform.Instance.localUser != null)
        {
            value = PlayGamesPlatform.Instance.localUser.authenticated && PlayFabClientAPI.IsClientLoggedIn();
        }
        return value;
    }


    public override void TrySignIn()
    {
        if (IsAuthenticated())
        {
            Debug.Log("Your already signed in.");
            return;
        }
        // Reached when at least one of the two logins is missing, and the branch depends on which
        // one: with no Google session it runs the full Authenticate flow, but with Google already
        // signed in it only fetches a fresh auth code for PlayFab.
        if (PlayGamesPlatform.Instance.localUser.authenticated == false)
        {
            PlayGamesPlatform.Instance.Authenticate((bool success) =>
                {
                    if (success)
                    {
                        Debug.Log("Signed in to google play:" + PlayGamesPlatform.Instance.localUser.userName);
                        Debug.Log("Attempting authentication with playfab...");
                        // This runs before the PlayFab login below is requested, so
                        // UpdateInvitationCount only fetches invitations if PlayFab was already
                        // logged in.
                        UpdateInvitationCount();
                        string authKey = PlayGamesPlatform.Instance.GetServerAuthCode();
                        AuthenticateGoogleAccountPlayFab(authKey);
                    }
                    else
                    {
                        Debug.Log("Oh... we're not signed in.");
                        // A failed or cancelled Google sign-in is routed through the base class
                        // OnSignOut.
                        OnSignOut();
                    }
                });
        }
        else
        {
            Debug.Log("Your already signed into google play.");
            if (IsAuthenticated() == false)
            {
                Debug.Log("Signed in to google play:" + PlayGamesPlatform.Instance.localUser.userName);
                Debug.Log("Attempting authentication with playfab...");
                // Google already has a session, so instead of re-authenticating, this requests a
                // new server auth code; GetAnotherServerAuthCodeCallback then forwards it to
                // PlayFab.
                PlayGamesPlatform.Instance.GetAnotherServerAuthCode(true, GetAnotherServerAuthCodeCallback);
            }
        }
    }

    public override void UpdateInvitationCount()
    {
        if (IsAuthenticated())
        {

            // The invitation list arrives in a callback, and its length replaces
            // NumberOfInvitations rather than adding to it.
            PlayGamesPlatform.Instance.RealTime.GetAllInvitations((Invitation[] invites) =>
                {
                    // The count is written and listeners are notified on Unity's main thread,
                    // because the Play Games callback is not guaranteed to run there and listeners
                    // may update UI.
                    GooglePlayGames.OurUtils.PlayGamesHelperObject.RunOnGameThread(() =>
                        {
                            NumberOfInvitations = invites.Length;
                            NotifyGameInvitationListeners();
                        });
                });
        }

    }

    /// <summary>
    /// Shared callback for both sign-in paths that already have a Google session.
    /// </summary>
    void GetAnotherServerAuthCodeCallback(string code)
    {
        AuthenticateGoogleAccountPlayFab(code);
    }

    /// <summary>
    /// Same flow as TrySignIn, except Authenticate gets true as its second argument, which in Play
    /// Games requests a silent sign-in without showing UI.
    /// </summary>
    public override void TrySilentSignIn()
    {
        if (IsAuthenticated())
        {
            Debug.Log("Your already signed in.");
            return;
        }
        if (PlayGamesPlatform.Instance.localUser.authenticated == false)
        {
            PlayGamesPlatform.Instance.Authenticate((bool success) =>
                {
                    if (success)
                    {
                        Debug.Log("Signed in to google play:" + PlayGamesPlatform.Instance.localUser.userName);
                        Debug.Log("Attempting authentication with playfab...");
                        UpdateInvitationCount();
                        string authKey = PlayGamesPlatform.Instance.GetServerAuthCode();
                        AuthenticateGoogleAccountPlayFab(authKey);
                    }
                    else
                    {
                        Debug.Log("Oh... we're not signed in.");
                        OnSignOut();
                    }
                }, true);
        }
        else
        {
            Debug.Log("Your already signed into google play.");
            if (IsAuthenticated() == false)
            {
                Debug.Log("Signed in to google play:" + PlayGamesPlatform.Instance.localUser.userName);
                Debug.Log("Attempting authentication with playfab...");
                PlayGamesPlatform.Instance.GetAnotherServerAuthCode(true, GetAnotherServerAuthCodeCallback);
            }
        }
    }

    /// <summary>
    /// Signs out of Google first, then lets the base class run its own sign-out.
    /// </summary>
    public override void SignOut()
    {
        PlayGamesPlatform.Instance.SignOut();
        base.SignOut();
    }

    /// <summary>
    /// All three name getters return the Google user name, so the username, display name and native
    /// display name are identical on Android.
    /// </summary>
    public override string GetPlayerUsername()
    {
        return PlayGamesPlatform.Instance.localUser.userName;
    }
    public override string GetPlayerDisplayName()
    {
        return PlayGamesPlatform.Instance.localUser.userName;
    }

    public override string GetPlayerNativeDisplayName()
    {
        return PlayGamesPlatform.Instance.localUser.userName;
    }

    public override string GetPlayerID()
    {
        return PlayGamesPlatform.Instance.localUser.id;
    }

    public override Texture2D GetPlayerImage()
    {
        return PlayGamesPlatform.Instance.localUser.image;
    }

    /// <summary>
    /// The cast requires MultiplayerController.Instance to be a MultiplayerControllerAndroidNative;
    /// any other type throws InvalidCastException.
    /// </summary>
    public override void GetInvitationInbox()
    {
        PlayGamesPlatform.Instance.RealTime.AcceptFromInbox((MultiplayerControllerAndroidNative)MultiplayerController.Instance);
    }

    public override void ShowLeaderBoardsUI()
    {
        Social.ShowLeaderboardUI();
    }

    public override void ShowAchievementUI()
    {
        Social.ShowAchievementsUI();
    }

    public void LoadPlayGamesFriends()
    {
        // Only logs the load result and each friend's name; nothing is stored.
        Social.localUser.LoadFriends((ok) =>
                {
                    Debug.Log("Friends loaded OK: " + ok);
                    foreach (IUserProfile friend in Social.localUser.friends)
                    {
                        Debug.Log(friend.userName + " is a friend");
                    }
                });
    }

    /// <summary>
    /// Opens the same Play Games inbox as GetInvitationInbox.
    /// </summary>
    public void ViewMoreInfoForNotification()
    {
        PlayGamesPlatform.Instance.RealTime.AcceptFromInbox((MultiplayerControllerAndroidNative)MultiplayerController.Instance);
    }

    /// <summary>
    /// Acts on the invitation with the given id.
    /// </summary>
    public void AcceptInvitation(string invitationId)
    {
        PlayGamesPlatform.Instance.RealTime.AcceptInvitation(invitationId, (MultiplayerControllerAndroidNative)MultiplayerController.Instance);
    }

    public void DenyInvitation(string invitationId)
    {
        PlayGamesPlatform.Instance.RealTime.DeclineInvitation(invitationId); // Deny it
    }

    /// <summary>
    /// The count goes up for every invitation, including auto-accepted ones. Only a
    /// non-auto-accepted invitation is stored, and it replaces any earlier one.
    /// </summary>
    void OnInvitationReceived(Invitation invitation, bool shouldAutoAccept)
    {
        NumberOfInvitations++;
        // Listeners are notified before the invitation is accepted or stored, so they see the new
        // count while mIncomingInvitation may still hold the previous invitation.
        NotifyGameInvitationListeners();
        if (shouldAutoAccept)
        {
            PlayGamesPlatform.Instance.RealTime.AcceptInvitation(invitation.InvitationId, (MultiplayerControllerAndroidNative)MultiplayerController.Instance);
        }
        else
        {
            mIncomingInvitation = invitation;
        }

    }

    public override void WriteAchievement_Native(string Id, float PercentComplete)
    {
        // Reports progress through Unity's Social API, which Activate pointed at Play Games; the
        // callback is empty, so the outcome is not checked.
        Social.ReportProgress(Id,
                        PercentComplete,
                        (bool success) =>
                        {
                        });
    }

    public override void OnSigninPlatformSpecific()
    {
        // After sign-in, loads the achievement list and hands it to
        // LordenorLeaderboardAchievements.Instance.
        PlayGamesPlatform.Instance.LoadAchievements
        (achievements =>
            {
                LordenorLeaderboardAchievements.Instance.ONAchiecementsLoaded(achievements);
            });


    }

    public override void WriteLeaderboard_Native(string LeaderboardId, long score)
    {
        // The submission result is only logged, as success or as an error naming the leaderboard.
        Social.ReportScore(score,
                        LeaderboardId,
                        (bool success) =>
                        {
                            if (success)
                            {
                                Debug.Log("LordeNorUserAccount, leaderboard score updated, " + LeaderboardId);
                            } else {
                                Debug.LogError("LordeNorUserAccount, failed to update leaderboard: " + LeaderboardId);
                            }
                        });
    }
}
