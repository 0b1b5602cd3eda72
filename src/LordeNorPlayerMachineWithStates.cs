/*
 * Runs a player character as a state machine built on LordeNorPlayerMachine. Each state has
 * methods named <State>_EnterState, _SuperUpdate and _ExitState, and a SuperUpdate moves on by
 * assigning currentState. Two input readers turn a pressed button plus stick direction into a
 * _StartDowntime state. Here, hold and directional variants forward step by step to a neutral tap
 * state that returns to Idle or Fall. Action* helpers shape moveDirection, several of them
 * steering only its planar part relative to controller.up. Charge controllers are toggled in
 * groups and re-enabled in DoEarlySuperUpdate after a per-button downtime. Punishment launches the
 * character, fades it and cues crowd audio.
 */
using System.Collections.Generic;
using UnityEngine;

public class LordeNorPlayerMachineWithStates : LordeNorPlayerMachine
{
    /// <summary>
    /// Seconds that must pass after LastDefenseButtonTime before DoEarlySuperUpdate switches the
    /// defense charge controllers back on. With the default 3 and a last press at t=10, they come
    /// back on the first update after t=13.
    /// </summary>
    public float DefenseButtonDowntime = 3f;
    /// <summary>
    /// Alt-button counterpart of DefenseButtonDowntime, read with LastAltButtonDownTime. A press at
    /// t=10 re-enables the alt charge controllers after t=10.4.
    /// </summary>
    public float AltButtonDowntime = 0.4f;
    /// <summary>
    /// Primary-button counterpart, read with LastPrimaryButtonDownTime in DoEarlySuperUpdate.
    /// </summary>
    public float PrimaryButtonDowntime = 0.4f;
    protected bool IsOnGroundAtStartOfMove;

    /// <summary>
    /// Timestamp in Time.time seconds. Only DoEarlySuperUpdate reads it here, adding
    /// DefenseButtonDowntime to find when the defense controllers may be re-enabled.
    /// </summary>
    [HideInInspector]
    public float LastDefenseButtonTime;
    [HideInInspector]
    public float LastAltButtonDownTime;
    [HideInInspector]
    public float LastPrimaryButtonDownTime;

    /// <summary>
    /// Filled in Awake by GetComponent, so it is null when the GameObject has no
    /// PlayerCharacterAIHelper.
    /// </summary>
    [HideInInspector]
    public PlayerCharacterAIHelper AIHelper;
    /// <summary>
    /// Built once in Awake from the AI move slots below. A slot is included only when it is
    /// assigned and its Name differs from string.Empty.
    /// </summary>
    [HideInInspector]
    public List<IMapCharacterMove> AllIMapMoves = new List<IMapCharacterMove>(0);

    /// <summary>
    /// Move slots set in the inspector. Every use in this class null-checks them first, so any slot
    /// may be left empty.
    /// </summary>
    public IMapCharacterMove AIPrimaryNeutral;
    public IMapCharacterMove AIPrimaryNeutralHold;
    public IMapCharacterMove AIPrimaryUp;
    public IMapCharacterMove AIPrimaryDown;
    public IMapCharacterMove AIPrimaryNeutralInAir;
    public IMapCharacterMove AIPrimaryNeutralHoldInAir;

    public IMapCharacterMove AIAltNeutral;
    public IMapCharacterMove AIAltNeutralHold;
    public IMapCharacterMove AIAltUp;
    public IMapCharacterMove AIAltUpHold;
    public IMapCharacterMove AIAltDown;
    public IMapCharacterMove AIAltDownHold;
    public IMapCharacterMove AIAltInAirNeutral;
    public IMapCharacterMove AIAltNeutralInAirHold;
    public IMapCharacterMove AIAltInAirUp;
    public IMapCharacterMove AIAltInAirDown;

    public IMapCharacterMove AIJumpNeutral;
    public IMapCharacterMove AIJumpNeutralCharge;

    public IMapCharacterMove AIDefenseNeutral;
    public IMapCharacterMove AIDefenseUp;
    public IMapCharacterMove AIDefenseNeutralHold;

    /// <summary>
    /// Signed direction codes, up positive and down negative.
    /// </summary>
    public static int DIRECTION_NEUTRAL = 0;
    public static int DIRECTION_DOWN = -1;
    public static int DIRECTION_UP = 1;

    /// <summary>
    /// Animator parameter names. Awake hashes the ones used every frame; the rest are passed to the
    /// animator as strings.
    /// </summary>
    public static string MOVEDIR_X = "MoveDirX";
    public static string MOVEDIR_Y = "MoveDirY";

    public static string ACTION_JUMP = "ActionJump";
    public static string IS_FALLING = "IsFalling";
    public static string IS_WALLHANG = "IsWallHang";
    public static string ACTION_TAUNT = "ActionTaunt";
    public static string IS_PUNISHED = "IsPunished";
    public static string IS_PUNISHED_TRIGGER = "IsPunishedTrigger";
    public static string IS_JUMPING = "IsJumping";
    public static string ACTION_IS_SUPERCHARGED = "IsActionSuperCharged";
    public static string ACTION_CHARGEAMOUNT = "ActionChargeAmount";
    public static string ACTION_STOPMOVE = "ActionStopMove";
    public static string ACTION_SPAWNING = "ActionIsSpawning";
    public static string MOVE_ISCHARING = "MoveIsCharging";
    public static string DIRECTION_INT = "DirectionOfMove";
    public static string COMBO_COUNTER = "ComboCountNumber";
    public static string ACTION_MOVECANCELLED = "ActionMoveCancelled";

    /// <summary>
    /// Position recorded on entering the punished state. ActionIsPunishedSuperUpdate measures
    /// distance from it to end the launch early.
    /// </summary>
    private Vector2 PunishedStartLocation;
    private float DistanceFromPunishedStartLocation;

    /// <summary>
    /// Wall-jump impulse written straight into moveDirection. The x sign is chosen from facing in
    /// WallHang_SuperUpdate.
    /// </summary>
    public float WallJump_PropellAmntX = 35f;
    public float WallJump_PropellAmntY = 35f;

    /// <summary>
    /// Scales GravitySpeed into the fixed slide speed while hanging. The y velocity is set to 1 -
    /// GravitySpeed * WallFriction_Coeff, so with GravitySpeed 40 and the default 0.1 it is -3 each
    /// update.
    /// </summary>
    public float WallFriction_Coeff = .1f;

    public float IdleTimeUntilTaunt = 3f;
    public float ChanceOfTauntAfterIdle = 0.3f;

    public float InAirSmoothDampingAmt = .05f;

    /// <summary>
    /// Deceleration in units per second for the drag helpers. The plain and Y versions use it as
    /// is, LowDrag halves it and HighDrag multiplies it by four. At 100 and 60 fps, an x speed of
    /// 20 reaches zero in about 0.2 s with the plain helper.
    /// </summary>
    public float WalkableFrictionAmnt = 100f;

    /// <summary>
    /// Rate, per second of controller.deltaTime, at which the jump, upward-move and fall helpers
    /// steer the planar velocity toward the stick target.
    /// </summary>
    public float InAirHorizontalAcceleration = 100f;

    private float colorLerpTime = 0f;

    /// <summary>
    /// Cleared on entering Idle or None unless the previous state was Taunt, so a taunt that ends
    /// in idle leaves it set.
    /// </summary>
    private bool HasTauntedForThisIdle;

    public string AudioToPlayOnPunish = string.Empty;
    public string AudioToPlayOnJump = string.Empty;

    private float InAirXVelocity;

    /// <summary>
    /// Reused each fall update to hold the stick target before it is scaled by speed, which avoids
    /// allocating a new vector.
    /// </summary>
    protected Vector2 CurrentFallHelper = default(Vector2);

    /// <summary>
    /// Seconds spent in FallTilt_EndDowntime after landing with sideways speed before switching to
    /// Run.
    /// </summary>
    public float FallFrontTilt_EndDowntime = .35f;
    /// <summary>
    /// Seconds spent in FallNeutral_EndDowntime after landing with no sideways speed before
    /// switching to Idle.
    /// </summary>
    public float FallNeutral_EndDowntime = .35f;

    public float WallHang_StartDowntime = .7f;
    public float WallHang_EndDowntime = .7f;
    public float LevelGrab_StartDowntime = 1f;
    public float LevelGrab_EndDowntime = 1f;

    /// <summary>
    /// Animator parameter hashes cached in Awake, so UpdateAnimationParameters does not hash
    /// strings on every call.
    /// </summary>
    private int AnimMoveXHash;
    private int AnimMoveYHash;
    private int AnimActionMoveIsChargingHash;

    private int AnimMoveChargeAmountHash;
    private int AnimComboCountHash;

    /// <summary>
    /// ResetToDefaultCharacter iterates both lists without a null check, so both must be assigned,
    /// even if empty.
    /// </summary>
    public List<GameObject> ObjectsToDeativateForDefault;
    public List<GameObject> ObjectToActivateForDefault;

    /// <summary>
    /// Optional effect. Both the punish enter and exit paths skip it when unassigned.
    /// </summary>
    public ParticleSystem FX_PunishedHitSmoke;
    public ParticleSystem FX_SpawningEffect;

    /// <summary>
    /// Particle lists stored by PlayChargedAnimationInXSeconds for the delayed PlayChargedAnimation
    /// call, and cleared by CancelAnimation.
    /// </summary>
    private List<ParticleSystem> CurrentParticleSystemQueuedToPlay;
    private List<ParticleSystem> CurrentParticleSystemToStop;

    /// <summary>
    /// Each flag holds the last value passed to the matching IsActivate*ChargeController.
    /// DoEarlySuperUpdate re-enables a group only while its flag is false.
    /// </summary>
    private bool IsPrimaryMoveActivated;
    private bool IsAltMoveActivated;
    private bool IsDefenseMoveActivated;
    private bool IsJumpMoveActivated;

    private AudioObject after;

    /// <summary>
    /// Scratch values for ActionIsPunishedSuperUpdate. Other helpers declare locals with the same
    /// names, which shadow these fields inside those methods.
    /// </summary>
    private float CurrentMagnitude;
    private Vector2 planarMoveDirection;
    private Vector2 verticalMoveDirection;
    private Vector2 totalPostMoveDirection;

