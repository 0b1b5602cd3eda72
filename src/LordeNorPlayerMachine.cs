using System;
using System.Collections.Generic;
using System.Reflection;
using Anima2D;
using UnityEngine;

/// <summary>
/// Base of every fighter's state machine. The SuperCharacterController on the same object calls
/// SuperUpdate once per fighter step; the step reads the buffered input, runs the current state's
/// update method (Idle_SuperUpdate for Idle), applies gravity and returns the resulting
/// PlayerState. Changing currentState runs the old state's _ExitState method and the new one's
/// _EnterState method. The methods are found by name on the runtime type, so a subclass adds a
/// state just by declaring them. Online, the owner streams its states to the other devices, which
/// replay them.
/// </summary>
public abstract class LordeNorPlayerMachine : MonoBehaviour, LordeNorNetworkBehavior
{
	#region Components

	[HideInInspector]
	public SuperCharacterController controller;
	public Animator animator;
	[HideInInspector]
	public IList<SpriteMeshInstance> renderers;
	[HideInInspector]
	public LordeNorHurtbox PlayerHurbox;
	[HideInInspector]
	public AudioController AudioController;
	[HideInInspector]
	public LordeNorGameCharacter gameCharacterScript;

	/// <summary>
	/// The touch controls driving this fighter; null for bots and remote fighters.
	/// </summary>
	[HideInInspector]
	public InputController playerinputcontroller;

	#endregion

	#region Movement

	/// <summary>
	/// Velocity in units per second. The controller moves the fighter by moveDirection * deltaTime
	/// each step.
	/// </summary>
	public Vector2 moveDirection;
	public bool facingRight = true;

	public float RunSpeed = 40f;
	public float RunAcceleration = 250f;

	/// <summary>
	/// A jump leaves the ground at sqrt(2 * JumpHeight) units per second, so 3200 gives 80.
	/// </summary>
	public float JumpHeight = 3200f;

	public float SpeedPowerupMultiplier = 1.5f;
	public float JumpHeightPowerupMultiplier = 1.5f;
	/// <summary>
	/// Knockback dealt while the knockback power-up is on is multiplied by this.
	/// </summary>
	public float KnockbackPowerupMultiplier = 1.5f;
	/// <summary>
	/// Knockback taken while the heavyweight power-up is on is multiplied by this.
	/// </summary>
	public float HeavyweightPowerupMultiplier = 0.5f;

	[HideInInspector]
	public bool IsSpeedPowerupOn;
	[HideInInspector]
	public bool IsJumpPowerupOn;
	[HideInInspector]
	public bool IsKnockbackPowerupOn;
	[HideInInspector]
	public bool IsHighweightPowerupOn;

	#endregion

	#region Gravity

	/// <summary>
	/// Terminal fall speed in units per second.
	/// </summary>
	public float GravitySpeed = 90f;

	/// <summary>
	/// Units per second the vertical speed changes toward -GravitySpeed each second.
	/// </summary>
	public float GravityAcceleration = 240f;

	/// <summary>
	/// 0..1, set by moves that float: 0.25 gives a quarter of the pull and of the terminal speed.
	/// </summary>
	[HideInInspector]
	public float GravityModifier = 1f;

	/// <summary>
	/// The change of vertical speed that gravity gives in the current step (negative).
	/// </summary>
	[HideInInspector]
	public float CurrentGravitySpeedInFrame;

	#endregion

	#region Punish and cancel

	// Written by the hitbox that hits this fighter; the next step enters Punished with them.
	[HideInInspector]
	public float Punish_XDir;
	[HideInInspector]
	public float Punish_YDir;
	[HideInInspector]
	public float Punish_TotalDisance;
	[HideInInspector]
	public float PunishAcceleration;
	[HideInInspector]
	public float Min_StunTime;
	[HideInInspector]
	public bool IsPunishedThisUpdate;

	/// <summary>
	/// Share of the velocity kept when a launched fighter bounces off a wall or floor.
	/// </summary>
	public float PunishWallBounceDamping = 0.6f;

	// Written by a clash of hitboxes; the next step enters MoveCancelled for Time_CancelledMove.
	[HideInInspector]
	public bool IsCancelledMoveThisUpdate;
	[HideInInspector]
	public float Time_CancelledMove;

	#endregion

	#region Charge and combo

