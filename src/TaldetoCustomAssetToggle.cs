using UnityEngine;

/// <summary>
/// Sits on an option button of a customise screen and holds the asset the button stands for. On
/// the fighter screen champcontrollerInstance is set and OnToggleSkinOption listens to the
/// button's Toggle; the player card screen only reads assetRef.
/// </summary>
public class TaldetoCustomAssetToggle : MonoBehaviour
{
	[HideInInspector]
	public CustomizeChampionsController champcontrollerInstance;
	[HideInInspector]
	public TaldetoCustomAssetWrapper assetRef;

	/// <summary>
	/// Selecting a skin makes it the current choice, switches the OK button between buy and save,
	/// and rebuilds the preview in that skin. It also runs while the skin list is being built.
	/// </summary>
	public void OnToggleSkinOption(bool isOn)
	{
		if (!isOn || champcontrollerInstance == null)
			return;

		AudioController.Play(AudioHelper.SelectItemInList);

		champcontrollerInstance.CurrentSkinSelected = assetRef.PlayFab_ID;
		champcontrollerInstance.lastSelectedAsset = assetRef;

		champcontrollerInstance.UpdateAssetOptionOKPurchaseButton();
		champcontrollerInstance.LoadCharacterPreviewAsync();
	}
}
