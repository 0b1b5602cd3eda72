/*
 * Runs one playable character as a set of states, each written as EnterState, SuperUpdate and
 * ExitState methods named after a PlayerStates value, switching only by assigning currentState.
 * The two CheckAllRightDPadInput methods turn current input into a starting move for grounded or
 * airborne play. Most moves then time themselves with TimeIntoState and hand back to Idle, Fall or
 * a follow-up state. Exit methods undo what entry set, such as facing locks, gravity, effects and
 * the hurtbox, and some stamp the button times that gate the next hold or defense.
 */
using UnityEngine;
using System;

public class TritonStateMachine : LordeNorPlayerMachineWithStates
{
	/// <summary>
	/// Animator trigger names passed to animator.SetTrigger by the states' entry methods.
	/// </summary>
	public static string ACTION_PRIMARYTAP = "PrimaryTap";
	public static string ACTION_PRIMARYTAPINAIR = "PrimaryTapInAir";

	public static string ACTION_UPTAP = "UpTap";

	public static string ACTION_DOWNTAP = "DownTap";

	public static string ACTION_PRIMARYCHARGE = "PrimaryCharge";
	public static string ACTION_PRIMARYHOLDINAIR = "ActionPrimaryHoldInAir";

	public static string ACTION_ALTSHOOTPISTOL = "ActionAltShootPistol";

	public static string ACTION_DEFENSENEUTRAL = "DefenseNeutral";

	public static string ACTION_CHARGEAIRUPSWORD = "ActionChargeInAirSlashUp"; 

	public static string ANIM_SHIELD_REGEN = "ShieldRegeneration"; 

	public SpriteFxRenderer generalFxRenderer;
	public GameObject PistolShootLocation;
	public GameObject PlatformSpawnLocation;

	// Animation Events Callbacks
	TritonAnimationEvents AnimationEvents; 

	/// <summary>
	/// Air jumps used since last grounded or clamped to a grapple wall; DoEarlySuperUpdate resets
	/// it.
	/// </summary>
	int CurrentNrInAirJumps;
	public ParticleSystem FX_ChargeMoveIsFullyChargedFX;
	public ParticleSystem FX_ChargeMoveIsChargingFX;

	/// <summary>
	/// Seconds of holding for a full grounded charge: holding 0.175 s gives 0.175 / 0.35 = 0.5.
	/// </summary>
	private float ChargePrimaryChargeTime = 0.35f;
	/// <summary>
	/// In-air equivalent: 0.6 s gives 0.6 / 1.2 = 0.5, and past 1.2 s it stays at 1.
	/// </summary>
	private float ChargeUpInAirSwordFullChargeTime = 1.2f;

	public System.Collections.Generic.List<ParticleSystem> FX_JumpLandFX = new System.Collections.Generic.List<ParticleSystem>();
	public System.Collections.Generic.List<ParticleSystem> FX_RunChangeDirection = new System.Collections.Generic.List<ParticleSystem>();
	public ParticleSystem FX_DefenseBlockStart = new ParticleSystem();
	public ParticleSystem FX_DefenseBlockEnd = new ParticleSystem();
	public int MaxNrInAirJumps = 1;
	private GameObject bufferedFireProjectile;

	/// <summary>
	/// Movement amounts given to MoveEnterState by the grounded pike thrust, the air up power move
	/// and the snow platform.
	/// </summary>
	private Vector2 ChargePrimaryPikeMovement = new Vector2(130f,75f);
	private Vector2 PrimaryUpPowerMoveAmount =  new Vector2(25f,135f);
	private Vector2 DefenseMoveAmnt = new Vector2(0f, 40f);

	/// <summary>
	/// Shared by the pistol shot and the snow platform; each spawn overwrites them with a fresh
	/// pooled object.
	/// </summary>
	GameObject projObj;
	LordeNorProjectile projectile;

	// Launch Projectile Stuff
	GameObject projObjPlatform;
	LordeNorProjectile projectilePlatform;

