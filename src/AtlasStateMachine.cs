/*
 * Runs one playable character's state machine: each frame it reads button and stick input, picks
 * the next PlayerStates value, and runs hooks named after that state with the _EnterState,
 * _SuperUpdate and _ExitState suffixes. A grounded input check and an in-air input check route
 * taps and holds, in a fixed priority, to jumps, sword jabs, a charged sword move, an electric
 * ball throw, five bow shots and two defense moves. Most moves lock facing on entry, then unlock
 * it, restore gravity and call ResetToDefaultCharacter on exit. The exits of held moves stamp a
 * Last...Time field that the input checks read as a cooldown. Shot helpers take projectiles from
 * the character's object pool and launch them from ArrowSpawnLocation.
 */
using System;
using System.Collections.Generic;
using Anima2D;
using UnityEngine;

/*=================================================================================================*/

public class AtlasStateMachine : LordeNorPlayerMachineWithStates
{
    //Some useful references we need to the renderers.
    public SpriteFxRenderer generalFxRenderer;

    /// <summary>
    /// Every pooled arrow and electric ball is moved to this object's position and launched from
    /// that same position.
    /// </summary>
    public GameObject ArrowSpawnLocation;
    public GameObject DownArrowSpawnLocation;

    /// <summary>
    /// Counts air jumps since the character last touched ground or a grapple wall. DoAirJump raises
    /// it, DoEarlySuperUpdate sets it back to 0, and the in-air input check allows a jump only
    /// while it is below MaxNrInAirJumps.
    /// </summary>
    private int CurrentNrInAirJumps = 0;


    /// <summary>
    /// Both trails get Init and Deactivate in ResetPlayerMachineForSpecificPlayer, and Deactivate
    /// again whenever a move is cancelled or the character is reset to its default.
    /// </summary>
    public XftWeapon.XWeaponTrail xft_TrailFrontSword;
    public XftWeapon.XWeaponTrail xft_TrailRearSword;


    /// <summary>
    /// Also the divisor for the jump charge meter target in DoAirJump; with the default of 1, the
    /// first air jump drives the meter target to 0. With 0, the in-air check never allows an air
    /// jump, because the count can never be below 0.
    /// </summary>
    public int MaxNrInAirJumps = 1;
    /// <summary>
    /// Scales the upward nudge that Fall_SuperUpdate adds while the stick is pushed up; a larger
    /// value slows the descent more.
    /// </summary>
    public float AirHoverDampenAmount = 0.1f;

    /// <summary>
    /// Seconds of holding before MoveChargedAmount reaches 1 in the grounded primary charge; the
    /// same value delays the fully charged particles.
    /// </summary>
    [HideInInspector]
    public float TimeUntilMaxPrimaryChargeOnGround = 0.7f;
    [HideInInspector]
    public float TimeUntilMaxPrimaryChargeInAir = 0.7f;


    private float WeaponTrailFadeTime = 0.5f;

    /// <summary>
    /// Seconds for MoveChargedAmount to climb from 0 to 1 while the bow is pulled; at 0.25 s into a
    /// pull with 0.5 s the charge is 0.5. Also the delay before the fully charged bow particles.
    /// </summary>
    private float ChargeBowTime = 0.5f;

    /// <summary>
    /// Particle lists are filled in the inspector and played, emitted or stopped by the state
    /// hooks; an empty list means that effect simply does not appear.
    /// </summary>
    public List<ParticleSystem> FX_JumpLandFX = new List<ParticleSystem>();
    public List<ParticleSystem> FX_RunChangeDirection = new List<ParticleSystem>();

    public List<ParticleSystem> FX_ChargeMoveIsChargingFX = new List<ParticleSystem>();
    public List<ParticleSystem> FX_ChargeMoveIsFullyCharged = new List<ParticleSystem>();
    public List<ParticleSystem> FX_ChargeBowIsChargingFX = new List<ParticleSystem>();
    public List<ParticleSystem> FX_ChargeBowIsFullyChargedFX = new List<ParticleSystem>();
    public List<ParticleSystem> FX_MoveFlyingThroughAir = new List<ParticleSystem>();
    public List<ParticleSystem> FX_UpRecover = new List<ParticleSystem>();

    /// <summary>
    /// The ACTION_ strings that hooks below pass to animator.SetTrigger must match trigger names in
    /// the character's animator controller, or the matching animation does not start.
    /// </summary>
    public static string ANIM_SHIELD_REGEN = "ShieldRegeneration";

    public static string ACTION_QUICKJAB = "ActionQuickJab";

    public static string ACTION_BOWSHOOT = "ActionBasicBowShoot";
    public static string ACTION_UPBOWSHOOT = "ActionUpBowShoot";

    public static string ACTION_BOWSHOOTINAIR = "ActionBowShootInAir";
    public static string ACTION_UPBOWSHOOTINAIR = "ActionUpBowShootInAir";
    public static string ACTION_DOWNBOWSHOOTINAIR = "ActionDownBowShootInAir";

    public static string ACTION_INAIRQUICKJAB = "ActionInAirQuickJab";

    public static string ACTION_QUICKBLOCK = "ActionQuickBlock";
    public static string ACTION_DEFENSEQUICKMOVE = "ActionQuickMove";

    public static string ACTION_BASICBOWDOWN = "BasicBowShootDown";

    public static string ACTION_PRIMARYUP = "ActionUpTap";
    public static string ACTION_PRIMARYDOWN = "ActionDownTap";

    public static string ACTION_INAIR_PRIMARYUP = "ActionInAirUpTap";
    public static string ACTION_INAIR_PRIMARYDOWN = "ActionInAirDownTap";

    public static string ACTION_HOLDBLOCK = "ActionHoldBlock";

    /// <summary>
    /// Trigger set when the grounded primary charge begins in
    /// PrimaryNeutralHold_StartDowntime_EnterState.
    /// </summary>
    public static string ACTION_PRIMARYGROUNDCHARGE = "ActionPrimaryChargeGround";
    public static string ACTION_PRIMARYINAIRCHARGE = "ActionPrimaryChargeInAir";

    /// <summary>
    /// Movement passed to MoveEnterState when the in-air electric ball throw starts.
    /// </summary>
    private Vector2 ElectricBallthrowMove = new Vector2(0, 80);

    /// <summary>
    /// Handle to the charging sound from AudioController.Play, kept so
    /// PrimaryNeutralHold_StartDowntime_ExitState can stop it. It stays null until the first
    /// grounded charge, and the exit hook checks for that.
    /// </summary>
    private AudioObject audioChargeI;

    //RPC strings.
    private static string SHOOT_PRIMARY_RPC = "ShootPrimaryClientRPC";


    //What to spawn when we shot. 
    LordeNorProjectile projectile;
    /// <summary>
    /// projObj and projectile are scratch slots that every shot helper overwrites; after a shot
    /// they refer only to the object just launched.
    /// </summary>
    GameObject projObj;



    /// <summary>
    /// Minimum pull time before a released Alt fires. A release before 0.1 s does not cancel: the
    /// pull keeps running, and the shot fires on the first frame after 0.1 s because the button is
    /// already up.
    /// </summary>
    private float TimeToPullBow = 0.1f;


    /*=============================================================================================*/
    public override void ResetPlayerMachineForSpecificPlayer()
    {
        // Each trail is optional in the inspector, so each is checked on its own. Init runs before
        // Deactivate so a trail starts from an initialised but inactive state.
        if (xft_TrailFrontSword != null)
        {
            xft_TrailFrontSword.Init();
            xft_TrailFrontSword.Deactivate();
        }

        if (xft_TrailRearSword != null)
        {
            xft_TrailRearSword.Init();
            xft_TrailRearSword.Deactivate();
        }
    }
    /*=============================================================================================*/
    protected override void Awake()
    {
        // Adds nothing beyond the base Awake.
        base.Awake();
    }

