using UnityEngine;

/// <summary>
/// One row of a player's match statistics: a label, this match's count, an optional icon and the
/// average to compare it with.
/// </summary>
public class PlayerPostGameExperienceData
{
	public string Label;
	public int Value;
	public Sprite Icon;
	public float Average;

	public PlayerPostGameExperienceData(string label, int value, Sprite icon, float average)
	{
		Label = label;
		Value = value;
		Icon = icon;
		Average = average;
	}
}
