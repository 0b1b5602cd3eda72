// Stand-in for PlayFab's server: the work behind each PlayFabClientAPI call, on the title data and the
// stored accounts. A refused request throws PlayFabStandInException, which the client turns into a
// PlayFabError.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;

namespace PlayFab.StandIn
{
    internal sealed class PlayFabStandInException : Exception
    {
        public PlayFabStandInException(string message) : base(message)
        {
        }
    }

    internal static class PlayFabStandInServer
    {
        internal static LoginResult Login(string kind, string id, string titleId, bool createAccount, out string accountKey)
        {
            StandInTitle title = StandInTitle.Get();
            if (titleId != title.TitleId)
            {
                throw new PlayFabStandInException("Invalid title id: " + titleId);
            }
            if (string.IsNullOrWhiteSpace(id))
            {
                throw new PlayFabStandInException("Invalid " + kind + " login id");
            }

            accountKey = kind + ":" + id;
            StandInAccounts accounts = StandInAccounts.Load();
            StandInAccount account;
            bool created = false;
            if (!accounts.Accounts.TryGetValue(accountKey, out account))
            {
                if (!createAccount)
                {
                    throw new PlayFabStandInException("User not found");
                }
                account = new StandInAccount { PlayFabId = NewId() };
                foreach (KeyValuePair<string, int> currency in title.InitialVirtualCurrency)
                {
                    account.VirtualCurrency[currency.Key] = currency.Value;
                }
                accounts.Accounts[accountKey] = account;
                accounts.Save();
                created = true;
            }

            // Only NewlyCreated and SessionTicket are filled here, unlike PlayFab, whose login
            // result also carries the PlayFabId, the entity token and the settings for the player
            // info that was asked for.
            return new LoginResult { NewlyCreated = created, SessionTicket = account.PlayFabId + "-" + NewId() };
        }

        internal static ExecuteCloudScriptResult ExecuteCloudScript(string accountKey, ExecuteCloudScriptRequest request)
        {
            StandInAccounts accounts = StandInAccounts.Load();
            StandInAccount account = Account(accounts, accountKey);
            JObject args = request.FunctionParameter == null ? new JObject() : JObject.FromObject(request.FunctionParameter);
            try
            {
                JToken functionResult = PlayFabStandInCloudScript.Run(account, request.FunctionName, args);
                accounts.Save();
                return new ExecuteCloudScriptResult { FunctionResult = functionResult };
            }
            catch (PlayFabStandInScriptException e)
            {
                // A failed script changes nothing; its error comes back inside the result.
                return new ExecuteCloudScriptResult
                {
                    Error = new ScriptExecutionError { Message = e.Message, StackTrace = "at " + request.FunctionName }
                };
            }
        }

        internal static GetPlayerCombinedInfoResult GetPlayerCombinedInfo(string accountKey, GetPlayerCombinedInfoRequest request)
        {
            StandInAccount account = Account(StandInAccounts.Load(), accountKey);
            GetPlayerCombinedInfoRequestParams ask = request.InfoRequestParameters ?? new GetPlayerCombinedInfoRequestParams();
            GetPlayerCombinedInfoResultPayload payload = new GetPlayerCombinedInfoResultPayload();

            if (ask.GetUserVirtualCurrency)
            {
                payload.UserVirtualCurrency = new Dictionary<string, int>(account.VirtualCurrency);
            }
            if (ask.GetUserInventory)
            {
                payload.UserInventory = account.Inventory.Select(ToClient).ToList();
            }
            if (ask.GetUserAccountInfo)
            {
                // An empty UserAccountInfo is returned here, unlike PlayFab, which fills in the
                // PlayFabId, creation time and linked login details.
                payload.AccountInfo = new UserAccountInfo();
            }
            if (ask.GetUserData)
            {
                payload.UserData = ToRecords(account.UserData);
            }
            if (ask.GetUserReadOnlyData)
            {
                payload.UserReadOnlyData = ToRecords(account.ReadOnlyData);
            }
            if (ask.GetCharacterInventories)
            {
                payload.CharacterInventories = account.Characters
                    .Select(c => new CharacterInventory { CharacterId = c.CharacterId, Inventory = c.Inventory.Select(ToClient).ToList() })
                    .ToList();
            }
            if (ask.GetCharacterList)
            {
                payload.CharacterList = account.Characters
                    .Select(c => new CharacterResult { CharacterId = c.CharacterId, CharacterName = c.CharacterName })
                    .ToList();
            }
            if (ask.GetPlayerStatistics)
            {
                payload.PlayerStatistics = account.Statistics
                    .Select(s => new StatisticValue { StatisticName = s.Key, Value = s.Value })
                    .ToList();
            }
            if (ask.GetTitleData)
            {
                payload.TitleData = new Dictionary<string, string>(StandInTitle.Get().TitleData);
            }

            return new GetPlayerCombinedInfoResult { InfoResultPayload = payload };
        }

