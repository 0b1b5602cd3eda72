/// <summary>
/// Told when the local player has left the match before it ended; reason says why.
/// </summary>
public interface OnLeftEarlyListener
{
	void MyPlayerLeftEarlyObserver(string reason);
}
