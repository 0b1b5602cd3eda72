/*
 * Tracks one match participant (local, AI or remote): its character choice, spawn and life state,
 * and score counters, and mirrors them to other peers. A character choice, from the select UI or
 * an incoming RPC, is stored in gameCharacterPrefabNameNextSpawn and only applied when
 * SpawnPlayerCharacter reuses or instantiates the character object. The owning peer then asks
 * MultiplayerController to spawn the same character remotely, where the List<string> overload
 * runs. Deaths run through KillPlayerCharacter on the owner and UnspawnPlayerCharacter on the
 * other peers, and KO credit goes as an RPC to the damaging player. While online, the owner's
 * FixedUpdate pushes the three counters to peers twice a second from a background worker, and
 * receivers apply them in Deserialize. Awake must run before any other member, because it creates
 * the listener lists, counters and RPC table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;
using GooglePlayGames.BasicApi.Multiplayer;
using GooglePlayGames.OurUtils;
using Com.LuisPedroFonseca.ProCamera2D;
using BehaviorDesigner.Runtime;
using TMPro;
using PlayFab;
using PlayFab.ClientModels;

/// <summary>
/// Acts as the network behaviour attached to a LordeNorNetworkIdentity on the same GameObject,
/// which routes RPCs, custom spawns and periodic state messages to this script.
/// </summary>
public class LordeNorPlayer : MonoBehaviour  , LordeNorNetworkBehavior
{
	/// <summary>
	/// Used only to label log output in this class.
	/// </summary>
	public int PlayerNum;
	/// <summary>
	/// True from Awake and after the camera unregistration that follows a death; false once a
	/// character spawns or the game-over cleanup runs.
	/// </summary>
	public bool needsRespawn;
	/// <summary>
	/// Set by local selection or by the remote CharacterSelectedOK RPC; read by other code through
	/// GetIsReadyToSpawn.
	/// </summary>
	private bool isReadyToSpawn;

	/// <summary>
	/// True only between a successful spawn and the next death, unspawn or cleanup.
	/// </summary>
	public bool isAlive;
	public bool boolHasLoadedGameAssets;
	public bool isLocalPlayerForSinglePlayer;
	public bool isAIController;

	//parent is a LordeNorNetworkBehavior which is used for signaling data updates and spawn
	//events - this class is synchronized accross the network by hooking into an owning gameobject
	//that has a reference to an LordeNor Network Manager script

	//current player attributes
	//This player's accountID set by the the MatchState.info in OnRoomStatusChanged
	private string NetworkPlayerID;
	//User Account Info - loads name and level for user from server after login
	public string UserAccount_NetworkGameCard; //format is name:level in sting form separated by colon
	public string UserAccount_NetworkName; //set by parsing userID
	public int UserAccount_Level;
	/// <summary>
	/// A layer name, not a mask value; it is resolved with LayerMask.NameToLayer at spawn and
	/// travels to peers in SerializeInit.
	/// </summary>
	public string PlayerLayerMask;
	protected char DELIMITER = '#';
	/// <summary>
	/// Only used as the initial capacity of _generalMessage in Awake.
	/// </summary>
	protected int _generalMessageLength = 22;
	/// <summary>
	/// Sets the state push interval: 2 per second gives serverFixedDeltaTime = 0.5 s in Awake.
	/// </summary>
	private int serverFixedUpdatesPerSecond = 2;
	private bool isLeftGameEarly;

	public bool isActivePlayerInGame;

	public LordeNorGameCharacter gameCharacterScript;
	public GameObject gameCharacter;
	public BehaviorTree AIBehaviorTree;
	private string gameCharacterPrefabName;

	//when a player changes characters the prefab name is set here and only applied on spawn
	public string gameCharacterPrefabNameNextSpawn;

	//respawn timer
	public float timeOflastDeath;

	//player score data
	public string SkinName = string.Empty;

	//secure values
	private SafeInt DeathsFromOtherPlayer;
	private SafeInt DeathsFromSelf;
	private SafeInt NumberOfKOs;
	private SafeInt TotalPointsToDisplay;

	//individual statistics data is tracked for specific game types
	//and this field only holds the player placement after the game ends
	//this placement value is relevant locally only
	public int PlacementInCurrentGame;

	//the data update sync method is forced here in order
	//to schedule when the updates are sent to the connected party members
	private float serverFixedDeltaTime;
	/// <summary>
	/// Time accumulated since the last state push; FixedUpdate subtracts whole intervals and keeps
	/// the remainder.
	/// </summary>
	private float delta;
	
	/// <summary>
	/// Runs Threaded_SendAuthClientMessageBehavior off the main thread; wired once in Awake.
	/// </summary>
	BackgroundWorker clientNetworkWorkerThread;
	/// <summary>
	/// Reused by Serialize for every periodic state push, so its contents are only valid until the
	/// next push.
	/// </summary>
	private UnitySerializer cachedSerializer = new UnitySerializer();
	/// <summary>
	/// Reused by ChangeCharacterToAllRPC and cleared before each message.
	/// </summary>
	private UnitySerializer cachedRPCSerializer = new UnitySerializer();
	/// <summary>
	/// Reused by ChangeCharacter(byte[]) and Deserialize(byte[]); each call replaces its byte
	/// array.
	/// </summary>
	private UnitySerializer cachedDeserializer = new UnitySerializer();

	public LordeNorOffscreenCamera offscreenCamera;

	//import for point/target camera system
	private ProCamera2D gameCamera;
	/// <summary>
	/// Found by name in SceneLoadedPreparePlayer; spawn and death code assume it is set for the
	/// local player.
	/// </summary>
	public InputController inputController;

	//observable fields
	private List<PlayerGameCharacterUpdateListener> listeners;
	private List<PlayerScoreUpdateListener> ScoreUpdateListeners;

	/// <summary>
	/// Mirrors the last EnableControl or DisableControl call.
	/// </summary>
	public bool ControlEnabled;

	private AudioObject after;

	/// <summary>
	/// As a MonoBehaviour this is created by Unity; all setup is in Awake and Start.
	/// </summary>
	public LordeNorPlayer()
	{
		
	}

	/// <summary>
	/// Adding a listener also calls it at once, so it can read the current total without waiting
	/// for the next change; a listener already in the list is neither added again nor called.
	/// </summary>
	public void AddPlayerTotalScoreListener(PlayerScoreUpdateListener observer)
	{
		//only register listeners once
		if (!ScoreUpdateListeners.Contains(observer))
		{
			ScoreUpdateListeners.Add(observer);
			observer.NotifyPlayerScoreUpdated();
		}
	}

	public void RemovePlayerTotalScoreListener(PlayerScoreUpdateListener observer)
	{
		if (ScoreUpdateListeners.Contains(observer))
		{
			ScoreUpdateListeners.Remove(observer);
		}
	}

	/// <summary>
	/// Called by UpdateTotalScore after the stored total changes.
	/// </summary>
	public void NotifyPlayerTotalScoreUpdatedListeners()
	{
		foreach (PlayerScoreUpdateListener observer in ScoreUpdateListeners)
		{
			observer.NotifyPlayerScoreUpdated();
		}
	}

	/// <summary>
	/// Same rule as the score listeners: a duplicate is ignored, and a new listener is called at
	/// once to pick up the current character state.
	/// </summary>
	public void AddPlayerGameCharacterListener(PlayerGameCharacterUpdateListener observer)
	{
		//only register listeners once
		if (!listeners.Contains(observer))
		{
			listeners.Add(observer);
			observer.PlayerGameCharacterListeners();	
		}
	}

	public void RemovePlayerGameCharacterListener(PlayerGameCharacterUpdateListener observer)
	{
		if(listeners.Contains(observer))
		{
			listeners.Remove(observer);
		}
	}

	public void NotifyPlayerGameCharacterListeners()
	{
		foreach (PlayerGameCharacterUpdateListener observer in listeners)
		{
			observer.PlayerGameCharacterListeners();
		}
	}

	//---------------------------------------------------------------------------//

	#region Network Bass Class Methods

	//base instance for parent where variables are stored and send across the network
	private LordeNorNetworkIdentity internalNetIdentity;

	//flag for ovservers to malipulate before player connected methods are invoked
	private bool internalIsScriptReady;

	public LordeNorNetworkIdentity netIdentity
	{
		get { return internalNetIdentity; }
		set { internalNetIdentity = value; }
	}
	public string scriptName
	{
		// Sent with every state push as the script key, so it resolves to the runtime type name.
		get { return this.GetType().Name; }
	}
	public bool isScriptLoaded
	{
		get { return internalIsScriptReady; }
		// Start sets this to true after registering the custom spawn methods, so the identity is
		// only told the object is ready once those callbacks exist.
		set 
		{ 
			internalIsScriptReady = value;

			//when the script is loaded fire the internal object ready message 
			//to let the network manager know that there are no more updates to
			//process before spawn, spawn the player character
			if (internalNetIdentity)
			{
				internalNetIdentity.TrySetIsObjectReady();
			}
		}
	}
	public void OnHostMigration() { }
	public void OnHostMigrated() { }

	//This is a accessor for the NetworkPlayerID property, also uses
	//RPC indirection and telecommunication through the parent network
	//manager to communicate state data between clients
	public string PlayersGoogleNetworkID
	{
		get { return NetworkPlayerID; }
		set { NetworkPlayerID = value; }
	}

	#endregion

	#region player api - score, deaths, and kos

	/// <summary>
	/// Resets the three counters and lets the game controller recompute; TotalPointsToDisplay is
	/// only changed through UpdateTotalScore.
	/// </summary>
	public void ClearPublicScoreInfo()
	{
		DeathsFromOtherPlayer.SetValue(0);
		DeathsFromSelf.SetValue(0);
		NumberOfKOs.SetValue(0);
		GameController.UpdatePlayerScoreBasedOnGameType(this);
	}

	/// <summary>
	/// Each counter change is followed by UpdatePlayerScoreBasedOnGameType so the score the game
	/// type derives from the counters stays current.
	/// </summary>
	public void AddDeathFromOtherPlayer()
	{
		DeathsFromOtherPlayer.SetValue(DeathsFromOtherPlayer.GetValue() + 1);
		GameController.UpdatePlayerScoreBasedOnGameType(this);
	}
	public int GetDeathsFromOtherPlayer()
	{
		return DeathsFromOtherPlayer.GetValue();
	}

	public void AddDeathFromSelf()
	{
		DeathsFromSelf.SetValue(DeathsFromSelf.GetValue() + 1);
		GameController.UpdatePlayerScoreBasedOnGameType(this);
	}
	public int GetDeathsFromSelf()
	{
		return DeathsFromSelf.GetValue();
	}

	public void AddKO()
	{
		NumberOfKOs.SetValue(NumberOfKOs.GetValue() + 1);
		GameController.UpdatePlayerScoreBasedOnGameType(this);
	}
	/// <summary>
	/// RPC entry for AddKO; the payload is ignored, and the sender (CheckLastPlayerToHitKO) sends
	/// an empty serializer.
	/// </summary>
	public bool AddKORPC(byte[] data)
	{
		AddKO();
		return true;
	}
	public int GetNumberOfKOs()
	{
		return NumberOfKOs.GetValue();
	}

	/// <summary>
	/// Only this path notifies the score listeners; the counter methods reach them through
	/// GameController.
	/// </summary>
	public void UpdateTotalScore(int totalScore)
	{
		TotalPointsToDisplay.SetValue(totalScore);
		NotifyPlayerTotalScoreUpdatedListeners();
	}

	public int GetTotalScore()
	{
		return TotalPointsToDisplay.GetValue();
	}

	//used to update game stats after RPC is called remotely
	public void RemoteUpdatePlayerPublicGameStats(int deathsFromOther, int deathsFromSelf, int KOs)
	{
		DeathsFromOtherPlayer.SetValue(deathsFromOther);
		DeathsFromSelf.SetValue(deathsFromSelf);
		NumberOfKOs.SetValue(KOs);
		GameController.UpdatePlayerScoreBasedOnGameType(this);
	}

	#endregion //player api - score, ko, and deaths

	#region Participant Remote Provedure Calls

	//used to send RPC to all remote peers or just the local peer
	//when it's the first connetion.
	protected List<byte> _generalMessage;

	//rpc name pointers as string constants
	const string RPC_CHANGECHARACTER = "ChangeCharacter";
	const string RPC_CHARACTERSELECTEDOK = "CharacterSelectedOK";
	const string RPC_ADDKO = "AddKO";
	public string CUSTOMSPAWN_PLAYCHARACTER = "player character";

	/// <summary>
	/// Maps the RPC name received by InvokeRPC to its handler; filled once in Awake.
	/// </summary>
	private Dictionary<string, Func<byte[], bool>> rpcList;

	#endregion

	#region Unity Global Variables And Methods

	/// <summary>
	/// The character object is a separate GameObject, so it is destroyed here to avoid leaving it
	/// behind with no owning player.
	/// </summary>
	private void OnDestroy()
	{
		Debug.Log("Player ON DESTROYED...: " + PlayerNum);
		if (gameCharacter != null)
		{
			Destroy(gameCharacter);
		}
	}

	protected void Awake()
	{
		cachedDeserializer = new UnitySerializer();
		cachedRPCSerializer = new UnitySerializer();
		cachedSerializer = new UnitySerializer();
		// With 2 updates per second this is 0.5 s between state pushes.
		serverFixedDeltaTime = 1f / serverFixedUpdatesPerSecond;
		timeOflastDeath = 0f;
		_generalMessage = new List<byte>(_generalMessageLength);
		listeners = new List<PlayerGameCharacterUpdateListener>();
		ScoreUpdateListeners = new List<PlayerScoreUpdateListener>();
		netIdentity = this.GetComponent<LordeNorNetworkIdentity>();
		needsRespawn = true;
		isReadyToSpawn = false;
		isAlive = false;
		PlayerLayerMask = string.Empty;
		isActivePlayerInGame = true;

		// Each Awake builds a new table, so Dictionary.Add never meets a duplicate key here.
		rpcList = new Dictionary<string, Func<byte[], bool>>();

		rpcList.Add(RPC_CHANGECHARACTER, ChangeCharacter);
		rpcList.Add(RPC_CHARACTERSELECTEDOK, CharacterSelectedOK);
		rpcList.Add(RPC_ADDKO, AddKORPC);

		// Every player starts with the builder's default character until a selection changes it.
		gameCharacterPrefabNameNextSpawn = CharacterBuilder.instance.ScriptRef.DefaultCharacterSelName;
		
		DeathsFromOtherPlayer = new SafeInt(0);
		DeathsFromSelf = new SafeInt(0);
		NumberOfKOs = new SafeInt(0);
		TotalPointsToDisplay = new SafeInt(0);
		clientNetworkWorkerThread = new BackgroundWorker();
		// Attaches the send routine once; RunWorkerAsync in FixedUpdate reuses this worker.
		clientNetworkWorkerThread.DoWork += new DoWorkEventHandler(Threaded_SendAuthClientMessageBehavior);
	}

	public string GetSelectedCharacterName()
	{
		return gameCharacterPrefabNameNextSpawn;
	}

	/// <summary>
	/// Registers both custom spawn callbacks under the same key before marking the script loaded.
	/// </summary>
	protected void Start()
	{
		//set up the network authority spawn status
		Debug.Log("Start() called for LordeNorPlayer..." + UserAccount_NetworkName);
		if (netIdentity != null)
		{
			netIdentity.RegisterCustomSpawnMethod(CUSTOMSPAWN_PLAYCHARACTER, SpawnPlayerCharacter);
			netIdentity.RegisterCustomUnSpawnMethod(CUSTOMSPAWN_PLAYCHARACTER, UnspawnPlayerCharacter);
		}
		else
		{
			Debug.Log("LordeNorPlayer::Oops! Something went terribly wrong and this object does not have a network presence.");
		}
		isScriptLoaded = true;
		return;
	}

	private void FixedUpdate()
	{
		// Only the copy owned by the local participant pushes state; remote copies receive it
		// through Deserialize.
		if(GameController.isOnlineMultiplayer && PlayersGoogleNetworkID == MultiplayerController.Instance.GetMyParticipantId())
		{
			// Example: with a 0.02 s fixed step, delta passes 0.5 on the 26th tick (0.52), one
			// push is started and 0.02 carries over.
			delta += Time.deltaTime;
			while (delta > serverFixedDeltaTime)
			{
				// If the previous send is still running, this interval's push is skipped instead
				// of queued, though the interval is still consumed.
				if (!clientNetworkWorkerThread.IsBusy)
					clientNetworkWorkerThread.RunWorkerAsync();
				delta -= serverFixedDeltaTime;
			}
		}
	}

	#endregion

	#region Scripted Game Player Methods

	/// <summary>
	/// Must run after each scene load and before any spawn, because spawn and death code use
	/// inputController and gameCamera without checking them.
	/// </summary>
	public void SceneLoadedPreparePlayer()
	{
		Debug.Log("Scene Loaded...prepare player for player number: " + PlayerNum);
		inputController = GameObject.Find("InputController").GetComponent<InputController>();
		gameCamera = ProCamera2D.Instance;

		GameController gController = GameObject.Find("SceneController").GetComponent<GameController>();
	}

	public void SetIsReadyToSpawn(bool isReady)
	{
		isReadyToSpawn = isReady;
	}

	public bool GetIsReadyToSpawn()
	{
		return isReadyToSpawn;
	}

	#region Character Select Methods Caled From Remote Participants

	//rpc methods
	public bool ChangeCharacter(byte[] data)
	{
		// Reads the character name, then the skin, matching the write order in
		// ChangeCharacterToAllRPC.
		cachedDeserializer.SetByteArray(data);
		string characterPrefabName = cachedDeserializer.DeserializeString();
		string skinName = cachedDeserializer.DeserializeString();
		Debug.Log("Server side change character..." + characterPrefabName);

		return ChangeCharacter(characterPrefabName, skinName);
	}

	/// <summary>
	/// Stores the selection for the next spawn and broadcasts it only when this copy belongs to the
	/// local participant; a remote copy that runs this from an RPC has the sender's ID, so it does
	/// not echo the message back.
	/// </summary>
	public bool ChangeCharacter(string characterPrefabName, string skinName)
	{
		Debug.Log("Change Character...char prefab name: " + characterPrefabName);
		gameCharacterPrefabNameNextSpawn = characterPrefabName;
		SkinName = skinName;
		if (GameController.isOnlineMultiplayer && NetworkPlayerID == MultiplayerController.Instance.GetMyParticipantId())
		{
			ChangeCharacterToAllRPC(characterPrefabName, skinName); //This is the message that is sent to the remote clients
		}
		NotifyPlayerGameCharacterListeners();
		return true;
	}

	/// <summary>
	/// Picks the character's preferred skin for local or online players and leaves it empty for AI
	/// players; that skin is sent in the RPC, but the SkinName field is not changed here.
	/// </summary>
	public bool ChangeCharacter(string characterPrefabName)
	{
		Debug.Log("Change Character...char prefab name: " + characterPrefabName);
		gameCharacterPrefabNameNextSpawn = characterPrefabName;

		string defaultSkin = string.Empty;

		if(isLocalPlayerForSinglePlayer || GameController.isOnlineMultiplayer)
		{
			TaldetoCharacterInfos charInfo = CharacterBuilder.instance.GetCharacterInfos(gameCharacterPrefabNameNextSpawn);
			// Falls back to an empty skin when the character has no info or no preferred skin.
			if(charInfo != null && charInfo.Preference_SkinName != null && charInfo.Preference_SkinName != string.Empty)
			{
				defaultSkin = charInfo.Preference_SkinName;
			}
		}
		else
		{
			//AI changes for default skin charcter
		}

		if (GameController.isOnlineMultiplayer && NetworkPlayerID == MultiplayerController.Instance.GetMyParticipantId())
		{
			ChangeCharacterToAllRPC(characterPrefabName, defaultSkin); //This is the message that is sent to the remote clients
		}
		NotifyPlayerGameCharacterListeners();
		return true;
	}

	public bool ChangeCharacterToAllRPC(string characterPrefabName, string skinName)
	{
		// Clearing is needed because the serializer is shared between calls; the payload is prefab
		// name then skin name.
		cachedRPCSerializer.Clear();
		cachedRPCSerializer.Serialize(characterPrefabName);
		cachedRPCSerializer.Serialize(skinName);
		MultiplayerController.Instance.ToAllRPC(
								netIdentity,
								this,
								RPC_CHANGECHARACTER,
								cachedRPCSerializer.ByteArray);

		return true;
	}


	//only called locally for single player character selection
	//remote player OK button is handled by rpc
	//for local player
	public bool LocalCharacterSelectedOK()
	{
		string defaultSkin = string.Empty;

		if (isLocalPlayerForSinglePlayer || GameController.isOnlineMultiplayer)
		{
			//also set their default skin name
			TaldetoCharacterInfos charInfo = CharacterBuilder.instance.GetCharacterInfos(gameCharacterPrefabNameNextSpawn);
			defaultSkin = charInfo.Preference_SkinName;
		}
		else
		{
			//apply the NPC default skin here
		}

		Debug.Log("Character selection completed: " + gameCharacterPrefabNameNextSpawn + "," + defaultSkin);
		SkinName = defaultSkin;
		SetIsReadyToSpawn(true);
		// Online, the pre-game state waits until every player has selected.
		if (!GameController.isOnlineMultiplayer) // Resolve as soon as the character is selected - else wait for all players to select
		{
			GameController.Instance.ResolvePreGameState();
		}

		//Unity toggle group is supposed to disable all other buttons when one is selected
		//however, the selection status stays active after deselection, disabling them all here
		//will controll fix that.
        foreach (Toggle toggle in GameController.Instance.localSelectPane.ToggleForCharacterSelection)
        {
			toggle.interactable = false;
        }
        foreach (Toggle toggle in GameController.Instance.localSelectPane.ToggleForCharacters)
        {
			toggle.interactable = false;
        }

		//Notify any local obs that the character is ready
		NotifyPlayerGameCharacterListeners();

		//spawn AI or Local players here as well
		GameController.Instance.SpawnPlayerFromSpawnQueueForSetSpawnPoint(GameController.localPlayer);

		//Add the call to send the message to the remote players here
		if (GameController.isOnlineMultiplayer && NetworkPlayerID == MultiplayerController.Instance.GetMyParticipantId()) // Note: NetworkPlayerID = Participant Id
		{
			CharacterSelectedOKToAllRPC(gameCharacterPrefabNameNextSpawn, SkinName); //This is the message that is sent to the remote clients
		}
		return true;
	}

	public bool CharacterSelectedOKToAllRPC(string characterPrefabName, string skinName)
	{

		Debug.Log("Sending RPC to all ready players with OK: " + PlayersGoogleNetworkID);
		// Uses its own serializer, so it does not disturb the shared RPC serializer; the payload
		// order matches CharacterSelectedOK.
		UnitySerializer rpcSerializer = new UnitySerializer();
		rpcSerializer.Serialize(characterPrefabName);
		rpcSerializer.Serialize(skinName);
		MultiplayerController.Instance.ToAllRPC(
								netIdentity,
								this,
								RPC_CHARACTERSELECTEDOK,
								rpcSerializer.ByteArray);
		return true;
	}

	//sent from remote participants when character select submits through their rpcList
	//created in Awake()
	public bool CharacterSelectedOK(byte[] data)
	{
		Debug.Log("[LordeNorPlayer] Recieved character select OK from remote invocation.");
		UnitySerializer deserializer = new UnitySerializer(data);
		string characterPrefabName = deserializer.DeserializeString();
		string skinName = deserializer.DeserializeString();

		//when the game character is read the server recieves that thus this
		//flag needs to be flipped into the true state for spawn to proceed
		SetIsReadyToSpawn(true);
		ChangeCharacter(characterPrefabName, skinName);
		return true;
	}

	#endregion

	public bool IsLeftGameEarly()
	{
		return isLeftGameEarly;
	}

	/// <summary>
	/// Cleans up the character first, so listeners notified afterwards see no character and the
	/// left-early flag set.
	/// </summary>
	public void LeftGameEarly()
	{
		isLeftGameEarly = true;
		GameOverCleanup();
		NotifyPlayerGameCharacterListeners();
	}


	#region character spawn, death, and despawn methods

	//called upon NetworManager::OnPlayerLeftRoom...
	public void GameOverCleanup()
	{
		needsRespawn = false;
		isActivePlayerInGame = false;
		isAlive = false;
		if (gameCharacter != null)
		{
			// The camera target is only removed if it is still registered, since a death may
			// already have removed it.
			if (gameCamera.GetCameraTarget(gameCharacter.transform) != null)
			{
				gameCamera.RemoveCameraTarget(gameCharacter.transform, 0f);
			}
			// The info canvas is destroyed separately because spawning moves it under
			// GameController.CanvasRuntimeAdditions, outside the character hierarchy.
			Destroy(gameCharacterScript.AbovePlayerInfoCanvas);
			Destroy(gameCharacter);
		}
		gameCharacter = null;
		gameCharacterScript = null;
	}

	/// <summary>
	/// Always builds from gameCharacterPrefabNameNextSpawn; the new object and its audio controller
	/// object are left inactive until a spawn activates them.
	/// </summary>
	public void InstantiateGameCharacter(string SkinName, string IntroAnimName, string TauntAnimName, string VictoryAnimName)
	{
		gameCharacter = CharacterBuilder.instance.InstantiateCharacter(gameCharacterPrefabNameNextSpawn, SkinName, IntroAnimName, TauntAnimName, VictoryAnimName);
		gameCharacterScript = gameCharacter.GetComponent<LordeNorGameCharacter>();

		AudioController ac = gameCharacterScript.playerMachine.AudioController;
		if (ac != null)
		{
			ac.gameObject.SetActive(false);
		}
		else
		{
			Debug.Log("[LordeNorPlayer] Instantiate game character, missing audio controller for player.");
		}

		gameCharacter.SetActive(false);
	}

	//used to prebake the instance of the character so the script pool doesn't stall while new scripts instantiate.
	//this method instantiates a new instance of herperson and disables the controls until we have our spawn 
	//criteria met....will use this method again since we should have our prebaked reference. Could also just activate and deactivate
	//gameobject outright to get the same effect.
	public void SpawnLocalPlayerCharacter_PreBakeForGame()
	{
		//instantiate the new prefab based on the selection index then apply a user invariant layer mask which
		//is used to put player interactable objects on different layer than static objects.
		if (gameCharacterPrefabName != gameCharacterPrefabNameNextSpawn || gameCharacter == null)
		{
			if (gameCharacter != null)
			{
				Destroy(gameCharacter);
			}

			InstantiateGameCharacter(SkinName, string.Empty, string.Empty, string.Empty);
		}

		Debug.Log("Spawn player prebake....skin name = " + SkinName);
		gameCharacter.SetActive(false);
		// Parks the inactive character away from the play area until a spawn places it.
		gameCharacter.transform.position = new Vector2(999f, 999f);
	}

	//Used to spawn the player character at the location provided. Sets the 
	//player abstract's character instance and current prefab mame.
	public void SpawnPlayerCharacter(string spawnLocName)
	{
		GameObject spawnLocation = GameObject.Find(spawnLocName);
		if (spawnLocation == null)
		{
			Debug.Log("SpawnPlayerCharacter(...)::Oops! Spawn location not found.");
			return;
		}
		Vector2 lastSpawnPosition = spawnLocation.transform.position;

		SpawnLocalPlayerCharacter_PreBakeForGame();

		gameCharacter.SetActive(true);
		
		gameCharacterScript = gameCharacter.GetComponent<LordeNorGameCharacter>();
		// Recording the spawned prefab name lets the next prebake reuse this instance when the
		// selection is unchanged.
		gameCharacterPrefabName = gameCharacterPrefabNameNextSpawn;

		//set the name above the player's head and the arrow direction indicator to green.
		gameCharacterScript.PlayerNameIndicator.SetText(UserAccount_NetworkName);
		gameCharacterScript.PlayerNameArrow.color = Color.green;
		gameCharacterScript.AbovePlayerInfoCanvas.SetActive(true);
		
		gameCharacterScript.MyPlayer = this;
		isAlive = true;
		needsRespawn = false;

		//set the players layer mask (user variant layer for ownership
		SetLayerRecursively(gameCharacter, LayerMask.NameToLayer(PlayerLayerMask));

		//reset health and position values above max... etc...
		gameCharacterScript.ResetGameCharacter();

		//register objects with the PCam camera objects
		gameCamera.AddCameraTarget(gameCharacter.transform, 1f);
		gameCharacterScript.AbovePlayerInfoCanvas.transform.SetParent(GameController.CanvasRuntimeAdditions.transform);

		//only add controller for local player
		if (!GameController.isOnlineMultiplayer && isLocalPlayerForSinglePlayer ||
			GameController.isOnlineMultiplayer && NetworkPlayerID == MultiplayerController.Instance.GetMyParticipantId())
		{
			inputController.RegisterPlayerController(gameCharacter);
			LordeNorNetworkIdentity characterNetId = gameCharacter.GetComponent<LordeNorNetworkIdentity>();

			//the local netidentity must be set here if it has no parent gameobject and needs to both fire and recieve data mutations
			characterNetId.isLocalPlayerAuthority = true;
			// Locally controlled characters show a white arrow; all others keep the green set
			// above.
			gameCharacterScript.PlayerNameArrow.color = Color.white;
		}


		//set up the secondary camera
		offscreenCamera = gameCharacter.GetComponentInChildren<LordeNorOffscreenCamera>();
		

		//notify the observing ui that we have a valid game character for camera references and 
		//that we can use for health, etc...
		NotifyPlayerGameCharacterListeners();
		
		//set the AI tree behavior component to the spawned game character object sync it with the
		//behavior instance
		AIBehaviorTree = gameCharacter.GetComponent<BehaviorTree>();
		
		//disable the controller but enable the character and make it visable as well during the pregame state
		//only enable control when the game state is in the IN GAME interval
		if(GameController.gameControllerState == GameController.GameControllerState.InGame)
		{ 
			EnableControl();
		}
		else
		{
			// Outside the InGame state the character is visible but takes no input and its
			// behaviour tree is off.
			DisableControl();
		}

		//needs to be done after character spawn
		gameCharacterScript.Spawn(lastSpawnPosition);

		if (GameController.isOnlineMultiplayer)
		{
			//only spawn the character with the rest of the remote participants if the local character is ready to spawn
			List<string> args = new List<string>();
			args.Add(spawnLocName);
			args.Add(gameCharacterPrefabName);
			args.Add(SkinName);

			args.Add(string.Empty);
			args.Add(string.Empty);
			args.Add(string.Empty);

			MultiplayerController.Instance.SpawnWithCustomSpawnWithRemoteAuthority(
											netIdentity,
											CUSTOMSPAWN_PLAYCHARACTER,
											gameCharacter,
											args,
											NetworkPlayerID);
		}

		//end of spawn player character method
		return;
	}
	
	//used to disable the input control, making this character invulnerable to damage for X seconds
	//start a death timer as well in the gameController handling local death respawning
	public void DisableControl()
	{
		ControlEnabled = false; 
		if (inputController != null && (isLocalPlayerForSinglePlayer || GameController.isOnlineMultiplayer && NetworkPlayerID == MultiplayerController.Instance.GetMyParticipantId()))
		{
			inputController.OnDisableControl();
		}

		if (AIBehaviorTree != null)
		{
			AIBehaviorTree.DisableBehavior();
		}
		else
		{
			Debug.Log("LordeNorPlayer, Cannot find AITree component for game object.");
		}
	}

	//used to enable the input control and, for AI controlled players, the behavior tree
	public void EnableControl()
	{
		ControlEnabled = true;
		if (inputController != null && (isLocalPlayerForSinglePlayer || GameController.isOnlineMultiplayer && NetworkPlayerID == MultiplayerController.Instance.GetMyParticipantId()))
		{
			inputController.OnEnableControl();
		}

		if (AIBehaviorTree != null)
		{
			if (isAIController)
			{
				AIBehaviorTree.EnableBehavior();
			}
			else
			{
				AIBehaviorTree.DisableBehavior();
			}
		}
		else
		{
			Debug.Log("LordeNorPlayer, Cannot find AITree component for game object.");
		}
	}

	//used to enable particle effects and enable camera shake
	public void KillPlayerCharacter()
	{
		// Moves the info canvas back under the character so it is hidden when the character is
		// deactivated below.
		gameCharacterScript.AbovePlayerInfoCanvas.transform.SetParent(gameCharacterScript.gameObject.transform);

		// Only the owning peer, or any player offline, assigns death and KO counts, so each death
		// is counted once.
		if (!GameController.isOnlineMultiplayer || PlayersGoogleNetworkID == MultiplayerController.Instance.GetMyParticipantId())
		{
			CheckLastPlayerToHitKO();
		}

		//play the crowd noise clips
		if (gameCharacterScript.lastPlayerToDealMeDamage == null)
		{
			AudioController.PlayAmbienceSound(AudioHelper.CrowdSelfKO, 1f);
		}
		else
		{
			AudioController.PlayAmbienceSound(AudioHelper.CrowdKOCheer, 1f);
		}

		timeOflastDeath = Time.time;
		isAlive = false;

		if (offscreenCamera != null)
		{

			//activate the death animation offscreen to indicate the position
			//of the character locally, only spawn the object at the offscreen point -
			//no changes needed
		
			GameObject deathExplosion = gameCharacterScript.ObjectPool.GetObjectForType("DeathExplosion", false);
			// Places the explosion at the offscreen camera's edge point; clearing the reference
			// makes the next spawn look it up again.
			deathExplosion.transform.position = offscreenCamera.ClosestPointAtEdge;
			offscreenCamera = null;
		}
		else
		{
			//secondary camera not found
			Debug.Log("LordeNorPLayer::KillPlayerCharacter(), no offscreen secondary camera found.");
		}


		if (GameController.isOnlineMultiplayer)
		{
			List<string> args = new List<string>();

			// No arguments are needed because UnspawnPlayerCharacter does not read its list.
			MultiplayerController.Instance.UnSpawnWithCustomUnspawn(
				netIdentity,
				CUSTOMSPAWN_PLAYCHARACTER,
				gameCharacter,
				args);
		}



		if (isLocalPlayerForSinglePlayer ||
			GameController.isOnlineMultiplayer && NetworkPlayerID == MultiplayerController.Instance.GetMyParticipantId())
		{
		    inputController.UnRegisterPlayerController();
		}

		//only update score data directly for the local client - remotes will adjust here with the method "RemoteUpdatePlayerPublicGameStats"

		NotifyPlayerGameCharacterListeners();
		gameCharacter.SetActive(false);

		//unregister the camera target after a small delay in camera time
		Invoke("UnregisterPlayerFromCamAfterXSeconds", 0.5f);

		//End of the respawn character method
	}

	/// <summary>
	/// With no recorded attacker the death counts as self-inflicted; otherwise the victim counts a
	/// death from another player and the attacker gets a KO.
	/// </summary>
	public void CheckLastPlayerToHitKO()
	{
		if (gameCharacterScript.lastPlayerToDealMeDamage == null)
		{
			//player simply died of environmental causes or of its own volition.
			AddDeathFromSelf();
		}
		else
		{
			//someone KO'd me, only update this local gamestat if we are the Server...
			//otherwise this value will be incorrect and katie bar the door
			AddDeathFromOtherPlayer();

			//apply the RPC to the remote player only so that it doesn't happen twice
			if (GameController.isOnlineMultiplayer)
			{
				// The KO payload is empty; only the RPC name and the target participant ID matter.
				UnitySerializer rpcSerializer = new UnitySerializer();

				MultiplayerController.Instance.ToParticipantRPC(
					gameCharacterScript.lastPlayerToDealMeDamage.netIdentity,
					gameCharacterScript.lastPlayerToDealMeDamage,
					RPC_ADDKO,
					gameCharacterScript.lastPlayerToDealMeDamage.PlayersGoogleNetworkID,
					rpcSerializer.ByteArray);
			}
			else
			{
				gameCharacterScript.lastPlayerToDealMeDamage.AddKO();
			}
		}
	}

	//called only on the local player instance to unhook the player obect from the 
	//camera following methods in pcam
	public void UnregisterPlayerFromCamAfterXSeconds()
	{
		isAlive = false;
		needsRespawn = true; //used to spawn player prefabs across network update
		gameCamera.RemoveCameraTarget(gameCharacter.transform, 0f);
	}
	#endregion

	#region Network Thread Methoda

	//base class will handle degitizing the data
	//similar to unpacking in ocaml
	public void Threaded_SendAuthClientMessageBehavior(object sender, DoWorkEventArgs e)
	{
		MultiplayerController.Instance.AuthMessageBehavior(
				netIdentity,
				scriptName,
				this.Serialize());

		return;
	}

	#endregion

	#region NetworScript Methods And Custom Spawn Callbacks

	//default condition for a spawned player (blue) - registered as the custom spawn method in Start()
	public GameObject SpawnPlayerCharacter(List<string> args)
	{

		Debug.Log("Remote Spawn Method Called");
		string spawnLocName = args[0];
		gameCharacterPrefabNameNextSpawn = args[1];
		string skinName = args[2];

		// These three slots are read to keep the argument layout but are not used.
		string dontCare1 = args[3];
		string dontCare2 = args[4];
		string dontCare3 = args[5];

		GameObject spawnLocation = GameObject.Find(spawnLocName);
		if (spawnLocation == null)
		{
			Debug.Log("SpawnPlayerCharacter(...)::Oops! Spawn location not found.");
			return null;
		}

		Vector2 lastSpawnPosition = spawnLocation.transform.position;
		SkinName = skinName;

		SpawnLocalPlayerCharacter_PreBakeForGame();

		gameCharacter.SetActive(true);
		gameCharacterScript = gameCharacter.GetComponent<LordeNorGameCharacter>();
		gameCharacterScript.MyPlayer = this;
		gameCharacterScript.PlayerNameIndicator.SetText(UserAccount_NetworkName);
		gameCharacterScript.AbovePlayerInfoCanvas.SetActive(true);
		isAlive = true;
		needsRespawn = false;
		gameCharacterScript.ResetGameCharacter();

		//set the players layer mask (user variant layer for ownership
		SetLayerRecursively(gameCharacter, LayerMask.NameToLayer(PlayerLayerMask));

		//register objects with the PCam camera objects
		gameCharacterScript.AbovePlayerInfoCanvas.transform.SetParent(GameController.CanvasRuntimeAdditions.transform);
		gameCamera.AddCameraTarget(gameCharacter.transform, 1f);

		//notify the observing ui that we have a valid game character for camera references and 
		//that we can use for health, etc...
		NotifyPlayerGameCharacterListeners();

		//only add controller for local player
		if (!GameController.isOnlineMultiplayer && isLocalPlayerForSinglePlayer ||
			GameController.isOnlineMultiplayer && NetworkPlayerID == MultiplayerController.Instance.GetMyParticipantId())
		{
			inputController.RegisterPlayerController(gameCharacter);
			LordeNorNetworkIdentity characterNetId = gameCharacter.GetComponent<LordeNorNetworkIdentity>();

			//the local netidentity must be set here if it has no parent gameobject and needs to both fire and recieve data mutations
			characterNetId.isLocalPlayerAuthority = true;
		}


		//disable the controller but enable the character and make it visable as well during the pregame state
		//only enable control when the game state is in the IN GAME interval
		if (GameController.gameControllerState == GameController.GameControllerState.InGame)
		{
			EnableControl();
		}
		else
		{
			DisableControl();
		}

		//needs to be done after character spawn
		gameCharacterScript.Spawn(lastSpawnPosition);

		//set up the secondary camera
		offscreenCamera = gameCharacter.GetComponentInChildren<LordeNorOffscreenCamera>();


		return gameCharacter;
	}

	/// <summary>
	/// Receiving side of KillPlayerCharacter's custom unspawn: only the owning participant's copy
	/// assigns the KO, and the rest repeats the local death effects.
	/// </summary>
	public void UnspawnPlayerCharacter(List<string> args)
	{

		gameCharacterScript.AbovePlayerInfoCanvas.transform.SetParent(gameCharacterScript.gameObject.transform);
		if (PlayersGoogleNetworkID == MultiplayerController.Instance.GetMyParticipantId())
		{
			CheckLastPlayerToHitKO();
		}

		//play the crowd noise clips
		if (gameCharacterScript.lastPlayerToDealMeDamage == null)
		{
			AudioController.PlayAmbienceSound(AudioHelper.CrowdSelfKO, 1f);
		}
		else
		{
			AudioController.PlayAmbienceSound(AudioHelper.CrowdKOCheer, 1f);
		}

		timeOflastDeath = Time.time;
		isAlive = false;

		if (offscreenCamera != null)
		{

			//activate the death animation offscreen to indicate the position
			//of the character locally, only spawn the object at the offscreen point -
			//no changes needed

			GameObject deathExplosion = gameCharacterScript.ObjectPool.GetObjectForType("DeathExplosion", false);
			deathExplosion.transform.position = offscreenCamera.ClosestPointAtEdge;
			offscreenCamera = null;
		}
		else
		{
			//secondary camera not found
			Debug.Log("LordeNorPLayer::KillPlayerCharacter(), no offscreen secondary camera found.");
		}

		// Only the locally controlled player has an input registration to remove.
		if (isLocalPlayerForSinglePlayer || NetworkPlayerID == MultiplayerController.Instance.GetMyParticipantId())
		{
			inputController.UnRegisterPlayerController();
		}

		//only update score data directly for the local client - remotes will adjust here with the method "RemoteUpdatePlayerPublicGameStats"

		NotifyPlayerGameCharacterListeners();
		gameCharacter.SetActive(false);

		//unregister the camera target after a small delay in camera time
		Invoke("UnregisterPlayerFromCamAfterXSeconds", 0.5f);
	}

	#endregion

	#region uncategorized support methods

	//A recursive game object and child user variant layer assignment method.
	public static void SetLayerRecursively(GameObject go, int layerNumber)
	{
		// GetComponentsInChildren with true includes the root and inactive children, so the whole
		// hierarchy gets the layer.
		foreach (Transform trans in go.GetComponentsInChildren<Transform>(true))
		{
			trans.gameObject.layer = layerNumber;
		}
	}

	#endregion

	#endregion


	#region Buildable Player serialization methods

	/// <summary>
	/// Writes deaths from self, deaths from others, then KOs; Deserialize must read the same order.
	/// </summary>
	public byte[] Serialize()
	{
		cachedSerializer.Clear();
		cachedSerializer.Serialize(GetDeathsFromSelf());
		cachedSerializer.Serialize(GetDeathsFromOtherPlayer());
		cachedSerializer.Serialize(GetNumberOfKOs());

		return cachedSerializer.ByteArray;
	}

	public void Deserialize(byte[] data)
	{
		cachedDeserializer.SetByteArray(data);
		Deserialize(cachedDeserializer);

	}

	public void Deserialize(UnitySerializer serializer)
	{
		int deathsFromSelf = serializer.DeserializeInt();
		int deathsFromOther = serializer.DeserializeInt();
		int kos = serializer.DeserializeInt();
		


		// The arguments are reordered to match RemoteUpdatePlayerPublicGameStats, which takes
		// deaths from others first.
		RemoteUpdatePlayerPublicGameStats(deathsFromOther, deathsFromSelf, kos);
	}

	/// <summary>
	/// Returns the bytes of a new serializer with nothing written to it.
	/// </summary>
	public byte[] CallbackMessageRecieved()
	{
		UnitySerializer serializer = new UnitySerializer();

		return serializer.ByteArray;
	}

	public void HandleCallbackMessageRecieved(byte[] data)
	{
	}

	//used to call rpcs from the network manager - we pass a string of the name, 
	//we have to store that value and rpc method reference into a dictionary with global 
	//visibility of the network manager so that we can index the methods at runtime.
	//a serialized class is sent so that the recieve can properly handle the object state. 
	//This serialized class will always begin with the rpc name.
	public bool InvokeRPC(string methodName, byte[] args)
	{
		bool success = false;
		if (rpcList.ContainsKey(methodName))
		{
			success = true;
			rpcList[methodName].Invoke(args);
		}

		return success;
	}

	/// <summary>
	/// Writes participant ID, layer name, display name, then level; DeserializeInit reads the same
	/// order.
	/// </summary>
	public byte[] SerializeInit()
	{
		UnitySerializer serializer = new UnitySerializer();
		serializer.Serialize(NetworkPlayerID);
		serializer.Serialize(PlayerLayerMask);
		serializer.Serialize(UserAccount_NetworkName);
		serializer.Serialize(UserAccount_Level);
		return serializer.ByteArray;
	}

	//Ratchet Deserialization Method
	public void DeserializeInit(byte[] data)
	{
		UnitySerializer serializer = new UnitySerializer(data);
		DeserializeInit(serializer);
	}

	/// <summary>
	/// Goes through the PlayersGoogleNetworkID property instead of setting the field directly.
	/// </summary>
	public void DeserializeInit(UnitySerializer serializer)
	{
		string id = serializer.DeserializeString();
		PlayerLayerMask = serializer.DeserializeString();

		//there must be a setter and getter for changes to be propagated
		PlayersGoogleNetworkID = id;
		UserAccount_NetworkName = serializer.DeserializeString();
		UserAccount_Level = serializer.DeserializeInt();
	}

	#endregion

}
