/// <summary>
/// Told when a fighter's health changes; it reads the new values from the fighter.
/// </summary>
public interface GameCharacterUpdateListener
{
	void NotifyGameCharacterListeners();
}
