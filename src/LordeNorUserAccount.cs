/*
 * Keeps the signed-in player's account state for the game in a lazily created singleton that logs
 * into PlayFab, pulls the player's currency, statistics, inventory, characters, user data and
 * title data, and caches them locally. Login runs as a chain of asynchronous callbacks: a PlayFab
 * login, then the updatePlayerInfoOnLogin server script, then a combined-info fetch whose success
 * handler syncs each section in a fixed order and only then reports sign-in. A failure in the
 * login, the login script or the data fetch signs the player out. After a match, the
 * gameOverRequest server script returns new totals that replace the cached ones, and the player
 * level is derived from total XP and two title-data parameters. Observer lists are notified on
 * sign-in and sign-out, basic data changes, invitation updates and, once per registration, game
 * over.
 */
using BehaviorDesigner.Runtime.Tasks;
using PlayFab;
using PlayFab.ClientModels;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SmartLocalization;

/// <summary>
/// Platform behaviour comes from virtual members that are empty or return empty values here; a
/// platform subclass overrides them.
/// </summary>
public class LordeNorUserAccount
{
    /// <summary>
    /// Key of the virtual currency in PlayFab's currency dictionary; it is looked up in the
    /// currency sync and used as the price currency for catalog items and the reward purchase.
    /// </summary>
    public static string PLAYFAB_CURRENCY_CREDIT = "CR";
    /// <summary>
    /// Statistic names are compared with exact, case-sensitive equality against the names PlayFab
    /// returns in PlayfabResult_SyncPlayerStats, so they must match the server's statistic names
    /// character for character.
    /// </summary>
    public static string PLAYFAB_LEADERBOARD_XP = "XP";
    public static string PLAYFAB_LEADERBOARD_GamesPlayed = "Matches Played";
    public static string PLAYFAB_LEADERBOARD_Elimiations = "Eliminations";
    public static string PLAYFAB_LEADERBOARD_BeingEliminated = "Being Eliminated";
    public static string PLAYFAB_LEADERBOARD_SelfDestruct = "Self-Destruct";

    /// <summary>
    /// Defaults for the level formula until title data arrives; PlayfabResult_SyncTitleData
    /// overwrites these statics from the keys exponent_factor and starting_level.
    /// </summary>
    public static float PLAYFAB_TITLEDATA_EXPONENTFACTOR = 0.1f;
    public static int PLAYFAB_TITLEDATA_STARTLEVEL = 1;

    /// <summary>
    /// Server user-data key for the tutorial flag; the offline copy lives in PlayerPrefs under the
    /// differently cased key isTutorialComplete.
    /// </summary>
    public static string PLAYFAB_ISTUTORIALCOMPLETE = "IsTutorialComplete";

    /// <summary>
    /// Backing field for the Instance property and assigned only there.
    /// </summary>
    private static LordeNorUserAccount _instance;
    private MultiplayerController multiplayerController;

    //Player Information valules
    private SafeLong PlayerCredits;
    private SafeLong PlayerTotalExperience;
    private SafeLong PlayerLevel;

    //Player Statistic values
    private SafeLong Leaderboard_MatchesPlayed;
    private SafeLong Leaderboard_Elimations;
    private SafeLong Leaderboard_BeingEliminated;
    private SafeLong Leaderboard_SelfDestruct;

    /// <summary>
    /// Set when any inventory item class contains the text ad free; only SignOut clears it.
    /// </summary>
    public bool IsAdFreeVersion;
    /// <summary>
    /// Derived by UpdatePlayerLevelBasedOnXP: XPForNextLevel is the XP width of the current level
    /// and XPForCurrentLevel the XP earned inside it; both stay -1 until the first computation.
    /// </summary>
    private long XPForNextLevel;
    private long XPForCurrentLevel;

    /// <summary>
    /// Starts true; LoadLocalSettings replaces it from PlayerPrefs for offline players and
    /// PlayfabResult_SyncUserDataRecord from server data once signed in, and a missing value reads
    /// as false in both.
    /// </summary>
    public bool IsTutorialComplete = true;

    public int NumberOfInvitations;

    /// <summary>
    /// Set from GetPlayerID on login success and cleared on login failure.
    /// </summary>
    public string LastPlayerAuthenticated = string.Empty;

    /// <summary>
    /// Character sent with the last game-over request; OnPlayFabCloudSuccess reads it to pick whose
    /// statistics to update, so a second game-over call before the first reply overwrites it.
    /// </summary>
    private string LastCharacterPlayed = string.Empty;

    /// <summary>
    /// The full resync sets these flags, SignOut and a failed resync clear them, and
    /// UpdatePlayerLevelBasedOnXP only runs while both the stats and title flags are true.
    /// </summary>
    public bool IsTitleDataSynced;
    public bool IsPlayerDataSynced;
    public bool IsPlayerStatsSynced;

    private List<SignInObserver> signinObservers;
    private List<GameInvitationsObserver> gameInviteObservers;
    private List<PlayerBasicDataUpdateObserver> basicDataUpdateObserver;
    /// <summary>
    /// Public so callers can add themselves directly; NotifyGameOverObservers empties it after each
    /// notification, so each observer hears one game over per registration.
    /// </summary>
    public List<GameOverUpdateObserver> gameOverObservers;

    /// <summary>
    /// Protected so that only Instance and subclasses construct the account.
    /// </summary>
    protected LordeNorUserAccount()
    {
        Debug.Log("[LordeNorUserAccount] Creating instance of an lordenor user account singleton.");

        signinObservers = new List<SignInObserver>();
        gameInviteObservers = new List<GameInvitationsObserver>();
        basicDataUpdateObserver = new List<PlayerBasicDataUpdateObserver>();

        gameOverObservers = new List<GameOverUpdateObserver>();

        //Initialize native game service
        InitializeNativeGameService();

        // InitializeNativeGameService is virtual and has already run by this point, before the
        // SafeLong fields below exist, so an override sees them still null.
        multiplayerController = MultiplayerController.Instance;

        // -1 marks a value not yet loaded from the server; SignOut puts credits, XP and level back
        // to it.
        PlayerCredits = new SafeLong(-1);
        PlayerTotalExperience = new SafeLong(-1);
        PlayerLevel = new SafeLong(-1);

        Leaderboard_MatchesPlayed = new SafeLong(-1);
        Leaderboard_Elimations = new SafeLong(-1);
        Leaderboard_BeingEliminated = new SafeLong(-1);
        Leaderboard_SelfDestruct = new SafeLong(-1);

        XPForCurrentLevel = -1;
        XPForNextLevel = -1;
    }

