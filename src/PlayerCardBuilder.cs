/*
 * Keeps one persistent instance that matches PlayFab catalog and inventory items to the cards
 * listed in PlayerCardSettings by PlayFab_ItemID. On a sign-in notice it requests the catalog only
 * when the player is authenticated. The success callback creates or refreshes each card's
 * TaldetoCustomAssetWrapper with its credit price and then sets IsCatalogSyncd. Purchases are sent
 * at the wrapper's cost. A successful purchase unlocks the card and lowers the player's credits.
 * Lookups by id return sprites with fallbacks, and the chosen card is kept in memory and, when
 * signed in, in the player's data.
 */
using UnityEngine;
using System.Collections.Generic;

using PlayFab;
using PlayFab.ClientModels;

public class PlayerCardBuilder : MonoBehaviour, SignInObserver
{
    public PlayerCardSettings ScriptRef;
    public TaldetoPlayerCardInfo preference;
    public GameObject CardContainerPrefab;
    public Sprite CardNotFoundSprite;

    public bool IsCatalogSyncd = false;

    public static PlayerCardBuilder instance;

    // Use this for initialization
    void Awake()
    {
        // The first instance becomes the singleton, registers for sign-in notices and survives
        // scene loads. Any later copy destroys its own GameObject, so only one listener stays
        // registered.
        if (!instance)
        {
            instance = this;
            LordeNorUserAccount.Instance.RegisterSignInListener(this, true);
            DontDestroyOnLoad(gameObject);
        }
        else
            Destroy(gameObject);
    }

    public void SyncPlayerCardCatalog()
    {
        // set up the request
        GetCatalogItemsRequest ShopRequest = new GetCatalogItemsRequest
        {
            CatalogVersion = ScriptRef.PLAYFAB_CATELOGVERSION // cards V1
        };
        // get the catalog items
        PlayFabClientAPI.GetCatalogItems(ShopRequest, SyncPlayerCardCatalogSuccessfullCallback, SyncPlayerCardCatalogFailureCallback);
    }

    public void SyncPlayerCardCatalogSuccessfullCallback(GetCatalogItemsResult result)
    {
        List<CatalogItem> CatalogItemsList = result.Catalog;
        foreach (var item in CatalogItemsList)
        {
            // Catalog items with no matching card are only logged.
            TaldetoPlayerCardInfo card = ScriptRef.cardInfos.Find(v => v.PlayFab_ItemID == item.ItemId);

            // sync the catalog results into our game player cards
            if (card != null)
            {
                card.PlayFab_Item = item;
                // If the item has no price in the credit currency, its cost stays zero.
                uint itemCost = 0;
                if (item.VirtualCurrencyPrices.ContainsKey(LordeNorUserAccount.PLAYFAB_CURRENCY_CREDIT))
                    itemCost = item.VirtualCurrencyPrices[LordeNorUserAccount.PLAYFAB_CURRENCY_CREDIT];

                TaldetoCustomAssetWrapper wrapper = card.generalAssetWrapper;
                // A wrapper is built only once. Later syncs change only Cost, so IsUnlocked set by
                // inventory sync is kept.
                if (wrapper == null)
                {
                    wrapper = new TaldetoCustomAssetWrapper(item.DisplayName, item.ItemId, TaldetoCustomAssetWrapper.PLAYERCARD, itemCost, card.IsDefault, card.IsDefault);
                    card.generalAssetWrapper = wrapper;
                }
                else
                {
                    wrapper.Cost = itemCost;
                }
            }
            else
                Debug.Log("[PlayerCardBuilder] Could not find asset for store item: " + item.ItemId);
        }
        // This flag is set only after the whole catalog has been processed. A failed sync sets it
        // back to false.
        IsCatalogSyncd = true;
    }
    public void SyncPlayerCardCatalogFailureCallback(PlayFabError error)
    {
        Debug.Log("[PlayerCardBuilder] Catalog sync failed.");
        Debug.Log(error.GenerateErrorReport());
        IsCatalogSyncd = false;
    }

    public GameObject InstantiatePlayerCard(string cardName)
    {
        // look up character name from game data
        TaldetoPlayerCardInfo asset = ScriptRef.cardInfos.Find(x => x.PlayFab_ItemID == cardName);

        Sprite sprite;
        if (asset == null)
        {
            Debug.Log("CharacterBuilder, Instantiate(), no character found with name: " + cardName + ", using default");
            // An unknown name falls back to the first card flagged IsDefault.
            sprite = ScriptRef.cardInfos.Find(x => x.IsDefault == true).CardSprite;
        }
        else
        {
            sprite = asset.CardSprite;
        }

        // instantiate a card container
        GameObject cardContainerObject = Instantiate(CardContainerPrefab);
        // The container prefab needs an Image component on its root object.
        cardContainerObject.GetComponent<UnityEngine.UI.Image>().sprite = sprite;

        return cardContainerObject;
    }