	[HideInInspector]
	public bool IsMoveCharging;
	/// <summary>
	/// 0..1, written by the charging states and read by the release states.
	/// </summary>
	[HideInInspector]
	public float MoveChargedAmount;
	[HideInInspector]
	public ushort ComboCounter;

	[HideInInspector]
	public bool NextComboStartedInState;
	[HideInInspector]
	public float TimeButtonPressedToStartComboInstate;
	[HideInInspector]
	public float TimeLastComboMoveEnded;
	/// <summary>
	/// A combo move started within this many seconds of the last one ending continues the combo.
	/// </summary>
	public float MaxTimeForLinkingCombos = 0.5f;
	[HideInInspector]
	public PlayerStates LastComboPlayerState;

	/// <summary>
	/// Set by states while their animation plays; cleared on every state change.
	/// </summary>
	[HideInInspector]
	public bool IsStateAnimationRunning;
	[HideInInspector]
	public bool isExitTransitionFromJumpStart;

	#endregion

	#region Input

	/// <summary>
	/// The input of the current step, rebuilt from the buffers at the start of each SuperUpdate.
	/// </summary>
	[HideInInspector]
	public PlayerInput currentInput;

	// Holds last until the button is let go: the touch controls clear them on release
	// (ClearInputChargingBuffer), a bot with AI_IsHoldReleased.
	[HideInInspector]
	public bool IsPrimaryHold;
	[HideInInspector]
	public bool IsAltHold;
	[HideInInspector]
	public bool IsDefenseHold;
	[HideInInspector]
	public bool IsJumpHold;

	// A release of a charged hold, seen by one step and then cleared.
	[HideInInspector]
	public bool IsPrimaryRelease;
	[HideInInspector]
	public bool IsAltRelease;
	[HideInInspector]
	public bool IsDefenseRelease;
	[HideInInspector]
	public bool IsJumpRelease;

	private bool BufferedPrimaryTap;
	private bool BufferedAltTap;
	private bool BufferedDefenseTap;
	private bool BufferedJumpTap;
	private Vector2 BufferedMoveInput;

	#endregion

	#region State

	private PlayerStates? internalCurrentState;

	[HideInInspector]
	public PlayerStates? lastState;
	protected float timeEnteredState;

	private StateMethods currentStateMethods;
	private Dictionary<PlayerStates, StateMethods> stateMethodsCache;
	private int stateChangeCounter;

	// The state methods found per fighter type, shared by all fighters of that type.
	private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> stateMethodInfos = new Dictionary<Type, Dictionary<string, MethodInfo>>();

	/// <summary>
	/// The three methods of one state bound to this fighter; a state may lack any of them.
	/// </summary>
	private class StateMethods
	{
		public Action EnterState;
		public Action SuperUpdate;
		public Action ExitState;
	}

	public float TimeIntoState
	{
		get
		{
			return Time.time - timeEnteredState;
		}
	}

	/// <summary>
	/// Setting it records lastState and the entry time and stores the new state before the old
	/// state's _ExitState runs, so the exit code can read where the fighter is going. Then the new
	/// state's _EnterState runs. Setting the same state again leaves and re-enters it (an air jump
	/// restarts the jump this way).
	/// </summary>
	public PlayerStates? currentState
	{
		get
		{
			return internalCurrentState;
		}

		set
		{
			StateMethods previousMethods = currentStateMethods;
			currentStateMethods = null;

			lastState = internalCurrentState;
			timeEnteredState = Time.time;
			internalCurrentState = value;
			IsStateAnimationRunning = false;
			int thisChange = ++stateChangeCounter;

			if (previousMethods != null && previousMethods.ExitState != null)
			{
				previousMethods.ExitState();
			}

			// An exit that picked yet another state has already entered it.
			if (thisChange != stateChangeCounter)
			{
				return;
			}

			if (value != null)
			{
				currentStateMethods = GetStateMethods((PlayerStates)value);

				if (currentStateMethods.EnterState != null)
				{
					currentStateMethods.EnterState();
				}
			}
		}
	}

	#endregion

	#region Network

	[HideInInspector]
	public PlayerState currentPlayerState;

	/// <summary>
	/// On a remote copy, the states received from the owner, played back one per step by the
	/// controller.
	/// </summary>
	public Queue<PlayerState> gameStateHistory;

