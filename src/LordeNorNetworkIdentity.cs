/*
 * Tracks a networked object's behaviours and marks the object loaded once its own Start and every
 * collected behaviour have loaded. In online play, reaching that point processes the reliable
 * messages buffered for its network ID. Awake collects the behaviours already on the same
 * GameObject, and Serialize and Deserialize both walk that list. Serialize writes a count, then a
 * script name and init bytes for each behaviour, and Deserialize reads that same order back,
 * matching entries by script name. The class also keeps spawn and unspawn callbacks by ID and
 * forwards host-migration events to each behaviour.
 */
using System.Collections.Generic;
using UnityEngine;

public class LordeNorNetworkIdentity : MonoBehaviour
{
    public int assetID;
    public string networkID;
    public bool isLocalPlayerAuthority;
    public string ownerParticipantId;

    /// <summary>
    /// Stays false until Start runs, so calls made before then never report the object ready.
    /// </summary>
    private bool isScriptLoaded;
    public bool isGameObjLoaded;

    public bool IsAssetStatic = false;
    public string StaticAssetID;
    
    public List<LordeNorNetworkBehavior> networkBehaviors;
    public delegate GameObject SpawnDelagateType(List<string> args);
    private Dictionary<string, SpawnDelagateType> spawningCallbacks;
    public delegate void UnspawnDelagateType(List<string> args);
    private Dictionary<string, UnspawnDelagateType> destroyCallbacks;

    void Awake()
    {
        isScriptLoaded = false;
        // Derived from the component instance ID, so it is unique only within this running
        // process; a spawn sent to the others prefixes the owner's participant ID.
        networkID = GetInstanceID().ToString();
        networkBehaviors = new List<LordeNorNetworkBehavior>();
        // Taken from the GameObject's instance ID, while networkID above comes from this
        // component's, so the two numbers differ.
        assetID = gameObject.GetInstanceID();
        LordeNorNetworkBehavior[] netBehs = gameObject.GetComponents<LordeNorNetworkBehavior>();
        spawningCallbacks = new Dictionary<string, SpawnDelagateType>();
        destroyCallbacks = new Dictionary<string, UnspawnDelagateType>();
        foreach (LordeNorNetworkBehavior beh in netBehs)
        {
            AddNetworkBehavior(beh);
        }
    }

    void Start()
    {
        isScriptLoaded = true;
        TrySetIsObjectReady();
    }

    void FixedUpdate() {

    }

    /// <summary>
    /// Returns true only once Start has run and no behaviour reports isScriptLoaded false. This
    /// method only ever sets isGameObjLoaded to true, so a later call with an unloaded behaviour
    /// leaves an earlier true in place.
    /// </summary>
    public bool TrySetIsObjectReady() {
        bool isAllBehaviorScriptsLoaded = true;
        foreach(LordeNorNetworkBehavior netBeh in networkBehaviors) {
            if (!netBeh.isScriptLoaded) {
                isAllBehaviorScriptsLoaded = false;
            }
        }
        if (isScriptLoaded && isAllBehaviorScriptsLoaded)
        {
            isGameObjLoaded = true;
            if (GameController.isOnlineMultiplayer)
                MultiplayerController.Instance.TryProcessClientReliableMessageBuffer(networkID);
        }
        return isGameObjLoaded;
    }

    public int GetNetworkBehaviorsSize()
    {
        return networkBehaviors.Count;
    }

    /// <summary>
    /// Returns the first behaviour in list order with that name, or null when none has it.
    /// </summary>
    public LordeNorNetworkBehavior GetNetworkBehaviorFromScriptName(string name)
    {
        foreach (LordeNorNetworkBehavior beh in networkBehaviors)
        {
            if (beh.scriptName == name)
                return beh;
        }
        return null;
    }

    public void AddNetworkBehavior(LordeNorNetworkBehavior networkbehavior)
    {
        networkBehaviors.Add(networkbehavior);
    }

    public void RegisterCustomSpawnMethod(string id, SpawnDelagateType method)
    {
        // Dictionary.Add throws on an ID that is already registered, so a callback must be removed
        // before its ID can be registered again.
        spawningCallbacks.Add(id, method);
    }

    public void RemoveCustomSpawnMethod(string id)
    {
        // Removing an ID that was never registered does nothing.
        spawningCallbacks.Remove(id);
    }

    public void RegisterCustomUnSpawnMethod(string id, UnspawnDelagateType method)
    {
        destroyCallbacks.Add(id, method);
    }

    public void RemoveCustomUnSpawnMethod(string id)
    {
        destroyCallbacks.Remove(id);
    }

    public GameObject SpawnCustom(string id, List<string> args)
    {
        GameObject spawnedGameObject = null;
        // An unknown ID returns null instead of throwing.
        if (spawningCallbacks.ContainsKey(id))
        {
            spawnedGameObject = spawningCallbacks[id](args);
        }
        return spawnedGameObject;
    }

    public void UnSpawnCustom(string id, List<string> args)
    {
        if (destroyCallbacks.ContainsKey(id))
        {
            destroyCallbacks[id](args);
        }
    }

    public void OnMigratingHost()
    {
        foreach (LordeNorNetworkBehavior beh in networkBehaviors)
            beh.OnHostMigration();
    }

    public void OnHostMigrated() 
    {
        foreach (LordeNorNetworkBehavior beh in networkBehaviors)
            beh.OnHostMigrated();
    }

    public byte[] Serialize()
    {
        UnitySerializer serializer = new UnitySerializer();
        // The count goes first so Deserialize knows how many name and byte-array pairs follow.
        serializer.Serialize(GetNetworkBehaviorsSize());

        foreach (LordeNorNetworkBehavior beh in networkBehaviors)
        {
            serializer.Serialize(beh.scriptName);
            serializer.Serialize(beh.SerializeInit());
        }

        return serializer.ByteArray;
    }

    public void Deserialize(byte[] data)
    {
        UnitySerializer serializer = new UnitySerializer(data);
        int size = serializer.DeserializeInt();
        // Reads in exactly the order Serialize writes. An entry that arrives under a name no local
        // behaviour has is logged, and nothing is applied for it.
        for (int i = 0; i < size; i++)
        {
            string scriptName = serializer.DeserializeString();
            LordeNorNetworkBehavior netBeh = GetNetworkBehaviorFromScriptName(scriptName);
            if (netBeh != null)
            {
                netBeh.DeserializeInit(serializer.DeserializeByteArray());
            }
            else
            {
                // Its bytes are skipped, so the next entry is read from where it starts.
                serializer.DeserializeByteArray();
                Debug.Log("LordeNorNetworkIdentity::Deserialize(): Failed to find net behavior " + scriptName);
            }
        }

    }
}