    protected override void Awake()
    {
        // The base setup runs before anything here reads animator state or slots.
        base.Awake();

        // Hashing once here lets UpdateAnimationParameters pass ints to the animator.
        AnimMoveXHash = Animator.StringToHash(MOVEDIR_X);
        AnimMoveYHash = Animator.StringToHash(MOVEDIR_Y);
        AnimActionMoveIsChargingHash = Animator.StringToHash(MOVE_ISCHARING);
        AnimMoveChargeAmountHash = Animator.StringToHash(ACTION_CHARGEAMOUNT);
        AnimComboCountHash = Animator.StringToHash(COMBO_COUNTER);

        AIHelper = GetComponent<PlayerCharacterAIHelper>();

        // The checks run in declaration order, except that AltUpHold is added before AltUp and
        // AltDownHold before AltDown. A slot whose Name is null passes the test, because null
        // differs from string.Empty.
        if (AIPrimaryNeutral != null && AIPrimaryNeutral.Name != string.Empty)
            AllIMapMoves.Add(AIPrimaryNeutral);

        if (AIPrimaryNeutralHold != null && AIPrimaryNeutralHold.Name != string.Empty)
            AllIMapMoves.Add(AIPrimaryNeutralHold);

        if (AIPrimaryUp != null && AIPrimaryUp.Name != string.Empty)
            AllIMapMoves.Add(AIPrimaryUp);

        if (AIPrimaryDown != null && AIPrimaryDown.Name != string.Empty)
            AllIMapMoves.Add(AIPrimaryDown);

        if (AIPrimaryNeutralInAir != null && AIPrimaryNeutralInAir.Name != string.Empty)
            AllIMapMoves.Add(AIPrimaryNeutralInAir);

        if (AIPrimaryNeutralHoldInAir != null && AIPrimaryNeutralHoldInAir.Name != string.Empty)
            AllIMapMoves.Add(AIPrimaryNeutralHoldInAir);

        if (AIAltNeutral != null && AIAltNeutral.Name != string.Empty)
            AllIMapMoves.Add(AIAltNeutral);

        if (AIAltNeutralHold != null && AIAltNeutralHold.Name != string.Empty)
            AllIMapMoves.Add(AIAltNeutralHold);

        if (AIAltUpHold != null && AIAltUpHold.Name != string.Empty)
            AllIMapMoves.Add(AIAltUpHold);

        if (AIAltUp != null && AIAltUp.Name != string.Empty)
            AllIMapMoves.Add(AIAltUp);

        if (AIAltDownHold != null && AIAltDownHold.Name != string.Empty)
            AllIMapMoves.Add(AIAltDownHold);

        if (AIAltDown != null && AIAltDown.Name != string.Empty)
            AllIMapMoves.Add(AIAltDown);

        if (AIAltInAirNeutral != null && AIAltInAirNeutral.Name != string.Empty)
            AllIMapMoves.Add(AIAltInAirNeutral);

        if (AIAltNeutralInAirHold != null && AIAltNeutralInAirHold.Name != string.Empty)
            AllIMapMoves.Add(AIAltNeutralInAirHold);

        if (AIAltInAirUp != null && AIAltInAirUp.Name != string.Empty)
            AllIMapMoves.Add(AIAltInAirUp);

        if (AIAltInAirDown != null && AIAltInAirDown.Name != string.Empty)
            AllIMapMoves.Add(AIAltInAirDown);

        if (AIJumpNeutral != null && AIJumpNeutral.Name != string.Empty)
            AllIMapMoves.Add(AIJumpNeutral);

        if (AIJumpNeutralCharge != null && AIJumpNeutralCharge.Name != string.Empty)
            AllIMapMoves.Add(AIJumpNeutralCharge);

        if (AIDefenseNeutral != null && AIDefenseNeutral.Name != string.Empty)
            AllIMapMoves.Add(AIDefenseNeutral);

        if (AIDefenseUp != null && AIDefenseUp.Name != string.Empty)
            AllIMapMoves.Add(AIDefenseUp);

        if (AIDefenseNeutralHold != null && AIDefenseNeutralHold.Name != string.Empty)
            AllIMapMoves.Add(AIDefenseNeutralHold);
    }

    /// <summary>
    /// Pushes the resolved state into the animator. MoveDirX is mirrored by facing, so it is
    /// positive when moving the way the character faces: facing left with moveDirection.x = -5
    /// sends 5.
    /// </summary>
    public override void UpdateAnimationParameters(PlayerState resultState)
    {
        float facingXDir = facingRight ? resultState.moveDirection.x : -resultState.moveDirection.x;

        animator.SetFloat(AnimMoveXHash, facingXDir);
        animator.SetFloat(AnimMoveYHash, resultState.moveDirection.y);
        animator.SetFloat(AnimMoveChargeAmountHash, resultState.MoveChargedAmount);
        animator.SetInteger(AnimComboCountHash, resultState.ComboCounter);

        // The charging bool is written only when it differs from the animator's current value,
        // leaving it untouched on unchanged frames.
        if (resultState.IsMoveCharging != animator.GetBool(AnimActionMoveIsChargingHash))
        {
            animator.SetBool(AnimActionMoveIsChargingHash, resultState.IsMoveCharging);
        }
    }

    /// <summary>
    /// Stores both lists and schedules PlayChargedAnimation by name after Time seconds. A second
    /// call before the first fires replaces the lists and adds another pending Invoke, and both
    /// calls then act on the newest lists.
    /// </summary>
    public void PlayChargedAnimationInXSeconds(List<ParticleSystem> particleSystem, List<ParticleSystem> particlesToStop, float Time)
    {
        CurrentParticleSystemQueuedToPlay = particleSystem;
        CurrentParticleSystemToStop = particlesToStop;
        Invoke("PlayChargedAnimation", Time);
    }

    /// <summary>
    /// Plays the queued systems, then stops the others, skipping either list when null. The lists
    /// are kept afterwards, so a later CancelAnimation can still stop what was played.
    /// </summary>
    private void PlayChargedAnimation()
    {
        if (CurrentParticleSystemQueuedToPlay != null)
            foreach (ParticleSystem item in CurrentParticleSystemQueuedToPlay)
            {
                item.Play();
            }

        if (CurrentParticleSystemToStop != null)
            foreach (ParticleSystem item in CurrentParticleSystemToStop)
            {
                item.Stop();
            }
    }

    /// <summary>
    /// With no play list stored, it returns before CancelInvoke. Otherwise it cancels every pending
    /// PlayChargedAnimation, stops the systems in the play list (not the stop list) and forgets
    /// both lists.
    /// </summary>
    public void CancelAnimation()
    {
        if (CurrentParticleSystemQueuedToPlay == null)
            return;

        CancelInvoke("PlayChargedAnimation");

        foreach (ParticleSystem item in CurrentParticleSystemQueuedToPlay)
        {
            item.Stop();
        }

        CurrentParticleSystemQueuedToPlay = null;
        CurrentParticleSystemToStop = null;
    }

    /// <summary>
    /// Switches the alt neutral, up-hold, down-hold and neutral-hold AI moves and the input
    /// controller's AltChargeController on or off together. AltUp, AltDown and the in-air alt slots
    /// are not touched. The AltChargeController is assumed non-null whenever playerinputcontroller
    /// exists.
    /// </summary>
    public void IsActivateAltChargeController(bool isActive)
    {
        if (isActive)
        {
            if (AIAltNeutral != null)
                AIAltNeutral.ActivateMove();

            if (AIAltUpHold != null)
                AIAltUpHold.ActivateMove();

            if (AIAltDownHold != null)
                AIAltDownHold.ActivateMove();

			if (AIAltNeutralHold != null)
				AIAltNeutralHold.ActivateMove();

            if (playerinputcontroller != null)
                playerinputcontroller.AltChargeController.ActivateMove();
        }
        else
        {
            if (AIAltNeutral != null)
                AIAltNeutral.DeactivateMove();

            if (AIAltUpHold != null)
                AIAltUpHold.DeactivateMove();

            if (AIAltDownHold != null)
                AIAltDownHold.DeactivateMove();

			if (AIAltNeutralHold != null)
				AIAltNeutralHold.DeactivateMove();

			if (playerinputcontroller != null)
                playerinputcontroller.AltChargeController.DeactivateMove();
        }

        // Recorded so DoEarlySuperUpdate knows whether the alt group still needs re-enabling.
        IsAltMoveActivated = isActive;
    }

    /// <summary>
    /// Same pattern for primary, covering only the two hold slots and the input controller's
    /// PrimaryChargeController.
    /// </summary>
    public void IsActivatePrimaryChargeController(bool isActive)
    {
        if (isActive)
        {
            if (AIPrimaryNeutralHold != null)
                AIPrimaryNeutralHold.ActivateMove();

            if (AIPrimaryNeutralHoldInAir != null)
                AIPrimaryNeutralHoldInAir.ActivateMove();

            if (playerinputcontroller != null)
                playerinputcontroller.PrimaryChargeController.ActivateMove();
        }
        else
        {
            if (AIPrimaryNeutralHold != null)
                AIPrimaryNeutralHold.DeactivateMove();

            if (AIPrimaryNeutralHoldInAir != null)
                AIPrimaryNeutralHoldInAir.DeactivateMove();

            if (playerinputcontroller != null)
                playerinputcontroller.PrimaryChargeController.DeactivateMove();
        }

        IsPrimaryMoveActivated = isActive;
    }

    /// <summary>
    /// Jump counterpart. Unlike primary, alt and defense, DoEarlySuperUpdate does not re-enable
    /// this group, so only an explicit call with true turns it back on.
    /// </summary>
    public void IsActivateJumpChargeController(bool isActive)
    {
        if (isActive)
        {
            if (AIJumpNeutral != null)
                AIJumpNeutral.ActivateMove();

            if (AIJumpNeutralCharge != null)
                AIJumpNeutralCharge.ActivateMove();

            if (playerinputcontroller != null)
                playerinputcontroller.JumpChargeController.ActivateMove();
        }
        else
        {
            if (AIJumpNeutral != null)
                AIJumpNeutral.DeactivateMove();

            if (AIJumpNeutralCharge != null)
                AIJumpNeutralCharge.DeactivateMove();

            if (playerinputcontroller != null)
                playerinputcontroller.JumpChargeController.DeactivateMove();
        }

        IsJumpMoveActivated = isActive;
    }

    /// <summary>
    /// Defense counterpart, covering the neutral and neutral-hold slots and the input controller's
    /// DefenseChargeController.
    /// </summary>
    public void IsActivateDefenseChargeController(bool isActive)
    {
        if (isActive)
        {
            if (AIDefenseNeutral != null)
                AIDefenseNeutral.ActivateMove();

            if (AIDefenseNeutralHold != null)
                AIDefenseNeutralHold.ActivateMove();

            if (playerinputcontroller != null)
                playerinputcontroller.DefenseChargeController.ActivateMove();
        }
        else
        {
            if (AIDefenseNeutral != null)
                AIDefenseNeutral.DeactivateMove();

            if (AIDefenseNeutralHold != null)
                AIDefenseNeutralHold.DeactivateMove();

            if (playerinputcontroller != null)
                playerinputcontroller.DefenseChargeController.DeactivateMove();
        }

        IsDefenseMoveActivated = isActive;
    }