	/// <summary>
	/// On a remote copy, the number of the last state it played back; on the owner, the last one a
	/// peer reported playing back.
	/// </summary>
	[HideInInspector]
	public ushort clientLastRenderedStateCount;

	/// <summary>
	/// Asks the controller to send the state of this step at once instead of waiting for the next
	/// scheduled send (set when the fighter is hit).
	/// </summary>
	[HideInInspector]
	public bool SendGameStateImmediatly;

	/// <summary>
	/// How often the owner sends the states it has stepped since the last send.
	/// </summary>
	public int NetworkStateSendsPerSecond = 20;

	/// <summary>
	/// A remote copy further behind than this many queued states skips queued movement states,
	/// never moves, to catch up.
	/// </summary>
	public int MaxRemoteStateBacklog = 6;

	protected Dictionary<string, Func<byte[], bool>> rpcList;

	// The owner's states stepped since the last send.
	private List<PlayerState> gameStateCache;
	// The next message tells the peers to drop the states they still have queued.
	private bool IsGameStateResyncPending;
	private ushort stateCount;
	private float networkSendDelta;

	private UnitySerializer cachedSerializer;
	private UnitySerializer cachedDeserializer;

	private LordeNorNetworkIdentity internalNetIdentity;
	private bool internalIsScriptLoaded;

	public LordeNorNetworkIdentity netIdentity
	{
		get
		{
			return internalNetIdentity;
		}

		set
		{
			internalNetIdentity = value;
		}
	}

	public string scriptName
	{
		get
		{
			return GetType().Name;
		}
	}

	public bool isScriptLoaded
	{
		get
		{
			return internalIsScriptLoaded;
		}

		set
		{
			internalIsScriptLoaded = value;
			if (internalNetIdentity != null)
			{
				internalNetIdentity.TrySetIsObjectReady();
			}
		}
	}

	#endregion

	#region Unity methods

	/// <summary>
	/// Finds the parts of the fighter. The player and the character builder read them right after
	/// instantiating the prefab, so this cannot wait for Start.
	/// </summary>
	protected virtual void Awake()
	{
		rpcList = new Dictionary<string, Func<byte[], bool>>();

		controller = GetComponent<SuperCharacterController>();
		if (animator == null)
		{
			animator = GetComponentInChildren<Animator>(true);
		}
		renderers = GetComponentsInChildren<SpriteMeshInstance>(true);
		PlayerHurbox = GetComponentInChildren<LordeNorHurtbox>(true);
		AudioController = GetComponentInChildren<AudioController>(true);
		gameCharacterScript = GetComponent<LordeNorGameCharacter>();
		netIdentity = GetComponent<LordeNorNetworkIdentity>();

		currentInput = new PlayerInput();
		currentPlayerState = new PlayerState();
		gameStateHistory = new Queue<PlayerState>();
		gameStateCache = new List<PlayerState>();
		cachedSerializer = new UnitySerializer();
		cachedDeserializer = new UnitySerializer();
		stateMethodsCache = new Dictionary<PlayerStates, StateMethods>();

		GravityModifier = 1f;
		TimeLastComboMoveEnded = -MaxTimeForLinkingCombos;
	}

	/// <summary>
	/// A fighter nobody has spawned yet starts idle; one spawned before its first frame keeps the
	/// spawning state.
	/// </summary>
	void Start()
	{
		isScriptLoaded = true;

		if (currentState == null)
		{
			currentState = PlayerStates.Idle;
		}
	}

	/// <summary>
	/// The owner sends the states it has stepped NetworkStateSendsPerSecond times a second.
	/// </summary>
	void FixedUpdate()
	{
		if (!IsNetworkOwner())
		{
			return;
		}

		float networkSendDeltaTime = 1f / NetworkStateSendsPerSecond;
		bool isSendDue = false;
		networkSendDelta += Time.deltaTime;
		while (networkSendDelta > networkSendDeltaTime)
		{
			isSendDue = true;
			networkSendDelta -= networkSendDeltaTime;
		}

		if (isSendDue && gameStateCache.Count > 0)
		{
			SendClientNetworkThreadManually();
		}
	}

	#endregion

	#region Hooks for subclasses

	/// <summary>
	/// Runs each step after the input is read and before the state's _SuperUpdate.
	/// </summary>
	protected virtual void DoEarlySuperUpdate()
	{
	}

