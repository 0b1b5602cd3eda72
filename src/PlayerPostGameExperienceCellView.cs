using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows one PlayerPostGameExperienceData row. Every display field is optional; an unassigned one
/// is skipped, and the icon is hidden when the row has none.
/// </summary>
public class PlayerPostGameExperienceCellView : EnhancedScrollerCellView
{
	public Text LabelText;
	public Text ValueText;
	public Text AverageText;
	public Image IconImage;

	public void SetData(PlayerPostGameExperienceData data)
	{
		if (LabelText != null)
			LabelText.text = data.Label;

		if (ValueText != null)
			ValueText.text = data.Value.ToString();

		if (AverageText != null)
			AverageText.text = data.Average.ToString("0.##");

		if (IconImage != null)
		{
			IconImage.sprite = data.Icon;
			IconImage.gameObject.SetActive(data.Icon != null);
		}
	}
}