	/// <summary>
	/// Runs the base setup first, then finds the TritonAnimationEvents on this object or its
	/// children.
	/// </summary>
	protected override void Awake()
	{
		base.Awake(); 

		AnimationEvents = this.gameObject.GetComponentInChildren<TritonAnimationEvents>();
	}

	/// <summary>
	/// Starts at most one move per call, in fixed priority: primary tap, primary hold, alt,
	/// defense, jump. Vertical thresholds are strict, so MoveInput.y of 0.7 gives the up tap and
	/// exactly 0.5 the neutral tap.
	/// </summary>
	public override void CheckAllRightDPadInputForStateChange_Grounded()
	{
		if (currentInput.IsPrimaryTapped)
		{
			if (currentInput.MoveInput.y > 0.5f)
			{
				DoPrimaryUp();
			}
			else if (currentInput.MoveInput.y < -0.5f)
			{
				DoPrimaryDown();
			}
			else
			{
				DoPrimaryTapAttack();
			}
		}
		else if (LastPrimaryButtonDownTime + PrimaryButtonDowntime < Time.time && (IsPrimaryHold))
		{
			// Reached only after the primary cooldown stamped by the hold states' exits: with a
			// 0.5 s downtime and an exit at 10.0 s, a hold charges only after 10.5 s.
			DoChargePrimaryAttack();
		}
		else if (currentInput.IsAltTapped || IsAltHold)
		{
			DoRegularPistolShot();
		}
		else if (LastDefenseButtonTime + DefenseButtonDowntime < Time.time && (currentInput.IsDefenseTapped || IsDefenseHold))
		{
			// Defense states stamp LastDefenseButtonTime on entry and exit, so this cooldown
			// counts from the last one left.
			DoDefenseIceBlock();
		}
		else if (currentInput.IsJumpTapped)
		{
			DoGroundJump(); 
		}
		else if (IsJumpHold)
		{
			DoGroundJump();
		}
	}

	/// <summary>
	/// Same priority in the air, but a hold gives the up power move, defense the snow platform, and
	/// jumps stop once CurrentNrInAirJumps reaches MaxNrInAirJumps.
	/// </summary>
	public override void CheckAllRightDPadInputForStateChange_InAir()
	{
		if (currentInput.IsPrimaryTapped)
		{
			DoPrimaryQuickSlashAirAttack();
		}
		else if (LastPrimaryButtonDownTime + PrimaryButtonDowntime < Time.time && (IsPrimaryHold))
		{
			DoPrimaryUpPowerMoveAttack();
		}
		else if (currentInput.IsAltTapped || IsAltHold)
		{
			DoRegularPistolShotInAir();
		}
		else if (LastDefenseButtonTime + DefenseButtonDowntime < Time.time && (IsDefenseHold || currentInput.IsDefenseTapped))
		{
			DoDefenseSnowPlatform();
		}
		else if (currentInput.IsJumpTapped && CurrentNrInAirJumps < MaxNrInAirJumps)
		{
			DoAirJump();
		}
		else if (IsJumpHold && CurrentNrInAirJumps < MaxNrInAirJumps)
		{
			DoAirJump();
		}
	}

	//A public override void for resetting this machine for a specific player
	public override void ResetPlayerMachineForSpecificPlayer()
	{
	}

	/// <summary>
	/// Landing or clamping to a grapple wall restores every air jump and refills the jump display
	/// when an input controller is attached.
	/// </summary>
	protected override void DoEarlySuperUpdate()
	{
		base.DoEarlySuperUpdate();

		if (IsCharacterGrounded() || (controller.isClampToGrappleWall))
		{
			CurrentNrInAirJumps = 0;
			if (playerinputcontroller != null)
			{
				IsActivateJumpChargeController(true);
			}
		}
	}
	protected override void DoLateSuperUpdate()
	{
		base.DoLateSuperUpdate();
	}

	#region Run States
	/// <summary>
	/// Clears the last damage dealer recorded on the character and starts the direction-change
	/// effects that Run_ExitState stops.
	/// </summary>
	protected override void Run_EnterState()
	{
		gameCharacterScript.lastPlayerToDealMeDamage = null;
		foreach (ParticleSystem fx in FX_RunChangeDirection)
		{
			fx.Play();
		}
	}

