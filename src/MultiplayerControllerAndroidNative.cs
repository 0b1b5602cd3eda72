/*
 * Connects the base MultiplayerController to Google Play Games real-time multiplayer on Android.
 * SignInAndStartMPGame starts quick or invitation matchmaking once the user account is
 * authenticated, and passes this object as the listener, so the Play Games callbacks below drive
 * the rest. Those callbacks track setup progress, register a participant component for each
 * connected peer, and remove peers with their networked objects when they disconnect, starting
 * host migration if the host is among them. Payloads sent through these methods are compressed
 * with CLZF2, and received ones are decompressed before reaching the base handler. Matchmaking
 * listeners are notified after each change to IsMatchmakingInprogress or WaitingRoomPercent.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using GooglePlayGames;
using GooglePlayGames.BasicApi.Multiplayer;
using GooglePlayGames.OurUtils;
using System.Linq;

public class MultiplayerControllerAndroidNative : MultiplayerController, RealTimeMultiplayerListener {
	
	public MultiplayerControllerAndroidNative() : base() {
	}

	public override void SignInAndStartMPGame(bool usequickplay) 
	{
		Time.timeScale = 1;

		// The percentage is reset and listeners notified before the authentication check, so this
		// happens even when matchmaking does not start.
		WaitingRoomPercent = 0 + "%";
		
		NotifyMatchmakingDataChangedListeners();
		
		// An unauthenticated player gets only a log entry, and IsMatchmakingInprogress stays as it
		// was.
		if (LordeNorUserAccount.Instance.IsAuthenticated()) 
        {
			IsMatchmakingInprogress = true;
			NotifyMatchmakingDataChangedListeners();

			if (usequickplay) 
            {
				StartMatchMaking();
			} else 
            {
				MatchMakeWithInvitationScreen();
			}
		} else {
			Debug.Log("MultiplayerController::SignInAndStartMPGame(), player is not authenticated.");
		}
	}

	protected override void StartMatchMaking() 
	{
		base.StartMatchMaking();
		// Convert.ToUInt32 throws an OverflowException if any of these values is negative.
		PlayGamesPlatform.Instance.RealTime.CreateQuickGame(Convert.ToUInt32(minimumOpponents), Convert.ToUInt32(maximumOpponents), Convert.ToUInt32(gameVariation), this);
	}
	
	protected override void MatchMakeWithInvitationScreen() 
	{
		base.MatchMakeWithInvitationScreen();
		PlayGamesPlatform.Instance.RealTime.CreateWithInvitationScreen(Convert.ToUInt32(minimumOpponents), Convert.ToUInt32(maximumOpponents), Convert.ToUInt32(gameVariation), this);
	}
	
	public override string GetMyParticipantId()
	{
		string myparticipantid = string.Empty;
		// Outside a room GetSelf returns null, so callers get an empty string instead of an id.
		if (PlayGamesPlatform.Instance.RealTime.GetSelf() != null)
		{
			myparticipantid = PlayGamesPlatform.Instance.RealTime.GetSelf().ParticipantId;
		}
		return myparticipantid;
	}
	
	/*
	 * Network i/o
	 * 
	 * Reliable messages for participants that are not ready yet are kept in messageBuffer.
	 */
	
	public override void SendMessageToAll(bool isreliable, byte[] message) {
		// The whole message is compressed once and broadcast to every connected participant,
		// whatever their readiness.
		PlayGamesPlatform.Instance.RealTime.SendMessageToAll(isreliable, CLZF2.Compress(message));
	}

	/// <summary>
	/// Every player from GetAllPlayers needs an entry in networkedParticipants, or the indexer
	/// throws. Unreliable messages to participants that are not ready are dropped; reliable ones
	/// are buffered, once however many are not ready.
	/// </summary>
	public override void SendMessageToAllReady(bool isreliable, byte[] message) 
	{
		// Buffered messages are stored uncompressed, because compression only happens inside
		// SendMessageToParticipant.
		foreach (LordeNorParticipant p in GetAllPlayers().Values) 
		{
			if (networkedParticipants[p.ParticipantID].isReadyToAcceptMessages) 
			{
				SendMessageToParticipant(isreliable, p.ParticipantID, message);
				
			} 
            else if (isreliable && !messageBuffer.Contains(message)) 
            {
				messageBuffer.Add(message);
			}
		}
	}

	public override void CancelMatchmaking() {
		LeaveRoom();
	}

	public override void SendMessageToServer(bool isreliable, byte[] message) {
		// hostParticipant must be set, or this throws before anything is sent.
		PlayGamesPlatform.Instance.RealTime.SendMessage(isreliable, hostParticipant.ParticipantID, CLZF2.Compress(message));
	}

	public override void SendMessageToParticipant(bool isreliable, string participantId, byte[] message) {
		PlayGamesPlatform.Instance.RealTime.SendMessage(isreliable, participantId, CLZF2.Compress(message));
	}

	public override void SendMessageToParticipant(bool isreliable, LordeNorParticipant participantId, byte[] message) {
		PlayGamesPlatform.Instance.RealTime.SendMessage(isreliable, participantId.ParticipantID, CLZF2.Compress(message));
	}


	/// <summary>
	/// The Play Games listener entry point. Senders with no registered participant are logged and
	/// their messages dropped without decompression.
	/// </summary>
	public void OnRealTimeMessageReceived(bool  isReliable, string  senderId, byte[] data) {
		// handle the message
		LordeNorParticipant sender =  GetParticipant(senderId);

		if (sender != null)
		{
			OnRealTimeMessageReceived(isReliable, sender, CLZF2.Decompress(data));
		}
        else
        {
            Debug.Log("MultiplayerControllerAndroidNative. Message recieved from unknown player: " + senderId);
        }
    }

    /*
	 * GOOGLE MP CALLBACKS
	 */
	
    public void OnRoomConnected(bool  success)
     {
	    // called when we get all the messages we've been waiting for
		showingWaitingRoom = false;
		// Matchmaking ends whether the connection succeeded or failed.
		IsMatchmakingInprogress = false;
		NotifyMatchmakingDataChangedListeners();
		if (success) 
		{
		    GameController.isOnlineMultiplayer = true;

			// Peers are registered before InitNetworkedGame so that networkedParticipants already
			// holds their entries when it runs.
			List<Participant> connectedParticipants = PlayGamesPlatform.Instance.RealTime.GetConnectedParticipants();
			AddToParticipantsList(connectedParticipants);			
			InitNetworkedGame();
		} else 
		{
			Debug.Log("Uh-oh. Encountered some error connecting to the room. Leaving Room.");
			// This calls the platform directly, so the local cleanup in this class's LeaveRoom is
			// not run here.
			PlayGamesPlatform.Instance.RealTime.LeaveRoom();
		}
	}
	
	public override void LeaveRoom()            //Player is leaving the room
	{
		// Local state is cleared and listeners notified before the platform is asked to leave.
		// base.LeaveRoom runs last.
		CleanupTasks();
		GameController.isOnlineMultiplayer = false;
		myParticipant = null;
		IsMatchmakingInprogress = false;
		NotifyMatchmakingDataChangedListeners();
        PlayGamesPlatform.Instance.RealTime.LeaveRoom();
		base.LeaveRoom();
	}
	
	public void OnRoomSetupProgress(float percent) 
	{
		// Only the first progress report is shown. Later calls are ignored until OnRoomConnected
		// clears showingWaitingRoom. The cast truncates, so 37.9 becomes "37%".
		if (!showingWaitingRoom)
		{
			// First time seeing this.
			showingWaitingRoom = true;
			// Rooms joined from an invitation start their search here.
			IsMatchmakingInprogress = true;
			
			WaitingRoomPercent = ((int)percent) + "%";

			NotifyMatchmakingDataChangedListeners();
		}
	}
	
	public void OnPeersDisconnected(string[] participantIds) 
	{
		RemoveFromParticipantsList(new List<string>(participantIds));
	}
	
	public void OnPeersConnected(string[] participantIds) 
	{
		// Ids the platform cannot resolve to a Participant are skipped.
		List<Participant> participants = new List<Participant>();
		foreach (string pid in participantIds) 
		{
			Participant p = PlayGamesPlatform.Instance.RealTime.GetParticipant(pid);
			if (p != null) 
			{
				participants.Add(p);
			}
		}
		AddToParticipantsList(participants);
	}
	
	
	public void OnLeftRoom() 
	{
		// Unlike LeaveRoom, this leaves myParticipant and GameController.isOnlineMultiplayer
		// untouched.
		CleanupTasks();
		IsMatchmakingInprogress = false;
		NotifyMatchmakingDataChangedListeners();
		//leftroom, any cleanup code should go here.
	}
	
	public void OnParticipantLeft(Participant participant) {
		Debug.Log("MultiplayerController:OnParticipantLeft  participant left: " + participant.ParticipantId);
		// This path destroys and unregisters only the participant. Its networked objects and
		// rpcList entries are not removed, and no host check is made.
		if (networkedParticipants.ContainsKey(participant.ParticipantId)) 
		{
			UnityEngine.Object.Destroy(networkedParticipants[participant.ParticipantId].gameObject);
			networkedParticipants.Remove(participant.ParticipantId);
		}
	}
	
	private void AddToParticipantsList(List<Participant> gParticipants) 
	{
		foreach (Participant gParticipant in gParticipants) 
		{
			Debug.Log("Player " + gParticipant.ParticipantId + " has beed added.");

			// Ids that are already registered are skipped, so repeated connect callbacks create no
			// second component.
			if (!networkedParticipants.ContainsKey(gParticipant.ParticipantId)) 
			{
				LordeNorParticipant p = new GameObject().AddComponent<LordeNorParticipant>();

				p.Init(gParticipant);
				// The participant object is kept across scene loads.
				UnityEngine.Object.DontDestroyOnLoad(p);

				networkedParticipants.Add(gParticipant.ParticipantId, p);	
						
				// RPC keys join the participant id with the method name, so each participant gets
				// its own clock-return and ping handlers.
				rpcList.Add(gParticipant.ParticipantId + LordeNorParticipant.METHOD_CLOCK_RETURN, new Func<byte[], bool>(p.MessageRecievedTimeStampReturn));
				rpcList.Add(gParticipant.ParticipantId + LordeNorParticipant.METHOD_UPDATE_OTHER_PING, new Func<byte[], bool>(p.MessageRecievedUpdateOtherParticipantPings));
			}
		}
	}
	
	/// <summary>
	/// Every id is removed first, and host migration runs at most once afterwards. For example, if
	/// ids a and b leave and b is the host, both are removed and then one OnHostMigration call
	/// follows.
	/// </summary>
	private void RemoveFromParticipantsList(List<string> gParticipants) 
	{
		bool refindHost = false;
		foreach (string gPartId in gParticipants) 
		{
			Debug.Log("Player " + gPartId + " has left.");

			RemoveNetworkedGameObjectsForParticipant(gPartId);		//remove objects owned by this participant
			
			if (networkedParticipants.ContainsKey(gPartId))
			{
				// An entry can hold a null component, so it is removed from the dictionary without
				// a Destroy call.
				if (networkedParticipants[gPartId] != null)
				{
					UnityEngine.Object.Destroy(networkedParticipants[gPartId].gameObject);
				}
				if (networkedParticipants.ContainsKey(gPartId)) {
					networkedParticipants.Remove(gPartId);
				}
			}

			// With no known host, any departure triggers a new host search.
			if (hostParticipant == null) 
            {
				Debug.Log("MultiplayerController::OnPeersDisconnected(), HostParticipant is null.");
				refindHost = true;
			} 
            else if (gPartId == hostParticipant.ParticipantID) 
            {
				refindHost = true;
			}
		}
		
		if (refindHost) 
		{
			hostParticipant = null;
			isClient = false;
			isServer = false;
			OnHostMigration();
		}
	}
}
