// Stand-in for PlayFab's client SDK (PlayFab.ClientModels): catalogs, purchases and inventory items.
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    public class GetCatalogItemsRequest
    {
        // Null means the title's primary catalog.
        public string CatalogVersion;
    }

    public class GetCatalogItemsResult
    {
        public List<CatalogItem> Catalog;
    }

    public class CatalogItem
    {
        public string ItemId;
        public string DisplayName;
        public Dictionary<string, uint> VirtualCurrencyPrices;
    }

    public class PurchaseItemRequest
    {
        // Null means the title's primary catalog.
        public string CatalogVersion;
        // Null or empty buys for the player; otherwise the item goes to this character.
        public string CharacterId;
        public string ItemId;
        public int Price;
        public string VirtualCurrency;
    }

    public class PurchaseItemResult
    {
        public List<ItemInstance> Items;
    }

    public class ItemInstance
    {
        public string ItemId;
        public string ItemClass;
        public string DisplayName;
        public uint UnitPrice;
    }
}
