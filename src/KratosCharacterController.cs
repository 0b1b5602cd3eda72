/*
 * Runs one fighter's moves as a state machine. The input checks turn button taps, holds and stick
 * direction into a Do method, and each Do method only sets currentState. The methods named after
 * that state then set animator triggers, lock facing and play effects, and after a fixed
 * TimeIntoState they hand off to Idle, Fall or a follow-up state. In this class the input checks
 * are called from the Run and Fall updates. Exit methods undo what their enter methods set (facing
 * lock, gravity, sprite alpha, charge flags). Several exits also stamp a button's last-use time,
 * which the input checks compare against a downtime to block an instant repeat.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Anima2D;
using UnityEngine;

public class KratosCharacterController : LordeNorPlayerMachineWithStates
{
    public static string ANIM_SHIELD_REGEN = "ShieldRegeneration";
    /// <summary>
    /// Animator trigger names sent with SetTrigger when a move's state is entered; each must match
    /// a trigger parameter in the animator controller, or the move plays no animation.
    /// </summary>
    public static string ACTION_SIMPLEPUNCH = "ActionSimplePunch";
    public static string ACTION_SIMPLEPUNCHINAIR = "ActionSimplePunchInAir";
    public static string ACTION_INAIRDOWNBODYSLAM = "ActionInAirDownBodySlam";
    public static string ACTION_ROCKTHROW = "ActionRockThrow";
    public static string ACTION_UPPUNCH = "ActionUpPunch";
    public static string ACTION_DOWNPUNCH = "ActionDownPunch";
    public static string ACTION_SPITFIRE = "ActionSpitFire";

    public static string ACTION_CHARGEPUNCH = "ActionChargePunch";
    public static string ACTION_CHARGEPUNCHINAIR = "ActionChargePunchInAir";

    public static string ACTION_DEFENSEMOVE = "ActionDefenseMove";
    public static string ACTION_DEFENSEJUMP = "ActionDefenseJump";

    private static string SHOOT_PRIMARY_RPC = "ShootPrimaryClientRPC";

    public SpriteFxRenderer generalFxRenderer;

    //PRIVATE VARS
    private int CurrentNrInAirJumps = 0;

    /// <summary>
    /// Handle to the fire sound started when AltNeutralHold is entered; the exit stops it and sets
    /// it to null, so a second exit finds nothing to stop.
    /// </summary>
    private AudioObject SpitFireAudioObj;

    //PUBLIC VARS

    public int MaxNrInAirJumps = 1;

    private float ChargeRockThrowTime = 1.0f;
    /// <summary>
    /// Seconds of holding for the ground charge punch to reach MoveChargedAmount 1.0; the in-air
    /// charge also uses it, and it sets how long PrimaryNeutralHold lasts. Held for 0.75 s, the
    /// charge is 0.75 / 1.5 = 0.5.
    /// </summary>
    private float ChargePunchFullChargeTime = 1.5f;
    private float ChargePunchInAirFullChargeTime = 1.5f;

    #region PARTICLE EFFECTS
    /// <summary>
    /// Effect groups set in the Inspector; the matching state methods play, emit or stop every
    /// system in a list together.
    /// </summary>
    public List<ParticleSystem> FX_JumpLandFX = new List<ParticleSystem>(0);
    public List<ParticleSystem> FX_RunChangeDirection = new List<ParticleSystem>(0);

    public List<ParticleSystem> FX_DefenseRoll = new List<ParticleSystem>(0);

    public List<ParticleSystem> FX_ChargeMoveIsChargingFX = new List<ParticleSystem>(0);

    public List<ParticleSystem> FX_GroundBodySlam = new List<ParticleSystem>(0);

    public List<ParticleSystem> FX_SpitFire = new List<ParticleSystem>(0);
    #endregion
    
    /// <summary>
    /// The rock taken by DoRockSpawn; DoRockThrowAfterSpawn launches it, and CleanupMoveOnCancell
    /// destroys whatever projectile still refers to.
    /// </summary>
    private LordeNorProjectile projectile;
    private GameObject projObj;

    /// <summary>
    /// The rock is placed at this object and parented to it while held, so it moves with the
    /// character until it is thrown.
    /// </summary>
    public GameObject RockSpawnLocation;

    /// <summary>
    /// Bounds handed to MoveEnterState by the defense jump in DefenseNeutralTap_EnterState.
    /// </summary>
    private Vector2 DefenseNeutralMinMove = new Vector2(120, 120);
    private Vector2 DefenseNeutralMaxMove = new Vector2(140, 145);

    /// <summary>
    /// Added to controller.right or controller.left to get the throw direction; if controller.right
    /// is (1, 0), a right-facing throw goes along (1, 0.4).
    /// </summary>
    Vector2 RockTossAngle = new Vector2(0.0f, 0.4f);

    public override void ResetPlayerMachineForSpecificPlayer()
    {

    }



    /// <summary>
    /// Any cleanup of a move that got cancelled, for example when being hit is should always be called on the 
    /// A.I. copy of the character controller this ensure nothing will get "stuck" on
    /// </summary>
    public override void CleanupMoveOnCancell()
    {
        // Any rock left over from a cancelled move is destroyed through its projectile component
        // before the base cleanup runs.
        if (projectile != null)
        {
            LordeNorProjectile proj = projectile.GetComponent<LordeNorProjectile>();
            if (proj != null)
            {
                proj.DestroyObjectGeneral();
                proj = null;
            }
        }

        base.CleanupMoveOnCancell();
    }



    // Use this for initialization
    protected override void Awake()
    {
        base.Awake();
    }

    public override void CheckAllRightDPadInputForStateChange_Grounded()
    {
        // Picks at most one move per call, in this order: primary tap, primary hold, alt hold,
        // defense, jump. Because the checks form one if/else chain, a primary tap beats every
        // hold. Stick y past 0.5 or -0.5 turns the tap into an up or down punch.
        if (currentInput.IsPrimaryTapped)
        {
            if (currentInput.MoveInput.y > 0.5f)
            {
                DoUpPunch();
            }
            else if (currentInput.MoveInput.y < -0.5f)
            {
                DoDownPunch();
            }
            else
            {
                DoSimplePunch();
            }
        }
        else if(LastPrimaryButtonDownTime + PrimaryButtonDowntime < Time.time && IsPrimaryHold)
        {
            // Reached only once PrimaryButtonDowntime has passed since the last charge punch
            // ended, because PrimaryNeutralHold_ExitState stamps LastPrimaryButtonDownTime. With a
            // downtime of 0.5 and a stamp at 10.0, holds before 10.5 fall through to the later
            // checks.
            DoChargePunch();
        }
        else if(LastAltButtonDownTime + AltButtonDowntime < Time.time && IsAltHold)
        {
            // Same downtime gate, with the time stamped by AltNeutralHold_ExitState.
            DoFireSpit();
        }
        else if(LastDefenseButtonTime + DefenseButtonDowntime < Time.time && (currentInput.IsDefenseTapped||IsDefenseHold))
        {
            // A tap or a hold is enough once DefenseButtonDowntime has passed since either defense
            // state last exited.
            DoDefenseMoveJump();
        }
        
        else if (currentInput.IsJumpTapped)
        {
            DoGroundJump();
        }
        else if (IsJumpHold)
        {
            // A held jump button also jumps, so keeping it down jumps again whenever this check
            // runs on the ground.
            DoGroundJump();
        }
    }

    public override void CheckAllRightDPadInputForStateChange_InAir()
    {
        // In the air a primary tap punches and a hold starts the body slam, with no downtime gate.
        // Air jumps stop once CurrentNrInAirJumps reaches MaxNrInAirJumps; DoEarlySuperUpdate
        // resets the count on ground or a grapple wall.
        if (currentInput.IsPrimaryTapped)
        {
            DoSimplePunchInAir();
        }
        else if (IsPrimaryHold)
        {
            DoInAirBodySlam();
        }
        else if (LastDefenseButtonTime + DefenseButtonDowntime < Time.time && (currentInput.IsDefenseTapped || IsDefenseHold))
        {
            DoDefenseMoveJump();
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

    #region RUN

    protected override void Run_EnterState()
    {
        gameCharacterScript.lastPlayerToDealMeDamage = null;
        foreach(ParticleSystem p in FX_RunChangeDirection)
        {
            p.Play();
        }
    }

    protected override void Run_SuperUpdate()
    {
        //If I'm climbing up a wall I want to transition to a climbing state
        if (controller.IsAbleToGrabWall() && facingRight == controller.IsWallOnRight)
        {
            currentState = PlayerStates.WallHang;
            return;
        }
        //if I'm no longer grounded fall
        else if (!IsCharacterGrounded())
        {
            currentState = PlayerStates.Fall;
            return;
        }
        else
        {
            // Input is checked before the move, and a state change it makes is not returned from,
            // so one more move step runs this frame.
            CheckAllRightDPadInputForStateChange_Grounded();

            // Input must point the way the character faces; pushing the other way drops to Idle,
            // which turns the character round, unless the check above picked a move.
            if (currentInput.MoveInput.x != 0 && ((currentInput.MoveInput.x > 0) == facingRight))
            {
                ActionMoveCharacterX();
                return;
            }
            else if (currentState == PlayerStates.Run)
            {
                currentState = PlayerStates.Idle;
                return;
            }
        }
    }

    protected void Run_ExitState()
    {
        foreach (ParticleSystem p in FX_RunChangeDirection)
        {
            p.Stop();
        }
    }

    #endregion

    #region FALL

    protected override void DoEarlySuperUpdate()
    {
        base.DoEarlySuperUpdate();

        // On each update, being grounded or clamped to a grapple wall refills the air jumps. When
        // there is an input controller, it also turns the jump charge display back on.
        if (IsCharacterGrounded() || controller.isClampToGrappleWall)
        {
            CurrentNrInAirJumps = 0;
            if(playerinputcontroller != null)
            {
                IsActivateJumpChargeController(true);
            }
        }

        
    }

    protected override void DoLateSuperUpdate()
    {
        base.DoLateSuperUpdate();
    }

    protected override void Fall_EnterState()
    {
        animator.SetBool(IS_FALLING, true);
    }

    protected override void Fall_SuperUpdate()
    {
        //If I'm climbing up a wall I want to transition to a climbing state
        if (controller.IsAbleToGrabWall() && facingRight == controller.IsWallOnRight)
        {
            currentState = PlayerStates.WallHang;
            return;
        }
        else
        {
            //Grab horizontal and vertical components of movement
            Vector2 movementOnTangent = Math3d.ProjectVectorOnPlane(controller.up, moveDirection);
            Vector2 movementOnNormalOfGravity = moveDirection - movementOnTangent;

            //Switch to ground logic or character logic
            if (IsCharacterGrounded())
            {
                // Landing with no horizontal speed goes to Idle; landing with any horizontal speed
                // goes to Run.
                if (movementOnTangent.x == 0)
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
            else
            {
                //Do variables
                float runSpeedMod = RunSpeed;

                if (IsSpeedPowerupOn)
                {
                    runSpeedMod *= SpeedPowerupMultiplier;
                }

                //Add acceleration if moving
                movementOnTangent = Vector2.MoveTowards(movementOnTangent, new Vector2(currentInput.MoveInput.x,Mathf.Min(0,currentInput.MoveInput.y/4)) * runSpeedMod, InAirHorizontalAcceleration * controller.deltaTime);

                // The tangent part was moved toward a target of stick x times run speed, plus a y
                // of stick y / 4 that can only point down; each step changes it by at most
                // InAirHorizontalAcceleration × deltaTime. With stick (1, -0.8) and a run speed of
                // 10, the target is (10, -2).
                moveDirection = movementOnTangent + movementOnNormalOfGravity;

                CheckAllRightDPadInputForStateChange_InAir();
            }
        }
    }

    protected override void Fall_ExitState()
    {
        animator.ResetTrigger(ACTION_JUMP);
        animator.SetBool(IS_FALLING, false);
    }
#endregion

    #region AIR STATES

    public void DoGroundJump()
    {
        // A ground jump first goes through a 0.06 s startup state; DoJumpNoStartup goes straight
        // to the jump.
        currentState = PlayerStates.JumpFrontTiltTap_StartDowntime;
    }
    public void DoAirJump()
    {
        CurrentNrInAirJumps++;
        animator.SetTrigger(ACTION_JUMP);
        currentState = PlayerStates.JumpFrontTiltTap;

        if(playerinputcontroller != null)
        {
            // The share of air jumps left, shown on the jump charge bar. With MaxNrInAirJumps 2,
            // the first air jump gives 1 - 1/2 = 0.5 and the second gives 0.
            float EnergyPercent = 1.0f - ((float)CurrentNrInAirJumps / MaxNrInAirJumps);
            playerinputcontroller.JumpChargeController.ChangeChargeValueToTarget(EnergyPercent);
        }
    }

    public void DoJumpNoStartup()
    {
        animator.SetTrigger(ACTION_JUMP);
        currentState = PlayerStates.JumpFrontTiltTap;
    }

    protected void JumpFrontTiltTap_StartDowntime_EnterState()
    {
        animator.SetTrigger(ACTION_JUMP);
        animator.SetBool(IS_JUMPING, true);
    }

    protected override void JumpFrontTiltTap_StartDowntime_SuperUpdate()
    {
        ActionIdleCharacterLowDragX();

        // The character stays put under low drag for 0.06 s, then the real jump starts.
        if(TimeIntoState > 0.060f)
        {
            currentState = PlayerStates.JumpFrontTiltTap;
        }
    }

    protected void JumpFrontTiltTap_StartDowntime_ExitState()
    {
        animator.SetBool(IS_JUMPING, false);
    }

    protected void JumpFrontTiltTap_EnterState()
    {
        // Applies a jump of JumpHeight, then emits two particles from each jump/land effect.
        ActionGeneralSingleJumpEnterState(JumpHeight);


        animator.SetBool(IS_JUMPING, true);

        foreach(ParticleSystem FX in FX_JumpLandFX)
        {
            FX.Emit(2);
        }
    }

    protected override void JumpFrontTiltTap_SuperUpdate()
    {
        ActionGeneralSingleJumpSuperUpdate(true);
    }

    protected void JumpFrontTiltTap_ExitState()
    {
        ActionGeneralSingleJumpExitState();
    }
    #endregion

    #region DEFENSE


    public void DoDefenseMoveBlock()
    {
        currentState = PlayerStates.DefenseFrontTiltTap;
    }

    protected void DefenseFrontTiltTap_EnterState()
    {
        // The block turns off the hurtbox and drops the sprites to 0.8 alpha.
        // DefenseFrontTiltTap_ExitState turns both back, so every way out of this state must go
        // through that exit.
        PlayerHurbox.TurnOffHurtbox();
        controller.IsLockFacingDirection = true;
        animator.SetTrigger(ACTION_DEFENSEMOVE);
        if (!IsCharacterGrounded())
        {
            animator.SetBool(IS_FALLING, true);
        }

        foreach(SpriteMeshInstance smi in renderers)
        {
            smi.color = new Color(smi.color.r, smi.color.g, smi.color.b, 0.8f);
        }
    }

    protected void DefenseFrontTiltTap_SuperUpdate()
    {
        // After 0.4 s the block ends in Idle on the ground or in Fall in the air; until then the
        // character slides under low drag.
        if (TimeIntoState > 0.4f)
        {
            if (IsCharacterGrounded())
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

    protected void DefenseFrontTiltTap_ExitState()
    {
        PlayerHurbox.TurnOnHurtbox();
        controller.IsLockFacingDirection = false;
        animator.SetBool(IS_FALLING, false);

        foreach (SpriteMeshInstance smi in renderers)
        {
            smi.color = new Color(smi.color.r, smi.color.g, smi.color.b, 1.0f);
        }

        // This stamp starts DefenseButtonDowntime, which both input checks wait out before
        // allowing another defense move.
        LastDefenseButtonTime = Time.time;

        if (playerinputcontroller != null)
        {
            IsActivateDefenseChargeController(false);
        }
    }

    public void DoDefenseMoveJump()
    {
        currentState = PlayerStates.DefenseNeutralTap;
    }

    protected void DefenseNeutralTap_EnterState()
    {
        // Unlike the block, the defense jump leaves the hurtbox on. It fades the sprites, plays
        // the roll effects, and starts a jump-like move whose bounds come from
        // DefenseNeutralMinMove and DefenseNeutralMaxMove.
        controller.IsLockFacingDirection = true;
        animator.SetTrigger(ACTION_DEFENSEJUMP);
        animator.SetBool(IS_JUMPING, true);

        foreach (ParticleSystem FX in FX_DefenseRoll)
        {
            FX.Play();
        }

        controller.IsLockFacingDirection = true;
        animator.SetTrigger(ACTION_JUMP);

        MoveEnterState(false, true, DefenseNeutralMinMove, DefenseNeutralMaxMove);

        foreach (SpriteMeshInstance smi in renderers)
        {
            smi.color = new Color(smi.color.r, smi.color.g, smi.color.b, 0.8f);
        }
    }

    protected override void DefenseNeutralTap_SuperUpdate()
    {
        ActionGeneralSingleJumpSuperUpdate(false);
    }

    protected void DefenseNeutralTap_ExitState()
    {
        controller.IsLockFacingDirection = false;
        animator.SetBool(IS_JUMPING, false);

        animator.SetBool(IS_FALLING, false);

        foreach (SpriteMeshInstance smi in renderers)
        {
            smi.color = new Color(smi.color.r, smi.color.g, smi.color.b, 1.0f);
        }

        LastDefenseButtonTime = Time.time;

        if (playerinputcontroller != null)
        {
            IsActivateDefenseChargeController(false);
        }
    }
    #endregion

    #region PRIMARY PUNCHES
    public void DoSimplePunch()
    {
        currentState = PlayerStates.PrimaryNeutralTap;
    }

    protected void PrimaryNeutralTap_EnterState()
    {
        controller.IsLockFacingDirection = true;
        animator.SetTrigger(ACTION_SIMPLEPUNCH);
    }

    protected override void PrimaryNeutralTap_SuperUpdate()
    {
        // The neutral punch lasts 0.65 s, sliding under low drag, then returns to Idle.
        if (TimeIntoState > 0.65f)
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
        if(AIPrimaryNeutral != null)
        {
            AIPrimaryNeutral.MoveOff();
        }

        controller.IsLockFacingDirection = false;
    }

    public void DoUpPunch()
    {
        currentState = PlayerStates.PrimaryUpTap;
    }

    public void DoDownPunch()
    {
        currentState = PlayerStates.PrimaryDownTap;
    }

    protected void PrimaryUpTap_EnterState()
    {
        controller.IsLockFacingDirection = true;
        animator.SetTrigger(ACTION_UPPUNCH);
    }

    protected void PrimaryUpTap_SuperUpdate()
    {
        // Up and down punches last 0.5 s and then go to Fall. If the character is grounded, Fall
        // switches to Idle or Run on its next update.
        if(TimeIntoState > 0.5f)
        {
            currentState = PlayerStates.Fall;
        }
        else
        {
            ActionIdleCharacterLowDragX();
        }
    }

    protected void PrimaryUpTap_ExitState()
    {
        controller.IsLockFacingDirection = false;
    }

    protected void PrimaryDownTap_EnterState()
    {
        controller.IsLockFacingDirection = true;
        animator.SetTrigger(ACTION_DOWNPUNCH);
    }

    protected void PrimaryDownTap_SuperUpdate()
    {
        if (TimeIntoState > 0.5f)
        {
            currentState = PlayerStates.Fall;
        }
        else
        {
            ActionIdleCharacterLowDragX();
        }
    }

    protected void PrimaryDownTap_ExitState()
    {
        controller.IsLockFacingDirection = false;
    }


    public void DoInAirBodySlam()
    {
        currentState = PlayerStates.PrimaryInAirDownTap_StartDowntime;
    }

    protected void PrimaryInAirDownTap_StartDowntime_EnterState()
    {
        // The body slam hangs for 0.1 s with gravity zeroed before it dives.
        controller.IsLockFacingDirection = true;
        animator.SetTrigger(ACTION_INAIRDOWNBODYSLAM);

        GravityModifier = 0.0f;
    }

    protected override void PrimaryInAirDownTap_StartDowntime_SuperUpdate()
    {
        if(TimeIntoState > 0.1f)
        {
            // Gravity is restored here and again in the exit, so a move cancelled during the hang
            // cannot leave GravityModifier at 0.
            GravityModifier = 1.0f;
            currentState = PlayerStates.PrimaryInAirDownTap;
        }
        else
        {
            ActionFallRegularSuperUpdate(false);
        }
    }

    protected void PrimaryInAirDownTap_StartDowntime_ExitState()
    {
        GravityModifier = 1.0f;
        controller.IsLockFacingDirection = false;
        IsMoveCharging = false;
    }

    protected void PrimaryInAirDownTap_EnterState()
    {
        controller.IsLockFacingDirection = true;
        IsMoveCharging = true;

        // The dive starts a move with the downward vector (0, -115).
        MoveEnterState(true, true, new Vector2(0, -115));
    }

    protected void PrimaryInAirDownTap_SuperUpdate()
    {
        // The charge grows with dive time and is full at 0.5 s; 0.25 s into the dive it is 0.5.
        MoveChargedAmount = Mathf.Min((TimeIntoState / 0.5f),1.0f);

        // Reaching the ground within 0.55 s goes to the landing state; otherwise the dive ends in
        // Fall.
        if (IsCharacterGrounded())
        {
            currentState = PlayerStates.PrimaryInAirDownTap_EndDowntime;
        }
        else if(TimeIntoState > 0.55f)
        {
            currentState = PlayerStates.Fall;
        }
        else
        {
            ActionFallRegularSuperUpdate(false);
        }
    }

    protected void PrimaryInAirDownTap_ExitState()
    {
        controller.IsLockFacingDirection = false;
        IsMoveCharging = false;

        // This check treats currentState as the state being entered. Every exit except a landing
        // sends ACTION_STOPMOVE to cut the dive animation.
        if (!currentState.Equals(PlayerStates.PrimaryInAirDownTap_EndDowntime))
        {
            animator.SetTrigger(ACTION_STOPMOVE);
        }
    }

    protected void PrimaryInAirDownTap_EndDowntime_EnterState()
    {
        controller.IsLockFacingDirection = true;

        // The landing plays the ground slam effects, holds for 0.3 s under low drag, then goes to
        // Idle.
        foreach(ParticleSystem FX in FX_GroundBodySlam)
        {
            FX.Play();
        }
    }

    protected void PrimaryInAirDownTap_EndDowntime_SuperUpdate()
    {
        if(TimeIntoState > 0.3f)
        {
            currentState = PlayerStates.Idle;
        }
        else
        {
            ActionIdleCharacterLowDragX();
        }
    }

    protected void PrimaryInAirDownTap_EndDowntime_ExitState()
    {
        controller.IsLockFacingDirection = false;
    }

    public void DoSimplePunchInAir()
    {
        currentState = PlayerStates.PrimaryInAirNeutralTap;
    }

    protected void PrimaryInAirNeutralTap_EnterState()
    {
        controller.IsLockFacingDirection = true;
        animator.SetTrigger(ACTION_SIMPLEPUNCHINAIR);

        MoveEnterState(false, false, new Vector2(0, 20.0f));
    }

    protected override void PrimaryInAirNeutralTap_SuperUpdate()
    {
        // The in-air punch lasts 0.5 s, then Fall.
        if (TimeIntoState > 0.5f)
        {
            currentState = PlayerStates.Fall;
        }
        else
        {
            ActionIdleCharacterLowDragX();
        }
    }

    protected void PrimaryInAirNeutralTap_ExitState()
    {
        controller.IsLockFacingDirection = false;
    }
    #endregion

    #region CHARGED PUNCH

    public void DoChargePunch()
    {
        currentState = PlayerStates.PrimaryNeutralHold_StartDowntime;
    }
    protected void PrimaryNeutralHold_StartDowntime_EnterState()
    {
        controller.IsLockFacingDirection = true;
        // Charging starts from zero with the charge effects running; they are stopped in the exit,
        // however the state ends.
        animator.SetTrigger(ACTION_CHARGEPUNCH);

        foreach(ParticleSystem FX in FX_ChargeMoveIsChargingFX)
        {
            FX.Play();
        }

        IsMoveCharging = true;
        MoveChargedAmount = 0.0f;
    }

    protected override void PrimaryNeutralHold_StartDowntime_SuperUpdate()
    {
        // Full after ChargePunchFullChargeTime, like the other charges.
        MoveChargedAmount = Mathf.Min(TimeIntoState / ChargePunchFullChargeTime, 1.0f);

        // Releasing primary fires the punch. Holding past full charge keeps the charge capped at
        // 1.0 while the character slows under high drag.
        if (!IsPrimaryHold)
        {
            currentState = PlayerStates.PrimaryNeutralHold;
        }
        else
        {
            ActionIdleCharacterHighDragX();
        }
    }
    protected void PrimaryNeutralHold_StartDowntime_ExitState()
    {
        controller.IsLockFacingDirection = false;

        foreach (ParticleSystem FX in FX_ChargeMoveIsChargingFX)
        {
            FX.Stop();
        }

        IsMoveCharging = false;
    }

    protected void PrimaryNeutralHold_EnterState()
    {
        controller.IsLockFacingDirection = true;
    }

    protected void PrimaryNeutralHold_SuperUpdate()
    {
        // The release state lasts ChargePunchFullChargeTime whatever the charge was, then goes to
        // Idle.
        if (TimeIntoState > ChargePunchFullChargeTime)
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
        // This stamp starts the PrimaryButtonDowntime that the grounded check waits out before
        // another charge punch.
        LastPrimaryButtonDownTime = Time.time;

        if(playerinputcontroller != null)
        {
            IsActivatePrimaryChargeController(false);
        }
    }
    #endregion

    #region INAIR CHARGE PUNCHES
    public void DoChargePunchInAir()
    {
        currentState = PlayerStates.PrimaryInAirNeutralHold_StartDowntime;
    }
    protected void PrimaryInAirNeutralHold_StartDowntime_EnterState()
    {
        controller.IsLockFacingDirection = true;
        IsStateAnimationRunning = true;
        animator.SetTrigger(ACTION_CHARGEPUNCHINAIR);

        IsMoveCharging = true;
        MoveChargedAmount = 0.0f;
    }

    protected override void PrimaryInAirNeutralHold_StartDowntime_SuperUpdate()
    {
        MoveChargedAmount = Mathf.Min((TimeIntoState / ChargePunchFullChargeTime), 1.0f);
        
        // On release, stick y past 0.2 or -0.2 picks the up or down strike, a tighter threshold
        // than the 0.5 used by ground punches. Otherwise the neutral strike plays.
        if (IsPrimaryRelease)
        {
            if(currentInput.MoveInput.y > 0.2f)
            {
                currentState = PlayerStates.PrimaryInAirUpHold;
            }
            else if (currentInput.MoveInput.y < -0.2f)
            {
                currentState = PlayerStates.PrimaryInAirDownHold;
            }
            else
            {
                currentState = PlayerStates.PrimaryInAirNeutralHold;
            }
        }
        else
        {
            // Landing while still holding cancels the charge with ACTION_STOPMOVE and returns to
            // Idle.
            if (IsCharacterGrounded())
            {
                animator.SetTrigger(ACTION_STOPMOVE);
                currentState = PlayerStates.Idle;
            }
            // This runs even on the frame when landing has just switched to Idle.
            ActionIdleCharacterHighDragX();
        }
    }
    protected void PrimaryInAirNeutralHold_StartDowntime_ExitState()
    {
        controller.IsLockFacingDirection = false;
        IsMoveCharging = false;
    }

    protected void PrimaryInAirNeutralHold_EnterState()
    {
        // DIRECTION_INT tells the animator which strike to play; each of the three release states
        // lasts 0.5 s, then Fall.
        animator.SetInteger(DIRECTION_INT, DIRECTION_NEUTRAL);
        controller.IsLockFacingDirection = true;
    }

    protected void PrimaryInAirNeutralHold_SuperUpdate()
    {
        if (TimeIntoState > 0.5f)
        {
            currentState = PlayerStates.Fall;
        }
        else
        {
            ActionIdleCharacterHighDragX();
        }
    }

    protected void PrimaryInAirNeutralHold_ExitState()
    {
        controller.IsLockFacingDirection = false;
    }

    protected void PrimaryInAirUpHold_EnterState()
    {
        animator.SetInteger(DIRECTION_INT, DIRECTION_UP);
        controller.IsLockFacingDirection = true;
    }

    protected void PrimaryInAirUpHold_SuperUpdate()
    {
        if (TimeIntoState > 0.5f)
        {
            currentState = PlayerStates.Fall;
        }
        else
        {
            ActionIdleCharacterHighDragX();
        }
    }

    protected void PrimaryInAirUpHold_ExitState()
    {
        controller.IsLockFacingDirection = false;
    }

    protected void PrimaryInAirDownHold_EnterState()
    {
        animator.SetInteger(DIRECTION_INT, DIRECTION_DOWN);
        controller.IsLockFacingDirection = true;
    }

    protected void PrimaryInAirDownHold_SuperUpdate()
    {
        if (TimeIntoState > 0.5f)
        {
            currentState = PlayerStates.Fall;
        }
        else
        {
            ActionIdleCharacterHighDragX();
        }
    }

    protected void PrimaryInAirDownHold_ExitState()
    {
        controller.IsLockFacingDirection = false;
    }
    #endregion

    #region SPECIAL STATES
    public void DoFireSpit()
    {
        currentState = PlayerStates.AltNeutralHold;
    }
    protected void AltNeutralHold_EnterState()
    {
        // Fire spit plays its effects and sound while alt is held, up to 3.5 s.
        animator.SetTrigger(ACTION_SPITFIRE);

        IsMoveCharging = true;
        MoveChargedAmount = 0.0f;

        foreach(ParticleSystem FX in FX_SpitFire)
        {
            FX.Play();
        }

        // The returned handle is kept so the exit can stop the sound when the spit ends early.
        SpitFireAudioObj = AudioController.Play("FireFromMouth");
    }
    protected void AltNeutralHold_SuperUpdate()
    {
        // Switching to Idle does not return, so the drag step below still runs on this frame.
        if (!IsAltHold || TimeIntoState > 3.5f)
        {
            currentState = PlayerStates.Idle;
        }

        ActionIdleCharacterHighDragX();
    }

    protected void AltNeutralHold_ExitState()
    {
        IsMoveCharging = false;

        foreach (ParticleSystem FX in FX_SpitFire)
        {
            FX.Stop();
        }

        if (SpitFireAudioObj != null)
        {
            SpitFireAudioObj.Stop();
            SpitFireAudioObj = null;
        }

        // This stamp starts the AltButtonDowntime that the grounded check waits out before another
        // spit.
        LastAltButtonDownTime = Time.time;

        if (playerinputcontroller != null)
        {
            IsActivateAltChargeController(false);
        }
    }
    #endregion

    private void DoRockSpawn()
    {
        // A rock is taken from the object pool, placed at RockSpawnLocation and parented to it, so
        // it is carried until it is thrown.
        projObj = gameCharacterScript.ObjectPool.GetObjectForType("KratosRock", false);
        projObj.transform.position = RockSpawnLocation.transform.position;

        projObj.gameObject.SetActive(true);
        projObj.gameObject.transform.SetParent(RockSpawnLocation.gameObject.transform);

        projectile = projObj.GetComponent<LordeNorProjectile>();
    }

    /// <summary>
    /// Launches the rock from DoRockSpawn with ChargeAmount. With isUseCharacterDirection, the
    /// direction is the facing side plus RockTossAngle; otherwise the given direction is used. If
    /// no rock was spawned, projObj is null and nothing happens.
    /// </summary>
    private void DoRockThrowAfterSpawn(float ChargeAmount, bool isUseCharacterDirection, Vector2 direction)
    {
        //avoid null objects
        if (projObj != null)
        {
            // The rock is moved back to the spawn point and unparented, so it moves in world space
            // after launch.
            projObj.transform.position =  RockSpawnLocation.transform.position;
            projObj.gameObject.transform.SetParent(null);

            projectile = projObj.GetComponent<LordeNorProjectile>();
            projObj.SetActive(true);

            if (isUseCharacterDirection)
            {
                if (facingRight)
                {
                    projectile.LaunchProjectile(
                        gameCharacterScript,
                        RockSpawnLocation.transform.position,
                        controller.right + RockTossAngle,
                        ChargeAmount);
                }
                else
                {
                    projectile.LaunchProjectile(
                        gameCharacterScript,
                        RockSpawnLocation.transform.position,
                        controller.left + RockTossAngle,
                        ChargeAmount);
                }
            }
            else
            {
                projectile.LaunchProjectile(
                        gameCharacterScript,
                        RockSpawnLocation.transform.position,
                        direction,
                        ChargeAmount);
            }
        }
    }
}