    /// <summary>
    /// Applies the device language when SmartLocalization supports it, otherwise the localization
    /// default, then restores the sound flags written by SaveCurrentPlayerPreferences; a key absent
    /// from PlayerPrefs leaves the current setting untouched.
    /// </summary>
    public void LoadLocalSettings()
    {
        //Set language to device language
        SmartCultureInfo deviceLanguage = LanguageManager.Instance.GetDeviceCultureIfSupported();

        LanguageManager.SetDontDestroyOnLoad();
        if (deviceLanguage != null)
        {
            Debug.Log("[LordeNorUserAccount::Constructor], Updating device language: " + deviceLanguage.englishName);
            LanguageManager.Instance.ChangeLanguage(deviceLanguage);
            SettingsPreferences.Language = deviceLanguage.languageCode;
        }
        else
        {
            Debug.Log("[LordeNorUserAccount::Constructor], Device langage is not available in current application:" + Application.systemLanguage);
            SettingsPreferences.Language = LanguageManager.Instance.defaultLanguage;
        }

        //Load player preferences from builtin settings
        if (PlayerPrefs.HasKey("isMusicOn"))
        {
            SettingsPreferences.MusicOn = SettingsPreferences.GetPlayerPrefBool("isMusicOn");
        }


        if (PlayerPrefs.HasKey("isSFXOn"))
        {
            SettingsPreferences.SFXOn = SettingsPreferences.GetPlayerPrefBool("isSFXOn");
        }

        //For offline players, the tutorial status is saved via playerpref, so restore this.
        if (this.IsAuthenticated() == false)
        {
            // Only offline players take the tutorial flag from PlayerPrefs; signed-in players keep
            // the field until the server sync sets it, and a device that never saved the key
            // counts as not having finished the tutorial.
            if (PlayerPrefs.HasKey("isTutorialComplete"))
            {
                IsTutorialComplete = SettingsPreferences.GetPlayerPrefBool("isTutorialComplete");
            }
            else
            {
                IsTutorialComplete = false;
            }
        }

    }
    #region Abstract Login Methods 
    /// <summary>
    /// IsAuthenticated returning false in this base class makes the shared code behave as offline
    /// unless a subclass overrides it.
    /// </summary>
    public virtual void InitializeNativeGameService()
    {

    }

    public virtual void TrySignIn()
    {

    }

    public virtual void TrySilentSignIn()
    {

    }

    /// <summary>
    /// Calls every registered game-over observer once, then drops them all by swapping in a fresh
    /// list. The loop walks the live list, so an observer that registers from inside its callback
    /// changes that list and the List enumerator throws.
    /// </summary>
    public void NotifyGameOverObservers()
    {
        foreach (GameOverUpdateObserver observer in gameOverObservers)
        {
            observer.OnGameOverUpdateNotification();
        }

        gameOverObservers = new List<GameOverUpdateObserver>();
    }

    /// <summary>
    /// Clears PlayFab credentials and resets cached values only when a PlayFab session exists, but
    /// notifies sign-in observers in every case, so failure handlers can call it even when login
    /// never completed.
    /// </summary>
    public virtual void SignOut()
    {
        if(PlayFabClientAPI.IsClientLoggedIn() == true)
        {
            PlayFabClientAPI.ForgetAllCredentials();
            PlayerCredits.SetValue(-1);
            PlayerTotalExperience.SetValue(-1);
            PlayerLevel.SetValue(-1);
            // Clearing the sync flags blocks level recomputation until the next full resync.
            IsPlayerDataSynced = IsPlayerStatsSynced = IsTitleDataSynced = IsAdFreeVersion = false;
            // Basic-data listeners see the -1 values at once.
            NotifyBasicDataListeners();
        }
        
        // Sign-in observers get the same OnNotifyUserSignIn call here as on a successful sign-in.
        OnSignOut();
    }

    public virtual bool IsAuthenticated()
    {
        return false;
    }

    public virtual string GetPlayerUsername()
    {
        return string.Empty;
    }

    public virtual string GetPlayerDisplayName()
    {
        return string.Empty;
    }

    public virtual string GetPlayerNativeDisplayName()
    {
        return string.Empty;
    }

    public virtual string GetPlayerID()
    {
        return string.Empty;
    }

    public virtual Texture2D GetPlayerImage()
    {
        return null;
    }

    public virtual void GetInvitationInbox()
    {

    }
    #endregion
    #region Leaderboard and Achievments
    /// <summary>
    /// Empty in the base class; platform subclasses supply the leaderboard and achievement screens.
    /// </summary>
    public virtual void ShowLeaderBoardsUI()
    {

    }

    public virtual void ShowAchievementUI()
    {

    }
    #endregion

    #region Playfab Login Methods
    /// <summary>
    /// Selects the sections fetched by ReSyncAllServerData, whose success callback reads them from
    /// the result payload; read-only user data is not requested.
    /// </summary>
    public GetPlayerCombinedInfoRequestParams GetLoginRequestParams()
    {
        GetPlayerCombinedInfoRequestParams request = new GetPlayerCombinedInfoRequestParams
        {
            GetUserVirtualCurrency = true,
            GetUserInventory = true,
            GetUserAccountInfo = true,
            GetUserData = true,
            GetUserReadOnlyData = false,
            GetCharacterInventories = true,
            GetCharacterList = true,
            GetPlayerStatistics = true,
            GetTitleData = true,
        };

        return request;
    }

    /// <summary>
    /// Each login entry point shares OnPlayFabLoginSuccess and OnPlayFabLoginFailure; CreateAccount
    /// true makes PlayFab create an account for an unseen identity, which result.NewlyCreated then
    /// reports.
    /// </summary>
    public void AuthenticateGoogleAccountPlayFab(string serverauthcode)
    {
        Debug.Log("[LordeNorUserAccount] Authenticating with GooglePlayAccountPlayFab...");
        LoginWithGoogleAccountRequest request = new LoginWithGoogleAccountRequest
        {
            ServerAuthCode = serverauthcode,
            TitleId = PlayFabSettings.TitleId,
            CreateAccount = true,
        };
        PlayFabClientAPI.LoginWithGoogleAccount(request, OnPlayFabLoginSuccess, OnPlayFabLoginFailure);
    }

