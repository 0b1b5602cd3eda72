/*
 * Runs one player character as a state machine of timed moves: sword taps and charges, fire
 * throws, a roll, a shield, a timed powerup and ground and air jumps. The two input checks pick at
 * most one move per update from the stick, the buttons and the cooldown timestamps, and each Do
 * method only assigns currentState. Each state's EnterState, SuperUpdate and ExitState methods
 * then handle the animator, gravity, facing lock and effects, and most states leave after a fixed
 * TimeIntoState for Idle or Fall. Exit methods undo the gravity, facing and falling flags their
 * enter methods set, and stamp the cooldown times the input checks read.
 */
using XftWeapon;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Anima2D;

public class FireKnightStateMachine : LordeNorPlayerMachineWithStates
{
    public SpriteFxRenderer generalFxRenderer;
    /// <summary>
    /// Trigger names sent to the animator when the matching state is entered.
    /// </summary>
    public static string ACTION_DOWNSWORD = "ActionDownSword";
    public static string ACTION_AIRQUICKSWORD = "ActionAirQuickSword";
    public static string ACTION_AIRSIMPLEUPSWORD = "InAirSimpleUpSword";
    public static string ACITON_DefenseShield = "ActionDefenseShield";
    public static string ACTION_ALTFIRETHROW = "AltFireThrow";
    public static string ACTION_ALTFIRETHROWINAIR = "AltFireThrowInAir";
    public static string ACTION_DOWNAIRQUICKHIT = "DownAirQuickHit";
    public static string ACTION_UPPRIMARY = "ActionUpTap";
    public static string ACTION_DOWNPRIMARY = "ActionDownTap";
    public static string ACTION_GROUNDROLL = "ActionGroundRoll";
    public static string ACTION_CHARGEUPSWORD = "ActionChargeSlashUp";
    public static string ACTION_CHARGEAIRUPSWORD = "ActionChargeInAirSlashUp";
    public static string ANIM_SHIELD_REGEN = "ShieldRegeneration";
    private static string SHOOT_PRIMARY_RPC = "ShootPrimaryClientRPC";
    public XftWeapon.XWeaponTrail xft_Trail;


	#region Fields
	/// <summary>
	/// Found among the child objects in Awake. ResetPlayerMachineForSpecificPlayer and
	/// CleanupMoveOnCancell call into it, so both need Awake to have run first.
	/// </summary>
	private FireKnightAnimationEvents AnimationEvents;
    /// <summary>
    /// Air jumps used since the character last touched ground or clamped to a grapple wall.
    /// DoEarlySuperUpdate resets it, DoAirJump raises it, and the in-air input check compares it
    /// with MaxNrInAirJumps.
    /// </summary>
    private int CurrentNrInAirJumps;
    /// <summary>
    /// Projectiles from both fire throws are placed at this object's position and launched from it.
    /// </summary>
    public GameObject SimpleShootSpawnLoc;
    private GameObject bufferedFireProjectile;

    /// <summary>
    /// Hold the most recently thrown pooled projectile and its component. Each throw overwrites
    /// them.
    /// </summary>
    private GameObject projObj;
    private LordeNorProjectile projectile;

    /// <summary>
    /// Seconds a charge takes for MoveChargedAmount to reach 1. At 0.225s into a ground charge the
    /// amount is 0.225 / 0.45 = 0.5. The air charge reaches 0.5 at 0.6s.
    /// </summary>
    private float ChargeUpSwordFullChargeTime = 0.45f;
    private float ChargeUpInAirSwordFullChargeTime = 1.2f;

    private float WeaponTrailFadeTime = 0.5f;

    /// <summary>
    /// Particle systems that states play, stop or emit. An empty list means the state shows no
    /// effect.
    /// </summary>
    public List<ParticleSystem> FX_JumpLandFX = new List<ParticleSystem>(0);
    public List<ParticleSystem> FX_RunChangeDirection = new List<ParticleSystem>(0);
    public List<ParticleSystem> FX_DefenseRoll = new List<ParticleSystem>(0);
    public List<ParticleSystem> FX_ChargeMoveIsChargingFX = new List<ParticleSystem>(0);
    public List<ParticleSystem> FX_ChargeMoveIsFullyChargedFX = new List<ParticleSystem>(0);
    public List<ParticleSystem> FX_QuickSwordFinaleFire = new List<ParticleSystem>(0);
    public List<ParticleSystem> FX_PoweredUp = new List<ParticleSystem>(0);
    public List<ParticleSystem> FX_PoweringUp = new List<ParticleSystem>(0);

    /// <summary>
    /// Upper bound for CurrentNrInAirJumps, and the divisor for the jump meter in DoAirJump.
    /// </summary>
    public int MaxNrInAirJumps = 1;
    #endregion

    #region Unity_Methods

    override protected void Awake()
    {
        // The base setup runs before the child lookup.
        base.Awake();

        AnimationEvents = gameObject.GetComponentInChildren<FireKnightAnimationEvents>();
    }

    #endregion

   
	#region CommonStateOverrides

    
	public override void ResetToDefaultCharacterOverride()
	{
        // Fades the sword trail out over 0.1 seconds.
        xft_Trail.StopSmoothly(0.1f);
	}