    /*=============================================================================================*/
    /* Checks for any input other than the Dpad and Shield buttons.
		 * 
		 * This will check for all normal attack inputs.
		 */
    /*=============================================================================================*/
    public override void CheckAllRightDPadInputForStateChange_Grounded()
    {
        // The checks run in priority order and every chosen branch returns, so at most one move is
        // picked per frame: primary tap, then primary hold, bow, defense and finally jump.
        if (currentInput.IsPrimaryTapped)
        {

            // The stick's vertical axis picks the variant with a 0.5 dead zone: y = 0.7 gives the
            // up tap, y = -0.7 the down tap, and y = 0.3 or -0.3 the forward jab.
            if (currentInput.MoveInput.y > 0.5f)
            {
                DoUpPrimaryTap();
            }

            else if (currentInput.MoveInput.y < -0.5f)
            {
                DoDownPrimaryTap();
            }

            else
            {
                DoPrimaryQuickSwordJab();
            }

            return;

        }


        // Cooldown gate: exit hooks stamp the Last...Time fields with Time.time. For example, with
        // a downtime of 0.5 s and a stamp at 10.0 s, a held primary is ignored until Time.time
        // passes 10.5 s. The bow and defense checks below follow the same pattern.
        if (LastPrimaryButtonDownTime + PrimaryButtonDowntime < Time.time)
        {
            if (IsPrimaryHold)
            {
                DoPrimaryChargeAttack();
                return;
            }
        }

        //Bow
        if (LastAltButtonDownTime + AltButtonDowntime < Time.time)
        {
            // A held or a tapped Alt both start a bow pull. Only an up variant exists on the
            // ground, so a downward stick falls through to the regular shot.
            if (IsAltHold || currentInput.IsAltTapped)
            {
                if (currentInput.MoveInput.y > 0.5f)
                {
                    DoUpBowShoot();
                }

                else
                {
                    DoRegularBowShoot();
                }

                return;
            }
        }

        // The tap is checked before the hold, so a frame that reports both gives the quick block.
        if (LastDefenseButtonTime + DefenseButtonDowntime < Time.time)
        {
            if (currentInput.IsDefenseTapped)
            {
                DoDefenseQuickBlock();
                return;
            }


            if (currentInput.IsDefenseHold)
            {
                DoDefenseHoldBlock();
                return;
            }
        }

        // A tap and a held jump both start the same ground jump, so in any state that runs this
        // check a jump button still held on landing starts another jump as soon as the character
        // is grounded.
        if (currentInput.IsJumpTapped)
        {
            DoGroundJump();
            return;
        }
        else
        {
            if (IsJumpHold)
            {
                DoGroundJump();
                return;
            }
        }

    }


    /*=============================================================================================*/

    public override void CheckAllRightDPadInputForStateChange_InAir()
    {
        // An in-air tap or hold returns at once, so the checks below do not overwrite its state.
        if (currentInput.IsPrimaryTapped)
        {
            DoInAirPrimaryQuickSwordJab();
            return;
        }
        else
        {
            // In the air the stick is not read for primary: any tap gives the forward air jab, and
            // a hold past the primary cooldown throws the electric ball.
            if (LastPrimaryButtonDownTime + PrimaryButtonDowntime < Time.time)
            {
                if (currentInput.IsPrimaryHold)
                {
                    DoInAirPrimaryHold();
                    return;
                }

            }
        }

        if (LastAltButtonDownTime + AltButtonDowntime < Time.time)
        {

            if (IsAltHold || currentInput.IsAltTapped)
            {

                // Unlike the grounded check, the air bow has three variants: y above 0.5 aims up,
                // below -0.5 aims down, and anything between fires level.
                if (currentInput.MoveInput.y > 0.5f)
                {
                    DoAIrUpBowShoot();
                }
                else if (currentInput.MoveInput.y < -0.5f)
                {
                    DoAIrDownBowShoot();
                }
                else
                {
                    DoAIrBowShoot();
                }

                return;
            }
        }

        if (LastDefenseButtonTime + DefenseButtonDowntime < Time.time)
        {
            if (currentInput.IsDefenseTapped)
            {
                DoDefenseQuickBlock();
                return;
            }


            if (currentInput.IsDefenseHold)
            {
                DoDefenseHoldBlock();
                return;
            }
        }

        // Air jumps need budget left. With MaxNrInAirJumps at 1 and one air jump already used, the
        // count is 1, both checks fail, and the jump input does nothing until DoEarlySuperUpdate
        // resets the count.
        if (currentInput.IsJumpTapped && CurrentNrInAirJumps < MaxNrInAirJumps)
        {
            DoAirJump();
            return;
        }
        else
        {
            if (IsJumpHold && CurrentNrInAirJumps < MaxNrInAirJumps)
            {
                DoAirJump();
                return;
            }
        }

    }


    /*=============================================================================================*/
    //What happens in all the states before any state transitions.
    /* Resets the in-air jump count when the character is grounded or clamped to a wall.
	 */
    /*=============================================================================================*/
    protected override void DoEarlySuperUpdate()
    {
        base.DoEarlySuperUpdate();

        // This runs before every state's transitions, so touching ground or clamping to a grapple
        // wall restores the full air-jump budget and switches back on the jump charge meter that
        // DoAirJump drains.
        if (IsCharacterGrounded() || controller.isClampToGrappleWall)
        {
            CurrentNrInAirJumps = 0;

            if (playerinputcontroller != null)
            {
                IsActivateJumpChargeController(true);
            }
        }

    }


    /*=============================================================================================*/
    /* After all state logic has run and transitioned, we need to adjust values.
	 * 
	 * We probably won't need anything here.
	 */
    /*=============================================================================================*/
    protected override void DoLateSuperUpdate()
    {
        base.DoLateSuperUpdate();
    }


    /*=============================================================================================*/
    /* Run Functions
     */
    /*=============================================================================================*/
    protected override void Run_EnterState()
    {
        // Entering Run clears the record of which player last dealt damage to this character.
        gameCharacterScript.lastPlayerToDealMeDamage = null;

        //=====================================================
        //Play a particle when we move to indicate dust
        foreach (ParticleSystem ps in FX_RunChangeDirection)
        {
            // The dust particles keep playing for the whole run and are stopped in Run_ExitState.
            ps.Play();
        }

    }





    /* Steps that must happen in every Update Loop of Run.
     */
    protected override void Run_SuperUpdate()
    {
        //Set the state to transition to if we are not grounded.
        if ( controller.IsAbleToGrabWall() && facingRight == controller.IsWallOnRight)
        {
            // Wall checks come first: the character hangs only when a grabbable wall is on the
            // side it faces, for example facing right with the wall on the right. A wall behind
            // the character is ignored.
            currentState = PlayerStates.WallHang;
            return;
        }

        if (!IsCharacterGrounded())
        {
            currentState = PlayerStates.Fall;
            return;
        }

        // Input is checked after the wall and ground checks and may set currentState to a move;
        // the block below is written so it does not overwrite that choice.
        CheckAllRightDPadInputForStateChange_Grounded();



        //If the player is trying to more in the same direction of the character, just run.
        if (currentInput.MoveInput.x != 0 && ((currentInput.MoveInput.x > 0) == facingRight))
        {
            // The character runs only when the stick has an x component pointing the way it faces;
            // x = 0, or a sign opposite to the facing, goes to the else branch.
            ActionMoveCharacterX();
        }
        else if (currentState == PlayerStates.Run)
        {
            // The Run check keeps a move chosen by the input check from being replaced by Idle;
            // only a state that is still Run drops to Idle.
            currentState = PlayerStates.Idle;
            return;
        }

    }

    /*=============================================================================================*/
    /* Steps that must happen when we leave the Run state.
     */
    /*=============================================================================================*/
    protected void Run_ExitState()
    {

        //=====================================================
        //Stop the particles that indicate dust moving
        foreach (ParticleSystem ps in FX_RunChangeDirection)
        {
            ps.Stop();
        }

    }

    /*=============================================================================================*/
    //Fall: The movenent done after the character has left the ground.
    /*=============================================================================================*/
    protected override void Fall_EnterState()
    {
        // The falling flag stays set for the whole fall and is cleared in Fall_ExitState.
        animator.SetBool(IS_FALLING, true);
    }

