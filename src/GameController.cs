using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;

public class GameController : MonoBehaviour, OnLeftEarlyListener {
    // Shared references
    public static GameController Instance;
    /// <summary>
    /// States advance in the listed order; PostGame does nothing further.
    /// </summary>
    public enum GameControllerState { GameSetup, PreGame, PreGamePoolNeededObjects, PreGameCountdown, InGame, PostGame}
    public static String CurrentLevelPlayed = String.Empty;

    public MoveListWidget moveListDisplay;

    // Game timers
    public float GAMESTART_COUNTDOWNTIME = 15;        // How long game will countdown for before starting
    public float GAMERESPAWNTIME = 5;         // How long player will be dead for when respawning
    public float GAMEEND_COUNTDOWNTIME = 60;

    private float TimeGameWillStart;
    private float TimeGameWillStartFromServerClean;
    private float timeUntilGameStarts;
    public Text GameStartValueText;

    private float GAMESTART_PLAYEROVERVIEWTIME = 6;
    private float GAMESTART_TIMETOLOAD = 1.0f;
    /// <summary>
    /// 0.5 s delay plus three 1 s steps in CountdownToStart.
    /// </summary>
    private float GAMESTART_COUNTDOWNDOWNTIME = 3.5f;       // account for the time that the 3sec, 2sec, 1sec, SHOOTING will play

    private float TimeGameWillEnd;
    private float timeUntilGameEnds;
    private float TimeGameWillEndFromServerClean;
    public Text GameEndCountMinutes;
    public Text GameEndCountSeconds;
    
	
	private float startTimeCurrentState;

    public Animator GameCountDownAnimator;

    //Delta to sync game timer
    private float deltaTimeToSyncGameTimer;
    private float TimeToSyncGameTimer = 5;
    public static float GAMELOOPTIMERDELTA = 1.0f;     // amount of time we spin before rechecking game state
    public static float MAX_WAITTIME_BEFOREGAMESTART = 5f;         // At this time we will force a controlled start to the game
    public GameObject CanvasRuntimeAdditionsLocal;  // what the game controller will initially load with, scene addition runtime creation point
    public static GameObject CanvasRuntimeAdditions;            // once game controller has loaded will have a reference
    public GameObject AudioControllerSceneAdditionsLocal;
    public static GameObject AudioControllerSceneAdditions;


    public GameObject LeftGameEarlyMessage;
    
    public static string RPC_CHANGESTATE_PREGAME = "gamecontroller::changestate_pregame";
    public static string RPC_SET_GAMECOUNTERS = "gamecontroller::set_gamecounters";
    public static string RPC_SET_SYNCTIMER = "gamecontroller::set_synctimer";


    // Keep track of all the players
    public static Dictionary<GameObject,LordeNorPlayer> players = new Dictionary<GameObject, LordeNorPlayer>();

    public String AmbientAudioIDForLevel;

    private Vector2 _startingPoint = new Vector2(0, 0);
    private float _startingPointXOffset = 5;

    private ProCamera2D MainGameCamera;


    public GameObject gameOverPanel;

    public List<GameObject> spawnLocations;

    // Local player game object
    public static LordeNorPlayer localPlayer;
    

    public List<LordeNorNetworkIdentity> staticNetworkedObjects;

    // Boundaries
    public Vector2 boundsTopLeft;
    public float boundsHeight;
    public float boundsWidth;
    /// <summary>
    /// Rect treats boundsTopLeft as its minimum corner, spanning x to +boundsWidth and y to
    /// +boundsHeight. For example, (-20,-10) with 40 x 30 covers x -20..20 and y -10..20.
    /// </summary>
    protected Rect bounds;

    public GameObject playerUIContainer;
    public GameObject playerUIPrefab;

    public CharacterSelectionPane localSelectPane;


    public static int MAX_AI_PLAYERS = 2;
    public static int MIN_AI_PLAYERS = 0;
    public static int NumAIPlayersOnSinglePlayer = 0;

    public static bool isOnlineMultiplayer = false;
    public static AIDifficultLevel AIDifficulty = AIDifficultLevel.Easy;

    private MultiplayerController multiplayercontroller;
    private float _nextBroadcastTime;
    private bool _multiplayerReady = false;
    private String _myParticipantId;

    public LevelTraversalAIHelper AILevelHelper;        // scene local reference, provider for server and client, quick way to access
    public static LevelTraversalAIHelper AILevelHelperInstance;  // client way to access, once game controller awakes has reference

    /// <summary>
    /// Static, so it outlives this component; Awake resets it to GameSetup.
    /// </summary>
    public static GameController.GameControllerState gameControllerState = GameController.GameControllerState.GameSetup;

    private bool IsPlayingGameEndCountdownAudio = false;

    void Awake() {

        Instance = this;

        Debug.Log("[DEBUG 7][GameController] Created. Awake invoked.");
        if (LeftGameEarlyMessage != null) {
            LeftGameEarlyMessage.SetActive(false);
        }

        // Paired with the Remove in OnDestroy.
        MultiplayerController.Instance.OnLeftEarlyListener.Add(this);

        MainGameCamera = ProCamera2D.Instance;
        gameOverPanel.SetActive(false);

        multiplayercontroller = MultiplayerController.Instance; // Get the reference
        // Cleared again in OnDestroy.
        multiplayercontroller.gameControllerInstance = this;

        // Build boundaries to prevent cheating/toon off
        bounds = new Rect(boundsTopLeft, new Vector2(boundsWidth, boundsHeight));

        // Keep track of level AI helper to give access to other game entities having to do that data
        AILevelHelperInstance = AILevelHelper;
        // Keep track of game controller scene local added on element
        AudioControllerSceneAdditions = AudioControllerSceneAdditionsLocal;

        // During awake make sure were setup and moving to pre game now. This is awake so before updates other things.
        ChangeControllerState(GameController.GameControllerState.GameSetup);

        // Set reference for AI difficulty
        GlobalAIHelper.Instance.SetDifficultyLevel(AIDifficulty);

        // Let others know which levle we are playing
        CurrentLevelPlayed = SceneManager.GetActiveScene().name;

        // Load a bunch of junk into ram to fill so gc doesnt runinto stuttering
        object[] array = new object[512];
        // 512 arrays of 512 bytes is 262,144 bytes, which become collectable once the reference is
        // dropped.
        for (int i = 0; i < 512; i++)
        {
            array[i] = new byte[512];
        }
        array = null;

    }