        // Checks the item, the price and the balance, then takes the price and grants the item to the
        // player or to the character. A currency bundle adds its currency instead of being kept.
        internal static PurchaseItemResult PurchaseItem(string accountKey, PurchaseItemRequest request)
        {
            StandInTitle title = StandInTitle.Get();
            StandInAccounts accounts = StandInAccounts.Load();
            StandInAccount account = Account(accounts, accountKey);
            string catalogVersion = request.CatalogVersion ?? title.PrimaryCatalog;

            StandInCatalogItem item = title.FindItem(catalogVersion, request.ItemId);
            if (item == null)
            {
                throw new PlayFabStandInException("Item " + request.ItemId + " not found in catalog " + catalogVersion);
            }
            uint price;
            if (request.VirtualCurrency == null || !item.VirtualCurrencyPrices.TryGetValue(request.VirtualCurrency, out price))
            {
                throw new PlayFabStandInException("Item " + request.ItemId + " cannot be bought with " + request.VirtualCurrency);
            }
            if (request.Price != price)
            {
                throw new PlayFabStandInException("Wrong price for " + request.ItemId + ": it costs " + price + " " + request.VirtualCurrency + ", " + request.Price + " given");
            }
            List<StandInItem> inventory = string.IsNullOrEmpty(request.CharacterId) ? account.Inventory : Character(account, request.CharacterId).Inventory;
            int balance;
            account.VirtualCurrency.TryGetValue(request.VirtualCurrency, out balance);
            if (balance < price)
            {
                throw new PlayFabStandInException("Insufficient funds: " + request.ItemId + " costs " + price + " " + request.VirtualCurrency + ", the balance is " + balance);
            }

            account.VirtualCurrency[request.VirtualCurrency] = balance - (int)price;
            StandInItem bought = new StandInItem
            {
                ItemInstanceId = NewId(),
                ItemId = item.ItemId,
                ItemClass = item.ItemClass,
                DisplayName = item.DisplayName,
                CatalogVersion = catalogVersion,
                UnitPrice = price
            };
            if (item.BundledVirtualCurrencies.Count > 0)
            {
                foreach (KeyValuePair<string, int> currency in item.BundledVirtualCurrencies)
                {
                    int held;
                    account.VirtualCurrency.TryGetValue(currency.Key, out held);
                    account.VirtualCurrency[currency.Key] = held + currency.Value;
                }
            }
            else
            {
                inventory.Add(bought);
            }
            accounts.Save();

            return new PurchaseItemResult { Items = new List<ItemInstance> { ToClient(bought) } };
        }

        internal static GetCatalogItemsResult GetCatalogItems(GetCatalogItemsRequest request)
        {
            StandInTitle title = StandInTitle.Get();
            List<StandInCatalogItem> catalog;
            title.Catalogs.TryGetValue(request.CatalogVersion ?? title.PrimaryCatalog, out catalog);
            // Each catalog item carries only its ItemId, DisplayName and prices here, unlike
            // PlayFab, which also returns the class, tags, bundle, consumable and other catalog
            // fields.
            return new GetCatalogItemsResult
            {
                Catalog = (catalog ?? new List<StandInCatalogItem>()).Select(i => new CatalogItem
                {
                    ItemId = i.ItemId,
                    DisplayName = i.DisplayName,
                    VirtualCurrencyPrices = new Dictionary<string, uint>(i.VirtualCurrencyPrices)
                }).ToList()
            };
        }