    /*=============================================================================================*/
    //Fall_SuperUpdate
    /* 
	 *  The conditions to transition to other normal states are checked.
	 */
    /*=============================================================================================*/
    protected override void Fall_SuperUpdate()
    {
        //Set the state to transition to if we are not grounded.
        if (controller.IsAbleToGrabWall() && facingRight == controller.IsWallOnRight)
        {
            currentState = PlayerStates.WallHang;
            return;
        }

        // moveDirection is split into a sideways part, from Math3d.ProjectVectorOnPlane with
        // controller.up, and the remaining up part. Horizontal steering can then change without
        // touching vertical speed, and the two parts are added back together below.
        Vector2 currentSideMove = Math3d.ProjectVectorOnPlane(controller.up, moveDirection);
        Vector2 currentUpMove = moveDirection - currentSideMove;

        if (IsCharacterGrounded())
        {


            // On landing, a sideways part of exactly 0 gives Idle and any other value gives Run,
            // chosen before any air steering is applied this frame.
            if (currentSideMove.x == 0)
            {
                currentState = PlayerStates.Idle;
                return;
            }
            else
            {
                currentState = PlayerStates.Run;
                return;
            }
        }


        // The speed powerup scales the air steering target; for example RunSpeed 10 with a
        // multiplier of 1.5 aims at 15.
        float adjustedRunSpeed = RunSpeed;
        if (IsSpeedPowerupOn)
        {
            adjustedRunSpeed = adjustedRunSpeed * SpeedPowerupMultiplier;
        }

        CurrentFallHelper.x = currentInput.MoveInput.x;
        // Only downward stick input adds to the vertical target: y = -0.8 gives -0.1, and any
        // upward y gives 0 here because upward input is handled by the hover block below.
        CurrentFallHelper.y = Mathf.Min(0, currentInput.MoveInput.y / 8);

        // MoveTowards limits the sideways change in one frame to InAirHorizontalAcceleration times
        // the controller's delta time, so air control builds up gradually instead of snapping to
        // the target speed.
        currentSideMove = Vector2.MoveTowards(currentSideMove, CurrentFallHelper * adjustedRunSpeed, InAirHorizontalAcceleration * controller.deltaTime);

        moveDirection = currentSideMove + currentUpMove;

        //Mid-Air Hovering       
        if (currentInput.MoveInput.y > 0.03f)
        {
            // Hover: the vertical speed is stepped toward -GravitySpeed, then one minus that
            // stepped value, scaled by AirHoverDampenAmount, is added back. For example, with y =
            // -5, GravitySpeed 20 and a step of 1, the stepped value is -6 and y becomes -5 + 7 ×
            // 0.1 = -4.3.
            float goFromPresentToMax = Mathf.MoveTowards(moveDirection.y, -GravitySpeed, GravityAcceleration * currentInput.deltaTime);

            moveDirection.y += (1 - goFromPresentToMax) * AirHoverDampenAmount;
        }


        // Air input is checked last, so an attack, shot, block or air jump chosen here replaces
        // the state for this frame; only the wall and landing branches return before reaching it.
        CheckAllRightDPadInputForStateChange_InAir();
    }

    /*=============================================================================================*/
    //Fall_ExitState
    /* We just reset values, nothing happens that requires considerable logic.
    */
    /*=============================================================================================*/
    protected override void Fall_ExitState()
    {
        // Clears any pending jump trigger so a trigger set during the fall cannot fire after it
        // ends.
        animator.ResetTrigger(ACTION_JUMP);
        animator.SetBool(IS_FALLING, false);
    }






    /*=============================================================================================*/
    /* Jump Logic
	 */
    /*=============================================================================================*/
    /* We need to choose from the different types of Jump based on the input that was inserted from
	 * 
	 * the player inputs. Note that where the decisions are made on which jump to perform is not 
	 * 
	 * in the full state execution. They are all in SuperUpdate. This is because we need to be 
	 * 
	 * able to transition consistently and update values for the next state.
	 * 
	 */

    public void DoGroundJump()
    {
        // Ground jumps pass through the short startup state first; air jumps go straight to
        // JumpFrontTiltTap.
        currentState = PlayerStates.JumpFrontTiltTap_StartDowntime;
    }

    /*=============================================================================================*/
    public void DoAirJump()
    {
        // The count rises before the meter target is worked out. With MaxNrInAirJumps 2 the first
        // air jump gives 1 - 1/2 = 0.5 and the second gives 1 - 2/2 = 0.
        CurrentNrInAirJumps++;

        animator.SetTrigger(ACTION_JUMP);
        currentState = PlayerStates.JumpFrontTiltTap;

        if (playerinputcontroller != null)
        {
            // The float cast keeps this from being integer division, which would give 1/2 = 0 and
            // so a target of 1 after the first of two jumps.
            float goal = 1 - ((float)CurrentNrInAirJumps / MaxNrInAirJumps);

            playerinputcontroller.JumpChargeController.ChangeChargeValueToTarget(goal);
        }
    }

    /// <summary>
    /// Jumps straight into the airborne jump state, with no startup and no use of the air-jump
    /// budget.
    /// </summary>
    public void DoJumpNoStartup()
    {
        animator.SetTrigger(ACTION_JUMP);
        currentState = PlayerStates.JumpFrontTiltTap;
    }

    /*=============================================================================================*/
    /* Tap Jump Startup
     * 
	 * This is the "Squat/Startup" time before you begin your jump (decreasing latency from player to character). 
	 */
    /*=============================================================================================*/
    protected void JumpFrontTiltTap_StartDowntime_EnterState()
    {
        // The trigger is set here at the start of the squat, so the jump animation begins before
        // the jump itself.
        animator.SetTrigger(ACTION_JUMP);
        animator.SetBool(IS_JUMPING, true);
    }

    /*=============================================================================================*/
    //Your super update Loop.
    /* Just let the downtime complete, slowing your horizontal motion.
     */
    /*=============================================================================================*/
    protected override void JumpFrontTiltTap_StartDowntime_SuperUpdate()
    {

        ActionIdleCharacterLowDragX();

        // The startup lasts just over 0.03 s; until then ActionIdleCharacterLowDragX runs every
        // frame, slowing horizontal motion.
        if (TimeIntoState > 0.03f)
            currentState = PlayerStates.JumpFrontTiltTap;
    }

    /*=============================================================================================*/
    protected void JumpFrontTiltTap_StartDowntime_ExitState()
    {
        animator.SetBool(IS_JUMPING, false);
    }

    /*=============================================================================================*/
    /* Our JumpFrontTiltTap State Enter State
     * 
     * Setup intial values so PreUpdate, Update can work properly.
     */
    /*=============================================================================================*/
    protected void JumpFrontTiltTap_EnterState()
    {
        // Hands JumpHeight to the shared single-jump setup; the update and exit hooks below use
        // the matching shared helpers.
        ActionGeneralSingleJumpEnterState(JumpHeight);

        animator.SetBool(IS_JUMPING, true);

        //Play the particles when we hit button
        foreach (ParticleSystem ps in FX_JumpLandFX)
        {
            // Emits two particles from each system as a one-off burst, instead of starting a
            // looping effect.
            ps.Emit(2);
        }


    }


    /*=============================================================================================*/
    protected override void JumpFrontTiltTap_SuperUpdate()
    {
        ActionGeneralSingleJumpSuperUpdate(true);
    }

    /*=============================================================================================*/
    /* Finish off the jump.
	 */
    /*=============================================================================================*/
    protected void JumpFrontTiltTap_ExitState()
    {
        ActionGeneralSingleJumpExitState();
    }


    /*=============================================================================================*/
    /*=============================================================================================*/
    /*  Primary
     */
    /*=============================================================================================*/
    /*=============================================================================================*/
    public void DoPrimaryQuickSwordJab()
    {
        // The Do... methods only assign currentState; the matching _EnterState hook does the
        // setup.
        currentState = PlayerStates.PrimaryFrontTiltTap;
    }

    public void DoUpPrimaryTap()
    {
        currentState = PlayerStates.PrimaryUpTap;
    }

    public void DoDownPrimaryTap()
    {
        currentState = PlayerStates.PrimaryDownTap;
    }

    /*=============================================================================================*/
    protected void PrimaryFrontTiltTap_EnterState()
    {
        // Facing stays locked for the swing and is unlocked in PrimaryFrontTiltTap_ExitState; the
        // other moves that lock facing on entry likewise unlock it on exit.
        controller.IsLockFacingDirection = true;

        animator.SetTrigger(ACTION_QUICKJAB);
        // Opens the combo window with the same value 3 that PrimaryFrontTiltTap_SuperUpdate passes
        // to ComboPotentialPressedIsGood.
        UpdateComboPotentialInEarlyUpdate(3);

    }

