/*
 * Sets the timing of the primary tap states for a state-machine player and fires projectiles when
 * a network message arrives. The neutral tap keeps horizontal movement on idle handling until
 * PrimaryNeturalTapTime has passed in the state, then returns to Idle. The front tilt tap moves
 * the character until PrimaryTiltTapTime, then switches to Run. A received message is decoded into
 * a spawn position and direction, and one plasma round is spawned from them.
 */
using UnityEngine;

public class LordeNorTestStateMachine : LordeNorPlayerMachineWithStates
{
    /// <summary>
    /// Compared with TimeIntoState; with 0.25 the state ends on the first update at or after a
    /// quarter second.
    /// </summary>
    public float PrimaryNeturalTapTime = 0.25f;
    public float PrimaryTiltTapTime = 0.2f;

    protected override void Awake()
    {
        base.Awake();
        // Messages named "ShootPrimaryClientRPC" are routed to ShootPrimaryClientRPC through this
        // entry.
        rpcList.Add("ShootPrimaryClientRPC", ShootPrimaryClientRPC);
    }

    protected override void DoEarlySuperUpdate()
    {
        base.DoEarlySuperUpdate();
    }

    protected override void DoLateSuperUpdate()
    {
        base.DoLateSuperUpdate();
    }

    protected void PrimaryNeutralTap_EnterState()
    {
    }

    protected override void PrimaryNeutralTap_SuperUpdate()
    {
        // ground the player
        if (TimeIntoState >= PrimaryNeturalTapTime)
        {
            currentState = PlayerStates.Idle;
        }
        else
        {
            ActionIdleCharacterX();
        }
    }

    protected override void PrimaryFrontTiltTap_StartDowntime_SuperUpdate()
    {
        // The downtime state hands over to the tilt-tap state on its first update.
        currentState = PlayerStates.PrimaryFrontTiltTap;
    }

    protected override void PrimaryRearTiltTap_StartDowntime_SuperUpdate()
    {
        currentState = PlayerStates.PrimaryFrontTiltTap;
    }


    protected void PrimaryFrontTiltTap_EnterState()
    {
    }

    protected void PrimaryFrontTiltTap_SuperUpdate()
    {
        if (TimeIntoState >= PrimaryTiltTapTime)
        {
            currentState = PlayerStates.Run;
        }
        else
        {
            ActionMoveCharacterX();
        }
    }

    public bool ShootPrimaryClientRPC(byte[] data)
    {
        // decode state
        UnitySerializer serializer = new UnitySerializer(data);
        // The two Vector2 values are read in the order the sender wrote them: spawn position
        // first, then direction.
        Vector2 position = serializer.DeserializeVector2();
        Vector2 direction = serializer.DeserializeVector2();

        ShootPrimary(position, direction);

        return true;
    }

    public void ShootPrimary(Vector2 spawnLoc, Vector2 direction)
    {
        // The round's collision behaviour gets this object's own collider, and the direction
        // becomes its MoveVector with z set to zero.
        GameObject RoundPrefab = (GameObject)Instantiate(Resources.Load("MechAssets/MechPlasmaRound"));
        RoundPrefab.transform.position = spawnLoc;
        RoundPrefab.GetComponentInChildren<LordeNorProjectileCollisionBehavior>().ownersCollider = GetComponentInChildren<Collider2D>();

        RoundPrefab.GetComponentInChildren<LordeNorEffectsSettings>().MoveVector = new Vector3(direction.x, direction.y, 0);
    }
}
