/*
 * Moves a 2D character by simulating its position in steps, separate from the drawn transform, and
 * resolving overlaps with circles that stand for feet, head and a wall-grab probe. Update either
 * runs one SingleUpdate per frame or banks frame time into fixed steps, then draws the character
 * between the last and next simulated positions. Each SingleUpdate lets ground carry the
 * character, probes the ground and gets a candidate position, either from the player machine, from
 * a queued network state or by extrapolation. It then pushes that candidate out of colliders,
 * probes again and commits it. Every circle position is derived from tempNextCalculatedState, so
 * the pushback passes and ground probes always read the candidate as it is being corrected. The
 * nested SuperGround class does the casts below the feet and keeps their hits for the grounded
 * checks.
 */
using UnityEngine;
using System.Collections.Generic;

public class SuperCharacterController : MonoBehaviour
{

	/// <summary>
	/// Fetched in Awake. It supplies the movement state each step and receives the result for
	/// animation and networking.
	/// </summary>
	LordeNorPlayerMachine playerMachine;
	/// <summary>
	/// Set by Update to the frame time or the fixed step, and by the remote branch of SingleUpdate
	/// from the input's deltaTime. GetMagnitude divides by it.
	/// </summary>
	public float deltaTime
	{
		get;
		set;
	}

	/// <summary>
	/// When false, Update runs one SingleUpdate per frame and returns before the interpolation
	/// block, so in that mode Update itself never writes transform.position.
	/// </summary>
	[SerializeField]
	private bool fixedTimeStep = false;

	/// <summary>
	/// When set, SingleUpdate shifts the next position by how far the clamped or ground transform
	/// moved since the previous step.
	/// </summary>
	[SerializeField]
	private bool clampToMovingGround = false;

	[SerializeField]
	private bool debugSpheres = false;

	[SerializeField]
	private bool debugGrounding = false;

	[SerializeField]
	private bool debugPushbackMesssages = false;

	[SerializeField]
	private Vector2 debugMove = Vector2.zero;

	/// <summary>
	/// Awake picks the feet, head and wall-grab circles from this array by their flags. If two
	/// circles share a flag, the later one wins.
	/// </summary>
	[SerializeField]
	private CollisionCircle[] spheres = new CollisionCircle[]
	{
		new CollisionCircle(0.5f,true,false,false),
		new CollisionCircle(1.0f,false,false,true),
		new CollisionCircle(1.5f, false, true, false)
	};

	/// <summary>
	/// Added to the ignored list in Awake and also skipped directly by HandleCollision.
	/// </summary>
	[SerializeField]
	private List<Collider2D> ownColliders = new List<Collider2D>(1);

	/// <summary>
	/// Walkable is used for the feet overlap and all ground probes, WallGrabable for the wall-grab
	/// overlap at 1.2 times the radius, and Collidable for the plain overlap of the wall-grab
	/// circle.
	/// </summary>
	public LayerMask Walkable;
	public LayerMask Collidable;
	public LayerMask WallGrabable;

	public PlayerState resultState;

	private Vector2 initialPosition;
	private Vector2 groundOffset;
	/// <summary>
	/// Position of the ground or clamped transform at the end of the last step. The carry in
	/// SingleUpdate is the difference between this and the current position.
	/// </summary>
	private Vector2 lastGroundPosition;
	/// <summary>
	/// Only set and cleared by ClampToCurrentWall and RemoveClampFromCurrentWall in this class.
	/// </summary>
	public bool isClampToGrappleWall;

	public SuperCharacterController.SuperGround currentGround
	{
		get;
		private set;
	}
	public CollisionCircle feet
	{
		get;
		private set;
	}
	public CollisionCircle head
	{
		get;
		private set;
	}
	public CollisionCircle wallgrabbing
	{
		get;
		private set;
	}


	/// <summary>
	/// Distance between the head and feet circle centres plus one diameter. For example, centres
	/// 1.0 apart with radius 0.5 give 2.0.
	/// </summary>
	public float height
	{
		get
		{
			return Vector2.Distance(SpherePosition(head), SpherePosition(feet)) + radius * 2.0f;
		}
	}
	/// <summary>
	/// Taken from the transform, so rotating the object turns every cast and circle offset with it.
	/// </summary>
	public Vector2 up
	{
		get
		{
			return transform.up;
		}
	}
	public Vector2 right
	{
		get
		{
			return transform.right;
		}
	}
	public Vector2 left
	{
		get
		{
			return -transform.right;
		}
	}
	public Vector2 down
	{
		get
		{
			return -transform.up;
		}
	}
	/// <summary>
	/// Cleared before each pushback run.
	/// </summary>
	public List<SuperCollision> collisionData
	{
		get;
		private set;
	}
	/// <summary>
	/// When set, it takes precedence over the current ground as the transform whose motion carries
	/// the character.
	/// </summary>
	public Transform currentlyClampedTo
	{
		get;
		set;
	}

	/// <summary>
	/// Reset to null at the start of every pushback pass and set from the wall-grab overlap, so it
	/// reflects only the latest pass.
	/// </summary>
	public Transform WallGrabbableInRange;
	public bool IsWallOnRight;
	public bool IsLockFacingDirection;

	/// <summary>
	/// Colliders moved to the temporary layer during pushback overlaps, so queries whose masks
	/// exclude that layer skip them. The stack holds each one's original layer for the restore.
	/// </summary>
	private List<Collider2D> ignoredColliders;
	private List<IgnoredCollider> ignoredColliderStack;

