/// <summary>
/// The direction a bot presses with a move. Forward and Backward are relative to the way the
/// fighter faces; Neutral presses no direction.
/// </summary>
public enum IMapCharacterMoveDPadDirectional
{
	Neutral,
	Up,
	Down,
	Forward,
	Backward
}