    public void AuthenticateAndroidDevicePlayFab()
    {
        Debug.Log("[LordeNorUserAccount] Authenticating with Android Device ID...");
        // Uses Unity's device identifier, so this account is bound to the device rather than to a
        // platform player identity.
        LoginWithAndroidDeviceIDRequest request = new LoginWithAndroidDeviceIDRequest
        {
            AndroidDeviceId = SystemInfo.deviceUniqueIdentifier,
            AndroidDevice = SystemInfo.deviceModel,
            TitleId = PlayFabSettings.TitleId,
            CreateAccount = true
        };
        PlayFabClientAPI.LoginWithAndroidDeviceID(request, OnPlayFabLoginSuccess, OnPlayFabLoginFailure);
    }

    public void AuthenticateGameCenterAccountPlayFab(string playerID)
    {
        Debug.Log("[LordeNorUserAccount] Authenticating with GameCenterAccountPlayFab...");
        LoginWithGameCenterRequest request = new LoginWithGameCenterRequest
        {
            PlayerId = playerID,
            TitleId = PlayFabSettings.TitleId,
            CreateAccount = true,
        };

        PlayFabClientAPI.LoginWithGameCenter(request, OnPlayFabLoginSuccess, OnPlayFabLoginFailure);
    }

    /// <summary>
    /// First link of the login chain: the login-script update runs next and its success triggers
    /// the full resync, so sign-in observers hear nothing until that resync finishes.
    /// </summary>
    private void OnPlayFabLoginSuccess(PlayFab.ClientModels.LoginResult result)
    {
        // GetPlayerID is virtual; the base version returns an empty string.
        LastPlayerAuthenticated = GetPlayerID();

        Debug.Log("[LordeNorUserAccount] Playab authentication succeeded.");

        bool NewUserCreated = result.NewlyCreated;

        //If we create an account, we issue a credit for a new player!!
        if (NewUserCreated == true)
        {
            // Only a newly created account marks the welcome achievement as synced and writes it
            // at 100 percent through the native hook.
            LordenorLeaderboardAchievements.Instance.AchievIsSynced_Welcome = true;
            LordeNorUserAccount.Instance.WriteAchievement_Native(LordenorLeaderboardAchievements.Instance.ScriptRef.Achievements_Welcome, 100);
        }

        UpdatePlayerInfoOnLoginRequest();
    }

    /// <summary>
    /// Runs the updatePlayerInfoOnLogin server script with the client's protocol version; any error
    /// from it signs the player out before local data is loaded.
    /// </summary>
    public void UpdatePlayerInfoOnLoginRequest()
    {
        

        //Call playfab request
        ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest
        {
            FunctionName = "updatePlayerInfoOnLogin",
            FunctionParameter = new
            {
                PlayfabProtocolVersion = GlobalParameters.PlayfabProtocolVersion,
            },
            GeneratePlayStreamEvent = true
        };

        PlayFabClientAPI.ExecuteCloudScript(request, OnUpdatePlayerInfoOnLoginRequestSuccess, OnUpdatePlayerInfoOnLoginRequestFailure, null);
    }

    private void OnUpdatePlayerInfoOnLoginRequestSuccess(ExecuteCloudScriptResult result)
    {
        // A script that fails on the server still reaches this success callback with result.Error
        // set, so both that case and a transport failure in the next handler end in SignOut.
        if (result.Error == null)
        {
            ReSyncAllServerData();
        }
        else
        {
            GenericErrorLog.Instance.LogErrorToDisplay("[TaldetoUserAccount] Playfab Update player info failed" + result.Error.Message, result.Error.Message);
            Debug.LogError("[TaldetoUserAccount] " + result.Error.Message);
            SignOut();
        }
    }

    private void OnUpdatePlayerInfoOnLoginRequestFailure(PlayFabError error)
    {
        GenericErrorLog.Instance.LogErrorToDisplay("[TaldetoUserAccount API Call] Playfab update player info failed. " + error.ErrorMessage, error.GenerateErrorReport());
        Debug.LogError(error.GenerateErrorReport());

        SignOut();
    }

    private void OnPlayFabLoginFailure(PlayFabError error)
    {
        // SignOut below then notifies sign-in observers; its reset block is skipped when PlayFab
        // holds no session.
        LastPlayerAuthenticated = string.Empty;

        Debug.Log("[LordeNorUserAccount] Playab authentication failed.");
        Debug.LogError("Failure Report...:");
        Debug.LogError(error.GenerateErrorReport());

        this.SignOut();

        GenericErrorLog.Instance.LogErrorToDisplay("[TaldetoUserAccount API Call] Playfab authentication failed." + error.ErrorMessage, error.GenerateErrorReport());
        Debug.LogError(error.GenerateErrorReport());
    }

    /// <summary>
    /// Sends the match outcome to the gameOverRequest server script, which returns the new totals;
    /// local counters change only when that reply arrives in OnPlayFabCloudSuccess.
    /// </summary>
    public void PlayFabCloudGameEndCall(int secondsInGame, int placeInGame, string characterInGame, int numEliminations, int numSelfDestroy, int numBeingEliminated, bool isOnlinePlay, string gameMode, AIDifficultLevel aiDifficulty)
    {
        Debug.Log("[PlayFabCloudGameEndGameCall] Game ended, sending message to server..." + "<sec in game>=" + secondsInGame + " <place>=" + placeInGame);
        LastCharacterPlayed = characterInGame;
        ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest
        {
            FunctionName = "gameOverRequest",
            FunctionParameter = new
            {
                PlayfabProtocolVersion = GlobalParameters.PlayfabProtocolVersion,
                SecondsInGame = secondsInGame,
                PlaceInGame = placeInGame,
                AppliedCharacter = characterInGame,
                Eliminations = numEliminations,
                SelfDestruct = numSelfDestroy,
                BeingEliminated = numBeingEliminated,
                IsOnlinePlay = isOnlinePlay,
                GameMode = gameMode,
                AIDifficuty= aiDifficulty
            },
            GeneratePlayStreamEvent = true
        };

        PlayFabClientAPI.ExecuteCloudScript(request, OnPlayFabCloudSuccess, OnPlayFabCloudFailure, null);
    }