	private const float Tolerance = 0.5f;
	/// <summary>
	/// Radius of the thin circle casts and the margin added to their length. ProbeGround also uses
	/// it as a distance threshold.
	/// </summary>
	private const float TinyTolerance = 0.15f;
	/// <summary>
	/// If no layer by this name exists, NameToLayer returns -1.
	/// </summary>
	private const string TemporaryLayer = "TempCast";
	/// <summary>
	/// The pushback recursion stops at this depth, so a step makes at most four passes (depths 0 to
	/// 3).
	/// </summary>
	private const int MaxPushbackIterations = 3;
	private int TemporaryLayerIndex;
	[HideInInspector]
	public float fixedDeltaTime = 0.0f;
	/// <summary>
	/// Only toggled and reported by the methods below. Awake sets it to false.
	/// </summary>
	private bool clamping = true;
	private bool slopeLimiting = true;
	[SerializeField]
	public float radius = 0.5f;
	/// <summary>
	/// Scales the offsets of every circle except the feet. Awake sets it to 1, and OnDrawGizmos
	/// turns a 0 into 1 in edit mode.
	/// </summary>
	public float heightScale
	{
		get;
		set;
	}
	public float radiusScale
	{
		get;
		set;
	}

	[HideInInspector]
	public bool BounceOnCollidable;
	private int maxSingleUpdateRecursionSteps = 3;

	/// <summary>
	/// Static, so every controller shares one. It is created once as a new GameObject by the first
	/// controller to wake.
	/// </summary>
	private static SuperCollisionType defaultCollisionType;


	void Awake()
	{
		playerMachine = GetComponent<LordeNorPlayerMachine>();
		resultState = new PlayerState();
		currentInput = new PlayerInput();
		netIdentity = GetComponent<LordeNorNetworkIdentity>();
		clamping = false;
		collisionData = new List<SuperCollision>();
		// Must run before any pushback, since both the ignored-collider swap and HandleCollision
		// move colliders to this layer.
		TemporaryLayerIndex = LayerMask.NameToLayer(TemporaryLayer);
		ignoredColliders = new List<Collider2D>();
		ignoredColliderStack = new List<IgnoredCollider>();
		currentlyClampedTo = null;
		fixedDeltaTime = 1.0f / GlobalParameters.CharacterSuperUpdatesPerSecond;
		heightScale = 1.0f;
		// The ignored list has to exist before this loop adds the controller's own colliders.
		foreach (Collider2D col in ownColliders)
		{
			IgnoreCollider(col);
		}

		// The circles are chosen before SuperGround is built and before SetInitialPosition or
		// SingleUpdate call SpherePosition on them.
		foreach (CollisionCircle sphere in spheres)
		{
			if (sphere.isFeet)
				feet = sphere;
			if (sphere.isHead)
				head = sphere;
			if (sphere.isWallGrabbable)
				wallgrabbing = sphere;
		}
		if (feet == null)
			Debug.LogError("[SuperCharacterController] Feet not found on controller");
		if (wallgrabbing == null)
			Debug.LogError("[SuperCharacterController] wall grabbing sphere not found on controller");
		if (head == null)
			Debug.LogError("[SuperCharacterController] Head not found on controller");


		if (defaultCollisionType == null)
			defaultCollisionType = new GameObject("DefaultSuperCollisionType", typeof(SuperCollisionType)).GetComponent<SuperCollisionType>();
		currentGround = new SuperGround(Walkable, this);
		manualUpdateOnly = false;
		// Sent last, so any receiver sees the controller fully set up.
		gameObject.SendMessage("SuperStart", SendMessageOptions.DontRequireReceiver);

	}

	/// <summary>
	/// Snaps all simulated positions to the transform, so the first interpolation starts where the
	/// object already stands.
	/// </summary>
	void OnEnable()
	{
		lastCalculatedState = transform.position;
		nextCalculatedState = transform.position;
		tempNextCalculatedState = transform.position;
		deadReconingNextCalcState = transform.position;
	}

	/// <summary>
	/// Places the character on the ground below a spawn point and turns it to face the object named
	/// CenterOfGame. The simulated positions are set first because the probe reads the feet
	/// position from tempNextCalculatedState.
	/// </summary>
	public void SetInitialPosition(Vector2 position)
	{
		transform.position = position;
		lastCalculatedState = position;
		nextCalculatedState = position;
		deadReconingNextCalcState = position;
		tempNextCalculatedState = position;

		currentGround.ProbeGround(SpherePosition(feet), 1);
		Vector2 newTransform = position;
		if (currentGround != null && currentGround.transform != null)
		{
			// Uses the ground transform's y rather than the hit point, then lifts by half the
			// height. For example, ground at y = -3 with height 2 puts the centre at y = -2.
			newTransform = new Vector2(position.x, currentGround.transform.position.y) + (new Vector2(0, height / 2));
			lastGroundPosition = currentGround.transform.position;
		}
		else
		{
			Debug.Log("[SuperCharacterController::SetInitialPosition] Unable to locate ground for player...");
		}
		transform.position = newTransform;
		lastCalculatedState = newTransform;
		deadReconingNextCalcState = newTransform;
		nextCalculatedState = newTransform;
		tempNextCalculatedState = newTransform;

		GameObject center = GameObject.Find("CenterOfGame");
		// A centre to the left of the player makes it face left, and a centre to the right makes
		// it face right. Flip is called only when the current facing differs.
		if (center.transform.position.x < transform.position.x)
		{
			if (playerMachine.facingRight)
			{
				playerMachine.Flip();
			}
		}
		else
		{
			if (!playerMachine.facingRight)
			{
				playerMachine.Flip();
			}
		}

	}



	public delegate void UpdateDelegate();
	/// <summary>
	/// Raised after pushback and the second ground probe, before the candidate is committed to
	/// nextCalculatedState.
	/// </summary>
	public event UpdateDelegate AfterSingleUpdate;

	/// <summary>
	/// lastCalculatedState is where the current step starts, nextCalculatedState is where it ends,
	/// and tempNextCalculatedState is the working candidate that pushback corrects. The
	/// dead-reckoning state is only assigned in this class.
	/// </summary>
	private Vector2 lastCalculatedState;
	public Vector2 nextCalculatedState;
	private Vector2 tempNextCalculatedState;
	private Vector2 deadReconingNextCalcState;