    /// <summary>
    /// Restores the default look: objects in the deactivate list are switched off first and the
    /// activate list second, so an object in both ends up active. The hurtbox is then re-enabled if
    /// present, and the virtual hook runs last for subclass additions. Run entry and punish entry
    /// both call it.
    /// </summary>
    public void ResetToDefaultCharacter()
    {
        foreach (GameObject item in ObjectsToDeativateForDefault)
        {
            item.gameObject.SetActive(false);
        }

        foreach (GameObject item in ObjectToActivateForDefault)
        {
            item.gameObject.SetActive(true);
        }

        if (PlayerHurbox != null)
            PlayerHurbox.TurnOnHurtbox();

        ResetToDefaultCharacterOverride();
    }

    public virtual void ResetToDefaultCharacterOverride()
    {
    }

    /// <summary>
    /// Turns one update's input into a grounded _StartDowntime state. Buttons are tested in a fixed
    /// priority: primary, alt, defense, jump, ultimate, each with tap before hold. The first match
    /// wins and nothing pressed leaves currentState unchanged. Within a button, stick up or down
    /// beats sideways, so a diagonal gives the Up or Down move.
    /// </summary>
    public virtual void CheckAllRightDPadInputForStateChange_Grounded()
    {
        if (currentInput.IsPrimaryTapped)
        {
            // The vertical checks come first, so any nonzero y decides the move before x is looked
            // at.
            if (currentInput.MoveInput.y > 0)
            {
                currentState = PlayerStates.PrimaryUpTap_StartDowntime;
                return;
            }
            else if (currentInput.MoveInput.y < 0)
            {
                currentState = PlayerStates.PrimaryDownTap_StartDowntime;
                return;
            }
            else if (currentInput.MoveInput.x != 0 && (currentInput.MoveInput.x > 0) != ((currentPlayerState.moveDirection.x > 0)))
            {
                // Front versus rear compares the stick sign with the sign of the current x
                // velocity, not facingRight. A velocity of exactly 0 counts as not positive, so at
                // rest a right stick gives the rear tilt and a left stick the front tilt.
                currentState = PlayerStates.PrimaryRearTiltTap_StartDowntime;
                return;
            }
            else if (currentInput.MoveInput.x != 0 && (currentInput.MoveInput.x > 0) == ((currentPlayerState.moveDirection.x > 0)))
            {
                currentState = PlayerStates.PrimaryFrontTiltTap_StartDowntime;
                return;
            }
            else
            {
                // Reached when the stick is centred on both axes.
                currentState = PlayerStates.PrimaryNeutralTap_StartDowntime;
                return;
            }
        }
        else if (currentInput.IsPrimaryHold)
        {
            if (currentInput.MoveInput.y > 0)
            {
                currentState = PlayerStates.PrimaryUpHold_StartDowntime;
                return;
            }
            else if (currentInput.MoveInput.y < 0)
            {
                currentState = PlayerStates.PrimaryDownHold_StartDowntime;
                return;
            }
            else if (currentInput.MoveInput.x != 0 && (currentInput.MoveInput.x > 0) != ((currentPlayerState.moveDirection.x > 0)))
            {
                currentState = PlayerStates.PrimaryRearTiltHold_StartDowntime;
                return;
            }
            else if (currentInput.MoveInput.x != 0 && (currentInput.MoveInput.x > 0) == ((currentPlayerState.moveDirection.x > 0)))
            {
                currentState = PlayerStates.PrimaryFrontTiltHold_StartDowntime;
                return;
            }
            else
            {
                currentState = PlayerStates.PrimaryNeutralHold_StartDowntime;
                return;
            }
        }
        else if (currentInput.IsAltTapped)
        {
            if (currentInput.MoveInput.y > 0)
            {
                currentState = PlayerStates.AltUpTap_StartDowntime;
                return;
            }
            else if (currentInput.MoveInput.y < 0)
            {
                currentState = PlayerStates.AltDownTap_StartDowntime;
                return;
            }
            else if (currentInput.MoveInput.x != 0 && (currentInput.MoveInput.x > 0) != ((currentPlayerState.moveDirection.x > 0)))
            {
                currentState = PlayerStates.AltRearTiltTap_StartDowntime;
                return;
            }
            else if (currentInput.MoveInput.x != 0 && (currentInput.MoveInput.x > 0) == ((currentPlayerState.moveDirection.x > 0)))
            {
                currentState = PlayerStates.AltFrontTiltTap_StartDowntime;
                return;
            }
            else
            {
                currentState = PlayerStates.AltNeutralTap_StartDowntime;
                return;
            }
        }
        else if (currentInput.IsAltHold)
        {
            if (currentInput.MoveInput.y > 0)
            {
                currentState = PlayerStates.AltUpHold_StartDowntime;
                return;
            }
            else if (currentInput.MoveInput.y < 0)
            {
                currentState = PlayerStates.AltDownHold_StartDowntime;
                return;
            }
            else if (currentInput.MoveInput.x != 0 && (currentInput.MoveInput.x > 0) != ((currentPlayerState.moveDirection.x > 0)))
            {
                currentState = PlayerStates.AltRearTiltHold_StartDowntime;
                return;
            }
            else if (currentInput.MoveInput.x != 0 && (currentInput.MoveInput.x > 0) == ((currentPlayerState.moveDirection.x > 0)))
            {
                currentState = PlayerStates.AltFrontTiltHold_StartDowntime;
                return;
            }
            else
            {
                currentState = PlayerStates.AltNeutralHold_StartDowntime;
                return;
            }
        }
        else if (currentInput.IsDefenseTapped)
        {
            if (currentInput.MoveInput.y > 0)
            {
                currentState = PlayerStates.DefenseUpTap_StartDowntime;
                return;
            }
            else if (currentInput.MoveInput.y < 0)
            {
                currentState = PlayerStates.DefenseDownTap_StartDowntime;
                return;
            }
            else if (currentInput.MoveInput.x != 0 && (currentInput.MoveInput.x > 0) != ((currentPlayerState.moveDirection.x > 0)))
            {
                currentState = PlayerStates.DefenseRearTiltTap_StartDowntime;
                return;
            }
            else if (currentInput.MoveInput.x != 0 && (currentInput.MoveInput.x > 0) == ((currentPlayerState.moveDirection.x > 0)))
            {
                currentState = PlayerStates.DefenseFrontTiltTap_StartDowntime;
                return;
            }
            else
            {
                currentState = PlayerStates.DefenseNeutralTap_StartDowntime;
                return;
            }
        }
        else if (currentInput.IsDefenseHold)
        {
            if (currentInput.MoveInput.y > 0)
            {
                currentState = PlayerStates.DefenseUpHold_StartDowntime;
                return;
            }
            else if (currentInput.MoveInput.y < 0)
            {
                currentState = PlayerStates.DefenseDownHold_StartDowntime;
                return;
            }
            else if (currentInput.MoveInput.x != 0 && (currentInput.MoveInput.x > 0) != ((currentPlayerState.moveDirection.x > 0)))
            {
                currentState = PlayerStates.DefenseRearTiltHold_StartDowntime;
                return;
            }
            else if (currentInput.MoveInput.x != 0 && (currentInput.MoveInput.x > 0) == ((currentPlayerState.moveDirection.x > 0)))
            {
                currentState = PlayerStates.DefenseFrontTiltHold_StartDowntime;
                return;
            }
            else
            {
                currentState = PlayerStates.DefenseNeutralHold_StartDowntime;
                return;
            }
        }
        else if (currentInput.IsJumpTapped)
        {
            if (currentInput.MoveInput.y > 0)
            {
                currentState = PlayerStates.JumpUpTap_StartDowntime;
                return;
            }
            else if (currentInput.MoveInput.y < 0)
            {
                currentState = PlayerStates.JumpDownTap_StartDowntime;
                return;
            }
            else if (currentInput.MoveInput.x != 0 && (currentInput.MoveInput.x > 0) != ((currentPlayerState.moveDirection.x > 0)))
            {
                currentState = PlayerStates.JumpRearTiltTap_StartDowntime;
                return;
            }
            else if (currentInput.MoveInput.x != 0 && (currentInput.MoveInput.x > 0) == ((currentPlayerState.moveDirection.x > 0)))
            {
                currentState = PlayerStates.JumpFrontTiltTap_StartDowntime;
                return;
            }
            else
            {
                currentState = PlayerStates.JumpNeutralTap_StartDowntime;
                return;
            }
        }
        else if (currentInput.IsJumpHold)
        {
            if (currentInput.MoveInput.y > 0)
            {
                currentState = PlayerStates.JumpUpHold_StartDowntime;
                return;
            }
            else if (currentInput.MoveInput.y < 0)
            {
                currentState = PlayerStates.JumpDownHold_StartDowntime;
                return;
            }
            else if (currentInput.MoveInput.x != 0 && (currentInput.MoveInput.x > 0) != ((currentPlayerState.moveDirection.x > 0)))
            {
                currentState = PlayerStates.JumpRearTiltHold_StartDowntime;
                return;
            }
            else if (currentInput.MoveInput.x != 0 && (currentInput.MoveInput.x > 0) == ((currentPlayerState.moveDirection.x > 0)))
            {
                currentState = PlayerStates.JumpFrontTiltHold_StartDowntime;
                return;
            }
            else
            {
                currentState = PlayerStates.JumpNeutralHold_StartDowntime;
                return;
            }
        }
        else if (currentInput.IsUltimateTapped)
        {
            if (currentInput.MoveInput.y > 0)
            {
                currentState = PlayerStates.UltimateUpTap_StartDowntime;
                return;
            }
            else if (currentInput.MoveInput.y < 0)
            {
                currentState = PlayerStates.UltimateDownTap_StartDowntime;
                return;
            }
            else if (currentInput.MoveInput.x != 0 && (currentInput.MoveInput.x > 0) != ((currentPlayerState.moveDirection.x > 0)))
            {
                currentState = PlayerStates.UltimateRearTiltTap_StartDowntime;
                return;
            }
            else if (currentInput.MoveInput.x != 0 && (currentInput.MoveInput.x > 0) == ((currentPlayerState.moveDirection.x > 0)))
            {
                currentState = PlayerStates.UltimateFrontTiltTap_StartDowntime;
                return;
            }
            else
            {
                currentState = PlayerStates.UltimateNeutralTap_StartDowntime;
                return;
            }
        }
        else if (currentInput.IsUltimateHold)
        {
            if (currentInput.MoveInput.y > 0)
            {
                currentState = PlayerStates.UltimateUpHold_StartDowntime;
                return;
            }
            else if (currentInput.MoveInput.y < 0)
            {
                currentState = PlayerStates.UltimateDownHold_StartDowntime;
                return;
            }
            else if (currentInput.MoveInput.x != 0 && (currentInput.MoveInput.x > 0) != ((currentPlayerState.moveDirection.x > 0)))
            {
                currentState = PlayerStates.UltimateRearTiltHold_StartDowntime;
                return;
            }
            else if (currentInput.MoveInput.x != 0 && (currentInput.MoveInput.x > 0) == ((currentPlayerState.moveDirection.x > 0)))
            {
                currentState = PlayerStates.UltimateFrontTiltHold_StartDowntime;
                return;
            }
            else
            {
                currentState = PlayerStates.UltimateNeutralHold_StartDowntime;
                return;
            }
        }
    }

