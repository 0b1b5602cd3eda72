/*
 * Moves a platform back and forth horizontally and keeps clients in step with the server. Offline
 * or on the server, Update sets the position directly from Time.time. On the server, FixedUpdate
 * sends that position to clients at a fixed rate. Clients take each received position in
 * Deserialize as the new target, keep the previous one, and Update blends between the two. Host
 * migration disables the component until it is over.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class LordeNorWalkableMover : MonoBehaviour, LordeNorNetworkBehavior
{
	public float minX = 2;
	public float maxX = 3;
	public float minY = 2;
	public float maxY = 3;
	
	/// <summary>
	/// The newest position: computed here on the server, or last received on a client.
	/// </summary>
	Vector2 positionOfObj;
	/// <summary>
	/// On a client, the position before the newest update, and the start point of the blend.
	/// </summary>
	Vector2 lastPositionOfObj;

	/// <summary>
	/// Frames since the last update arrived; Deserialize resets it to 0.
	/// </summary>
	int numOfUpdatesInterpolated = 0;

	//[Network] Objects
	int internalNetworkID;

	public int networkID
	{
		get
		{
			return internalNetworkID;
		}

		set
		{
			internalNetworkID = value;
		}
	}

	LordeNorNetworkIdentity internalNetIdentity;

	public LordeNorNetworkIdentity netIdentity
	{
		get
		{
			return internalNetIdentity;
		}

		set
		{
			internalNetIdentity = value;
		}
	}

	public string scriptName
	{
		get
		{
			return GetType().Name;
		}
	}

	bool internalIsScriptLoaded;

	public bool isScriptLoaded
	{
		get
		{
			return internalIsScriptLoaded;
		}

		set
		{
			internalIsScriptLoaded = true;
			netIdentity.TrySetIsObjectReady();
		}
	}

	Dictionary<string, Func<byte[], bool>> rpcList;
	
	/// <summary>
	/// Disabling stops both Update and FixedUpdate, so the platform neither moves nor sends until
	/// OnHostMigrated.
	/// </summary>
	public void OnHostMigration()
	{
		enabled = false;
	}

	public void OnHostMigrated()
	{
		enabled = true;
	}

	void Awake()
	{
		netIdentity = GetComponent<LordeNorNetworkIdentity>();
		rpcList = new Dictionary<string, Func<byte[], bool>>();
		// With 15 per second each interval is 1/15, about 0.067 s.
		clientFixedDeltaTime = 1f / clientFixedUpdatesPerSecond;
		serverFixedDeltaTime = 1f / serverFixedUpdatesPerSecond;
		numOfUpdatesInterpolated = 0;
	}

	void Start () 
	{
		// Setting this also asks the network identity to check whether the object is ready.
		isScriptLoaded = true;
		
		// These overwrite the inspector bounds: x runs from the start point to 12 units right, and
		// y stays at the start height.
		minX = transform.position.x;
		maxX = transform.position.x + 12;
		minY = transform.position.y;
		maxY = transform.position.y;

		positionOfObj = transform.position;
		lastPositionOfObj = transform.position;
	}

	float delta;

	float clientFixedDeltaTime;
	float serverFixedDeltaTime;
	int clientFixedUpdatesPerSecond = 15;
	int serverFixedUpdatesPerSecond = 15;

	void Update()
	{
		if (!GameController.isOnlineMultiplayer || MultiplayerController.Instance.isServer)
		{
			// PingPong(Time.time * 2, 12) climbs from 0 to 12 at 2 units per second, then falls
			// back; at t = 7 it gives 12 - (14 - 12) = 10, so x = minX + 10.
			positionOfObj = new Vector3(Mathf.PingPong(Time.time * 2, maxX - minX) + minX, maxY, transform.position.z);
			lastPositionOfObj = positionOfObj;
			transform.position = new Vector3(positionOfObj.x, positionOfObj.y, transform.position.z);
		}
		else
		{
			// The factor reaches 1 one server interval after an update arrives; Lerp clamps it, so
			// the platform then holds the last received position until the next update arrives.
			Vector2 interpolated = Vector2.Lerp(lastPositionOfObj, positionOfObj, numOfUpdatesInterpolated * Time.deltaTime / serverFixedDeltaTime);
			transform.position = new Vector3(interpolated.x, interpolated.y, transform.position.z);
			// At 60 fps each frame adds 1/60 ÷ 1/15 = 0.25 to the factor, so the blend reaches the
			// target after 4 frames.
			numOfUpdatesInterpolated++;
		}
	}

	/// <summary>
	/// Fixed update that lets the server send the position to the clients at a predetermined interval (defined as serverFixedDeltaTime)
	/// </summary>
	void FixedUpdate()
	{
		if (MultiplayerController.Instance.isServer)
		{ 
			delta += Time.deltaTime;

			// The loop catches up after long frames: with delta at 0.15 it sends twice and keeps
			// about 0.017 for later.
			while (delta > serverFixedDeltaTime)
			{ 
				MultiplayerController.Instance.AuthMessageBehavior(netIdentity, scriptName, Serialize());
				delta -= serverFixedDeltaTime;
			}
		}
	}
	
	#region ByteSerialization
	/// <summary>
	/// Only the 2D position is sent; each receiver keeps its own z.
	/// </summary>
	public byte[] Serialize()
	{
		UnitySerializer s = new UnitySerializer();

		s.Serialize(positionOfObj);

		return s.ByteArray;
	}

	public byte[] SerializeInit()
	{
		UnitySerializer s = new UnitySerializer();

		s.Serialize(positionOfObj);

		return s.ByteArray;
	}

	public void Deserialize(byte[] data)
	{
		UnitySerializer serializer = new UnitySerializer(data);
		this.Deserialize(serializer);
	}

	public void Deserialize(UnitySerializer serializer)
	{
		// The old target becomes the blend's start, so motion continues from the last target
		// rather than from where the platform currently is.
		lastPositionOfObj = positionOfObj;
		positionOfObj = serializer.DeserializeVector2();
		numOfUpdatesInterpolated = 0;
	}

	public void DeserializeInit(byte[] data)
	{
		UnitySerializer serializer = new UnitySerializer(data);
		this.DeserializeInit(serializer);
	}

	/// <summary>
	/// The first state snaps the platform and both stored positions to the received point, so there
	/// is no blend from the spawn point.
	/// </summary>
	public void DeserializeInit(UnitySerializer serializer)
	{
		Vector2 positionReceived = serializer.DeserializeVector2();

		positionOfObj = positionReceived;
		lastPositionOfObj = positionReceived;
		transform.position = new Vector3(positionReceived.x, positionReceived.y, transform.position.z);
	}

	public byte[] CallbackMessageRecieved()
	{
		UnitySerializer s = new UnitySerializer();
		return s.ByteArray;
	}

	public void HandleCallbackMessageRecieved(byte[] data)
	{
		UnitySerializer deserializer = new UnitySerializer(data);
	}

	#endregion

	/// <summary>
	/// The result only tells whether the name is registered; the value the handler returns is
	/// discarded.
	/// </summary>
	public bool InvokeRPC(string methodName, byte[] args)
	{
		bool hasMethod = false;

		if(rpcList.ContainsKey(methodName))
		{
			hasMethod = true;
			rpcList[methodName].Invoke(args); 
		}

		return hasMethod;
	}
}
