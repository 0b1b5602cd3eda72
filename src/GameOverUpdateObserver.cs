/// <summary>
/// Told when the server's game over result has arrived and the account values are updated.
/// </summary>
public interface GameOverUpdateObserver
{
	void OnGameOverUpdateNotification();
}