	/// <summary>
	/// Checks run in a fixed priority order: primary tap, primary hold, alt, defense, then jump.
	/// Every branch except the jump returns, so at most one move starts per update. A primary tap
	/// picks its variant from the stick: y above 0.5 gives the up attack, below -0.5 the down
	/// attack, anything between the neutral sword attack. For example, a tap with y = 0.7 enters
	/// PrimaryUpTap.
	/// </summary>
	public override void CheckAllRightDPadInputForStateChange_Grounded()
	{
		if(currentInput.IsPrimaryTapped)
		{
            if(currentInput.MoveInput.y > 0.5f)
            {
                DoPrimaryUp();
            }
            else if(currentInput.MoveInput.y < -0.5f)
            {
				DoPrimaryDown();
            }
            else
            {
                DoPrimaryDownSwordAttack();
            }
            return;
		}
		// The hold is accepted only once the primary cooldown has passed since
		// LastPrimaryButtonDownTime, which the charge states stamp on exit. If
		// PrimaryButtonDowntime were 1 and the stamp 10, a hold would start a charge only after
		// Time.time passes 11.
		if(LastPrimaryButtonDownTime + PrimaryButtonDowntime < Time.time && IsPrimaryHold)
		{
			DoChargeSwordAttack();
			return;
		}
		if(LastAltButtonDownTime + AltButtonDowntime < Time.time)
		{
			// A tap and a hold both start the same throw. Entering the throw stamps
			// LastAltButtonDownTime, which blocks this check again for AltButtonDowntime.
			if(currentInput.IsAltTapped || IsAltHold)
			{
				DoRegularFireThrow();
				return;
			}	
		}
		if(LastDefenseButtonTime + DefenseButtonDowntime < Time.time)
		{
			// A defense tap rolls. Holding defense starts the powerup charge, whose state keeps
			// watching the defense button rather than alt.
			if(currentInput.IsDefenseTapped)
			{
                DoDefenseMoveFrontTilt();
                return;
			}
			else if(IsDefenseHold)
			{
				DoAltChargeup();
				return;
			}
		}
		// Jumping on the ground has no cooldown, and a tap and a hold both start it.
		if(currentInput.IsJumpTapped)
		{
            DoGroundJump();
		}
		else if(IsJumpHold)
        {
            DoGroundJump();
        }
	}

	/// <summary>
	/// Same priority order as the grounded check. Here a primary hold launches the upward air slash
	/// instead of a charge, and jumps are limited by the air jump count.
	/// </summary>
	public override void CheckAllRightDPadInputForStateChange_InAir()
	{	
		if(currentInput.IsPrimaryTapped)
		{
			DoPrimaryQuickSlashAirAttack();
			return;
		}
		if(LastPrimaryButtonDownTime + PrimaryButtonDowntime < Time.time && IsPrimaryHold)
		{
			DoPrimaryUpPowerMoveAttack();
			return;
		}
		if(LastAltButtonDownTime + AltButtonDowntime < Time.time)
		{
			if(currentInput.IsAltTapped || IsAltHold)
			{
				DoRegularFireThrowInAir();
				return;
			}	
		}
		if(LastDefenseButtonTime + DefenseButtonDowntime < Time.time)
		{
			if(currentInput.IsDefenseTapped)
			{
                DoDefenseMoveFrontTilt();
                return;
			}
			else if(IsDefenseHold)
			{
				DoAltChargeup();
				return;
			}
		}
		// With MaxNrInAirJumps at 1, the first air jump passes (0 < 1). Later ones fail (1 < 1 is
		// false) until the count is reset on landing.
		if(currentInput.IsJumpTapped && CurrentNrInAirJumps < MaxNrInAirJumps)
		{
            DoAirJump();
		}
		else if(IsJumpHold && CurrentNrInAirJumps < MaxNrInAirJumps)
        {
            DoAirJump();
        }		
	}

	#endregion

	#region CommonStateMethods

	public override void ResetPlayerMachineForSpecificPlayer()
	{
		AnimationEvents.TurnOffSwordTrail();	
	}

	override protected void DoEarlySuperUpdate()
	{
		// The base early update runs before the jump reset, so the ground test below runs after
		// it.
		base.DoEarlySuperUpdate();

		// Touching ground or clamping to a grapple wall restores every air jump and reactivates
		// the jump meter when a player input controller is attached.
		if(IsCharacterGrounded() || controller.isClampToGrappleWall)
		{
			CurrentNrInAirJumps = 0;
            if (playerinputcontroller != null)
            {
                IsActivateJumpChargeController(true);
            }
		}
	}

	override protected void DoLateSuperUpdate()
	{
		base.DoLateSuperUpdate();
	}  
    
    #endregion

