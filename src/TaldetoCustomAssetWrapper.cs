using PlayFab.ClientModels;

/// <summary>
/// A purchasable custom asset (a fighter skin or a player card) and its state for this player.
/// One instance is shared by the lists and the screens that show it and is changed in place, so
/// it stays a class and is not serialized.
/// </summary>
public class TaldetoCustomAssetWrapper
{
	public static string SKIN = "Skin";
	public static string PLAYERCARD = "PlayerCard";

	public string Name;
	public string PlayFab_ID;
	/// <summary>
	/// SKIN or PLAYERCARD.
	/// </summary>
	public string assetType;
	/// <summary>
	/// Price in credits; ulong.MaxValue means the asset cannot be bought.
	/// </summary>
	public ulong Cost;
	public bool IsUnlocked;
	public bool IsDefault;
	/// <summary>
	/// Set once the price has been read from the store catalog.
	/// </summary>
	public bool IsSynedWithServer;
	/// <summary>
	/// The player's inventory item, once the asset is owned.
	/// </summary>
	public ItemInstance PlayFab_Item;

	public TaldetoCustomAssetWrapper(string name, string playFabId, string assetType, ulong cost, bool isUnlocked, bool isDefault)
	{
		Name = name;
		PlayFab_ID = playFabId;
		this.assetType = assetType;
		Cost = cost;
		IsUnlocked = isUnlocked;
		IsDefault = isDefault;
	}
}
