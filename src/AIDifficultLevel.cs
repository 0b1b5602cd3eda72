/// <summary>
/// Bot difficulty. Easy must stay first: it is the default of every field of this type. The names
/// and order are also sent to the game over cloud script, so append new levels at the end.
/// </summary>
public enum AIDifficultLevel
{
	Easy,
	Medium,
	Hard
}