    #region Run
    protected override void Run_EnterState()
    {
        // Entering Run clears the record of who last dealt damage to this character.
        gameCharacterScript.lastPlayerToDealMeDamage = null;

        foreach(var fx in FX_RunChangeDirection)
        {
            fx.Play();
        }
    }
    protected override void Run_SuperUpdate()
    {
        // A grabbable wall on the side the character faces takes priority over running. Losing
        // ground comes next.
        if(controller.IsAbleToGrabWall() && facingRight == controller.IsWallOnRight)
        {
            currentState = PlayerStates.WallHang;
        }
        else if(!IsCharacterGrounded())
        {
            currentState = PlayerStates.Fall;
        }
        else
        {
            CheckAllRightDPadInputForStateChange_Grounded();

            // Keeps running only while the stick points the way the character faces. Letting go or
            // reversing drops to Idle, which handles the turn, unless the check above picked a move.
            if (currentInput.MoveInput.x != 0 && ((currentInput.MoveInput.x > 0) == facingRight))
            {
                // Moves the character only when the stick's x sign matches the facing direction.
                ActionMoveCharacterX();
            }
            else if (currentState == PlayerStates.Run)
            {
                currentState = PlayerStates.Idle;
            }
        }
    }

    protected void Run_ExitState()
    {
        foreach (var fx in FX_RunChangeDirection)
        {
            fx.Stop();
        }
    }
    #endregion

	#region Move Methods
	/// <summary>
	/// These methods only switch state. The work happens in the matching state methods.
	/// </summary>
	public void DoPrimaryDownSwordAttack()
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

	#region PrimaryNeutralTap
    protected void PrimaryNeutralTap_EnterState()
	{
		// Facing stays locked for the whole attack and is unlocked in the exit method.
		controller.IsLockFacingDirection = true;
		animator.SetTrigger(ACTION_DOWNSWORD);
		// Passes 3 to the base combo tracking on entry. The exit method closes it with
		// UpdateLastComboInLateUpdate.
		UpdateComboPotentialInEarlyUpdate(3);
    }

    override protected void PrimaryNeutralTap_SuperUpdate()
    {
		// A further tap during the attack records that a follow-up combo was started, and when.
		if(currentInput.IsPrimaryTapped)
		{
			NextComboStartedInState = true;
			TimeButtonPressedToStartComboInstate = Time.time;
		}
		// The attack lasts 0.4 seconds before returning to Idle. Until then, low drag slows
		// horizontal movement.
		if(TimeIntoState > 0.4f)
		{
			currentState = PlayerStates.Idle;
		}
		else
		{
			ActionIdleCharacterLowDragX();	
		}
    }

	protected void PrimaryNeutralTap_ExitState()
	{
		controller.IsLockFacingDirection = false;
		// Clears the combo flag before UpdateLastComboInLateUpdate runs.
		NextComboStartedInState = false;
		UpdateLastComboInLateUpdate();
		ResetToDefaultCharacter();	

        // Stops the finale fire and charging effects, so none stay playing after the attack ends
        // or is cut short.
        foreach(var fx in FX_QuickSwordFinaleFire)
        {
            fx.Stop();
        }

        foreach(var fx in FX_ChargeMoveIsChargingFX)
        {
            fx.Stop();
        }
	}
    #endregion

    #region PrimaryUpTap
    protected void PrimaryUpTap_EnterState()
	{
		controller.IsLockFacingDirection = true;
		animator.SetTrigger(ACTION_UPPRIMARY);
    }

    protected void PrimaryUpTap_SuperUpdate()
    {
		// Same 0.4-second timing and low drag as the neutral attack, without the combo tracking.
		if(TimeIntoState > 0.4f)
		{
			currentState = PlayerStates.Idle;
		}
		else
		{
			ActionIdleCharacterLowDragX();	
		}
    }

    protected void PrimaryUpTap_ExitState()
	{
		controller.IsLockFacingDirection = false;
		ResetToDefaultCharacter();	
	}
    #endregion

    #region PrimaryDownTap

    protected void PrimaryDownTap_EnterState()
	{
		controller.IsLockFacingDirection = true;
		animator.SetTrigger(ACTION_DOWNPRIMARY);
		// Starts the move through MoveEnterState with a horizontal vector of 100.
		MoveEnterState(true, true, new Vector2(100,0));
    }

    protected void PrimaryDownTap_SuperUpdate()
    {
		// No drag is applied for the first 0.35 seconds, so the movement set on entry runs
		// unslowed. Low drag applies from 0.35 to 0.5 seconds, then the state returns to Idle.
		if(TimeIntoState > 0.5f)
		{
			currentState = PlayerStates.Idle;
		}
		else if(TimeIntoState > 0.35f)
		{
			ActionIdleCharacterLowDragX();	
		}
    }

    protected void PrimaryDownTap_ExitState()
	{
		controller.IsLockFacingDirection = false;
		ResetToDefaultCharacter();	
	}
    #endregion

    #region PrimaryNeutralHoldCharge
    /// <summary>
    /// Ground charge sequence: StartDowntime while the button is held, PrimaryNeutralHold after
    /// release, then Idle.
    /// </summary>
    public void DoChargeSwordAttack()
	{
		currentState = PlayerStates.PrimaryNeutralHold_StartDowntime;
	}
    protected void PrimaryNeutralHold_StartDowntime_EnterState()
	{
		controller.IsLockFacingDirection = true;
		animator.SetTrigger(ACTION_CHARGEUPSWORD);
		// IsMoveCharging and MoveChargedAmount are reset here and cleared again in the exit
		// method.
		IsMoveCharging = true;
		MoveChargedAmount = 0;

        foreach(var fx in FX_ChargeMoveIsChargingFX)
        {
            fx.Play();
        }

		// The fully-charged effect plays when the charge reaches 1.0, after ChargeUpSwordFullChargeTime
		// (0.45s).
		PlayChargedAnimationInXSeconds(FX_ChargeMoveIsFullyChargedFX, FX_ChargeMoveIsChargingFX, ChargeUpSwordFullChargeTime);
	}

