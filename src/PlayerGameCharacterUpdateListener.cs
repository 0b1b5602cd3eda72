/// <summary>
/// Told when a player's chosen fighter or skin changes, or the choice is confirmed.
/// </summary>
public interface PlayerGameCharacterUpdateListener
{
	void PlayerGameCharacterListeners();
}