	private Vector2 DestinationTargetPosition;
	/// <summary>
	/// Start point for smoothing remote characters. It is captured whenever a remote step takes a
	/// queued or extrapolated position.
	/// </summary>
	private Vector2 PositionAtLastSingleUpdate;
	private Vector2 GhostTargetPosition;
	/// <summary>
	/// For the owner it is the last step's displacement over the step time. For others it is the
	/// ref velocity that SmoothDamp carries between frames.
	/// </summary>
	public Vector2 CurrentVelocity;
	private PlayerInput currentInput;
	/// <summary>
	/// In fixed mode it holds time not yet simulated, which is used as the interpolation fraction.
	/// In variable mode it is simply the frame delta.
	/// </summary>
	private float deltaTimeCounter = 0;

	/// <summary>
	/// Counts extrapolated steps since the last queued remote state, capping dead reckoning at five
	/// steps.
	/// </summary>
	private int deadReconingSteps = 0;
	private int endRemove;

	LordeNorNetworkIdentity netIdentity;
	bool IsDeadReconing = false;

	public bool manualUpdateOnly
	{
		get;
		set;
	}

	Vector2 diffFromLastState;

	void Update()
	{
		// Awake sets this to false. When true, the caller has to call SingleUpdate itself.
		if (manualUpdateOnly)
			return;

		// Online with neither a client nor a server role, nothing is simulated.
		if (GameController.isOnlineMultiplayer && !MultiplayerController.Instance.isClient && !MultiplayerController.Instance.isServer)
		{
			return;
		}

		if (!fixedTimeStep)
		{
			deltaTime = Time.deltaTime;
			deltaTimeCounter = deltaTime;
			SingleUpdate(0);
			return;
		}
		else
		{
			deltaTimeCounter += Time.deltaTime;
			// The strict comparison runs one step per whole fixed step banked. For example, with
			// 0.0167 steps and 0.04 banked, two steps run and 0.0066 remains.
			while (deltaTimeCounter > fixedDeltaTime)
			{
				deltaTime = fixedDeltaTime;
				SingleUpdate(0);
				deltaTimeCounter -= fixedDeltaTime;
			}
		}


		if (!GameController.isOnlineMultiplayer || MultiplayerController.Instance.myParticipant.ParticipantID == netIdentity.ownerParticipantId)
		{
			// With 0.0066 of 0.0167 left over, t is about 0.4, so the drawn position sits 40% of
			// the way from the last state to the next.
			DestinationTargetPosition = Vector3.Lerp(lastCalculatedState, nextCalculatedState, deltaTimeCounter / fixedDeltaTime);
			transform.position = DestinationTargetPosition;
			CurrentVelocity = (nextCalculatedState - lastCalculatedState) / fixedDeltaTime;
		}
		else
		{
			// Each frame eases from the position captured at the last step toward the next state,
			// with a smoothing time of 1.5 steps.
			transform.position = Vector2.SmoothDamp(PositionAtLastSingleUpdate, nextCalculatedState, ref CurrentVelocity, fixedDeltaTime * 1.5f, float.MaxValue, Time.deltaTime);
		}
	}