    /// <summary>
    /// Replaces cached totals with the values the server returns rather than adding this match's
    /// numbers locally.
    /// </summary>
    private void OnPlayFabCloudSuccess(ExecuteCloudScriptResult result)
    {
        if (result.Error == null)
        {
            if (result.FunctionResult == null)
            {
                // This path returns before notifying, so registered game-over observers are not
                // called and stay registered.
                Debug.Log("[OnPlayfabCloudSuccess::EndGame] No function result returned from server");
                GenericErrorLog.Instance.LogErrorToDisplay("[EndGame] (API) No repsonse from server.", "[EndGame] (API) No repsonse from server.");
                return;

            }

            try
            {
                // FunctionResult is turned back into JSON text and parsed into the typed result;
                // any exception in this block lands in the catch below.
                JSON_GameOverCloudScriptResult gameoverresult = PlayFab.Json.PlayFabSimpleJson.DeserializeObject<JSON_GameOverCloudScriptResult>(result.FunctionResult.ToString());
                long xp = gameoverresult.XP;
                long credits = gameoverresult.Credits;
                long gamesPlayed = gameoverresult.GamesPlayed;
                long eliminations = gameoverresult.Eliminations;
                long selfDestruct = gameoverresult.SelfDestruct;
                long beingEliminated = gameoverresult.BeingEliminated;

                //Character Statistics
                long chr_matches_played = gameoverresult.CharacterGamesPlayed;
                long chr_elimniations = gameoverresult.CharacterEliminations;
                long chr_destroyed = gameoverresult.CharacterSelfDestruct;
                long chr_eliminated = gameoverresult.CharacterBeingEliminated;

                Debug.Log("[OnPlayfabCloudSuccess] Updating XP and Credits from post game request...<xp>=" + xp.ToString() + ", <credits>" + credits);

                // Each update stores its value, but only the XP and credit updates notify
                // listeners and only XP recomputes the level, so the explicit notification further
                // down also covers the leaderboard counters.
                UpdateLocalPlayerExperienceValue(xp);
                UpdateLocalPlayer_Leaderboard_GamesPlayed(gamesPlayed);
                UpdateLocalPlayer_Leaderboard_Elimations(eliminations);
                UpdateLocalPlayer_Leaderboard_BeingEliminated(beingEliminated);
                UpdateLocalPlayer_Leaderboard_SelfDestruct(selfDestruct);
                UpdatePlayerCreditValue(credits);

                //Updating character statistic information
                TaldetoCharacterInfos charinfo = CharacterBuilder.instance.GetCharacterInfosFromPlayfabID(LastCharacterPlayed);
                if (charinfo != null)
                {
                    charinfo.WriteLocal_CharacterStatstics(chr_matches_played, chr_elimniations, chr_eliminated, chr_destroyed);
                }

                // Game-over observers run before the leaderboard and achievement push, and
                // basic-data listeners are notified even when no value changed.
                this.NotifyGameOverObservers();
                this.NotifyBasicDataListeners();

                LordenorLeaderboardAchievements.Instance.SyncLeaderboardInfoWithServer(xp, eliminations, gamesPlayed);
                LordenorLeaderboardAchievements.Instance.PushAchievementsToServer();
            }
            catch (Exception ex)
            {
                Debug.LogError("[TaldetoUserAccount] Failed in handling playfab ongameover result.");
                Debug.LogError("[TaldetoUserAccount] " + ex.Message);
                Debug.LogError("[TaldetoUserAccount] " + ex.Data.ToString());
                Debug.LogError("[TaldetoUserAccount] Stack trace: " + ex.StackTrace);

                // On a bad reply, observers are still notified and cleared, unlike the null-result
                // and server-error paths.
                this.NotifyGameOverObservers();
                this.NotifyBasicDataListeners();

                GenericErrorLog.Instance.LogErrorToDisplay("[TaldetoUserAccount] (API) Failed to read end game response: " + ex.Message, ex.Message);
            }
        }
        else
        {
            GenericErrorLog.Instance.LogErrorToDisplay("[TaldetoUserAccount] End game computation failed: " + result.Error.Message, result.Error.StackTrace);
            Debug.LogError("[TaldetoUserAccount] " + result.Error.Message);
            Debug.LogError("[TaldetoUserAccount] " + result.Error.StackTrace);
        }
    }

    private void OnPlayFabCloudFailure(PlayFabError error)
    {
        GenericErrorLog.Instance.LogErrorToDisplay("[TaldetoUserAccount API] End game outbound message failed: " + error.ErrorMessage, error.GenerateErrorReport());
        Debug.LogError("[TaldetoUserAccount] " + error.GenerateErrorReport());
    }


