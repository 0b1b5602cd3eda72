// Stand-in for PlayFab's server: the title's data (read from TitleData.json beside the assembly) and the
// stored player accounts (a JSON file in the data folder, so a later run sees the same profiles).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace PlayFab.StandIn
{
    internal sealed class StandInTitle
    {
        public string TitleId;
        // The catalog used when a request names none.
        public string PrimaryCatalog;
        public Dictionary<string, string> TitleData = new Dictionary<string, string>();
        // Currency given to a new account.
        public Dictionary<string, int> InitialVirtualCurrency = new Dictionary<string, int>();
        // Character tokens (catalog "Characters") every account gets as characters at login.
        public List<string> StarterCharacters = new List<string>();
        public Dictionary<string, List<StandInCatalogItem>> Catalogs = new Dictionary<string, List<StandInCatalogItem>>();

        private static StandInTitle loaded;

        internal static StandInTitle Get()
        {
            if (loaded == null)
            {
                string path = Path.Combine(Path.GetDirectoryName(typeof(StandInTitle).Assembly.Location), "PlayFab", "TitleData.json");
                loaded = JsonConvert.DeserializeObject<StandInTitle>(File.ReadAllText(path));
            }
            return loaded;
        }

        internal StandInCatalogItem FindItem(string catalogVersion, string itemId)
        {
            List<StandInCatalogItem> catalog;
            if (!Catalogs.TryGetValue(catalogVersion ?? PrimaryCatalog, out catalog))
            {
                return null;
            }
            return catalog.Find(i => i.ItemId == itemId);
        }
    }

    internal sealed class StandInCatalogItem
    {
        public string ItemId;
        public string ItemClass;
        public string DisplayName;
        public Dictionary<string, uint> VirtualCurrencyPrices = new Dictionary<string, uint>();
        // A character token: GrantCharacterToUser turns it into a character.
        public bool CanBecomeCharacter;
        // A currency bundle: bought, it adds these amounts and is not kept in the inventory.
        public Dictionary<string, int> BundledVirtualCurrencies = new Dictionary<string, int>();
    }

    internal sealed class StandInAccounts
    {
        // Keyed by the login: "Google:<server auth code>", "AndroidDevice:<device id>", "GameCenter:<player id>".
        public Dictionary<string, StandInAccount> Accounts = new Dictionary<string, StandInAccount>();

        // The folder is env LORDENOR_PLAYFAB_DATA, else the game's data folder (env LORDENOR_DATA).
        private static string FilePath()
        {
            string folder = Environment.GetEnvironmentVariable("LORDENOR_PLAYFAB_DATA");
            if (string.IsNullOrEmpty(folder))
            {
                folder = Application.persistentDataPath;
            }
            return Path.Combine(folder, "playfab_accounts.json");
        }

        // Read on every call, so a changed data folder or an edited file is seen at once.
        internal static StandInAccounts Load()
        {
            string path = FilePath();
            if (!File.Exists(path))
            {
                return new StandInAccounts();
            }
            return JsonConvert.DeserializeObject<StandInAccounts>(File.ReadAllText(path));
        }

        internal void Save()
        {
            string path = FilePath();
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(this, Formatting.Indented));
        }
    }

    internal sealed class StandInAccount
    {
        public string PlayFabId;
        public Dictionary<string, int> VirtualCurrency = new Dictionary<string, int>();
        public List<StandInItem> Inventory = new List<StandInItem>();
        public List<StandInCharacter> Characters = new List<StandInCharacter>();
        public Dictionary<string, string> UserData = new Dictionary<string, string>();
        public Dictionary<string, string> ReadOnlyData = new Dictionary<string, string>();
        public Dictionary<string, int> Statistics = new Dictionary<string, int>();
    }

    internal sealed class StandInCharacter
    {
        public string CharacterId;
        public string CharacterName;
        public string CharacterType;
        public List<StandInItem> Inventory = new List<StandInItem>();
        public Dictionary<string, string> Data = new Dictionary<string, string>();
        public Dictionary<string, int> Statistics = new Dictionary<string, int>();
    }

    internal sealed class StandInItem
    {
        public string ItemInstanceId;
        public string ItemId;
        public string ItemClass;
        public string DisplayName;
        public string CatalogVersion;
        public uint UnitPrice;
    }
}