    protected virtual void OnDestroy() {

        MultiplayerController.Instance.OnLeftEarlyListener.Remove(this);

        MonoBehaviour.print("[GameController] Destroyed");
        StopCoroutine(Coroutine_CheckGameStateUpdate());

        // Remove the RPC calls for game setup, lost reference
        MultiplayerController.Instance.UnRegisterGeneralRPC(GameController.RPC_CHANGESTATE_PREGAME);
        MultiplayerController.Instance.UnRegisterGeneralRPC(GameController.RPC_SET_GAMECOUNTERS);
        MultiplayerController.Instance.UnRegisterGeneralRPC(GameController.RPC_SET_SYNCTIMER);

        // Remove references to make sure cleanup
        AILevelHelperInstance = null;
        AudioControllerSceneAdditions = null;
        CanvasRuntimeAdditions = null;
        
        if (players != null)
        {
            // players is static and would otherwise carry over into the next scene.
            players.Clear();
        }
        if (localPlayer != null) {
            localPlayer = null;
        }
        if (MainGameCamera != null) {
            MainGameCamera = null;
        }
        MultiplayerController.Instance.gameControllerInstance = null;
        multiplayercontroller = null;

        Instance = null;

        Resources.UnloadUnusedAssets();
    }

    #region Networking and Syncing Timer
    public void Server_SyncGameTimer()
    {
        if( isOnlineMultiplayer && MultiplayerController.Instance.isServer)
        {
            UnitySerializer serializer = new UnitySerializer();

            // Start is written before end, and both deserializers read in that same order.
            // Swapping one side swaps the two times.
            serializer.Serialize(TimeGameWillStart);
            serializer.Serialize(TimeGameWillEnd);

            MultiplayerController.Instance.GeneralRCPToAllClients(GameController.RPC_SET_SYNCTIMER, serializer.ByteArray, true);
        }   
    }

    private bool Client_SyncGameTimer(byte[] args)
    {
        UnitySerializer serializer = new UnitySerializer(args);

        float serverGameStart = serializer.DeserializeFloat();
        float serverGameEnd = serializer.DeserializeFloat();

        // The raw host values are kept even when no offset is known, so a later tick can apply the
        // offset once it exists.
        TimeGameWillStartFromServerClean = serverGameStart;
        TimeGameWillEndFromServerClean = serverGameEnd;

        // AverageClockDiff of -1 means no offset is known yet. A local time is host time + offset,
        // e.g. host start 100 with offset -3.2 gives 96.8. Only the start is converted here; the
        // end is reconverted on every in-game tick.
        if (isOnlineMultiplayer && MultiplayerController.Instance.hostParticipant != null && MultiplayerController.Instance.isClient && MultiplayerController.Instance.hostParticipant.AverageClockDiff != -1)
        {
            TimeGameWillStart = TimeGameWillStartFromServerClean + MultiplayerController.Instance.hostParticipant.AverageClockDiff;
        }

        return true;
    }

    #endregion

    #region Point management
    public static void UpdatePlayerScoreBasedOnGameType(LordeNorPlayer player)
    {
        // handle platform game type (other game modes have other calls)
        int EndOfGameCalculation = 0;
        // For example, 2 KOs and 1 self death give 2 * PointsKO + 1 * PointsDeathBySelf. These
        // points are added to this player only, while placements are rewritten for every
        // registered player.
        EndOfGameCalculation += player.GetNumberOfKOs() * GlobalParameters.GameModeClassic_PointsKO;
        EndOfGameCalculation += player.GetDeathsFromOtherPlayer() * GlobalParameters.GameModeClassic_PointsDeathByOther;
        EndOfGameCalculation += player.GetDeathsFromSelf() * GlobalParameters.GameModeClassic_PointsDeathBySelf;
        // Handle local only totals
        player.UpdateTotalScore(EndOfGameCalculation);

        // ordering of scoring for placement
        int placementCount = 0;
        // Int32.MinValue is the start value, so the first player's total always differs from it
        // and placement starts at 1.
        int lastScoreUsedForPlacement = Int32.MinValue;
        List<LordeNorPlayer> playerList = players.Select(x => x.Value).ToList();

        // remove players who left the game early
        List<LordeNorPlayer> leaveGameEarly = new List<LordeNorPlayer>();
        foreach (LordeNorPlayer p in playerList) {
            if (p.IsLeftGameEarly()) {
                leaveGameEarly.Add(p);
                // value removed below
            }
        }
        foreach (LordeNorPlayer le in leaveGameEarly) {
            playerList.Remove(le);
        }

        // sort and sort again for those who left game
        playerList.Sort(delegate(LordeNorPlayer x1, LordeNorPlayer x2){
            return x2.GetTotalScore().CompareTo(x1.GetTotalScore());
        });
        leaveGameEarly.Sort(delegate(LordeNorPlayer x1, LordeNorPlayer x2){
            return x2.GetTotalScore().CompareTo(x1.GetTotalScore());
        });
        // Early leavers are appended after everyone still in the game, each group already sorted
        // high to low, so a leaver never outranks a remaining player with a lower score.
        foreach (LordeNorPlayer le in leaveGameEarly) {
            playerList.Add(le);
        }

        // processes based on order we have
        foreach(LordeNorPlayer p in playerList) {
            // Dense ranking over a list already sorted high to low: equal totals share a placement
            // and the next distinct total gets the next number, so totals 30, 30, 10 give
            // placements 1, 1, 2, not 1, 1, 3. Early leavers come last, but a leaver whose total
            // equals the last remaining player's total shares that player's placement.
            if (lastScoreUsedForPlacement != p.GetTotalScore()) {
                placementCount++;
            }
            p.PlacementInCurrentGame = placementCount;
            lastScoreUsedForPlacement = p.GetTotalScore();
        }
        foreach (LordeNorPlayer p in playerList) {
            p.NotifyPlayerTotalScoreUpdatedListeners();
        }
    }