    #endregion
    /// <summary>
    /// Creates the singleton on first access; the concrete type is always
    /// LordeNorUserAccountAndroidNative, on whatever platform the code runs.
    /// </summary>
    public static LordeNorUserAccount Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new LordeNorUserAccountAndroidNative();
            }

            return _instance;
        }
    }

    /// <summary>
    /// Writes the music and SFX flags under the keys LoadLocalSettings reads back.
    /// </summary>
    public void SaveCurrentPlayerPreferences()
    {
        Debug.Log("LordeNorUserAccount::SaveCurrentPlayerPreferences, saving...");
        SettingsPreferences.SetPlayerPrefBool("isMusicOn", SettingsPreferences.MusicOn);
        SettingsPreferences.SetPlayerPrefBool("isSFXOn", SettingsPreferences.SFXOn);
    }

    /// <summary>
    /// Final step of login, called only from the resync success callback: plays the sign-in sound,
    /// notifies sign-in observers, then runs the platform hook.
    /// </summary>
    private void OnSuccessfullSignIn()
    {
        AudioController.Play(AudioHelper.SignInComplete);
        NotifySignInListeners();
        OnSigninPlatformSpecific();
    }

    public virtual void OnSigninPlatformSpecific()
    {
    }

    public void OnSignOut()
    {
        Debug.Log("User Signing out...");
        NotifySignInListeners();
    }

    //Observes
    public void RegisterSignInListener(SignInObserver observer, bool IsInstantNotify)
    {
        // IsInstantNotify gives the caller the current state at once; the list has no duplicate
        // check, so registering twice means two notifications per event and needs two unregisters.
        if (IsInstantNotify == true)
        {
            observer.OnNotifyUserSignIn();
        }
        signinObservers.Add(observer);
    }

    public void UnRegisterSignInListener(SignInObserver observer)
    {
        signinObservers.Remove(observer);
    }

    /// <summary>
    /// Walks the live list, so an observer that registers or unregisters inside OnNotifyUserSignIn
    /// makes the List enumerator throw.
    /// </summary>
    private void NotifySignInListeners()
    {
        foreach (SignInObserver observer in signinObservers)
        {
            observer.OnNotifyUserSignIn();
        }
    }

    public virtual void UpdateInvitationCount()
    {

    }

    public void RegisterGameInviteUpdateListener(GameInvitationsObserver observer)
    {
        // Unlike sign-in registration, invitation and basic-data registration always notify at
        // once, before the observer is added.
        observer.OnNotifyGameInviteUpdate();
        gameInviteObservers.Add(observer);
    }

    public void UnRegisterGameInviteUpdateListener(GameInvitationsObserver observer)
    {
        gameInviteObservers.Remove(observer);
    }

    protected void NotifyGameInvitationListeners()
    {
        foreach (GameInvitationsObserver observer in gameInviteObservers)
        {
            observer.OnNotifyGameInviteUpdate();
        }
    }

    public void RegisterBasicDataListener(PlayerBasicDataUpdateObserver observer)
    {
        observer.OnPlayerBasicDataNotification();
        basicDataUpdateObserver.Add(observer);
    }

    public void UnRegisterBasicDataListener(PlayerBasicDataUpdateObserver observer)
    {
        basicDataUpdateObserver.Remove(observer);
    }

    /// <summary>
    /// The callback carries no data, so listeners must read the current values through the getters.
    /// </summary>
    public void NotifyBasicDataListeners()
    {
        foreach (PlayerBasicDataUpdateObserver observer in basicDataUpdateObserver)
        {
            observer.OnPlayerBasicDataNotification();
        }
    }


    //Player Information Methods - Online
    #region PlayerInformation Methods

    public void UpdatePlayerCreditValue(long value)
    {
        Debug.Log("Updating player credits..." + value);

        // Listeners hear only about real changes: a resync returning the same 250 credits stores
        // 250 again silently, while 250 arriving after a sign-out's -1 triggers a notification.
        bool isViewNotificationRequired = false;

        if (PlayerCredits.GetValue() != value)
        {
            isViewNotificationRequired = true;
        }

        PlayerCredits.SetValue(value);

        if (isViewNotificationRequired == true)
        {
            NotifyBasicDataListeners();
        }
    }

    /// <summary>
    /// Fetches the sections from GetLoginRequestParams in one PlayFab call; success runs the whole
    /// sync sequence and ends in OnSuccessfullSignIn, failure clears the sync flags and signs out.
    /// </summary>
    public void ReSyncAllServerData()
    {
        GetPlayerCombinedInfoRequest request = new GetPlayerCombinedInfoRequest
        {
            InfoRequestParameters = LordeNorUserAccount.Instance.GetLoginRequestParams()
        };


        PlayFabClientAPI.GetPlayerCombinedInfo(request, ReSyncAllServerDataSuccessCallback, ReSyncAllServerDataFailureCallback);
    }

    public void ReSyncAllServerDataSuccessCallback(GetPlayerCombinedInfoResult result)
    {
        //Get Result payloads
        GetPlayerCombinedInfoResultPayload infoResult = result.InfoResultPayload;
        Dictionary<string, int> currencyResult = infoResult.UserVirtualCurrency;
        List<ItemInstance> inventoryResult = infoResult.UserInventory;
        List<CharacterInventory> characterInventoryResult = infoResult.CharacterInventories;
        UserAccountInfo accountInfoResult = infoResult.AccountInfo;
        List<CharacterResult> characterlistResult = infoResult.CharacterList;
        List<StatisticValue> playerstatsResult = infoResult.PlayerStatistics;
        Dictionary<string, UserDataRecord> userdataResult = infoResult.UserData;
        Dictionary<string, string> titleData = infoResult.TitleData;

        // Both flags are raised before the steps run, so the title-data step can already compute a
        // level from the XP held so far, and the stats step recomputes it if XP changes; the
        // currency step may lower IsPlayerDataSynced again.
        IsPlayerDataSynced = true;
        IsPlayerStatsSynced = true;

        //Syncing process
        PlayfabResult_SyncTitleData(titleData);
        PlayfabResult_SyncUserAccountInfo(accountInfoResult);
        PlayfabResult_SyncUserDataRecord(userdataResult);
        PlayfabResult_SyncCurrency(currencyResult);
        PlayfabResult_SyncCharacterList(characterlistResult); //Reference character names which have been sync'd ^
        PlayfabResult_SyncPlayerStats(playerstatsResult);
        PlayfabResult_SyncUserInventory(inventoryResult); //Reference character names which have been sync'd ^

        // Runs after the character-list step, which has unlocked each matched character and stored
        // its PlayFab character id.
        foreach(TaldetoCharacterInfos character in CharacterBuilder.instance.ScriptRef.characterInfos)
        {
            character.SyncAllCharacterExtraDataWithServer();
        }

        // The catalog request is asynchronous, so prices may still be loading when
        // OnSuccessfullSignIn below notifies sign-in observers.
        SyncPlayfabCatelog();

        CharacterBuilder.instance.LoadPreferencesFromRemoveServer();

        OnSuccessfullSignIn();

        LordenorLeaderboardAchievements.Instance.PushAchievementsToServer();
    }


    //Player Information Methods
    public void PlayfabResult_SyncCurrency(Dictionary<string, int> currency)
    {
        // Credits arrive as int and are widened to long; a response without the CR currency marks
        // player data as not synced and leaves the cached credits unchanged.
        if (currency.ContainsKey(PLAYFAB_CURRENCY_CREDIT) == true)
        {
            UpdatePlayerCreditValue((long) currency[PLAYFAB_CURRENCY_CREDIT]);
            IsPlayerDataSynced = true;
        } else
        {
            IsPlayerDataSynced = false;
            Debug.Log("[LordeNorUserAccount] Unable to find currency during update for:" + PLAYFAB_CURRENCY_CREDIT);
        }
    }

    /// <summary>
    /// Each item is offered to the characters in list order, stopping at the first that accepts it,
    /// then to the player card builder; an item nobody claims is only logged. Any item whose class
    /// contains ad free turns on the ad-free flag, whether claimed or not.
    /// </summary>
    public void PlayfabResult_SyncUserInventory(List<ItemInstance> UserInventory)
    {
        foreach (ItemInstance item in UserInventory)
        {
            if (item.ItemClass.Contains("ad free"))
            {
                IsAdFreeVersion = true;
            }

            bool DidSync = false;
            foreach (TaldetoCharacterInfos character in CharacterBuilder.instance.ScriptRef.characterInfos)
            {
                DidSync = character.SyncCharacterInventory(item);
                if (DidSync == true)
                {
                    break;
                }
            }

            if (DidSync == false)
            {
                DidSync = PlayerCardBuilder.instance.SyncPlayerCardInventory(item);
            }

            if (DidSync == false)
            {
                Debug.LogError("[PlayfabResult_UserInventorySync] Unable to find local asset for remote: " + item.ItemId);
            }
        }
    }

    /// <summary>
    /// Matches entries by PlayFab character id, so the ids set by PlayfabResult_SyncCharacterList
    /// must already be in place.
    /// </summary>
    public void PlayfabResult_SyncCharacterInventory(List<CharacterInventory> CharacterInventory)
    {
        TaldetoCharacterInfos characterInfo = null;
        foreach (CharacterInventory entry in CharacterInventory)
        {
            characterInfo = CharacterBuilder.instance.GetCharacterInfosFromPlayfabID(entry.CharacterId);

            if (characterInfo != null)
            {
                characterInfo.SyncCharacterInventory(entry.Inventory);
            } else
            {
                Debug.Log("[Lordenoruseraccount] Unable to find remote character locally for inventory sync: " + entry.CharacterId);
            }
        }
    }

    public void PlayfabResult_SyncUserAccountInfo(UserAccountInfo accountInfo)
    {
    }

    /// <summary>
    /// Matches by character name; each listed character unlocks the local one and records its
    /// PlayFab id, which later lookups by id rely on. Characters missing from the list are not
    /// relocked here.
    /// </summary>
    public void PlayfabResult_SyncCharacterList(List<CharacterResult> characterList)
    {
        foreach (CharacterResult character in characterList)
        {
            TaldetoCharacterInfos mCharacter = CharacterBuilder.instance.GetCharacterInfos(character.CharacterName);
            if (mCharacter != null)
            {
                mCharacter.IsLocked = false;
                mCharacter.PlayfabSessionCharacterID = character.CharacterId;
            } else
            {
                Debug.Log("[LordeNorUserAccount] Unable to find local character for remote listing: " + character.CharacterName);
            }
        }
    }

    /// <summary>
    /// A missing statistic is stored as 0 rather than left at -1, so a new player shows zero
    /// counts; listeners are notified once at the end.
    /// </summary>
    public void PlayfabResult_SyncPlayerStats(List<StatisticValue> stats)
    {
        //XP
        StatisticValue statistic = stats.Find(v => v.StatisticName == PLAYFAB_LEADERBOARD_XP);

        IsPlayerStatsSynced = true;

        if (statistic != null)
        {
            UpdateLocalPlayerExperienceValue(statistic.Value);
        } else
        {
            UpdateLocalPlayerExperienceValue(0);
            Debug.Log("[LordeNorUserAccount] Unable to find statistic during update for user:" + PLAYFAB_LEADERBOARD_XP);
        }

        //Games Played
        statistic = stats.Find(v => v.StatisticName == PLAYFAB_LEADERBOARD_GamesPlayed);
        if (statistic != null)
        {
            UpdateLocalPlayer_Leaderboard_GamesPlayed(statistic.Value);
        }
        else
        {
            UpdateLocalPlayer_Leaderboard_GamesPlayed(0);
            Debug.Log("[LordeNorUserAccount] Unable to find statistic during update for user:" + PLAYFAB_LEADERBOARD_GamesPlayed);
        }

        //Eliminations
        statistic = stats.Find(v => v.StatisticName == PLAYFAB_LEADERBOARD_Elimiations);
        if (statistic != null)
        {
            UpdateLocalPlayer_Leaderboard_Elimations(statistic.Value);
        }
        else
        {
            UpdateLocalPlayer_Leaderboard_Elimations(0);
            Debug.Log("[LordeNorUserAccount] Unable to find statistic during update for user:" + PLAYFAB_LEADERBOARD_Elimiations);
        }

        //Being Eliminated
        statistic = stats.Find(v => v.StatisticName == PLAYFAB_LEADERBOARD_BeingEliminated);
        if (statistic != null)
        {
            UpdateLocalPlayer_Leaderboard_BeingEliminated(statistic.Value);
        }
        else
        {
            UpdateLocalPlayer_Leaderboard_BeingEliminated(0);
            Debug.Log("[LordeNorUserAccount] Unable to find statistic during update for user:" + PLAYFAB_LEADERBOARD_BeingEliminated);
        }

        //Self Desstruc
        statistic = stats.Find(v => v.StatisticName == PLAYFAB_LEADERBOARD_SelfDestruct);
        if (statistic != null)
        {
            UpdateLocalPlayer_Leaderboard_SelfDestruct(statistic.Value);
        }
        else
        {
            UpdateLocalPlayer_Leaderboard_SelfDestruct(0);
            Debug.Log("[LordeNorUserAccount] Unable to find statistic during update for user:" + PLAYFAB_LEADERBOARD_SelfDestruct);
        }

        NotifyBasicDataListeners();
    }

    public void PlayfabResult_SyncUserDataRecord(Dictionary<string, UserDataRecord> userdata)
    {
        if (userdata.ContainsKey(PLAYFAB_ISTUTORIALCOMPLETE) == true)
        {
            // Convert.ToBoolean accepts True or False in any letter case and throws on other text;
            // WriteLocalTutorialCompleted stores True, which reads back correctly.
            IsTutorialComplete = System.Convert.ToBoolean(userdata[PLAYFAB_ISTUTORIALCOMPLETE].Value);
        } else
        {
            IsTutorialComplete = false;
        }

        if (userdata.ContainsKey(TaldetoCustomAssetWrapper.PLAYERCARD) == true)
        {
            // The player-card entry is handed over as its raw string value.
            PlayerCardBuilder.instance.LoadPreferencesFromFirebase(userdata[TaldetoCustomAssetWrapper.PLAYERCARD].Value);
        }
    }

    /// <summary>
    /// A key absent from title data keeps the earlier value, whether that is the default or one
    /// from a previous sync.
    /// </summary>
    public void PlayfabResult_SyncTitleData(Dictionary<string, string> result)
    {
        Debug.Log("[LordeNorUserAccount] Title Data sync successfull.");
        IsTitleDataSynced = true;

        bool proceedWithUpdate = true;

        //Sync operation to acquire exponent base factor
        if (result.ContainsKey("exponent_factor") == true)
        {
            // Invariant culture makes a value like 0.1 parse the same on devices whose locale uses
            // a decimal comma.
            float.TryParse(result["exponent_factor"], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out PLAYFAB_TITLEDATA_EXPONENTFACTOR);
        }

        if (result.ContainsKey("starting_level") == true)
        {
            LordeNorUserAccount.PLAYFAB_TITLEDATA_STARTLEVEL = System.Convert.ToInt32(result["starting_level"]);
        }
 
        if (proceedWithUpdate == true)
        {
            IsTitleDataSynced = true;
            UpdatePlayerLevelBasedOnXP();
            NotifyBasicDataListeners();
        }
    }

    /// <summary>
    /// Persists completion in PlayerPrefs for offline play and, when signed in, also writes True to
    /// the server user data that PlayfabResult_SyncUserDataRecord reads on the next sync.
    /// </summary>
    public void WriteLocalTutorialCompleted(bool Value)
    {

        IsTutorialComplete = true;
        SettingsPreferences.SetPlayerPrefBool("isTutorialComplete", Value);

        if (LordeNorUserAccount.Instance.IsAuthenticated() == true)
        {
            Dictionary<string, string> updatedData = new Dictionary<string, string>();
            updatedData.Add(LordeNorUserAccount.PLAYFAB_ISTUTORIALCOMPLETE, System.Convert.ToString(true));

            LordeNorUserAccount.Instance.UpdatePlayerData(updatedData);
        }
        
    }

    public void ReSyncAllServerDataFailureCallback(PlayFabError error)
    {
        // Clearing all three flags keeps level math blocked until a later resync succeeds.
        IsPlayerDataSynced = false;
        IsPlayerStatsSynced = false;
        IsTitleDataSynced = false;

        GenericErrorLog.Instance.LogErrorToDisplay("[TaldetoUserAccount] Signing out. Playfab remote data failed to sync" + error.ErrorMessage, error.GenerateErrorReport());
        Debug.LogError("[TaldetoUserAccount] " + error.GenerateErrorReport());
        SignOut();

    }

    /// <summary>
    /// Level = floor(sqrt(XP) * factor + startLevel), and level L begins at ((L - startLevel) /
    /// factor)^2 XP. With factor 0.1 and start 1, 3000 XP gives sqrt 54.77, times 0.1 is 5.48, plus
    /// 1 floors to level 6; level 6 begins at (5/0.1)^2 = 2500 and level 7 at (6/0.1)^2 = 3600, so
    /// XPForNextLevel is 1100 and XPForCurrentLevel 500.
    /// </summary>
    private void UpdatePlayerLevelBasedOnXP()
    {
        //XP should only be available if we have local data synced with the server.
        if (IsPlayerStatsSynced && IsTitleDataSynced)
        {
            double startingLevel = PLAYFAB_TITLEDATA_STARTLEVEL;
            // Math.Max turns the -1 not-loaded XP into 0, which yields the starting level instead
            // of the square root of a negative number.
            long newLevel = System.Convert.ToInt64(System.Math.Floor( (System.Math.Sqrt(System.Math.Max(0, this.GetPlayerExperienceValue())) * PLAYFAB_TITLEDATA_EXPONENTFACTOR)+ startingLevel));
             
            
            // The factor is a float, so these results sit close to the exact squares rather than
            // always on them; Convert.ToInt64 rounds to the nearest integer.
            long xpForNextLevel = System.Convert.ToInt64( (System.Math.Pow( (((newLevel+1) - PLAYFAB_TITLEDATA_STARTLEVEL)  / PLAYFAB_TITLEDATA_EXPONENTFACTOR), 2)));
            long xpForThisLevel = System.Convert.ToInt64((System.Math.Pow((((newLevel) - PLAYFAB_TITLEDATA_STARTLEVEL) / PLAYFAB_TITLEDATA_EXPONENTFACTOR), 2)));
            long totalXPelapsed = this.GetPlayerExperienceValue() - xpForThisLevel;

            PlayerLevel.SetValue(newLevel);
            XPForNextLevel = xpForNextLevel - xpForThisLevel;
            XPForCurrentLevel = totalXPelapsed;
        }
        else
        {
            Debug.Log("Unable to update player level based on XP, title data or player statistics are not yet sync'd");
        }
    }

    #endregion

    #region Store Methods
    public void RewardVideoCompleted()
    {
        //Purchase the free reward item on the server and increment player credits on success.
        PurchaseItemRequest request = new PurchaseItemRequest
        {
            CatalogVersion = "IAP_Catelog",
            ItemId = "RewardVideo",
            Price = 0,
            VirtualCurrency = PLAYFAB_CURRENCY_CREDIT
        };

        // The catalog version and item id are fixed strings, so the purchase succeeds only if the
        // PlayFab catalog holds that item.
        PlayFabClientAPI.PurchaseItem(request, RewardVideoPurchaseComplete, RewardVideoPurchaseFailed);
    }

    public void RewardVideoPurchaseComplete(PurchaseItemResult result)
    {
        // Adds 15 to the local credit count only; the next full resync replaces it with the
        // server's balance, and before the first sync the cached -1 becomes 14.
        LordeNorUserAccount.Instance.IncreasePlayerCreditValue(15);
    }

    public void RewardVideoPurchaseFailed(PlayFab.PlayFabError error)
    {
        GenericErrorLog.Instance.LogErrorToDisplay("Failed to process reward request. " + error.ErrorMessage, error.GenerateErrorReport());
        Debug.LogError(error.GenerateErrorReport());
    }
    #endregion

    #region Playfab Catelog
    public void SyncPlayfabCatelog()
    {
        // Prices come from the catalog version named by CharacterBuilder's script reference.
        GetCatalogItemsRequest request = new GetCatalogItemsRequest
        {
            CatalogVersion = CharacterBuilder.instance.ScriptRef.PLAYFAB_CATELOGVERSION
        };

        PlayFabClientAPI.GetCatalogItems(request, PlayfabCatelogResultSuccess, PlayfabCatelogResultError);
    }

    /// <summary>
    /// Each catalog item is read through the CR key of VirtualCurrencyPrices, and the dictionary
    /// indexer throws KeyNotFoundException for an item without a CR price, which ends the loop.
    /// </summary>
    public void PlayfabCatelogResultSuccess(PlayFab.ClientModels.GetCatalogItemsResult result)
    {
        TaldetoCustomAssetWrapper wrapper = null;
        foreach (PlayFab.ClientModels.CatalogItem item in result.Catalog)
        {
            wrapper = CharacterBuilder.instance.GetCustomWrapperFromPlayfabID(item.ItemId);
            if (wrapper != null)
            {
                wrapper.Cost = (ulong) item.VirtualCurrencyPrices[LordeNorUserAccount.PLAYFAB_CURRENCY_CREDIT];
                wrapper.IsSynedWithServer = true;
            }

            // Called for every item, including ones without a matching custom wrapper.
            CharacterBuilder.instance.SetCharacterInfoFromPlayfabToken(item.ItemId, (float)item.VirtualCurrencyPrices[PLAYFAB_CURRENCY_CREDIT]); //Load catelog items into portraits.

        }
    }

    public void PlayfabCatelogResultError(PlayFab.PlayFabError error)
    {
        GenericErrorLog.Instance.LogErrorToDisplay("[TaldetoUserAccount API Call] Failed to get inventory. " + error.ErrorMessage, error.GenerateErrorReport());
        Debug.LogError(error.GenerateErrorReport());
    }
    #endregion

    #region Playfab User Data Model
    /// <summary>
    /// Sends the given key and value pairs as PlayFab user data; the outcome is only logged.
    /// </summary>
    public void UpdatePlayerData(Dictionary<string, string> data)
    {
        UpdateUserDataRequest request = new UpdateUserDataRequest
        {
            Data = data
        };

        PlayFabClientAPI.UpdateUserData(request, UpdatePlayerDataSuccessfullCallback, UpdatePlayerDataFailureCallback);
    }

    public void UpdatePlayerDataSuccessfullCallback(PlayFab.ClientModels.UpdateUserDataResult result)
    {
        Debug.Log("[LordeNorUserAccount] Update player data successfull.");
    }

    public void UpdatePlayerDataFailureCallback(PlayFab.PlayFabError error)
    {
        GenericErrorLog.Instance.LogErrorToDisplay("[TaldetoUserAccount API Call] User info failed to sync. " + error.ErrorMessage, error.GenerateErrorReport());
        Debug.LogError(error.GenerateErrorReport());

    }

    #endregion

    //Player statitics methods

    #region PlayerInformation Methods

    public void IncreasePlayerCreditValue(long increase)
    {
        // The new value is derived from the cached one, so the result is only right once credits
        // are synced; see the -1 case in RewardVideoPurchaseComplete.
        UpdatePlayerCreditValue(GetPlayerCreditValue() + increase);
    }

    public void DecreasePlayerCreditValue(long decrease)
    {
        UpdatePlayerCreditValue(GetPlayerCreditValue() - decrease);
    }

    public long GetPlayerCreditValue()
    {
        return PlayerCredits.GetValue();
    }

    private void UpdateLocalPlayerExperienceValue(long value)
    {
        Debug.Log("Updating player experience..." + value);

        // Unlike the leaderboard counters, a changed XP value recomputes the level before
        // listeners are notified, so they read a matching level and progress; an unchanged value
        // skips both.
        bool isViewNotificationRequired = false;

        if (PlayerTotalExperience.GetValue() != value)
        {
            isViewNotificationRequired = true;
        }

        PlayerTotalExperience.SetValue(value);
        

        if (isViewNotificationRequired == true)
        {
            UpdatePlayerLevelBasedOnXP();
            NotifyBasicDataListeners();
        }
    }

    private void UpdateLocalPlayer_Leaderboard_GamesPlayed(long value)
    {
        Debug.Log("Updating games played..." + value);

        // Stores the counter without notifying; PlayfabResult_SyncPlayerStats and
        // OnPlayFabCloudSuccess notify after setting every counter.
        bool isViewNotificationRequired = false;

        if (Leaderboard_MatchesPlayed.GetValue() != value)
        {
            isViewNotificationRequired = true;
        }

        Leaderboard_MatchesPlayed.SetValue(value);


        if (isViewNotificationRequired == true)
        {
        }
    }

    public long Get_Leaderboard_GamesPlayed()
    {
        return Leaderboard_MatchesPlayed.GetValue();
    }

    private void UpdateLocalPlayer_Leaderboard_Elimations(long value)
    {
        Debug.Log("Updating eliminiations..." + value);

        // Same store-only pattern as the games-played counter.
        bool isViewNotificationRequired = false;

        if (Leaderboard_Elimations.GetValue() != value)
        {
            isViewNotificationRequired = true;
        }

        Leaderboard_Elimations.SetValue(value);


        if (isViewNotificationRequired == true)
        {
        }
    }

    public long Get_Leaderboard_Eliminations()
    {
        return Leaderboard_Elimations.GetValue();
    }

    private void UpdateLocalPlayer_Leaderboard_SelfDestruct(long value)
    {
        Debug.Log("Updating self-destruct..." + value);

        // Same store-only pattern as the games-played counter.
        bool isViewNotificationRequired = false;

        if (Leaderboard_SelfDestruct.GetValue() != value)
        {
            isViewNotificationRequired = true;
        }

        Leaderboard_SelfDestruct.SetValue(value);


        if (isViewNotificationRequired == true)
        {
        }
    }

    public long Get_Leaderboard_SelfDestruct()
    {
        return Leaderboard_SelfDestruct.GetValue();
    }

    private void UpdateLocalPlayer_Leaderboard_BeingEliminated(long value)
    {
        Debug.Log("Updating being elimated..." + value);

        // Same store-only pattern as the games-played counter.
        bool isViewNotificationRequired = false;

        if (Leaderboard_BeingEliminated.GetValue() != value)
        {
            isViewNotificationRequired = true;
        }

        Leaderboard_BeingEliminated.SetValue(value);


        if (isViewNotificationRequired == true)
        {
        }
    }

    public long Get_Leaderboard_BeingEliminated()
    {
        return Leaderboard_BeingEliminated.GetValue();
    }

    public void IncreaseLocalPlayerExperienceValue(long increase)
    {
        // Changes only the cached XP; the next sync or game-over reply overwrites it with the
        // server's statistic.
        UpdateLocalPlayerExperienceValue(GetPlayerExperienceValue() + increase);
    }

    public void DecreaseLocalPlayerExperienceValue(long decrease)
    {
        UpdateLocalPlayerExperienceValue(GetPlayerExperienceValue() - decrease);
    }

    public long GetPlayerExperienceValue()
    {
        return PlayerTotalExperience.GetValue();
    }

    public long GetPlayerLevelValue()
    {
        return PlayerLevel.GetValue();
    }

    public long GetCurrentXPForLevel()
    {
        // XP earned inside the current level, or -1 before the first level computation.
        return XPForCurrentLevel;
    }

    public long GetXPForNextLevel()
    {
        // XP width of the current level, not the total XP needed to reach the next one.
        return XPForNextLevel;
    }

    #endregion
    /// <summary>
    /// No-op in the base class; OnPlayFabLoginSuccess reaches it through Instance for the welcome
    /// achievement, so only a platform override records anything.
    /// </summary>
    public virtual void WriteAchievement_Native(string Id, float PercentComplete)
    {
        
    }

    /// <summary>
    /// No-op leaderboard hook left for platform overrides.
    /// </summary>
    public virtual void WriteLeaderboard_Native(string LeaderboardId, long score)
    {
        
    }
}