	/// <summary>
	/// Wall hang, then falling, are checked before input, so either beats any move chosen this
	/// update.
	/// </summary>
	protected override void Run_SuperUpdate()
	{
		if (controller.IsAbleToGrabWall() && facingRight == controller.IsWallOnRight)
		{
			currentState = PlayerStates.WallHang;
			return;
		}

		if (!IsCharacterGrounded())
		{
			currentState = PlayerStates.Fall;
			return;
		}

		CheckAllRightDPadInputForStateChange_Grounded();

		// Keeps running only while input points the way the character faces; releasing or
		// reversing goes to Idle, unless the check above picked an attack or a jump.
		if (currentInput.MoveInput.x != 0 && (currentInput.MoveInput.x>0)==facingRight)
		{
			ActionMoveCharacterX();
		}
		else if (currentState == PlayerStates.Run)
		{
			currentState = PlayerStates.Idle;
			return;
		}
	}

	void Run_ExitState()
	{
		foreach (ParticleSystem fx in FX_RunChangeDirection)
		{
			fx.Stop();
		}
	}
	#endregion
	#region Primary States
	//This is the transition over from normal state checks to states based on the triton states
	//Primary Tap Events
	public void DoPrimaryTapAttack()
	{
		currentState = PlayerStates.PrimaryNeutralTap;
	}

	public void DoPrimaryUp()
	{
		currentState = PlayerStates.PrimaryUpTap;
	}

	public void DoPrimaryDown()
	{
		currentState = PlayerStates.PrimaryDownTap;
	}

	void PrimaryNeutralTap_EnterState()
	{
		controller.IsLockFacingDirection = true;
		animator.SetTrigger(ACTION_PRIMARYTAP); 
		UpdateComboPotentialInEarlyUpdate(3);
	}

	/// <summary>
	/// A press during the move records the next combo and its time; the move ends in Idle after 0.5
	/// s.
	/// </summary>
	protected override void PrimaryNeutralTap_SuperUpdate()
	{
		if (currentInput.IsPrimaryTapped)
		{
			NextComboStartedInState = true;
			TimeButtonPressedToStartComboInstate = Time.time;
		}
		
		if (TimeIntoState > 0.5f)
		{
			currentState = PlayerStates.Idle;
		}
		else
		{
			ActionIdleCharacterLowDragX();
		}
	}

	/// <summary>
	/// Unlocks facing, clears the combo flag and restores the default character setup, like the
	/// other attack exits.
	/// </summary>
	void PrimaryNeutralTap_ExitState()
	{
		controller.IsLockFacingDirection = false;
		NextComboStartedInState = false;
		UpdateLastComboInLateUpdate(); 
		ResetToDefaultCharacter();
	}

	void PrimaryUpTap_EnterState()
	{
		controller.IsLockFacingDirection = true;
		animator.SetTrigger(ACTION_UPTAP); 

		MoveEnterState(true, true, new Vector2(0f, 60f));
	}

	/// <summary>
	/// No drag is applied here for 0.30 s, low drag until 0.40 s, then Idle.
	/// </summary>
	void PrimaryUpTap_SuperUpdate()
	{
		if (TimeIntoState > 0.4f)
		{
			currentState = PlayerStates.Idle;
		}
		else if (TimeIntoState > 0.30)
		{
			ActionIdleCharacterLowDragX();
		}
	}

	void PrimaryUpTap_ExitState()
	{
		controller.IsLockFacingDirection = false;
		ResetToDefaultCharacter();
	}

	void PrimaryDownTap_EnterState()
	{
		controller.IsLockFacingDirection = true;
		animator.SetTrigger(ACTION_DOWNTAP); 
	}

	/// <summary>
	/// Low drag throughout, ending in Idle after 0.4 s.
	/// </summary>
	void PrimaryDownTap_SuperUpdate()
	{
		if (TimeIntoState > 0.4f)
		{
			currentState = PlayerStates.Idle;
		}
		else
		{
			ActionIdleCharacterLowDragX();
		}
	}