        internal static UpdateUserDataResult UpdateUserData(string accountKey, UpdateUserDataRequest request)
        {
            StandInAccounts accounts = StandInAccounts.Load();
            StandInAccount account = Account(accounts, accountKey);
            // Only Data is applied here, unlike PlayFab, which also removes the keys in
            // KeysToRemove and stores the given Permission.
            foreach (KeyValuePair<string, string> entry in request.Data)
            {
                account.UserData[entry.Key] = entry.Value;
            }
            accounts.Save();
            return new UpdateUserDataResult();
        }

        internal static UpdateCharacterDataResult UpdateCharacterData(string accountKey, UpdateCharacterDataRequest request)
        {
            StandInAccounts accounts = StandInAccounts.Load();
            StandInCharacter character = Character(Account(accounts, accountKey), request.CharacterId);
            foreach (KeyValuePair<string, string> entry in request.Data)
            {
                character.Data[entry.Key] = entry.Value;
            }
            accounts.Save();
            return new UpdateCharacterDataResult();
        }

        // Uses up the character token from the player's inventory and makes a character of it.
        internal static GrantCharacterToUserResult GrantCharacterToUser(string accountKey, GrantCharacterToUserRequest request)
        {
            StandInTitle title = StandInTitle.Get();
            StandInAccounts accounts = StandInAccounts.Load();
            StandInAccount account = Account(accounts, accountKey);

            StandInCatalogItem item = title.FindItem(request.CatalogVersion, request.ItemId);
            if (item == null || !item.CanBecomeCharacter)
            {
                throw new PlayFabStandInException("Item " + request.ItemId + " is not a character token");
            }
            StandInItem token = account.Inventory.Find(i => i.ItemId == request.ItemId);
            if (token == null)
            {
                throw new PlayFabStandInException("Item " + request.ItemId + " is not in the player's inventory");
            }

            account.Inventory.Remove(token);
            StandInCharacter character = AddCharacter(account, request.CharacterName, item.ItemId);
            accounts.Save();
            return new GrantCharacterToUserResult { CharacterId = character.CharacterId, CharacterType = character.CharacterType };
        }

        internal static GetCharacterStatisticsResult GetCharacterStatistics(string accountKey, GetCharacterStatisticsRequest request)
        {
            StandInCharacter character = Character(Account(StandInAccounts.Load(), accountKey), request.CharacterId);
            return new GetCharacterStatisticsResult { CharacterStatistics = new Dictionary<string, int>(character.Statistics) };
        }

        internal static GetCharacterDataResult GetCharacterData(string accountKey, GetCharacterDataRequest request)
        {
            StandInCharacter character = Character(Account(StandInAccounts.Load(), accountKey), request.CharacterId);
            return new GetCharacterDataResult { Data = ToRecords(character.Data) };
        }

        internal static StandInCharacter AddCharacter(StandInAccount account, string name, string type)
        {
            StandInCharacter character = new StandInCharacter { CharacterId = NewId(), CharacterName = name, CharacterType = type };
            account.Characters.Add(character);
            return character;
        }

        private static StandInAccount Account(StandInAccounts accounts, string accountKey)
        {
            StandInAccount account;
            if (!accounts.Accounts.TryGetValue(accountKey, out account))
            {
                throw new PlayFabStandInException("The session's account no longer exists");
            }
            return account;
        }

        private static StandInCharacter Character(StandInAccount account, string characterId)
        {
            StandInCharacter character = account.Characters.Find(c => c.CharacterId == characterId);
            if (character == null)
            {
                throw new PlayFabStandInException("Character " + characterId + " not found for this player");
            }
            return character;
        }

        private static ItemInstance ToClient(StandInItem item)
        {
            // ItemInstanceId and CatalogVersion are not copied to the client item here, unlike
            // PlayFab, whose ItemInstance carries both, along with other fields such as remaining
            // uses.
            return new ItemInstance { ItemId = item.ItemId, ItemClass = item.ItemClass, DisplayName = item.DisplayName, UnitPrice = item.UnitPrice };
        }

        private static Dictionary<string, UserDataRecord> ToRecords(Dictionary<string, string> data)
        {
            // Each record holds only its Value here, unlike PlayFab, which also sets LastUpdated
            // and Permission.
            return data.ToDictionary(e => e.Key, e => new UserDataRecord { Value = e.Value });
        }

        private static string NewId()
        {
            return Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant();
        }
    }
}