	/// <summary>
	/// Runs each step after the state's _SuperUpdate and before gravity.
	/// </summary>
	protected virtual void DoLateSuperUpdate()
	{
	}

	/// <summary>
	/// Called by ResetPlayerMachine for what only one fighter has to reset (trails, effects).
	/// </summary>
	public virtual void ResetPlayerMachineForSpecificPlayer()
	{
	}

	/// <summary>
	/// Called by SuperUpdate on a step in which a hit or a clash has reached this fighter, before
	/// it enters Punished or MoveCancelled.
	/// </summary>
	public virtual void ImpactOccuredThisUpdate()
	{
	}

	/// <summary>
	/// Called by the controller at the end of each step with the final state, to drive the
	/// animator.
	/// </summary>
	public virtual void UpdateAnimationParameters(PlayerState resultState)
	{
	}

	#endregion

	#region Step

	/// <summary>
	/// One fighter step. The order: sample the touch controls, build currentInput, enter Punished
	/// or MoveCancelled if a hit or clash arrived, run DoEarlySuperUpdate, the state's _SuperUpdate
	/// and DoLateSuperUpdate, apply gravity, drop the one-step input, and return the step's
	/// PlayerState.
	/// </summary>
	public PlayerState SuperUpdate()
	{
		// The touch controls are sampled anew every step, so their stick direction lasts one step.
		// A bot's direction stays until its tree clears or replaces it, because the tree ticks
		// far less often than the fighter steps.
		if (playerinputcontroller != null)
		{
			BufferedMoveInput = Vector2.zero;
			playerinputcontroller.SampleInputUpdate();
		}

		currentInput.inputCount++;
		currentInput.deltaTime = controller.deltaTime;
		currentInput.MoveInput = BufferedMoveInput;
		currentInput.IsPrimaryTapped = BufferedPrimaryTap;
		currentInput.IsAltTapped = BufferedAltTap;
		currentInput.IsDefenseTapped = BufferedDefenseTap;
		currentInput.IsJumpTapped = BufferedJumpTap;
		currentInput.IsUltimateTapped = false;
		currentInput.IsPrimaryHold = IsPrimaryHold;
		currentInput.IsAltHold = IsAltHold;
		currentInput.IsDefenseHold = IsDefenseHold;
		currentInput.IsJumpHold = IsJumpHold;
		currentInput.IsUltimateHold = false;

		CurrentGravitySpeedInFrame = -GravityAcceleration * GravityModifier * currentInput.deltaTime;

		// A hit wins over a clash in the same step: the launch replaces the cancelled move.
		if (IsPunishedThisUpdate || IsCancelledMoveThisUpdate)
		{
			ImpactOccuredThisUpdate();

			if (IsPunishedThisUpdate)
			{
				IsPunishedThisUpdate = false;
				IsCancelledMoveThisUpdate = false;
				currentState = PlayerStates.Punished;
			}
			else
			{
				// Leaving a MoveCancelled that is cancelled again resets the downtime, so the new
				// one is written back after the change.
				float cancelledMoveDowntime = Time_CancelledMove;
				IsCancelledMoveThisUpdate = false;
				currentState = PlayerStates.MoveCancelled;
				Time_CancelledMove = cancelledMoveDowntime;
			}
		}

		DoEarlySuperUpdate();

		if (currentStateMethods != null && currentStateMethods.SuperUpdate != null)
		{
			currentStateMethods.SuperUpdate();
		}

		DoLateSuperUpdate();

		ApplyGravity();

		// Taps and releases are seen by this one step only.
		BufferedPrimaryTap = false;
		BufferedAltTap = false;
		BufferedDefenseTap = false;
		BufferedJumpTap = false;
		IsPrimaryRelease = false;
		IsAltRelease = false;
		IsDefenseRelease = false;
		IsJumpRelease = false;

		if (currentPlayerState == null)
		{
			currentPlayerState = new PlayerState();
		}

		stateCount++;
		currentPlayerState.stateCount = stateCount;
		currentPlayerState.currentState = currentState ?? PlayerStates.None;
		currentPlayerState.moveDirection = moveDirection;
		currentPlayerState.IsGrounded = IsCharacterGrounded();
		currentPlayerState.IsFacingRight = facingRight;
		currentPlayerState.IsMoveCharging = IsMoveCharging;
		currentPlayerState.MoveChargedAmount = MoveChargedAmount;
		currentPlayerState.ComboCounter = ComboCounter;

		return currentPlayerState;
	}

