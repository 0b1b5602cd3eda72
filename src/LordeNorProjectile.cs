/*
 * Moves a launched projectile each physics step, plays its effects and audio at each stage of its
 * life, and places influence nodes along its path on an AI blackboard. It is first registered to
 * its launching character and hidden, then enabled and reset. LaunchProjectile gives it a start
 * position and direction and turns on its hitbox. FixedUpdate moves it, with optional gravity,
 * bounces and rotation, and checks its time and distance limits, while hitbox collisions arrive
 * through the observer callbacks. Each destroy path sets IsDestroyed and a timestamp, and
 * DestroyTimeLag seconds later DestroyObjectGeneral pools or destroys the object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Receives collision callbacks from ProjectileHitBox once Start registers it as an observer, and
/// is set up by the pool through PoolableInstantiated.
/// </summary>
public class LordeNorProjectile : MonoBehaviour, HitBoxOnCollisionObserver, PoolableObjectRegister
{
    public LordeNorHitbox ProjectileHitBox;
    /// <summary>
    /// The character these hits belong to; Start takes it from the hitbox and RegisterProjectile
    /// sets it to the launching character.
    /// </summary>
    protected LordeNorGameCharacter ThisGameCharacter;
    // FX

    public List<ParticleSystem> EffectSystemsToPlayAtLaunch = new List<ParticleSystem>(0);
    public string AudioToPlayAtLaunch = string.Empty;
    /// <summary>
    /// Handle to the launch audio, kept so a player hit and the final teardown can stop it.
    /// </summary>
    protected AudioObject AudioPlayAtlaunchObject;

    public List<ParticleSystem> EffectSystemsToPlayAtAwake = new List<ParticleSystem>(0);
    public string AudioToPlayAtAwake = string.Empty;
    /// <summary>
    /// Handle to the audio started in OnEnable; launch stops it unless
    /// IsPlayAudioAwakeThroughLaunch is set, and each destroy path stops it.
    /// </summary>
    protected AudioObject AwakeAudio;
    public bool IsPlayAudioAwakeThroughLaunch;
    /// <summary>
    /// When set, the time, collision and player-hit destroy paths also deactivate the launch effect
    /// objects instead of only stopping them; the distance path always deactivates them.
    /// </summary>
    public bool IsDisableLaunchFXAtDestroy;

    public List<ParticleSystem> EffectSystemsToPlayAtDestroyAtDisance = new List<ParticleSystem>(0);
    public string AudioToPlayAtDestroyAtDistance = string.Empty;

    public List<ParticleSystem> EffectSystemsToPlayAtCollision = new List<ParticleSystem>(0);
    public List<GameObject> ObjectsToEnableAtCollision = new List<GameObject>(0);
    public List<GameObject> ObjectsToDisableAtCollision = new List<GameObject>(0);
    public string AudioToPlayAtCollision = string.Empty;

    public List<ParticleSystem> EffectSystemsToPlayAtPlayerHitBox = new List<ParticleSystem>(0);
    public List<GameObject> ObjectsToEnableAtCollisionWithHitBox = new List<GameObject>(0);
    public List<GameObject> ObjectsToDisableAtCollisionWithHitBox = new List<GameObject>(0);
    public string AudioToPlayAtCollisionHitbox = string.Empty;

    public List<ParticleSystem> EffectSystemsToPlayAtDestroyAtTime = new List<ParticleSystem>(0);
    public string AudioToPlayAtDestroyAtTime = string.Empty;

    // Destroy

    public bool IsDestroyAfterDistance;
    public bool IsDestroyAfterTime;
    public bool facingRight = true;
    /// <summary>
    /// Straight-line distance from PositionAtLaunch beyond which FixedUpdate calls
    /// DestroyFromDistance.
    /// </summary>
    public float DistanceToDestroyAfter = 20f;
    /// <summary>
    /// Seconds after LaunchTime before FixedUpdate calls DestroyFromTime.
    /// </summary>
    public float TimeToDestroyAfter = 3f;
    /// <summary>
    /// Seconds between any destroy path and DestroyObjectGeneral, which leaves time for end effects
    /// to play.
    /// </summary>
    public float DestroyTimeLag = 5f;
    // Movement

    public bool StickToHitSurface = false;
    /// <summary>
    /// While true FixedUpdate no longer moves the projectile; launch and OnDisable clear it.
    /// </summary>
    protected bool IsStuckToHitSurface = false;
    protected bool IsDestroyed = false;

    protected float IsDestroyedTime = 0f;
    protected float LaunchTime = 0f;

    public bool HasRotation = false;
    /// <summary>
    /// Rotate receives RotationDirection * RotationVelocity * deltaTime as Euler degrees each step,
    /// negated when facing left.
    /// </summary>
    public float RotationVelocity = 0.3f;
    public Vector3 RotationDirection = new Vector3(0, 0, 0);

    public bool BounceOnGround = false;
    /// <summary>
    /// Factor on the reversed vertical direction at a bounce; 1 keeps its size and values below 1
    /// shrink it.
    /// </summary>
    public float BounceModifier = 1f;
    public LayerMask IncludeBounceLayers;

    public float Speed = 10f;
    protected Vector2 PositionAtLaunch = new Vector2(0f, 0f);
    protected Vector2 PriorFramePosition;

    protected bool IsLanchedProjectile = false;

    protected float TimeCreated;

    public float GravitySpeed = 10f;
    public float GravityAcceleration = 10f;

    public bool HasGravity;

    public bool DestroyOnCollisionWithPlayer = true;
    public bool DestroyOnCollisionWithOther = true;

    public bool IsUseAdditiveGravity = false;
    public float GravityAdditiveAmount = 0.05f;
    public List<ParticleSystem> EffectToFlipOnFlip = new List<ParticleSystem>(0);


    public bool UpdateRotationToFaceMoveDirection = true;
    protected ObjectPoolPoolableObject poolable;
    /// <summary>
    /// Direction carried between steps; gravity and bounces change it in place, so its length as
    /// well as its angle changes over a flight.
    /// </summary>
    protected Vector2 MoveDirection;
    protected Vector2 InitialMoveDirection;
    /// <summary>
    /// Scratch copy of MoveDirection that gravity is applied to before it is written back.
    /// </summary>
    protected Vector2 TargetMoveToward;

    // AIBlackBoard interacts

    [NonSerialized]
    public AIBlackboard ownerBlackboard;
    public bool IsDebugInfluenceOn;
    public NavMeshNode CurrentNode;
    /// <summary>
    /// Four updates per second gives Awake an interval of 0.25 seconds.
    /// </summary>
    protected int AIBlackBoardFixedUpdatesPerSecond = 4;

    /// <summary>
    /// Pool callback on instantiation; RegisterProjectile also deactivates the object until it is
    /// used.
    /// </summary>
    public void PoolableInstantiated(LordeNorGameCharacter character)
    {
        RegisterProjectile(character);
    }

    /// <summary>
    /// Draws an editor marker DistanceToDestroyAfter units along world +x from the current
    /// position.
    /// </summary>
    void OnDrawGizmos()
    {
        if (IsDestroyAfterDistance)
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawWireSphere((Vector2)transform.position + new Vector2(DistanceToDestroyAfter, 0), 1);
        }
    }

    protected float AIBlackBoardDeltaTime;
    /// <summary>
    /// Time gathered since the last influence update; FixedUpdate drains it in steps of
    /// AIBlackBoardDeltaTime.
    /// </summary>
    protected float AIBlackBoardDelta;

    [NonSerialized]
    public List<IMapMoveWorldInfluence> WorldInfluenceNodes = new List<IMapMoveWorldInfluence>(0);

    /// <summary>
    /// Per-step displacement, not a per-second velocity: FixedUpdate adds it straight to the
    /// position.
    /// </summary>
    protected Vector2 CurrentSpeed;

    /// <summary>
    /// The hitbox stays off until launch, and nodes are built only offline; if ownerBlackboard is
    /// still null here, RegisterProjectile later copies the blackboard into each node.
    /// </summary>
    void Awake()
    {
        TimeCreated = Time.time;
        ProjectileHitBox.gameObject.SetActive(false);
        AIBlackBoardDeltaTime = 1f / AIBlackBoardFixedUpdatesPerSecond;
        IsDestroyed = false;

        if (!GameController.isOnlineMultiplayer)
        {
            InitInfluenceNodePositions();
        }
    }

    /// <summary>
    /// Registering as observer routes hitbox contacts into HitboxCollisionEnterPlayer and
    /// HitboxCollisionEnterOther.
    /// </summary>
    void Start()
    {
        poolable = GetComponent<ObjectPoolPoolableObject>();
        if (ProjectileHitBox != null)
        {
            ProjectileHitBox.AddCollisionObserver(this);
            ThisGameCharacter = ProjectileHitBox.ThisGameCharacter;
        }
    }

    /// <summary>
    /// Unregisters so the hitbox no longer calls back into a destroyed projectile.
    /// </summary>
    void OnDestroy()
    {
        if (ProjectileHitBox != null)
        {
            ProjectileHitBox.RemoveCollisionObserver(this);
        }
        if (AwakeAudio != null)
        {
            AwakeAudio.DestroyAudioObject();
        }
    }

    /// <summary>
    /// Resets a reused instance: objects that collisions switch off are turned back on, and awake
    /// effects and audio start, while the hitbox stays off until LaunchProjectile.
    /// </summary>
    void OnEnable()
    {
        TimeCreated = Time.time;
        ProjectileHitBox.gameObject.SetActive(false);

        foreach (GameObject gameObject in ObjectsToDisableAtCollisionWithHitBox)
        {
            gameObject.SetActive(true);
        }
        foreach (GameObject gameObject in ObjectsToDisableAtCollision)
        {
            gameObject.SetActive(true);
        }

        foreach (ParticleSystem partsystem in EffectSystemsToPlayAtAwake)
        {
            partsystem.gameObject.SetActive(true);
            partsystem.Play();
        }

        // An empty name means no sound; every audio name field uses this rule.
        if (AudioToPlayAtAwake != string.Empty)
        {
            AwakeAudio = AudioController.Play(AudioToPlayAtAwake);
        }

        IsDestroyed = false;
    }

    /// <summary>
    /// Returns launch state and effects to their unlaunched form, so an object enabled again later
    /// starts fresh.
    /// </summary>
    void OnDisable()
    {
        IsStuckToHitSurface = false;
        LaunchTime = 0;
        IsLanchedProjectile = false;

        ProjectileHitBox.gameObject.SetActive(false);

        foreach (ParticleSystem partsystem in EffectSystemsToPlayAtAwake)
        {
            partsystem.Stop();
            partsystem.gameObject.SetActive(false);
        }
        foreach (ParticleSystem partsystem in EffectSystemsToPlayAtLaunch)
        {
            partsystem.Stop();
            partsystem.gameObject.SetActive(false);
        }
        foreach (ParticleSystem partsystem in EffectSystemsToPlayAtCollision)
        {
            partsystem.Stop();
            partsystem.gameObject.SetActive(false);
        }

        foreach (GameObject gameObject in ObjectsToEnableAtCollision)
        {
            gameObject.SetActive(false);
        }
        foreach (GameObject gameObject in ObjectsToEnableAtCollisionWithHitBox)
        {
            gameObject.SetActive(false);
        }

        foreach (ParticleSystem partsystem in EffectSystemsToPlayAtDestroyAtDisance)
        {
            partsystem.Stop();
        }

        foreach (ParticleSystem partsystem in EffectSystemsToPlayAtDestroyAtTime)
        {
            partsystem.Stop();
        }

        if (AwakeAudio != null)
        {
            AwakeAudio.DestroyAudioObject();
        }
    }

    public void InitInfluenceNodePositions()
    {
        // This builds one ActiveHitbox node plus characterMoveNodeCount CharacterMove nodes, so
        // three nodes in total. UpdateInfluenceNodePositions places them in this same order.
        int characterMoveNodeCount = 2;
        IMapMoveWorldInfluence moveWorldInfluence = new IMapMoveWorldInfluence();
        moveWorldInfluence.Init(ownerBlackboard, IMapMoveInfluenceType.ActiveHitbox, null, 0, 0, 0, 0, ProjectileHitBox.GetProjectedDamage(), ProjectileHitBox.GetProjectedKnockback(), null);
        WorldInfluenceNodes.Add(moveWorldInfluence);

        for (int i = 0; i < characterMoveNodeCount; i++)
        {
            moveWorldInfluence = new IMapMoveWorldInfluence();
            moveWorldInfluence.Init(ownerBlackboard, IMapMoveInfluenceType.CharacterMove, null, i + 1, 0, 0, 0, ProjectileHitBox.GetProjectedDamage(), ProjectileHitBox.GetProjectedKnockback(), null);
            WorldInfluenceNodes.Add(moveWorldInfluence);

        }

        // Debug nodes are made only if IsDebugInfluenceOn is set when the nodes are built.
        if (IsDebugInfluenceOn)
        {
            foreach (IMapMoveWorldInfluence mapInfluenceNode in WorldInfluenceNodes)
            {
                mapInfluenceNode.InitDebugNode();
            }
        }
    }

    /// <summary>
    /// Runs from FixedUpdate at the blackboard rate and once at launch; unlaunched projectiles
    /// withdraw their nodes, and launched ones re-place every node on each call.
    /// </summary>
    public void UpdateInfluenceNodePositions()
    {
        if (GameController.isOnlineMultiplayer)
        {
            return;
        }
        // Set influence node positions
        if (!IsLanchedProjectile)
        {
            foreach (IMapMoveWorldInfluence moveWorldInfluence in WorldInfluenceNodes)
            {
                if (moveWorldInfluence.WorldNode != null)
                {
                    moveWorldInfluence.RemoveFromWorld();
                }
            }

            return;
        }

        // The projectile's own grid cell decides whether any node is placed.
        CurrentNode = ownerBlackboard.NavGrid.WorldToGrid(transform.position);
        // Off the nav grid the nodes of the previous pass are removed and nothing is placed.
        if (CurrentNode == null)
        {
            RemoveInfluenceNodePositions();
            return;
        }

        Vector2 nodePosition = (Vector2)transform.position;
        NavMeshNode ANavNode = null;
        // Influence starts at this value and drops by SourceDropoff for each node that lands on
        // the grid, clamped to 0..1 when assigned; a start of 1 and dropoff of 0.3 give 1, 0.7 and
        // 0.4.
        float SourceValue = GlobalAIHelper.IMAP_StartingHitboxValueSelfChar;
        float SourceDropoff = GlobalAIHelper.IMap_ActiveHitboxChanceDropoffWDist;

        foreach (IMapMoveWorldInfluence mapInfluenceNode in WorldInfluenceNodes)
        {
            if (mapInfluenceNode.WorldNode != null)
            {
                mapInfluenceNode.RemoveFromWorld();
            }

            // Each successive node steps up to 15 units further from the projectile toward
            // the point CurrentSpeed * 100 ahead of it, which spreads the nodes along the path.
            nodePosition = Vector2.MoveTowards(nodePosition, (Vector2)transform.position + CurrentSpeed * 100f, 15f);
            // A node whose point is off the grid stays removed and uses no dropoff step. If
            // CurrentSpeed * 100 is shorter than 15, MoveTowards stops at that point, so
            // CurrentSpeed (0.1, 0) puts every node 10 units ahead.
            ANavNode = ownerBlackboard.NavGrid.WorldToGrid(nodePosition);
            if (ANavNode != null)
            {
                mapInfluenceNode.InfluencePercent = Mathf.Clamp(SourceValue, 0, 1);
                SourceValue -= SourceDropoff;

                mapInfluenceNode.AddToWorld(ANavNode);
            }
        }
    }

    /// <summary>
    /// Online games never place nodes, so there is nothing to remove.
    /// </summary>
    public void RemoveInfluenceNodePositions()
    {
        if (GameController.isOnlineMultiplayer)
        {
            return;
        }
        foreach (IMapMoveWorldInfluence moveWorldInfluence in WorldInfluenceNodes)
        {
            moveWorldInfluence.RemoveFromWorld();
        }
    }

    /// <summary>
    /// Each step does the delayed teardown, then the time and distance limits, then movement, then
    /// influence updates.
    /// </summary>
    void FixedUpdate()
    {
        // A projectile destroyed at t=2 with a lag of 5 reaches DestroyObjectGeneral on the first
        // step after t=7.
        if (IsDestroyed && IsDestroyedTime + DestroyTimeLag < Time.time)
        {
            DestroyObjectGeneral();
        }

        // The time limit counts from LaunchTime, so time spent waiting before launch does not use
        // it up.
        if (IsDestroyAfterTime && IsLanchedProjectile && !IsDestroyed && LaunchTime + TimeToDestroyAfter < Time.time)
        {
            DestroyFromTime();
        }

        // Straight-line distance, so a bouncing or curving projectile travels farther along its
        // path before reaching the limit.
        if (IsDestroyAfterDistance && IsLanchedProjectile && !IsDestroyed && Mathf.Abs(Vector2.Distance((Vector2)transform.position, PositionAtLaunch)) > DistanceToDestroyAfter)
        {
            DestroyFromDistance();
        }

        // Stuck or destroyed projectiles stay put but still run the influence updates below.
        if (!IsDestroyed && IsLanchedProjectile && !IsStuckToHitSurface)
        {
            TargetMoveToward = MoveDirection;

            if (HasGravity)
            {
                // The vertical step is capped at GravityAcceleration*deltaTime toward y -
                // GravitySpeed; with y 0, acceleration 10 and deltaTime 0.02, y becomes -0.2.
                TargetMoveToward.y = Mathf.MoveTowards(TargetMoveToward.y, TargetMoveToward.y - GravitySpeed, GravityAcceleration * Time.deltaTime);


                if (IsUseAdditiveGravity)
                {
                    // Scales y by 1 + GravityAcceleration*GravityAdditiveAmount*deltaTime; with
                    // -0.2, 10, 0.05 and 0.02 the factor is 1.01, giving -0.202, and it enlarges y
                    // in whichever direction it points.
                    TargetMoveToward.y = TargetMoveToward.y + ((TargetMoveToward.y * GravityAcceleration * GravityAdditiveAmount * Time.deltaTime));
                }
            }

            // Writing the result back lets gravity build up across steps.
            MoveDirection = TargetMoveToward;

            // MoveDirection equals TargetMoveToward here, so this moves from the direction toward
            // direction*Speed by at most Speed*deltaTime: direction (1,0), Speed 10 and deltaTime
            // 0.02 give (1.2,0), which is 1.2 units per step.
            CurrentSpeed = Vector2.MoveTowards(MoveDirection, TargetMoveToward * Speed, Speed * Time.deltaTime);
            if (HasRotation)
            {
                if (facingRight)
                {
                    transform.Rotate(RotationDirection * (Time.deltaTime * RotationVelocity));
                }
                else
                {
                    transform.Rotate(-RotationDirection * (Time.deltaTime * RotationVelocity));
                }
            }
            else if (UpdateRotationToFaceMoveDirection)
            {
                // Face Direction of Movement
                float angle = Mathf.Atan2(CurrentSpeed.y, CurrentSpeed.x) * Mathf.Rad2Deg;
                // A left-facing projectile has a negative x scale that mirrors it, so 180 is
                // added: moving (-1,0) gives atan2 180, plus 180 makes 360, which points left
                // under the mirror.
                if (!facingRight)
                {
                    angle = 180 + angle;
                }
                transform.rotation = Quaternion.Euler(0, 0, angle);
            }

            PriorFramePosition = transform.position;
            // The transform is moved directly, not through a Rigidbody.
            transform.position = (Vector2)transform.position + CurrentSpeed;
        }

        AIBlackBoardDelta += Time.deltaTime;
        // Runs one influence update for each whole interval that has passed; with 0.25 and
        // deltaTime 0.02 it fires on the 13th step (0.26) and carries 0.01 over.
        while (AIBlackBoardDelta > AIBlackBoardDeltaTime)
        {
            UpdateInfluenceNodePositions();
            AIBlackBoardDelta -= AIBlackBoardDeltaTime;
        }
    }

    /// <summary>
    /// Binds the projectile and its hitbox to the launcher and its blackboard, keeps a blackboard
    /// that is already set, then deactivates the object until it is used.
    /// </summary>
    public void RegisterProjectile(LordeNorGameCharacter gameCharacterLaunching)
    {
        ThisGameCharacter = gameCharacterLaunching;
        TimeCreated = Time.time;

        if (ProjectileHitBox != null)
        {
            ProjectileHitBox.ThisGameCharacter = gameCharacterLaunching;
        }
        if (ownerBlackboard == null)
        {
            ownerBlackboard = gameCharacterLaunching.AIBlackboard;

            foreach (IMapMoveWorldInfluence moveWorldInfluence in WorldInfluenceNodes)
            {
                moveWorldInfluence.OwnerAIBlackboard = ownerBlackboard;
            }
        }
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Stores the charge on the hitbox before the common launch.
    /// </summary>
    public void LaunchProjectile(LordeNorGameCharacter gameCharacterLaunching, Vector2 startposition, Vector2 angleNorm, float ChargeAmount)
    {
        ProjectileHitBox.ChargeAtTimeOfActiveHitBox = ChargeAmount;
        LaunchProjectile(gameCharacterLaunching, startposition, angleNorm);
    }

    /// <summary>
    /// Also turns on gravity and additive gravity and overwrites the gravity fields, which stay set
    /// on this instance for later launches through other overloads.
    /// </summary>
    public void LaunchProjectile(LordeNorGameCharacter gameCharacterLaunching, Vector2 startposition, Vector2 angleNorm, float ChargeAmount, float gravityaccel, float gravityspeed, float additivegravity)
    {
        GravitySpeed = gravityspeed;
        GravityAcceleration = gravityaccel;
        GravityAdditiveAmount = additivegravity;
        IsUseAdditiveGravity = true;
        HasGravity = true;

        ProjectileHitBox.ChargeAtTimeOfActiveHitBox = ChargeAmount;
        LaunchProjectile(gameCharacterLaunching, startposition, angleNorm);
    }

    /// <summary>
    /// Resets flight state, places the projectile, plays launch effects and audio, faces it along
    /// angleNorm, then turns on the hitbox.
    /// </summary>
    public virtual void LaunchProjectile(LordeNorGameCharacter gameCharacterLaunching, Vector2 startposition, Vector2 angleNorm)
    {
        IsStuckToHitSurface = false;
        LaunchTime = Time.time;
        IsLanchedProjectile = true;
        transform.position = startposition;
        // angleNorm is not normalized here; its length adds to the per-step displacement traced in
        // FixedUpdate.
        MoveDirection = angleNorm;
        InitialMoveDirection = MoveDirection;
        // Origin for the distance limit.
        PositionAtLaunch = startposition;
        // Clears rotation left over from an earlier flight or from HasRotation spinning.
        transform.localRotation = Quaternion.identity;
        if (ProjectileHitBox != null)
        {
            // The hitbox owner comes from the stored character, not the argument;
            // RegisterProjectile sets both to the same character.
            ProjectileHitBox.ThisGameCharacter = ThisGameCharacter;
        }

        foreach (ParticleSystem partsystem in EffectSystemsToPlayAtLaunch)
        {
            partsystem.gameObject.SetActive(true);
            partsystem.Play();
        }
        foreach (GameObject gameObject in ObjectsToDisableAtCollision)
        {
            gameObject.SetActive(true);
        }

        foreach (GameObject gameObject in ObjectsToDisableAtCollisionWithHitBox)
        {
            gameObject.SetActive(true);
        }

        if (AudioToPlayAtLaunch != string.Empty)
        {
            AudioPlayAtlaunchObject = AudioController.Play(AudioToPlayAtLaunch);
        }


        if (!IsPlayAudioAwakeThroughLaunch)
        {
            if (AwakeAudio != null)
            {
                AwakeAudio.Stop();
            }
        }

        // Facing is set before the hitbox turns on, so the first FixedUpdate angle uses the right
        // mirror.
        UpdateFacingPosition(MoveDirection);
        ProjectileHitBox.gameObject.SetActive(true);

        // Places influence nodes now instead of waiting for the next blackboard interval.
        UpdateInfluenceNodePositions();
    }

    /// <summary>
    /// Reads facing from the sign of the x scale, then flips when the horizontal direction
    /// disagrees; an x of 0 counts as right.
    /// </summary>
    protected void UpdateFacingPosition(Vector2 moveDirection)
    {
        if (transform.localScale.x < 0)
        {
            facingRight = false;
        }
        else
        {
            facingRight = true;
        }

        if (moveDirection.x >= 0 && !facingRight)
        {
            Flip();
        }
        else if (moveDirection.x < 0 && facingRight)
        {
            Flip();
        }
    }

    private void Flip()
    {
        facingRight = !facingRight;

        // Keeps the size and changes only the sign; an x scale of -2 flipped to the right becomes
        // 2.
        float xScale = Mathf.Abs(transform.localScale.x);
        if (facingRight)
        {
            transform.localScale = new Vector3(xScale, transform.localScale.y, transform.localScale.z);
        }
        else
        {
            transform.localScale = new Vector3(-1 * xScale, transform.localScale.y, transform.localScale.z);
        }
    }

    /// <summary>
    /// Empty hook that subclasses can override.
    /// </summary>
    public virtual void DoOtherAfterFlip()
    {
    }

    /// <summary>
    /// Ends the flight at the distance limit with its own effects and audio, leaving collision and
    /// player-hit effects alone.
    /// </summary>
    public void DestroyFromDistance()
    {
        Debug.Log("Projectile destroyed from distance.");

        foreach (ParticleSystem partsystem in EffectSystemsToPlayAtAwake)
        {
            partsystem.Stop();
        }
        foreach (ParticleSystem partsystem in EffectSystemsToPlayAtLaunch)
        {
            partsystem.Stop();
            partsystem.gameObject.SetActive(false);
        }
        foreach (ParticleSystem partsystem in EffectSystemsToPlayAtDestroyAtDisance)
        {
            partsystem.Play();
        }
        foreach (GameObject gameObject in ObjectsToDisableAtCollision)
        {
            gameObject.SetActive(false);
        }
        foreach (GameObject gameObject in ObjectsToDisableAtCollisionWithHitBox)
        {
            gameObject.SetActive(false);
        }

        if (AudioToPlayAtDestroyAtDistance != string.Empty)
        {
            AudioController.Play(AudioToPlayAtDestroyAtDistance);
        }
        if (AwakeAudio != null)
        {
            AwakeAudio.Stop();
        }

        // Shared end state: the timestamp starts the DestroyTimeLag countdown in FixedUpdate, the
        // hitbox stops dealing hits and the nodes are withdrawn.
        IsDestroyed = true;
        IsDestroyedTime = Time.time;
        ProjectileHitBox.gameObject.SetActive(false);
        IsLanchedProjectile = false;
        gameObject.transform.position.Set(1000f, 1000f, 0f);
        RemoveInfluenceNodePositions();
    }

    /// <summary>
    /// Unlike the distance path, this also stops collision and player-hit effects, and it
    /// deactivates launch effect objects only when IsDisableLaunchFXAtDestroy is set.
    /// </summary>
    public void DestroyFromTime()
    {
        Debug.Log("Projectile destroyed from time.");

        foreach (ParticleSystem partsystem in EffectSystemsToPlayAtAwake)
        {
            partsystem.Stop();
        }
        foreach (ParticleSystem partsystem in EffectSystemsToPlayAtLaunch)
        {
            partsystem.Stop();
            if (IsDisableLaunchFXAtDestroy)
            {
                partsystem.gameObject.SetActive(false);
            }
        }
        foreach (ParticleSystem partsystem in EffectSystemsToPlayAtCollision)
        {
            partsystem.Stop();
        }
        foreach (ParticleSystem partsystem in EffectSystemsToPlayAtPlayerHitBox)
        {
            partsystem.Stop();
        }
        foreach (ParticleSystem partsystem in EffectSystemsToPlayAtDestroyAtTime)
        {
            partsystem.Play();
        }
        foreach (GameObject gameObject in ObjectsToDisableAtCollision)
        {
            gameObject.SetActive(false);
        }
        foreach (GameObject gameObject in ObjectsToDisableAtCollisionWithHitBox)
        {
            gameObject.SetActive(false);
        }

        if (AudioToPlayAtDestroyAtTime != string.Empty)
        {
            AudioController.Play(AudioToPlayAtDestroyAtTime);
        }
        if (AwakeAudio != null)
        {
            AwakeAudio.Stop();
        }

        IsDestroyed = true;
        IsDestroyedTime = Time.time;
        if (ProjectileHitBox != null)
        {
            ProjectileHitBox.gameObject.SetActive(false);
        }
        IsLanchedProjectile = false;
        gameObject.transform.position.Set(1000f, 1000f, 0f);
        RemoveInfluenceNodePositions();
    }

    /// <summary>
    /// The hitbox calls this when it touches a player hurtbox; without DestroyOnCollisionWithPlayer
    /// the projectile keeps flying.
    /// </summary>
    public void HitboxCollisionEnterPlayer(Collider2D other, LordeNorHurtbox hurtbox)
    {
        if (DestroyOnCollisionWithPlayer)
        {
            ObjectHitboxDestroy();
        }
    }

    /// <summary>
    /// The hitbox calls this for any contact that is not a player.
    /// </summary>
    public void HitboxCollisionEnterOther(Collider2D other)
    {
        // Check bounce layers
        if (BounceOnGround)
        {
            // Checks the contact's layer bit against the mask; layer 8 is bit 256. A bounce
            // reverses and scales y, so -0.5 with a modifier of 0.8 becomes 0.4, and the early
            // return means bounce layers never destroy the projectile.
            if (((1 << other.gameObject.layer) & IncludeBounceLayers) != 0)
            {
                // Bounce.
                MoveDirection.y = MoveDirection.y * (-1 * BounceModifier);
                return;
            }
        }

        // Do object destroy stuff if not destroying projectile
        if (!DestroyOnCollisionWithOther)
        {
            return;
        }

        // Shows the collision result: collision effects play, the two object lists swap, and awake
        // and launch effects stop.
        foreach (ParticleSystem partsystem in EffectSystemsToPlayAtCollision)
        {
            partsystem.gameObject.SetActive(true);
            partsystem.Play();
        }

        foreach (GameObject gameObject in ObjectsToEnableAtCollision)
        {
            gameObject.SetActive(true);
        }
        foreach (GameObject gameObject in ObjectsToDisableAtCollision)
        {
            gameObject.SetActive(false);
        }
        foreach (ParticleSystem partsystem in EffectSystemsToPlayAtAwake)
        {
            partsystem.Stop();
        }
        foreach (ParticleSystem partsystem in EffectSystemsToPlayAtLaunch)
        {
            partsystem.Stop();
            if (IsDisableLaunchFXAtDestroy)
            {
                partsystem.gameObject.SetActive(false);
            }
        }

        if (AudioToPlayAtCollision != string.Empty)
        {
            AudioController.Play(AudioToPlayAtCollision);
        }
        if (AwakeAudio != null)
        {
            AwakeAudio.Stop();
        }
        if (DestroyOnCollisionWithOther)
        {
            ObjectHitboxOtherDestroy();
        }

        // Sticking stops movement in FixedUpdate and takes effect together with the destroy state
        // set just above.
        if (StickToHitSurface)
        {
            IsStuckToHitSurface = true;
        }
    }

    /// <summary>
    /// Shared end state with no effects, used after the collision effects have been played.
    /// </summary>
    public void ObjectHitboxOtherDestroy()
    {
        IsDestroyed = true;
        IsDestroyedTime = Time.time;
        ProjectileHitBox.gameObject.SetActive(false);
        IsLanchedProjectile = false;
        gameObject.transform.position.Set(1000f, 1000f, 0f);
        RemoveInfluenceNodePositions();
    }

    /// <summary>
    /// Plays player-hit effects with the collision sound, and, unlike the other destroy paths, also
    /// stops the launch audio right away.
    /// </summary>
    public void ObjectHitboxDestroy()
    {
        foreach (ParticleSystem partsystem in EffectSystemsToPlayAtCollision)
        {
            partsystem.Stop();
        }

        foreach (GameObject gameObject in ObjectsToEnableAtCollisionWithHitBox)
        {
            gameObject.SetActive(true);
        }
        foreach (GameObject gameObject in ObjectsToDisableAtCollisionWithHitBox)
        {
            gameObject.SetActive(false);
        }

        foreach (ParticleSystem partsystem in EffectSystemsToPlayAtPlayerHitBox)
        {
            partsystem.gameObject.SetActive(true);
            partsystem.Play();
        }

        foreach (ParticleSystem partsystem in EffectSystemsToPlayAtAwake)
        {
            partsystem.Stop();
        }
        foreach (ParticleSystem partsystem in EffectSystemsToPlayAtLaunch)
        {
            partsystem.Stop();
            if (IsDisableLaunchFXAtDestroy)
            {
                partsystem.gameObject.SetActive(false);
            }
        }

        if (AudioToPlayAtCollision != string.Empty)
        {
            AudioController.Play(AudioToPlayAtCollision);
        }
        if (AwakeAudio != null)
        {
            AwakeAudio.Stop();
        }

        if (AudioPlayAtlaunchObject != null)
        {
            AudioPlayAtlaunchObject.Stop();
            AudioPlayAtlaunchObject = null;
        }

        IsDestroyed = true;
        IsDestroyedTime = Time.time;
        ProjectileHitBox.gameObject.SetActive(false);
        IsLanchedProjectile = false;
        gameObject.transform.position.Set(1000f, 1000f, 0f);
        RemoveInfluenceNodePositions();
    }

    /// <summary>
    /// Final teardown after DestroyTimeLag: stops any launch audio still playing, then removes the
    /// object.
    /// </summary>
    public void DestroyObjectGeneral()
    {
        if (AudioPlayAtlaunchObject != null)
        {
            AudioPlayAtlaunchObject.Stop();
            AudioPlayAtlaunchObject = null;
        }

        // With a pool component the object goes back to the pool for reuse; without one it is
        // destroyed.
        if (poolable != null)
        {
            poolable.PoolObject(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
