using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One fighter entry of a fighter list, beside its Toggle. The character selection pane sets
/// masterPane and listens with OnToggleCharacterChanged; the customise screen leaves masterPane
/// null and handles the toggle itself.
/// </summary>
public class EnhancedCharacterSelectCell : MonoBehaviour
{
	public Image CharacterIcon;
	public GameObject LockedIndicator;
	public Text CostText;

	[HideInInspector]
	public CharacterSelectionPane masterPane;
	[HideInInspector]
	public MoveListWidget moveListDisplay;

	private EnhancedGeneralScrollerData data;

	public void SetData(EnhancedGeneralScrollerData data)
	{
		this.data = data;

		if (CharacterIcon != null)
			CharacterIcon.sprite = data.Icon;

		if (LockedIndicator != null)
			LockedIndicator.SetActive(data.IsLocked);

		// The price only matters while the fighter is locked.
		if (CostText != null)
		{
			CostText.text = data.Cost.ToString();
			CostText.gameObject.SetActive(data.IsLocked);
		}
	}

	/// <summary>
	/// Toggle listener. Turning on an unlocked fighter gives it to the player chosen on the pane
	/// and shows its moves. The fighter is keyed by its CharacterName, the same key the pane uses
	/// to find the toggle again.
	/// </summary>
	public void OnToggleCharacterChanged(bool isOn)
	{
		if (!isOn || data == null || data.IsLocked)
			return;

		AudioController.Play(AudioHelper.BaseSelectButton);

		if (masterPane != null && masterPane.playerSelectedForCharacterSelection != null)
		{
			masterPane.playerSelectedForCharacterSelection.ChangeCharacter(data.ID);
		}

		if (moveListDisplay != null)
		{
			moveListDisplay.ChangeCharacterDisplay(data.ID);
		}
	}
}
