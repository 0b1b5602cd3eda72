/*
 * Acts as the shared hub of a peer-to-peer match. It tracks the participants, decides which one
 * hosts, and routes every incoming real-time packet to spawn handlers, network behaviors or
 * registered general RPC functions. Each outgoing message is built with a UnitySerializer as a
 * destination char, a message header and a type-specific body, then handed to virtual Send methods
 * that a platform subclass overrides. OnRealTimeMessageReceived reads those fields back in the
 * same order. Network identities are registered by networkID so later packets can find their
 * objects, and packets for objects not yet present are parked per id until replayed. CleanupTasks
 * resets all of this shared state between matches.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.SceneManagement;
using System.Linq;
using Com.LuisPedroFonseca.ProCamera2D;

public class MultiplayerController
{
    public static float MIN_FPS_FORSERVER = 20;
    public static float MIN_LATENCY_FORSERVER = 300;

    /// <summary>
    /// Backing field for Instance, created on first access and then reused for the rest of the run.
    /// </summary>
    private static MultiplayerController _instance;
    /// <summary>
    /// CleanupTasks sets this to null. MessageRecieved_InitPrefab reads staticNetworkedObjects from
    /// it for static assets, so it must be set before such spawn packets arrive.
    /// </summary>
    public GameController gameControllerInstance;
	
    /// <summary>
    /// Both variation fields take the protocol version from GlobalParameters in the constructor.
    /// </summary>
    protected int gameVariation = 0;
    protected int gameVariationIOS = 0;
    public int minimumOpponents = 1;
    public int maximumOpponents = 1;
    public int minimumPlayersIOS = 2;
    public int maximumPlayersIOS = 2;


    // new multi player
    private List<MatchmakingInformationChangedListener> MatchmakingObservers = new List<MatchmakingInformationChangedListener>(0);
    /// <summary>
    /// Keyed by ParticipantID, which every lookup in this class uses. CleanupTasks destroys each
    /// value's GameObject before emptying it.
    /// </summary>
    public Dictionary<string, LordeNorParticipant> networkedParticipants = new Dictionary<string, LordeNorParticipant>();
    /// <summary>
    /// Null means no host is chosen. OnHostMigration treats null as the sign that a new host must
    /// be picked, and SetGameHost fills it.
    /// </summary>
    public LordeNorParticipant hostParticipant;
    /// <summary>
    /// Filled on the first call to GetMyNetworkParticipant and returned from then on.
    /// </summary>
    public LordeNorParticipant myParticipant;
    protected bool showingWaitingRoom = false;
    // True from the start of a search until the room connects, fails or is left.
    public bool IsMatchmakingInprogress { get; protected set; }
    public bool	isTestPacketLoss = false;
    /// <summary>
    /// Display text for the waiting room, starting as "0%".
    /// </summary>
    public string WaitingRoomPercent = 0 + "%";
    public float PercentPacketLossTest = .1f;
    /// <summary>
    /// Each entry is told in list order when NofifyMyPlayerLeftEarly runs.
    /// </summary>
    public List<OnLeftEarlyListener> OnLeftEarlyListener = new List<OnLeftEarlyListener>(0);

	/// <summary>
	/// This machine's role. PromoteMeToHost and DemoteMeToClient always set isServer and isClient
	/// as opposites, and CleanupTasks sets both to false.
	/// </summary>
	public bool isServer;
	public bool isClient;


	// Protocol version.
	protected uint _protocolVersion = 1;
    /// <summary>
    /// Used only as the initial capacity of _hostMigrationMessage, which still starts empty.
    /// </summary>
    protected int _hostMigrationMessageLength = 22;
    protected List<byte> _hostMigrationMessage;

    /// <summary>
    /// Spawn and unspawn packets kept while some participant is not ready yet. The host replays
    /// them, in order, to each participant whose scene-load ack arrives.
    /// </summary>
    protected List<byte[]> messageBuffer = new List<byte[]>();
    /// <summary>
    /// All live identities keyed by networkID. Every incoming behavior update, RPC and spawn
    /// resolves its target here.
    /// </summary>
    protected Dictionary<string, LordeNorNetworkIdentity> registeredNetworkIdentities;
    protected Dictionary<string, List<byte[]>> clientSideMessageBuffer = new Dictionary<string, List<byte[]>>();
    /// <summary>
    /// Packets whose spawning identity was absent, keyed by that identity's networkID, until
    /// TryProcessClientReliableMessageBuffer replays them.
    /// </summary>
    protected Dictionary<string, List<byte[]>> inputReliableMessageBuffer = new Dictionary<string, List<byte[]>>();
    /// <summary>
    /// Maps a general RPC method id to its handler. After construction or CleanupTasks it holds
    /// only the clock-ask handler.
    /// </summary>
    protected Dictionary<string, Func<byte[], bool>> rpcList = new Dictionary<string, Func<byte[], bool>>();
	
	//serializer To be used to parse messages
	UnitySerializer responseTimeStampDeSerializer = new UnitySerializer();
	/// <summary>
	/// These serializers are kept across calls. Each method clears or resets its own before use, so
	/// a packet never carries bytes from the previous one.
	/// </summary>
	UnitySerializer responseTimeStampSerializer = new UnitySerializer();
	UnitySerializer cached_realTimeMessageRecieved = new UnitySerializer();
	UnitySerializer cached_toClientRFPCSerializer = new UnitySerializer();
	UnitySerializer cached_ToPartRPCSerializer = new UnitySerializer();
	UnitySerializer cached_clientMessageBehaviorSerializer = new UnitySerializer();
	UnitySerializer cached_MessageBehaviorSerializer = new UnitySerializer();
	UnitySerializer cached_MessageReceivedAchSerializer = new UnitySerializer(); 
	
    /// <summary>
    /// Protected, so Instance is how callers get an object. It builds the same fresh state that
    /// CleanupTasks restores.
    /// </summary>
    protected MultiplayerController()
    {
        _hostMigrationMessage = new List<byte>(_hostMigrationMessageLength);
        messageBuffer = new List<byte[]>();
        registeredNetworkIdentities = new Dictionary<string, LordeNorNetworkIdentity>();
        clientSideMessageBuffer = new Dictionary<string, List<byte[]>>();
        inputReliableMessageBuffer = new Dictionary<string, List<byte[]>>();
        rpcList = new Dictionary<string, Func<byte[], bool>>();
        // The clock-ask handler is present from the start, so peers can query this machine's clock
        // before any gameplay RPC is registered.
        rpcList.Add(LordeNorParticipant.METHOD_CLOCK_ASK, ResponseSendTimeStamp);
        // Convert.ToUInt32 throws OverflowException if the configured version is negative.
        _protocolVersion = Convert.ToUInt32(GlobalParameters.MultiplayerProtocolVersion);
        gameVariation = GlobalParameters.MultiplayerProtocolVersion;
        gameVariationIOS = GlobalParameters.MultiplayerProtocolVersion;
    }

    /* push-type notification methods */

    public void NofifyMyPlayerLeftEarly(string Reason)
    {
        // Listeners run synchronously in registration order. A listener that adds or removes
        // itself here makes List enumeration throw InvalidOperationException.
        foreach (OnLeftEarlyListener listener in OnLeftEarlyListener)
        {
            listener.MyPlayerLeftEarlyObserver(Reason);
        }
    }

    public void NotifyMatchmakingDataChangedListeners()
    {
        foreach (MatchmakingInformationChangedListener listener in MatchmakingObservers)
        {
            listener.UpdateData_MatchmakingInformation();
        }
    }

    public void RegisterMatchmakingDataChangedListener(MatchmakingInformationChangedListener listener)
    {
        // Duplicates are not checked, so a listener registered twice is notified twice per change.
        MatchmakingObservers.Add(listener);
        // send this observer updated data on registration
        listener.UpdateData_MatchmakingInformation();
    }

    public void UnregisterMatchmakingDataChangedListener(MatchmakingInformationChangedListener listener)
    {
        // List.Remove drops only the first occurrence and does nothing if the listener is absent.
        MatchmakingObservers.Remove(listener);
    }

    /* general methods, used by controller subclass instances */

    public virtual void SignInAndStartMPGame(bool usequickplay)
    {
    }

    /// <summary>
    /// The base version only leaves the room, which for this class means going back to the main
    /// menu.
    /// </summary>
    public virtual void CancelMatchmaking()
    {
        LeaveRoom();
    }

    /// <summary>
    /// The base versions only reset state; subclasses add the actual matchmaking.
    /// </summary>
    protected virtual void StartMatchMaking()
    {
        CleanupTasks();
    }

    protected virtual void MatchMakeWithInvitationScreen()
    {
        CleanupTasks();
    }

    /* methods to determine various participant ids */

    public virtual string GetMyParticipantId()
    {
        // An empty string means the id is unknown. SetGameHost logs when it sees this.
        return string.Empty;
    }

    public virtual void LeaveRoom()
    { 

        // Skips the reload when already in the menu, so leaving from the menu does not restart it.
        if (SceneManager.GetActiveScene().name != "MainMenu")
        {
            SceneManager.LoadScene("MainMenu");
        }
    }

	/// <summary>
	/// Returns the controller to its new-match state. Participant GameObjects are destroyed while
	/// the dictionary still references them, and only then are the collections cleared and
	/// replaced. Anyone still holding an old collection sees it empty. General RPCs registered by
	/// gameplay are dropped, and only the clock-ask handler is added back.
	/// </summary>
	public void CleanupTasks() {
		
		// Unity objects overload the bool test, so this skips a missing or destroyed camera
		// instance.
		if (ProCamera2D.Instance) {
			ProCamera2D.Instance.RemoveAllCameraTargets(0f);
		}

		Debug.Log("[MultiplayerController] Clean-up tasks running.");
		// Unity's Destroy is deferred to the end of the frame, and the dictionary itself is not
		// changed inside this loop.
		foreach(KeyValuePair<string, LordeNorParticipant> entry in networkedParticipants) {
			UnityEngine.Object.Destroy(entry.Value.gameObject);
		}
		
		if(clientSideMessageBuffer != null)
			clientSideMessageBuffer.Clear();
		if(networkedParticipants != null)
			networkedParticipants.Clear();
		if(messageBuffer != null)
			messageBuffer.Clear();
		if(registeredNetworkIdentities != null)
			registeredNetworkIdentities.Clear();
		
		// The role flags, the host and the game controller reference are all reset below. A later
		// SetGameHost is needed before either role applies again.
		_hostMigrationMessage = new List<byte>(_hostMigrationMessageLength);
		
		networkedParticipants = new Dictionary<string, LordeNorParticipant>();
		messageBuffer = new List<byte[]>();
		registeredNetworkIdentities = new Dictionary<string, LordeNorNetworkIdentity>();
		clientSideMessageBuffer = new Dictionary<string, List<byte[]>>();
		inputReliableMessageBuffer = new Dictionary<string, List<byte[]>>();
		rpcList = new Dictionary<string, Func<byte[], bool>>();
		// Re-adds the clock-ask handler to the fresh table, as the constructor does.
		rpcList.Add(LordeNorParticipant.METHOD_CLOCK_ASK, ResponseSendTimeStamp);
		hostParticipant = null;
		isServer = false;
		isClient = false;
		gameControllerInstance = null;
	}

    /* Messaging Methods */
	//There are cases when we need to send a message without serializing the message again. Serializing byte arrays is unneccessary
	//Depending on the device sending large messages causes an overflow with platforms like android
	public virtual void SendMessageToParticipant(bool isreliable, string participantId, byte[] message) {}
	public virtual void SendMessageToParticipant(bool isreliable, LordeNorParticipant participantId, byte[] message) {}
	public virtual void SendMessageToAll(bool isreliable, byte[] message) {}
	public virtual void SendMessageToAllReady(bool isreliable, byte[] message) {}

	public virtual void SendMessageToServer(bool isreliable, byte[] message) {}


	//For initial load
    public void MessageLoadScene(string sceneName, string participantId) {
        // Built as DEST_CLIENT with MESSAGE_LOAD_SCENE and then the scene name, which is the order
        // the receiver reads. It is sent reliably so a peer never misses which level to load.
        UnitySerializer serializer = new UnitySerializer();
        serializer.Serialize(MultiplayerMessageTools.DEST_CLIENT);
        serializer.SerializeMessageHeader(MultiplayerMessageTools.MESSAGE_LOAD_SCENE);
        serializer.Serialize(sceneName);
        SendMessageToParticipant(true, participantId, serializer.ByteArray);
    }

    /// <summary>
    /// Always creates the MultiplayerControllerAndroidNative subclass, so its Send overrides carry
    /// every message built here.
    /// </summary>
    public static MultiplayerController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new MultiplayerControllerAndroidNative();
            }
            return _instance;
        }
    }

    /// <summary>
    /// The parameterless overload always asks for quick play.
    /// </summary>
    public void SignInAndStartMPGame()
    {
        SignInAndStartMPGame(true);
    }

    /// <summary>
    /// Returns the live dictionary, not a copy, so changes a caller makes to it change the
    /// controller's participants.
    /// </summary>
    public Dictionary<string, LordeNorParticipant> GetAllPlayers()
    {
		return networkedParticipants;
    }

    /// <summary>
    /// Returns a new list each call, so callers can hold or iterate it while participants join or
    /// leave.
    /// </summary>
    public List<LordeNorParticipant> GetAllPlayersList()
    {
		
		
		List<LordeNorParticipant> playerList = new List<LordeNorParticipant>();
		foreach (LordeNorParticipant value in networkedParticipants.Values)
		{
			playerList.Add(value);
		}
        return playerList;
    }

    /// <summary>
    /// Returns null for an unknown id, whereas GetNetworkParticipant throws KeyNotFoundException.
    /// </summary>
    public LordeNorParticipant GetParticipant(string Id)
    {
        LordeNorParticipant participant = null;
        if (networkedParticipants.ContainsKey(Id))
        {
            participant = networkedParticipants[Id];
        }
        return participant;

    }


    public LordeNorParticipant GetNetworkParticipant(string id)
    {
        return networkedParticipants[id];
    }

    /// <summary>
    /// If the own id is not yet a key in networkedParticipants, the indexer throws
    /// KeyNotFoundException and nothing is cached.
    /// </summary>
    public LordeNorParticipant GetMyNetworkParticipant()
    {
        if (myParticipant == null)
        {
            myParticipant = networkedParticipants[GetMyParticipantId()];
        }
        return myParticipant;
    }

    /// <summary>
    /// Every peer applies the same string Min to the same participant set, so all agree on one
    /// leader without exchanging messages. Min uses the default string comparer, so "p10" beats
    /// "p2" because '1' sorts before '2'. Enumerable.Min returns null for an empty list of strings.
    /// </summary>
    public string ChooseLeaderParticipantId()
    {
        List<LordeNorParticipant> participants = GetAllPlayersList();
        return participants.Min(v => v.ParticipantID);
    }

    //This is a cheap way, for now, to ensure that this isn't called multiple times.
    //I know my phone does an odd double write to here
    public void OnHostMigration()
    {
        // A null host means the host has left. Identities and the game controller are told that
        // migration is under way before a new host is set.
        if(hostParticipant == null)
        {
            foreach(LordeNorNetworkIdentity networkId in registeredNetworkIdentities.Values)
            {
                networkId.OnMigratingHost();
            }

            if (gameControllerInstance != null)
            {
                gameControllerInstance.OnHostMigration();
            }
        }
        // Only the peer holding the smallest id picks a new host, so a single MESSAGE_MIGRATE_HOST
        // broadcast results.
        if (hostParticipant == null && ChooseLeaderParticipantId() == GetMyParticipantId())
        {
            ChooseGameHost();
        }
    }

    //Called to choose a new host, as the original host has left the match
    public void ChooseGameHost()
    {
        // The new host is drawn at random from every participant, the caller included, not from
        // the leader id.
        Debug.Log("[MultiplayerController] Choosing new game host.");
        List<LordeNorParticipant> participants = GetAllPlayersList();
        // The int overload of Random.Range excludes the upper bound, giving an index from 0 to
        // Count - 1. With no participants, the list indexer throws ArgumentOutOfRangeException.
        LordeNorParticipant leader = participants[UnityEngine.Random.Range(0, participants.Count)];
        // Peers apply the change when the MESSAGE_MIGRATE_HOST broadcast reaches them. SetGameHost
        // below applies it on this machine.
        BroadcastNewHost(leader);
        SetGameHost(leader);
    }

    protected void RemoveNetworkedGameObjectsForParticipant(string participantId)
    {

        // The identities are copied first because UnRegisterNetworkIdentity removes entries, and
        // changing the dictionary during enumeration would throw.
        List<LordeNorNetworkIdentity> cachedRegisterNetworks = new List<LordeNorNetworkIdentity>();
        foreach (LordeNorNetworkIdentity networkId in registeredNetworkIdentities.Values)
        {
            cachedRegisterNetworks.Add(networkId);
        }

        foreach (LordeNorNetworkIdentity networkId in cachedRegisterNetworks)
        {
            // The level's static objects stay; the new host drives them.
            if (networkId.ownerParticipantId == participantId && !networkId.IsAssetStatic)
            {
                UnRegisterNetworkIdentity(networkId);
                // Player objects are not destroyed here. They get LeftGameEarly, while every other
                // owned, non-static object is destroyed.
                LordeNorPlayer playerToKill = networkId.gameObject.GetComponent<LordeNorPlayer>();
                if (playerToKill == null)
                {
                    UnityEngine.Object.Destroy(networkId.gameObject);
                }
                else
                {
                    playerToKill.LeftGameEarly();
                }
            }
        }
    }


    /* networked game initialization */

    public void InitNetworkedGame()
    {        
        // Every peer creates its players, but only the leader picks the host, chooses the level
        // and tells the others to load it.
        Debug.Log("[DEBUG 4] [MultiplayerController] Initializing networked game. Leader = " + ChooseLeaderParticipantId()); 
        GameController.CreatePlayers();
        if (ChooseLeaderParticipantId() == GetMyParticipantId())
        {
            ChooseGameHost();
            Debug.Log("[DEBUG 6] [MultiplayerController] I am leader, broadcast scene to load");
            // Only the leader draws a random level, so every peer loads the same scene.
            string sceneToLoad = LordeNorLevelBuilder.instance.GetRandomLevel().SceneUnityName;
			//Load scene
			foreach (LordeNorParticipant partic in GetAllPlayers().Values)
            {
                Debug.Log("player did not yet load, sending load message for..." + partic.ParticipantID);
                // The leader loads its own copy directly below rather than sending itself a
                // message.
                if(partic.ParticipantID == GetMyParticipantId()) {
                    continue; //Skip myself
                }
                MessageLoadScene(sceneToLoad, partic.ParticipantID);
            }
			// The leader loads its scene only after all load messages have been sent.
			bl_SceneLoaderUtils.GetLoader.LoadLevel(sceneToLoad);
        }
    }

    public void CloseNetworkedGame(bool leftEarly)
    {
        // The match is over: the room is left, so Play again can ask for a new one.
        GooglePlayGames.PlayGamesPlatform.Instance.RealTime.LeaveRoom();
    }

    //The actual logic
    public void SetGameHost(LordeNorParticipant host)
    {
        // The old host's participant record goes back to client before the new one is marked
        // server.
        if (hostParticipant != null)
        {
            hostParticipant.isServer = false;
            hostParticipant.isClient = true;
        }

        // The host is looked up by id so the stored reference is the dictionary's own object. An
        // id that is not a participant throws KeyNotFoundException.
        hostParticipant = networkedParticipants[host.ParticipantID];
        hostParticipant.isServer = true;
        hostParticipant.isClient = false;

        if (GetMyParticipantId() == string.Empty)
        {
            Debug.Log("MultiplayerController::SetGameHost, Failed to get own participant ID.");
        }

        // This machine's own role flags follow whichever participant was chosen.
        if (hostParticipant.ParticipantID == GetMyParticipantId())
        {
            PromoteMeToHost();
        } else
        {
            DemoteMeToClient();
        }

        // Identities and the game controller are told only after the role flags are updated, so
        // they can read isServer and isClient.
        foreach(LordeNorNetworkIdentity networkId in registeredNetworkIdentities.Values)
        {
            networkId.OnHostMigrated();
        }

        if (gameControllerInstance != null)
        {
            gameControllerInstance.OnHostMigrated();
        }
    }

    //Because I want to create a cleaner abstraction, create two methods for promoting players to host and demoting players to clients.
    private void PromoteMeToHost()
    {
        Debug.Log("Promoted to host!");
        // The participant record and the controller flags are kept in step.
        GetMyNetworkParticipant().isClient = false;
        GetMyNetworkParticipant().isServer = true;
        isServer = true;
        isClient = false;
    }

    private void DemoteMeToClient()
    {
        Debug.Log("Demoted to client.");
        isClient = true;
        isServer = false;
        GetMyNetworkParticipant().isServer = false;
        GetMyNetworkParticipant().isClient = true;

    }

    //Really simple, to start with
    private void ClientLoadedSceneCallback(string participantID)
    {
        // Marks the participant ready and loaded. If this machine hosts, it then replays every
        // buffered spawn packet to that participant in its original order. An unknown id throws
        // KeyNotFoundException.
        networkedParticipants[participantID].isReadyToAcceptMessages = true;
        networkedParticipants[participantID].isLoadedScene = true;
        if(isServer) {
            //This sends any spawns out
            foreach(byte[] message in messageBuffer)
            {
                SendMessageToParticipant(true, participantID, message);
            }
        }
    }

    /* next is message handling code */

    public bool ResponseSendTimeStamp(byte[] args)
    {
		// A request carries the requester's id and a clock type. The reply carries the clock type,
		// Time.time and an estimated frame rate of 1 / Time.deltaTime; for example, a deltaTime of
		// 0.02 gives 50.
		responseTimeStampDeSerializer.SetByteArray(args);
		string destParticipantId = responseTimeStampDeSerializer.DeserializeString();
		int clockType = responseTimeStampDeSerializer.DeserializeInt();
		responseTimeStampSerializer.Clear();
        responseTimeStampSerializer.Serialize(clockType);

		responseTimeStampSerializer.Serialize(Time.time);
        responseTimeStampSerializer.Serialize(1.0f / Time.deltaTime);
        // Sent unreliably to the requester under the method id formed by this machine's id plus
        // METHOD_CLOCK_RETURN, so the requester can tell whose clock answered.
        Instance.GeneralRCP(GetMyParticipantId() + LordeNorParticipant.METHOD_CLOCK_RETURN, responseTimeStampSerializer.ByteArray, false, destParticipantId);
        return true;
    }
    //This is the main callback hook for everything coming through the wire using sendRealTimeMessage
    //the switch statement is just to filter out the behaviour for the various message types that we use.
    public void OnRealTimeMessageReceived(bool isReliable, LordeNorParticipant FromPlayer, byte[] data)
    {
		// Every packet begins with a destination char and a header string. Dispatch is on that
		// pair, and pairs with no branch are ignored silently. The cached deserializer is reset
		// for each packet, so any body bytes left unread do not matter.
		cached_realTimeMessageRecieved.SetByteArray(data);

		char dest = cached_realTimeMessageRecieved.DeserializeChar();
		string type = cached_realTimeMessageRecieved.DeserializeMessageHeader();

		// DEST_ALL packets are handled by every peer, whatever its role.
		if (dest.Equals(MultiplayerMessageTools.DEST_ALL))
		{

			//Destination Purpose:
			//Node Migration: change host

			if(type.Equals(MultiplayerMessageTools.AUTH_CLIENT_BEHAVIORUPDATE)) {

				// A behavior update is deserialized into the target behavior, and an ack carrying
				// that behavior's callback payload goes back to the sender. If the identity or
				// behavior is missing, the update is dropped.
				string networkId = cached_realTimeMessageRecieved.DeserializeString ();
				string behaviorName = cached_realTimeMessageRecieved.DeserializeString ();
				LordeNorNetworkIdentity id = GetNetworkIdentity (networkId);
				LordeNorNetworkBehavior behavior = GetNetworkBehavior (id, behaviorName);
				if (behavior != null) {
					behavior.Deserialize (cached_realTimeMessageRecieved.DeserializeByteArray ());
					MessageRecievedBehaviorAck (networkId, behaviorName, FromPlayer.ParticipantID, behavior.CallbackMessageRecieved ());
				}

			} else if (type.Equals(MultiplayerMessageTools.TO_ALL_RPC)) {

				string networkId = cached_realTimeMessageRecieved.DeserializeString ();
				string behaviorName = cached_realTimeMessageRecieved.DeserializeString ();
				string methodName = cached_realTimeMessageRecieved.DeserializeString ();

				byte[] args = cached_realTimeMessageRecieved.DeserializeByteArray ();

				LordeNorNetworkIdentity id = GetNetworkIdentity (networkId);
				LordeNorNetworkBehavior behavior = GetNetworkBehavior (id, behaviorName);

				if (behavior != null) {
					behavior.InvokeRPC (methodName, args);
				}

			}
			else if (type.Equals (MultiplayerMessageTools.MESSAGE_MIGRATE_HOST)) {
				Debug.Log("MultiplayerController::MessageRecieved(), MESSAGE_MIGRATE_HOST");

				// The sender names the new host. SetGameHost then applies it and notifies
				// identities and the game controller.
				string participantID = cached_realTimeMessageRecieved.DeserializeString ();
				LordeNorParticipant newHost = GetParticipant (participantID);
				SetGameHost (newHost);
			} else if (type.Equals (MultiplayerMessageTools.MESSAGE_ACK_LOADSCENE)) {
				// The loaded participant's id is read from the packet body, not taken from
				// FromPlayer.
				string participantId = cached_realTimeMessageRecieved.DeserializeString ();
				Debug.Log("MultiplayerController::MessageRecieved(), MESSAGE_ACK_LOADSCENE, for " + participantId);
				ClientLoadedSceneCallback (participantId);
			}
			else if (type.Equals (MultiplayerMessageTools.MESSAGE_BEHAVIOR_ACK)) {

				string networkID = cached_realTimeMessageRecieved.DeserializeString ();
				string behaviorName = cached_realTimeMessageRecieved.DeserializeString ();
				LordeNorNetworkIdentity id = GetNetworkIdentity (networkID);
				LordeNorNetworkBehavior behavior = GetNetworkBehavior (id, behaviorName);

				//Notify Behavior that message has been recieved:
				if (behavior != null) {
					behavior.HandleCallbackMessageRecieved (cached_realTimeMessageRecieved.DeserializeByteArray ());
				}
			}

			//GENERAL TO ALL RPC
			else if (type.Equals (MultiplayerMessageTools.GENERAL_RPC)) {
				// Dispatched through rpcList, the same table RegisterGeneralRPC fills and
				// InvokeGeneralRPC uses for local calls.
				string methodId = cached_realTimeMessageRecieved.DeserializeString ();
				byte[] args = cached_realTimeMessageRecieved.DeserializeByteArray ();
				if (rpcList.ContainsKey (methodId)) {
					rpcList [methodId].Invoke (args);
				} else {
					Debug.Log ("MultiplayerController, Can not find general method for RPC.");
				}
			}

		} else if (dest.Equals(MultiplayerMessageTools.DEST_CLIENT)) {
			// DEST_CLIENT packets carry scene loads, spawns, server-driven behavior updates and
			// client RPCs.
			if (type.Equals (MultiplayerMessageTools.MESSAGE_LOAD_SCENE)) {
				Debug.Log("MultiplayerController::MessageRecieved(), MESSAGE_LOAD_SCENE");
				string sceneToLoad = cached_realTimeMessageRecieved.DeserializeString ();
				bl_SceneLoaderUtils.GetLoader.LoadLevel(sceneToLoad);
			} else if (type.Equals (MultiplayerMessageTools.INIT_PREFAB_SERVERAUTH)) {
				// The raw packet is passed along with the deserializer, so the handlers can buffer
				// the exact bytes for replay.
				MessageRecieved_InitPrefab (isReliable, FromPlayer.ParticipantID, data, cached_realTimeMessageRecieved);

			} else if (type.Equals (MultiplayerMessageTools.INIT_PREFAB_CUSTOMSPAWN)) {
				MessageRecieved_InitPrefabWithCustomSpawn (isReliable, FromPlayer.ParticipantID, data, cached_realTimeMessageRecieved);
			} else if (type.Equals (MultiplayerMessageTools.INIT_PREFAB_CUSTOMDESTROY)) {
				MessageRecieved_CustomUnSpawn (isReliable, FromPlayer.ParticipantID, data, cached_realTimeMessageRecieved);
			} else if (type.Equals (MultiplayerMessageTools.SERVER_BEHAVIORUPDATE)) {

				string networkId = cached_realTimeMessageRecieved.DeserializeString ();
				string behaviorName = cached_realTimeMessageRecieved.DeserializeString ();
				LordeNorNetworkIdentity id = GetNetworkIdentity (networkId);
				LordeNorNetworkBehavior behavior = GetNetworkBehavior (id, behaviorName);
				if (behavior != null) {
					behavior.Deserialize (cached_realTimeMessageRecieved.DeserializeByteArray ());
					MessageRecievedBehaviorAck (networkId, behaviorName, FromPlayer.ParticipantID, behavior.CallbackMessageRecieved ());
				}

			} else if (type.Equals (MultiplayerMessageTools.TO_CLIENT_RPC)) {

				string networkId = cached_realTimeMessageRecieved.DeserializeString ();
				string behaviorName = cached_realTimeMessageRecieved.DeserializeString ();
				string methodName = cached_realTimeMessageRecieved.DeserializeString ();

				byte[] args = cached_realTimeMessageRecieved.DeserializeByteArray ();
				LordeNorNetworkIdentity id = GetNetworkIdentity (networkId);
				LordeNorNetworkBehavior behavior = GetNetworkBehavior (id, behaviorName);

				if (behavior != null) {
					behavior.InvokeRPC (methodName, args);
				}
			}
		} else if (dest.Equals (MultiplayerMessageTools.DEST_SERVER)) {
			if (type.Equals (MultiplayerMessageTools.MESSAGE_BEHAVIOR_ACK)) {

				string networkID = cached_realTimeMessageRecieved.DeserializeString ();
				string behaviorName = cached_realTimeMessageRecieved.DeserializeString ();
				LordeNorNetworkIdentity id = GetNetworkIdentity (networkID);
				LordeNorNetworkBehavior behavior = GetNetworkBehavior (id, behaviorName);

				//Notify Behavior that message has been recieved:
				if (behavior != null) {
					behavior.HandleCallbackMessageRecieved (cached_realTimeMessageRecieved.DeserializeByteArray ());
				}
			} else if (type.Equals (MultiplayerMessageTools.TO_SERVER_RPC)) {

				string networkId = cached_realTimeMessageRecieved.DeserializeString ();
				string behaviorName = cached_realTimeMessageRecieved.DeserializeString ();
				string methodName = cached_realTimeMessageRecieved.DeserializeString ();
				byte[] args = cached_realTimeMessageRecieved.DeserializeByteArray ();
				LordeNorNetworkIdentity id = GetNetworkIdentity (networkId);
				LordeNorNetworkBehavior behavior = GetNetworkBehavior (id, behaviorName);

				if (behavior != null) {
					behavior.InvokeRPC (methodName, args);
				}
			}
		}
    }
    
    /// <summary>
    /// The body order must mirror SpawnWithCustomSpawnWithRemoteAuthority: spawner networkID, new
    /// networkID, spawn id, argument count, the arguments, owner id, then position bytes.
    /// </summary>
    private void MessageRecieved_InitPrefabWithCustomSpawn(bool isReliable, string senderId, byte[] data, UnitySerializer message)
    {
        // Kept for replay to those still loading, once (a buffered message comes back through here).
        if (!messageBuffer.Contains(data) && networkedParticipants.Values.Any(p => !p.isReadyToAcceptMessages))
            messageBuffer.Add(data);
        string spawningBehaviorNetId = message.DeserializeString();
        string networkId = message.DeserializeString();
        string id = message.DeserializeString();
        int numOfArguments = message.DeserializeInt();
        List<string> args = new List<string>();
        for (int i = 0; i < numOfArguments; i++)
        {
            args.Add(message.DeserializeString());
        }
        string ownerParticipantId = message.DeserializeString();
        byte[] positionData = message.DeserializeByteArray();

        // If the spawning identity is not here yet, the whole packet is parked under its id.
        // TryProcessClientReliableMessageBuffer later replays it through this handler.
        LordeNorNetworkIdentity identity = GetNetworkIdentity(spawningBehaviorNetId);
        if (identity == null)
        {
            this.AddClientReliableMessageBuffer(spawningBehaviorNetId, data);
            return;
        }

        // When SpawnCustom yields nothing, the packet is parked under the spawner's id so the
        // spawn can be retried.
        GameObject gameObject = identity.SpawnCustom(id, args);
        if (gameObject != null)
        {
            LordeNorNetworkIdentity networkIdentity = gameObject.GetComponent<LordeNorNetworkIdentity>();
            // The networkID comes from the sender, so every peer registers the object under the
            // same key.
            networkIdentity.networkID = networkId;
            if (ownerParticipantId == GetMyParticipantId())
            {
                networkIdentity.isLocalPlayerAuthority = true;
            }
            else
            {
                networkIdentity.isLocalPlayerAuthority = false;
            }
            networkIdentity.ownerParticipantId = ownerParticipantId;
            // assetID is this machine's instance id, so it differs between peers, unlike
            // networkID.
            networkIdentity.assetID = gameObject.GetInstanceID();
            networkIdentity.Deserialize(positionData);
            // Registered only after networkID is set, because registration uses it as the key. A
            // networkID that is already registered makes Dictionary.Add throw ArgumentException.
            RegisterNetworkIdentity(networkIdentity);
        } else {
			AddClientReliableMessageBuffer(identity.networkID, data);
		}
    }

    /// <summary>
    /// The body order mirrors UnSpawnWithCustomUnspawn. The target is unregistered before the
    /// spawner is checked, so later packets cannot reach it. If the packet is parked and replayed,
    /// the target is already gone and the null check skips it.
    /// </summary>
    private void MessageRecieved_CustomUnSpawn(bool isReliable, string senderId, byte[] data, UnitySerializer message)
    {
        // Kept for replay to those still loading, once (a buffered message comes back through here).
        if (!messageBuffer.Contains(data) && networkedParticipants.Values.Any(p => !p.isReadyToAcceptMessages))
            messageBuffer.Add(data);
        string spawningBehaviorNetId = message.DeserializeString();
        string networkIdToRemove = message.DeserializeString();
        string id = message.DeserializeString();
        int numOfArguments = message.DeserializeInt();
        List<string> args = new List<string>();
        for (int i = 0; i < numOfArguments; i++)
        {
            args.Add(message.DeserializeString());
        }
        LordeNorNetworkIdentity networkToRemove = GetNetworkIdentity(networkIdToRemove);
        if (networkToRemove != null)
        {
            UnRegisterNetworkIdentity(networkToRemove);
        }

        LordeNorNetworkIdentity identity = GetNetworkIdentity(spawningBehaviorNetId);
        if (identity == null)
        {
            AddClientReliableMessageBuffer(spawningBehaviorNetId, data);
            return;
        }
        
        identity.UnSpawnCustom(id, args);
    }

    private void MessageRecieved_InitPrefab(bool isReliable, string senderId, byte[] data, UnitySerializer message)
    {
        // Kept for replay to those still loading, once (a buffered message comes back through here).
        if (!messageBuffer.Contains(data) && networkedParticipants.Values.Any(p => !p.isReadyToAcceptMessages))
            messageBuffer.Add(data);
        // The body order mirrors Spawn and SpawnWithRemoteAuthority: prefab name, networkID, owner
        // id, static asset id or "-1", then position bytes.
        string prefabName = message.DeserializeString();
        string networkId = message.DeserializeString();
        string ownerParticipantId = message.DeserializeString();
        string StaticAssetId = message.DeserializeString();
        byte[] positionData = message.DeserializeByteArray();

        GameObject gameObject;
        LordeNorNetworkIdentity networkIdentity;
        // "-1" marks a dynamic object, which is instantiated from Resources by prefab name. Any
        // other value selects the scene's existing static object whose StaticAssetID matches;
        // List.Find returns the first match.
        if (StaticAssetId == "-1")
        {
            gameObject = UnityEngine.Object.Instantiate(Resources.Load(prefabName)) as GameObject;
            networkIdentity = gameObject.GetComponent<LordeNorNetworkIdentity>();
        }
        else
        {
				
            networkIdentity = gameControllerInstance.staticNetworkedObjects.Find(delegate(LordeNorNetworkIdentity lordeNorObject)
            {
                return lordeNorObject.StaticAssetID == StaticAssetId;
            });
            gameObject = networkIdentity.gameObject;
        }
        networkIdentity.ownerParticipantId = ownerParticipantId;
        networkIdentity.networkID = networkId;
        // ownerParticipantId and networkID are set before registration, because the registry is
        // keyed by networkID.
        RegisterNetworkIdentity(networkIdentity);
        if (ownerParticipantId == GetMyParticipantId())
        {
            networkIdentity.isLocalPlayerAuthority = true;
        }
        else
        {
            networkIdentity.isLocalPlayerAuthority = false;
        }
        networkIdentity.assetID = gameObject.GetInstanceID();
        networkIdentity.Deserialize(positionData);
    }

    /* helper methods for specialized messages */
    public void BroadcastNewHost(LordeNorParticipant host)
    {
        Debug.Log("[DEBUG 5][MultiplayerController] Broadcasting new host:" + host.ParticipantID);
        // Sent reliably to all as DEST_ALL with MESSAGE_MIGRATE_HOST, the branch where receivers
        // call SetGameHost.
        UnitySerializer serializer = new UnitySerializer();
        serializer.Serialize(MultiplayerMessageTools.DEST_ALL);
        serializer.SerializeMessageHeader(MultiplayerMessageTools.MESSAGE_MIGRATE_HOST);
        serializer.Serialize(host.ParticipantID);
        SendMessageToAll(true, serializer.ByteArray);
    }
	
    public void LocalClientSceneLoadedAck()
    {
        // This machine marks itself ready before telling the others. Peers mark it in
        // ClientLoadedSceneCallback, and the host replays its buffered spawns to it there.
        networkedParticipants[Instance.GetMyParticipantId()].isReadyToAcceptMessages = true;
        networkedParticipants[Instance.GetMyParticipantId()].isLoadedScene = true;

        UnitySerializer serializer = new UnitySerializer();
        serializer.Serialize(MultiplayerMessageTools.DEST_ALL);
        serializer.SerializeMessageHeader(MultiplayerMessageTools.MESSAGE_ACK_LOADSCENE);
        serializer.Serialize(GetMyParticipantId());
        SendMessageToAll(true, serializer.ByteArray);
    }

    public void SpawnAllStaticObjects()
    {

        // Each static object is sent with its GameObject name as the prefab name. Because Spawn
        // writes its StaticAssetID, receivers reuse their own scene copy instead of loading by
        // name.
        foreach(LordeNorNetworkIdentity networkId in gameControllerInstance.staticNetworkedObjects)
        {
            Spawn(networkId.gameObject, networkId.gameObject.name);
        }
    }

    /* Object Sync Methods */
    public void SpawnStatic(GameObject gameobject)
    {
        // Registers only on this machine; no packet is sent.
        LordeNorNetworkIdentity networkIdentity = gameobject.GetComponent<LordeNorNetworkIdentity>();
        RegisterNetworkIdentity(networkIdentity);
    }

    public void Spawn(GameObject gameobject, string prefabName)
    {
        LordeNorNetworkIdentity networkIdentity = gameobject.GetComponent<LordeNorNetworkIdentity>();
		// The caller takes authority. The packet names this machine as owner, which keeps
		// receivers from claiming it.
		networkIdentity.isLocalPlayerAuthority = true;
        RegisterNetworkIdentity(networkIdentity);

        UnitySerializer serializer = new UnitySerializer();
		serializer.Serialize(MultiplayerMessageTools.DEST_CLIENT);
		serializer.SerializeMessageHeader(MultiplayerMessageTools.INIT_PREFAB_SERVERAUTH);
        serializer.Serialize(prefabName);
        serializer.Serialize(networkIdentity.networkID);
        serializer.Serialize(GetMyParticipantId());
        // Static assets send their StaticAssetID; everything else sends "-1", which receivers
        // treat as instantiate-by-name.
        if (!networkIdentity.IsAssetStatic)
        {
            serializer.Serialize("-1");
        }
        else
        {
            serializer.Serialize(networkIdentity.StaticAssetID);
        }
        serializer.Serialize(networkIdentity.Serialize()); //positionand rotation
		// Only participants marked ready receive it. Those still loading get it later from the
		// host's replay buffer.
		SendMessageToAllReady(true, serializer.ByteArray);
    }

    //Note: this excluded syncing scale
    public void SpawnWithRemoteAuthority(GameObject gameobject, string prefabName, string owningclient)
    {
        // The owner may be another participant, and only the owner's machine gets local authority.
        LordeNorNetworkIdentity networkIdentity = gameobject.GetComponent<LordeNorNetworkIdentity>();
        if (owningclient == GetMyParticipantId())
        {
            networkIdentity.isLocalPlayerAuthority = true;
        } else
        {
            networkIdentity.isLocalPlayerAuthority = false;
        }
        networkIdentity.ownerParticipantId = owningclient;
        RegisterNetworkIdentity(networkIdentity);

        UnitySerializer serializer = new UnitySerializer();
		serializer.Serialize(MultiplayerMessageTools.DEST_CLIENT);
		serializer.SerializeMessageHeader(MultiplayerMessageTools.INIT_PREFAB_SERVERAUTH);
        serializer.Serialize(prefabName);
        serializer.Serialize(networkIdentity.networkID);
        serializer.Serialize(owningclient);
        serializer.Serialize("-1"); // not a static asset, as Spawn writes it
        serializer.Serialize(networkIdentity.Serialize()); //positionand rotation
		SendMessageToAllReady(true, serializer.ByteArray);
    }

	//A spawn can have specified parameters that may vary off a selected custom spawn function:
	public void SpawnWithCustomSpawn(LordeNorNetworkIdentity spawningScript, string id, GameObject gameobject, List<string> args)
    {
        SpawnWithCustomSpawnWithRemoteAuthority(spawningScript, id, gameobject, args, GetMyParticipantId());
    }

	//This is the same for spawn, the exception being that there is a specific remote agent that is authoritiative over the spawn
    public void SpawnWithCustomSpawnWithRemoteAuthority(LordeNorNetworkIdentity spawningScript, string id, GameObject gameobject, List<string> args, string owningClient)
    {
        LordeNorNetworkIdentity networkIdentity = gameobject.GetComponent<LordeNorNetworkIdentity>(); //This is the outward related network identity to this script, that will retained by all machine instances.
        // The id joins owner and local instance id, for example "abc:-1234". It stays unique per
        // owner because instance ids are unique within one run.
        networkIdentity.networkID = owningClient + ":" + networkIdentity.GetInstanceID();
        RegisterNetworkIdentity(networkIdentity);

        if (owningClient == GetMyParticipantId())
        {
            networkIdentity.isLocalPlayerAuthority = true;
        }
        else
        {
            networkIdentity.isLocalPlayerAuthority = false;
        }
        networkIdentity.ownerParticipantId = owningClient;

        UnitySerializer serializer = new UnitySerializer();
		serializer.Serialize(MultiplayerMessageTools.DEST_CLIENT);
		serializer.SerializeMessageHeader(MultiplayerMessageTools.INIT_PREFAB_CUSTOMSPAWN);
        // The body order here must match what MessageRecieved_InitPrefabWithCustomSpawn reads.
        serializer.Serialize(spawningScript.networkID);
        serializer.Serialize(networkIdentity.networkID);
        serializer.Serialize(id);
        serializer.Serialize(args.Count);
        foreach (string arg in args)
        {
            serializer.Serialize(arg);
        }
        serializer.Serialize(owningClient);
        serializer.Serialize(networkIdentity.Serialize()); //positionand rotation
		SendMessageToAllReady(true, serializer.ByteArray);
    }

	//Unspawn requires custom methods to despawn objects
    public void UnSpawnWithCustomUnspawn(LordeNorNetworkIdentity spawningScript, string id, GameObject gameobject, List<string> args)
    {
        // The object is unregistered locally first, just as receivers do when the packet reaches
        // them.
        LordeNorNetworkIdentity networkIdentity = gameobject.GetComponent<LordeNorNetworkIdentity>();
        UnRegisterNetworkIdentity(networkIdentity);

        UnitySerializer serializer = new UnitySerializer();
		serializer.Serialize(MultiplayerMessageTools.DEST_CLIENT);
		serializer.SerializeMessageHeader(MultiplayerMessageTools.INIT_PREFAB_CUSTOMDESTROY);
        serializer.Serialize(spawningScript.networkID);
        serializer.Serialize(networkIdentity.networkID);
        serializer.Serialize(id);
        serializer.Serialize(args.Count);
        foreach(string arg in args)
        {
            serializer.Serialize(arg);
        }

		SendMessageToAllReady(true, serializer.ByteArray);
    }


    public void ToClientRPC(LordeNorNetworkIdentity networkId, LordeNorNetworkBehavior behavior, string methodName, byte[] args)
    {
		// The cached serializer is cleared so no bytes from the previous RPC precede this one. The
		// packet goes reliably to ready participants only.
		cached_toClientRFPCSerializer.Clear ();
	    cached_toClientRFPCSerializer.Serialize(MultiplayerMessageTools.DEST_CLIENT);
		cached_toClientRFPCSerializer.SerializeMessageHeader(MultiplayerMessageTools.TO_CLIENT_RPC);
        cached_toClientRFPCSerializer.Serialize(networkId.networkID);
        cached_toClientRFPCSerializer.Serialize(behavior.scriptName);
        cached_toClientRFPCSerializer.Serialize(methodName);
        cached_toClientRFPCSerializer.Serialize(args);
		SendMessageToAllReady(true, cached_toClientRFPCSerializer.ByteArray);
    }


    public void ToServerRPC(LordeNorNetworkIdentity networkId, LordeNorNetworkBehavior behavior, string methodName, byte[] args)
    {
		// DEST_SERVER with TO_SERVER_RPC is dispatched only in the receiver's DEST_SERVER branch.
		UnitySerializer serializer = new UnitySerializer ();
		serializer.Serialize(MultiplayerMessageTools.DEST_SERVER);
		serializer.SerializeMessageHeader(MultiplayerMessageTools.TO_SERVER_RPC);
        serializer.Serialize(networkId.networkID);
        serializer.Serialize(behavior.scriptName);
        serializer.Serialize(methodName);
        serializer.Serialize(args);
        SendMessageToServer(true, serializer.ByteArray);
    }

    public void ToParticipantRPC(LordeNorNetworkIdentity networkId, LordeNorNetworkBehavior behavior, string methodName, string particpantRecieving, byte[] args)
    {
		// Same layout as ToClientRPC, but sent to one participant only.
		cached_ToPartRPCSerializer.Clear ();
	    cached_ToPartRPCSerializer.Serialize(MultiplayerMessageTools.DEST_CLIENT);
		cached_ToPartRPCSerializer.SerializeMessageHeader(MultiplayerMessageTools.TO_CLIENT_RPC);
        cached_ToPartRPCSerializer.Serialize(networkId.networkID);
        cached_ToPartRPCSerializer.Serialize(behavior.scriptName);
        cached_ToPartRPCSerializer.Serialize(methodName);
        cached_ToPartRPCSerializer.Serialize(args);
        SendMessageToParticipant(true, particpantRecieving, cached_ToPartRPCSerializer.ByteArray);
    }


    /// <summary>
    /// TO_ALL_RPC under DEST_ALL, so every peer that has the identity and behavior runs the method.
    /// </summary>
    public void ToAllRPC(LordeNorNetworkIdentity networkId, LordeNorNetworkBehavior behavior, string methodName, byte[] args)
    {
		UnitySerializer serializer = new UnitySerializer ();
		serializer.Serialize(MultiplayerMessageTools.DEST_ALL);
		serializer.SerializeMessageHeader(MultiplayerMessageTools.TO_ALL_RPC);
        serializer.Serialize(networkId.networkID);
        serializer.Serialize(behavior.scriptName);
        serializer.Serialize(methodName);
        serializer.Serialize(args);
        SendMessageToAll(true, serializer.ByteArray);
    }
   
	public void GeneralRCP(string methodName, byte[] args, bool isreliable, string participant_id)
    {

		UnitySerializer serializer = new UnitySerializer ();
		// DEST_ALL is written even for a single recipient, because receivers dispatch GENERAL_RPC
		// only in the DEST_ALL branch.
		serializer.Serialize(MultiplayerMessageTools.DEST_ALL);
		serializer.SerializeMessageHeader(MultiplayerMessageTools.GENERAL_RPC);
		serializer.Serialize(methodName);
        serializer.Serialize(args);
		SendMessageToParticipant(isreliable, participant_id, serializer.ByteArray);
    }

    public void GeneralRCPToAllClients(string methodName, byte[] args, bool isreliable)
    {
		
		UnitySerializer serializer = new UnitySerializer ();
		// Same layout as GeneralRCP, so a handler registered under methodName serves both the
		// single-target and the broadcast form.
		serializer.Serialize(MultiplayerMessageTools.DEST_ALL);
		serializer.SerializeMessageHeader(MultiplayerMessageTools.GENERAL_RPC);
		serializer.Serialize(methodName);
        serializer.Serialize(args);
		SendMessageToAll(isreliable, serializer.ByteArray);
    }

	//Auth: sends a message to all players to update the behavior for a cached variable
	//ClientMessageBehavior: Builds an update request for the host from the client.
    public void AuthClientMessageBehavior(LordeNorNetworkIdentity networkID, string behaviorName, byte[] message)
    {
		cached_clientMessageBehaviorSerializer.Clear();
        cached_clientMessageBehaviorSerializer.Serialize(MultiplayerMessageTools.DEST_SERVER);
		cached_clientMessageBehaviorSerializer.SerializeMessageHeader(MultiplayerMessageTools.AUTH_CLIENT_BEHAVIORUPDATE);
        cached_clientMessageBehaviorSerializer.Serialize(networkID.networkID);
        cached_clientMessageBehaviorSerializer.Serialize(behaviorName);
        cached_clientMessageBehaviorSerializer.Serialize(message);
    }

    public void AuthMessageBehavior(LordeNorNetworkIdentity networkID, string behaviorName, byte[] message)
    {
		// One serializer per call: the players' stats worker thread sends through here too.
		UnitySerializer serializer = new UnitySerializer();
        serializer.Serialize(MultiplayerMessageTools.DEST_ALL);
		// Sent unreliably. Each receiver applies the update and returns a MESSAGE_BEHAVIOR_ACK to
		// this sender.
		serializer.SerializeMessageHeader(MultiplayerMessageTools.AUTH_CLIENT_BEHAVIORUPDATE);
        serializer.Serialize(networkID.networkID);
        serializer.Serialize(behaviorName);
        serializer.Serialize(message);
        SendMessageToAll(false, serializer.ByteArray);
    }

    public void MessageRecievedBehaviorAck(string networkID, string behaviorName, string destinationPartId, byte[] message)
    {
        // The ack goes unreliably to the update's sender only. It uses DEST_ALL because receivers
        // handle MESSAGE_BEHAVIOR_ACK in both the DEST_ALL and DEST_SERVER branches.
        cached_MessageReceivedAchSerializer.Clear();
        cached_MessageReceivedAchSerializer.Serialize(MultiplayerMessageTools.DEST_ALL);
		cached_MessageReceivedAchSerializer.SerializeMessageHeader(MultiplayerMessageTools.MESSAGE_BEHAVIOR_ACK);
        cached_MessageReceivedAchSerializer.Serialize(networkID);
        cached_MessageReceivedAchSerializer.Serialize(behaviorName);
        cached_MessageReceivedAchSerializer.Serialize(message);		
        SendMessageToParticipant(false, destinationPartId, cached_MessageReceivedAchSerializer.ByteArray);
    }


    public void ServerCommand()
    {
    }

    public void RegisterNetworkIdentity(LordeNorNetworkIdentity networkIdentity)
    {
        Debug.Log("MultiplayerController()::Registering network identity for obj: " + networkIdentity.gameObject.name);
        Debug.Log("MultiplayerController()::Registering network identity: " + networkIdentity.networkID);
        // Dictionary.Add throws ArgumentException on a duplicate networkID and
        // ArgumentNullException on a null one.
        registeredNetworkIdentities.Add(networkIdentity.networkID, networkIdentity);
    }

    public void UnRegisterNetworkIdentity(LordeNorNetworkIdentity networkIdentity)
    {
        Debug.Log("MultiplayerController()::UnRegistering network identity for obj: " + networkIdentity.gameObject.name);
        Debug.Log("MultiplayerController()::UnRegistering network identity: " + networkIdentity.networkID);
        // Removing an id that is not registered does nothing.
        registeredNetworkIdentities.Remove(networkIdentity.networkID);
    }

    public void RegisterGeneralRPC(string id, Func<byte[], bool> func)
    {
        // The indexer replaces an existing handler instead of throwing as Add would.
        rpcList[id] = func;
    }

    public void UnRegisterGeneralRPC(string id)
    {
        rpcList.Remove(id);
    }

    public void InvokeGeneralRPC(string id, byte[] args)
    {
        // Runs a registered handler locally, with no network traffic, through the same lookup as
        // the GENERAL_RPC branch.
        if (rpcList.ContainsKey(id))
        {
            rpcList[id].Invoke(args);
        } else
        {
            Debug.Log("MultiplayerController, Can not find general method for RPC.");
        }
    }

    public LordeNorNetworkIdentity GetNetworkIdentity(string id)
    {
        // Returns null for an unknown id. The handlers treat null as an object that has not
        // spawned yet or was removed.
        LordeNorNetworkIdentity networkIdentity = null;
        if (registeredNetworkIdentities.ContainsKey(id))
        {
            networkIdentity = registeredNetworkIdentities[id];
        }
        return networkIdentity;
    }

    private LordeNorNetworkBehavior GetNetworkBehavior(string networkId, string behaviorName)
    {
        LordeNorNetworkIdentity networkIdentity = GetNetworkIdentity(networkId);
        LordeNorNetworkBehavior networkBehavior = null;
        if (networkIdentity != null)
        {
            // GetComponent(string) finds a component by type name. The as cast yields null when
            // the name is missing or the component is not a LordeNorNetworkBehavior.
            networkBehavior = networkIdentity.GetComponent(behaviorName) as LordeNorNetworkBehavior;
        }
        return networkBehavior;
    }

    private LordeNorNetworkBehavior GetNetworkBehavior(LordeNorNetworkIdentity netID, string behaviorName)
    {
        LordeNorNetworkBehavior networkBehavior = null;
        if (netID != null)
        {
            networkBehavior = netID.GetComponent(behaviorName) as LordeNorNetworkBehavior;
        }

        return networkBehavior;
    }

    //If there is a failed recall, because the object hasn't spawned yet, we cache all the ID's trying to be addressed, then attempt to run them when the call is retrieved from the server
    private void AddClientReliableMessageBuffer(string netId, byte[] message)
    {
        // Packets for one id are appended in arrival order, and replay keeps that order.
        if (inputReliableMessageBuffer.ContainsKey(netId))
        {
            inputReliableMessageBuffer[netId].Add(message);
        }
        else
        {
            List<byte[]> newObjectMessages = new List<byte[]>();
            newObjectMessages.Add(message);
            inputReliableMessageBuffer.Add(netId, newObjectMessages);
        }
    }

    public void TryProcessClientReliableMessageBuffer(string netId)
    {
        if (!inputReliableMessageBuffer.ContainsKey(netId))
        {
            return;
        }
        foreach (byte[] message in inputReliableMessageBuffer[netId])
        {
            // Each parked packet runs through the full dispatcher as a reliable message from the
            // current host.
            OnRealTimeMessageReceived(true, hostParticipant, message);
        }
        // The id's list is dropped only after all of its packets have been replayed.
        inputReliableMessageBuffer.Remove(netId);
    }


}
