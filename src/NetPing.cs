/// <summary>
/// One clock and lag probe to another participant. The reply fills in the results in place, so
/// this must stay a class.
/// </summary>
public class NetPing
{
	public int PackageNr;
	/// <summary>
	/// Local Time.time when the probe was sent.
	/// </summary>
	public float TimeSent;
	public float clockDiff;
	/// <summary>
	/// One-way lag in seconds, half the round trip.
	/// </summary>
	public float networkLag;
	/// <summary>
	/// Frame rate the other participant reported in its reply.
	/// </summary>
	public float currentFPS;
	public bool recievedResult;

	public NetPing(float timeSent)
	{
		TimeSent = timeSent;
	}
}