    /*=============================================================================================*/
    protected void PrimaryFrontTiltTap_SuperUpdate()
    {
        // A further tap inside the combo window is buffered: the flag and the press time are
        // stored, and no new jab starts at once.
        if (currentInput.IsPrimaryTapped && ComboPotentialPressedIsGood(3))
        {
            NextComboStartedInState = true;
            TimeButtonPressedToStartComboInstate = Time.time;
        }

        // With a buffered tap the jab ends at 0.2 s instead of 0.4 s and goes to Idle, even when
        // airborne.
        if (NextComboStartedInState && TimeIntoState > 0.2f)
        {
            currentState = PlayerStates.Idle;
            return;
        }

        // Without a buffered tap the jab lasts 0.4 s and then picks Idle or Fall by ground
        // contact; until then high drag slows horizontal motion.
        if (TimeIntoState > 0.4f)
        {
            if (IsCharacterGrounded())
            {
                currentState = PlayerStates.Idle;
                return;
            }


            else
            {
                currentState = PlayerStates.Fall;
                return;
            }


        }
        else
        {
            ActionIdleCharacterHighDragX();
        }

    }

    /*=============================================================================================*/
    protected void PrimaryFrontTiltTap_ExitState()
    {
        // Clears the buffered flag so the next state does not start with a stale combo press.
        NextComboStartedInState = false;
        UpdateLastComboInLateUpdate();

        controller.IsLockFacingDirection = false;
        ResetToDefaultCharacter();
    }

    /*=============================================================================================*/
    protected void PrimaryUpTap_EnterState()
    {
        controller.IsLockFacingDirection = true;

        animator.SetTrigger(ACTION_PRIMARYUP);
    }

    /*=============================================================================================*/
    protected void PrimaryUpTap_SuperUpdate()
    {
        // The up tap lasts 0.35 s under high drag, then picks Idle or Fall by ground contact.
        if (TimeIntoState > 0.35f)
        {
            if (IsCharacterGrounded())
            {
                currentState = PlayerStates.Idle;
                return;
            }


            else
            {
                currentState = PlayerStates.Fall;
                return;
            }
        }
        else
        {
            ActionIdleCharacterHighDragX();
        }

    }

    /*=============================================================================================*/
    protected void PrimaryUpTap_ExitState()
    {
        controller.IsLockFacingDirection = false;

        ResetToDefaultCharacter();
    }



    /*=============================================================================================*/
    protected void PrimaryDownTap_EnterState()
    {
        controller.IsLockFacingDirection = true;
        animator.SetTrigger(ACTION_PRIMARYDOWN);
    }

    /*=============================================================================================*/
    protected void PrimaryDownTap_SuperUpdate()
    {
        // The down tap uses the same 0.35 s timing and ground check as the up tap.
        if (TimeIntoState > 0.35f)
        {
            if (IsCharacterGrounded())
            {
                currentState = PlayerStates.Idle;
                return;
            }


            else
            {
                currentState = PlayerStates.Fall;
                return;
            }
        }
        else
        {
            ActionIdleCharacterHighDragX();
        }

    }

    /*=============================================================================================*/
    protected void PrimaryDownTap_ExitState()
    {
        controller.IsLockFacingDirection = false;

        ResetToDefaultCharacter();
    }




    /*=============================================================================================*/
    public void DoPrimaryChargeAttack()
    {
        currentState = PlayerStates.PrimaryNeutralHold_StartDowntime;
    }


    /*=============================================================================================*/
    /* StartDowntime InNeturalUp
	 */
    /*=============================================================================================*/
    protected void PrimaryNeutralHold_StartDowntime_EnterState()
    {
        controller.IsLockFacingDirection = true;
        animator.SetTrigger(ACTION_PRIMARYGROUNDCHARGE);
        // Marks the move as charging; the charge itself restarts at 0 two lines below and rises in
        // the update hook.
        IsMoveCharging = true;


        // The handle is stored so the exit hook can stop the sound, whichever state comes next.
        audioChargeI = AudioController.Play("AT_ChargingPrimary");
        MoveChargedAmount = 0;

        //=====================================================
        //Play the particles that indicate charging
        foreach (ParticleSystem ps in FX_ChargeMoveIsChargingFX)
        {
            ps.Play();
        }

        // The fully charged particles are scheduled after TimeUntilMaxPrimaryChargeOnGround
        // seconds, the same time MoveChargedAmount needs to reach 1.
        PlayChargedAnimationInXSeconds(FX_ChargeMoveIsFullyCharged, FX_ChargeMoveIsChargingFX, TimeUntilMaxPrimaryChargeOnGround);
    }

    /*=============================================================================================*/
    /* PrimaryNeutralHold_SuperUpdate
     * 
	 *  If you let go of Primary after the minimum downtime, we will move to the next state.
	 */
    /*=============================================================================================*/
    protected override void PrimaryNeutralHold_StartDowntime_SuperUpdate()
    {
        // The charge grows linearly and caps at 1: at 0.35 s with 0.7 s to full it is 0.5, and any
        // time past 0.7 s gives 1.
        MoveChargedAmount = Mathf.Min(TimeIntoState / TimeUntilMaxPrimaryChargeOnGround, 1.0f);

        // A release before 0.1 s keeps the charge running until that point, so even a very quick
        // release gives a small nonzero charge.
        if (IsPrimaryHold == false && TimeIntoState > 0.1f)
        {

            currentState = PlayerStates.PrimaryNeutralHold;
        }

        ActionIdleCharacterHighDragX();
    }

    /*=============================================================================================*/
    protected void PrimaryNeutralHold_StartDowntime_ExitState()
    {
        // Every way out of the charge goes through this hook, so the sound, charging flag, facing
        // lock and charging particles are cleaned up whichever state comes next.
        CancelAnimation();

        //This should happen whenever we cancel move
        if (audioChargeI != null)
        {
            audioChargeI.Stop();
        }

        IsMoveCharging = false;
        controller.IsLockFacingDirection = false;

        //=====================================================
        //Stop the particles that indicate charging
        foreach (ParticleSystem ps in FX_ChargeMoveIsChargingFX)
        {
            ps.Stop();
        }
    }


    /*=============================================================================================*/
    protected void PrimaryNeutralHold_EnterState()
    {
        controller.IsLockFacingDirection = true;
    }

    /*=============================================================================================*/
    /* NeutralHold_SuperUpdate
     * 
	 * Ends with a clean transition to idle.
	 */
    /*=============================================================================================*/
    protected void PrimaryNeutralHold_SuperUpdate()
    {
        // The release lasts 1.15 s under high drag and then always goes to Idle, with no ground
        // check.
        if (TimeIntoState > 1.15f)
        {
            currentState = PlayerStates.Idle;
            return;
        }
        else
        {
            ActionIdleCharacterHighDragX();
        }
    }

    /*=============================================================================================*/
    protected void PrimaryNeutralHold_ExitState()
    {
        controller.IsLockFacingDirection = false;

        ResetToDefaultCharacter();

        // Stamping the time starts the primary cooldown read by both input checks.
        LastPrimaryButtonDownTime = Time.time;

        if (playerinputcontroller != null)
        {
            // Switches off the primary charge meter when an input controller is present.
            IsActivatePrimaryChargeController(false);
        }


    }





    /*=============================================================================================*/
    /* Transition States
    * 
	* PrimaryInAir quick jab
*/
    /*=============================================================================================*/

    /*=============================================================================================*/
    /*=============================================================================================*/
    public void DoInAirPrimaryQuickSwordJab()
    {
        currentState = PlayerStates.PrimaryInAirFrontTiltTap;
    }

    /*=============================================================================================*/
    /* Extension methods.
	 */
    /*=============================================================================================*/
    public void DoInAirPrimaryDownTap()
    {
        currentState = PlayerStates.PrimaryInAirDownTap;
    }

    /*=============================================================================================*/
    /* Extension methods.
     */
    /*=============================================================================================*/
    public void DoInAirPrimaryUpTap()
    {
        currentState = PlayerStates.PrimaryInAirUpTap;
    }