    protected override void PrimaryNeutralHold_StartDowntime_SuperUpdate()
    {
        // Charge grows linearly and caps at 1. At 0.3s it is 0.3 / 0.45 ≈ 0.67, and from 0.45s on
        // it stays 1.0.
        MoveChargedAmount = Mathf.Min(TimeIntoState / ChargeUpSwordFullChargeTime, 1.0f);

		// Release counts only after 0.1 seconds, so even a very short hold stays in this state for
		// at least 0.1s. While the button is held, the state never ends on its own.
		if(!IsPrimaryHold && TimeIntoState > 0.1f)
		{
			currentState = PlayerStates.PrimaryNeutralHold;
        }
        ActionIdleCharacterHighDragX();
    }

    protected void PrimaryNeutralHold_StartDowntime_ExitState()
    {
        IsMoveCharging = false;
        // Cancels the charge-up animation before the release state begins.
        CancelAnimation();

        foreach(var fx in FX_ChargeMoveIsChargingFX)
        {
            fx.Stop();
        }

        ResetToDefaultCharacter();

    }

    protected void PrimaryNeutralHold_EnterState()
    {
        controller.IsLockFacingDirection = true;
    }

    protected void PrimaryNeutralHold_SuperUpdate()
    {
        // The release swing lasts 0.75 seconds under high drag, then goes to Idle.
        if(TimeIntoState > 0.75f)
		{
			currentState = PlayerStates.Idle;
		}
		else
		{
			ActionIdleCharacterHighDragX();
		}
    }

    protected void PrimaryNeutralHold_ExitState()
	{
		controller.IsLockFacingDirection = false;
        ResetToDefaultCharacter();
        
        // Stamping the time here starts the primary cooldown the input checks wait on before
        // accepting another hold.
        LastPrimaryButtonDownTime = Time.time;
        
        if(playerinputcontroller != null)
        {
            IsActivatePrimaryChargeController(false);
        }
	}
    #endregion

    #region PrimaryInAirNeutralTap
    public void DoPrimaryQuickSlashAirAttack()
	{
		currentState = PlayerStates.PrimaryInAirNeutralTap;
	}

    protected void PrimaryInAirNeutralTap_EnterState()
	{
		// Gravity is reduced to 0.85 for the air slash and restored to 1.0 on exit.
		animator.SetTrigger(ACTION_AIRQUICKSWORD);
        GravityModifier = 0.85f;
    }
    override protected void PrimaryInAirNeutralTap_SuperUpdate()
    {
		// Landing within the first 0.2 seconds ends the slash early. The stop-move trigger fires
		// and the next state follows the horizontal move direction: 0 gives Idle, anything else
		// Run.
		if(TimeIntoState < 0.2f && IsCharacterGrounded())
		{
			animator.SetTrigger(ACTION_STOPMOVE);
			
            if(moveDirection.x == 0)
			{
				currentState = PlayerStates.Idle;
			}
			else
			{
				currentState = PlayerStates.Run;
			}
		}
		// Otherwise the slash ends after 0.5 seconds in Fall, even if the character has landed
		// after the first 0.2s.
		if(TimeIntoState > 0.5f)
		{
			currentState = PlayerStates.Fall;
		}
    }

	protected void PrimaryInAirNeutralTap_ExitState()
	{
		GravityModifier = 1.0f;
		controller.IsLockFacingDirection = false;
		ResetToDefaultCharacter();	
	}
	#endregion 

    #region PrimaryInAirUpTap
    public void DoPrimaryUpPowerMoveAttack()
	{
		currentState = PlayerStates.PrimaryInAirUpTap;
	}

    protected void PrimaryInAirUpTap_EnterState()
	{
		animator.SetTrigger(ACTION_AIRSIMPLEUPSWORD);
        // Gravity 0.1 nearly holds the character in place during the wind-up.
        GravityModifier = 0.1f;
    }
    protected void PrimaryInAirUpTap_SuperUpdate()
    {
		// The facing lock acts as a one-time flag: the first update past 0.2s restores gravity,
		// locks facing and starts the upward move with vector (0, 130), and later updates skip
		// this block. It relies on facing being unlocked when the state is entered.
		if(TimeIntoState > 0.2f && !controller.IsLockFacingDirection)
		{
			GravityModifier = 1.0f;
			controller.IsLockFacingDirection = true;
			MoveEnterState(true, true, new Vector2(0,130));
		}
		// Falls after 0.65 seconds.
		if(TimeIntoState > 0.65f)
		{
			currentState = PlayerStates.Fall;
		}
    }