	void PrimaryDownTap_ExitState()
	{
		controller.IsLockFacingDirection = false;
		ResetToDefaultCharacter();
	}
	#endregion
	#region Primary Pikethrust Hold States
	/// <summary>
	/// The grounded charge runs in two states: this one charges while held, then PrimaryNeutralHold
	/// performs the thrust.
	/// </summary>
	public void DoChargePrimaryAttack()
	{
		currentState = PlayerStates.PrimaryNeutralHold_StartDowntime;
	}

	void PrimaryNeutralHold_StartDowntime_EnterState()
	{
		controller.IsLockFacingDirection = true; 

		animator.SetTrigger(ACTION_PRIMARYCHARGE); 

		IsMoveCharging = true;
		MoveChargedAmount = 0f;

		if (FX_ChargeMoveIsChargingFX != null)
		{
			FX_ChargeMoveIsChargingFX.Play();
		}

	}
	/// <summary>
	/// Releasing after 0.05 s starts the thrust, e.g. at 0.2 s with 0.2 / 0.35 ≈ 0.57 charge; this
	/// method sets no time limit while the button stays held.
	/// </summary>
	protected override void PrimaryNeutralHold_StartDowntime_SuperUpdate()
	{
		MoveChargedAmount = Mathf.Min(TimeIntoState / ChargePrimaryChargeTime, 1f);
		if (!IsPrimaryHold && TimeIntoState > 0.05f)
		{
			currentState = PlayerStates.PrimaryNeutralHold;
		}

		ActionIdleCharacterHighDragX();
	}

	/// <summary>
	/// The charging effect continues into the thrust, whose exit stops it; any other next state
	/// stops it here.
	/// </summary>
	void PrimaryNeutralHold_StartDowntime_ExitState()
	{
		IsMoveCharging = false;

		if (!currentState.Equals(PlayerStates.PrimaryNeutralHold))
		{
			if (FX_ChargeMoveIsChargingFX != null)
			{
				FX_ChargeMoveIsChargingFX.Stop();
			}
		}
	}

	void PrimaryNeutralHold_EnterState()
	{
		controller.IsLockFacingDirection = true;

		MoveEnterState(true, true, ChargePrimaryPikeMovement);
	}

	/// <summary>
	/// No drag here for 0.25 s, low drag until 0.6 s, then Idle.
	/// </summary>
	void PrimaryNeutralHold_SuperUpdate()
	{
		if (TimeIntoState > 0.6f)
		{
			currentState = PlayerStates.Idle;
		}
		else if (TimeIntoState > 0.25f)
		{
			ActionIdleCharacterLowDragX();
		}
	}

	/// <summary>
	/// Stamping the time starts the cooldown that gates the next primary hold.
	/// </summary>
	void PrimaryNeutralHold_ExitState()
	{
		controller.IsLockFacingDirection = false;
		GravityModifier = 1f;

		if (FX_ChargeMoveIsChargingFX != null)
		{
			FX_ChargeMoveIsChargingFX.Stop();
		}

		LastPrimaryButtonDownTime = Time.time;

		if (playerinputcontroller != null)
		{
			IsActivatePrimaryChargeController(false);
		}

		ResetToDefaultCharacter(); 
	}
	#endregion

	#region InAir Primary States

	public void DoPrimaryQuickSlashAirAttack()
	{
		currentState = PlayerStates.PrimaryInAirNeutralTap;
	}

	void PrimaryInAirNeutralTap_EnterState()
	{
		animator.SetTrigger(ACTION_PRIMARYTAPINAIR);
		GravityModifier = 0.85f;
	}

