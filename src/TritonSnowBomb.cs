/*
 * A pooled timed bomb: once launched it flies with its hitbox off, then after TimeToDestroyAfter
 * it detonates by enabling the hitbox, a short-lived explosion collider, effects and sound. After
 * DestroyTimeLag it passes itself to the base class's general destruction. OnEnable and OnDisable
 * reset the toggled effects and objects so a pooled instance starts clean, and LaunchProjectile
 * arms the fuse by recording LaunchTime. FixedUpdate drives both the fuse and the delayed removal,
 * and refreshes AI influence nodes at a fixed rate.
 */
using UnityEngine;

public class TritonSnowBomb : LordeNorProjectile
{
    /// <summary>
    /// Damage area that exists only during detonation; it is switched off in Awake, Start, OnEnable
    /// and at launch so nothing is hit before the fuse runs out.
    /// </summary>
    public BoxCollider2D ExplosionCollider;
    public ParticleSystem ExpoosionFX;
    private void Awake()
    {
        TimeCreated = Time.time;
        ProjectileHitBox.gameObject.SetActive(false);
        // Seconds between influence-node updates, e.g. 10 updates per second gives 0.1 s.
        AIBlackBoardDeltaTime = 1.0f / AIBlackBoardFixedUpdatesPerSecond;
        IsDestroyed = false;

        if (!GameController.isOnlineMultiplayer)
        {
            InitInfluenceNodePositions();
        }

        ExplosionCollider.gameObject.SetActive(false);
    }