    /*=============================================================================================*/
    /* Extension methods.
	 */
    /*=============================================================================================*/
    public void DoInAirPrimaryHold()
    {
        currentState = PlayerStates.PrimaryInAirNeutralHold;
    }




    /*=============================================================================================*/
    /*  Primary InAir Tap
     */
    /*=============================================================================================*/
    private void ActionInAirTap_EnterState()
    {
        // Shared setup for the three in-air primary taps; each tap state adds only its own
        // animator trigger.
        controller.IsLockFacingDirection = true;
    }

    /*=============================================================================================*/
    /* ActionInAirTap_SuperUpdate
	 * 
	 * All controller logic here is handled before the state transition, and we simply transition the character
	 *  to the most appropriate state.
	 */
    /*=============================================================================================*/
    private void ActionInAirTap_SuperUpdate()
    {

        // Landing during an air attack sets ACTION_STOPMOVE and picks Idle when horizontal motion
        // is exactly 0, otherwise Run.
        if (IsCharacterGrounded())
        {
            animator.SetTrigger(ACTION_STOPMOVE);
            if (moveDirection.x == 0)
            {
                currentState = PlayerStates.Idle;
            }

            else
            {
                currentState = PlayerStates.Run;
            }

        }


        // While still airborne, an air attack ends after 0.5 s by going to Fall.
        if (TimeIntoState > 0.5f)
        {

            currentState = PlayerStates.Fall;
            return;
        }

    }

    /*=============================================================================================*/
    private void ActionInAirTap_ExitState()
    {
        controller.IsLockFacingDirection = false;

        // Gravity is set back to the default of 1 on the way out.
        GravityModifier = 1;

        ResetToDefaultCharacter();
    }



    /*=============================================================================================*/
    /* PrimaryInAir Quick Sword Jab Methods
	 * 
	 * The state that is transitioned to when we call DoInAirPrimaryQuickSwordJab.
	 */
    /*=============================================================================================*/
    protected void PrimaryInAirFrontTiltTap_EnterState()
    {
        // The three in-air tap states differ only in their trigger; their enter, update and exit
        // hooks all call the shared ActionInAirTap helpers.
        animator.SetTrigger(ACTION_INAIRQUICKJAB);

        ActionInAirTap_EnterState();
    }

    /*=============================================================================================*/
    protected void PrimaryInAirFrontTiltTap_SuperUpdate()
    {
        ActionInAirTap_SuperUpdate();
    }

    /*=============================================================================================*/
    protected void PrimaryInAirFrontTiltTap_ExitState()
    {
        ActionInAirTap_ExitState();
    }



    /*=============================================================================================*/
    /* PrimaryInAir UpTap Methods
*/
    /*=============================================================================================*/
    protected void PrimaryInAirUpTap_EnterState()
    {
        animator.SetTrigger(ACTION_INAIR_PRIMARYUP);

        ActionInAirTap_EnterState();
    }

    /*=============================================================================================*/
    protected void PrimaryInAirUpTap_SuperUpdate()
    {
        ActionInAirTap_SuperUpdate();
    }

    /*=============================================================================================*/
    protected void PrimaryInAirUpTap_ExitState()
    {
        ActionInAirTap_ExitState();
    }


    /*=============================================================================================*/
    /* PrimaryInAir DownTap Methods
*/
    /*=============================================================================================*/
    protected void PrimaryInAirDownTap_EnterState()
    {
        animator.SetTrigger(ACTION_INAIR_PRIMARYDOWN);

        ActionInAirTap_EnterState();
    }

    /*=============================================================================================*/
    protected void PrimaryInAirDownTap_SuperUpdate()
    {
        ActionInAirTap_SuperUpdate();
    }

    /*=============================================================================================*/
    protected void PrimaryInAirDownTap_ExitState()
    {
        ActionInAirTap_ExitState();
    }




    /*=============================================================================================*/
    /* PrimaryInAir Neutral Hold (electric ball throw)
*/
    /*=============================================================================================*/	
    protected void PrimaryInAirNeutralHold_EnterState()
    {
        animator.SetTrigger("ActionThrowElectricBall");

        // The movement starts with ElectricBallthrowMove, and the ball is spawned in the same
        // frame.
        MoveEnterState(false, true, ElectricBallthrowMove);

        DoElectricBallShot();

        controller.IsLockFacingDirection = true;
    }

    /*=============================================================================================*/
    protected void PrimaryInAirNeutralHold_SuperUpdate()
    {

        // For 0.2 s motion is left alone, then high drag applies, and at 0.4 s the state goes to
        // Fall. If the character has already landed, Fall_SuperUpdate then picks Idle or Run.
        if (TimeIntoState > 0.4f)
        {
            currentState = PlayerStates.Fall;
            return;
        }

        else if (TimeIntoState > 0.2f)
        {
            ActionIdleCharacterHighDragX();
        }
    }

    /*=============================================================================================*/
    protected void PrimaryInAirNeutralHold_ExitState()
    {
        controller.IsLockFacingDirection = false;
        // Stamping the time starts the primary cooldown, so holding primary again does not throw a
        // second ball at once.
        LastPrimaryButtonDownTime = Time.time;

        if (playerinputcontroller != null)
        {
            IsActivatePrimaryChargeController(false);
        }
        ResetToDefaultCharacter();
    }








    /*=============================================================================================*/
    /* Transition States
     * 
	 *	Our RegularShootAnArrow State and Our UpShootAnArrow State.
	 */
    /*=============================================================================================*/
    public void DoRegularBowShoot()
    {
        // Regular and up bow shots each go through a pull state before their release state.
        currentState = PlayerStates.AltNeutralHold_StartDowntime;
    }

    /*=============================================================================================*/
    /* Extension methods.
	 */
    /*=============================================================================================*/
    public void DoUpBowShoot()
    {
        currentState = PlayerStates.AltUpHold_StartDowntime;
    }




    /*=============================================================================================*/
    /*  ActionBowShootXStartDowntime Main
	 */
    /*=============================================================================================*/
    private void BowShootPullEnterState()
    {


        // Shared pull setup for all five bow variants. The charge restarts at 0, and
        // IsOnGroundAtStartOfMove records whether the pull began on the ground for the check in
        // BowShootPullSuperUpdate.
        IsMoveCharging = true;
        MoveChargedAmount = 0;
        IsOnGroundAtStartOfMove = IsCharacterGrounded();

        controller.IsLockFacingDirection = true;

        // Quarter gravity while pulling slows the fall for in-air shots; BowShootPullExitState
        // restores 1.
        GravityModifier = 0.25f;

        animator.SetBool(IS_FALLING, !IsCharacterGrounded());


        //=====================================================
        //Play the particles that indicate charging
        foreach (ParticleSystem ps in FX_ChargeBowIsChargingFX)
        {
            ps.Play();
        }

        // No charging list is passed here, unlike the primary charge; the bow charging particles
        // are stopped in BowShootPullExitState.
        PlayChargedAnimationInXSeconds(FX_ChargeBowIsFullyChargedFX, null, ChargeBowTime );
    }


    /*=============================================================================================*/
    /* BowShootPull SuperUpdate
     * 
     * Updates the charge amount while the bow is being pulled.
     */
    /*=============================================================================================*/
    private void BowShootPullSuperUpdate()
    {
        // The charge rises linearly and caps at 1; at 0.25 s into a 0.5 s pull it is 0.5.
        MoveChargedAmount = Mathf.Min(TimeIntoState / ChargeBowTime, 1.0f);

        // High drag applies while grounded and low drag while airborne.
        if (IsCharacterGrounded())
        {

            ActionIdleCharacterHighDragX();

        }
        else
        {
            ActionIdleCharacterLowDragX();
            // A pull that started on the ground and then left it is dropped to Idle; one that
            // began in the air keeps charging.
            if (IsOnGroundAtStartOfMove == true)
            {
                currentState = PlayerStates.Idle;
                return;
            }

        }








    }
    /*=============================================================================================*/
    private void BowShootPullExitState()
    {
        // Every way out of a pull runs through this helper, so the charging flag, falling flag,
        // facing lock, gravity and charging particles are reset whatever state comes next.
        CancelAnimation();

        IsMoveCharging = false;




        animator.SetBool(IS_FALLING, false);
        controller.IsLockFacingDirection = false;

        // Any next state other than the six release states means the arrow never fired, so the
        // animator gets ACTION_MOVECANCELLED.
        if (!currentState.Equals(PlayerStates.AltNeutralHold)  &&
              !currentState.Equals(PlayerStates.AltUpHold)   &&
              !currentState.Equals(PlayerStates.AltDownHold) &&
              !currentState.Equals(PlayerStates.AltInAirNeutralHold) &&
              !currentState.Equals(PlayerStates.AltInAirUpHold) &&
              !currentState.Equals(PlayerStates.AltInAirDownHold)
        )
        {

            //If we somehow cancelled the move before going to a valid state.
            animator.SetTrigger(ACTION_MOVECANCELLED);

        }

        //Restore default gravity
        GravityModifier = 1;

        //=====================================================
        //Stop the particles that indicate charging
        foreach (ParticleSystem ps in FX_ChargeBowIsChargingFX)
        {
            ps.Stop();
        }
    }