    // this function creates wrapper objects off all the cards information prepped for the menus and server catalog
    public List<TaldetoCustomAssetWrapper> GetPlayerCardWrappers()
    {
        // read from generic asset wrappers
        List<TaldetoCustomAssetWrapper> wrappers = new List<TaldetoCustomAssetWrapper>();

        // One entry per card in list order; a card never synced (signed out) has no wrapper yet
        // and is left out.
        foreach (var card in ScriptRef.cardInfos)
        {
            if (card.generalAssetWrapper != null)
                wrappers.Add(card.generalAssetWrapper);
        }
        return wrappers;
    }

    // find the prefab, and return the sprite
    public Sprite GetPlayerCardSprite(string name)
    {
        // Unlike InstantiatePlayerCard, an unknown name gives CardNotFoundSprite here and not the
        // default card's sprite.
        Sprite sprite = null;
        TaldetoPlayerCardInfo asset = ScriptRef.cardInfos.Find(v => v.PlayFab_ItemID == name);
        if (asset != null)
        {
            sprite = asset.CardSprite;
        }
        else
        {
            sprite = CardNotFoundSprite;
        }

        return sprite;
    }

    public void SavePreferences(string playerCardName)
    {
        TaldetoPlayerCardInfo asset = ScriptRef.cardInfos.Find(v => v.PlayFab_ItemID == playerCardName);
        if (asset != null)
        {
            // The preference changes in memory even when the player is signed out. The user-data
            // entry is stored under the PLAYERCARD key.
            preference = asset;

            // A signed-in player's choice is also kept in the PlayFab user data.
            Dictionary<string, string> cardData = new Dictionary<string, string>();          
            cardData[TaldetoCustomAssetWrapper.PLAYERCARD] = playerCardName;
            if (LordeNorUserAccount.Instance.IsAuthenticated())
            {
                LordeNorUserAccount.Instance.UpdatePlayerData(cardData);
            }
        }
        else
        {
            Debug.Log("PlayerCardBuilder::SavePreferences(), unable to save to persistant storage. Player card not found.");
        }
    }

    public void LoadPreferencesFromFirebase(string playerCardName)
    {
        // This sets only the in-memory preference. An unknown name leaves the previous preference
        // unchanged.
        TaldetoPlayerCardInfo asset = ScriptRef.cardInfos.Find(v => v.PlayFab_ItemID == playerCardName);
        if (asset != null)
        {
            preference = asset;
        }
    }

    /// <summary>
    /// An owned card (an item of the player's inventory) is unlocked; false if the item is no card.
    /// </summary>
    public bool SyncPlayerCardInventory(ItemInstance item)
    {
        TaldetoPlayerCardInfo card = ScriptRef.cardInfos.Find(v => v.PlayFab_ItemID == item.ItemId);
        if (card == null)
        {
            return false;
        }
        // If the inventory arrives before the catalog, the wrapper is built from the item's
        // UnitPrice. Either way, the card ends up unlocked and holds the item instance.
        if (card.generalAssetWrapper == null)
        {
            card.generalAssetWrapper = new TaldetoCustomAssetWrapper(item.DisplayName, item.ItemId, TaldetoCustomAssetWrapper.PLAYERCARD, item.UnitPrice, true, card.IsDefault);
        }
        card.generalAssetWrapper.IsUnlocked = true;
        card.generalAssetWrapper.PlayFab_Item = item;
        return true;
    }

    public void TryPurchaseAsset(TaldetoCustomAssetWrapper asset)
    {
        string assetType = asset.assetType;
        string id = asset.PlayFab_ID;

        TaldetoPlayerCardInfo card = ScriptRef.cardInfos.Find(v => v.PlayFab_ItemID == asset.PlayFab_ID);
        if (card == null)
        {
            Debug.Log("CharacterCardBuilder::TryPurchaseAsset(), game card not found for " + asset.Name);
            return;
        }

        // The price is the wrapper's Cost, so the card must already have a wrapper from a catalog
        // or inventory sync.
        PlayFabClientAPI.PurchaseItem(new PurchaseItemRequest()
        {
            ItemId = card.PlayFab_ItemID,
            Price = System.Convert.ToInt32(card.generalAssetWrapper.Cost),
            VirtualCurrency = LordeNorUserAccount.PLAYFAB_CURRENCY_CREDIT
        }, PurchaseItemSuccessfullCallback, PurchaseItemFailureCallback);
    }

    public void PurchaseItemSuccessfullCallback(PurchaseItemResult result)
    {
        // Every item returned is unlocked, and its UnitPrice is deducted from the player's credits
        // once per item.
        foreach (var item in result.Items)
        {
            SyncPlayerCardInventory(item);
            LordeNorUserAccount.Instance.DecreasePlayerCreditValue(item.UnitPrice);
        }
    }
    public void PurchaseItemFailureCallback(PlayFabError error)
    {
        Debug.Log("[PlayerCardBuilder] Purchase failed.");
        Debug.Log(error.GenerateErrorReport());
    }

    public void OnNotifyUserSignIn()
    {
        // The catalog is fetched only for an authenticated player.
        if (LordeNorUserAccount.Instance.IsAuthenticated())
        {
            SyncPlayerCardCatalog();
        }
    }
}
