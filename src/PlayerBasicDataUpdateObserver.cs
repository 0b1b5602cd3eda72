/// <summary>
/// Told when the player's credits, experience or level change; it reads the new values from the
/// account.
/// </summary>
public interface PlayerBasicDataUpdateObserver
{
	void OnPlayerBasicDataNotification();
}