	/// <summary>
	/// The recursionDepth parameter is not read in this body.
	/// </summary>
	public void SingleUpdate(int recursionDepth)
	{
		Transform clampedTransform = null;
		if (currentlyClampedTo != null)
		{
			clampedTransform = currentlyClampedTo;
		}
		else
		{
			if (currentGround != null)
			{
				clampedTransform = currentGround.transform;
			}
		}

		// Ground that moved since the last step carries the fighter standing on it.
		if (clampToMovingGround && clampedTransform != null && currentGround.Distance() < 0.05f)
		{
			// Distance returns float.MaxValue with no ground hit, so an airborne character is
			// never carried.
			nextCalculatedState += (Vector2)clampedTransform.position - lastGroundPosition;
		}

		initialPosition = nextCalculatedState;
		// tempNextCalculatedState still equals the last committed position here, so this probe
		// does not include the carry just added to nextCalculatedState.
		ProbeGround(1);
		// Displacement across the previous step, including any carry. The null-result and
		// dead-reckoning paths extrapolate from it.
		diffFromLastState = nextCalculatedState - lastCalculatedState;
		lastCalculatedState = nextCalculatedState;
		if (!GameController.isOnlineMultiplayer || (GameController.isOnlineMultiplayer && MultiplayerController.Instance.myParticipant.ParticipantID == netIdentity.ownerParticipantId))
		{
			// Gets a fresh state before SuperUpdate. If SuperUpdate returns null, that fresh state
			// is filled in and the position moves by half the last displacement. For example,
			// (0.2, 0) becomes a move of (0.1, 0).
			playerMachine.currentPlayerState = new PlayerState();
			resultState = playerMachine.SuperUpdate();
			if (resultState == null)
			{
				resultState = playerMachine.currentPlayerState;
				resultState.currentState = (PlayerStates)playerMachine.currentState;
				resultState.result = (lastCalculatedState + (diffFromLastState / 2));
				tempNextCalculatedState = resultState.result;
			}
			else
			{
				// Integrates the returned moveDirection over the input's own deltaTime, not this
				// controller's deltaTime.
				tempNextCalculatedState = nextCalculatedState + (resultState.moveDirection * playerMachine.currentInput.deltaTime);
			}
			if (!IsLockFacingDirection)
			{
				playerMachine.UpdateFacingPosition(playerMachine.currentInput.MoveInput);
			}
		}
		else
		{

			// For a character owned by another participant, each step takes one queued state and
			// copies its fields into the player machine. Its result becomes the candidate position
			// without any integration.
			if (playerMachine.gameStateHistory.Count > 0)
			{
				playerMachine.currentPlayerState = playerMachine.gameStateHistory.Dequeue();
				playerMachine.MoveChargedAmount = playerMachine.currentPlayerState.MoveChargedAmount;
				playerMachine.ComboCounter = playerMachine.currentPlayerState.ComboCounter;
				if (playerMachine.currentState == null || (PlayerStates)playerMachine.currentState != playerMachine.currentPlayerState.currentState)
				{
					playerMachine.currentState = playerMachine.currentPlayerState.currentState;
				}
				playerMachine.moveDirection = playerMachine.currentPlayerState.moveDirection;
				resultState = playerMachine.currentPlayerState;
				resultState.IsMoveCharging = playerMachine.IsMoveCharging;
				playerMachine.clientLastRenderedStateCount = playerMachine.currentPlayerState.stateCount;
				deltaTime = currentInput.deltaTime;

				tempNextCalculatedState = resultState.result;
				deadReconingSteps = 0;
				IsDeadReconing = false;
				PositionAtLastSingleUpdate = transform.position;
			}
			else
			{
				// With nothing queued, it extrapolates 65% of the last displacement for up to five
				// steps. For example, (0.4, 0) becomes (0.26, 0). After five steps the candidate
				// keeps the last committed position, and only pushback changes it.
				if (deadReconingSteps < 5)
				{
					resultState.result = (lastCalculatedState + (diffFromLastState * 0.65f));
					tempNextCalculatedState = resultState.result;
					deadReconingSteps++;
					IsDeadReconing = true;
					PositionAtLastSingleUpdate = transform.position;
				}
			}
			playerMachine.UpdateFacingPosition(resultState.IsFacingRight);
		}

		collisionData.Clear();
		// Pushback only edits tempNextCalculatedState, which also moves every circle for the later
		// passes.
		RecursivePushback(0, MaxPushbackIterations);
		// The second probe reads the corrected candidate. The grounded flag and lastGroundPosition
		// below come from it.
		ProbeGround(2);
		Transform nextTransform = null;
		if (currentlyClampedTo != null)
		{
			nextTransform = currentlyClampedTo;
		}
		else
		{
			if (currentGround != null)
			{
				nextTransform = currentGround.transform;
			}
		}

		if (nextTransform != null)
		{
			lastGroundPosition = nextTransform.position;
		}

		if (AfterSingleUpdate != null)
		{
			AfterSingleUpdate();
		}
		// Grounded means the feet probe hit within 0.05 units. No ground object counts as not
		// grounded.
		bool grounded = currentGround == null? false: currentGround.Distance() < 0.05f;
	

		resultState.IsFacingRight = playerMachine.facingRight;

		// Commits the corrected candidate as the end of this step, and so the target of the next
		// interpolation.
		nextCalculatedState = tempNextCalculatedState;
		resultState.IsGrounded = grounded;
		resultState.result = nextCalculatedState;
		playerMachine.UpdateAnimationParameters(resultState);

		// Only the owner of an online character caches its state. A pending immediate-send flag
		// sends the cached state now and then resets the flag.
		if (GameController.isOnlineMultiplayer && MultiplayerController.Instance.myParticipant.ParticipantID == netIdentity.ownerParticipantId)
		{
			playerMachine.AppendGameStateCache(resultState);
			if (playerMachine.SendGameStateImmediatly)
			{
				playerMachine.ClearGameStateHistory();
				playerMachine.SendClientNetworkThreadManually();
				playerMachine.SendGameStateImmediatly = false;
			}
		}


		if (GameController.isOnlineMultiplayer && 
			MultiplayerController.Instance.myParticipant.ParticipantID != netIdentity.ownerParticipantId)
		{
			// A remote backlog of more than two states adds a quarter step to the time bank each
			// step. In fixed mode this makes Update's loop run extra steps sooner until the queue
			// drains.
			if (playerMachine.gameStateHistory.Count > 2)
				deltaTimeCounter += fixedDeltaTime / 4;
		}
	}

	private bool AcquiringGround()
	{
		return false;
	}

	private bool MaintainingGround()
	{
		// Uses the same 0.05 threshold as the grounded flag in SingleUpdate.
		return (currentGround.Distance() < 0.05f);
	}

	public bool IsAbleToGrabWall()
	{
		return WallGrabbableInRange != null;
	}

	public void ClampToCurrentWall()
	{
		isClampToGrappleWall = true;
	}

	public void RemoveClampFromCurrentWall()
	{
		isClampToGrappleWall = false;
	}

	/// <summary>
	/// last minus next is the negative of the last step's motion. A deltaTime of zero gives
	/// infinite or NaN components.
	/// </summary>
	public Vector2 GetMagnitude()
	{
		return (lastCalculatedState - nextCalculatedState) / deltaTime;
	}

	private void ProbeGround(int iter)
	{
		currentGround.ProbeGround(SpherePosition(feet), iter);
	}

	private void ClampToGround()
	{
		// With no ground hit, Distance is float.MaxValue, so the candidate would be moved by that
		// amount.
		float dist = currentGround.Distance();
		tempNextCalculatedState -= up * dist;
	}


	public void EnableClamping()
	{
		clamping = true;
	}
	public void DisableClamping()
	{
		clamping = false;
	}

	public void EnableSlopeLimit()
	{
		slopeLimiting = true;
	}

	public void DisableSlopeLimit()
	{
		slopeLimiting = false;
	}

	public bool IsClamping()
	{
		return clamping;
	}

