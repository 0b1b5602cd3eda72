/// <summary>
/// The button a bot presses for a move, and whether it taps or holds it.
/// </summary>
public enum IMapCharacterMoveController
{
	PrimaryTap,
	PrimaryHold,
	DefenseTap,
	DefenseHold,
	AltTap,
	AltHold,
	JumpTap,
	JumpHold
}