    /*=============================================================================================*/
    /*  ActionBowShootXNeutralHold Main
	 */
    /*=============================================================================================*/
    private void BowShootReleaseEnterState(Vector2 direction)
    {
        controller.IsLockFacingDirection = true;

        // Less charge adds more gravity: a charge of 0 gives 0.4, 0.5 gives 0.2, and 1 gives 0.
        float additionalUpGravity = 0.4f - (MoveChargedAmount * 0.4f);

        // Above 0.9 the full-charge projectile type is pooled instead of the standard arrow; at
        // 0.45 s into a 0.5 s pull the charge is exactly 0.9 and still fires the standard arrow.
        if (MoveChargedAmount > 0.9f)
        {
            // ComboCounter holds the stick direction read at release (2 up, 0 down, 1 otherwise)
            // and chooses the gravity pair: 2 passes -1 and 0.5, 0 passes 1 and 0.5, and any other
            // value passes 0.05 and 0.1.
            if (ComboCounter == 2)
            {
                DoArrowShotsFullCharge(MoveChargedAmount, true, direction, -1f, 0.5f, additionalUpGravity);
            }
            else if (ComboCounter == 0)
            {
                DoArrowShotsFullCharge(MoveChargedAmount, true, direction, 1f, 0.5f, additionalUpGravity);
            }
            else
            {
                DoArrowShotsFullCharge(MoveChargedAmount, true, direction, 0.05f, 0.1f, additionalUpGravity);
            }
        }
        else
        {
            if (ComboCounter == 2)
            {
                DoArrowShots(MoveChargedAmount, true, direction, -1f, 0.5f, additionalUpGravity);
            }
            else if (ComboCounter == 0)
            {
                DoArrowShots(MoveChargedAmount, true, direction, 1f, 0.5f, additionalUpGravity);
            }
            else
            {
                DoArrowShots(MoveChargedAmount, true, direction, 0.05f, 0.1f, additionalUpGravity);
            }



        }

        // Keeps the falling animation during an airborne release; BowShootReleaseExitState clears
        // it.
        if (!IsCharacterGrounded())
        {
            animator.SetBool(IS_FALLING, true);
        }
    }

    /*=============================================================================================*/
    /*  ActionBowShootXNeutralHold SuperUpdate
*/
    private void BowShootReleaseSuperUpdate()
    {
        // Each release state lasts 0.55 s, then picks Idle or Fall by ground contact.
        if (TimeIntoState > 0.55f)
        {
            if (IsCharacterGrounded())
            {
                currentState = PlayerStates.Idle;
                return;
            }

            else
            {
                currentState = PlayerStates.Fall;
                return;
            }
        }
    }
    /*=============================================================================================*/
    private void BowShootReleaseExitState()
    {
        controller.IsLockFacingDirection = false;

        animator.SetBool(IS_FALLING, false);

        // Stamping the time starts the bow cooldown checked by both input checks.
        LastAltButtonDownTime = Time.time;

        if (playerinputcontroller != null)
        {
            IsActivateAltChargeController(false);
        }
        ResetToDefaultCharacter();
    }




    /*=============================================================================================*/
    /* UpBowShootXStartDowntimeState
     */
    /*=============================================================================================*/
    protected void AltUpHold_StartDowntime_EnterState()
    {
        // Each pull state sets only its own trigger and then uses the shared pull setup.
        animator.SetTrigger(ACTION_UPBOWSHOOT);

        BowShootPullEnterState();
    }

    /*=============================================================================================*/
    protected override void AltUpHold_StartDowntime_SuperUpdate()
    {
        // Once Alt is up and the minimum pull time has passed, the stick read on that frame sets
        // ComboCounter; all five pull states use the same mapping.
        if (IsAltHold == false && TimeIntoState > TimeToPullBow)
        {

            if (currentInput.MoveInput.y > 0.5f)
            {
                ComboCounter = 2;
            }
            else if (currentInput.MoveInput.y < -0.5f)
            {
                ComboCounter = 0;
            }
            else
            {
                ComboCounter = 1;
            }
            // The charging flag is cleared before the state change; the pull exit helper clears it
            // again.
            IsMoveCharging = false;
            currentState = PlayerStates.AltUpHold;
            return;
        }
        BowShootPullSuperUpdate();

    }

    /*=============================================================================================*/
    protected void AltUpHold_StartDowntime_ExitState()
    {
        BowShootPullExitState();
    }








    /*=============================================================================================*/
    /* NeutralBowShootXStartDowntimeState
     */
    /*=============================================================================================*/
    protected void AltNeutralHold_StartDowntime_EnterState()
    {
        animator.SetTrigger(ACTION_BOWSHOOT);

        BowShootPullEnterState();
    }

    /*=============================================================================================*/
    protected override void AltNeutralHold_StartDowntime_SuperUpdate()
    {
        if (IsAltHold == false && TimeIntoState > TimeToPullBow)
        {

            if (currentInput.MoveInput.y > 0.5f)
            {
                ComboCounter = 2;
            }
            else if (currentInput.MoveInput.y < -0.5f)
            {
                ComboCounter = 0;
            }
            else
            {
                ComboCounter = 1;
            }
            IsMoveCharging = false;
            currentState = PlayerStates.AltNeutralHold;
            return;
        }
        BowShootPullSuperUpdate();

    }

    /*=============================================================================================*/
    protected void AltNeutralHold_StartDowntime_ExitState()
    {
        BowShootPullExitState();
    }






    /*=============================================================================================*/
    /* BowShootXNeutralHold template methods. (Shared for all extensions).
	 */
    /*=============================================================================================*/
    protected void AltNeutralHold_EnterState()
    {
        // Vector2.zero keeps the arrow along the facing direction, while AltUpHold passes
        // Vector2.up to tilt it upward.
        BowShootReleaseEnterState(Vector2.zero);
    }

    /*=============================================================================================*/
    protected void AltNeutralHold_SuperUpdate()
    {
        BowShootReleaseSuperUpdate();
    }

    /*=============================================================================================*/
    protected void AltNeutralHold_ExitState()
    {
        BowShootReleaseExitState();
    }





    /*=============================================================================================*/
    /*=============================================================================================*/
    /* BowShootXUpHold template methods. (Shared for all extensions).
     */
    /*=============================================================================================*/
    /*=============================================================================================*/
    protected void AltUpHold_EnterState()
    {
        // Vector2.up is added to the facing vector in the shot helpers, so the arrow leaves at an
        // upward angle instead of straight up.
        BowShootReleaseEnterState(Vector2.up);
    }

    /*=============================================================================================*/
    protected void AltUpHold_SuperUpdate()
    {
        BowShootReleaseSuperUpdate();
    }

    /*=============================================================================================*/
    protected void AltUpHold_ExitState()
    {
        BowShootReleaseExitState();
    }












    /*=============================================================================================*/
    /*=============================================================================================*/
    /* InAir Methods.
	 */
    /*=============================================================================================*/
    /*=============================================================================================*/
    /* Extension methods for In Air BowShootXState
	 */
    /*=============================================================================================*/
    public void DoAIrBowShoot()
    {
        // The three in-air bow variants start their own pull states, which fire the matching
        // in-air release states.
        currentState = PlayerStates.AltInAirNeutralHold_StartDowntime;
    }