	protected void PrimaryInAirUpTap_ExitState()
	{
		GravityModifier = 1.0f;
		controller.IsLockFacingDirection = false;
		ResetToDefaultCharacter();		
		
		// Stamps the primary cooldown, which also applies to the ground charge because both checks
		// read this timestamp.
		LastPrimaryButtonDownTime = Time.time;
		
		if(playerinputcontroller != null)
		{
			IsActivatePrimaryChargeController(false);
		}	
	}
	#endregion
	
    #region PrimaryInAirDownTap
    
	public void DoPrimaryDownQuickSlashAirAttack()
	{
		currentState = PlayerStates.PrimaryInAirDownTap;
	}

    protected void PrimaryInAirDownTap_EnterState()
	{
		// Gravity 0.7 with facing locked. Both are restored on exit.
		animator.SetTrigger(ACTION_DOWNAIRQUICKHIT);
        GravityModifier = 0.7f;
		controller.IsLockFacingDirection = true;	
    }
    
	
	protected void PrimaryInAirDownTap_SuperUpdate()
    {
		
		// Vertical speed is damped every update of the strike.
		ActionDampenCharacterYFromAirMove();
		
		// Landing in the first 0.1 seconds returns to Idle. After 0.3 seconds the strike falls.
		if(TimeIntoState < 0.1f && IsCharacterGrounded())
		{
			currentState = PlayerStates.Idle;
		}
		if(TimeIntoState > 0.3f)
		{
			currentState = PlayerStates.Fall;
		}
    }

    protected void PrimaryInAirDownTap_ExitState()
	{
		GravityModifier = 1.0f;
		controller.IsLockFacingDirection = false;
		ResetToDefaultCharacter();
				
	}
	#endregion
    
	#region PrimaryInAirNeutralHoldCharge
	public void DoChargeSwordAttackInAir()
	{
		currentState = PlayerStates.PrimaryInAirNeutralHold_StartDowntime;
	}
	/// <summary>
	/// Air charge sequence: StartDowntime while held, PrimaryInAirNeutralHold after release, then
	/// Fall. Landing while charging goes to Idle instead.
	/// </summary>
	protected void PrimaryInAirNeutralHold_StartDowntime_EnterState()
	{
		controller.IsLockFacingDirection = true;
		animator.SetTrigger(ACTION_CHARGEAIRUPSWORD);
		IsMoveCharging = true;
		MoveChargedAmount = 0.0f;
        // Half gravity slows the fall during the charge, and the falling animator flag is set so
        // the fall animation shows.
        GravityModifier = 0.5f;
        animator.SetBool(LordeNorPlayerMachineWithStates.IS_FALLING, true);

        foreach(var fx in FX_ChargeMoveIsChargingFX)
        {
            fx.Play();
        }
	}

    protected override void PrimaryInAirNeutralHold_StartDowntime_SuperUpdate()
    {
        // Charge caps at 1 after 1.2 seconds. At 0.9s it is 0.75.
        MoveChargedAmount = Mathf.Min(TimeIntoState / ChargeUpInAirSwordFullChargeTime, 1.0f);
		if(!IsPrimaryHold)
		{
			currentState = PlayerStates.PrimaryInAirNeutralHold;
			// Returning here skips the landing check, so a release on the same update that the
			// character lands still goes to the release state.
			return;
		}
		if(IsCharacterGrounded())
		{
			animator.SetTrigger(LordeNorPlayerMachineWithStates.ACTION_STOPMOVE);
			currentState = PlayerStates.Idle;
		}
		ActionDampenCharacterYFromAirMove();
     }

    protected void PrimaryInAirNeutralHold_StartDowntime_ExitState()
    {
        controller.IsLockFacingDirection = false;
        IsMoveCharging = false;
        GravityModifier = 1.0f;
        // Clears the falling flag and restores gravity and facing, and the release state sets them
        // again on entry.
        animator.SetBool(LordeNorPlayerMachineWithStates.IS_FALLING, false);

        foreach(var fx in FX_ChargeMoveIsChargingFX)
        {
            fx.Stop();
        }
    }

    protected void PrimaryInAirNeutralHold_EnterState()
    {
        controller.IsLockFacingDirection = true;
        // The release uses gravity 0.8 and lasts 0.2 seconds before falling.
        GravityModifier = 0.8f;
        IsMoveCharging = false;
        animator.SetBool(LordeNorPlayerMachineWithStates.IS_FALLING, true);

    }

    protected void PrimaryInAirNeutralHold_SuperUpdate()
    {
        if(TimeIntoState > 0.2f)
		{
			currentState = PlayerStates.Fall;
		}
    }

	protected void PrimaryInAirNeutralHold_ExitState()
	{
        GravityModifier = 1.0f;
        controller.IsLockFacingDirection = false;
        animator.SetBool(LordeNorPlayerMachineWithStates.IS_FALLING, false);
        ResetToDefaultCharacter();

        // Starts the primary cooldown, as the other charge exits do.
        LastPrimaryButtonDownTime = Time.time;
        
        if(playerinputcontroller != null)
        {
            IsActivatePrimaryChargeController(false);
        }
	}
    #endregion

	#endregion

	#region Base Overrides