    /// <summary>
    /// Airborne twin of the grounded reader, choosing InAir _StartDowntime states with the same
    /// button priority and vertical-first rule. It tests front before rear, but the two conditions
    /// are exact opposites, so the order changes no result. The zero-velocity rule for x applies
    /// here too.
    /// </summary>
    public virtual void CheckAllRightDPadInputForStateChange_InAir()
    {
        if (currentInput.IsPrimaryTapped)
        {
            if (currentInput.MoveInput.y > 0)
            {
                currentState = PlayerStates.PrimaryInAirUpTap_StartDowntime;
                return;
            }
            else if (currentInput.MoveInput.y < 0)
            {
                currentState = PlayerStates.PrimaryInAirDownTap_StartDowntime;
                return;
            }
            // attacking forward?
            else if (currentInput.MoveInput.x != 0 && (currentInput.MoveInput.x > 0) == ((currentPlayerState.moveDirection.x > 0)))
            {
                currentState = PlayerStates.PrimaryInAirFrontTiltTap_StartDowntime;
                return;
            }
            // attacking backwards
            else if (currentInput.MoveInput.x != 0 && (currentInput.MoveInput.x > 0) != ((currentPlayerState.moveDirection.x > 0)))
            {
                currentState = PlayerStates.PrimaryInAirRearTiltTap_StartDowntime;
                return;
            }
            else
            {
                // A centred stick gives the neutral in-air variant.
                currentState = PlayerStates.PrimaryInAirNeutralTap_StartDowntime;
                return;
            }
        }
        else if (currentInput.IsPrimaryHold)
        {
            if (currentInput.MoveInput.y > 0)
            {
                currentState = PlayerStates.PrimaryInAirUpHold_StartDowntime;
                return;
            }
            else if (currentInput.MoveInput.y < 0)
            {
                currentState = PlayerStates.PrimaryInAirDownHold_StartDowntime;
                return;
            }
            // attacking forward?
            else if (currentInput.MoveInput.x != 0 && (currentInput.MoveInput.x > 0) == ((currentPlayerState.moveDirection.x > 0)))
            {
                currentState = PlayerStates.PrimaryInAirFrontTiltHold_StartDowntime;
                return;
            }
            // attacking backwards
            else if (currentInput.MoveInput.x != 0 && (currentInput.MoveInput.x > 0) != ((currentPlayerState.moveDirection.x > 0)))
            {
                currentState = PlayerStates.PrimaryInAirRearTiltHold_StartDowntime;
                return;
            }
            else
            {
                currentState = PlayerStates.PrimaryInAirNeutralHold_StartDowntime;
                return;
            }
        }
        else if (currentInput.IsAltTapped)
        {
            if (currentInput.MoveInput.y > 0)
            {
                currentState = PlayerStates.AltInAirUpTap_StartDowntime;
                return;
            }
            else if (currentInput.MoveInput.y < 0)
            {
                currentState = PlayerStates.AltInAirDownTap_StartDowntime;
                return;
            }
            // attacking forward?
            else if (currentInput.MoveInput.x != 0 && (currentInput.MoveInput.x > 0) == ((currentPlayerState.moveDirection.x > 0)))
            {
                currentState = PlayerStates.AltInAirFrontTiltTap_StartDowntime;
                return;
            }
            // attacking backwards
            else if (currentInput.MoveInput.x != 0 && (currentInput.MoveInput.x > 0) != ((currentPlayerState.moveDirection.x > 0)))
            {
                currentState = PlayerStates.AltInAirRearTiltTap_StartDowntime;
                return;
            }
            else
            {
                currentState = PlayerStates.AltInAirNeutralTap_StartDowntime;
                return;
            }
        }
        else if (currentInput.IsAltHold)
        {
            if (currentInput.MoveInput.y > 0)
            {
                currentState = PlayerStates.AltInAirUpHold_StartDowntime;
                return;
            }
            else if (currentInput.MoveInput.y < 0)
            {
                currentState = PlayerStates.AltInAirDownHold_StartDowntime;
                return;
            }
            // attacking forward?
            else if (currentInput.MoveInput.x != 0 && (currentInput.MoveInput.x > 0) == ((currentPlayerState.moveDirection.x > 0)))
            {
                currentState = PlayerStates.AltInAirFrontTiltHold_StartDowntime;
                return;
            }
            // attacking backwards
            else if (currentInput.MoveInput.x != 0 && (currentInput.MoveInput.x > 0) != ((currentPlayerState.moveDirection.x > 0)))
            {
                currentState = PlayerStates.AltInAirRearTiltHold_StartDowntime;
                return;
            }
            else
            {
                currentState = PlayerStates.AltInAirNeutralHold_StartDowntime;
                return;
            }
        }
        else if (currentInput.IsDefenseTapped)
        {
            if (currentInput.MoveInput.y > 0)
            {
                currentState = PlayerStates.DefenseInAirUpTap_StartDowntime;
                return;
            }
            else if (currentInput.MoveInput.y < 0)
            {
                currentState = PlayerStates.DefenseInAirDownTap_StartDowntime;
                return;
            }
            // attacking forward?
            else if (currentInput.MoveInput.x != 0 && (currentInput.MoveInput.x > 0) == ((currentPlayerState.moveDirection.x > 0)))
            {
                currentState = PlayerStates.DefenseInAirFrontTiltTap_StartDowntime;
                return;
            }
            // attacking backwards
            else if (currentInput.MoveInput.x != 0 && (currentInput.MoveInput.x > 0) != ((currentPlayerState.moveDirection.x > 0)))
            {
                currentState = PlayerStates.DefenseInAirRearTiltTap_StartDowntime;
                return;
            }
            else
            {
                currentState = PlayerStates.DefenseInAirNeutralTap_StartDowntime;
                return;
            }
        }
        else if (currentInput.IsDefenseHold)
        {
            if (currentInput.MoveInput.y > 0)
            {
                currentState = PlayerStates.DefenseInAirUpHold_StartDowntime;
                return;
            }
            else if (currentInput.MoveInput.y < 0)
            {
                currentState = PlayerStates.DefenseInAirDownHold_StartDowntime;
                return;
            }
            // attacking forward?
            else if (currentInput.MoveInput.x != 0 && (currentInput.MoveInput.x > 0) == ((currentPlayerState.moveDirection.x > 0)))
            {
                currentState = PlayerStates.DefenseInAirFrontTiltHold_StartDowntime;
                return;
            }
            // attacking backwards
            else if (currentInput.MoveInput.x != 0 && (currentInput.MoveInput.x > 0) != ((currentPlayerState.moveDirection.x > 0)))
            {
                currentState = PlayerStates.DefenseInAirRearTiltHold_StartDowntime;
                return;
            }
            else
            {
                currentState = PlayerStates.DefenseInAirNeutralHold_StartDowntime;
                return;
            }
        }
        else if (currentInput.IsJumpTapped)
        {
            if (currentInput.MoveInput.y > 0)
            {
                currentState = PlayerStates.JumpInAirUpTap_StartDowntime;
                return;
            }
            else if (currentInput.MoveInput.y < 0)
            {
                currentState = PlayerStates.JumpInAirDownTap_StartDowntime;
                return;
            }
            // attacking forward?
            else if (currentInput.MoveInput.x != 0 && (currentInput.MoveInput.x > 0) == ((currentPlayerState.moveDirection.x > 0)))
            {
                currentState = PlayerStates.JumpInAirFrontTiltTap_StartDowntime;
                return;
            }
            // attacking backwards
            else if (currentInput.MoveInput.x != 0 && (currentInput.MoveInput.x > 0) != ((currentPlayerState.moveDirection.x > 0)))
            {
                currentState = PlayerStates.JumpInAirRearTiltTap_StartDowntime;
                return;
            }
            else
            {
                currentState = PlayerStates.JumpInAirNeutralTap_StartDowntime;
                return;
            }
        }
        else if (currentInput.IsJumpHold)
        {
            if (currentInput.MoveInput.y > 0)
            {
                currentState = PlayerStates.JumpInAirUpHold_StartDowntime;
                return;
            }
            else if (currentInput.MoveInput.y < 0)
            {
                currentState = PlayerStates.JumpInAirDownHold_StartDowntime;
                return;
            }
            // attacking forward?
            else if (currentInput.MoveInput.x != 0 && (currentInput.MoveInput.x > 0) == ((currentPlayerState.moveDirection.x > 0)))
            {
                currentState = PlayerStates.JumpInAirFrontTiltHold_StartDowntime;
                return;
            }
            // attacking backwards
            else if (currentInput.MoveInput.x != 0 && (currentInput.MoveInput.x > 0) != ((currentPlayerState.moveDirection.x > 0)))
            {
                currentState = PlayerStates.JumpInAirRearTiltHold_StartDowntime;
                return;
            }
            else
            {
                currentState = PlayerStates.JumpInAirNeutralHold_StartDowntime;
                return;
            }
        }
        else if (currentInput.IsUltimateTapped)
        {
            if (currentInput.MoveInput.y > 0)
            {
                currentState = PlayerStates.UltimateInAirUpTap_StartDowntime;
                return;
            }
            else if (currentInput.MoveInput.y < 0)
            {
                currentState = PlayerStates.UltimateInAirDownTap_StartDowntime;
                return;
            }
            // attacking forward?
            else if (currentInput.MoveInput.x != 0 && (currentInput.MoveInput.x > 0) == ((currentPlayerState.moveDirection.x > 0)))
            {
                currentState = PlayerStates.UltimateInAirFrontTiltTap_StartDowntime;
                return;
            }
            // attacking backwards
            else if (currentInput.MoveInput.x != 0 && (currentInput.MoveInput.x > 0) != ((currentPlayerState.moveDirection.x > 0)))
            {
                currentState = PlayerStates.UltimateInAirRearTiltTap_StartDowntime;
                return;
            }
            else
            {
                currentState = PlayerStates.UltimateInAirNeutralTap_StartDowntime;
                return;
            }
        }
        else if (currentInput.IsUltimateHold)
        {
            if (currentInput.MoveInput.y > 0)
            {
                currentState = PlayerStates.UltimateInAirUpHold_StartDowntime;
                return;
            }
            else if (currentInput.MoveInput.y < 0)
            {
                currentState = PlayerStates.UltimateInAirDownHold_StartDowntime;
                return;
            }
            // attacking forward?
            else if (currentInput.MoveInput.x != 0 && (currentInput.MoveInput.x > 0) == ((currentPlayerState.moveDirection.x > 0)))
            {
                currentState = PlayerStates.UltimateInAirFrontTiltHold_StartDowntime;
                return;
            }
            // attacking backwards
            else if (currentInput.MoveInput.x != 0 && (currentInput.MoveInput.x > 0) != ((currentPlayerState.moveDirection.x > 0)))
            {
                currentState = PlayerStates.UltimateInAirRearTiltHold_StartDowntime;
                return;
            }
            else
            {
                currentState = PlayerStates.UltimateInAirNeutralHold_StartDowntime;
                return;
            }
        }
    }

