using System.Collections.Generic;
using UnityEngine;

public class TheiaStateMachine : LordeNorPlayerMachineWithStates
{
	//FX Renderer
	public SpriteFxRenderer generalFxRenderer;

	//Animation vars
	public static string ANIM_SHIELD_REGEN = "ShieldRegeneration";
	public static string TRIGGER_PHASE = "TriggerPhase";
	public static string ACTION_PRIMARYORB = "ActionPrimaryOrb";
	public static string ACTION_PRIMARYORBINAIR = "ActionPrimaryOrbInAir";
	public static string ACTION_PRIMARYCHARGE = "ActionPrimaryCharge";
	public static string ACTION_UPAIR = "ActionUpAttack";
	public static string ACTION_UPPRIMARY = "ActionUpPrimary";
	public static string ACTION_DOWNPRIMARY = "ActionDownPrimary";
	public static string ACTION_NEUTARLPRIMARY = "ActionPrimaryNeutral";
	public static string ACTION_PRIMARYSUPERPUNCH = "ActionChargeSuperPunch";
	public static string ACTION_ALTORB = "ActionAltOrb";

	private static string SHOOT_PRIMARY_RPC = "ShootPrimaryClientRPC";

	[Header("Theia - Specific Params")]
	
	public int MaxNrInAirJumps = 1;
	private int CurrentNrInAirJumps;

	//Phase FX variables
	public UnityEngine.ParticleSystem PhaseInOutStarParticleSystem;

	//Spawn Locations
	public GameObject OrbSpawnLocation;
	public GameObject TempSpawnPrefab;

	//FX variables
	public ParticleSystem FX_PhaseIn;
	public ParticleSystem FX_PhaseOut;
	public GameObject FX_PortalToSpace;

	public List<ParticleSystem> FX_JumpLandFX = new List<ParticleSystem>(0);
	public List<ParticleSystem> FX_RunChangeDirection = new List<ParticleSystem>(0);
	public List<ParticleSystem> FX_ChargeMoveIsChargingFX = new List<ParticleSystem>(0);
	public List<ParticleSystem> FX_ChargePunchMoveIsCharging = new List<ParticleSystem>(0);
	public List<ParticleSystem> FX_ChargePunchMoveIsCharged = new List<ParticleSystem>(0);
	public List<ParticleSystem> FX_OrbsBeingChargedUp = new List<ParticleSystem>(0);

	public float chargePrimaryOrbTime = 1.5f;
	public float chargePrimaryOrbInAirTime = 1f;
	public GameObject OrbPrimaryChargeShootSpawnLoc;
	private float SuperChargePunchChargeTime = 0.55f;

	private Vector2 GravityMoveAmnt = new Vector2(-80f, 0f);
	private Vector2 DefenseMoveRight = new Vector2(210f, 0f);
	private Vector2 DefenseMoveUp = new Vector2(0f, 240f);

	//Temp member variable for bullet that's currently getting charged
	private LordeNorProjectile bufferedProjectile;

	/////////////////////////////////////////////////

	public override void CleanupMoveOnCancell()
	{
		base.CleanupMoveOnCancell();
	}

	protected override void Awake()
	{
		base.Awake();
	}

	public override void CheckAllRightDPadInputForStateChange_Grounded()
	{
		// The order here sets priority. Primary input is checked before alt, alt before defense,
		// and defense before jump, and the first match is the only one acted on.
		if (currentInput.IsPrimaryTapped == true)
		{
			if (currentInput.MoveInput.y > 0.5f)
			{
				DoPrimaryUpAttack();
				return;
			}
			else if (currentInput.MoveInput.y < -0.5f)
			{
				DoPrimaryDownAttack();
				return;
			}
			else
			{
				DoAltNeutralAttack();
				return;
			}
		}
		else if (LastPrimaryButtonDownTime + PrimaryButtonDowntime < Time.time && IsPrimaryHold == true)
		{
			DoSuperChargePunch();
			return;
		}
		else if (currentInput.IsAltTapped == true)
		{
			DoPrimaryOrbAttack();
			return;
		}
		else if (LastAltButtonDownTime + AltButtonDowntime < Time.time && IsAltHold == true)
		{
			DoPrimaryChargeMove();
			return;
		}
		else if (LastDefenseButtonTime + DefenseButtonDowntime < Time.time)
		{
			if (currentInput.IsDefenseHold == true)
			{
				OnGroundPhaseOut();
				return;
			}
			else if (currentInput.IsDefenseTapped == true)
			{
				OnGroundPhaseOut();
				return;
			}
		}

		if (currentInput.IsJumpTapped == true)
		{
			DoGroundJump();
			return;
		}
		else if (IsJumpHold == true)
		{
			DoGroundJump();
			return;
		}
		else
		{
			return;
		}

	}