    /*=============================================================================================*/
    /* Extension methods for In Air BowShootXState
	 */
    /*=============================================================================================*/
    public void DoAIrUpBowShoot()
    {
        currentState = PlayerStates.AltInAirUpHold_StartDowntime;
    }

    /*=============================================================================================*/
    /* Extension methods for In Air BowShootXState
	 */
    /*=============================================================================================*/
    public void DoAIrDownBowShoot()
    {
        currentState = PlayerStates.AltInAirDownHold_StartDowntime;
    }








    /*=============================================================================================*/
    /* NeutralInAirBowShootXStartDowntimeState
     */
    /*=============================================================================================*/
    protected void AltInAirNeutralHold_StartDowntime_EnterState()
    {
        animator.SetTrigger(ACTION_BOWSHOOTINAIR);

        BowShootPullEnterState();
    }

    /*=============================================================================================*/
    protected override void AltInAirNeutralHold_StartDowntime_SuperUpdate()
    {
        if (IsAltHold == false && TimeIntoState > TimeToPullBow)
        {

            if (currentInput.MoveInput.y > 0.5f)
            {
                ComboCounter = 2;
            }
            else if (currentInput.MoveInput.y < -0.5f)
            {
                ComboCounter = 0;
            }
            else
            {
                ComboCounter = 1;
            }
            IsMoveCharging = false;
            currentState = PlayerStates.AltInAirNeutralHold;
            return;
        }
        BowShootPullSuperUpdate();

    }

    /*=============================================================================================*/
    protected void AltInAirNeutralHold_StartDowntime_ExitState()
    {
        BowShootPullExitState();
    }






    /*=============================================================================================*/
    /* BowShootXNeutralHold template methods. (Shared for all extensions).
	 */
    /*=============================================================================================*/
    protected void AltInAirNeutralHold_EnterState()
    {
        // The in-air level release uses the same shared release helpers as the grounded one.
        BowShootReleaseEnterState(Vector2.zero);
    }

    /*=============================================================================================*/
    protected void AltInAirNeutralHold_SuperUpdate()
    {
        BowShootReleaseSuperUpdate();
    }

    /*=============================================================================================*/
    protected void AltInAirNeutralHold_ExitState()
    {
        BowShootReleaseExitState();
    }



    /*=============================================================================================*/
    /*=============================================================================================*/
    /*	BowShootXUp template methods. (Shared for all extensions).
	 */
    /*=============================================================================================*/
    /*=============================================================================================*/
    /* UpInAirBowShootXStartDowntimeState
 */
    /*=============================================================================================*/
    protected void AltInAirUpHold_StartDowntime_EnterState()
    {
        animator.SetTrigger(ACTION_UPBOWSHOOTINAIR);

        BowShootPullEnterState();
    }

    /*=============================================================================================*/
    protected override void AltInAirUpHold_StartDowntime_SuperUpdate()
    {
        if (IsAltHold == false && TimeIntoState > TimeToPullBow)
        {

            if (currentInput.MoveInput.y > 0.5f)
            {
                ComboCounter = 2;
            }
            else if (currentInput.MoveInput.y < -0.5f)
            {
                ComboCounter = 0;
            }
            else
            {
                ComboCounter = 1;
            }
            IsMoveCharging = false;
            currentState = PlayerStates.AltInAirUpHold;
            return;
        }
        BowShootPullSuperUpdate();

    }

    /*=============================================================================================*/
    protected void AltInAirUpHold_StartDowntime_ExitState()
    {
        BowShootPullExitState();
    }






    /*=============================================================================================*/
    protected void AltInAirUpHold_EnterState()
    {
        BowShootReleaseEnterState(Vector2.up);
    }

    /*=============================================================================================*/
    protected void AltInAirUpHold_SuperUpdate()
    {
        BowShootReleaseSuperUpdate();
    }

    /*=============================================================================================*/
    protected void AltInAirUpHold_ExitState()
    {
        BowShootReleaseExitState();
    }



    /*=============================================================================================*/
    /*=============================================================================================*/
    /*	BowShootXDown template methods. (Shared for all extensions).
 */
    /*=============================================================================================*/
    /*=============================================================================================*/
    /* DownInAirBowShootXStartDowntimeState
 */
    /*=============================================================================================*/
    protected void AltInAirDownHold_StartDowntime_EnterState()
    {
        animator.SetTrigger(ACTION_DOWNBOWSHOOTINAIR);

        BowShootPullEnterState();
    }

    /*=============================================================================================*/
    protected override void AltInAirDownHold_StartDowntime_SuperUpdate()
    {
        if (IsAltHold == false && TimeIntoState > TimeToPullBow)
        {

            if (currentInput.MoveInput.y > 0.5f)
            {
                ComboCounter = 2;
            }
            else if (currentInput.MoveInput.y < -0.5f)
            {
                ComboCounter = 0;
            }
            else
            {
                ComboCounter = 1;
            }
            IsMoveCharging = false;
            currentState = PlayerStates.AltInAirDownHold;
            return;
        }
        BowShootPullSuperUpdate();

    }

    /*=============================================================================================*/
    protected void AltInAirDownHold_StartDowntime_ExitState()
    {
        BowShootPullExitState();
    }






    /*=============================================================================================*/
    protected void AltInAirDownHold_EnterState()
    {
        // Vector2.down tilts the shot below the facing direction; facing left with controller.left
        // at (-1, 0), the sum (-1, -1) normalises to about (-0.71, -0.71).
        BowShootReleaseEnterState(Vector2.down);
    }

    /*=============================================================================================*/
    protected void AltInAirDownHold_SuperUpdate()
    {
        BowShootReleaseSuperUpdate();
    }

    /*=============================================================================================*/
    protected void AltInAirDownHold_ExitState()
    {
        BowShootReleaseExitState();
    }






    /*=============================================================================================*/
    /* Allow cancelling.
	 *  Our base method automatically goes to idle.
	 */
    /*=============================================================================================*/
    public override void CleanupMoveOnCancell()
    {
        // Both trails are hidden before the base cancel cleanup runs.
        xft_TrailFrontSword.Deactivate();
        xft_TrailRearSword.Deactivate();

        base.CleanupMoveOnCancell();

    }

    public override void ResetToDefaultCharacterOverride()
    {
        // The base reset runs first, then both sword trails are switched off.
        base.ResetToDefaultCharacterOverride();
        xft_TrailFrontSword.Deactivate();
        xft_TrailRearSword.Deactivate();
    }


    /*=============================================================================================*/
    /* Our transition methods
	 */
    /*=============================================================================================*/
    public void DoDefenseQuickBlock()
    {
        currentState = PlayerStates.DefenseNeutralTap;
    }

    /*=============================================================================================*/
    /* Extension methods.
	 */
    /*=============================================================================================*/
    public void DoDefenseHoldBlock()
    {
        currentState = PlayerStates.DefenseNeutralHold_StartDowntime;
    }




    /*=============================================================================================*/
    /* Defense hold startup.
	 */
    /*=============================================================================================*/
    protected void DefenseNeutralHold_StartDowntime_EnterState()
    {
        // The hurtbox is off for the startup and back on in the exit hook; setting every sprite
        // mesh to 0.8 alpha shows that state.
        PlayerHurbox.TurnOffHurtbox();

        controller.IsLockFacingDirection = true;

        if (!IsCharacterGrounded())
        {
            animator.SetBool(IS_FALLING, true);
        }


        animator.SetTrigger(ACTION_HOLDBLOCK);

        foreach (SpriteMeshInstance s in renderers)
            s.color = new Color(s.color.r, s.color.g, s.color.b, 0.8f);

        // Gravity is cut to 0.2 during the startup and set back to 1 in the exit hook.
        GravityModifier = 0.2f;
    }

    /*=============================================================================================*/
    protected override void DefenseNeutralHold_StartDowntime_SuperUpdate()
    {

        // The startup lasts just over 0.1 s under low drag, then moves on to DefenseNeutralHold.
        if (TimeIntoState > 0.1f)
        {
            currentState = PlayerStates.DefenseNeutralHold;
        }
        else
        {
            ActionIdleCharacterLowDragX();
        }

    }