	/// <summary>
	/// Each pass resolves the feet against walkable ground, the wall-grab circle against grabbable
	/// walls, and the same circle against collidables. The pass recurses while something pushed and
	/// the depth limit allows.
	/// </summary>
	private void RecursivePushback(int depth, int maxDepth)
	{
		bool pushBackExists = false;
		WallGrabbableInRange = null;
		PushIgnoredColliders();
		// The ignored colliders are on the temporary layer during these overlaps.
		foreach (Collider2D col in Physics2D.OverlapCircleAll(SpherePosition(feet), radius, Walkable))
		{

			
			Vector2 bottomPosition = SpherePosition(feet);
			Vector2 contactPoint = SuperCollider.ClosestPointOnSurface(col, bottomPosition, radius);
			Vector2 directionToContact = (contactPoint - bottomPosition).normalized;
			// Unity's Vector2 equality is approximate, so only a contact almost exactly below the
			// feet counts. It is resolved only while moving down, which lets the character rise
			// through walkable platforms.
			if (directionToContact == Vector2.down)
			{
				
				if (resultState.moveDirection.y < 0)
				{
					
					// Because of the || short-circuit, once a collider has pushed in this pass,
					// HandleCollision is not called for the rest. They wait for the next pass, up
					// to the depth limit.
					pushBackExists = pushBackExists || HandleCollision(feet, col, BounceOnCollidable, true);
				}
			}
			
		}

		foreach (Collider2D col in Physics2D.OverlapCircleAll(SpherePosition(wallgrabbing), radius * 1.2f, WallGrabable))
		{
			WallGrabbableInRange = col.transform;
			// The last overlapping collider sets both fields, and the side is judged by its
			// transform's x against the circle centre.
			IsWallOnRight = col.gameObject.transform.position.x > SpherePosition(wallgrabbing).x ? true: false;
			pushBackExists = pushBackExists || HandleCollision(wallgrabbing, col, BounceOnCollidable);
		}

		foreach (Collider2D col in Physics2D.OverlapCircleAll(SpherePosition(wallgrabbing), radius, Collidable))
		{
			pushBackExists = pushBackExists || HandleCollision(wallgrabbing, col, BounceOnCollidable);
		}

		// Restored before recursing, since PushIgnoredColliders clears its stack and would
		// otherwise lose the original layers.
		PopIgnoredColliders();

		if (depth < maxDepth && 
			pushBackExists)
		{
			RecursivePushback(depth + 1, maxDepth);
		}
	}

	/// <summary>
	/// Moves tempNextCalculatedState so the circle no longer overlaps col, and returns true when it
	/// moved it. Triggers and the controller's own colliders are never pushed against.
	/// </summary>
	private bool HandleCollision(CollisionCircle sphere, Collider2D col, bool isBounceOffCollidable = false, bool isUpPushback = false)
	{
		bool result = false;


		if (col.isTrigger || ownColliders.Find(v => v == col) != null)
			return result;

		Vector2 origin = SpherePosition(sphere);
		
		Vector2 colliderHit = Vector2.zero;
		if (isUpPushback)
		{
			colliderHit = SuperCollider.UpPointOnSurface(col, origin, radius);
		}
		else
		{
			colliderHit = SuperCollider.ClosestPointOnSurface(col, origin, radius);
		}
		
		// A zero surface point is treated as no contact.
		if (colliderHit != Vector2.zero)
		{
			if (debugPushbackMesssages)
			{
				DebugDraw.DrawMarker(colliderHit, 2.0f, Color.cyan);
			}

			Vector2 hitTangent = colliderHit - origin;
			if (hitTangent != Vector2.zero)
			{
				// The collider is moved alone onto the temporary layer, so the thin cast can hit
				// only it. Its layer is restored right after.
				int colliderLayer = col.gameObject.layer;
				col.gameObject.layer = TemporaryLayerIndex;
				bool castHit = Physics2D.CircleCast(origin, TinyTolerance, hitTangent.normalized, hitTangent.magnitude + TinyTolerance, 1 << TemporaryLayerIndex);
				col.gameObject.layer = colliderLayer;

				// This runs before the overlap test, so a contact that later returns without
				// pushing still flips and damps moveDirection. A vertical contact flips y, a
				// horizontal one flips x, and any contact scales by the damping.
				if (isBounceOffCollidable)
				{
					Vector2 nt = hitTangent.normalized;
					if (nt == Vector2.down || nt == Vector2.up)
					{
						playerMachine.moveDirection.y = -playerMachine.moveDirection.y;
					}
					else if (nt == Vector2.right || nt == Vector2.left)
					{
						playerMachine.moveDirection.x = -playerMachine.moveDirection.x;
					}
					playerMachine.moveDirection = playerMachine.moveDirection * playerMachine.PunishWallBounceDamping;
				}

				if (castHit)
				{
					// Cast hit: a surface nearer than the radius pushes back by the gap. For
					// example, with radius 0.5 and a surface 0.3 away, the circle moves 0.2 away
					// from the surface. Otherwise nothing overlaps and it returns false.
					if (Vector2.Distance(origin, colliderHit) < radius)
					{
						hitTangent = hitTangent.normalized * (radius - hitTangent.magnitude) * -1;
					}
					else
					{
						return result;
					}
				}
				else
				{
					// No cast hit: the circle moves toward the surface point by the radius plus
					// the distance. For example, 0.3 becomes a move of 0.8.
					hitTangent = hitTangent.normalized * (radius + hitTangent.magnitude);
				}

				result = true;
				tempNextCalculatedState += hitTangent;

				col.gameObject.layer = TemporaryLayerIndex;
				RaycastHit2D finalCast = Physics2D.CircleCast(origin + hitTangent, TinyTolerance, colliderHit - (origin + hitTangent), 1 << TemporaryLayerIndex);
				col.gameObject.layer = colliderLayer;


				SuperCollisionType superCollisionType = col.gameObject.GetComponent<SuperCollisionType>();
				if (superCollisionType == null)
					superCollisionType = defaultCollisionType;
			}
		}

		return result;

	}