    #endregion

    void Start() {
        
        MainGameCamera.RemoveAllCameraTargets(0);

        if(!isOnlineMultiplayer) {
            // Create players on game start for offline mode
            CreatePlayers();
        }   // for online we create the players based on the host in a online game

        foreach(LordeNorPlayer elem in players.Values) {
            // tell each player its loaded and ready to prepare and add to camera
            elem.SceneLoadedPreparePlayer();

            // For each player add a player ui
            GameObject playerUIObj = Instantiate(playerUIPrefab);
            playerUIObj.GetComponent<LordeNorPlayerUI>().RegisterPlayerWithUI(elem);
            playerUIObj.transform.SetParent(playerUIContainer.transform);
            playerUIObj.transform.SetAsLastSibling();
            // Scale is reset after parenting, because SetParent keeps the world transform by
            // default and can leave a non-1 scale.
            playerUIObj.transform.localScale = new Vector3(1f, 1f, 1f);
        }

        // Setup canvas only scene additions
        if (CanvasRuntimeAdditionsLocal != null) {
            CanvasRuntimeAdditions = CanvasRuntimeAdditionsLocal;
        } else {
            Debug.Log("[GameController] Start(), unable to locate canvas runtime container.");
        }

        // localPlayer must be set by now. Offline, CreatePlayers above sets it; online, an earlier
        // CreatePlayers must have matched this device's participant ID.
        localSelectPane.InitPanel(localPlayer);

        // start checking update spawning for all edge cases
        StartCoroutine(Coroutine_CheckGameStateUpdate());

        // start callback of state from server
        MultiplayerController.Instance.RegisterGeneralRPC(GameController.RPC_CHANGESTATE_PREGAME, ClientCallback_ResolveStartPreGameState);
        MultiplayerController.Instance.RegisterGeneralRPC(GameController.RPC_SET_GAMECOUNTERS, ClientCallback_ResolveSetGameTimers);
        MultiplayerController.Instance.RegisterGeneralRPC(GameController.RPC_SET_SYNCTIMER,Client_SyncGameTimer);


        // Play audio
        AudioController.PlayMusicPlaylist("IdleMusic");

        
        MonoBehaviour.print("[GameController] Start, setup completed.");
    }