    /*=============================================================================================*/
    protected void DefenseNeutralHold_StartDowntime_ExitState()
    {
        // Undoes the enter hook: gravity, hurtbox, facing lock, falling flag and full alpha on
        // every sprite mesh.
        GravityModifier = 1;
        PlayerHurbox.TurnOnHurtbox();

        controller.IsLockFacingDirection = false;

        animator.SetBool(IS_FALLING, false);

        foreach (SpriteMeshInstance s in renderers)
            s.color = new Color(s.color.r, s.color.g, s.color.b, 1f);

        // The stamp is made as the startup ends, so the defense cooldown counts from the start of
        // the hold move.
        LastDefenseButtonTime = Time.time;

        if (playerinputcontroller != null)
        {
            IsActivateDefenseChargeController(false);
        }

        ResetToDefaultCharacter();
    }





    /*=============================================================================================*/
    /* Defense hold: an upward magic move.
	 */
    /*=============================================================================================*/
    protected void DefenseNeutralHold_EnterState()
    {
        controller.IsLockFacingDirection = true;

        if (!IsCharacterGrounded())
        {
            animator.SetBool(IS_FALLING, true);
        }

        //=====================================================
        //Play particles associated with thse state
        foreach (ParticleSystem ps in FX_UpRecover)
        {
            ps.Play();
        }

        foreach (ParticleSystem ps in FX_JumpLandFX)
        {
            ps.Play();
        }


        AudioController.Play("AT_DefenseMagicUp");

        // Starts the move with an upward Vector2 of (0, 150), then gravity is cut to 0.25 while it
        // lasts.
        MoveEnterState(true, true, new Vector2(0, 150));

        GravityModifier = 0.25f;

    }

    /*=============================================================================================*/
    protected void DefenseNeutralHold_SuperUpdate()
    {


        // The move lasts 0.45 s, then picks Idle or Fall by ground contact.
        if (TimeIntoState > 0.45f)
        {
            if (IsCharacterGrounded())
            {
                currentState = PlayerStates.Idle;
                return;
            }


            else
            {
                currentState = PlayerStates.Fall;
                return;
            }
        }
        else
        {
            // Until then each frame adds 2 to moveDirection.x toward the facing side; after 10
            // frames facing right this line has raised it by 20 in total.
            if (facingRight)
            {
                moveDirection.x += 2f;
            }
            else

            {
                moveDirection.x -= 2f;
            }
        }
    }

    /*=============================================================================================*/
    protected void DefenseNeutralHold_ExitState()
    {
        GravityModifier = 1;

        // The hurtbox is switched back on, gravity restored and the rise particles stopped before
        // the default reset.
        PlayerHurbox.TurnOnHurtbox();



        controller.IsLockFacingDirection = false;

        animator.SetBool(IS_FALLING, false);


        //=====================================================
        //Stop particles tha were associated with this state
        foreach (ParticleSystem ps in FX_UpRecover)
        {
            ps.Stop();
        }

        ResetToDefaultCharacter();
    }






    /*=============================================================================================*/
    protected void DefenseNeutralTap_EnterState()
    {
        // The hurtbox is off for the 0.2 s of the quick move and is switched back on in
        // DefenseNeutralTap_ExitState.
        PlayerHurbox.TurnOffHurtbox();

        controller.IsLockFacingDirection = true;

        if (!IsCharacterGrounded())
        {
            animator.SetBool(IS_FALLING, true);
        }

        animator.SetTrigger(ACTION_QUICKBLOCK);

        //=====================================================
        //Play particles associated with thse state
        foreach (ParticleSystem ps in FX_JumpLandFX)
        {
            ps.Play();
        }


        AudioController.Play("AT_QuickMoveBack");

        // Starts the move with a Vector2 whose x component is -110 and whose y is 0.
        MoveEnterState(true, true, new Vector2(-110, 0));
    }

    /*=============================================================================================*/
    protected override void DefenseNeutralTap_SuperUpdate()
    {


        // The quick move lasts 0.2 s under low drag, then picks Idle or Fall by ground contact.
        if (TimeIntoState > 0.2f)
        {
            if (IsCharacterGrounded())
            {
                currentState = PlayerStates.Idle;
                return;
            }


            else
            {
                currentState = PlayerStates.Fall;
                return;
            }
        }
        else
        {
            ActionIdleCharacterLowDragX();
        }

    }

    /*=============================================================================================*/
    protected void DefenseNeutralTap_ExitState()
    {
        PlayerHurbox.TurnOnHurtbox();



        controller.IsLockFacingDirection = false;

        animator.SetBool(IS_FALLING, false);

        // Stamping the time starts the defense cooldown, so a tap or hold cannot begin a new
        // defense move until the downtime has passed.
        LastDefenseButtonTime = Time.time;

        if (playerinputcontroller != null)
        {
            IsActivateDefenseChargeController(false);
        }

        ResetToDefaultCharacter();
    }

    /*=============================================================================================*/
    private void DoElectricBallShot()
    {
        // The ball is taken from the pool by name, moved to the spawn point and launched along
        // controller.down.
        projObj = gameCharacterScript.ObjectPool.GetObjectForType("AtlasElectricStormProjectile", false);

        projObj.transform.position = ArrowSpawnLocation.transform.position;
        projectile = projObj.GetComponent<LordeNorProjectile>();

        projectile.LaunchProjectile(gameCharacterScript, ArrowSpawnLocation.transform.position, controller.down);
    }




    /*=============================================================================================*/
    private void DoArrowShots(float ChargeAmount, bool isUseCharacterDirection, Vector2 direction, float GravityAmount, float GravityAccel, float AdditiveGravity)
    {
        // Same steps as DoArrowShotsFullCharge; only the pool key differs.
        projObj = gameCharacterScript.ObjectPool.GetObjectForType("AtlasArrowProjectile", false);

        projObj.transform.position = ArrowSpawnLocation.transform.position;
        projectile = projObj.GetComponent<LordeNorProjectile>();

        // direction is added to the facing vector: facing right with Vector2.up and
        // controller.right at (1, 0), the sum (1, 1) normalises to about (0.71, 0.71); with
        // Vector2.zero the arrow follows the facing direction alone.
        if (isUseCharacterDirection)
        {
            if (facingRight)
            {
                // LaunchProjectile receives GravityAccel before GravityAmount, the reverse of this
                // method's parameter order.
                projectile.LaunchProjectile(gameCharacterScript, ArrowSpawnLocation.transform.position, (controller.right + direction).normalized, ChargeAmount, GravityAccel, GravityAmount, AdditiveGravity);
            }
            else
            {
                projectile.LaunchProjectile(gameCharacterScript, ArrowSpawnLocation.transform.position, (controller.left + direction).normalized, ChargeAmount, GravityAccel, GravityAmount, AdditiveGravity);
            }
        }
        else
        {
            // Without character direction only the given direction is used, and the charge is the
            // only tuning value passed.
            projectile.LaunchProjectile(gameCharacterScript, ArrowSpawnLocation.transform.position, direction.normalized, ChargeAmount);
        }

    }

    /*=============================================================================================*/
    private void DoArrowShotsFullCharge(float ChargeAmount, bool isUseCharacterDirection, Vector2 direction, float GravityAmount, float GravityAccel, float AdditiveGravity)
    {
        // The full-charge arrow uses its own pool key; the steps are otherwise the same as
        // DoArrowShots.
        projObj = gameCharacterScript.ObjectPool.GetObjectForType("AtlasArrowProjectileFullCharge", false);

        projObj.transform.position = ArrowSpawnLocation.transform.position;
        projectile = projObj.GetComponent<LordeNorProjectile>();

        if (isUseCharacterDirection)
        {
            if (facingRight)
            {
                projectile.LaunchProjectile(gameCharacterScript, ArrowSpawnLocation.transform.position, (controller.right + direction).normalized, ChargeAmount, GravityAccel, GravityAmount, AdditiveGravity);
            }
            else
            {
                projectile.LaunchProjectile(gameCharacterScript, ArrowSpawnLocation.transform.position, (controller.left + direction).normalized, ChargeAmount, GravityAccel, GravityAmount, AdditiveGravity);
            }
        }
        else
        {
            projectile.LaunchProjectile(gameCharacterScript, ArrowSpawnLocation.transform.position, direction.normalized, ChargeAmount);
        }

    }
}
