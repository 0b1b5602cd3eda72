/*
 * Plain data holder of long counters: a general set, then a matching Character-prefixed set.
 */
using UnityEngine;

public class JSON_GameOverCloudScriptResult
{
	public long XP;
	public long Credits;
	public long GamesPlayed;
	public long Eliminations;
	public long SelfDestruct;
	public long BeingEliminated;

	public long CharacterGamesPlayed;
	public long CharacterEliminations;
	public long CharacterSelfDestruct;
	public long CharacterBeingEliminated;
}