    /// <summary>
    /// True when either stick axis is nonzero or any tap or hold flag for the five buttons is set.
    /// </summary>
    public bool IsAnyButtonPressed()
    {
        return currentInput.MoveInput.y != 0
                                  || currentInput.IsUltimateHold
                                  || currentInput.IsUltimateTapped
                                  || currentInput.MoveInput.x != 0
                                  || currentInput.IsPrimaryHold
                                  || currentInput.IsPrimaryTapped
                                  || currentInput.IsAltHold
                                  || currentInput.IsAltTapped
                                  || currentInput.IsJumpHold
                                  || currentInput.IsJumpTapped
                                  || currentInput.IsDefenseHold
                                  || currentInput.IsDefenseTapped;
    }

    /// <summary>
    /// MoveTowards never overshoots, so x settles exactly at zero. At WalkableFrictionAmnt 100 and
    /// deltaTime 0.02, each call removes 2, taking an x of 10 to rest in five calls.
    /// </summary>
    public void ActionIdleCharacterX()
    {
        moveDirection.x = Mathf.MoveTowards(moveDirection.x, 0f, WalkableFrictionAmnt * currentInput.deltaTime);
    }

    /// <summary>
    /// Only upward speed is damped, toward zero at 30 units per second. Falling speed is left to
    /// other code.
    /// </summary>
    public void ActionDampenCharacterYFromAirMove()
    {
        if (moveDirection.y > 0f)
        {
            moveDirection.y = Mathf.MoveTowards(moveDirection.y, 0f, currentInput.deltaTime * 30);
        }
    }

    /// <summary>
    /// Half the normal friction, so the character slides twice as far.
    /// </summary>
    public void ActionIdleCharacterLowDragX()
    {
        moveDirection.x = Mathf.MoveTowards(moveDirection.x, 0f, (WalkableFrictionAmnt / 2) * currentInput.deltaTime);
    }

    /// <summary>
    /// Unlike the damping helper above, this pulls y toward zero from either direction at the full
    /// friction rate.
    /// </summary>
    public void ActionCharacterHighDragY()
    {
        moveDirection.y = Mathf.MoveTowards(moveDirection.y, 0f, (WalkableFrictionAmnt ) * currentInput.deltaTime);
    }

    /// <summary>
    /// Four times normal friction. MoveCancelled uses it for a quick grounded stop.
    /// </summary>
    public void ActionIdleCharacterHighDragX()
    {
        moveDirection.x = Mathf.MoveTowards(moveDirection.x, 0f, (WalkableFrictionAmnt * 4) * currentInput.deltaTime);
    }

    /// <summary>
    /// Accelerates x toward stick x times RunSpeed. The speed powerup scales both the target and
    /// the rate: with RunSpeed 10, RunAcceleration 50, multiplier 1.5 and full stick, the target is
    /// 15 and each step is 75 * deltaTime.
    /// </summary>
    public void ActionMoveCharacterX()
    {
        float speed = RunSpeed;
        float acceleration = RunAcceleration;
        if (IsSpeedPowerupOn)
        {
            speed *= SpeedPowerupMultiplier;
            acceleration *= SpeedPowerupMultiplier;
        }
        moveDirection.x = Mathf.MoveTowards(moveDirection.x, currentInput.MoveInput.x * speed, acceleration * currentInput.deltaTime);
    }

    /// <summary>
    /// Same math as the grounded version. FallNeutral_EndDowntime uses it while the landing plays.
    /// </summary>
    public void ActionMoveCharacterXInAir()
    {
        float speed = RunSpeed;
        float acceleration = RunAcceleration;
        if (IsSpeedPowerupOn)
        {
            speed *= SpeedPowerupMultiplier;
            acceleration *= SpeedPowerupMultiplier;
        }

        moveDirection.x = Mathf.MoveTowards(moveDirection.x, currentInput.MoveInput.x * speed, acceleration * currentInput.deltaTime);
    }

    /// <summary>
    /// Shows hurtbox state through transparency: each renderer keeps its RGB and gets alpha 1 when
    /// on or 0.5 when off. PlayerHurbox is used without a null check here, unlike in
    /// ResetToDefaultCharacter.
    /// </summary>
    public void UpdateHurtboxActiveState(bool state)
    {
        float alphaState = 1f;
        if (!state)
        {
            alphaState = .5f;
        }

        foreach (var render in renderers)
        {
            var col = render.color;
            col.a = alphaState;
            render.color = col;
        }

        if (state)
        {
            PlayerHurbox.TurnOnHurtbox();
        }
        else
        {
            PlayerHurbox.TurnOffHurtbox();
        }
    }

    /// <summary>
    /// Parameterless wrapper so Invoke can call it by name.
    /// </summary>
    public void SetActiveHurtboxActiveState()
    {
        UpdateHurtboxActiveState(true);
    }

    /// <summary>
    /// The hurtbox goes off and is scheduled back on after 1 s. Spawning itself leaves for Idle
    /// after 0.5 s, so the first half second of Idle still has no hurtbox.
    /// </summary>
    protected void Spawning_EnterState()
    {
        animator.SetTrigger(ACTION_SPAWNING);
        UpdateHurtboxActiveState(false);
        Invoke("SetActiveHurtboxActiveState", 1f);

        if (FX_SpawningEffect != null)
        {
            FX_SpawningEffect.gameObject.SetActive(true);
            FX_SpawningEffect.Play();
        }
    }

    protected void Spawning_SuperUpdate()
    {
        // Time-based exit, independent of input. Any button pressed during spawning is not read
        // here.
        if (TimeIntoState > .5f)
        {
            currentState = PlayerStates.Idle;
            return;
        }
    }

    protected void Spawning_ExitState()
    {
    }

    /// <summary>
    /// Mirrors Idle_EnterState. Coming from Taunt keeps HasTauntedForThisIdle, and any other origin
    /// clears it. The last damage source is forgotten and the falling flag is dropped.
    /// </summary>
    protected virtual void None_EnterState()
    {
        if (lastState != null && (PlayerStates)lastState != PlayerStates.Taunt)
        {
            HasTauntedForThisIdle = false;
        }
        gameCharacterScript.lastPlayerToDealMeDamage = null;
        animator.SetBool(IS_FALLING, false);
    }

    protected virtual void None_SuperUpdate()
    {
    }

    protected virtual void None_ExitState()
    {
    }

    protected virtual void Idle_EnterState()
    {
        if (lastState != null && (PlayerStates)lastState != PlayerStates.Taunt)
        {
            HasTauntedForThisIdle = false;
        }
        gameCharacterScript.lastPlayerToDealMeDamage = null;
        animator.SetBool(IS_FALLING, false);
    }

    /// <summary>
    /// Order matters: losing ground wins first, then the attack check, then running. Friction runs
    /// whenever Run was not chosen, including the update in which an attack state was picked.
    /// </summary>
    protected virtual void Idle_SuperUpdate()
    {
        if (!IsCharacterGrounded())
        {
            currentState = PlayerStates.Fall;
            return;
        }

        CheckAllRightDPadInputForStateChange_Grounded();

        // Stick input starts a run only if the check above picked no attack.
        if (currentInput.MoveInput.x != 0 && currentState == PlayerStates.Idle)
        {
            currentState = PlayerStates.Run;
            return;
        }
        else
        {
            ActionIdleCharacterX();
        }
    }

    protected virtual void Taunt_EnterState()
    {
        animator.SetTrigger(ACTION_TAUNT);
    }

    /// <summary>
    /// Only leaving the ground or moving the stick ends a taunt here. Buttons are not read, and no
    /// timed exit exists at this level.
    /// </summary>
    protected virtual void Taunt_SuperUpdate()
    {
        if (!IsCharacterGrounded())
        {
            currentState = PlayerStates.Fall;
            return;
        }

        if (currentInput.MoveInput.x != 0)
        {
            currentState = PlayerStates.Run;
            return;
        }
        else
        {
            ActionIdleCharacterX();
        }
    }

    /// <summary>
    /// Entering a run forgets the last damage source and restores the default character objects and
    /// hurtbox.
    /// </summary>
    protected virtual void Run_EnterState()
    {
        gameCharacterScript.lastPlayerToDealMeDamage = null;
        animator.SetBool(IS_FALLING, false);
        ResetToDefaultCharacter();
    }

    /// <summary>
    /// The override is empty and does not call the base, so impacts trigger nothing at this level.
    /// </summary>
    public override void ImpactOccuredThisUpdate()
    {
    }

    /// <summary>
    /// A wall grab needs the controller to allow it and the character to face the wall's side. It
    /// is checked before grounding, so running into a grabbable wall hangs even on the ground.
    /// </summary>
    protected virtual void Run_SuperUpdate()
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