	override public void CleanupMoveOnCancell()
	{
		// Turns off the sword trail and the charged fire effect before the base cleanup runs.
		AnimationEvents.TurnOffSwordTrail();
		AnimationEvents.FX_TurnOffChargeFireSword();
		base.CleanupMoveOnCancell();
	}

	public void DoRegularFireThrow()
	{
		currentState = PlayerStates.AltNeutralTap;
		
    }

	public void DoRegularFireThrowInAir()
	{
		currentState = PlayerStates.AltInAirNeutralTap;
    }
    #region AltNeutralTap
    protected void AltNeutralTap_EnterState()
	{
		controller.IsLockFacingDirection = true;
		animator.SetTrigger(ACTION_ALTFIRETHROW);
		
        
        // Takes a projectile from the character's object pool by key and places it at the spawn
        // point, then launches it toward controller.right or controller.left depending on facing.
        projObj = gameCharacterScript.ObjectPool.GetObjectForType("PromethiusFireThrow", false);
        projObj.transform.position = SimpleShootSpawnLoc.transform.position;

        projectile = projObj.GetComponent<LordeNorProjectile>();

        if(facingRight == true)
        {
            projectile.LaunchProjectile(gameCharacterScript, SimpleShootSpawnLoc.transform.position, controller.right);
        }
        else
        {
            projectile.LaunchProjectile(gameCharacterScript, SimpleShootSpawnLoc.transform.position, controller.left);
        }

        // The cooldown is stamped on entry, so the alt check stays blocked while the throw plays.
        LastAltButtonDownTime = Time.time;
		// An airborne throw sets the falling animator flag so the fall animation shows.
		if(!IsCharacterGrounded())
		{
			animator.SetBool(LordeNorPlayerMachineWithStates.IS_FALLING, true);
		}
    }
    
	override protected void AltNeutralTap_SuperUpdate()
    {
		// After 0.75 seconds the state goes to Idle, even when airborne. Until then, drag applies
		// on the ground and regular fall physics in the air.
		if(TimeIntoState > 0.75f)
        {
			currentState = PlayerStates.Idle;
        }
		if(IsCharacterGrounded())
		{
			ActionIdleCharacterHighDragX();
		}
		else
		{
			ActionFallRegularSuperUpdate(false);
		}
    }

    protected void AltNeutralTap_ExitState()
	{
		controller.IsLockFacingDirection = false;
	}
	#endregion

    #region AltInAirNeutralTap
    protected void AltInAirNeutralTap_EnterState()
	{
		controller.IsLockFacingDirection = true;
		animator.SetTrigger(ACTION_ALTFIRETHROWINAIR);
        
        // Same pooled launch as the ground throw, but with gravity 0.7 and the falling flag always
        // set.
        projObj = gameCharacterScript.ObjectPool.GetObjectForType("PromethiusFireThrow", false);
        projObj.transform.position = SimpleShootSpawnLoc.transform.position;

        projectile = projObj.GetComponent<LordeNorProjectile>();

        LastAltButtonDownTime = Time.time;

        if(facingRight == true)
        {
            projectile.LaunchProjectile(gameCharacterScript, SimpleShootSpawnLoc.transform.position, controller.right);
        }
        else
        {
            projectile.LaunchProjectile(gameCharacterScript, SimpleShootSpawnLoc.transform.position, controller.left);
        }

        GravityModifier = 0.7f;
        animator.SetBool(LordeNorPlayerMachineWithStates.IS_FALLING, true);
    }
    
	protected override void AltInAirNeutralTap_SuperUpdate()
    {		
		// After 0.65 seconds the state ends in Idle or Fall depending on ground contact. Fall
		// physics run on every update, including this last one.
		if(TimeIntoState > 0.65f)
        {
			if(IsCharacterGrounded())
			{
				currentState = PlayerStates.Idle;
			}
			else
			{
				currentState = PlayerStates.Fall;
			}
        }
		ActionFallRegularSuperUpdate(false);
			
    }
	

    protected void AltInAirNeutralTap_ExitState()
	{
		GravityModifier = 1.0f;
		controller.IsLockFacingDirection = false;
		// Stamped again on exit, so the alt cooldown counts from the end of the throw as well as
		// from its start.
		LastAltButtonDownTime = Time.time;
		
		if(playerinputcontroller != null)
		{
			IsActivateAltChargeController(false);
		}	
	}
	#endregion
	#region AltNeutralHold
	/// <summary>
	/// Entered from a held defense button, and the state keeps watching defense rather than alt.
	/// </summary>
	public void DoAltChargeup()
	{
		currentState = PlayerStates.AltNeutralHold;
    }
    protected void AltNeutralHold_EnterState()
	{
		controller.IsLockFacingDirection = true;
		animator.SetTrigger("ActionAltChargeup");
		IsMoveCharging = true;

        foreach(var fx in FX_PoweringUp)
        {
            fx.Play();
        }
    }

    protected void AltNeutralHold_SuperUpdate()
    {
        // High drag on both axes nearly freezes the character while charging.
        ActionIdleCharacterHighDragX();
		ActionCharacterHighDragY();
		// Holding past 0.5 seconds moves to EndDowntime, which grants the powerup. Releasing
		// earlier ends in Idle or Fall with no powerup.
		if(IsDefenseHold && TimeIntoState > 0.5f)
		{
			currentState = PlayerStates.AltNeutralHold_EndDowntime;
		}
		if(!IsDefenseHold)
		{
			if(IsCharacterGrounded())
			{
				currentState = PlayerStates.Idle;
			}
			else
			{
				currentState = PlayerStates.Fall;
			}
		}
    }