    void OnEnable() {
        // Paired with the unsubscribe in OnDisable so a disabled controller gets no scene
        // callbacks.
        SceneManager.sceneLoaded += OnLevelFinishedLoading;
    }
    void OnDisable() {
        SceneManager.sceneLoaded -= OnLevelFinishedLoading;
    }
    void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode) {
        Debug.Log("Level Loaded: "+scene.name +", mode: "+mode);
        
        // tell multiplayer controller that this client has loaded
        if (isOnlineMultiplayer) {
            MultiplayerController.Instance.LocalClientSceneLoadedAck();
        }
    }

    /// <summary> Static function that Create all the players and register to the GameController </summary>
    public static void CreatePlayers() {
        foreach(LordeNorPlayer elem in players.Values) {
            UnityEngine.Object.Destroy(elem.gameObject);
        }
        players.Clear();

        // depending on offline or multiplayer (p2p), create players based on session
        if (isOnlineMultiplayer) {
            // ORDER THE LIST BY THE PLAYER PARTICIPANT ID!!!
            List<LordeNorParticipant> allPlayers = MultiplayerController.Instance.GetAllPlayersList();
            // Every peer sorts by participant ID, so each player gets the same PlayerNum, layer
            // and fixed spawn point on every client.
            allPlayers.Sort(delegate(LordeNorParticipant x, LordeNorParticipant y) {
                 return x.ParticipantID.CompareTo(y.ParticipantID);
            });
            Debug.Log("[DEBUG 8] Player count: "+allPlayers.Count);
            int localNumberIndex = 0;
            foreach (LordeNorParticipant p in allPlayers) {
               // Setup game object player
                GameObject playerObj = (GameObject)Instantiate(Resources.Load("LordeNorPlayer"));

                // Dont destroy, that way we have reference to all the characters

                UnityEngine.Object.DontDestroyOnLoad(playerObj.gameObject);

                // Get player object and update its inital properties
                LordeNorPlayer player = playerObj.GetComponent<LordeNorPlayer>();
                player.PlayerNum = localNumberIndex;

                // Player object google networked id
                player.PlayersGoogleNetworkID = p.ParticipantID;

                // Player object content (user account details) -> passed from the platform. Right now google.
                player.UserAccount_NetworkName = p.DisplayName;

                // Setup the local player reference
                if (p.ParticipantID == MultiplayerController.Instance.GetMyParticipantId())
                {
                    // This is the local player
                    localPlayer = player;
                }

                 // Setup the player layermask
                player.PlayerLayerMask = "Player"+(localNumberIndex+1);

                // Setup the network ID for every non local player. Note we are not generating it at random but rather the relying on participant id. Unique.
                LordeNorNetworkIdentity networkIdentify = playerObj.GetComponent<LordeNorNetworkIdentity>();
                String p_id = p.ParticipantID;
                networkIdentify.networkID = p_id;        // we can use the networkingparticipantt in this instance, on the serve cheap and easy
                networkIdentify.ownerParticipantId = p_id;

                // attach a fetch to the network identify
                MultiplayerController.Instance.RegisterNetworkIdentity(networkIdentify);

                // Increase number of players
                localNumberIndex++;

                // register player
                RegisterPlayer(playerObj);
            }
        } else {

            int AIPlayersNumToCreate = 0;
            // Animation create mode always creates zero AI players.
            if (!GlobalParameters.IsGameAnimationCreateMode) {
                AIPlayersNumToCreate = NumAIPlayersOnSinglePlayer;
            }
            // Runs AI count + 1 times. Index 0 is the local player, and AI players are named
            // "AI-1", "AI-2", ... with layers "Player2" and up.
            for (int i = 0; i < AIPlayersNumToCreate+1; i++) {      // i == 0 is our local player
                // Setup game object player
                GameObject playerObj = (GameObject)Instantiate(Resources.Load("LordeNorPlayer"));

                // Dont destroy, that way we have reference to all the characters
                UnityEngine.Object.DontDestroyOnLoad(playerObj.gameObject);

                // Get player object and update its inital properties
                LordeNorPlayer player = playerObj.GetComponent<LordeNorPlayer>();
                
                // Setup local player or ai player
                if (i == 0) {

                    player.isLocalPlayerForSinglePlayer = true;
                    localPlayer = player;


                    if (LordeNorUserAccount.Instance.IsAuthenticated()) {
                        player.UserAccount_NetworkName = LordeNorUserAccount.Instance.GetPlayerUsername();
                    } else {
                        player.UserAccount_NetworkName = "Local player";
                    }
                } else {
                    player.UserAccount_NetworkName = "AI-"+i;
                    player.isAIController = true;
                    // AI players are ready at creation, so offline pre-game waits only on players
                    // not made ready here.
                    player.SetIsReadyToSpawn(true);
                }

                // always set playernum as index into array
                player.PlayerNum = i; 

                // player layer mask
                player.PlayerLayerMask = "Player"+(i+1);
                
                // register player
                RegisterPlayer(playerObj);
            }
        }
    }

    IEnumerator Coroutine_CheckGameStateUpdate() {

        while (true) {
            // As the server, on our chosen time interval sync the game timer
            if (deltaTimeToSyncGameTimer + TimeToSyncGameTimer < Time.time)
            {
                Server_SyncGameTimer();
                deltaTimeToSyncGameTimer = Time.time;
            }

            // GameSetup and PreGame are separate ifs, so leaving GameSetup lets PreGame be
            // resolved in the same tick.
            if (gameControllerState == GameController.GameControllerState.GameSetup) {
                ResolveGameSetupState();
            }

            if (gameControllerState == GameController.GameControllerState.PreGame) {
                ResolvePreGameState();
            }

            // After this else-if chain, a PreGame tick that switches to PreGamePoolNeededObjects
            // also runs the pool check in that tick.
            if (gameControllerState == GameController.GameControllerState.PreGamePoolNeededObjects) {
                ResolvePoolGameCharacterState();
            } else
            if (gameControllerState == GameController.GameControllerState.PreGameCountdown) {
                ResolvePreGameCountdownState();
            } else
            if (gameControllerState == GameController.GameControllerState.InGame) {
                ResolveInGameState();
            } else
            if (gameControllerState == GameController.GameControllerState.PostGame) {
                ResolvedPostGameState();
            }
            // States advance only on these ticks, so any transition can lag its target time by up
            // to GAMELOOPTIMERDELTA (1 s).
            yield return new WaitForSeconds(GAMELOOPTIMERDELTA);
        }
    }

    public void OnHostMigration()
    {
        // Disabling the component stops Update, so the on-screen timers freeze. Unity keeps the
        // state coroutine running on a disabled component.
        this.enabled = false;
    }

    public void OnHostMigrated()
    {
        this.enabled = true;
    }

    void Update() {
        if (gameControllerState == GameController.GameControllerState.PreGame && isOnlineMultiplayer) {
            timeUntilGameStarts = TimeGameWillStart - Time.time;
            if (GameStartValueText != null) {
                // Casting to int truncates, so 4.9 s shows "04". Values never go below "00".
                GameStartValueText.text = ((int)Math.Max(timeUntilGameStarts, 0)).ToString("00");
            }
        } else if (gameControllerState == GameController.GameControllerState.InGame) {
            timeUntilGameEnds = TimeGameWillEnd - Time.time;
            if (GameEndCountMinutes != null && GameEndCountSeconds != null) {
                // Example: 125.7 s left shows "02" and "05". Negative remainders are clamped to 0.
                GameEndCountMinutes.text = ((int)Math.Max(Mathf.Floor(timeUntilGameEnds/60), 0)).ToString("00");
                GameEndCountSeconds.text = ((int)Math.Max((timeUntilGameEnds % 60),0)).ToString("00");
            }
            // The flag keeps this to one run: five cues, 1 s apart.
            if (timeUntilGameEnds <=5 && !IsPlayingGameEndCountdownAudio) {
                IsPlayingGameEndCountdownAudio = true;
                StartCoroutine(PlayEndGameCountdownAudio());
            }
        }
    }

    IEnumerator PlayEndGameCountdownAudio () {
        for (int end = 0; end < 5; end++) {
            AudioController.Play("GameOverCountdown");
            yield return new WaitForSeconds(1);
        }
    }

    #region Pre Game Logic
    public void ResolveGameSetupState()
    {
        // 15 + 1 + 3.5 gives a start 19.5 s out and an end 60 s after that, e.g. Time.time 10
        // gives start 29.5 and end 89.5. This runs on every tick while in GameSetup, so the host
        // broadcasts the values from the tick that leaves the state.
        TimeGameWillStart = Time.time + GAMESTART_COUNTDOWNTIME + GAMESTART_TIMETOLOAD + GAMESTART_COUNTDOWNDOWNTIME;
        TimeGameWillEnd = TimeGameWillStart + GAMEEND_COUNTDOWNTIME;

        TimeGameWillStartFromServerClean = TimeGameWillStart;
        TimeGameWillEndFromServerClean = TimeGameWillEnd;

        if (!isOnlineMultiplayer)
        {
            if (GameStartValueText != null)
            {
                GameStartValueText.gameObject.SetActive(false);
            }
            ChangeControllerState(GameController.GameControllerState.PreGame);
            return;
        }

        // Online clients that are not the host do nothing here and wait for the pre-game RPC.
        if (MultiplayerController.Instance.isServer)
        {
            // Wait till we can confirm everyone loaded ....
            bool isEveryoneLoaded = true;

            foreach (LordeNorParticipant v in MultiplayerController.Instance.networkedParticipants.Values)
            {
                if (v.isLoadedScene == false)
                {
                    isEveryoneLoaded = false;
                }
            }

            // One participant with isLoadedScene false blocks the start. For example, GameSetup
            // entered at 2.0 is forced into pre-game on the first tick after 7.0.
            if (isEveryoneLoaded)
            {
                      //Everyones loaded, broadcast  and change state
                    Server_StartPreGameState();
                }
            else
            {
                // in event where everyone does not load, broadast anyway
                if (startTimeCurrentState + MAX_WAITTIME_BEFOREGAMESTART < Time.time)
                {
                    Debug.Log("[DEBUG 8][GameController] Max timing waiting for players has expired. Pre-game...");
                    Server_StartPreGameState();
                }
            }
        }
    }

    public void Server_StartPreGameState()
    {
        if (GameStartValueText != null)
        {
            GameStartValueText.gameObject.SetActive(true);
        }
        ChangeControllerState(GameController.GameControllerState.PreGame);
        // The level's static networked objects (the moving platform) are announced to the others.
        MultiplayerController.Instance.SpawnAllStaticObjects();

        UnitySerializer serializer = new UnitySerializer();

        serializer.Serialize(TimeGameWillStart);
        serializer.Serialize(TimeGameWillEnd);

        MultiplayerController.Instance.GeneralRCPToAllClients(GameController.RPC_CHANGESTATE_PREGAME, serializer.ByteArray,true);
    }

    public bool ClientCallback_ResolveStartPreGameState(byte[] args) {

        // Set the timers for the start of the game based on when the clients sees the broadcast

        ClientCallback_ResolveSetGameTimers(args);
        ChangeControllerState(GameController.GameControllerState.PreGame);
        return true;
    }

    public bool ClientCallback_ResolveSetGameTimers(byte[] args)
    {
        // These local times (now + 19.5 s start, +60 s end) stay in effect whenever the host clock
        // offset is not known yet.
        TimeGameWillStart = Time.time + GAMESTART_COUNTDOWNTIME + GAMESTART_TIMETOLOAD + GAMESTART_COUNTDOWNDOWNTIME;
        TimeGameWillEnd = TimeGameWillStart + GAMEEND_COUNTDOWNTIME;

        TimeGameWillStartFromServerClean = TimeGameWillStart;
        TimeGameWillEndFromServerClean = TimeGameWillEnd;


        UnitySerializer serializer = new UnitySerializer(args);

        float serverGameStart = serializer.DeserializeFloat();
        float serverGameEnd = serializer.DeserializeFloat();

        TimeGameWillStartFromServerClean = serverGameStart;
        TimeGameWillEndFromServerClean = serverGameEnd;

        if (isOnlineMultiplayer && MultiplayerController.Instance.hostParticipant != null && MultiplayerController.Instance.isClient && MultiplayerController.Instance.hostParticipant.AverageClockDiff != -1)
        {
            TimeGameWillStart = TimeGameWillStartFromServerClean + MultiplayerController.Instance.hostParticipant.AverageClockDiff;
            TimeGameWillEnd = TimeGameWillEndFromServerClean + MultiplayerController.Instance.hostParticipant.AverageClockDiff;
        }
        return true;
    }


    public void ResolvePoolGameCharacterState() {
        // Check if its time to proceed to the next state....
        if (TimeGameWillStart - GAMESTART_COUNTDOWNDOWNTIME <= Time.time) {
            // Tally down till the game begins
            TimeGameWillStart = Time.time + GAMESTART_COUNTDOWNDOWNTIME;
            TimeGameWillEnd = TimeGameWillStart + GAMEEND_COUNTDOWNTIME;
            
            // dissapear all intro objects
            localSelectPane.HidePanel();
            StartCoroutine(CountdownToStart());

            AudioController.PlayMusicPlaylist("BattleMusic");

            // Analytics start event
            AnalyticsEvent.GameStart(new Dictionary<string, object>() {
                {GlobalParameters.GAME_LEVEL, CurrentLevelPlayed},
                {GlobalParameters.GAME_ONLINE,isOnlineMultiplayer},
                {GlobalParameters.GAME_PLAYERCOUNT, players.Count},
                {GlobalParameters.GAME_SELECTEDCHAR, localPlayer.gameCharacterPrefabNameNextSpawn}
            });

            // Change state
            ChangeControllerState(GameController.GameControllerState.PreGameCountdown);
        }
    }

    public void ResolvePreGameState() {
        // Offline starts once every player is ready. Online starts at the overview deadline or
        // when everyone is ready. The deadline is TimeGameWillStart + 6 - 3.5 - 1 =
        // TimeGameWillStart + 1.5, e.g. 29.5 gives 31.0. Because && binds tighter than ||, the
        // all-ready test alone is enough in both modes.
        if ((!isOnlineMultiplayer && players.Values.All(v => v.GetIsReadyToSpawn())) || 
        (isOnlineMultiplayer && (TimeGameWillStart + GAMESTART_PLAYEROVERVIEWTIME) - GAMESTART_COUNTDOWNDOWNTIME - GAMESTART_TIMETOLOAD <= Time.time  || players.Values.All(v => v.GetIsReadyToSpawn()))) {
            ResolvePreGameStateLogic();
        }
    }

    public void ResolvePreGameStateLogic() {
        // 3.5 + 1 puts the start 4.5 s out, e.g. 31.0 gives start 35.5 and end 95.5. The earlier
        // setup times are discarded here.
        TimeGameWillStart = Time.time + GAMESTART_COUNTDOWNDOWNTIME + GAMESTART_TIMETOLOAD;
        TimeGameWillEnd = TimeGameWillStart + GAMEEND_COUNTDOWNTIME;
        
        // Update the UI so everyone knwos were starting now
        localSelectPane.StartGameStatus("Starting game...");

        // Every player starts the match with no score, sharing first place.
        foreach (LordeNorPlayer p in players.Values.ToList()) {
            p.ClearPublicScoreInfo();
        }

        // Disable the selection toggles
        foreach (Toggle selectToogle in localSelectPane.ToggleForCharacterSelection) {
            selectToogle.interactable = false;
        }
        foreach (Toggle selectToogle in localSelectPane.ToggleForCharacters) {
            selectToogle.interactable = false;
        }

        // Update move list display for animations
        if (moveListDisplay != null) {
            moveListDisplay.ChangeCharacterDisplay(localPlayer.GetSelectedCharacterName());
        }

        // transition to next state
        ChangeControllerState(GameController.GameControllerState.PreGamePoolNeededObjects);

        // Spawn all players -> caveat is making their character game objects in and having them ready to go 
        foreach (KeyValuePair<GameObject, LordeNorPlayer> elem in players) {
            elem.Value.SetIsReadyToSpawn(true);
        }
        
        // Each client spawns only its own player online. Offline, every player goes to the fixed
        // spawn point at its PlayerNum.
        if (isOnlineMultiplayer) {
            // Only spawn our player, other players are handled by their game controller ....
            SpawnPlayerFromSpawnQueueForSetSpawnPoint(localPlayer);
        } else {
            // Spawn all players for offline ....
            foreach (KeyValuePair<GameObject, LordeNorPlayer> elem in players) {
                SpawnPlayerFromSpawnQueueForSetSpawnPoint(elem.Value);
            }
        }
    }
    #endregion

    #region Count Down In Game

    /// <summary>
    /// 0.5 + 1 + 1 + 1 = 3.5 s, which must stay equal to GAMESTART_COUNTDOWNDOWNTIME or the audio
    /// drifts from the moment control is enabled.
    /// </summary>
    IEnumerator CountdownToStart() {
        yield return new WaitForSeconds(0.5f);
        GameCountDownAnimator.SetTrigger("StartCountdown");
        AudioController.Play("GameStartCountDownThree");
        yield return new WaitForSeconds(1);
        AudioController.Play("GameStartCountDownTwo");
        yield return new WaitForSeconds(1);
        AudioController.Play("GameStartCountDownOne");
        yield return new WaitForSeconds(1);
        AudioController.Play("GameStartCountDownFight");
    }

    #endregion

    public void ResolvePreGameCountdownState()
    {
        // wait till time is of start and start up
        if (TimeGameWillStart <= Time.time) {
            // Change state to the main game
            foreach (KeyValuePair<GameObject, LordeNorPlayer> elem in players) {
                elem.Value.EnableControl();
            }

            ChangeControllerState(GameController.GameControllerState.InGame);
        }
    }

    #region In Game Logic
    public void ResolveInGameState() {
        
        // manage spawning
        PlayerSpawnManager();
        PlayerDestroyManager();

        if (isOnlineMultiplayer)
        {
            //Do an online close room based on default players
            int numberOfActivePlayers = 0;
            foreach (LordeNorPlayer p in players.Values)
            {
                if (p.isActivePlayerInGame)
                {
                    numberOfActivePlayers++;
                }
            }
            // Zero active players also ends the round.
            if (numberOfActivePlayers <= 1)
            {
                ChangeControllerState(GameController.GameControllerState.PostGame);
                RunTransitionInGameToPostGame();
                if (isOnlineMultiplayer)
                {
                    MultiplayerController.Instance.CloseNetworkedGame(false);
                }
                return;
            }
        }
        
        if (GlobalParameters.IsGameAnimationCreateMode) {
            // don't perform round end action -- for debug only -- end game timer will be used instead
        } else {
            // manage running out of time online
            if (isOnlineMultiplayer && MultiplayerController.Instance.hostParticipant != null && MultiplayerController.Instance.isClient && MultiplayerController.Instance.hostParticipant.AverageClockDiff != -1)
            {
                // The end is rederived from the raw host value on every tick, so a changing offset
                // estimate is applied throughout the round.
                TimeGameWillEnd = TimeGameWillEndFromServerClean + MultiplayerController.Instance.hostParticipant.AverageClockDiff;
            }
            
            // Manager end game timer in an offline single player or offline vs Populated AIs
            if (TimeGameWillEnd <= Time.time) {
                ChangeControllerState(GameController.GameControllerState.PostGame);
                RunTransitionInGameToPostGame();
                if (isOnlineMultiplayer)
                {
                    MultiplayerController.Instance.CloseNetworkedGame(false);
                }
                
            }
        }
    }

    public void RunTransitionInGameToPostGame() {

        string pfCharacterId = string.Empty; ;

        // Store the values from before this game on the panel
        if (gameOverPanel != null) {
            // Captured before the backend call and stats load, so the panel holds the values from
            // before this game.
            gameOverPanel.GetComponent<GameOverPanel>().SetPreThisGameUpdateValues();
        } else {
            Debug.Log("GameController::RunTransitionInGameToPostGame()...game over panel is not set.");
        }

        // Getting the correct character info that is associated with the user in play fab, etc
        TaldetoCharacterInfos infoForCharacterLayout = CharacterBuilder.instance.GetCharacterInfos(localPlayer.GetSelectedCharacterName());

        // If no character info is found, pfCharacterId stays as initialised and is still sent.
        if (infoForCharacterLayout != null)
        {
            pfCharacterId = infoForCharacterLayout.PlayfabSessionCharacterID;
        }
        else {
            Debug.LogError("[GameController], cannot find character for char: " + localPlayer.GetSelectedCharacterName());
        }
        // Make call on the backend to update using local player, "pass in" the info....
        if (LordeNorUserAccount.Instance.IsAuthenticated())
        {
            LordeNorUserAccount.Instance.PlayFabCloudGameEndCall(
                    (int)GAMEEND_COUNTDOWNTIME,
                    localPlayer.PlacementInCurrentGame,
                    pfCharacterId,
                    localPlayer.GetNumberOfKOs(),
                    localPlayer.GetDeathsFromSelf(),
                    localPlayer.GetDeathsFromOtherPlayer(),
                    isOnlineMultiplayer,
                    GlobalParameters.GameModeClassic,
                    AIDifficulty
                );
        }
        else
        {
            // not authenticated, call offline call .... on playfab, not our system
        }
        
        // Load the stats based on event into the panel
        if (gameOverPanel != null) {
            gameOverPanel.GetComponent<GameOverPanel>().LoadPlayerGameStatPanel();
        } else {
            Debug.Log("GameController::RunTransitionInGameToPostGame()...game over panel is not set.");
        }

        // Analytics game over
        AnalyticsEvent.GameOver();
    }

    // cleanup enough to animate
    public void CleanupCharacters() {
        foreach (KeyValuePair<GameObject, LordeNorPlayer> elem in players) {
            elem.Value.GameOverCleanup();
        }
    }

    // complete clean up at the end of game, on asset transition to do list
    public void CleanupPostGame() {
        CleanupCharacters();
        MainGameCamera.RemoveAllCameraTargets(0);
        foreach(LordeNorPlayer elem in players.Values) {
            UnityEngine.Object.Destroy(elem.gameObject);
        }
        players.Clear();

        // Destroy runs OnDestroy, which also clears the static references and the player registry.
        Instance = null;
        Destroy(this);  // kill self to make sure theres no state when scene exits
    }

    public void ResolvedPostGameState() {
    }

    #endregion

    /// Public hooks for player events 

    public void ChangeControllerState(GameController.GameControllerState newstate){
        Debug.Log("Game controller state changed: "+ newstate +" at time: "+Time.time);
        // The host's 5 s load wait in ResolveGameSetupState is measured from here. Awake enters
        // GameSetup, so that wait starts when the scene wakes.
        startTimeCurrentState = Time.time;
        gameControllerState = newstate;
    }

    protected void PlayerDestroyManager() {
        if (isOnlineMultiplayer) {
            // Only update our own character, other characters update their own
            if (localPlayer.isAlive && localPlayer.gameCharacter != null) {
                // The Vector3 position converts to Vector2, so z is ignored. Each client kills
                // only its own character.
                if (!bounds.Contains(localPlayer.gameCharacter.transform.position)) {
                    localPlayer.KillPlayerCharacter();
                }
            }
        } else {
            // Update all players characters
            foreach(KeyValuePair<GameObject,LordeNorPlayer> elem in players) {
                if (elem.Value.isAlive && elem.Value.gameCharacter != null) {
                    if (!bounds.Contains(elem.Value.gameCharacter.transform.position)) {
                        elem.Value.KillPlayerCharacter();
                    }
                }
            }
        }
    }   

    // Unity hook function used by the editor
    void OnDrawGizmos() {
         Gizmos.color = Color.red; 

        if (Application.isPlaying) {
            Gizmos.DrawLine (boundsTopLeft, (boundsTopLeft + new Vector2(boundsWidth, 0)));
            Gizmos.DrawLine (boundsTopLeft, (boundsTopLeft + new Vector2(0, boundsHeight)));
            Gizmos.DrawLine ((boundsTopLeft + new Vector2(boundsWidth, 0)),  (boundsTopLeft + new Vector2(0, boundsHeight) + new Vector2(boundsWidth, 0)));
            Gizmos.DrawLine ((boundsTopLeft + new Vector2(0, boundsHeight)), (boundsTopLeft + new Vector2(boundsWidth, 0) + new Vector2(0, boundsHeight)));
        } else {
            Gizmos.DrawLine (boundsTopLeft, (boundsTopLeft + new Vector2(boundsWidth, 0)));
            Gizmos.DrawLine (boundsTopLeft, (boundsTopLeft + new Vector2(0, boundsHeight)));
            Gizmos.DrawLine ((boundsTopLeft + new Vector2(boundsWidth, 0)),  (boundsTopLeft + new Vector2(0, boundsHeight) + new Vector2(boundsWidth, 0)));
            Gizmos.DrawLine ((boundsTopLeft + new Vector2(0, boundsHeight)), (boundsTopLeft + new Vector2(boundsWidth, 0) + new Vector2(0, boundsHeight)));
        }        
    }
	
    protected void PlayerSpawnManager() {
        // Every player of the game will need to check for respawns....
        // Check for disconnects and reconnects. Turn that off when the game is over as well. This code will be the around as always,
        // the game controller state over the game. We don't need from the server.

        // Only manage the local player (the other players will manage their own)
        if (isOnlineMultiplayer) {
            // Respawn waits GAMERESPAWNTIME (5 s), e.g. death at 40.0 is eligible after 45.0, on
            // the next tick.
            if (localPlayer.needsRespawn && localPlayer.timeOflastDeath + GAMERESPAWNTIME < Time.time && localPlayer.GetIsReadyToSpawn()) {
                SpawnPlayerFromSpawnQueue(localPlayer);
            }
        } else {
            // Manage all the players
            foreach (KeyValuePair<GameObject, LordeNorPlayer> elem in players) {
                if (elem.Value.needsRespawn && elem.Value.timeOflastDeath + GAMERESPAWNTIME < Time.time && elem.Value.GetIsReadyToSpawn()) {
                    // Grab an open spawn location and load it up with the character who needs to spawn now
                    SpawnPlayerFromSpawnQueue(elem.Value); 
                }
            }
        }
    }

    /// <summary>
    /// Picks the spawn point whose nearest living character is farthest away. For example, A with
    /// nearest 3 and B with nearest 8 gives B. On a tie the earlier point wins, since only a
    /// strictly larger value replaces it. spawnLocations must not be empty.
    /// </summary>
    private GameObject FindLocationToSpawn(LordeNorPlayer playerBeingSpawned) {
        // Trying to find a spawn location that is the furtherest away from all other players who are alive on the stage...
        GameObject spawnPointSelected = spawnLocations[0];
        // float.MinValue is the most negative float, so the first measured distance always
        // replaces it.
        float distanceOfClosestSpawnSelected = float.MinValue;
        // Loop through all possible locations...
        foreach(GameObject spawnPoint in spawnLocations) {
            // Loop through all players to determine distance
            float distanceOfClosestSpawnForThisPoint = float.MaxValue;
            foreach(KeyValuePair<GameObject,LordeNorPlayer> otherPlayer in players) {
                if (otherPlayer.Value.gameCharacter != null && otherPlayer.Value.isAlive) { // don't need to calculate the player's distance from himself
                    float distanceOfSpawnFromOtherPlayer = Vector2.Distance(spawnPoint.transform.position, otherPlayer.Value.gameCharacter.transform.position);
                    if (distanceOfSpawnFromOtherPlayer < distanceOfClosestSpawnForThisPoint) {
                        distanceOfClosestSpawnForThisPoint = distanceOfSpawnFromOtherPlayer;
                    }
                }
            }
            // A point with no living character to measure from is skipped. With nobody alive,
            // every point is skipped and spawnLocations[0] is returned.
            if (distanceOfClosestSpawnForThisPoint != float.MaxValue) { // if it is maxvalue there were no other players to calculate from...
                if (distanceOfClosestSpawnForThisPoint > distanceOfClosestSpawnSelected) {
                    distanceOfClosestSpawnSelected = distanceOfClosestSpawnForThisPoint;
                    spawnPointSelected = spawnPoint;
                }
            }
        }	// result gives spawn point furtherest from all living opponents

        return spawnPointSelected;
    }

    /// <summary> Waiting spawn logic, for all critical wating and associated spawn logic  </summary>
    public void SpawnPlayerFromSpawnQueue(LordeNorPlayer player) {
        // Select spawn point
        GameObject SpawnLocationSelected = FindLocationToSpawn (player);

        // Instruct player to spawn from sapwn queue
        string spawnPointName = SpawnLocationSelected.name;

        player.SpawnPlayerCharacter(spawnPointName);
    }

    public void SpawnPlayerFromSpawnQueueForSetSpawnPoint(LordeNorPlayer player)
    {
        // because we set the ready to spawn we need to get its player number

        if (player.needsRespawn) // We should only be able to spawn this player if its needs a spawn, pointless to have code otherwise..bug check
        {
            // Select spawn point
            GameObject SpawnLocationSelected = spawnLocations[player.PlayerNum];

            // Instruct player to spawn from sapwn queue
            string spawnPointName = SpawnLocationSelected.name;

            player.SpawnPlayerCharacter(spawnPointName);
        }
    }

    public static void RegisterPlayer(GameObject player) {
        LordeNorPlayer playerScript = player.GetComponent<LordeNorPlayer>();
        // Dictionary.Add throws on a GameObject that is already registered.
        players.Add(player, playerScript);
    } 

    public static void UnRegisterPlayer(GameObject player) {
        // Removing an unregistered object returns false without throwing.
        players.Remove(player);
    } 


    public void MyPlayerLeftEarlyObserver(string Reason) {
        if (LeftGameEarlyMessage != null) {
            LeftGameEarlyMessage.SetActive(true);
        }
    }
}
