using UnityEngine;

/// <summary>
/// Fighter that fires a projectile when primary is tapped.
/// </summary>
public class LordeNorStolosStateMachine : LordeNorPlayerMachine
{ 
    // Use this for initialization
    protected override void Awake()
    {
        base.Awake();
        rpcList.Add("ShootPrimaryClientRPC", ShootPrimaryClientRPC);
    }

    // Update is called once per frame
    protected override void DoEarlySuperUpdate()
    {
        // The shot is spawned locally only offline or on the server; clients spawn it when the RPC
        // arrives.
        if (currentInput.IsPrimaryTapped)
        {
            // on server, tell clients to do the effect
            if (!GameController.isOnlineMultiplayer || MultiplayerController.Instance.isServer)
            {
                // Spawns 3 units in front of the fighter along X, e.g. at x=10 facing left the
                // round appears at x=7.
                Vector2 SpawnLoc = transform.position + new Vector3(facingRight ? 3 : -3, 0, 0);
                Vector2 direction = new Vector2(facingRight ? 1 : -1, 0);
                ShootPrimary(SpawnLoc, direction);
                if (GameController.isOnlineMultiplayer)
                {
                    UnitySerializer serializer = new UnitySerializer();
                    serializer.Serialize(SpawnLoc);
                    serializer.Serialize(direction);
                    // The two Vector2 values are serialized in the same order the RPC reads them
                    // back.
                    MultiplayerController.Instance.ToClientRPC(netIdentity, this, "ShootPrimaryClientRPC", serializer.ByteArray);
                }
            }
        }
    }

    // input is applied on server, then sent to this on the client that owns this object (client authority),
    // then applied to the server is using client authority option
    // I want to then pass results back to all other clients 
    public bool ShootPrimaryClientRPC(byte[] data)
    {
        // decode state
        UnitySerializer serializer = new UnitySerializer(data);
        // Read order must match the write order: position first, then direction.
        Vector2 position = serializer.DeserializeVector2();
        Vector2 direction = serializer.DeserializeVector2();

        ShootPrimary(position, direction);

        return true;
    }

    public void ShootPrimary(Vector2 spawnLoc, Vector2 direction)
    {
        GameObject RoundPrefab = (GameObject)Instantiate(Resources.Load("MechAssets/MechPlasmaRound"));
        RoundPrefab.transform.position = spawnLoc;
        // Hands the round its owner's collider, presumably so it can tell the shooter apart from
        // what it hits.
        RoundPrefab.GetComponentInChildren<LordeNorProjectileCollisionBehavior>().ownersCollider = GetComponentInChildren<Collider2D>();

        RoundPrefab.GetComponentInChildren<LordeNorEffectsSettings>().MoveVector = new Vector3(direction.x, direction.y, 0);
    }
}