    protected void AltNeutralHold_ExitState()
	{
		controller.IsLockFacingDirection = false;
        GravityModifier = 1.0f;
        IsMoveCharging = false;

        foreach(var fx in FX_PoweringUp)
        {
            fx.Stop();
        }
	}

    protected void AltNeutralHold_EndDowntime_EnterState()
	{
		// Grants the powerup for 6 seconds, then stamps the defense cooldown and deactivates the
		// defense meter.
		ChargeupForTime(6.0f);
			
		LastDefenseButtonTime = Time.time;
		if(playerinputcontroller != null)
		{
			IsActivateDefenseChargeController(false);
		}
	}

    protected void AltNeutralHold_EndDowntime_SuperUpdate()
    {
		// Leaves on its first update, for Idle or Fall.
		if(IsCharacterGrounded())
		{
			currentState = PlayerStates.Idle;
		}
		else
		{
			currentState = PlayerStates.Fall;
		}	
    }

    protected void AltNeutralHold_EndDowntime_ExitState()
	{
		LastDefenseButtonTime = Time.time;
		if(playerinputcontroller != null)
		{
			IsActivateDefenseChargeController(false);
		}
    }

	/// <summary>
	/// Plays the powered-up effects and sets the speed, weight, knockback and jump powerup flags.
	/// Unity's Invoke then calls ChargeUpDone by name after the given number of seconds.
	/// </summary>
	public void ChargeupForTime(float Time)
    {
        foreach(var fx in FX_PoweredUp)
        {
            fx.Play();
        }

        IsSpeedPowerupOn = true;
        IsHighweightPowerupOn = true;
        IsKnockbackPowerupOn = true;
        IsJumpPowerupOn = true;

        Invoke("ChargeUpDone", Time);
    }

    /// <summary>
    /// Called through Invoke by its name string, so renaming it means updating the string in
    /// ChargeupForTime too. Stops the effects and clears all four powerup flags.
    /// </summary>
    public void ChargeUpDone()
    {
        foreach(var fx in FX_PoweredUp)
        {
            fx.Stop();
        }

        IsJumpPowerupOn = false;
        IsSpeedPowerupOn = false;
        IsHighweightPowerupOn = false;
        IsKnockbackPowerupOn = false;
    }
	#endregion

	#region DefenseFrontTiltTap
	public void DoDefenseMoveFrontTilt()
	{
		currentState = PlayerStates.DefenseFrontTiltTap;
    }
    protected void DefenseFrontTiltTap_EnterState()
	{
		// The roll is allowed in the air, where the falling flag is set so the fall animation
		// shows.
		if(!IsCharacterGrounded())
		{
			animator.SetBool(LordeNorPlayerMachineWithStates.IS_FALLING, true);
		}
		controller.IsLockFacingDirection = true;
		animator.SetTrigger(ACTION_GROUNDROLL);
        // Starts the move through MoveEnterState with two vectors, (70, 0) and (90, 0).
        MoveEnterState(false, true, new Vector2(70, 0), new Vector2(90,0));

        foreach(var renderer in renderers)
        {
            // Renderers drop to alpha 0.8 and the hurtbox turns off for the roll. The exit method
            // restores both.
            renderer.color = new Color(renderer.color.r, renderer.color.g, renderer.color.b, 0.8f);
        }

        foreach(var fx in FX_DefenseRoll)
        {
            fx.Play();
        }

        PlayerHurbox.TurnOffHurtbox();
    }

    protected void DefenseFrontTiltTap_SuperUpdate()
    {
		// The motion from entry runs undamped for 0.3 seconds, then low drag applies until 0.5s,
		// when the roll ends in Idle or Fall.
		if(TimeIntoState > 0.5f)
        {
			if(IsCharacterGrounded())
			{
				currentState = PlayerStates.Idle;
			}
			else
			{
				currentState = PlayerStates.Fall;
			}
		}
		else if(TimeIntoState > 0.3f)
		{
		    ActionIdleCharacterLowDragX();

		}
    }

    protected void DefenseFrontTiltTap_ExitState()
	{
        // Turning the hurtbox back on here means any exit from the roll, timed or not, makes the
        // character hittable again.
        PlayerHurbox.TurnOnHurtbox();
		controller.IsLockFacingDirection = false;
		animator.SetBool(LordeNorPlayerMachineWithStates.IS_FALLING, false);
		foreach(var renderer in renderers)
        {
            renderer.color = new Color(renderer.color.r, renderer.color.g, renderer.color.b, 1.0f);
        }
        LastDefenseButtonTime = Time.time;
		if(playerinputcontroller != null)
		{
			IsActivateDefenseChargeController(false);
		}
	}
	#endregion