    private void Start()
    {
        poolable = GetComponent<ObjectPoolPoolableObject>();
        if (ProjectileHitBox != null)
        {
            ProjectileHitBox.AddCollisionObserver(this);

            ThisGameCharacter = ProjectileHitBox.ThisGameCharacter;

            ExplosionCollider.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Runs each time the pooled object is reactivated, so objects hidden at detonation are shown
    /// again and IsDestroyed is cleared.
    /// </summary>
    private void OnEnable()
    {
        TimeCreated = Time.time;
        ExplosionCollider.gameObject.SetActive(false);

        ProjectileHitBox.gameObject.SetActive(false);

        foreach (var t in ObjectsToDisableAtCollisionWithHitBox)
        {
            t.SetActive(true);
        }

        foreach (var t in ObjectsToDisableAtCollision)
        {
            t.SetActive(true);
        }

        foreach (var t in EffectSystemsToPlayAtAwake)
        {
            t.gameObject.SetActive(true);
            t.Play();
        }

        if (AudioToPlayAtAwake != string.Empty)
        {
            // The handle is kept so launch or detonation can stop this sound.
            AwakeAudio = AudioController.Play(AudioToPlayAtAwake);
        }

        IsDestroyed = false;
    }

    /// <summary>
    /// Clearing IsLanchedProjectile and LaunchTime keeps FixedUpdate from running the fuse on an
    /// unlaunched instance.
    /// </summary>
    private void OnDisable()
    {
        IsStuckToHitSurface = false;
        LaunchTime = 0;

        IsLanchedProjectile = false;

        ProjectileHitBox.gameObject.SetActive(false);

        foreach (var t in EffectSystemsToPlayAtAwake)
        {
            t.Stop();
            t.gameObject.SetActive(false);
        }

        foreach (var t in EffectSystemsToPlayAtLaunch)
        {
            t.Stop();
            t.gameObject.SetActive(false);
        }

        foreach (var t in EffectSystemsToPlayAtCollision)
        {
            t.Stop();
            t.gameObject.SetActive(false);
        }

        foreach (var t in ObjectsToEnableAtCollision)
        {
            t.SetActive(false);
        }

        foreach (var t in ObjectsToEnableAtCollisionWithHitBox)
        {
            t.SetActive(false);
        }

        // These effects are played but never activated by this class, so they are only stopped
        // here.
        foreach (var t in EffectSystemsToPlayAtDestroyAtDisance)
        {
            t.Stop();
        }

        foreach (var t in EffectSystemsToPlayAtDestroyAtTime)
        {
            t.Stop();
        }
    }

    /// <summary>
    /// Detonation, reached from the fuse check in FixedUpdate; it swaps flight effects for
    /// explosion effects and starts the removal timer.
    /// </summary>
    public void DestroyFromTimeGravBomb()
    {
        Debug.Log("Projectile destroyed from time.");

        ProjectileHitBox.gameObject.SetActive(true);

        foreach (var t in EffectSystemsToPlayAtAwake)
        {
            t.Stop();
        }

        foreach (var t in EffectSystemsToPlayAtLaunch)
        {
            t.Stop();
        }

        foreach (var t in EffectSystemsToPlayAtCollision)
        {
            t.Stop();
        }

        foreach (var t in EffectSystemsToPlayAtPlayerHitBox)
        {
            t.Stop();
        }

        foreach (var t in EffectSystemsToPlayAtDestroyAtTime)
        {
            t.Play();
        }

        foreach (var t in ObjectsToDisableAtCollision)
        {
            t.SetActive(false);
        }

        foreach (var t in ObjectsToDisableAtCollisionWithHitBox)
        {
            t.SetActive(false);
        }

        if (AudioToPlayAtDestroyAtTime != string.Empty)
        {
            AudioController.Play(AudioToPlayAtDestroyAtTime);
        }

        if (AudioPlayAtlaunchObject != null)
        {
            AudioPlayAtlaunchObject.Stop();
            AudioPlayAtlaunchObject = null;
        }

        ExplosionCollider.gameObject.SetActive(true);

        if (AwakeAudio != null)
        {
            AwakeAudio.Stop();
        }

        ExpoosionFX.Play();

        // The string must match StopCollider's name; the explosion collider stays active for 0.25
        // s.
        Invoke("StopCollider", .25f);

        // Setting IsDestroyed blocks a second detonation and starts the DestroyTimeLag countdown
        // checked in FixedUpdate.
        IsDestroyed = true;
        IsDestroyedTime = Time.time;

        IsLanchedProjectile = false;
        RemoveInfluenceNodePositions();
    }

    public void StopCollider()
    {
        ExplosionCollider.gameObject.SetActive(false);
    }

    private void FixedUpdate()
    {
        /// STEP 1: DESTROY IF DESTROYED AND DESTROY TIMER IS FINISHED
        if (IsDestroyed && (IsDestroyedTime + DestroyTimeLag) < Time.time)
        {
            DestroyObjectGeneral();
        }

        /// STEP 2: EXPLODE WHEN THE TIMER RUNS OUT
        if (IsDestroyAfterTime && IsLanchedProjectile && !IsDestroyed && (LaunchTime + TimeToDestroyAfter) < Time.time)
        {
            // With LaunchTime 10 and TimeToDestroyAfter 3, detonation happens on the first fixed
            // step after 13 s.
            DestroyFromTimeGravBomb();
        }

        /// update blackboards for AI behaviours
        AIBlackBoardDelta += Time.deltaTime;

        // Accumulator: with a 0.02 s fixed step and a 0.1 s interval, nodes update every fifth
        // step; a shorter interval gives several updates in one step, and the strict comparison
        // waits when they are equal.
        while (AIBlackBoardDelta > AIBlackBoardDeltaTime)
        {
            UpdateInfluenceNodePositions();
            AIBlackBoardDelta -= AIBlackBoardDeltaTime;
        }
    }

    // triggered from being fired form a projectile launcher
    public override void LaunchProjectile(LordeNorGameCharacter gameCharacterLaunching, Vector2 startposition, Vector2 angleNorm)
    {
        // Arms the fuse: FixedUpdate measures TimeToDestroyAfter from LaunchTime.
        IsStuckToHitSurface = false;
        LaunchTime = Time.time;

        IsLanchedProjectile = true;

        transform.position = startposition;
        MoveDirection = angleNorm;
        InitialMoveDirection = MoveDirection;
        PositionAtLaunch = startposition;
        transform.localRotation = Quaternion.identity;
        
        // Clears a collider left on if this instance is relaunched within 0.25 s of a detonation.
        ExplosionCollider.gameObject.SetActive(false);
        
        if (ProjectileHitBox != null)
        {
            ProjectileHitBox.ThisGameCharacter = ThisGameCharacter;
        }

        foreach (var t in EffectSystemsToPlayAtLaunch)
        {
            t.gameObject.SetActive(true);
            t.Play();
        }

        foreach (var t in ObjectsToDisableAtCollision)
        {
            t.SetActive(true);
        }

        foreach (var t in ObjectsToDisableAtCollisionWithHitBox)
        {
            t.SetActive(true);
        }

        if (AudioToPlayAtLaunch != string.Empty)
        {
            AudioPlayAtlaunchObject = AudioController.Play(AudioToPlayAtLaunch);
        }

        // Awake audio continues into flight only when IsPlayAudioAwakeThroughLaunch is set.
        if (!IsPlayAudioAwakeThroughLaunch && AwakeAudio != null)
        {
            AwakeAudio.Stop();
        }

        UpdateFacingPosition(MoveDirection);

        // The hitbox stays off in flight; only detonation turns it on.
        ProjectileHitBox.gameObject.SetActive(false);

        // Updates at once so AI sees the launch position without waiting for the accumulator.
        UpdateInfluenceNodePositions();
    }
}