	/// <summary>
	/// Landing cancels the slash only in its first 0.2 s, into Idle when moveDirection.x is 0 and
	/// Run otherwise; after 0.5 s it ends in Fall.
	/// </summary>
	protected override void PrimaryInAirNeutralTap_SuperUpdate()
	{
		if (TimeIntoState < 0.2f)
		{
			if (IsCharacterGrounded())
			{
				if (moveDirection.x == 0)
				{
					currentState = PlayerStates.Idle;
				}
				else
				{
					currentState = PlayerStates.Run;
				}
			}
		}

		if (TimeIntoState > 0.5f)
		{
			currentState = PlayerStates.Fall;
		}
	}

	void PrimaryInAirNeutralTap_ExitState()
	{
		GravityModifier = 1f;
		controller.IsLockFacingDirection = false;
		ResetToDefaultCharacter();
	}

	public void DoPrimaryUpPowerMoveAttack()
	{
		currentState = PlayerStates.PrimaryInAirUpTap;
	}

	/// <summary>
	/// Cuts gravity to 0.1 for the move's first 0.1 s.
	/// </summary>
	void PrimaryInAirUpTap_EnterState()
	{
		animator.SetTrigger(ACTION_PRIMARYHOLDINAIR); 
		GravityModifier = 0.1f;
	}

	/// <summary>
	/// Entry leaves facing unlocked, so the lock works as a one-shot flag: the first update past
	/// 0.1 s restores gravity and starts the upward move, and later updates skip it.
	/// </summary>
	void PrimaryInAirUpTap_SuperUpdate()
	{
		if (TimeIntoState > 0.1f && !controller.IsLockFacingDirection)
		{
			GravityModifier = 1f;
			controller.IsLockFacingDirection = true;
			MoveEnterState(true, true, PrimaryUpPowerMoveAmount);
		}

		if (TimeIntoState > 0.55f)
		{
			currentState = PlayerStates.Fall;
		}
	}

	/// <summary>
	/// Stamps the primary cooldown, like the grounded thrust's exit.
	/// </summary>
	void PrimaryInAirUpTap_ExitState()
	{
		GravityModifier = 1f;
		controller.IsLockFacingDirection = false;
		ResetToDefaultCharacter();
		LastPrimaryButtonDownTime = Time.time;

		if (playerinputcontroller != null)
		{
			IsActivatePrimaryChargeController(false);
		}
	}

	public void DoPrimaryDownQuickSlashAirAttack()
	{
		currentState = PlayerStates.PrimaryInAirDownTap;
	}

	void PrimaryInAirDownTap_EnterState()
	{
		GravityModifier = 0.7f;
		controller.IsLockFacingDirection = true;

		AuthOnly_ClearGameStateHistory();
	}

	/// <summary>
	/// Landing in the first 0.1 s cancels to Idle; after 0.3 s the move ends in Fall.
	/// </summary>
	void PrimaryInAirDownTap_SuperUpdate()
	{
		ActionDampenCharacterYFromAirMove();
		if (TimeIntoState < 0.1f)
		{
			if (IsCharacterGrounded())
			{
				currentState = PlayerStates.Idle;
			}
		}

		if (TimeIntoState > 0.3f)
		{
			currentState = PlayerStates.Fall;
		}
	}

	void PrimaryInAirDownTap_ExitState()
	{
		GravityModifier = 1f;
		controller.IsLockFacingDirection = false;
		ResetToDefaultCharacter();
	}

	public void DoChargeSwordAttackInAir()
	{
		currentState = PlayerStates.PrimaryInAirNeutralHold_StartDowntime;
	}

	void PrimaryInAirNeutralHold_StartDowntime_EnterState()
	{
		controller.IsLockFacingDirection = true; 
		IsMoveCharging = true;
		MoveChargedAmount = 0f;
		GravityModifier = 0.5f;

		animator.SetBool(IS_FALLING, true); 

		AuthOnly_ClearGameStateHistory();
	}

	/// <summary>
	/// Release goes to the strike and returns, skipping the landing check; landing while still
	/// holding stops the move into Idle without a strike.
	/// </summary>
	protected override void PrimaryInAirNeutralHold_StartDowntime_SuperUpdate()
	{
		MoveChargedAmount = Mathf.Min(TimeIntoState / ChargeUpInAirSwordFullChargeTime, 1f);
		if (!IsPrimaryHold)
		{
			currentState = PlayerStates.PrimaryInAirNeutralHold;
			return;
		}

		if (IsCharacterGrounded())
		{
			animator.SetTrigger(ACTION_STOPMOVE); 
			currentState = PlayerStates.Idle;
		}

		ActionDampenCharacterYFromAirMove();
	}