	#region DefenseNeutralTap
	public void DoDefenseMoveNeutral()
	{
		currentState = PlayerStates.DefenseNeutralTap;
    }
    protected void DefenseNeutralTap_EnterState()
	{
        // The shield turns off the hurtbox and makes the character translucent for 0.4 seconds
        // under low drag. The exit method undoes both.
        PlayerHurbox.TurnOffHurtbox();
        controller.IsLockFacingDirection = true;

        animator.SetTrigger(ACITON_DefenseShield);
		if(!IsCharacterGrounded())
		{
			animator.SetBool(LordeNorPlayerMachineWithStates.IS_FALLING, true);
		}
		foreach(var renderer in renderers)
        {
            renderer.color = new Color(renderer.color.r, renderer.color.g, renderer.color.b, 0.8f);
        }
    }

    override protected void DefenseNeutralTap_SuperUpdate()
    {
		if(TimeIntoState > 0.4f)
        {
			if(IsCharacterGrounded())
			{
				currentState = PlayerStates.Idle;
			}
			else
			{
				currentState = PlayerStates.Fall;
			}	
        }
		else
		{
			ActionIdleCharacterLowDragX();
		}
    }

    protected void DefenseNeutralTap_ExitState()
	{
        PlayerHurbox.TurnOnHurtbox();
        controller.IsLockFacingDirection = false;
		animator.SetBool(LordeNorPlayerMachineWithStates.IS_FALLING, false);
		foreach(var renderer in renderers)
        {
            renderer.color = new Color(renderer.color.r, renderer.color.g, renderer.color.b, 1.0f);
        }

		// Starts the defense cooldown, as the roll does.
		LastDefenseButtonTime = Time.time;
		if(playerinputcontroller != null)
		{
			IsActivateDefenseChargeController(false);
		}
	}
	#endregion

	#region Jump Override
	public void DoGroundJump()
	{
		// Ground jumps go through a short startup state first, while air jumps skip it.
		currentState = PlayerStates.JumpFrontTiltTap_StartDowntime;
	}

	public void DoAirJump()
	{
		// Raises the air jump count before the state changes.
		CurrentNrInAirJumps++;
		animator.SetTrigger(ACTION_JUMP);
		currentState = PlayerStates.JumpFrontTiltTap;

		if(playerinputcontroller != null)
		{
			// The meter shows the share of air jumps left. With a maximum of 1, the first air jump
			// gives 1 - 1/1 = 0. With a maximum of 2, it gives 1 - 1/2 = 0.5.
			float itemChargeMeterPercent = 1 - ((float)CurrentNrInAirJumps / MaxNrInAirJumps);
			playerinputcontroller.JumpChargeController.ChangeChargeValueToTarget(itemChargeMeterPercent);		
		}
	}

    /// <summary>
    /// Does a single jump in air, without the double jump logic, also no animation startup.
    /// </summary>
    public void DoJumpNoStartup()
	{
		animator.SetTrigger(ACTION_JUMP);
		currentState = PlayerStates.JumpFrontTiltTap;
	}
    #region JumpFrontTiltTap_StartDowntime
    protected void JumpFrontTiltTap_StartDowntime_EnterState()
	{
		animator.SetTrigger(ACTION_JUMP);
		animator.SetBool(LordeNorPlayerMachineWithStates.IS_JUMPING, true);
    }

    override protected void JumpFrontTiltTap_StartDowntime_SuperUpdate()
    {
		// A wall the character faces can be grabbed during the startup, before the jump itself
		// begins.
		if(controller.IsAbleToGrabWall() && facingRight == controller.IsWallOnRight)
		{
			currentState = PlayerStates.WallHang;
			return;
		}
		ActionIdleCharacterLowDragX();
		// The startup lasts just over 0.03 seconds under low drag.
		if(TimeIntoState > 0.03f)
		{
			currentState = PlayerStates.JumpFrontTiltTap;
		}
    }

    protected void JumpFrontTiltTap_StartDowntime_ExitState()
	{
		animator.SetBool(LordeNorPlayerMachineWithStates.IS_JUMPING, false);
	}
	#endregion

    #region JumpFrontTiltTap
    protected void JumpFrontTiltTap_EnterState()
	{
        // With the jump powerup on, the height is multiplied by JumpHeightPowerupMultiplier. Only
        // the normal jump emits 2 particles from each jump and land effect.
        if (IsJumpPowerupOn)
        {
            ActionGeneralSingleJumpEnterState(JumpHeight * JumpHeightPowerupMultiplier);
        }
        else
        {
            ActionGeneralSingleJumpEnterState(JumpHeight);
            foreach(var fx in FX_JumpLandFX)
            {
                fx.Emit(2);
            }
        }

        animator.SetBool(LordeNorPlayerMachineWithStates.IS_JUMPING, true);


        // Plays jump audio only when a clip name is set.
        if (AudioToPlayOnJump != string.Empty)
        {
            AudioController.Play(AudioToPlayOnJump);
        }
    }

    override protected void JumpFrontTiltTap_SuperUpdate()
    {
        // The shared base single-jump update runs each frame, passing true.
        ActionGeneralSingleJumpSuperUpdate(true);
    }

    protected void JumpFrontTiltTap_ExitState()
	{
		ActionGeneralSingleJumpExitState();		
	}
	#endregion
    #endregion
    #endregion
}
