using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sits on a player's name toggle in the character selection pane, beside the Toggle and the
/// LordeNorPlayerUI that shows that player. Turning the toggle on makes that player the one the
/// pane picks a fighter for.
/// </summary>
public class EnhancedPlayerNameToggle : MonoBehaviour
{
	private CharacterSelectionPane pane;

	public void RegisterCharacterSelectionPane(CharacterSelectionPane pane)
	{
		this.pane = pane;

		Toggle toggle = GetComponent<Toggle>();
		// Removed first, so registering again does not call the pane twice.
		toggle.onValueChanged.RemoveListener(OnTogglePlayerChanged);
		toggle.onValueChanged.AddListener(OnTogglePlayerChanged);
	}

	private void OnTogglePlayerChanged(bool isOn)
	{
		if (isOn && pane != null)
		{
			pane.PlayerSelectedForCharacterSelectChanged(GetComponent<LordeNorPlayerUI>().player);
		}
	}
}