        // With no stick x the run stops, unless the check above picked an attack.
        if (currentInput.MoveInput.x != 0)
        {
            ActionMoveCharacterX();
        }
        else if (currentState == PlayerStates.Run)
        {
            currentState = PlayerStates.Idle;
            return;
        }
    }

    /// <summary>
    /// The three punished hooks only delegate to the public Action* methods, which other code can
    /// also call.
    /// </summary>
    protected virtual void Punished_EnterState()
    {
        ActionIsPunishedEnterState();
    }

    protected virtual void Punished_SuperUpdate()
    {
        ActionIsPunishedSuperUpdate();
    }

    protected virtual void Punished_ExitState()
    {
        ActionIsPunishedExitState();
    }

    /// <summary>
    /// In this class every _StartDowntime state forwards to the next on its first update. Hold
    /// becomes tap, directional tap becomes neutral tap, neutral tap becomes the move itself, and a
    /// grounded move returns to Idle. Being virtual, any step can be replaced in a subclass.
    /// </summary>
    protected virtual void PrimaryNeutralTap_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.PrimaryNeutralTap;
    }

    /// <summary>
    /// Plays the stop animation, consumes the cancel flag so it does not fire again, and locks
    /// facing for the cancelled period.
    /// </summary>
    protected virtual void MoveCancelled_EnterState()
    {
        animator.SetTrigger(ACTION_STOPMOVE);
        IsCancelledMoveThisUpdate = false;
        controller.IsLockFacingDirection = true;
    }

    protected virtual void MoveCancelled_SuperUpdate()
    {
        // The state lasts Time_CancelledMove seconds from entry: entered at t=5 with 0.3, it stays
        // until t=5.3. In the air, falling runs with checks off, so no wall grab or attack can
        // start.
        if (timeEnteredState + Time_CancelledMove > Time.time)
        {
            //check for grounded
            if (IsCharacterGrounded())
            {
                ActionIdleCharacterHighDragX();
            }
            else
            {
                ActionFallRegularSuperUpdate(false);
            }

            return;
        }
        else
        {
            if (IsCharacterGrounded())
            {
                currentState = PlayerStates.Idle;
            }
            else
            {
                currentState = PlayerStates.Fall;
            }

            return;
        }
    }

    /// <summary>
    /// Zeroing Time_CancelledMove means the next cancel must set its own duration. The facing lock
    /// from entry is released.
    /// </summary>
    protected virtual void MoveCancelled_ExitState()
    {
        Time_CancelledMove = 0f;
        controller.IsLockFacingDirection = false;
    }

    protected virtual void PrimaryNeutralTap_SuperUpdate()
    {
        currentState = PlayerStates.Idle;
    }

    protected virtual void PrimaryUpTap_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.PrimaryNeutralTap_StartDowntime;
    }

    protected virtual void PrimaryFrontTiltTap_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.PrimaryNeutralTap_StartDowntime;
    }

    protected virtual void PrimaryRearTiltTap_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.PrimaryNeutralTap_StartDowntime;
    }

    protected virtual void PrimaryDownTap_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.PrimaryNeutralTap_StartDowntime;
    }

    /// <summary>
    /// Longest forwarding chain, one state change per hop: PrimaryUpHold_StartDowntime, then
    /// PrimaryUpTap_StartDowntime, then PrimaryNeutralTap_StartDowntime, then PrimaryNeutralTap,
    /// then Idle.
    /// </summary>
    protected virtual void PrimaryUpHold_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.PrimaryUpTap_StartDowntime;
    }

    protected virtual void PrimaryNeutralHold_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.PrimaryNeutralTap_StartDowntime;
    }

    protected virtual void PrimaryFrontTiltHold_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.PrimaryFrontTiltTap_StartDowntime;
    }

    protected virtual void PrimaryRearTiltHold_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.PrimaryRearTiltTap_StartDowntime;
    }

    protected virtual void PrimaryDownHold_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.PrimaryDownTap_StartDowntime;
    }

    /// <summary>
    /// In-air chains follow the same pattern but end in Fall instead of Idle.
    /// </summary>
    protected virtual void PrimaryInAirNeutralTap_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.PrimaryInAirNeutralTap;
    }

    protected virtual void PrimaryInAirNeutralTap_SuperUpdate()
    {
        currentState = PlayerStates.Fall;
    }

    protected virtual void PrimaryInAirUpTap_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.PrimaryInAirNeutralTap_StartDowntime;
    }

    protected virtual void PrimaryInAirFrontTiltTap_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.PrimaryInAirNeutralTap_StartDowntime;
    }

    protected virtual void PrimaryInAirRearTiltTap_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.PrimaryInAirNeutralTap_StartDowntime;
    }

    protected virtual void PrimaryInAirDownTap_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.PrimaryInAirNeutralTap_StartDowntime;
    }

    protected virtual void PrimaryInAirUpHold_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.PrimaryInAirUpTap_StartDowntime;
    }

    protected virtual void PrimaryInAirNeutralHold_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.PrimaryInAirNeutralTap_StartDowntime;
    }

    protected virtual void PrimaryInAirFrontTiltHold_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.PrimaryInAirFrontTiltTap_StartDowntime;
    }

    protected virtual void PrimaryInAirRearTiltHold_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.PrimaryInAirRearTiltTap_StartDowntime;
    }

    protected virtual void PrimaryInAirDownHold_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.PrimaryInAirDownTap_StartDowntime;
    }

    /// <summary>
    /// Alt states repeat the primary forwarding pattern, ending in Idle.
    /// </summary>
    protected virtual void AltNeutralTap_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.AltNeutralTap;
    }

    protected virtual void AltNeutralTap_SuperUpdate()
    {
        currentState = PlayerStates.Idle;
    }

    protected virtual void AltUpTap_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.AltNeutralTap_StartDowntime;
    }

    protected virtual void AltFrontTiltTap_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.AltNeutralTap_StartDowntime;
    }

    protected virtual void AltRearTiltTap_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.AltNeutralTap_StartDowntime;
    }

    protected virtual void AltDownTap_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.AltNeutralTap_StartDowntime;
    }

    protected virtual void AltUpHold_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.AltUpTap_StartDowntime;
    }

    protected virtual void AltNeutralHold_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.AltNeutralTap_StartDowntime;
    }

    protected virtual void AltFrontTiltHold_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.AltFrontTiltTap_StartDowntime;
    }

    protected virtual void AltRearTiltHold_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.AltRearTiltTap_StartDowntime;
    }

    protected virtual void AltDownHold_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.AltDownTap_StartDowntime;
    }

    /// <summary>
    /// In-air alt chain, ending in Fall.
    /// </summary>
    protected virtual void AltInAirNeutralTap_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.AltInAirNeutralTap;
    }

    protected virtual void AltInAirNeutralTap_SuperUpdate()
    {
        currentState = PlayerStates.Fall;
    }

    protected virtual void AltInAirUpTap_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.AltInAirNeutralTap_StartDowntime;
    }

    protected virtual void AltInAirFrontTiltTap_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.AltInAirNeutralTap_StartDowntime;
    }

    protected virtual void AltInAirRearTiltTap_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.AltInAirNeutralTap_StartDowntime;
    }

    protected virtual void AltInAirDownTap_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.AltInAirNeutralTap_StartDowntime;
    }

    protected virtual void AltInAirUpHold_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.AltInAirUpTap_StartDowntime;
    }

    protected virtual void AltInAirNeutralHold_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.AltInAirNeutralTap_StartDowntime;
    }

    protected virtual void AltInAirFrontTiltHold_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.AltInAirFrontTiltTap_StartDowntime;
    }

    protected virtual void AltInAirRearTiltHold_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.AltInAirRearTiltTap_StartDowntime;
    }

    protected virtual void AltInAirDownHold_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.AltInAirDownTap_StartDowntime;
    }

    /// <summary>
    /// Defense states repeat the same forwarding pattern, ending in Idle.
    /// </summary>
    protected virtual void DefenseNeutralTap_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.DefenseNeutralTap;
    }

    protected virtual void DefenseNeutralTap_SuperUpdate()
    {
        currentState = PlayerStates.Idle;
    }

    protected virtual void DefenseUpTap_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.DefenseNeutralTap_StartDowntime;
    }

    protected virtual void DefenseFrontTiltTap_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.DefenseNeutralTap_StartDowntime;
    }

    protected virtual void DefenseRearTiltTap_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.DefenseNeutralTap_StartDowntime;
    }

    protected virtual void DefenseDownTap_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.DefenseNeutralTap_StartDowntime;
    }

    protected virtual void DefenseUpHold_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.DefenseUpTap_StartDowntime;
    }

    protected virtual void DefenseNeutralHold_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.DefenseNeutralTap_StartDowntime;
    }

    protected virtual void DefenseFrontTiltHold_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.DefenseFrontTiltTap_StartDowntime;
    }

    protected virtual void DefenseRearTiltHold_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.DefenseRearTiltTap_StartDowntime;
    }

    protected virtual void DefenseDownHold_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.DefenseDownTap_StartDowntime;
    }

    /// <summary>
    /// In-air defense chain, ending in Fall.
    /// </summary>
    protected virtual void DefenseInAirNeutralTap_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.DefenseInAirNeutralTap;
    }

    protected virtual void DefenseInAirNeutralTap_SuperUpdate()
    {
        currentState = PlayerStates.Fall;
    }

    protected virtual void DefenseInAirUpTap_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.DefenseInAirNeutralTap_StartDowntime;
    }

    protected virtual void DefenseInAirFrontTiltTap_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.DefenseInAirNeutralTap_StartDowntime;
    }

    protected virtual void DefenseInAirRearTiltTap_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.DefenseInAirNeutralTap_StartDowntime;
    }

    protected virtual void DefenseInAirDownTap_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.DefenseInAirNeutralTap_StartDowntime;
    }

    protected virtual void DefenseInAirUpHold_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.DefenseInAirUpTap_StartDowntime;
    }

    protected virtual void DefenseInAirNeutralHold_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.DefenseInAirNeutralTap_StartDowntime;
    }

    protected virtual void DefenseInAirFrontTiltHold_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.DefenseInAirFrontTiltTap_StartDowntime;
    }

    protected virtual void DefenseInAirRearTiltHold_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.DefenseInAirRearTiltTap_StartDowntime;
    }

    protected virtual void DefenseInAirDownHold_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.DefenseInAirDownTap_StartDowntime;
    }

    /// <summary>
    /// Ultimate states repeat the same forwarding pattern, ending in Idle.
    /// </summary>
    protected virtual void UltimateNeutralTap_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.UltimateNeutralTap;
    }

    protected virtual void UltimateNeutralTap_SuperUpdate()
    {
        currentState = PlayerStates.Idle;
    }

    protected virtual void UltimateUpTap_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.UltimateNeutralTap_StartDowntime;
    }

    protected virtual void UltimateFrontTiltTap_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.UltimateNeutralTap_StartDowntime;
    }

    protected virtual void UltimateRearTiltTap_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.UltimateNeutralTap_StartDowntime;
    }

    protected virtual void UltimateDownTap_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.UltimateNeutralTap_StartDowntime;
    }

    protected virtual void UltimateUpHold_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.UltimateUpTap_StartDowntime;
    }

    protected virtual void UltimateNeutralHold_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.UltimateNeutralTap_StartDowntime;
    }

    protected virtual void UltimateFrontTiltHold_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.UltimateFrontTiltTap_StartDowntime;
    }

    protected virtual void UltimateRearTiltHold_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.UltimateRearTiltTap_StartDowntime;
    }

    protected virtual void UltimateDownHold_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.UltimateDownTap_StartDowntime;
    }

    /// <summary>
    /// In-air ultimate chain, ending in Fall.
    /// </summary>
    protected virtual void UltimateInAirNeutralTap_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.UltimateInAirNeutralTap;
    }

    protected virtual void UltimateInAirNeutralTap_SuperUpdate()
    {
        currentState = PlayerStates.Fall;
    }

    protected virtual void UltimateInAirUpTap_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.UltimateInAirNeutralTap_StartDowntime;
    }

    protected virtual void UltimateInAirFrontTiltTap_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.UltimateInAirNeutralTap_StartDowntime;
    }

    protected virtual void UltimateInAirRearTiltTap_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.UltimateInAirNeutralTap_StartDowntime;
    }

    protected virtual void UltimateInAirDownTap_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.UltimateInAirNeutralTap_StartDowntime;
    }

    protected virtual void UltimateInAirUpHold_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.UltimateInAirUpTap_StartDowntime;
    }

    protected virtual void UltimateInAirNeutralHold_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.UltimateInAirNeutralTap_StartDowntime;
    }

    protected virtual void UltimateInAirFrontTiltHold_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.UltimateInAirFrontTiltTap_StartDowntime;
    }

    protected virtual void UltimateInAirRearTiltHold_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.UltimateInAirRearTiltTap_StartDowntime;
    }

    protected virtual void UltimateInAirDownHold_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.UltimateInAirDownTap_StartDowntime;
    }

    /// <summary>
    /// Neutral jump taps end in JumpNeutralTap, the only grounded move state here with real enter,
    /// update and exit behaviour.
    /// </summary>
    protected virtual void JumpNeutralTap_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.JumpNeutralTap;
    }

    /// <summary>
    /// Launches with the inherited JumpHeight. Later updates steer the jump and pass to Fall once
    /// upward speed is gone.
    /// </summary>
    protected virtual void JumpNeutralTap_EnterState()
    {
        ActionGeneralSingleJumpEnterState(JumpHeight);
    }

    protected virtual void JumpNeutralTap_ExitState()
    {
        ActionGeneralSingleJumpExitState();
    }

    /// <summary>
    /// Passing true lets the player wall-grab or start an aerial move mid-jump.
    /// </summary>
    protected virtual void JumpNeutralTap_SuperUpdate()
    {
        ActionGeneralSingleJumpSuperUpdate(true);
    }

    protected virtual void JumpUpTap_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.JumpNeutralTap_StartDowntime;
    }

    protected virtual void JumpFrontTiltTap_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.JumpNeutralTap_StartDowntime;
    }

    protected virtual void JumpFrontTiltTap_SuperUpdate()
    {
    }

    protected virtual void JumpRearTiltTap_StartDowntime_SuperUpdate()
    {
    }

    protected virtual void JumpDownTap_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.JumpNeutralTap_StartDowntime;
    }

    /// <summary>
    /// Jump hold chains reuse the tap states, so a held jump ends in the same JumpNeutralTap
    /// launch.
    /// </summary>
    protected virtual void JumpUpHold_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.JumpUpTap_StartDowntime;
    }

    protected virtual void JumpNeutralHold_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.JumpNeutralTap_StartDowntime;
    }

    protected virtual void JumpFrontTiltHold_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.JumpFrontTiltTap_StartDowntime;
    }

    protected virtual void JumpRearTiltHold_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.JumpRearTiltTap_StartDowntime;
    }

    protected virtual void JumpDownHold_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.JumpDownTap_StartDowntime;
    }

    /// <summary>
    /// In-air jump input forwards to JumpInAirNeutralTap, which passes straight to Fall without an
    /// impulse at this level.
    /// </summary>
    protected virtual void JumpInAirNeutralTap_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.JumpInAirNeutralTap;
    }

    protected virtual void JumpInAirNeutralTap_SuperUpdate()
    {
        currentState = PlayerStates.Fall;
    }

    protected virtual void JumpInAirUpTap_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.JumpInAirNeutralTap_StartDowntime;
    }

    protected virtual void JumpInAirFrontTiltTap_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.JumpInAirNeutralTap_StartDowntime;
    }

    protected virtual void JumpInAirRearTiltTap_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.JumpInAirNeutralTap_StartDowntime;
    }

    protected virtual void JumpInAirDownTap_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.JumpInAirNeutralTap_StartDowntime;
    }

    protected virtual void JumpInAirUpHold_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.JumpInAirUpTap_StartDowntime;
    }

    protected virtual void JumpInAirNeutralHold_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.JumpInAirNeutralTap_StartDowntime;
    }

    protected virtual void JumpInAirFrontTiltHold_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.JumpInAirFrontTiltTap_StartDowntime;
    }

    protected virtual void JumpInAirRearTiltHold_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.JumpInAirRearTiltTap_StartDowntime;
    }

    protected virtual void JumpInAirDownHold_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.JumpInAirDownTap_StartDowntime;
    }

    /// <summary>
    /// After the base early update, each charge group that is switched off is switched back on once
    /// its downtime has passed. With PrimaryButtonDowntime 0.4 and a last press at t=2, primary
    /// returns on the first update after t=2.4. The jump group is not handled here.
    /// </summary>
    protected override void DoEarlySuperUpdate()
    {
        base.DoEarlySuperUpdate();

        if (!IsPrimaryMoveActivated && LastPrimaryButtonDownTime + PrimaryButtonDowntime < Time.time)
            IsActivatePrimaryChargeController(true);

        if (!IsAltMoveActivated && LastAltButtonDownTime + AltButtonDowntime < Time.time)
            IsActivateAltChargeController(true);

        if (!IsDefenseMoveActivated && LastDefenseButtonTime + DefenseButtonDowntime < Time.time)
            IsActivateDefenseChargeController(true);
    }

    #region Commonly used functions

    /// <summary>
    /// Extends the combo when the previous combo move ended less than MaxTimeForLinkingCombos ago
    /// and the counter is below the cap; otherwise it restarts at 1. With a cap of 3, quick moves
    /// count 1, 2, 3, and a fourth quick move resets to 1 because 3 &lt; 3 fails.
    /// </summary>
    protected void UpdateComboPotentialInEarlyUpdate(int MaxComboNumber)
    {
        if (TimeLastComboMoveEnded + MaxTimeForLinkingCombos > Time.time && ComboCounter < MaxComboNumber)
        {
            ComboCounter++;
        }
        else
        {
            ComboCounter = 1;
        }
        LastComboPlayerState = (PlayerStates)currentState;
    }

    /// <summary>
    /// The same test as above without changing anything, so a caller can ask whether a press would
    /// extend the combo.
    /// </summary>
    protected bool ComboPotentialPressedIsGood(int MaxComboNumber)
    {
        if (TimeLastComboMoveEnded + MaxTimeForLinkingCombos > Time.time && ComboCounter < MaxComboNumber)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Stamps the end time that the two methods above measure the linking window from.
    /// </summary>
    protected void UpdateLastComboInLateUpdate()
    {
        LastComboPlayerState = (PlayerStates)currentState;
        TimeLastComboMoveEnded = Time.time;
    }

    /// <summary>
    /// Keeps the sideways velocity, zeroes y and adds a launch along controller.up of sqrt(2 *
    /// height): a height of 8 gives 4. Zeroing y first means the launch does not depend on any
    /// earlier fall speed.
    /// </summary>
    public void ActionGeneralSingleJumpEnterState(float JumpHeightLocal)
    {
        if (AIJumpNeutral != null)
            AIJumpNeutral.MoveOn();

        moveDirection.y = 0f;
        moveDirection += controller.up * CalculateJumpSpeed(JumpHeightLocal);
    }

    /// <summary>
    /// The wall grab is checked first. The velocity is split into a planar part, projected with
    /// controller.up as the plane normal, and the remainder.
    /// </summary>
    public void ActionGeneralSingleJumpSuperUpdate(bool isCheckUserInput)
    {
        if (controller.IsAbleToGrabWall() && facingRight == controller.IsWallOnRight)
        {
            currentState = PlayerStates.WallHang;
            return;
        }

        Vector2 planarMoveDirection = (Vector2)Math3d.ProjectVectorOnPlane(controller.up, moveDirection);
        Vector2 verticalMoveDirection = moveDirection - planarMoveDirection;

        // Once the remaining component no longer rises, the jump ends: that component is dropped
        // and Fall takes over from pure planar motion.
        if (verticalMoveDirection.y <= 0)
        {
            isExitTransitionFromJumpStart = false;
            moveDirection = planarMoveDirection;
            currentState = PlayerStates.Fall;
            return;
        }

        // Steers the planar part toward stick x times RunSpeed, without the speed powerup, using
        // controller.deltaTime rather than the input's.
        planarMoveDirection = Vector2.MoveTowards(planarMoveDirection, new Vector2(currentInput.MoveInput.x, 0) * RunSpeed, InAirHorizontalAcceleration * controller.deltaTime);
        moveDirection = planarMoveDirection + verticalMoveDirection;

        // The input check runs after this update's motion is applied, so a chosen aerial move
        // starts with the steered velocity.
        if (isCheckUserInput)
        {
            CheckAllRightDPadInputForStateChange_InAir();
        }
    }

    /// <summary>
    /// Turns the AI jump move off and clears the jump animator flags so the next jump can trigger
    /// cleanly.
    /// </summary>
    public void ActionGeneralSingleJumpExitState()
    {
        if (AIJumpNeutral != null)
            AIJumpNeutral.MoveOff();

        animator.SetBool(IS_JUMPING, false);
        animator.ResetTrigger(ACTION_JUMP);
    }

    /// <summary>
    /// Adds a move impulse given for a right-facing character. When facing left, x is mirrored:
    /// (10, 5) becomes (-10, 5). The optional clears drop existing speed on an axis before the add.
    /// </summary>
    public void MoveEnterState(bool isClearDirX, bool isClearDirY, Vector2 VelocityAmnt)
    {
        if (isClearDirY)
        {
            moveDirection.y = 0;
        }

        if (isClearDirX)
        {
            moveDirection.x = 0;
        }

        if (!facingRight)
        {
            VelocityAmnt.x = -VelocityAmnt.x;
        }
        moveDirection += VelocityAmnt;
    }

    /// <summary>
    /// As above, then caps the result in the facing direction. y is capped only from above. Facing
    /// left, the clamp x is mirrored and Max is used: x = -3 plus -10 is -13, and with clamp 12 it
    /// becomes Max(-13, -12) = -12. Speed away from facing is not limited.
    /// </summary>
    public void MoveEnterState(bool isClearDirX, bool isClearDirY, Vector2 VelocityAmnt, Vector2 ClampMaxVelocityAmnt)
    {
        if (isClearDirY)
        {
            moveDirection.y = 0;
        }

        if (isClearDirX)
        {
            moveDirection.x = 0;
        }

        if (!facingRight)
        {
            VelocityAmnt.x = -VelocityAmnt.x;
            ClampMaxVelocityAmnt.x = -ClampMaxVelocityAmnt.x;
        }

        moveDirection += VelocityAmnt;

        moveDirection.y = Mathf.Min(moveDirection.y, ClampMaxVelocityAmnt.y);

        if (!facingRight)
        {
            moveDirection.x = Mathf.Max(moveDirection.x, ClampMaxVelocityAmnt.x);
        }
        else
        {
            moveDirection.x = Mathf.Min(moveDirection.x, ClampMaxVelocityAmnt.x);
        }
    }

    /// <summary>
    /// The jump steering step without the wall check, end-of-rise test or input read, for moves
    /// that carry the character upward.
    /// </summary>
    public void UpwardMoveSuperUpdate()
    {
        Vector2 planarMoveDirection = (Vector2)Math3d.ProjectVectorOnPlane(controller.up, moveDirection);
        Vector2 verticalMoveDirection = moveDirection - planarMoveDirection;

        planarMoveDirection = Vector2.MoveTowards(planarMoveDirection, new Vector2(currentInput.MoveInput.x, 0) * RunSpeed, InAirHorizontalAcceleration * controller.deltaTime);
        moveDirection = planarMoveDirection + verticalMoveDirection;
    }

    /// <summary>
    /// Clears every animator trigger and bool (floats and ints are untouched) before setting
    /// IS_PUNISHED, so that bool must be set after the loop or the loop would clear it. The
    /// character is then launched along Punish_XDir and Punish_YDir, any earlier velocity is
    /// discarded, and bouncing is turned on.
    /// </summary>
    public void ActionIsPunishedEnterState()
    {
        foreach (AnimatorControllerParameter param in animator.parameters)
        {
            if (param.type == AnimatorControllerParameterType.Trigger)
            {
                animator.ResetTrigger(param.name);
            }
            else if (param.type == AnimatorControllerParameterType.Bool)
            {
                animator.SetBool(param.name, false);
            }
        }

        PunishedStartLocation = transform.position;
        IsPunishedThisUpdate = false;
        IsMoveCharging = false;
        MoveChargedAmount = 0f;
        moveDirection = Vector2.zero;
        moveDirection.y = Punish_YDir;
        moveDirection.x = Punish_XDir;
        controller.BounceOnCollidable = true;
        animator.SetBool(IS_PUNISHED, true);
        animator.SetTrigger(IS_PUNISHED_TRIGGER);
        StartPunshedUIChange();
        ResetToDefaultCharacter();
        CleanupMoveOnCancell();

        // Squared launch length sets the reaction. (6, 7) gives 85, which shows smoke and plays
        // the good-hit ambience. (8, 5) gives 89, above 85, and plays the KO cheer. (5, 5) gives
        // 50 and plays only the OK hit sound. At 40 or less there is no crowd audio.
        float levelPunishment = new Vector2(Punish_XDir, Punish_YDir).SqrMagnitude();

        if (levelPunishment > 65f)
        {
            // A character without the smoke effect skips it, as the exit state does.
            if (FX_PunishedHitSmoke != null)
            {
                FX_PunishedHitSmoke.Play();

                var euler = FX_PunishedHitSmoke.transform.eulerAngles;
                // The smoke is turned by the angle between the launch and the right.
                euler.Set(Vector2.Angle(Vector2.right, moveDirection), FX_PunishedHitSmoke.transform.eulerAngles.y, FX_PunishedHitSmoke.transform.eulerAngles.z);
                // Vector2.Angle is unsigned, from 0 to 180, so launches up-left and down-left give
                // the same tilt.
                FX_PunishedHitSmoke.transform.eulerAngles = euler;
            }

            if (levelPunishment > 85f)
            {
                global::AudioController.PlayAmbienceSound(AudioHelper.CrowdKOCheer, 1f, 0f, 0f);
            }
            else
            {
                global::AudioController.PlayAmbienceSound(AudioHelper.CrowdGoodHit, 1f, 0f, 0f);
            }
        }
        else if (levelPunishment > 40)
        {
            global::AudioController.Play(AudioHelper.CrowdHitOK);
        }

        if (!string.IsNullOrEmpty(AudioToPlayOnPunish))
        {
            global::AudioController.Play(AudioToPlayOnPunish);
        }

        // Flags that game state should be sent without waiting, so the hit is not delayed to the
        // next regular send.
        SendGameStateImmediatly = true;
    }

    /// <summary>
    /// Half-transparent renderers, keeping RGB, mark the punished character. EndPunishedUIChange
    /// restores full opacity.
    /// </summary>
    public void StartPunshedUIChange()
    {
        foreach (var render in renderers)
        {
            render.color = new Color(render.color.r, render.color.g, render.color.b, .5f);
        }
    }

    public void EndPunishedUIChange()
    {
        foreach (var render in renderers)
        {
            render.color = new Color(render.color.r, render.color.g, render.color.b, 1f);
        }

    }

    /// <summary>
    /// The launch ends when the stun time has passed and total speed, vertical included, is below
    /// 80, or when the character has travelled more than Punish_TotalDisance from where it was hit.
    /// At a speed of 90, it stays punished past Min_StunTime until it slows or goes far enough. On
    /// exit, only the planar part is kept.
    /// </summary>
    public void ActionIsPunishedSuperUpdate()
    {
        planarMoveDirection = (Vector2)Math3d.ProjectVectorOnPlane(controller.up, moveDirection);
        verticalMoveDirection = moveDirection - planarMoveDirection;

        DistanceFromPunishedStartLocation = Vector2.Distance(PunishedStartLocation, transform.position);
        CurrentMagnitude = moveDirection.magnitude;

        if ((TimeIntoState >= Min_StunTime && CurrentMagnitude < 80f) || DistanceFromPunishedStartLocation > Punish_TotalDisance)
        {
            moveDirection = planarMoveDirection;
            currentState = PlayerStates.Fall;
            return;
        }

        // Only the planar part decays, toward zero at PunishAcceleration; the remainder along
        // controller.up is carried unchanged.
        planarMoveDirection = Vector2.MoveTowards(planarMoveDirection, Vector2.zero, PunishAcceleration * controller.deltaTime);
        totalPostMoveDirection = planarMoveDirection + verticalMoveDirection;
        moveDirection = totalPostMoveDirection;
    }

    /// <summary>
    /// Hook called on punish entry so a subclass can tear down a move that was in progress.
    /// </summary>
    public virtual void CleanupMoveOnCancell()
    {
    }

    /// <summary>
    /// Snaps to the wall, stops all motion and locks facing so the character keeps facing the wall
    /// while hanging.
    /// </summary>
    protected virtual void WallHang_EnterState()
    {
        controller.ClampToCurrentWall();

        moveDirection.y = 0;
        moveDirection.x = 0;
        controller.IsLockFacingDirection = true;

        animator.SetBool(IS_WALLHANG, true);
    }

    protected virtual void WallHang_SuperUpdate()
    {
        // A jump press wins over every other check, even on the update the wall is lost.
        if (currentInput.IsJumpHold || currentInput.IsJumpTapped)
        {
            // The x impulse pushes away from the wall the character faces: facing right gives
            // -WallJump_PropellAmntX, facing left +WallJump_PropellAmntX.
            moveDirection.x = facingRight ? -WallJump_PropellAmntX : WallJump_PropellAmntX;
            moveDirection.y = WallJump_PropellAmntY;
            currentState = PlayerStates.Fall;
            return;
        }

        if (!controller.IsAbleToGrabWall())
        {
            currentState = PlayerStates.Fall;
            return;
        }
        // y is overwritten rather than accumulated, so the character slides at a constant rate
        // while hanging.
        moveDirection.y = (1 - GravitySpeed * WallFriction_Coeff);
    }

    protected virtual void WallHang_ExitState()
    {
        controller.RemoveClampFromCurrentWall();
        controller.IsLockFacingDirection = false;

        animator.SetBool(IS_WALLHANG, false);
    }

    /// <summary>
    /// Undoes the punish entry: unlocks facing, stops bouncing, clears the animator flag, restores
    /// opacity and stops the smoke if present.
    /// </summary>
    public void ActionIsPunishedExitState()
    {
        controller.IsLockFacingDirection = false;
        controller.BounceOnCollidable = false;
        animator.SetBool(IS_PUNISHED, false);

        EndPunishedUIChange();
        if (FX_PunishedHitSmoke != null)
            FX_PunishedHitSmoke.Stop();
    }

    /// <summary>
    /// sqrt(2 * height) with no gravity factor, so the launch grows with the square root of height:
    /// 2 gives 2, 8 gives 4.
    /// </summary>
    private float CalculateJumpSpeed(float jumpHeight)
    {
        return Mathf.Sqrt(2 * jumpHeight);
    }

    /// <summary>
    /// Adds one frame of gravity on entry, so falling starts moving at once.
    /// </summary>
    protected virtual void Fall_EnterState()
    {
        moveDirection.y += CurrentGravitySpeedInFrame;
        animator.SetBool(IS_FALLING, true);
    }

    protected virtual void Fall_SuperUpdate()
    {
        ActionFallRegularSuperUpdate(true);
    }

    /// <summary>
    /// With CheckInput false, the wall grab and aerial move checks are skipped and only motion and
    /// landing run. Landing picks the neutral or tilt end state by whether planar x is exactly 0.
    /// </summary>
    public void ActionFallRegularSuperUpdate(bool CheckInput)
    {
        if (CheckInput && controller.IsAbleToGrabWall() && facingRight == controller.IsWallOnRight)
        {
            currentState = PlayerStates.WallHang;
            return;
        }

        Vector2 planarMoveDirection = (Vector2)Math3d.ProjectVectorOnPlane(controller.up, moveDirection);
        Vector2 verticalMoveDirection = moveDirection - planarMoveDirection;

        if (IsCharacterGrounded())
        {
            if (planarMoveDirection.x == 0)
            {
                currentState = PlayerStates.FallNeutral_EndDowntime;
                return;
            }
            else
            {
                currentState = PlayerStates.FallTilt_EndDowntime;
                return;
            }
        }

        float speed = RunSpeed;
        if (IsSpeedPowerupOn)
        {
            speed *= SpeedPowerupMultiplier;
        }

        // The target takes full stick x but only a downward y of at most one eighth of stick y.
        // Stick (1, -1) at speed 10 gives (10, -1.25), and pushing up adds nothing.
        CurrentFallHelper.x = currentInput.MoveInput.x;
        CurrentFallHelper.y = Mathf.Min(0f, currentInput.MoveInput.y/8f);

        Vector2 finalMovement = CurrentFallHelper * speed;

        planarMoveDirection = Vector2.MoveTowards(planarMoveDirection, finalMovement, InAirHorizontalAcceleration * controller.deltaTime);
        moveDirection = planarMoveDirection + verticalMoveDirection;

        if (CheckInput)
        {
            CheckAllRightDPadInputForStateChange_InAir();
        }
    }

    /// <summary>
    /// Clears a leftover jump trigger and the falling flag so neither carries into the next state.
    /// </summary>
    protected virtual void Fall_ExitState()
    {
        animator.ResetTrigger(ACTION_JUMP);
        animator.SetBool(IS_FALLING, false);
    }

    /// <summary>
    /// Holds the landing for FallNeutral_EndDowntime seconds while still letting the stick
    /// accelerate the character, then goes to Idle.
    /// </summary>
    protected void FallNeutral_EndDowntime_SuperUpdate()
    {
        if (TimeIntoState >= FallNeutral_EndDowntime)
        {
            currentState = PlayerStates.Idle;
            return;
        }

        ActionMoveCharacterXInAir();
    }

    /// <summary>
    /// Slows x at a fixed 100 units per second, independent of WalkableFrictionAmnt. After
    /// FallFrontTilt_EndDowntime it enters Run, which goes on to Idle if stick x is 0.
    /// </summary>
    protected void FallTilt_EndDowntime_SuperUpdate()
    {
        if (TimeIntoState >= FallFrontTilt_EndDowntime)
        {
            currentState = PlayerStates.Run;
            return;
        }

        moveDirection.x = Mathf.MoveTowards(moveDirection.x, 0, (100) * currentInput.deltaTime);
    }

    #endregion
}