	/// <summary>
	/// Airborne, the vertical speed moves toward -GravitySpeed by the step's gravity, both scaled
	/// by GravityModifier. On the ground a fighter that is not rising keeps one step of gravity
	/// as its vertical speed, which holds it against the floor without building up a fall.
	/// </summary>
	private void ApplyGravity()
	{
		if (moveDirection.y <= 0f && IsCharacterGrounded())
		{
			moveDirection.y = CurrentGravitySpeedInFrame;
		}
		else
		{
			moveDirection.y = Mathf.MoveTowards(moveDirection.y, -GravitySpeed * GravityModifier, -CurrentGravitySpeedInFrame);
		}
	}

	/// <summary>
	/// Grounded when the controller's last ground probe found ground within 0.05 units whose top
	/// is below the centre of the feet. A probe that starts inside a one-way platform the fighter
	/// passes through reads 0, but like the controller's pushback the platform holds only feet
	/// above it.
	/// </summary>
	public bool IsCharacterGrounded()
	{
		return controller != null && controller.currentGround != null && controller.currentGround.Distance() < 0.05f
			&& controller.currentGround.transform.GetComponent<Collider2D>().bounds.max.y <= controller.SpherePosition(controller.feet).y;
	}

	/// <summary>
	/// Back to the starting values: no motion, charge, combo, pending hit or input, then the
	/// fighter's own reset, then Idle.
	/// </summary>
	public void ResetPlayerMachine()
	{
		moveDirection = Vector2.zero;
		GravityModifier = 1f;

		IsMoveCharging = false;
		MoveChargedAmount = 0f;
		ComboCounter = 0;
		NextComboStartedInState = false;
		TimeLastComboMoveEnded = Time.time - MaxTimeForLinkingCombos;

		IsPunishedThisUpdate = false;
		IsCancelledMoveThisUpdate = false;
		Time_CancelledMove = 0f;

		ClearInputBuffer();
		ClearInputChargingBuffer();
		IsPrimaryRelease = false;
		IsAltRelease = false;
		IsDefenseRelease = false;
		IsJumpRelease = false;

		gameStateHistory.Clear();
		gameStateCache.Clear();

		ResetPlayerMachineForSpecificPlayer();

		currentState = PlayerStates.Idle;
	}

	/// <summary>
	/// A clash stops the current move for downtime seconds, from the next step on.
	/// </summary>
	public void SetCancelledMove(float downtime)
	{
		Time_CancelledMove = downtime;
		IsCancelledMoveThisUpdate = true;
	}

	#endregion

	#region Facing

	public void Flip()
	{
		facingRight = !facingRight;

		// The fighter faces left by mirroring its x scale, which mirrors its hitboxes with it.
		Vector3 scale = transform.localScale;
		scale.x = facingRight ? Mathf.Abs(scale.x) : -Mathf.Abs(scale.x);
		transform.localScale = scale;
	}

	/// <summary>
	/// Turns toward the x of the direction; an x of 0 keeps the facing.
	/// </summary>
	public void UpdateFacingPosition(Vector2 direction)
	{
		if (direction.x > 0f && !facingRight)
		{
			Flip();
		}
		else if (direction.x < 0f && facingRight)
		{
			Flip();
		}
	}

	public void UpdateFacingPosition(bool isFacingRight)
	{
		if (isFacingRight != facingRight)
		{
			Flip();
		}
	}

	#endregion

	#region Input buffer

	// Taps wait for the next step, which sees them once.
	public void PrimaryTapped()
	{
		BufferedPrimaryTap = true;
	}

	public void AltTapped()
	{
		BufferedAltTap = true;
	}

	public void DefenseTapped()
	{
		BufferedDefenseTap = true;
	}

	public void JumpTapped()
	{
		BufferedJumpTap = true;
	}

	// A hold stays on until it is released. The touch controls also set the flag themselves, a bot
	// only calls these.
	public void PrimaryChargeHeld()
	{
		IsPrimaryHold = true;
	}

	public void AltChargeHeld()
	{
		IsAltHold = true;
	}

	public void DefenseChargeHeld()
	{
		IsDefenseHold = true;
	}

