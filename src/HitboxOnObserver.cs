/// <summary>
/// Told each time a hitbox is switched on or off (its GameObject is activated or deactivated), so
/// the bot influence map can mark where a move's hitbox is out right now.
/// </summary>
public interface HitboxOnObserver
{
	/// <summary>
	/// True when the hitbox has just been switched on, false when it has just been switched off.
	/// </summary>
	void HitboxIsActive(bool IsON);
}