	void PrimaryInAirNeutralHold_StartDowntime_ExitState()
	{
		controller.IsLockFacingDirection = false;
		IsMoveCharging = false;
		GravityModifier = 1f;

		animator.SetBool(IS_FALLING, false);
	}

	void PrimaryInAirNeutralHold_EnterState()
	{
		controller.IsLockFacingDirection = true;
		GravityModifier = 0.8f;

		IsMoveCharging = false;
		
		animator.SetBool(IS_FALLING, true);

	}

	/// <summary>
	/// The strike lasts 0.2 s, with gravity 0.8 set on entry, before Fall.
	/// </summary>
	void PrimaryInAirNeutralHold_SuperUpdate()
	{
		if (TimeIntoState > 0.2f)
		{
			currentState = PlayerStates.Fall;
		}
	}

	void PrimaryInAirNeutralHold_ExitState()
	{
		GravityModifier = 1f;
		controller.IsLockFacingDirection = false;

		animator.SetBool(IS_FALLING, false);

		ResetToDefaultCharacter();

		LastPrimaryButtonDownTime = Time.time;

		if (playerinputcontroller != null)
		{
			IsActivatePrimaryChargeController(false);
		}
	}
	#endregion

	public override void CleanupMoveOnCancell()
	{
		base.CleanupMoveOnCancell();
	}

	/// <summary>
	/// Fires after a 0.15 s wind-up state; the bullet launches on entering AltNeutralTap.
	/// </summary>
	public void DoRegularPistolShot()
	{
		currentState = PlayerStates.AltNeutralTap_StartDowntime;
	}

	public void DoRegularPistolShotInAir()
	{
		currentState = PlayerStates.AltNeutralTap_StartDowntime;
	}

	//Alt Tap Events
	void AltNeutralTap_StartDowntime_EnterState()
	{
		controller.IsLockFacingDirection = true;
		animator.SetTrigger(ACTION_ALTSHOOTPISTOL);
	}

	/// <summary>
	/// During the wind-up a grounded character gets high drag and an airborne one its regular fall
	/// update.
	/// </summary>
	void AltNeutralTap_StartDowntime_SuperUpdate()
	{
		if (TimeIntoState > 0.15f)
		{
			currentState = PlayerStates.AltNeutralTap;
		}
		else //Fall Through Super Updates
		{
			if (IsCharacterGrounded())
			{
				ActionIdleCharacterHighDragX();
			}
			else
			{
				ActionFallRegularSuperUpdate(false);
			}
		}
	}

	void AltNeutralTap_StartDowntime_ExitState()
	{
		controller.IsLockFacingDirection = false;
	}

	/// <summary>
	/// Takes a pooled bullet, places it at the muzzle and launches it along controller.right or
	/// controller.left by facing.
	/// </summary>
	void AltNeutralTap_EnterState()
	{
		controller.IsLockFacingDirection = true;

		//launch projectile object.
		projObj = gameCharacterScript.ObjectPool.GetObjectForType("TritonIceBullet", false);
		projObj.transform.position = PistolShootLocation.transform.position;

		projectile = projObj.GetComponent<LordeNorProjectile>();
		if (facingRight)
		{
			projectile.LaunchProjectile(gameCharacterScript, PistolShootLocation.transform.position, controller.right); 
		}
		else
		{
			projectile.LaunchProjectile(gameCharacterScript, PistolShootLocation.transform.position, controller.left); 
		}

		LastAltButtonDownTime = Time.time;

		if (!IsCharacterGrounded())
		{
			animator.SetBool(IS_FALLING, true);
		}
	}