	public override void CheckAllRightDPadInputForStateChange_InAir()
	{
		if (currentInput.IsPrimaryTapped == true)
		{
			if (currentInput.MoveInput.y > 0.5f)
			{
				DoPrimaryUpAttack();
				return;
			}
			else if (currentInput.MoveInput.y < -0.5f)
			{
				DoPrimaryDownAttack();
				return;
			}
			else
			{
				DoAltNeutralAttack();
				return;
			}
		}
		else if (LastPrimaryButtonDownTime + PrimaryButtonDowntime < Time.time && IsPrimaryHold == true)
		{
			DoGravityBombAttack();
			return;
		}
		else if (currentInput.IsAltTapped == true)
		{
			DoPrimaryOrbAttack();
			return;
		}
		else if (LastDefenseButtonTime + DefenseButtonDowntime < Time.time)
		{
			if (currentInput.IsDefenseTapped == true)
			{
				OnGroundPhaseOut();
				return;
			}
			else if (currentInput.IsDefenseHold == true)
			{
				OnGroundPhaseOut();
				return;
			}
		}

		// Air jumps are capped by MaxNrInAirJumps. The counter only resets in DoEarlySuperUpdate,
		// when the character is grounded or clamped to a grapple wall.
		if (currentInput.IsJumpTapped == true && CurrentNrInAirJumps < MaxNrInAirJumps)
		{
			DoAirJump();
			return;
		}
		else if (IsJumpHold == true && CurrentNrInAirJumps < MaxNrInAirJumps)
		{
			DoAirJump();
			return;
		}
		else
		{
			return;
		}

	}

