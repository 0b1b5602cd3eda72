/*
 * Holds one playable character's editor-set data along with its PlayFab session state: statistics,
 * owned skins and the saved skin preference. InitializeCharacterInfos builds the skin list, with
 * the default skin first and then one entry per store skin. The inventory sync methods later mark
 * entries in that list as unlocked by matching PlayFab item IDs. Statistics and preferences are
 * fetched asynchronously, and their callbacks write into the fields here.
 * PlayfabSessionCharacterID must be set before any remote call, and InitializeCharacterInfos must
 * run before inventory sync, or no items can match.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

[System.Serializable]
public class TaldetoCharacterInfos
{
    //Character Info
    public string CharacterName;
    public GameObject DefaultCharacterPrefab;
    public string defaultPrefabName;
    public string CharacterUniqueID;
    public string Skin_DefaultName;

    [HideInInspector]
    public string PlayfabSessionCharacterID; //determined at log-in, PlayFab Logic
    [HideInInspector]
    public float CharacterCost;

    [HideInInspector]
    public List<CharacterInfoUpdated> CharacterInfoUpdatedListener = new List<CharacterInfoUpdated>();
	/// <summary>
	/// Starts locked. No method in this class changes it.
	/// </summary>
	public bool IsLocked = true;

    public string PlayfabCharacterUnlockToken;

    //PlayFab Statistics
    SafeLong Leaderboard_MatchesPlayed;
    /// <summary>
    /// These four counters are assigned new zeroed instances by SyncWithRemote_CharacterStatistics.
    /// All local getters and setters go through them.
    /// </summary>
    SafeLong Leaderboard_Elimations;
    SafeLong Leaderboard_BeingEliminated;
    SafeLong Leaderboard_SelfDestruct;

    [HideInInspector]
    public bool IsCharacterStatSync = false;
    /// <summary>
    /// Either SyncCharacterInventory overload sets this before matching anything. It therefore
    /// turns true even when the inventory is null or no item matches.
    /// </summary>
    [HideInInspector]
    public bool IsCharacterInventorySync = false;
    [HideInInspector]
    public bool IsCharacterPurchasableAssetSync = false;
    
    //Animation Types - Also used to name the anim slots
    public string PrimaryTapMoveDesc;
    public string PrimaryHoldMoveDesc;
    public string PrimaryTapAirMoveDesc;
    public string PrimaryHoldAirMoveDesc;
    public string AltTapMoveDesc;
    public string AltHoldMoveDesc;
    public string AltTapAirMoveDesc;
    public string AltHoldAirMoveDesc;
    public string DefenseTapMoveDesc;
    public string DefenseHoldMoveDesc;
    public string DefenseTapAirMoveDesc;
    public string DefenseHoldAirMoveDesc;

    //Unlocked items
    public List<BasicTaldetoCharacterInfos> BasicCharacterSkins = new List<BasicTaldetoCharacterInfos>(); //PlayFab Store

    //Character Animation Preferences
    [HideInInspector]
    public string Preference_SkinName = string.Empty;
    [HideInInspector]
    public string Preference_IntroAnimName = string.Empty;
    [HideInInspector]
    public string Preference_VictoryAnimName = string.Empty;
    [HideInInspector]
    public string Preference_TauntAnimName = string.Empty;

    /// <summary>
    /// Replaced as a whole by InitializeCharacterInfos. GetSkins hands out this same list instance,
    /// so a caller keeps seeing unlock changes, but a list it obtained before re-initialization
    /// goes stale.
    /// </summary>
    [HideInInspector]
    private List<TaldetoCustomAssetWrapper> SkinsInfo = new List<TaldetoCustomAssetWrapper>();
    [HideInInspector]
    private List<TaldetoCustomAssetWrapper> TauntsInfo = new List<TaldetoCustomAssetWrapper>();
    [HideInInspector]
    private List<TaldetoCustomAssetWrapper> VictoriesInfo = new List<TaldetoCustomAssetWrapper>();
    [HideInInspector]
    private List<TaldetoCustomAssetWrapper> IntrosInfo = new List<TaldetoCustomAssetWrapper>();

    //Character Icon
    public Sprite ToggleIcon;

    #region "Base Logic

    public TaldetoCharacterInfos()
    {
    }

    /// <summary>
    /// Calls each registered listener in list order and skips null entries. A listener must not add
    /// itself to or remove itself from the list during the callback, because changing a List while
    /// a foreach runs over it throws.
    /// </summary>
    public void NotifyListeners()
    {
        foreach (CharacterInfoUpdated listener in CharacterInfoUpdatedListener)
        {
            if (listener != null)
            {
                listener.CharacterInfoUpdated();
            }
        }
    }

	#endregion

	#region "GETS"

    public List<TaldetoCustomAssetWrapper> GetSkins()
    {
        return SkinsInfo;
    }

	#endregion

	#region "Local Character Stats"

	public void UpdateLocal_MatchesPlayed(long num)
    {
        Leaderboard_MatchesPlayed.SetValue(num);
    }

    public long GetLocal_MatchesPlayed()
    {
        return Leaderboard_MatchesPlayed.GetValue();
    }
    public void UpdateLocalElimations(long num)
    {
        Leaderboard_Elimations.SetValue(num);
    }

    public long GetLocal_Elimations()
    {
        return Leaderboard_Elimations.GetValue();
    }

    /// <summary>
    /// This has the same effect as UpdateLocal_MatchesPlayed. It is the variant the statistics
    /// success callback uses.
    /// </summary>
    public void UpdateLocalMatchesPlayed(long num)
    {
        Leaderboard_MatchesPlayed.SetValue(num);
    }

    public void UpdateLocalSelfDestruct(long num)
    {
        Leaderboard_SelfDestruct.SetValue(num);
    }

    public long GetLocal_SelfDestruct()
    {
        return Leaderboard_SelfDestruct.GetValue();
    }

    public void UpdateLocalBeingEliminated(long num)
    {
        Leaderboard_BeingEliminated.SetValue(num);
    }

    public long GetLocal_BeingEliminatedt()
    {
        return Leaderboard_BeingEliminated.GetValue();
    }

    #endregion

    #region "Sync Methods for Stats, Inventory, Pereferences"

    /// <summary>
    /// The counters are zeroed before the request is sent. Until a callback arrives, and after an
    /// error, the getters read 0 rather than old values.
    /// </summary>
    public void SyncWithRemote_CharacterStatistics()
    {
        if (PlayfabSessionCharacterID != string.Empty)
        {
            Leaderboard_MatchesPlayed = new SafeLong(0);
            Leaderboard_Elimations = new SafeLong(0);
            Leaderboard_BeingEliminated = new SafeLong(0);
            Leaderboard_SelfDestruct = new SafeLong(0);

			GetCharacterStatisticsRequest CharacterRequest = new GetCharacterStatisticsRequest
			{ CharacterId = PlayfabSessionCharacterID };

			// The call is asynchronous, so the results land later in
			// ReSyncCharacterStatisticsSuccess or ReSyncCharacterStatisticsError.
			PlayFabClientAPI.GetCharacterStatistics(CharacterRequest, ReSyncCharacterStatisticsSuccess, 
                                                    ReSyncCharacterStatisticsError, null, null);
        }
    }
    /// <summary>
    /// Overwrites all four counters in one call without writing anything to the server. The
    /// parameters are, in order: matches played, eliminations, times eliminated and self destructs.
    /// </summary>
    public void WriteLocal_CharacterStatstics(long MatchesPlayed, long Eliminiations, long BeingElmin, long SelfDestruct)
    {
        Leaderboard_MatchesPlayed.SetValue(MatchesPlayed);
        Leaderboard_Elimations.SetValue(Eliminiations);
        Leaderboard_BeingEliminated.SetValue(BeingElmin);
        Leaderboard_SelfDestruct.SetValue(SelfDestruct);
    }

	/// <summary>
	/// At present this only triggers the statistics sync. Inventory and preferences are loaded
	/// through their own methods.
	/// </summary>
	public void SyncAllCharacterExtraDataWithServer()
	{
        SyncWithRemote_CharacterStatistics();
	}

    /// <summary>
    /// Each item is looked up in SkinsInfo, and items with no matching skin are ignored. Skins are
    /// only ever unlocked here, never relocked. If two items share an ID, the later one's
    /// ItemInstance is the one kept.
    /// </summary>
    public void SyncCharacterInventory(List<ItemInstance> result)
    {
        IsCharacterInventorySync = true;
        if (result == null) return; //Might be null if there are no items at all in the player inventory
        
		TaldetoCustomAssetWrapper temp;
        foreach (ItemInstance item in result)
        {
            temp = GetCustomWrapperFromPlayfabID(item.ItemId);

		    if (temp != null)
		    {
				temp.IsUnlocked = true;
				temp.PlayFab_Item = item;
			}
        }
    }

    /// <summary>
    /// Single-item variant of the method above. It returns true only when the item matched a skin,
    /// which it then unlocks.
    /// </summary>
    public bool SyncCharacterInventory(ItemInstance x)
    {
        IsCharacterInventorySync = true;
	    TaldetoCustomAssetWrapper temp = GetCustomWrapperFromPlayfabID(x.ItemId);

	    if (temp != null)
	    {
			temp.IsUnlocked = true;
			temp.PlayFab_Item = x;
            return true;
	    }

        return false;
    }

	#endregion

	#region "PlayFab Stats, Inventory, Pereferences"

    public void LoadPreferencesFromRemoveServer()
    {
        // The request is skipped unless a session character ID is set and the account reports it
        // is authenticated.
        if (PlayfabSessionCharacterID != string.Empty && LordeNorUserAccount.Instance.IsAuthenticated())
        {
            GetCharacterDataRequest userDataRequest = new GetCharacterDataRequest();
            userDataRequest.CharacterId = PlayfabSessionCharacterID;

            // Failures are routed to SavePreferencesToRemoveFailed, whose message reports a
            // failure to get preferences.
            PlayFabClientAPI.GetCharacterData(userDataRequest, LoadPreferencesFromServerSuccess, SavePreferencesToRemoveFailed, null, null);
            
        }
    }

    public void LoadPreferencesFromServerSuccess(GetCharacterDataResult result)
    {
        // Only the skin preference is read. When the key is missing, Preference_SkinName keeps its
        // previous value, which starts as string.Empty.
        if (result.Data.ContainsKey(CharacterBuilder.PLAYFAB_SKINPREFERENCE))
        {
            Preference_SkinName = result.Data[CharacterBuilder.PLAYFAB_SKINPREFERENCE].Value;
		}
    }

    public void SavePreferencesToRemoveFailed(PlayFabError error)
    {
		GenericErrorLog.Instance.LogErrorToDisplay("Failed to get preferences. " + error.ErrorMessage, error.GenerateErrorReport());
		Debug.LogError(error.GenerateErrorReport());
    }

    /// <summary>
    /// Writes the fetched character statistics into the local values.
    /// </summary>
    public void ReSyncCharacterStatisticsSuccess(GetCharacterStatisticsResult result)
    {
        // The flag is set before parsing, so it reads true even if the result holds no statistics
        // at all.
        IsCharacterStatSync = true;

        // These locals share their names with the fields and shadow them, so the assignments below
        // touch only the locals. The fields change only through the Update calls at the end.
        long Leaderboard_MatchesPlayed = 0;
        long Leaderboard_Elimations = 0;
        long Leaderboard_SelfDestruct = 0;
        long Leaderboard_BeingEliminated = 0;


        // Any missing statistic stays 0. For example, a result holding only games played = 12
        // leaves the counters at matches 12, eliminations 0, self destruct 0 and being eliminated
        // 0.
        if (result.CharacterStatistics.ContainsKey(LordeNorUserAccount.PLAYFAB_LEADERBOARD_GamesPlayed))
        {
            Leaderboard_MatchesPlayed = result.CharacterStatistics[LordeNorUserAccount.PLAYFAB_LEADERBOARD_GamesPlayed];
        }
        if (result.CharacterStatistics.ContainsKey(LordeNorUserAccount.PLAYFAB_LEADERBOARD_Elimiations))
        {
            Leaderboard_Elimations = result.CharacterStatistics[LordeNorUserAccount.PLAYFAB_LEADERBOARD_Elimiations];
        }
        if (result.CharacterStatistics.ContainsKey(LordeNorUserAccount.PLAYFAB_LEADERBOARD_SelfDestruct))
        {
            Leaderboard_SelfDestruct = result.CharacterStatistics[LordeNorUserAccount.PLAYFAB_LEADERBOARD_SelfDestruct];
        }
        if (result.CharacterStatistics.ContainsKey(LordeNorUserAccount.PLAYFAB_LEADERBOARD_BeingEliminated))
        {
            Leaderboard_BeingEliminated = result.CharacterStatistics[LordeNorUserAccount.PLAYFAB_LEADERBOARD_BeingEliminated];
        }

        UpdateLocalElimations(Leaderboard_Elimations);
        UpdateLocalMatchesPlayed(Leaderboard_MatchesPlayed);
        UpdateLocalSelfDestruct(Leaderboard_SelfDestruct);
        UpdateLocalBeingEliminated(Leaderboard_BeingEliminated);
    }

    public void ReSyncCharacterStatisticsError(PlayFabError error)
    {
        // The counters keep the zeros set before the request, and this flag tells callers the
        // values are not from the server.
        IsCharacterStatSync = false;
        GenericErrorLog.Instance.LogErrorToDisplay("[TaldetoUserAccount] Playfab remote character data failed to sync. " + error.ErrorMessage, error.GenerateErrorReport());
        Debug.LogError("[TaldetoUserAccount] " + error.GenerateErrorReport());
    }

    public TaldetoCustomAssetWrapper GetCustomWrapperFromPlayfabID(string playfabID)
    {
        // Matching trims and lowercases both sides, so " Skin_A " matches "skin_a". When several
        // skins match, Find returns the first one in list order, which means the default skin wins
        // over store skins.
        TaldetoCustomAssetWrapper temp = SkinsInfo.Find(v => v.PlayFab_ID.Trim().ToLower() == playfabID.Trim().ToLower());
        if(temp != null) return temp;

        return null;
    }

    #endregion

    #region Initialize

    /// <summary>
    /// Rebuilding the list discards any earlier unlock state. Call this before inventory sync, and
    /// run inventory sync again after any re-initialization.
    /// </summary>
    public void InitializeCharacterInfos()
    {
        SkinsInfo = new List<TaldetoCustomAssetWrapper>();

        //Add Default Skin
        TaldetoCustomAssetWrapper temp = new TaldetoCustomAssetWrapper(Skin_DefaultName, string.Empty, TaldetoCustomAssetWrapper.SKIN, 0, true, true);
		// The default skin is always at index 0, built with both trailing flags true. Store skins
		// below are built with both flags false.
		SkinsInfo.Add(temp);

		//Check the PlayFab Catalog for Skins
		foreach (BasicTaldetoCharacterInfos _SkinInfo in BasicCharacterSkins)
		{
            // Each store skin gets one entry that uses its display name and PlayFab item ID, the
            // ID that GetCustomWrapperFromPlayfabID later matches against.
            temp = new TaldetoCustomAssetWrapper(_SkinInfo.DisplayName, _SkinInfo.PlayFab_ItemID, TaldetoCustomAssetWrapper.SKIN, 0, false, false);
            SkinsInfo.Add(temp);	
		}
    }

    #endregion
}
