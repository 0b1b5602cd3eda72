/// <summary>
/// What a move's influence on a grid cell stands for.
/// </summary>
public enum IMapMoveInfluenceType
{
	/// <summary>
	/// The move's hitbox could reach this cell once it comes out.
	/// </summary>
	PotentialHitbox,
	/// <summary>
	/// The fighter's body moves through this cell during the move.
	/// </summary>
	CharacterMove,
	/// <summary>
	/// The move's hitbox is out and covers this cell now.
	/// </summary>
	ActiveHitbox
}