	/// <summary>
	/// The branch is chosen anew each update on one timer: a shot fired airborne that lands at 0.3
	/// s follows the grounded branch and reaches Idle at 1 s.
	/// </summary>
	protected override void AltNeutralTap_SuperUpdate()
	{
		if (IsCharacterGrounded())
		{
			if (TimeIntoState > 1f)
			{
				currentState = PlayerStates.Idle;
			}
			else
			{
				ActionIdleCharacterHighDragX();
			}
		}
		else
		{
			if (TimeIntoState > 0.45f)
			{
				currentState = PlayerStates.Fall;
			}
			else
			{
				ActionFallRegularSuperUpdate(false);
			}
		}
	}

	void AltNeutralTap_ExitState()
	{
		controller.IsLockFacingDirection = false;
	}

	#region Defense Snow Platform
	public void DoDefenseSnowPlatform()
	{
		currentState = PlayerStates.DefenseNeutralTap;
	}

	void DefenseNeutralTap_EnterState()
	{
		controller.IsLockFacingDirection = true;

		//launch projectile object.
		projObj = gameCharacterScript.ObjectPool.GetObjectForType("TritonDefensePlatform", false);
		projObj.transform.position = PlatformSpawnLocation.transform.position;

		projectile = projObj.GetComponent<LordeNorProjectile>();
		//if the character is not facing the right direction, don't flip anything
		projectile.LaunchProjectile(gameCharacterScript, PlatformSpawnLocation.transform.position, controller.right);

		MoveEnterState(false, true, DefenseMoveAmnt);

		animator.SetBool(IS_FALLING, false);

		LastDefenseButtonTime = Time.time;
	}

	/// <summary>
	/// The first update here moves to Idle; the platform was already spawned on entry.
	/// </summary>
	protected override void DefenseNeutralTap_SuperUpdate()
	{
		currentState = PlayerStates.Idle;
	}

	void DefenseNeutralTap_ExitState()
	{
		controller.IsLockFacingDirection = false;
		LastDefenseButtonTime = Time.time;

		if (playerinputcontroller != null)
		{
			IsActivateDefenseChargeController(false);
		}
	}
	#endregion 

	#region Defense Ice Block
	public void DoDefenseIceBlock()
	{
		currentState = PlayerStates.DefenseNeutralHold;
	}

	/// <summary>
	/// The hurtbox stays off for the whole block.
	/// </summary>
	void DefenseNeutralHold_EnterState()
	{
		controller.IsLockFacingDirection = true;
		animator.SetBool(IS_FALLING, false);

		LastDefenseButtonTime = Time.time;
		PlayerHurbox.TurnOffHurtbox();

		animator.SetTrigger(ACTION_DEFENSENEUTRAL); 

		IsMoveCharging = true;

		FX_DefenseBlockStart.Play();
	}

	/// <summary>
	/// Movement is zeroed each update to hold the character in place; after 1.75 s the block ends
	/// in a jump, returning before the zeroing.
	/// </summary>
	void DefenseNeutralHold_SuperUpdate()
	{
		if (TimeIntoState > 1.75f)
		{
			currentState = PlayerStates.DefenseNeutralHold_EndDowntime;
			return;
		}

		moveDirection.x = 0f;
		moveDirection.y = 0f;
	}

	/// <summary>
	/// The end jump state turns the hurtbox off again on entry and back on at its own exit.
	/// </summary>
	void DefenseNeutralHold_ExitState()
	{
		controller.IsLockFacingDirection = false;
		IsMoveCharging = false;
		PlayerHurbox.TurnOnHurtbox();

		LastDefenseButtonTime = Time.time;

		if (playerinputcontroller != null)
		{
			IsActivateDefenseChargeController(false);
		}
		FX_DefenseBlockStart.Clear();
	}

	/// <summary>
	/// Jumps 1.5 times the normal height, e.g. a JumpHeight of 4 gives 6.
	/// </summary>
	void DefenseNeutralHold_EndDowntime_EnterState()
	{
		controller.IsLockFacingDirection = true;
		LastDefenseButtonTime = Time.time;

		ActionGeneralSingleJumpEnterState(JumpHeight*1.5f);
		PlayerHurbox.TurnOffHurtbox();

		FX_DefenseBlockEnd.Play();
	}

