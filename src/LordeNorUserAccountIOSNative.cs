/*
 * Implements LordeNorUserAccount on iOS, with Game Center events feeding a PlayFab login.
 * InitializeNativeGameService subscribes IOS_OnAuthFinished and OnLeaderboardScoreSubmitted to
 * GameCenterManager. A sign-in attempt then calls Init and RetrievePlayerSignature, and the result
 * arrives through the auth event: success passes the Game Center player id to
 * AuthenticateGameCenterAccountPlayFab, and failure goes to OnSignOut. Invitation counting and the
 * inbox do nothing on this platform.
 */
using PlayFab;
using UnityEngine;

public class LordeNorUserAccountIOSNative : LordeNorUserAccount
{

    public LordeNorUserAccountIOSNative()
    {
    }

    public override void InitializeNativeGameService()
    {
        // Must run before any sign-in, since the auth result only reaches this class through these
        // events; each extra call adds another subscription.
        GameCenterManager.OnAuthFinished += IOS_OnAuthFinished;
        GameCenterManager.OnScoreSubmitted += OnLeaderboardScoreSubmitted;
    }

    public override bool IsAuthenticated()
    {
        return GameCenterManager.IsPlayerAuthenticated && PlayFabClientAPI.IsClientLoggedIn();
    }

    public override void TrySignIn()
    {
        if (IsAuthenticated())
        {
            return;
        }
        // TrySignIn and TrySilentSignIn behave the same here: both start Game Center and wait for
        // IOS_OnAuthFinished.
        GameCenterManager.Init();
        GameCenterManager.RetrievePlayerSignature();

    }

    public override void UpdateInvitationCount()
    {
        if (IsAuthenticated())
        {
        }

    }

    public override void TrySilentSignIn()
    {
        if (IsAuthenticated())
        {
            return;
        }
        GameCenterManager.Init();
        GameCenterManager.RetrievePlayerSignature();

    }

    public override void SignOut()
    {
        // Only the base sign-out runs; GameCenterManager is not told to sign out.
        base.SignOut();
    }

    public override string GetPlayerUsername()
    {
        // The name getters return the Game Center alias, or an empty string when no player is
        // loaded.
        string value = string.Empty;
        if (GameCenterManager.Player != null)
        {
            value = GameCenterManager.Player.Alias;
        }
        return value;
    }
    public override string GetPlayerDisplayName()
    {
        string value = string.Empty;
        if (GameCenterManager.Player != null)
        {
            value = GameCenterManager.Player.Alias;
        }
        return value;
    }

    public override string GetPlayerNativeDisplayName()
    {
        string value = string.Empty;
        if (GameCenterManager.Player != null)
        {
            value = GameCenterManager.Player.Alias;
        }
        return value;    
    }

    public override string GetPlayerID()
    {
        // Unlike the name getters, GetPlayerID and GetPlayerImage read Player without a null
        // check, so a player must already be loaded.
        return GameCenterManager.Player.Id;
    }

    public override Texture2D GetPlayerImage()
    {

        return GameCenterManager.Player.BigPhoto;
    }

    public override void GetInvitationInbox()
    {

    }

    public override void ShowLeaderBoardsUI()
    {
       
        GameCenterManager.ShowLeaderboards();

    }

    public override void ShowAchievementUI()
    {
        GameCenterManager.ShowAchievements();
    }




    private void IOS_OnAuthFinished(SA.Common.Models.Result res)
    {
        if (res.IsSucceeded)
        {
            Debug.Log("[LordeNorUserAcount] Game Center Auth Successfull");
            Debug.Log("Player Auth ID: " + GameCenterManager.Player.Id + ", Alias: " + GameCenterManager.Player.Alias);

            Debug.Log("Attempting to authenticate with playfab...");
            // The Game Center player id is what links this device's player to the PlayFab account.
            AuthenticateGameCenterAccountPlayFab(GameCenterManager.Player.Id);
        }
        else
        {
            Debug.Log("[LordeNorUserAcount] Game Center Player authentication failed");
            OnSignOut();
        }

    }

    void TryGetThirdPartyAuthForFirebase()
    {
    }





    #region native_leaderboard_achivement_calls

    public void WriteAchievement_Native(string Id, float PercentComplete)
    {
        // GameCenterManager takes the percentage first and the id second, the reverse of this
        // method's parameter order.
        GameCenterManager.SubmitAchievement(PercentComplete, Id);
    }

    public void WriteLeaderboard_Native(string LeaderboardId, long score)
    {
        // The outcome arrives later through OnLeaderboardScoreSubmitted, which is subscribed in
        // InitializeNativeGameService.
        GameCenterManager.ReportScore(score, LeaderboardId, 0L);
    }

    //Leaderboard score callback when completed
    public void OnLeaderboardScoreSubmitted(GK_LeaderboardResult result)
    {
        // Only failures are logged; a success does nothing.
        if (result.IsSucceeded)
        {

        }
        else
        {
            Debug.LogError("LordeNorUserAccount, failed to update leaderboard: ");
        }
    }
    #endregion
}
