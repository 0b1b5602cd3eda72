/// <summary>
/// Told when a player's score or placement changes; it reads the new values from the player.
/// </summary>
public interface PlayerScoreUpdateListener
{
	void NotifyPlayerScoreUpdated();
}