	void DefenseNeutralHold_EndDowntime_SuperUpdate()
	{
		ActionGeneralSingleJumpSuperUpdate(false);
	}

	void DefenseNeutralHold_EndDowntime_ExitState()
	{
		controller.IsLockFacingDirection = false;
		PlayerHurbox.TurnOnHurtbox();

		ActionGeneralSingleJumpExitState();

		LastDefenseButtonTime = Time.time;

		if (playerinputcontroller != null)
		{
			IsActivateDefenseChargeController(false);
		}
	}
	#endregion Defense Ice Block

	#region Jump States
	/// <summary>
	/// Ground jumps pass a 0.03 s startup state; DoAirJump enters the jump directly.
	/// </summary>
	public void DoGroundJump()
	{
		currentState = PlayerStates.JumpFrontTiltTap_StartDowntime;
	}

	/// <summary>
	/// Counts the jump before computing the fill, 1 - used / max: with a max of 2 the first air
	/// jump leaves 0.5 and the second 0; with the default 1 the first leaves 0.
	/// </summary>
	public void DoAirJump()
	{
		CurrentNrInAirJumps++;
		animator.SetTrigger(ACTION_JUMP); 
		currentState = PlayerStates.JumpFrontTiltTap;

		if (playerinputcontroller != null)
		{
			float fillVal = 1.0f - (float)CurrentNrInAirJumps / MaxNrInAirJumps;
			playerinputcontroller.JumpChargeController.ChangeChargeValueToTarget(fillVal);
		}
	}

	/// <summary>
	/// Enters the jump without spending an air jump or touching the jump display.
	/// </summary>
	public void DoJumpNoStartup()
	{
		animator.SetTrigger(ACTION_JUMP); 
		currentState = PlayerStates.JumpFrontTiltTap;
	}

	void JumpFrontTiltTap_StartDowntime_EnterState()
	{
		//Changing to Jump StartUp animations
		animator.SetTrigger(ACTION_JUMP); 
		animator.SetBool(IS_JUMPING, true);
	}

	/// <summary>
	/// A grabbable wall on the facing side turns the startup into WallHang.
	/// </summary>
	protected override void JumpFrontTiltTap_StartDowntime_SuperUpdate()
	{
		if (controller.IsAbleToGrabWall() && facingRight == controller.IsWallOnRight)
		{
			currentState = PlayerStates.WallHang;
		}
		else
		{
			ActionIdleCharacterLowDragX();
			if (TimeIntoState > 0.03f)
			{
				currentState = PlayerStates.JumpFrontTiltTap;
			}
		}
	}

	void JumpFrontTiltTap_StartDowntime_ExitState()
	{
		animator.SetBool(IS_JUMPING, false); 
	}

	/// <summary>
	/// A powerup multiplies the height and skips the dust; a normal jump emits two particles per
	/// landing effect. The sound plays only when a name is set.
	/// </summary>
	void JumpFrontTiltTap_EnterState()
	{
		//Change Animations to Jump
		if (IsJumpPowerupOn)
		{
			ActionGeneralSingleJumpEnterState(JumpHeight*JumpHeightPowerupMultiplier); 
		}
		else
		{
			ActionGeneralSingleJumpEnterState(JumpHeight);

			foreach (ParticleSystem fx in FX_JumpLandFX)
			{
				fx.Emit(2);
			}
		}

		animator.SetBool(IS_JUMPING, true);

		if (AudioToPlayOnJump != string.Empty)
		{
			AudioController.Play(AudioToPlayOnJump);
		}
	}

	protected override void JumpFrontTiltTap_SuperUpdate()
	{
		ActionGeneralSingleJumpSuperUpdate(true);
	}

	void JumpFrontTiltTap_ExitState()
	{
		ActionGeneralSingleJumpExitState();
	}
	#endregion 

	#region LateUpdate Carried functions
	#endregion 
}
