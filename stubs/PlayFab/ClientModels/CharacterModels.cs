// Stand-in for PlayFab's client SDK (PlayFab.ClientModels): the player's characters, their inventories,
// data and statistics.
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    public class GrantCharacterToUserRequest
    {
        public string CharacterName;
        // The character token in the player's inventory; it is used up by the grant.
        public string ItemId;
        public string CatalogVersion;
    }

    public class GrantCharacterToUserResult
    {
        public string CharacterId;
        // The item id of the token the character was made from.
        public string CharacterType;
    }

    public class CharacterResult
    {
        public string CharacterId;
        public string CharacterName;
    }

    public class CharacterInventory
    {
        public string CharacterId;
        public List<ItemInstance> Inventory;
    }

    public class GetCharacterStatisticsRequest
    {
        public string CharacterId;
    }

    public class GetCharacterStatisticsResult
    {
        public Dictionary<string, int> CharacterStatistics;
    }

    public class GetCharacterDataRequest
    {
        public string CharacterId;
    }

    public class GetCharacterDataResult
    {
        public Dictionary<string, UserDataRecord> Data;
    }

    public class UpdateCharacterDataRequest
    {
        public Dictionary<string, string> Data;
        public string CharacterId;
    }

    public class UpdateCharacterDataResult
    {
    }
}