	public void JumpChargeHeld()
	{
		IsJumpHold = true;
	}

	// The stick: one axis at full tilt. Left and right (and up and down) replace each other.
	public void DPadRight()
	{
		BufferedMoveInput.x = 1f;
	}

	public void DPadLeft()
	{
		BufferedMoveInput.x = -1f;
	}

	public void DPadUp()
	{
		BufferedMoveInput.y = 1f;
	}

	public void DPadDown()
	{
		BufferedMoveInput.y = -1f;
	}

	/// <summary>
	/// Drops the taps and the stick direction that no step has used yet.
	/// </summary>
	public void ClearInputBuffer()
	{
		BufferedPrimaryTap = false;
		BufferedAltTap = false;
		BufferedDefenseTap = false;
		BufferedJumpTap = false;
		BufferedMoveInput = Vector2.zero;
	}

	/// <summary>
	/// Drops every hold, without a release. The charge already built stays for the release state
	/// to read.
	/// </summary>
	public void ClearInputChargingBuffer()
	{
		IsPrimaryHold = false;
		IsAltHold = false;
		IsDefenseHold = false;
		IsJumpHold = false;

		currentInput.IsPrimaryHold = false;
		currentInput.IsAltHold = false;
		currentInput.IsDefenseHold = false;
		currentInput.IsJumpHold = false;
	}

	/// <summary>
	/// A bot lets go of whatever it holds, which the next step sees as a release of that button.
	/// </summary>
	public void AI_IsHoldReleased()
	{
		if (IsPrimaryHold)
		{
			IsPrimaryRelease = true;
		}

		if (IsAltHold)
		{
			IsAltRelease = true;
		}

		if (IsDefenseHold)
		{
			IsDefenseRelease = true;
		}

		if (IsJumpHold)
		{
			IsJumpRelease = true;
		}

		ClearInputChargingBuffer();
	}

	#endregion

	#region State methods

	private StateMethods GetStateMethods(PlayerStates state)
	{
		StateMethods methods;
		if (!stateMethodsCache.TryGetValue(state, out methods))
		{
			string stateName = state.ToString();
			methods = new StateMethods();
			methods.EnterState = FindStateMethod(stateName + "_EnterState");
			methods.SuperUpdate = FindStateMethod(stateName + "_SuperUpdate");
			methods.ExitState = FindStateMethod(stateName + "_ExitState");
			stateMethodsCache[state] = methods;
		}
		return methods;
	}

	private Action FindStateMethod(string methodName)
	{
		MethodInfo method = FindStateMethodInfo(GetType(), methodName);
		if (method == null)
		{
			return null;
		}
		return (Action)Delegate.CreateDelegate(typeof(Action), this, method);
	}

