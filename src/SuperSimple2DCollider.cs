/*
 * Holds a 2D collision mover's settings and state: colliders to test, a collidable layer mask,
 * pushback tolerances and iteration limit, a temporary layer name, timing counters and three
 * position snapshots.
 */
using System.Collections.Generic;
using UnityEngine;

public class SuperSimple2DCollider : MonoBehaviour
{
    [SerializeField]
    bool fixedTimeStep;

    [SerializeField]
    private Collider2D[] colliders = new Collider2D[0];

    public LayerMask Collidable;

    [SerializeField]
    private Collider2D ownCollider;

    [SerializeField]
    private bool debugColliders;

    [SerializeField]
    private bool debugPushbackMesssages;

    // tolerance variables.
    private const float Tolerance = 0.5f;

    private const float TinyTolerance = 0.1f;

    private const string TemporaryLayer = "TempCast";

    /// <summary>
    /// Sets the depth limit for RecursivePushback's maxDepth.
    /// </summary>
    private const int MaxPushbackIterations = 2;

    private int TemporaryLayerIndex;

    private float fixedDeltaTime;

    private float deltaTimeCounter;

    public bool IsGravity;

    private Vector2 lastCalculatedState;
    private Vector2 nextCalculatedState;
    private Vector2 tempNextCalculatedState;

    private Vector2 Gravity = new Vector2(0f, 9.8f);

    public List<SuperCollision> collisionData { get; private set; }

    private static SuperCollisionType defaultCollisionType;

    private void Start()
    {
    }

    private void OnEnable()
    {
        // All three snapshots start at the current position, so re-enabling the object never
        // resumes from an old stored position.
        lastCalculatedState = transform.position;
        nextCalculatedState = transform.position;
        tempNextCalculatedState = transform.position;
    }

    public float deltaTime { get; set; }

    #region Pushback & Velocity Checking

    private void Update()
    {
    }

    private void RecursivePushback(int depth, int maxDepth)
    {


    }

    #endregion
}
