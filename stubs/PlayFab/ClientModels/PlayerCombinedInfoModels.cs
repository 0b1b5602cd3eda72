// Stand-in for PlayFab's client SDK (PlayFab.ClientModels): fetching the player's whole profile in one
// call. A part not asked for stays null.
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    public class GetPlayerCombinedInfoRequest
    {
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class GetPlayerCombinedInfoRequestParams
    {
        public bool GetUserVirtualCurrency;
        public bool GetUserInventory;
        public bool GetUserAccountInfo;
        public bool GetUserData;
        public bool GetUserReadOnlyData;
        public bool GetCharacterInventories;
        public bool GetCharacterList;
        public bool GetPlayerStatistics;
        public bool GetTitleData;
    }

    public class GetPlayerCombinedInfoResult
    {
        public GetPlayerCombinedInfoResultPayload InfoResultPayload;
    }

    public class GetPlayerCombinedInfoResultPayload
    {
        public Dictionary<string, int> UserVirtualCurrency;
        public List<ItemInstance> UserInventory;
        public List<CharacterInventory> CharacterInventories;
        public UserAccountInfo AccountInfo;
        public List<CharacterResult> CharacterList;
        public List<StatisticValue> PlayerStatistics;
        public Dictionary<string, UserDataRecord> UserData;
        public Dictionary<string, UserDataRecord> UserReadOnlyData;
        public Dictionary<string, string> TitleData;
    }

    // The game reads nothing from it; it only says the account part was asked for.
    public class UserAccountInfo
    {
    }

    public class StatisticValue
    {
        public string StatisticName;
        public int Value;
    }

    public class UserDataRecord
    {
        public string Value;
    }
}