	/// <summary>
	/// Searches from the runtime type down to this class, private methods included, and takes the
	/// first declaration found. So a subclass method wins even when it hides a base method instead
	/// of overriding it.
	/// </summary>
	private static MethodInfo FindStateMethodInfo(Type type, string methodName)
	{
		Dictionary<string, MethodInfo> methods;
		if (!stateMethodInfos.TryGetValue(type, out methods))
		{
			methods = new Dictionary<string, MethodInfo>();
			stateMethodInfos[type] = methods;
		}

		MethodInfo method;
		if (!methods.TryGetValue(methodName, out method))
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				method = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (method != null && method.ReturnType == typeof(void))
				{
					break;
				}
				method = null;
			}
			methods[methodName] = method;
		}
		return method;
	}

	#endregion

	#region State stream

	/// <summary>
	/// True on the device that steps this fighter in an online match.
	/// </summary>
	private bool IsNetworkOwner()
	{
		return GameController.isOnlineMultiplayer && netIdentity != null && MultiplayerController.Instance.myParticipant.ParticipantID == netIdentity.ownerParticipantId;
	}

	/// <summary>
	/// The owner keeps each stepped state until the next send.
	/// </summary>
	public void AppendGameStateCache(PlayerState state)
	{
		gameStateCache.Add(state);
	}

	/// <summary>
	/// Keeps only the newest stepped state and makes the next message tell the peers to drop what
	/// they still have queued, so they jump to where the fighter is now. A remote copy drops its
	/// queue at once.
	/// </summary>
	public void ClearGameStateHistory()
	{
		if (gameStateCache.Count > 1)
		{
			gameStateCache.RemoveRange(0, gameStateCache.Count - 1);
		}
		IsGameStateResyncPending = true;
		gameStateHistory.Clear();
	}

	/// <summary>
	/// ClearGameStateHistory, on the owner only: state code also runs on the remote copies, which
	/// must keep playing back what they received.
	/// </summary>
	public void AuthOnly_ClearGameStateHistory()
	{
		if (IsNetworkOwner())
		{
			ClearGameStateHistory();
		}
	}

	/// <summary>
	/// Sends the cached states now, on the main thread, and starts a new cache.
	/// </summary>
	public void SendClientNetworkThreadManually()
	{
		if (!IsNetworkOwner())
		{
			return;
		}

		MultiplayerController.Instance.AuthMessageBehavior(netIdentity, scriptName, Serialize());
		gameStateCache.Clear();
		IsGameStateResyncPending = false;
		networkSendDelta = 0f;
	}

	/// <summary>
	/// Layout: the resync flag, the number of states, then each state in the Extensions format.
	/// </summary>
	public byte[] Serialize()
	{
		cachedSerializer.Clear();
		cachedSerializer.Serialize(IsGameStateResyncPending);
		cachedSerializer.Serialize(gameStateCache.Count);
		foreach (PlayerState state in gameStateCache)
		{
			cachedSerializer.SerializePlayerState(state);
		}
		return cachedSerializer.ByteArray;
	}

	public void Deserialize(byte[] data)
	{
		cachedDeserializer.SetByteArray(data);
		Deserialize(cachedDeserializer);
	}

	/// <summary>
	/// Queues the received states for playback. Far behind, queued movement states are skipped
	/// until the next one is a move, whose effects must play.
	/// </summary>
	public void Deserialize(UnitySerializer serializer)
	{
		bool isResync = serializer.DeserializeBool();
		int count = serializer.DeserializeInt();

		if (isResync)
		{
			gameStateHistory.Clear();
		}

		for (int i = 0; i < count; i++)
		{
			PlayerState state = serializer.DeserializePlayerState();
			gameStateHistory.Enqueue(state);
		}

		while (gameStateHistory.Count > MaxRemoteStateBacklog && !Extensions.IsLagEnabledState(gameStateHistory.Peek().currentState))
		{
			gameStateHistory.Dequeue();
		}
	}

	/// <summary>
	/// The receiver answers with the number of the last state it has played back.
	/// </summary>
	public byte[] CallbackMessageRecieved()
	{
		UnitySerializer serializer = new UnitySerializer();
		serializer.Serialize(clientLastRenderedStateCount);
		return serializer.ByteArray;
	}

	public void HandleCallbackMessageRecieved(byte[] data)
	{
		UnitySerializer serializer = new UnitySerializer(data);
		clientLastRenderedStateCount = serializer.DeserializeUInt16();
	}

	/// <summary>
	/// Sent once when the fighter appears on another device: its facing and its step count.
	/// </summary>
	public byte[] SerializeInit()
	{
		UnitySerializer serializer = new UnitySerializer();
		serializer.Serialize(facingRight);
		serializer.Serialize(stateCount);
		return serializer.ByteArray;
	}

	public void DeserializeInit(byte[] data)
	{
		UnitySerializer serializer = new UnitySerializer(data);
		DeserializeInit(serializer);
	}

	public void DeserializeInit(UnitySerializer serializer)
	{
		UpdateFacingPosition(serializer.DeserializeBool());
		clientLastRenderedStateCount = serializer.DeserializeUInt16();
	}

	/// <summary>
	/// Runs an RPC a subclass registered in rpcList; false when the name is unknown.
	/// </summary>
	public bool InvokeRPC(string methodName, byte[] args)
	{
		bool success = false;
		if (rpcList.ContainsKey(methodName))
		{
			success = true;
			rpcList[methodName].Invoke(args);
		}
		return success;
	}

	/// <summary>
	/// States queued before the migration are dropped; the owner sends afresh once it is over.
	/// </summary>
	public void OnHostMigration()
	{
		gameStateHistory.Clear();
	}

	public void OnHostMigrated()
	{
		if (IsNetworkOwner())
		{
			ClearGameStateHistory();
			SendClientNetworkThreadManually();
		}
	}

	#endregion
}
