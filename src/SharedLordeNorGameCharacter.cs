using System;
using BehaviorDesigner.Runtime;

[Serializable]
public class SharedLordeNorGameCharacter : SharedVariable<LordeNorGameCharacter>
{
	/// <summary>
	/// Lets a fighter be assigned wherever the shared variable is expected, wrapping it in a new
	/// instance each time.
	/// </summary>
	public static implicit operator SharedLordeNorGameCharacter(LordeNorGameCharacter value) { return new SharedLordeNorGameCharacter { Value = value }; }
}