	/// <summary>
	/// Records each ignored collider's layer before moving it to the temporary layer. It must be
	/// followed by PopIgnoredColliders before the next call.
	/// </summary>
	private void PushIgnoredColliders()
	{
		ignoredColliderStack.Clear();
		for (int i = 0; i < ignoredColliders.Count; i++)
		{
			Collider2D col = ignoredColliders[i];
			ignoredColliderStack.Add(new IgnoredCollider(col, col.gameObject.layer));
			col.gameObject.layer = TemporaryLayerIndex;
		}
	}

	private void PopIgnoredColliders()
	{
		for (int i = 0; i < ignoredColliderStack.Count; i++)
		{
			IgnoredCollider ic = ignoredColliderStack[i];
			ic.collider.gameObject.layer = ic.layer;
		}
		ignoredColliderStack.Clear();
	}
	#region Gizmos

	/// <summary>
	/// In play mode the circles are drawn at the simulated candidate. In edit mode, where those
	/// positions are not set yet, they are drawn from the transform.
	/// </summary>
	private void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		if (debugSpheres && spheres != null)
		{
			if (heightScale == 0.0f)
			{
				heightScale = 1.0f;
			}
			foreach (CollisionCircle sphere in spheres)
			{
				if (Application.isPlaying)
				{
					Gizmos.color = sphere.isFeet ? Color.green : sphere.isHead ? Color.yellow : Color.cyan;
					Gizmos.DrawWireSphere(SpherePosition(sphere), radius);
				}
				else
				{
					Gizmos.color = sphere.isFeet ? Color.green : sphere.isHead ? Color.yellow : Color.cyan;
					Gizmos.DrawWireSphere(SpherePositionDebug(sphere), radius);
				}
					
			}
		}
	}

	/// <summary>
	/// The offset runs along up, scaled by heightScale except for the feet. For example, an offset
	/// of 1.0 with scale 0.5 from (0, 0) gives (0, 0.5).
	/// </summary>
	public Vector2 SpherePosition(CollisionCircle sphere)
	{
		if (sphere.isFeet)
		{
			return (tempNextCalculatedState + sphere.offset * up);
		}
		else
		{
			return (tempNextCalculatedState + sphere.offset * up * heightScale);
		}
	}

	public Vector2 SpherePositionDebug(CollisionCircle sphere)
	{
		if (sphere.isFeet)
		{
			return (Vector2)transform.position + (sphere.offset * up);
		}
		else
		{
			return (Vector2)transform.position + (sphere.offset * up * heightScale);
		}
	}

	#endregion
	#region General


	public bool PointBelowHead(Vector2 point)
	{
		// True when the angle from up exceeds 89 degrees. A point level with the head gives 90
		// degrees and counts as below.
		return Vector2.Angle(point - SpherePosition(head), up) > 89.0f;
	}

	public bool PointAboveFeet(Vector2 point)
	{
		// The mirror test against down from the feet centre. A point level with the feet counts as
		// above.
		return Vector2.Angle(point - SpherePosition(feet), down) > 89.0f;
	}

	/// <summary>
	/// The list accepts duplicates, and RemoveIgnoredCollider removes one occurrence at a time.
	/// </summary>
	public void IgnoreCollider(Collider2D col)
	{
		ignoredColliders.Add(col);
	}

	/// <summary>
	/// Pairs a collider with the layer it had before the swap, so PopIgnoredColliders can put it
	/// back.
	/// </summary>
	protected struct IgnoredCollider
	{
		public Collider2D collider;
		public int layer;
		public IgnoredCollider(Collider2D collider, int layer)
		{
			this.collider = collider;
			this.layer = layer;
		}
	}

	public void RemoveIgnoredCollider(Collider2D col)
	{
		ignoredColliders.Remove(col);
	}

	public void ClearIgnoredColliders()
	{
		ignoredColliders.Clear();
	}
	#endregion

	[SerializeField]
	public struct Ground
	{
		public Ground(RaycastHit2D hit, RaycastHit2D nearHit, RaycastHit2D farHit, RaycastHit2D secondaryHit, SuperCollisionType superCollisionType, Transform hitTransform)
		{
			this.hit = hit;
			this.nearHit = nearHit;
			this.farHit = farHit;
			this.secondaryHit = secondaryHit;
			this.collisionType = superCollisionType;
			this.transform = hitTransform;
		}

		public RaycastHit2D hit
		{
			get;
			set;
		}
		public RaycastHit2D nearHit
		{
			get;
			set;
		}
		public RaycastHit2D farHit
		{
			get;
			set;
		}
		public RaycastHit2D secondaryHit
		{
			get;
			set;
		}
		public SuperCollisionType collisionType
		{
			get;
			set;
		}
		public Transform transform
		{
			get;
			set;
		}
	}

	/// <summary>
	/// Holds the results of one controller's ground probes. ProbeGround clears them all and then
	/// fills the hits it finds, and Distance and IsGrounded read them.
	/// </summary>
	public class SuperGround
	{
		/// <summary>
		/// A hit record whose IsNull flag marks it as cleared. Set always clears the flag, even
		/// when given a miss's zero values.
		/// </summary>
		private class GroundHit
		{
			public GroundHit()
			{

			}
			public GroundHit(Vector2 point, Vector2 normal, float distance)
			{
				this.point = point;
				this.normal = normal;
				this.distance = distance;
				this.IsNull = false;
			}
			public Vector2 point
			{
				get;
				private set;
			}
			public Vector2 normal
			{
				get;
				private set;
			}
			public float distance
			{
				get;
				private set;
			}

			private bool IsNull
			{
				get;
				set;
			}

			public void Set(Vector2 point, Vector2 normal, float distance)
			{
				this.point = point;
				this.normal = normal;
				this.distance = distance;
				this.IsNull = false;
			}

			public void SetGroundHit()
			{
				IsNull = false;
			}

			public bool CheckIsNull()
			{
				return IsNull;
			}

			public void ClearGroundHit()
			{
				point = Vector2.zero;
				normal = Vector2.zero;
				distance = 0;
				IsNull = true;
			}
		}

		private LayerMask walkable;
		private SuperCharacterController controller;
		private GroundHit primaryGround;
		private GroundHit nearGround;
		private GroundHit farGround;
		private GroundHit stepGround;
		private GroundHit flushGround;
		/// <summary>
		/// Length of the long downward rays used when the short circle cast misses, or to sample
		/// near and far ground.
		/// </summary>
		private float maxRayCastSize = 300.0f;
		/// <summary>
		/// Used by OnSteadyGround: slopes up to 60 degrees map the allowed offset from the centre
		/// linearly between 50% and 85% of the radius.
		/// </summary>
		private const float groundingUpperBoundAngle = 60.0f;
		private const float groundingMaxPercentFromCenter = 0.85f;
		private const float groundingMinPercentFromcenter = 0.5f;

		public SuperGround(LayerMask walkable, SuperCharacterController controller)
		{
			this.walkable = walkable;
			this.controller = controller;
			primaryGround = new GroundHit();
			nearGround = new GroundHit();
			farGround = new GroundHit();
			flushGround = new GroundHit();
			stepGround = new GroundHit();
			ResetGrounds();
		}

		public SuperCollisionType superCollisionType
		{
			get;
			private set;
		}

		public Transform transform
		{
			get;
			private set;
		}

		public void ProbeGround(Vector2 origin, int iter)
		{
			ResetGrounds();
			Vector2 up = controller.up;
			Vector2 down = -up;
			// The circle cast starts 0.5 above the feet and is 0.25 narrower than the radius,
			// reaching 1 unit down. For example, radius 0.5 casts a 0.25 circle.
			Vector2 circleCastOrigin = origin + (up * 0.5f);
			float circleCastRadius = controller.radius - 0.25f;

			RaycastHit2D hit = Physics2D.CircleCast(circleCastOrigin, circleCastRadius, down, 1.0f, walkable);

			if (hit.collider != null)
			{
				SuperCollisionType superCollisionType = hit.collider.gameObject.GetComponent<SuperCollisionType>();
				if (superCollisionType == null)
				{
					superCollisionType = defaultCollisionType;
				}
				this.superCollisionType = superCollisionType;
				this.transform = hit.transform;
				
				RaycastHit2D r;
				// Prefers the refined hit, whose distance has the 0.5 lift removed. The raw
				// fallback keeps its distance measured from the lifted origin.
				if (!SimulateSphereCast(hit.normal, out r))
				{
					r = hit;
				}

				primaryGround.Set(r.point, r.normal, r.distance);
				// When the hit point, run through Math3d.ProjectPointOnPlane against up and
				// nextCalculatedState, lies within TinyTolerance of nextCalculatedState, probing
				// stops and near and far stay cleared.
				if (Vector2.Distance(Math3d.ProjectPointOnPlane(controller.up, controller.nextCalculatedState, r.point),controller.nextCalculatedState) < TinyTolerance)
				{
					return;
				}
				Vector2 slopeAgnosticMovementDirection = Math3d.ProjectVectorOnPlane(up, (controller.nextCalculatedState - r.point).normalized * 0.15f);
				Vector2 sampleUpDownDirection = Quaternion.AngleAxis(-80, Vector3.Cross(slopeAgnosticMovementDirection, up)) * -slopeAgnosticMovementDirection;

				// The near sample starts 0.15 from the hit point toward the centre side, and the
				// far one 3 units along that direction turned 80 degrees about the plane's normal
				// axis.
				Vector2 nearPoint = r.point + slopeAgnosticMovementDirection + up * TinyTolerance;
				Vector2 farPoint = r.point + (sampleUpDownDirection * 3);

				RaycastHit2D nearHit = Physics2D.Raycast(nearPoint, down, maxRayCastSize, walkable);
				RaycastHit2D farHit = Physics2D.Raycast(farPoint, down, maxRayCastSize, walkable);
				// A ray that misses still stores zeros and marks the record as set.
				nearGround.Set(nearHit.point, nearHit.normal, nearHit.distance);
				farGround.Set(farHit.point, farHit.normal, farHit.distance);

			}
			else
			{
				// When the short cast misses, a 300-unit ray from the same lifted origin finds
				// lower ground. Only the primary hit is recorded then.
				if (Physics2D.Raycast(circleCastOrigin, down, maxRayCastSize, walkable).collider != null)
				{
					hit = Physics2D.Raycast(circleCastOrigin, down, maxRayCastSize, walkable);
					SuperCollisionType superCollisionType = hit.collider.gameObject.GetComponent<SuperCollisionType>();
					if (superCollisionType == null)
					{
						superCollisionType = defaultCollisionType;
					}
					this.superCollisionType = superCollisionType;
					this.transform = hit.transform;
					RaycastHit2D flushHit;
					if (SimulateSphereCast(hit.normal, out flushHit))
					{
						primaryGround.Set(flushHit.point, flushHit.normal, flushHit.distance);
					}
					else
					{
						primaryGround.Set(hit.point, hit.normal, hit.distance);
					}

				}
				else
				{
					// The primary hit stays cleared here, so Distance returns float.MaxValue and
					// transform stays null.
					Debug.Log("[SuperCharacterComponent]: No ground was found below the player; player has escaped level");
				}
			}

		}

		/// <summary>
		/// Cleared hits read distance 0 and a zero normal, and no ground transform.
		/// </summary>
		private void ResetGrounds()
		{
			transform = null;
			primaryGround.ClearGroundHit();
			nearGround.ClearGroundHit();
			farGround.ClearGroundHit();
			flushGround.ClearGroundHit();
			stepGround.ClearGroundHit();
		}

		public bool IsGrounded(bool currentlyGrounded, float distance)
		{
			Vector2 temp;
			return IsGrounded(currentlyGrounded, distance, out temp);
		}
		/// <summary>
		/// Returns false unless the primary hit is within distance. Far ground steeper than
		/// StandAngle defers to the flush hit, and unsteady far ground defers to the near hit, then
		/// the step hit. Otherwise the normal comes from the far hit when present.
		/// </summary>
		public bool IsGrounded(bool currentlyGrounded, float distance, out Vector2 groundNormal)
		{
			groundNormal = Vector2.zero;
			if (primaryGround != null && primaryGround.distance <= distance)
			{
				//top side check
				if (farGround != null && Vector2.Angle(farGround.normal, controller.up) > this.superCollisionType.StandAngle)
				{
					if (flushGround != null &&
						(Vector2.Angle(flushGround.normal, controller.up) < this.superCollisionType.StandAngle && flushGround.distance < distance))
					{
						groundNormal = flushGround.normal;
						return true;
					}
					else
					{
						return false;
					}
				}

				//bottom side check
				if (farGround != null && !OnSteadyGround(farGround.normal, primaryGround.point))
				{

					if (nearGround != null && nearGround.distance < distance &&
						Vector2.Angle(nearGround.normal, controller.up) < this.superCollisionType.StandAngle &&
						!OnSteadyGround(nearGround.normal, nearGround.point))
					{
						groundNormal = nearGround.normal;
						return true;
					}
					else if (stepGround != null && stepGround.distance < distance &&
						Vector2.Angle(stepGround.normal, controller.up) < this.superCollisionType.StandAngle)
					{

						groundNormal = stepGround.normal;
						return true;
					}
					else
					{
						return false;
					}
				}

				//middle
				if (farGround != null)
					groundNormal = farGround.normal;
				else
					groundNormal = primaryGround.normal;
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// True when the point, as projected, is close enough to the centre for the slope. For
		/// example, 30 degrees gives t = 0.5 and a bound of 0.675 radius, or 0.3375 for radius 0.5.
		/// Lerp clamps t, so slopes past 60 degrees use 85%.
		/// </summary>
		private bool OnSteadyGround(Vector2 normal, Vector2 point)
		{
			float angleDifference = Vector2.Angle(normal, controller.up);
			float steepnessPercent = angleDifference / groundingUpperBoundAngle;
			float minBoundDist = Mathf.Lerp(groundingMinPercentFromcenter, groundingMaxPercentFromCenter, steepnessPercent);
			Vector2 flatPoint = Math3d.ProjectPointOnPlane(controller.up, controller.nextCalculatedState, point);
			float distanceFromCenter = Vector2.Distance(flatPoint, controller.nextCalculatedState);
			return distanceFromCenter <= (minBoundDist * controller.radius);
		}

		public Vector2 PrimaryNormal()
		{
			return primaryGround.normal;
		}

		/// <summary>
		/// A cleared primary hit reads as float.MaxValue, so every "distance below threshold" test
		/// fails without ground.
		/// </summary>
		public float Distance()
		{
			if (primaryGround != null && !primaryGround.CheckIsNull())
			{
				return primaryGround.distance;
			}
			else
			{
				return float.MaxValue;
			}
		}

		/// <summary>
		/// Each record is drawn as a 2-unit normal at its point in its own colour.
		/// </summary>
		public void DebugGround(bool primary, bool near, bool far, bool flush, bool step)
		{
			if (primary && primaryGround != null)
				DebugDraw.DrawVector(primaryGround.point, primaryGround.normal, 2.0f, 1.0f, Color.yellow, 0f, false);
			if (near && nearGround != null)
				DebugDraw.DrawVector(nearGround.point, nearGround.normal, 2.0f, 1.0f, Color.blue, 0f, false);
			if (far && farGround != null)
				DebugDraw.DrawVector(farGround.point, farGround.normal, 2.0f, 1.0f, Color.red, 0f, false);
			if (flush && flushGround != null)
				DebugDraw.DrawVector(flushGround.point, flushGround.normal, 2.0f, 1.0f, Color.cyan, 0f, false);
			if (step && stepGround != null)
				DebugDraw.DrawVector(stepGround.point, stepGround.normal, 2.0f, 1.0f, Color.green, 0f, false);
		}

		/// <summary>
		/// Starts 0.5 above tempNextCalculatedState rather than the feet centre passed to
		/// ProbeGround, and sends a thin circle 1 unit down. On a slope the start also rises by (1
		/// - cos angle) times the radius, about 0.067 for 30 degrees and radius 0.5.
		/// </summary>
		private bool SimulateSphereCast(Vector2 groundNormal, out RaycastHit2D hit)
		{
			float angle = (Vector2.Angle(groundNormal, controller.up)) * Mathf.Deg2Rad;
			Vector2 position = controller.tempNextCalculatedState + (controller.up * 0.5f);
			if (!Mathf.Approximately(angle, 0.0f))
			{
				float y = Mathf.Sin(angle) * (controller.radius);
				float dy = (1 - Mathf.Cos(angle)) * controller.radius;
				Vector2 slopeAgnosticMovementDirection = Vector3.Cross(groundNormal, controller.down);
				Vector2 directionCast = -Vector3.Cross(slopeAgnosticMovementDirection, groundNormal);
				position += Math3d.ProjectVectorOnPlane2D(controller.up, directionCast).normalized * y + controller.up * dy;
			}
			hit = Physics2D.CircleCast(position, TinyTolerance, controller.down, 1.0f, walkable);
			
			if (hit.collider != null)
			{
				// Removes the 0.5 lift, so the distance is measured from the candidate position.
				// Returns false with no collider when nothing lies within 1 unit.
				hit.distance -= 0.5f;
				return true;
			}
			
			return false;
		}

	}
}
