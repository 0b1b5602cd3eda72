/// <summary>
/// Told when a fighter's info changes, for example when it is unlocked.
/// </summary>
public interface CharacterInfoUpdated
{
	void CharacterInfoUpdated();
}
