/*
 * Tracks network timing between the local device and one remote multiplayer participant. Init
 * starts a coroutine that runs a ping round every seven seconds while both IDs are known and
 * differ. Each round sends four clock requests a quarter second apart, and replies matched by
 * package number fill in lag, clock difference and frame rate. Three seconds after a round starts,
 * unanswered pings are dropped, outlier-filtered averages are computed, observers are notified and
 * the lag is sent to that participant.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;
using GooglePlayGames.BasicApi.Multiplayer;

public class LordeNorParticipant : MonoBehaviour {
	
	public List<NetPing> netSyncList;
	public float AverageClockDiff = -1f;
	public float AverageNetworkLag = -1f;
	public float TimeAtLastPing = 0f;
	private int maxPackageNr;
	public float AverageFPS = -1f;
	
	/// <summary>
	/// At most six pings are kept; AddNetPing trims older entries from the front once this is
	/// reached.
	/// </summary>
	private int MAX_HIST_CAP = 6;
	/// <summary>
	/// Seconds the sync coroutine waits between ping rounds.
	/// </summary>
	private float UPDATE_NETSYNC_DELTATIME = 7f;
	
	public static string METHOD_CLOCK_ASK = "CLOCK_ASK";
	public static string METHOD_CLOCK_RETURN = "CLOCK_RET";
	public static string METHOD_UPDATE_OTHER_PING = "PING_OTHER";
	
	public bool isServer = false;
	public bool isClient = false;
	
	public bool isReadyToAcceptMessages = false;
	public bool isLoadedScene = false;
	
	public string ParticipantID;
	public string DisplayName;
	
	/// <summary>
	/// Last lag this participant reported toward each other node, keyed by that node's ID and
	/// overwritten on each report.
	/// </summary>
	public Dictionary<string,float> pingFromParticipantToOtherNodes;
	
	List<ParticipantNetInfoObserver> netInfoObservers;
	
	public void Awake(){
		netSyncList = new List<NetPing>();
		netInfoObservers = new List<ParticipantNetInfoObserver>();
		pingFromParticipantToOtherNodes = new Dictionary<string, float>();
	}
	
	public void Init(Participant participant){
		ParticipantID = participant.ParticipantId;
		DisplayName = participant.DisplayName; ;
		StartCoroutine(Coroutine_SyncNetworkInformation());
	}
	
	void Destroy(){
		StopCoroutine(Coroutine_SyncNetworkInformation());
	}
	
	public void SendReliableMessage(byte[] message){
	}
	
	/// <summary>
	/// A new observer is notified at once, so it can read the current values without waiting for
	/// the next round.
	/// </summary>
	public void RegisterNetInfoChangeObserver(ParticipantNetInfoObserver observer){
		observer.OnParticipantNetInfoNotification();
		netInfoObservers.Add(observer);
	}
	
	public void UnRegisterNetInfoChangeObserver(ParticipantNetInfoObserver observer){
		if(netInfoObservers.Contains(observer))
			netInfoObservers.Remove(observer);
	}
	
	public void NotifyNetInfoChanges(){
		foreach(ParticipantNetInfoObserver observer in netInfoObservers)
			observer.OnParticipantNetInfoNotification();
	}
	
	IEnumerator Coroutine_SyncNetworkInformation(){
		while(true)
		{
			// Skips the round while either ID is empty or when this object stands for the local
			// participant.
			if(ParticipantID != string.Empty 
				&& MultiplayerController.Instance.GetMyParticipantId() != string.Empty
				&& ParticipantID != MultiplayerController.Instance.GetMyParticipantId())
			{
				Debug.Log("LordeNorParticipant::SynchingNetworkInformation(), Pinging..." + ParticipantID);
				SyncNetworkInformation();
				TimeAtLastPing = Time.time;
			}
			yield return new WaitForSeconds(UPDATE_NETSYNC_DELTATIME);	
		}
	}
	
	/// <summary>
	/// Package numbers come from a counter that only increases, so each reply can be matched to
	/// exactly one ping.
	/// </summary>
	private void AddNetPing(NetPing ping){
		ping.PackageNr = maxPackageNr;
		
		netSyncList.Add(ping);
		
		maxPackageNr++;
		
		//Remove exess
		if(netSyncList.Count >= MAX_HIST_CAP)
			netSyncList.RemoveRange(0, netSyncList.Count - MAX_HIST_CAP); 
		
	}
	
	private void SyncPingResults(){
		//remove those who didnt hit the goal first
		netSyncList.RemoveAll(v => !v.recievedResult);
		
		if(netSyncList.Count > 0)
		{
			///SYNC TIME
			List<NetPing> sortedList = netSyncList.OrderBy(v => v.networkLag).ToList();
			int middleIndex = sortedList.Count/2;
			float median = sortedList.ElementAt(middleIndex).networkLag;
			float avg = netSyncList.Average(v => v.networkLag);
			float sum = netSyncList.Sum( v => (v.networkLag - avg) * (v.networkLag - avg));
			double sd = Math.Sqrt(sum/netSyncList.Count);
			List<NetPing> filteredResultNetSyncList = netSyncList.FindAll(v => sd >= Math.Abs(median - v.networkLag));
			AverageNetworkLag = filteredResultNetSyncList.Average(v => v.networkLag);
			// Clock difference is not filtered: it is the median-lag ping's clockDiff plus that
			// ping's one-way lag.
			AverageClockDiff = sortedList.ElementAt(middleIndex).clockDiff + sortedList.ElementAt(middleIndex).networkLag;
			
			///SYNC FPS
			sortedList = netSyncList.OrderBy(v => v.currentFPS).ToList();
			middleIndex = sortedList.Count/2;
			median = sortedList.ElementAt(middleIndex).currentFPS;
			avg = netSyncList.Average(v => v.currentFPS);
			sum = netSyncList.Sum( v => (v.currentFPS - avg) * (v.currentFPS - avg));
			sd = Math.Sqrt(sum/netSyncList.Count);
			filteredResultNetSyncList = netSyncList.FindAll(v => sd >= Math.Abs(median - v.currentFPS));
			AverageFPS = filteredResultNetSyncList.Average(v => v.currentFPS);
			
			NotifyNetInfoChanges();
			
			UnitySerializer serializer = new UnitySerializer();
			serializer.Serialize(ParticipantID);
			serializer.Serialize(AverageNetworkLag);
			MultiplayerController.Instance.GeneralRCP(MultiplayerController.Instance.GetMyParticipantId() + LordeNorParticipant.METHOD_UPDATE_OTHER_PING,
				serializer.ByteArray, false, ParticipantID);
			
		}
	}
	
	public void SyncNetworkInformation(){
		// The four pings go out over about 0.75 s, which leaves at least 2.25 s for replies before
		// results are computed.
		StartCoroutine(PingThisFromLocal(4));
		Invoke("SyncPingResults", 3f);
	}
	
	IEnumerator PingThisFromLocal(int number){
		for(int i = 0; i < number; i++){
			NetPing ping = new NetPing(Time.time);
			
			AddNetPing(ping);
				
			UnitySerializer serializer = new UnitySerializer();
			// The request carries the local ID and the package number, and the reply echoes that
			// number back.
			serializer.Serialize(MultiplayerController.Instance.GetMyParticipantId());
			serializer.Serialize(ping.PackageNr);
			
			MultiplayerController.Instance.GeneralRCP(LordeNorParticipant.METHOD_CLOCK_ASK, serializer.ByteArray, false, ParticipantID);
			
			yield return new WaitForSeconds(0.25f);
		}
	}
	
	/// <summary>
	/// The reply holds the package number, the remote clock time and the remote FPS. Lag is half
	/// the round trip, so a ping sent at 10.0 and answered at 10.4 gives 0.2. Returns true even
	/// when no ping matches.
	/// </summary>
	public bool MessageRecievedTimeStampReturn(byte[] args){
		float Now = Time.time;
		UnitySerializer serializer = new UnitySerializer(args);
		int packageNr = serializer.DeserializeInt();
		float realTimeTimeSenderSent = serializer.DeserializeFloat();
		float FPS = serializer.DeserializeFloat();
		
		NetPing ping = netSyncList.Find(v => v.PackageNr == packageNr);
		
		if(ping != null){
			ping.clockDiff = ping.TimeSent - realTimeTimeSenderSent;
			ping.networkLag = Math.Abs(Now - ping.TimeSent)/2f;
			ping.currentFPS = FPS;
			ping.recievedResult = true;
		}
		else{
			Debug.Log("LordeNorParticipant::MessageRievedTimeStampReturn(), Ping not found..." + packageNr);
			Debug.Log("...in participant ID..." + DisplayName);
		}
		
		return true;
	}
	
	/// <summary>
	/// The message holds another node's ID and the lag this participant measured to it.
	/// </summary>
	public bool MessageRecievedUpdateOtherParticipantPings(byte[] args){
		UnitySerializer serializer = new UnitySerializer(args);
		string participantID = serializer.DeserializeString();
		float pingVal = serializer.DeserializeFloat();
		
		Debug.Log("Recieved ping update for part " + ParticipantID + " to " + participantID + ": <val> = " + pingVal);
		
		pingFromParticipantToOtherNodes[participantID] = pingVal;
		return true;
	}
}