	//Early SuperUpdate and Late Super Update
	protected override void DoEarlySuperUpdate()
	{
		base.DoEarlySuperUpdate();
		//Character specific stuff
		if (IsCharacterGrounded() == true || controller.isClampToGrappleWall == true)
		{
			// Landing or clinging to a grapple wall restores every air jump, and the jump meter is
			// turned back on.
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

	//Run State
	protected override void Run_EnterState()
	{
		// Starting to run clears the last attacker credited with damage.
		gameCharacterScript.lastPlayerToDealMeDamage = null;
		foreach (ParticleSystem item in FX_RunChangeDirection)
		{
			item.Play();
		}

	}

	protected override void Run_SuperUpdate()
	{
		//Allow for Wallgrab
		if (controller.IsAbleToGrabWall() == true && facingRight == controller.IsWallOnRight)
		{
			currentState = PlayerStates.WallHang;
			return;
		}
		//Transition to fall if not grounded
		if (IsCharacterGrounded() == false)
		{
			currentState = PlayerStates.Fall;
			return;
		}

		CheckAllRightDPadInputForStateChange_Grounded();

		//If moving, then we can check for direction change
		if (currentInput.MoveInput.x != 0 && currentInput.MoveInput.x > 0 == facingRight)
		{
			ActionMoveCharacterX();
		}
		else if (currentState == PlayerStates.Run)
		{
			currentState = PlayerStates.Idle;
			return;
		}
	}

	protected void Run_ExitState()
	{
		foreach (ParticleSystem item in FX_RunChangeDirection)
		{
			item.Stop();
		}
	}

	//Primary Neutral attack tap
	public void DoPrimaryOrbAttack()
	{
		currentState = PlayerStates.PrimaryNeutralTap;
	}

	protected void PrimaryNeutralTap_EnterState()
	{
		
		ShootPrimaryOrb();

		//Dont allow flip while in animation
		controller.IsLockFacingDirection = true;

		animator.SetTrigger(ACTION_PRIMARYORB);

	}

	protected override void PrimaryNeutralTap_SuperUpdate()
	{
		if (TimeIntoState > 0.65f)
		{
			currentState = PlayerStates.Idle;
			return;
		}

		ActionIdleCharacterLowDragX();
	}

	protected void PrimaryNeutralTap_ExitState()
	{
		controller.IsLockFacingDirection = false;
	}

	public void DoAltNeutralAttack()
	{
		currentState = PlayerStates.AltNeutralTap;
	}

	protected void AltNeutralTap_EnterState()
	{
		//Dont allow flip while in animation
		controller.IsLockFacingDirection = true;

		animator.SetTrigger(ACTION_NEUTARLPRIMARY);

		UpdateComboPotentialInEarlyUpdate(3);
	}

	protected void AltNeutralTap_SuperUpdate()
	{
		//We buffer in the combo
		if (currentInput.IsPrimaryTapped == true)
		{
			NextComboStartedInState = true;
			TimeButtonPressedToStartComboInstate = Time.time;
		}

		if (TimeIntoState > 0.25f)
		{
			currentState = PlayerStates.Idle;
			return;
		}

		//Do High Drag since character will become weightless after this
		ActionIdleCharacterHighDragX();
	}

	protected void AltNeutralTap_ExitState()
	{
		controller.IsLockFacingDirection = false;

		//Reset Colliders
		NextComboStartedInState = false;
		UpdateLastComboInLateUpdate();
	}

	public void ShootPrimaryOrb()
	{
		// This takes a pooled object by type name and assumes it carries an LordeNorProjectile
		// component.
		GameObject objectShooted = gameCharacterScript.ObjectPool.GetObjectForType("TheiaOrbChargeThrow", false);

		bufferedProjectile = objectShooted.GetComponent<LordeNorProjectile>();

		if (facingRight == true)
		{
			// The shot direction follows facingRight. The facing lock set by the calling states
			// keeps it steady for the length of the animation.
			bufferedProjectile.LaunchProjectile(gameCharacterScript, OrbPrimaryChargeShootSpawnLoc.transform.position, controller.right, MoveChargedAmount);
		}
		else
		{
			bufferedProjectile.LaunchProjectile(gameCharacterScript, OrbPrimaryChargeShootSpawnLoc.transform.position, controller.left, MoveChargedAmount);
		}
	}

	public void ShootGravityOrb()
	{
		GameObject objectShooted = gameCharacterScript.ObjectPool.GetObjectForType("TheiaGravityBomb", false);

		bufferedProjectile = objectShooted.GetComponent<LordeNorProjectile>();

		bufferedProjectile.LaunchProjectile(gameCharacterScript, OrbPrimaryChargeShootSpawnLoc.transform.position, controller.down, MoveChargedAmount);
	}

	//Primary Hold Startup
	public void DoSuperChargePunch()
	{
		currentState = PlayerStates.AltNeutralHold_StartDowntime;
	}

	protected void AltNeutralHold_StartDowntime_EnterState()
	{
		//Dont allow flip while in animation
		controller.IsLockFacingDirection = true;
		MoveChargedAmount = 0;
		IsMoveCharging = true;

		//Start the charge animation on GameCharacter and start the button charge timestamp
		animator.SetTrigger(ACTION_PRIMARYSUPERPUNCH);

		//Play relevent FX
		foreach (ParticleSystem item in FX_ChargePunchMoveIsCharging)
		{
			item.Play();
		}

		// Called after the charging FX start so the charged FX take over once
		// SuperChargePunchChargeTime has passed.
		PlayChargedAnimationInXSeconds(FX_ChargePunchMoveIsCharged, FX_ChargePunchMoveIsCharging, SuperChargePunchChargeTime);
	}

	protected void AltNeutralHold_StartDowntime_SuperUpdate()
	{
		// Charge rises linearly and is clamped to 1. With the 0.55 second charge time, 0.275
		// seconds gives 0.5.
		MoveChargedAmount = Mathf.Min((TimeIntoState / SuperChargePunchChargeTime), 1);

		// Releasing within the first 0.1 seconds does not end the state. It keeps charging until
		// the next frame after 0.1 seconds where the button is up.
		if (IsPrimaryHold == false)
		{
			if (TimeIntoState > 0.1f)
			{
				currentState = PlayerStates.AltNeutralHold;
				return;
			}
		}

		ActionIdleCharacterLowDragX();
	}

	protected void AltNeutralHold_StartDowntime_ExitState()
	{
		controller.IsLockFacingDirection = false;
		IsMoveCharging = false;

		//Stop relevent FX
		foreach (ParticleSystem item in FX_ChargePunchMoveIsCharging)
		{
			item.Stop();
		}

		foreach (ParticleSystem item in FX_ChargePunchMoveIsCharged)
		{
			item.Stop();
		}

		// The StartDowntime exit always cancels the charge animation, whether the state ends in
		// the release attack or not.
		CancelAnimation();
	}

	protected void AltNeutralHold_EnterState()
	{
		//Dont allow flip while in animation
		controller.IsLockFacingDirection = true;
	}

	protected void AltNeutralHold_SuperUpdate()
	{
		if (TimeIntoState > 0.85f)
		{
			currentState = PlayerStates.Idle;
			return;
		}

		ActionIdleCharacterLowDragX();
	}

	protected void AltNeutralHold_ExitState()
	{
		// The charge is cleared so the next move doesn't start from this punch's leftover amount.
		MoveChargedAmount = 0;

		//Allow flip again
		controller.IsLockFacingDirection = false;

		//The button charge timestamp
		LastPrimaryButtonDownTime = Time.time;

		if (playerinputcontroller != null)
		{
			IsActivatePrimaryChargeController(false);
		}
	}

	//Primary Up Tap
	public void DoPrimaryUpAttack()
	{
		currentState = PlayerStates.PrimaryUpTap;
	}

	//Primary Down Tap
	public void DoPrimaryDownAttack()
	{
		currentState = PlayerStates.PrimaryDownTap;
	}

	protected void PrimaryUpTap_EnterState()
	{
		//Dont allow flip while in animation
		controller.IsLockFacingDirection = true;

		animator.SetTrigger(ACTION_UPPRIMARY);
	}

	protected void PrimaryUpTap_SuperUpdate()
	{
		if (TimeIntoState > 0.4f)
		{
			currentState = PlayerStates.Fall;
			return;
		}

		//Do High Drag since character will become weightless after this
		ActionIdleCharacterHighDragX();
	}

	protected void PrimaryUpTap_ExitState()
	{
		controller.IsLockFacingDirection = false;
	}

	//Primary Down Tap
	protected void PrimaryDownTap_EnterState()
	{
		//Dont allow flip while in animation
		controller.IsLockFacingDirection = true;

		animator.SetTrigger(ACTION_DOWNPRIMARY);
	}

	protected void PrimaryDownTap_SuperUpdate()
	{
		if (TimeIntoState > 0.4f)
		{
			currentState = PlayerStates.Fall;
			return;
		}

		//Do High Drag since character will become weightless after this
		ActionIdleCharacterHighDragX();
	}

	protected void PrimaryDownTap_ExitState()
	{
		controller.IsLockFacingDirection = false;
	}

	//Primary Forward Alt Hold
	//Primary Chargeable Multibullet Charge
	public void DoPrimaryChargeMove()
	{
		currentState = PlayerStates.PrimaryFrontTiltHold_StartDowntime;
	}

	protected void PrimaryFrontTiltHold_StartDowntime_EnterState()
	{
		//Dont allow flip while in animation
		controller.IsLockFacingDirection = true;

		//Start the charge animation on GameCharacter and start the button charge timestamp
		animator.SetTrigger(ACTION_PRIMARYCHARGE);
		IsMoveCharging = true;
		MoveChargedAmount = 0;

		//Start the FX
		PlayChargingPrimaryOrbs();
		foreach (ParticleSystem item in FX_ChargeMoveIsChargingFX)
		{
			item.Play();
		}

	}

	protected override void PrimaryFrontTiltHold_StartDowntime_SuperUpdate()
	{
		// The orbs' charge fills over chargePrimaryOrbTime.
		MoveChargedAmount = Mathf.Min(TimeIntoState / chargePrimaryOrbTime, 1f);

		// The charge phase ends when alt is released or after 1.4 seconds, whichever comes first.
		// Either way it moves to the firing state.
		if (IsAltHold == false || TimeIntoState > 1.4f)
		{
			currentState = PlayerStates.PrimaryFrontTiltHold;
		}
		//State for charging the move
		ActionIdleCharacterHighDragX();
	}

	protected void PrimaryFrontTiltHold_StartDowntime_ExitState()
	{
		controller.IsLockFacingDirection = false;
		IsMoveCharging = false;

		//Stop the FX
		foreach (ParticleSystem item in FX_ChargeMoveIsChargingFX)
		{
			item.Stop();
		}

		CancelChargingPrimaryOrbs();
		// ResetToDefaultCharacter runs after the orb FX are cancelled and the charge flag is
		// cleared.
		ResetToDefaultCharacter();
		
	}

	protected void PrimaryFrontTiltHold_EnterState()
	{
		//Dont allow flip while in animation
		controller.IsLockFacingDirection = true;

		float nextObjectInvokeTime = 0;
		// ComboCounter here is the number of orb FX that played during the charge, so it sets the
		// volley size. Three lit orbs give three shots at 0, 0.2 and 0.4 seconds. Zero lit orbs
		// shoot nothing.
		for (int i = 0; i < ComboCounter; i++)
		{
			// Each delayed shot reuses bufferedProjectile and fires from the spawn point's
			// position at the moment it fires, so the later orbs follow wherever the character has
			// moved.
			Invoke("ShootPrimaryOrb", nextObjectInvokeTime);
			nextObjectInvokeTime += 0.2f;
		}
	}

	protected void PrimaryFrontTiltHold_SuperUpdate()
	{
		if (TimeIntoState > 1.0f)
		{
			if (IsCharacterGrounded() == true)
			{
				currentState = PlayerStates.Idle;
			}
			else
			{
				currentState = PlayerStates.Fall;
			}
		}
		
		//Allow for slight movemont while casting
		ActionIdleCharacterHighDragX();
	}

	protected void PrimaryFrontTiltHold_ExitState()
	{
		// The orbs are thrown, so the next move does not start from their charge; shots still
		// queued are dropped with the state.
		MoveChargedAmount = 0;
		CancelInvoke("ShootPrimaryOrb");

		//Allow flip again
		controller.IsLockFacingDirection = false;

		//The button charge timestamp
		LastAltButtonDownTime = Time.time;

		if (playerinputcontroller != null)
		{
			IsActivateAltChargeController(false);
		}
	}

	//Functions for Charging up Primary Orbs
	public void PlayChargingPrimaryOrbs()
	{
		// Orbs light up 0.4 seconds apart, so with three FX the third lights at 0.8 seconds. A
		// release before then leaves fewer orbs, and StartDowntime ends by itself at 1.4 seconds.
		float nextObjectInvokeTime = 0;
		float incrementInvokeTime = 0.4f;
		// This must reset before any PlayChargedOrbAnimation runs, because each of those calls
		// indexes the list with this counter and then increments it.
		ComboCounter = 0;
		foreach (ParticleSystem item in FX_OrbsBeingChargedUp)
		{
			Invoke("PlayChargedOrbAnimation", nextObjectInvokeTime);
			nextObjectInvokeTime += incrementInvokeTime;
		}
	}

	public void CancelChargingPrimaryOrbs()
	{
		//Stop playing the invokes
		CancelInvoke("PlayChargedOrbAnimation");

		//Stop all the particle systems
		foreach (ParticleSystem item in FX_OrbsBeingChargedUp)
		{
			item.Stop();
		}
	}

	//Primary Forward Alt Hold
	//Gravity Bomb
	public void DoGravityBombAttack()
	{
		currentState = PlayerStates.AltInAirNeutralHold;
	}

	protected void AltInAirNeutralHold_EnterState()
	{
		//Dont allow flip while in animation
		controller.IsLockFacingDirection = true;

		//Spawn the orb and phase
		ShootGravityOrb();
		FadeCharacterOut();

		if (playerinputcontroller != null)
		{
			IsActivatePrimaryChargeController(false);
		}

		MoveEnterState(true, true, GravityMoveAmnt);
	}

	protected void AltInAirNeutralHold_SuperUpdate()
	{
		//Allow character to move around while creating the orb
		if (TimeIntoState > 0.2f)
		{
			currentState = PlayerStates.Fall;
			return;
		}
		//Do a basic Fall state update with a modifier for fast fall normilized fall speed
		ActionFallRegularSuperUpdate(false);
	}

	protected void AltInAirNeutralHold_ExitState()
	{
		//Show the character agon
		FadeCharacterIn();

		//Allow flip again
		controller.IsLockFacingDirection = false;
		// Gravity goes back to normal on exit, as with the other moves that leave her weightless.
		GravityModifier = 1;
		//The button charge timestamp
		LastPrimaryButtonDownTime = Time.time;

		if (playerinputcontroller != null)
		{
			IsActivatePrimaryChargeController(false);
		}
	}

	//Utility Functions for Charging up Primary Orbs
	private void PlayChargedOrbAnimation()
	{
		// Runs once per Invoke queued by PlayChargingPrimaryOrbs, so ComboCounter goes 0,1,2... as
		// the index into FX_OrbsBeingChargedUp. It stays in range only because the number of
		// invokes equals the list's count and CancelChargingPrimaryOrbs cancels the rest.
		FX_OrbsBeingChargedUp[ComboCounter].Play();
		ComboCounter++;
	}

	//Primary In Air Neutral attack tap
	public void DoPrimaryOrbAttackInAir()
	{
		currentState = PlayerStates.PrimaryInAirNeutralTap;
	}

	protected void PrimaryInAirNeutralTap_EnterState()
	{
		//Dont allow flip while in animation
		controller.IsLockFacingDirection = true;

		animator.SetTrigger(ACTION_PRIMARYORBINAIR);
	}

	protected override void PrimaryInAirNeutralTap_SuperUpdate()
	{
		if (TimeIntoState > 0.35f)
		{
			currentState = PlayerStates.Fall;
			return;
		}
		
		//Do a basic Fall state update with a modifier for fast fall normilized fall speed
		ActionFallRegularSuperUpdate(false);
	}

	protected void PrimaryInAirNeutralTap_ExitState()
	{
		controller.IsLockFacingDirection = false;
	}

	//Defense Move - Front Tilt Tap
	public void OnGroundPhaseOut()
	{
		currentState = PlayerStates.DefenseFrontTiltTap;
	}

	protected void DefenseFrontTiltTap_EnterState()
	{
		FadeCharacterOut();

		// The phase-out goes horizontal unless the stick is pushed up past 0.5. A neutral or down
		// stick gives DefenseMoveRight.
		if (currentInput.MoveInput.y < 0.5)
		{
			MoveEnterState(true, true, DefenseMoveRight);
		}
		else
		{
			MoveEnterState(true, true, DefenseMoveUp);
		}

		//Turn off hurtbox to make sure they can enter platform
		PlayerHurbox.TurnOffHurtbox();
	}

	//Phase Stuff Here
	void FadeCharacterOut()
	{
		foreach (var item in renderers)
		{
			item.color = new Color(item.color.r, item.color.g, item.color.b, 0);
		}

		//Play the FX
		if (PhaseInOutStarParticleSystem != null)
		{
			PhaseInOutStarParticleSystem.Play();
		}

		FX_PhaseOut.Play();
		AudioController.Play("TH_PhaseOut");
	}

	void FadeCharacterIn()
	{
		FX_PhaseIn.Play();
		AudioController.Play("TH_PhaseIn");

		foreach (var item in renderers)
		{
			item.color = new Color(item.color.r, item.color.g, item.color.b, 1);
		}

		//Stop the FX
		if (PhaseInOutStarParticleSystem != null)
		{
			PhaseInOutStarParticleSystem.Stop();
		}
	}

	protected void DefenseFrontTiltTap_SuperUpdate()
	{
		//Apply everytihng
		if (TimeIntoState > 0.28f)
		{
			//previous move came from button press, so they might still be holding down direction
			moveDirection = Vector2.zero;
			if (IsCharacterGrounded() == true)
			{
				if (Mathf.Abs(currentInput.MoveInput.x) > 0.1f)
				{
					currentState = PlayerStates.Run;
				}
				else
				{
					currentState = PlayerStates.Idle;
				}
			}
			else
			{
				currentState = PlayerStates.Fall;
			}

			return;
		}
		//Transition to wall grab is they hit it real quick
		if (controller.IsAbleToGrabWall() == true && facingRight == controller.IsWallOnRight)
		{
			moveDirection = Vector2.zero;
			currentState = PlayerStates.WallHang;
			return;
		}
	}

	protected void DefenseFrontTiltTap_ExitState()
	{
		//Restoer appearance
		FadeCharacterIn();

		// This must pair with TurnOffHurtbox in the enter state. Every way out of the phase passes
		// through here.
		PlayerHurbox.TurnOnHurtbox();

		LastDefenseButtonTime = Time.time;

		if (playerinputcontroller != null)
		{
			IsActivateDefenseChargeController(false);
		}
	}

	public void DoGroundJump()
	{
		currentState = PlayerStates.JumpFrontTiltTap;
	}

	public void DoAirJump()
	{
		// Increment before the meter update so the value shown counts this jump as used.
		CurrentNrInAirJumps++;
		currentState = PlayerStates.JumpInAirFrontTiltTap;
		if (playerinputcontroller != null)
		{
			//Jump charge goes from 1 to 0 with remaining nr jumps
			float remainingJumps = 1 - ((float)CurrentNrInAirJumps / MaxNrInAirJumps);
			playerinputcontroller.JumpChargeController.ChangeChargeValueToTarget(remainingJumps);
		}
	}

	//State for jumping while in air
	protected void JumpInAirFrontTiltTap_EnterState()
	{
		//Do Normal Jump Stuff
		animator.SetTrigger(TRIGGER_PHASE);
		animator.SetBool(IS_JUMPING, true);
		IsStateAnimationRunning = true;

		//Charge up the max velocity
		ActionGeneralSingleJumpEnterState(JumpHeight);

		//Fade player out
		foreach (var item in renderers)
		{
			// This fade-out is the same one FadeCharacterOut does, but it has no sound or
			// FX_PhaseOut. The alpha goes back to 1 in the exit state.
			item.color = new Color(item.color.r, item.color.g, item.color.b, 0);
		}

		//Play the FX
		if (PhaseInOutStarParticleSystem != null)
		{
			PhaseInOutStarParticleSystem.Play();
		}

		//Turn off hurtbox
		PlayerHurbox.TurnOffHurtbox();


	}

	protected void JumpInAirFrontTiltTap_SuperUpdate()
	{
		//Do Normal Jump Stuff, and allow for falling
		ActionGeneralSingleJumpSuperUpdate(false);
	}

	protected void JumpInAirFrontTiltTap_ExitState()
	{
		//Do Normal Jump Stuff
		ActionGeneralSingleJumpExitState();
		// The phase trigger fires a second time here to play the phase-in half of the animation.
		animator.SetTrigger(TRIGGER_PHASE);

		//Fade player in
		foreach (var item in renderers)
		{
			item.color = new Color(item.color.r, item.color.g, item.color.b, 1);
		}

		//Stop the FX
		if (PhaseInOutStarParticleSystem != null)
		{
			PhaseInOutStarParticleSystem.Stop();
		}

		//Turn on hurtbox
		PlayerHurbox.TurnOnHurtbox();
	}



	//State for starting a ground jump
	protected void JumpFrontTiltTap_StartDowntime_EnterState()
	{
		//Do Normal Jump Stuff
		animator.SetTrigger(ACTION_JUMP);
		animator.SetBool(IS_JUMPING, true);
	}

	protected override void JumpFrontTiltTap_StartDowntime_SuperUpdate()
	{
		// The jump startup moves on to the ground jump on its first update, so it adds no delay.
		currentState = PlayerStates.JumpFrontTiltTap;
	}


	//Regular Jump Stuff
	protected void JumpFrontTiltTap_EnterState()
	{
		//Do Normal Jump Stuff
		animator.SetTrigger(ACTION_JUMP);
		animator.SetBool(IS_JUMPING, true);

		//Charge up the max velocity
		ActionGeneralSingleJumpEnterState(JumpHeight);

		// Each landing or jump FX emits a two-particle burst instead of playing continuously.
		foreach (ParticleSystem item in FX_JumpLandFX)
		{
			item.Emit(2);
		}
	}

	protected override void JumpFrontTiltTap_SuperUpdate()
	{
		//Do Normal Jump Stuff, and allow for falling
		ActionGeneralSingleJumpSuperUpdate(true);
	}

	protected void JumpFrontTiltTap_ExitState()
	{
		//Do Normal Jump Stuff
		ActionGeneralSingleJumpExitState();
	}



}
