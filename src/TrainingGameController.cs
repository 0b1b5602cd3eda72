/*
 * Runs a single-player tutorial scene: it resets the shared GameController statics, creates the
 * local player and a rival, and drives a chain of tutorial steps built as a finite state machine.
 * FixedUpdate calls the current step's Reason and Act every physics tick. A step advances by
 * calling MoveToNextState, either from its own Reason check or from UI buttons. Each step's
 * DoBeforeEntering sets the description text and shows its panel and arrows through the TurnOn
 * helpers, each of which first hides the rest of its group. Whether a sign-up step is visited is
 * fixed when the machine is built.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TrainingGameController : GameController, SignInObserver
{
    /// <summary>
    /// Tutorial name sent with the start, step, skip and complete analytics events, so all of them
    /// share one value.
    /// </summary>
    public static string TUTORIAL_NANE = "Into";

    /// <summary>
    /// The rival created in Start; later steps spawn it, read its health and finally switch it to
    /// AI control.
    /// </summary>
    public LordeNorPlayer otherEnemyPlayer;

    public Text DescriptionText;
    public Button NextStateButton;
    public Button LastStateButton;

    public GameObject RegularStepPanel;
    public GameObject GettingStartedPanel;
    public GameObject SignInRegsiterPanel;
    public GameObject TutorialOverPanel;

    public GameObject Arrow_BoundsRight;
    public GameObject Arrow_BoundsLeft;
    public GameObject Arrow_BoundsDown;
    public GameObject Arrow_Primary;
    public GameObject Arrow_Special;
    public GameObject Arrow_Defense;
    public GameObject Arrow_Jump;

    public WaypointTraining MoveToLocationWaypoint;
    public WaypointTraining JumpToWaypointLocation;
    public WaypointTraining DefenseLongJumpWaypoint;

    /// <summary>
    /// Gates PlayerSpawnManager and PlayerDestroyManager in FixedUpdate; the move-to-location step
    /// and later steps set it to true.
    /// </summary>
    public bool IsSpawnMyPlayer;

    /// <summary>
    /// Built by MakeFSM during Start; FixedUpdate and MoveToNextState both use it.
    /// </summary>
    private FSMSystem fsm;

    /// <summary>
    /// Passes this controller along so the state being entered can act on this scene's panels,
    /// waypoints and players.
    /// </summary>
    public void SetTransition(Transition t) { fsm.PerformTransition(t, this);  }

    /// <summary>
    /// Resets the static GameController fields shared across scenes before any Start runs, so this
    /// scene is offline, uses easy AI and begins with an empty player dictionary and no local
    /// player.
    /// </summary>
    void Awake()
    {
        GameController.AIDifficulty = AIDifficultLevel.Easy;
        GameController.isOnlineMultiplayer = false;
        GlobalAIHelper.Instance.SetDifficultyLevel(AIDifficultLevel.Easy);
        GameController.Instance = this;
        GameController.CanvasRuntimeAdditions = CanvasRuntimeAdditionsLocal;
        GameController.players = new Dictionary<GameObject, LordeNorPlayer>();
        GameController.localPlayer = null;
        // Rect takes the top-left as its position and the width and height as its size; for
        // example, a top-left of (-10, 5) with width 20 and height 10 spans x from -10 to 10 and y
        // from 5 to 15.
        bounds = new Rect(boundsTopLeft, new Vector2(boundsWidth, boundsHeight));
        GameController.AILevelHelperInstance = AILevelHelper;
        GameController.AudioControllerSceneAdditions = AudioControllerSceneAdditionsLocal;
    }

    /// <summary>
    /// Builds both players the same way, from the Resources prefab with a UI entry, then gives them
    /// different names, layers, characters and control. Because MakeFSM runs here, fsm stays null
    /// until this method has run.
    /// </summary>
    private void Start()
    {
        GameObject localPlayerGameObject = (GameObject)Instantiate(Resources.Load("LordeNorPlayer"));
        LordeNorPlayer localPlayerScript = localPlayerGameObject.GetComponent<LordeNorPlayer>();
        // PlayerNum is 0 for the local player and 1 for the rival.
        localPlayerScript.PlayerNum = 0;

        // Each player gets its own UI entry, linked to its script, placed last under the
        // container, with its scale reset to 1.
        GameObject UIPrefab_local = Instantiate(playerUIPrefab);
        UIPrefab_local.GetComponent<LordeNorPlayerUI>().RegisterPlayerWithUI(localPlayerScript);
        UIPrefab_local.transform.SetParent(playerUIContainer.transform);
        UIPrefab_local.transform.SetAsLastSibling();
        UIPrefab_local.transform.localScale = new Vector3(1, 1, 1);

        localPlayerScript.isLocalPlayerForSinglePlayer = true;
        GameController.localPlayer = localPlayerScript; //setting this here will help make RegisterPlayer() cleaner.

        // The display name comes from the signed-in account, otherwise from a fixed placeholder.
        if (LordeNorUserAccount.Instance.IsAuthenticated())
        {
            localPlayerScript.UserAccount_NetworkName = LordeNorUserAccount.Instance.GetPlayerUsername();
        }
        else
        {
            localPlayerScript.UserAccount_NetworkName = "Local player";
        }
        // The rival uses "Player2", so the two players sit on separate layers.
        localPlayerScript.PlayerLayerMask = "Player1";

        GameController.RegisterPlayer(localPlayerGameObject);
        localPlayerScript.inputController = GameObject.Find("InputController").GetComponent<InputController>();

        GameController.localPlayer.ChangeCharacter("Atlas");
        // Marked ready here; the move-to-location step is the one that calls
        // SpawnPlayerFromSpawnQueue for it.
        localPlayerScript.SetIsReadyToSpawn(true);



        GameObject enemyPlayerGameObject2 = (GameObject)Instantiate(Resources.Load("LordeNorPlayer"));
        LordeNorPlayer enemyPlayerScript2 = enemyPlayerGameObject2.GetComponent<LordeNorPlayer>();
        enemyPlayerScript2.PlayerNum = 1;

        UIPrefab_local = Instantiate(playerUIPrefab);
        UIPrefab_local.GetComponent<LordeNorPlayerUI>().RegisterPlayerWithUI(enemyPlayerScript2);
        UIPrefab_local.transform.SetParent(playerUIContainer.transform);
        UIPrefab_local.transform.SetAsLastSibling();
        UIPrefab_local.transform.localScale = new Vector3(1, 1, 1);
        enemyPlayerScript2.UserAccount_NetworkName = "AI-1";

        // The rival uses the same InputController, found by name, but its control is disabled
        // below. Only the final battle step enables it again, after switching it to AI control.
        enemyPlayerScript2.inputController = GameObject.Find("InputController").GetComponent<InputController>();

        enemyPlayerScript2.PlayerLayerMask = "Player2";
        enemyPlayerScript2.ChangeCharacter("Prometheus");
        enemyPlayerScript2.DisableControl();
        otherEnemyPlayer = enemyPlayerScript2;


        GameController.RegisterPlayer(enemyPlayerGameObject2);

        // From here on fsm is set, so FixedUpdate and MoveToNextState can use it.
        MakeFSM();


        // Shows the getting-started panel directly; StartState does the same whenever it is
        // entered.
        TurnOnStartPanel();

        localPlayerScript.SceneLoadedPreparePlayer();
        enemyPlayerScript2.SceneLoadedPreparePlayer();
        AudioController.PlayMusicPlaylist("IdleMusic");

        AnalyticsEvent.ScreenVisit(GlobalParameters.SCREEN_TUTORIAL);

        // Subscribes to sign-in notifications, which OnNotifyUserSignIn answers; OnDestroy removes
        // the subscription again.
        LordeNorUserAccount.Instance.RegisterSignInListener(this, false);
    }

    /// <summary>
    /// Called through SignInObserver when a sign-in is reported; it checks authentication again and
    /// only then stores that the tutorial was completed.
    /// </summary>
    public void OnNotifyUserSignIn()
    {
        if (LordeNorUserAccount.Instance.IsAuthenticated())
        {
            LordeNorUserAccount.Instance.WriteLocalTutorialCompleted(true);
        }
    }

    public void PlayNextAudio()
    {
        AudioController.Play(AudioHelper.SecondaryButton);
    }

    public void PlayBackAudio()
    {
        AudioController.Play(AudioHelper.Back);
    }

    public void PlayLeaveTutorialAudio()
    {
        AudioController.Play(AudioHelper.UIPopup);
    }

    public void PlayStartTutorialAudio()
    {
        AudioController.Play(AudioHelper.ExaggeratedPrimaryButton);
    }

    /// <summary>
    /// Uses the same clip as the start button.
    /// </summary>
    public void PlayFinishedTutorialAudio()
    {
        AudioController.Play(AudioHelper.ExaggeratedPrimaryButton);
    }

    public void PlaySuccessAudio()
    {
        AudioController.Play("TutorialSuccess");
    }

    /// <summary>
    /// Starts a sign-in and moves on straight away without checking its result; a later sign-in
    /// notice reaches OnNotifyUserSignIn.
    /// </summary>
    public void SignUpPressed()
    {
        AudioController.Play(AudioHelper.SecondaryButton);
        LordeNorUserAccount.Instance.TrySignIn();
        MoveToNextState();
    }

    /// <summary>
    /// Skipping also advances, so from the sign-up step both buttons lead to the end step.
    /// </summary>
    public void SkipSignUpPressed()
    {
        MoveToNextState();
        AudioController.Play(AudioHelper.Back);
    }

    /// <summary>
    /// Hides every arrow; each TurnOn method below calls this first, so only its own arrows remain
    /// visible.
    /// </summary>
    public void TurnOffArrows()
    {
        Arrow_BoundsRight.SetActive(false);
        Arrow_BoundsLeft.SetActive(false);
        Arrow_BoundsDown.SetActive(false);
        Arrow_Primary.SetActive(false);
        Arrow_Special.SetActive(false);
        Arrow_Defense.SetActive(false);
        Arrow_Jump.SetActive(false);
    }

    /// <summary>
    /// Shows the right, left and down boundary arrows together.
    /// </summary>
    public void TurnOnBoundryArrows()
    {
        TurnOffArrows();
        Arrow_BoundsRight.SetActive(true);
        Arrow_BoundsLeft.SetActive(true);
        Arrow_BoundsDown.SetActive(true);
    }

    public void TurnOnPrimaryArrow()
    {
        TurnOffArrows();
        Arrow_Primary.SetActive(true);
    }

    public void TurnOnDefenseArrow()
    {
        TurnOffArrows();
        Arrow_Defense.SetActive(true);
    }

    public void TurnOnSpecialArrow()
    {
        TurnOffArrows();
        Arrow_Special.SetActive(true);
    }

    public void TurnOnJumpArrow()
    {
        TurnOffArrows();
        Arrow_Jump.SetActive(true);
    }

    /// <summary>
    /// Clears the static instance and the sign-in listener so neither points at this destroyed
    /// controller, then lets the base class finish its cleanup.
    /// </summary>
    protected override void OnDestroy()
    {
        GameController.Instance = null;
        LordeNorUserAccount.Instance.UnRegisterSignInListener(this);
        base.OnDestroy();
    }

    /// <summary>
    /// Hides all four panels; each TurnOn method below calls this first, so exactly one panel is
    /// visible afterwards.
    /// </summary>
    public void TurnOffAllPanels()
    {
        RegularStepPanel.SetActive(false);
        GettingStartedPanel.SetActive(false);
        SignInRegsiterPanel.SetActive(false);
        TutorialOverPanel.SetActive(false);
    }

    public void TurnOnRegularPanel()
    {
        TurnOffAllPanels();
        RegularStepPanel.SetActive(true);
    }

    public void TurnOnStartPanel()
    {
        TurnOffAllPanels();
        GettingStartedPanel.SetActive(true);
    }

    public void TurnOnSignInRegisterPanel()
    {
        TurnOffAllPanels();
        SignInRegsiterPanel.SetActive(true);
    }

    public void TurnOnTutorialOverPanel()
    {
        TurnOffAllPanels();
        TutorialOverPanel.SetActive(true);
    }

    /// <summary>
    /// Leaves for the main menu after logging a skip event; LoadMainMenu does the same load without
    /// any analytics.
    /// </summary>
    public void SkipTutorialToMainMenu()
    {
        AnalyticsEvent.TutorialSkip(TUTORIAL_NANE);

        SceneManager.LoadScene("MainMenu");
    }

    /// <summary>
    /// Stops all three waypoints so a step can then start only the one it needs.
    /// </summary>
    public void TurnOffWaypoints()
    {
        JumpToWaypointLocation.TurnOffWaypoint();
        MoveToLocationWaypoint.TurnOffWaypoint();
        DefenseLongJumpWaypoint.TurnOffWaypoint();

    }

    /// <summary>
    /// Advances from the start step to the first movement step, so the step analytics event for
    /// that step is sent before the tutorial start event.
    /// </summary>
    public void StartTutoral()
    {
        MoveToNextState();


        AnalyticsEvent.TutorialStart(TUTORIAL_NANE);

    }

    /// <summary>
    /// Chains every step to the next with the single NextState transition: start, move, jump,
    /// respawn, defense jump, primary, special, charged primary, battle, then end. The branch after
    /// the battle step is decided once, from the authentication state at build time, so signing in
    /// later does not skip the sign-up step. The sign-up and end states are added in every case.
    /// </summary>
    private void MakeFSM()
    {
        StartState start = new StartState();
        start.AddTransition(Transition.NextState, StateID.BasicMoveToLocation);

        SimpleMoveToLocation moveToLocation = new SimpleMoveToLocation();
        moveToLocation.AddTransition(Transition.NextState, StateID.BasicJumpToLocation);

        SimpleJumpToLocation basicJumpToLocation = new SimpleJumpToLocation();
        basicJumpToLocation.AddTransition(Transition.NextState, StateID.SpawnAtlas);

        SpawnAtlas spawn = new SpawnAtlas();
        
        spawn.AddTransition(Transition.NextState, StateID.DefenseMove);

        SimpleDefenseJumpToLocation simpleDefenseJumpToLocation = new SimpleDefenseJumpToLocation();
        simpleDefenseJumpToLocation.AddTransition(Transition.NextState, StateID.SimplePrimary);

        SimplePrimaryMove simplePrimaryMove = new SimplePrimaryMove();
        simplePrimaryMove.AddTransition(Transition.NextState, StateID.SpecialAttack);

        SpecialMove specialMove = new SpecialMove();
        specialMove.AddTransition(Transition.NextState, StateID.ChargePrimary);

        SimpleChargePrimaryMove simpleChargePrimaryMove = new SimpleChargePrimaryMove();
        simpleChargePrimaryMove.AddTransition(Transition.NextState, StateID.HitEnemyOffLedge);

        HitEnemyOffLedge hitEnemyOffLedge = new HitEnemyOffLedge();

        if (LordeNorUserAccount.Instance.IsAuthenticated())
        {
            hitEnemyOffLedge.AddTransition(Transition.NextState, StateID.End);
        }
        else
        {
            hitEnemyOffLedge.AddTransition(Transition.NextState, StateID.SignUp);
        }
        SignUp signUp = new SignUp();
        signUp.AddTransition(Transition.NextState, StateID.End);

        EndState end = new EndState();

        fsm = new FSMSystem();
        fsm.AddState(start);
        fsm.AddState(spawn);
        fsm.AddState(moveToLocation);
        fsm.AddState(basicJumpToLocation);
        fsm.AddState(simpleDefenseJumpToLocation);
        fsm.AddState(simplePrimaryMove);
        fsm.AddState(simpleChargePrimaryMove);
        fsm.AddState(hitEnemyOffLedge);
        fsm.AddState(specialMove);
        fsm.AddState(signUp);
        fsm.AddState(end);
    }

    public void SetStageText(string Desc)
    {
        DescriptionText.text = Desc;
    }

    public void LoadMainMenu()
    {
        SceneManager.LoadScene("MainMenu");
    }

    /// <summary>
    /// Only the Next button's interactable flag changes here and in the method below; its text is
    /// left as it is.
    /// </summary>
    public void SetStandardTextForButtons()
    {
        NextStateButton.interactable = true;
    }
    public void SetFinishedTutoralTextForButtons()
    {
        NextStateButton.interactable = false;
    }

    public class StartState : FSMState
    {
        public StartState()
        {
            stateID = StateID.Start;
        }

        /// <summary>
        /// Entering the start step shows the getting-started panel again; StartTutoral moves on
        /// from it.
        /// </summary>
        public override void DoBeforeEntering(TrainingGameController controller)
        {
            Debug.Log("[StartState] DoBeforeEntering.");
            controller.TurnOnStartPanel();
        }
    }

    public class SimpleMoveToLocation : FSMState
    {
        public SimpleMoveToLocation()
        {
            stateID = StateID.BasicMoveToLocation;
        }

        /// <summary>
        /// First playable step: it shows the movement waypoint, spawns the local player, enables
        /// control and switches the global game state to in-game.
        /// </summary>
        public override void DoBeforeEntering(TrainingGameController controller)
        {
            string description = "Use the left joystick to move to the highlighted position.";
            controller.SetStageText(description);
            controller.TurnOnRegularPanel();
            controller.IsSpawnMyPlayer = true;
            controller.TurnOffWaypoints();
            controller.MoveToLocationWaypoint.StartWaypoint();
            controller.TurnOffArrows();
            controller.IsSpawnMyPlayer = true;

            //Control and spawn the player
            controller.SpawnPlayerFromSpawnQueue(GameController.localPlayer);
            GameController.localPlayer.EnableControl();
            GameController.gameControllerState = GameControllerState.InGame;

        }

        /// <summary>
        /// Reason and Act are empty, so this step never advances the tutorial by itself during
        /// FixedUpdate.
        /// </summary>
        public override void Reason(TrainingGameController controller)
        {
        }

        public override void Act(TrainingGameController controller)
        {

        }
    }

    public class SimpleJumpToLocation : FSMState
    {
        public SimpleJumpToLocation()
        {
            stateID = StateID.BasicJumpToLocation;
        }

        /// <summary>
        /// Switches the active waypoint to the jump target and shows the jump arrow; player control
        /// stays as the previous step left it.
        /// </summary>
        public override void DoBeforeEntering(TrainingGameController controller)
        {
            string description = "Good! Now use the jump button to get to the highlighted location. " +
                                 "Most characters can also jump while already in the air.";
            controller.SetStageText(description);
            controller.TurnOnRegularPanel();
            controller.IsSpawnMyPlayer = true;
            controller.TurnOffWaypoints();
            controller.JumpToWaypointLocation.StartWaypoint();
            controller.TurnOnJumpArrow();
        }
    }

    public class SpawnAtlas : FSMState
    {
        /// <summary>
        /// Latches the first tick on which the local player is seen dead, so the step can wait for
        /// the respawn that follows.
        /// </summary>
        private bool hasDied;
        public SpawnAtlas()
        {
            stateID = StateID.SpawnAtlas;
        }

        public override void DoBeforeEntering(TrainingGameController controller)
        {
            // The description includes GAMERESPAWNTIME; for example, a value of 3 reads "after 3
            // seconds".
            string description = "When your character dies they will automatically respawn after " + controller.GAMERESPAWNTIME + " seconds. Move off screen in any direction.";
            controller.SetStageText(description);
            controller.TurnOnRegularPanel();
            controller.TurnOffWaypoints();
            controller.TurnOffArrows();
            controller.TurnOnBoundryArrows();

        }

        /// <summary>
        /// Advances only after a death followed by being alive again. Ticks with the player alive
        /// do nothing, the first dead tick sets hasDied, and the first alive tick after that moves
        /// on. The latch is never cleared, and MakeFSM creates each state object once.
        /// </summary>
        public override void Reason(TrainingGameController controller)
        {
            if (!GameController.localPlayer.isAlive)
            {
                hasDied = true;
            }

            if (hasDied && GameController.localPlayer.isAlive)
            {
                controller.MoveToNextState();
                controller.PlaySuccessAudio();
            }
        }
    }

    public class SimpleDefenseJumpToLocation : FSMState
    {
        public SimpleDefenseJumpToLocation()
        {
            stateID = StateID.DefenseMove;
        }

        /// <summary>
        /// Enables control again after the respawn and swaps the active waypoint to the long
        /// defense-jump target.
        /// </summary>
        public override void DoBeforeEntering(TrainingGameController controller)
        {
            string description = "Characters have 4 types of moves: primary, special, defense, and jump. " +
                                 "Try hitting the waypoint again using your defense jump";
            controller.SetStageText(description);
            controller.TurnOnRegularPanel();
            controller.IsSpawnMyPlayer = true;
            GameController.localPlayer.EnableControl();
            controller.TurnOffWaypoints();
            controller.DefenseLongJumpWaypoint.StartWaypoint();
            controller.TurnOnDefenseArrow();
        }
    }


    public class SimplePrimaryMove : FSMState
    {
        public SimplePrimaryMove()
        {
            stateID = StateID.SimplePrimary;
        }

        private TrainingGameController controllers;
        /// <summary>
        /// Enemy health captured on entry; any later difference ends the step.
        /// </summary>
        private float Health;

        public override void DoBeforeEntering(TrainingGameController controller)
        {
            controllers = controller;
            string description =
                "Good! Now lets test out the primary move. Try to hit the spawned enemy player.";
            controller.SetStageText(description);
            controller.TurnOnRegularPanel();
            controller.IsSpawnMyPlayer = true;
            controller.TurnOffWaypoints();
            controller.TurnOffArrows();
            controller.TurnOnPrimaryArrow();

            // The rival is marked ready and spawned here, and its health is read straight after
            // the spawn call.
            controller.otherEnemyPlayer.SetIsReadyToSpawn(true);
            controller.SpawnPlayerFromSpawnQueue(controller.otherEnemyPlayer);
            Health = controller.otherEnemyPlayer.gameCharacterScript.GetHealthValue();

        }

        public override void Reason(TrainingGameController controller)
        {
            // Uses inequality, so a change in either direction counts: if 100 was recorded and a
            // hit leaves 92, the step moves on at that tick.
            if (controller.otherEnemyPlayer.gameCharacterScript.GetHealthValue() != Health)
            {
                controller.MoveToNextState();
                controller.PlaySuccessAudio();
            }
        }
    }

    public class SpecialMove : FSMState
    {
        public SpecialMove()
        {
            stateID = StateID.SpecialAttack;
        }

        private TrainingGameController controllers;
        private float Health;

        public override void DoBeforeEntering(TrainingGameController controller)
        {
            controllers = controller;
            string description =
            "Every character also has a special attack. Atlas uses a bow and arrow. Try to use the bow against the enemy player.";
            controller.SetStageText(description);
            controller.TurnOnRegularPanel();
            controller.IsSpawnMyPlayer = true;
            controller.TurnOffWaypoints();
            controller.TurnOffArrows();
            controller.TurnOnSpecialArrow();

            // The rival may still be alive from the primary step, so it is spawned only when dead.
            // Its health is read again so earlier damage is not counted.
            controller.otherEnemyPlayer.SetIsReadyToSpawn(true);
            if (!controller.otherEnemyPlayer.isAlive)
            {
                controller.SpawnPlayerFromSpawnQueue(controller.otherEnemyPlayer);
            }
            Health = controller.otherEnemyPlayer.gameCharacterScript.GetHealthValue();
        }

        public override void Reason(TrainingGameController controller)
        {
            if (controller.otherEnemyPlayer.gameCharacterScript.GetHealthValue() != Health)
            {
                controller.MoveToNextState();
                controller.PlaySuccessAudio();
            }
        }
    }

    public class SimpleChargePrimaryMove : FSMState
    {
        public SimpleChargePrimaryMove()
        {
            stateID = StateID.ChargePrimary;
        }

        private TrainingGameController controllers;

        public override void DoBeforeEntering(TrainingGameController controller)
        {
            controllers = controller;
            string description =
                "Nice! That move does not knock a player back enough to hit them off the ledge. Try charging this by holding the primary button.";
            controller.SetStageText(description);
            controller.TurnOnRegularPanel();
            controller.IsSpawnMyPlayer = true;
            controller.TurnOffWaypoints();
            controller.TurnOffArrows();
            controller.TurnOnPrimaryArrow();

            // Same spawn-if-dead rule as the special step; no health is recorded, because this
            // step waits for a death instead.
            controller.otherEnemyPlayer.SetIsReadyToSpawn(true);
            if (!controller.otherEnemyPlayer.isAlive)
            {
                controller.SpawnPlayerFromSpawnQueue(controller.otherEnemyPlayer);
            }
        }

        public override void Reason(TrainingGameController controller)
        {
            // Moves on at the first tick the rival is not alive, whatever the cause.
            if (!controller.otherEnemyPlayer.isAlive)
            {
                controller.MoveToNextState();
                controller.PlaySuccessAudio();
            }
        }
    }

    public class HitEnemyOffLedge : FSMState
    {

        public HitEnemyOffLedge()
        {
            stateID = StateID.HitEnemyOffLedge;
        }

        private TrainingGameController controllers;

        /// <summary>
        /// Switches the rival to AI control and enables it for a free battle. No Reason is defined
        /// here, so this class never advances by itself; the description asks the player to press
        /// next.
        /// </summary>
        public override void DoBeforeEntering(TrainingGameController controller)
        {
            controllers = controller;
            string description =
            "Now that we have covered the basics you are ready to try and battle a simple opponent. Try to hit them off the ledge. After you are done press next.";
            controller.SetStageText(description);
            controller.TurnOnRegularPanel();
            controller.IsSpawnMyPlayer = true;
            controller.TurnOffWaypoints();
            controller.TurnOffArrows();

            controller.otherEnemyPlayer.isAIController = true;
            controller.otherEnemyPlayer.SetIsReadyToSpawn(true);
            controller.otherEnemyPlayer.EnableControl();
        }

    }

    public class EndState : FSMState
    {
        public EndState()
        {
            stateID = StateID.End;
        }

        /// <summary>
        /// Final step: shows the tutorial-over panel, clears waypoints and arrows, disables control
        /// for both players and reports tutorial completion.
        /// </summary>
        public override void DoBeforeEntering(TrainingGameController controller)
        {
            controller.TurnOffAllPanels();
            controller.TurnOnTutorialOverPanel();
            controller.TurnOffWaypoints();
            controller.TurnOffArrows();

            GameController.localPlayer.DisableControl();
            controller.otherEnemyPlayer.DisableControl();

            AnalyticsEvent.TutorialComplete(TrainingGameController.TUTORIAL_NANE);
        }
    }

    public class SignUp : FSMState
    {
        public SignUp()
        {
            stateID = StateID.SignUp;
        }

        private TrainingGameController controllers;

        /// <summary>
        /// Reached only when nobody was signed in when the machine was built. It shows the sign-in
        /// panel and disables both players until SignUpPressed or SkipSignUpPressed leads on to the
        /// end step.
        /// </summary>
        public override void DoBeforeEntering(TrainingGameController controller)
        {
            controller.TurnOffAllPanels();
            controller.TurnOnSignInRegisterPanel();
            controller.TurnOffWaypoints();
            controller.TurnOffArrows();

            GameController.localPlayer.DisableControl();
            controller.otherEnemyPlayer.DisableControl();
        }
    }

    private void Update()
    {
    }

    /// <summary>
    /// Runs each physics tick: the spawn and destroy managers first, when enabled, then the current
    /// step's Reason, then Act. CurrentState is read again for Act, so when Reason advances the
    /// tutorial, Act runs on the newly entered step in that same tick.
    /// </summary>
    public void FixedUpdate()
    {

        if (IsSpawnMyPlayer)
        {
            PlayerSpawnManager();
            PlayerDestroyManager();
        }

        if (fsm.CurrentState != null)
        {
            fsm.CurrentState.Reason(this);
            fsm.CurrentState.Act(this);
        }

    }

    /// <summary>
    /// Step changes from buttons, StateFinished and the steps' Reason checks come through here.
    /// </summary>
    public void MoveToNextState()
    {
        StateID lastStateID = fsm.CurrentStateID;
        SetTransition(Transition.NextState);


        // Records the ID of the state just entered, read after the transition, as an integer step
        // number; a refused transition enters nothing and records nothing.
        if (fsm.CurrentStateID != lastStateID)
            AnalyticsEvent.TutorialStep(((int)fsm.CurrentStateID), TUTORIAL_NANE);

    }

    /// <summary>
    /// Another entry point that simply advances one step.
    /// </summary>
    public void StateFinished()
    {
        MoveToNextState();

    }


}
