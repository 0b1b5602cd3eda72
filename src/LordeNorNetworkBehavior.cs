/// <summary>
/// A component whose state travels over the network. Its LordeNorNetworkIdentity gathers the
/// behaviours on the same GameObject, and receivers find them again with
/// GetComponent(scriptName), so scriptName must be the class name.
/// </summary>
public interface LordeNorNetworkBehavior
{
	/// <summary>
	/// Setting it should call netIdentity.TrySetIsObjectReady(), so the object becomes ready once
	/// all its behaviours are loaded.
	/// </summary>
	bool isScriptLoaded { get; set; }

	string scriptName { get; }

	/// <summary>
	/// State sent once when the object is spawned on the other devices.
	/// </summary>
	byte[] SerializeInit();
	void DeserializeInit(byte[] data);

	/// <summary>
	/// Applies a state update sent by the owner.
	/// </summary>
	void Deserialize(byte[] data);

	/// <summary>
	/// Reply the receiver sends back after Deserialize; the sender gets it in
	/// HandleCallbackMessageRecieved.
	/// </summary>
	byte[] CallbackMessageRecieved();
	void HandleCallbackMessageRecieved(byte[] data);

	/// <summary>
	/// Runs the named RPC; returns true if this behaviour handles that name.
	/// </summary>
	bool InvokeRPC(string methodName, byte[] args);

	void OnHostMigration();
	void OnHostMigrated();
}
