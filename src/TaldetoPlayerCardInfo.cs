/*
 * Serializable data for one player card: sprite, default flag, PlayFab catalog ID and item, and a
 * hidden asset wrapper.
 */
using System;
using PlayFab.ClientModels;
using UnityEngine;

[Serializable]
public class TaldetoPlayerCardInfo
{
	public bool IsDefault;

	public Sprite CardSprite;

	public string PlayFab_ItemID;

	public CatalogItem PlayFab_Item;

	[HideInInspector]
	public TaldetoCustomAssetWrapper generalAssetWrapper;
}
