/*
 * Builds playable characters from a settings asset, answers lookups about them, and exchanges skin
 * preferences and purchases with PlayFab. A single persistent instance, chosen in Awake,
 * initializes every character info in ScriptRef and then serves queries that mostly scan
 * ScriptRef.characterInfos by name, unique ID, PlayFab character ID or unlock token.
 * InstantiateCharacter clones a character's default prefab and, for a non-default skin, gives each
 * matching skin sprite mesh the base mesh's geometry. Purchases go out as PlayFab PurchaseItem
 * requests. On success, the callbacks grant characters or unlock asset wrappers, and they subtract
 * the summed unit prices from the local credit value.
 */
using System.Collections.Generic;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using Anima2D;

public class CharacterBuilder : MonoBehaviour {

    /// <summary>
    /// Settings asset whose characterInfos list backs every lookup here. Init only logs an error
    /// when it is unassigned, while the lookup and purchase methods read it directly, so it has to
    /// be set before the instance wakes.
    /// </summary>
    public TaldetoCharacterSettings ScriptRef;
    /// <summary>
    /// Key under which SavePreferences stores the chosen skin in PlayFab character data.
    /// </summary>
    public static string PLAYFAB_SKINPREFERENCE = "Preference_Skin";
    bool IsCatalogSyncd;
    /// <summary>
    /// The one builder that survives scene loads. It is set by the first Awake, and the purchase
    /// methods reach ScriptRef through it.
    /// </summary>
    public static CharacterBuilder instance;

    void Awake()
    {
        // Unity's overloaded bool test treats a destroyed instance as missing. The first builder
        // to wake is kept; any later copy, such as one placed in another scene, destroys its own
        // GameObject, so character infos are initialized only by the kept instance.
        if (!instance)
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
            Init();
        }
        else {
            Destroy(this.gameObject);
        }


    }

	// Use this for initialization
    public void Init()
    {
        if (ScriptRef != null)
        {
            //initialize all character infos
            foreach (TaldetoCharacterInfos t in ScriptRef.characterInfos)
            {
                // Each character info has to be initialized before its skins, wrappers or
                // preferences are queried through the methods below.
                t.InitializeCharacterInfos();
            }
        }
        else {
            Debug.LogError("[CharacterBuilder] No script ref found.");
        }
	}

    /// <summary>
    /// Returns null, without instantiating anything, when no character has this exact name.
    /// Otherwise it returns a new clone of the character's default prefab, and the caller owns that
    /// clone.
    /// </summary>
    public GameObject InstantiateCharacter(string characterName, string skinName, string introAnimName, string tauntAnimName, string victoryAnimName)
    {
        //query saved characterinfos
        TaldetoCharacterInfos characterinfo = ScriptRef.characterInfos.Find(x => x.CharacterName == characterName);
        if (characterinfo == null)
        {
            Debug.Log("CharacterBuilder, Instantiate(), no character found with name: " + characterName);
            return null;
        }

        //query for golbal base character prefab
        GameObject baseCharacterPrefab = characterinfo.DefaultCharacterPrefab;
        //create base character
        GameObject character = Instantiate(baseCharacterPrefab);

        // This is an exact, case-sensitive comparison, so "Default" is treated as a skin ID. It
        // would then be searched among BasicCharacterSkins by PlayFab_ItemID and only logged as
        // not found.
        if (skinName != "default")
        {
            //cehck if this character if a basic sprite faceswap
            BasicTaldetoCharacterInfos basicInfo = characterinfo.BasicCharacterSkins.Find(x => x.PlayFab_ItemID == skinName);

            if (basicInfo != null)
            {
                SwapSpriteSkins_BasicChar(character, basicInfo);
            }
            else {
                Debug.Log("Skin not found = " + skinName);
            }
        }

        //set common game character values
        character.GetComponent<LordeNorGameCharacter>().GameCharacterName = characterName;
        //return prefab
        return character;
    }

    /// <summary>
    /// Walks the renderers listed on the clone's LordeNorPlayerMachineWithStates and matches each
    /// current sprite by name against the skin's sprite list. For example, a renderer showing a
    /// sprite named "arm_L" takes the skin sprite also named "arm_L". Renderers with no match keep
    /// the base sprite and are only logged.
    /// </summary>
    void SwapSpriteSkins_BasicChar(GameObject baseCharacter, BasicTaldetoCharacterInfos basicSkin)
    {
        SpriteMesh sp = null;
        //searcht for sprite match and assign torwards
        foreach (SpriteMeshInstance sm in baseCharacter.GetComponent<LordeNorPlayerMachineWithStates>().renderers)
        {
            // Renderers without a sprite mesh or sprite are skipped without a log entry.
            if (sm.spriteMesh != null && sm.spriteMesh.sprite != null)
            {
                Debug.Log("[CharacterBuilder] Attempting to swap sprites on charcter for SPRITE: " + sm.spriteMesh.sprite.name);

                // The first skin sprite with that name wins, so later duplicates in SkinSprite are
                // never used.
                sp = basicSkin.SkinSprite.Find(v => v.name == sm.spriteMesh.sprite.name);

                if (sp != null)
                {
                    SkinnedMeshRenderer smr = sm.GetComponent<SkinnedMeshRenderer>();
                    // Unity's Mesh getters hand back copies of these arrays, so they stay valid
                    // after the target mesh is cleared below.
                    Vector3[] vert = smr.sharedMesh.vertices;
                    int[] tri = smr.sharedMesh.triangles;
                    Vector4[] tan = smr.sharedMesh.tangents;
                    Vector3[] norm = smr.sharedMesh.normals;
                    Vector2[] uvs1 = smr.sharedMesh.uv;
                    Vector2[] uvs2 = smr.sharedMesh.uv2;
                    Vector2[] uvs3 = smr.sharedMesh.uv3;
                    Vector2[] uvs4 = smr.sharedMesh.uv4;
                    BoneWeight[] bw = smr.sharedMesh.boneWeights;
                    Matrix4x4[] bp = smr.sharedMesh.bindposes;


                    // The skin sprite mesh takes on the base mesh's vertices, bone weights and
                    // bind poses, so it deforms with the same bones. Because sharedMesh is
                    // written, every user of that skin sprite gets this geometry. It is cleared
                    // and given its vertices before its triangles, so that no index points past
                    // the vertices, whichever mesh has more.
                    sm.spriteMesh = sp;
                    sp.sharedMesh.Clear();
                    sp.sharedMesh.vertices = vert;
                    sp.sharedMesh.triangles = tri;
                    sp.sharedMesh.tangents = tan;
                    sp.sharedMesh.normals = norm;
                    sp.sharedMesh.uv = uvs1;
                    sp.sharedMesh.uv2 = uvs2;
                    sp.sharedMesh.uv3 = uvs3;
                    sp.sharedMesh.uv4 = uvs4;
                    sp.sharedMesh.boneWeights = bw;
                    sp.sharedMesh.bindposes = bp;

                    // Bounds are rebuilt from the new vertices so culling fits the copied shape.
                    // Normals and tangents are then recomputed from the triangles, which replaces
                    // the ones just copied.
                    sp.sharedMesh.RecalculateBounds();
                    sp.sharedMesh.RecalculateNormals();
                    sp.sharedMesh.RecalculateTangents();

                }
                else {
                    Debug.Log("CharacterBuilder::SwapSprites...(), cannot find sprite match for: " + sm.name);
                }
            }
        }
    }    

    /// <summary>
    /// Finds the first Animator in the clone's hierarchy, logging and returning if there is none,
    /// and builds an override controller whose base is the Animator's innermost real controller.
    /// </summary>
    void SwapAnimationsBasic(GameObject baseCharacter, TaldetoCharacterInfos basicInfo, string IntroAnim, string TauntAnim, string VictoryAnim)
    {
        //set animation references
        var anim = baseCharacter.GetComponentInChildren<Animator>();

        if (anim == null)
        {
            Debug.Log("CharacterBuilder::SwapAnimationBasic(), Unable to find animator.");
            return;
        }

        var animOverride = new AnimatorOverrideController();
        animOverride.runtimeAnimatorController = GetEffectiveController(anim);
    }

    /// <summary>
    /// Swaps the intro, taunt and victory clips for the wrappers whose names match the requested
    /// names. Any slot without a match keeps the base clip and is logged.
    /// </summary>
    void SwapAnimationsAdvanced(GameObject baseCharacter, AdvancedTaldetoCharacterInfos advInfo, string IntroAnim, string TauntAnim, string VictoryAnim)
    {
        //set animation references
        var anim = baseCharacter.GetComponentInChildren<Animator>();

        if (anim == null)
        {
            Debug.Log("CharacterBuilder::SwapAnimationAdvanced(), Unable to find animator.");
            return;
        }

        var animOverride = new AnimatorOverrideController();
        // Resolving the base through GetEffectiveController stops overrides from stacking. If the
        // animator already runs override A over controller C, the new override wraps C, and A's
        // clip swaps are dropped.
        animOverride.runtimeAnimatorController = GetEffectiveController(anim);

        //cehck for intro animation match.
        TaldetoAnimWrapper Intro = advInfo.IntroAnimInfo.Find(v => v.name == IntroAnim);
        //if we find a match, assign the animation to the controller...
        if (Intro != null)
        {
            // The indexer keys on the name of a clip in the base controller, so the base
            // controller must contain clips named "defaultintro", "defaulttaunt" and
            // "defaultvictory".
            animOverride["defaultintro"] = Intro.clip;
        }
        else {
            Debug.Log("CharacterBuilder::SwapAnimationAdvanced(), cannot find Intro anim Match for: " + IntroAnim);
        }

        //check for taunt animation match
        TaldetoAnimWrapper Taunt = advInfo.TauntAnimInfo.Find(v => v.name == TauntAnim);

        if (Taunt != null)
        {
            animOverride["defaulttaunt"] = Taunt.clip;
        }
        else {
            Debug.Log("CharacterBuilder::SwapAnimationAdvanced(), cannot find Taunt anim Match for: " + TauntAnim);
        }

        TaldetoAnimWrapper Victory = advInfo.VictoryAnimInfo.Find(v => v.name == VictoryAnim);

        if (Victory != null)
        {
            animOverride["defaultvictory"] = Victory.clip;
        }
        else {
            Debug.Log("CharacterBuilder::SwapAnimationAdvanced(), cannot find Victory anim Match for: " + VictoryAnim);
        }

        // Installed only after all three lookups, so the animator switches to the new clip set in
        // one assignment.
        anim.runtimeAnimatorController = animOverride;
    }

    /// <summary>
    /// Unwraps nested override controllers until it reaches one that is not an override. For
    /// example, override B over override A over controller C returns C. A controller that is not an
    /// override is returned as is, and an Animator with no controller gives null.
    /// </summary>
    public RuntimeAnimatorController GetEffectiveController(Animator animator)
    {
        RuntimeAnimatorController rac = animator.runtimeAnimatorController;
        AnimatorOverrideController aoc = rac as AnimatorOverrideController;

        while (aoc != null)
        {
            rac = aoc.runtimeAnimatorController;
            aoc = rac as AnimatorOverrideController;
        }

        return rac;
    }


    #region public request functions

    /// <summary>
    /// Adds one icon per character that has one, in list order. A character without an icon is
    /// skipped, so list positions no longer line up with characterInfos once any icon is missing.
    /// </summary>
    public List<Sprite> GetAllPlayerToggleGroupIcons()
    {
        List<Sprite> icons = new List<Sprite>();
        //for each player
        foreach (TaldetoCharacterInfos t in ScriptRef.characterInfos)
        {
            //check if toggle icon not null
            if (t.ToggleIcon != null)
            {
                icons.Add(t.ToggleIcon);
            }
            else {
                Debug.Log("CharacterBuilder::GetAllPlayerToggleGroupIcons(), icon not found for: " + t.CharacterName);
            }
        }

        return icons;
    }

    /// <summary>
    /// Returns null both for an unknown character name and for a character without a toggle icon.
    /// </summary>
    public Sprite GetPlayerToggleGroupIcon(string character)
    {
        //check if character exists
        TaldetoCharacterInfos t = ScriptRef.characterInfos.Find(v => v.CharacterName == character);
        Sprite tresult = null;
        if (t != null)
        {
            tresult = t.ToggleIcon;
        }

        return tresult;
    }

    /// <summary>
    /// Returns null, not an empty list, for an unknown character name.
    /// </summary>
    public List<TaldetoCustomAssetWrapper> GetCharacterSkins(string character)
    {
        TaldetoCharacterInfos t = ScriptRef.characterInfos.Find(v => v.CharacterName == character);
        if (t != null)
        {
            return t.GetSkins();
        }

        Debug.Log("CharacterBuilder::GetCharacterSkins(), unable to find player: " + character);
        return null;
    }

    /// <summary>
    /// Matches by unlock token rather than by name. The cost stored here is later sent as the price
    /// in TryPurchaseCharacter.
    /// </summary>
    public void SetCharacterInfoFromPlayfabToken(string characterplayfabtokenID, float cost)
    {
        TaldetoCharacterInfos t = ScriptRef.characterInfos.Find(v => v.PlayfabCharacterUnlockToken == characterplayfabtokenID);

        if (t != null)
        {
            t.CharacterCost = cost;
        }
        else {
            Debug.Log("CharacterBuilder::SetCharacterInfoFromPlayfabToken(), unable to find player token ID: " + characterplayfabtokenID);
        }
    }

    /// <summary>
    /// Searches only the named character's wrappers, and returns null when the character is
    /// unknown.
    /// </summary>
    public TaldetoCustomAssetWrapper GetCustomWrapperFromPlayfabID(string character, string playfabID)
    {
        TaldetoCharacterInfos t = ScriptRef.characterInfos.Find(v => v.CharacterName == character);
        if (t != null)
        {
            return t.GetCustomWrapperFromPlayfabID(playfabID);
        }

        Debug.Log("CharacterBuilder::GetCharacterSkins(), unable to find player: " + character);
        return null;
    }


    /// <summary>
    /// Searches every character in list order and returns the first wrapper whose PlayFab ID
    /// matches. It returns null, with a log entry, when no character has it.
    /// </summary>
    public TaldetoCustomAssetWrapper GetCustomWrapperFromPlayfabID(string playfabID)
    {
        TaldetoCustomAssetWrapper temp = null;

        foreach (TaldetoCharacterInfos t in ScriptRef.characterInfos)
        {
            temp = t.GetCustomWrapperFromPlayfabID(playfabID);
            if (temp != null)
            {
                return temp;
            }
        }

        if (temp == null)
        {
            Debug.Log("[Characterbuilder] Aseet not found while get custom wrapper: " + playfabID);
          }

        return temp;
    }



    public List<TaldetoCustomAssetWrapper> GetCharacterVictories(string character, string skinName)
    {
        TaldetoCharacterInfos t = ScriptRef.characterInfos.Find(v => v.CharacterName == character);
        if (t != null)
        {
            return null;
        }

        Debug.Log("CharacterBuilder::GetCharacterSkins(), unable to find player: " + character);
        return null;
    }

    public List<TaldetoCustomAssetWrapper> GetCharacterIntros(string character, string skinName)
    {
        TaldetoCharacterInfos t = ScriptRef.characterInfos.Find(v => v.CharacterName == character);
        if (t != null)
        {
            return null;
        }

        Debug.Log("CharacterBuilder::GetCharacterSkins(), unable to find player: " + character);
        return null;
    }

    public List<TaldetoCustomAssetWrapper> GetCharacterTaunts(string character, string skinName)
    {
        TaldetoCharacterInfos t = ScriptRef.characterInfos.Find(v => v.CharacterName == character);
        if (t != null)
        {
            return null;
        }

        Debug.Log("CharacterBuilder::GetCharacterSkins(), unable to find player: " + character);
        return null;
    }

    #endregion 

    #region preferences 
     /// <summary>
     /// Reads only the locally held value, which SavePreferences sets before any remote write.
     /// </summary>
     public string GetSkinsPreference(TaldetoCharacterInfos character)
    {
        return character.Preference_SkinName;
    }

    /// <summary>
    /// Each of these finders returns the first match or null. This one keys on CharacterUniqueID,
    /// and the ones below key on the PlayFab character ID or the name.
    /// </summary>
    public TaldetoCharacterInfos GetCharacterInfos(string characterID)
    {
        return ScriptRef.characterInfos.Find(x => x.CharacterUniqueID == characterID);

    }
    /// <summary>
    /// Returns the live list from ScriptRef, not a copy, so changes a caller makes show up in every
    /// lookup.
    /// </summary>
    public List<TaldetoCharacterInfos> GetCharacterInfos()
    {
        return ScriptRef.characterInfos;

    }

    /// <summary>
    /// PlayfabSessionCharacterID is filled in by GrantCharacterSuccess once a character has been
    /// granted.
    /// </summary>
    public TaldetoCharacterInfos GetCharacterInfosFromPlayfabID(string playfabID)
    {
        return ScriptRef.characterInfos.Find(x => x.PlayfabSessionCharacterID == playfabID);
    }

    public TaldetoCharacterInfos GetCharacterInfosFromPlayfabName(string playfabName)
    {
        // Compares against CharacterName. GrantCharacterSuccess passes the granted character type
        // here, so a character's name must equal its PlayFab item ID for the unlock to be found.
        return ScriptRef.characterInfos.Find(x => x.CharacterName == playfabName);
    }

    

    #endregion 

    #region save and load preferences

    public void SavePreferences(TaldetoCharacterInfos character,  string skin, string taunt, string intro, string victory)
    {
        // The local skin preference is set first, so it takes effect even when the player is not
        // authenticated or the remote write fails.
        character.Preference_SkinName = skin;
      

        if (LordeNorUserAccount.Instance.IsAuthenticated())
        {
            Dictionary<string, string> characterDataUpdate = new Dictionary<string, string>();
            // Only the skin key is sent in this request.
            characterDataUpdate.Add(PLAYFAB_SKINPREFERENCE, skin);
            UpdateCharacterDataRequest updaterequest = new UpdateCharacterDataRequest
            {
                Data = characterDataUpdate,
                CharacterId = character.PlayfabSessionCharacterID
            };

            // send the data to the server
            PlayFab.PlayFabClientAPI.UpdateCharacterData(updaterequest, 
                SavePreferencesToRemoveSucces, 
                SavePreferencesToRemoveFailed);    
        }
    }

    
    /// <summary>
    /// The success callback only logs, because the local preference is already set.
    /// </summary>
    public void SavePreferencesToRemoveSucces(UpdateCharacterDataResult result)
    {
        Debug.Log("[ChjaracterBuilder] Preferences saved.");
    }

    public void SavePreferencesToRemoveFailed(PlayFabError error)
    {
        // Shows the failure to the player and writes the full error report to the console.
        GenericErrorLog.Instance.LogErrorToDisplay("Failed to safe preferences. " + error.ErrorMessage, error.GenerateErrorReport());
        Debug.LogError(error.GenerateErrorReport());
    }

    public void LoadPreferencesFromRemoveServer()
    {
        foreach (TaldetoCharacterInfos t in ScriptRef.characterInfos)
        {
            // Each character info fetches its own preferences, so one request is made per
            // character.
            t.LoadPreferencesFromRemoveServer();
        }
    }

    #endregion 

    #region try purchase

    /// <summary>
    /// Buys the character's unlock token for CharacterCost cast to int, which truncates the cost.
    /// For example, a cost of 149.9 is sent as 149.
    /// </summary>
    public void TryPurchaseCharacter(TaldetoCharacterInfos character)
    {
        if (character == null)
        {
            Debug.Log("CharacterBuilder::TryPurchaseAsset(), game character is null");

            return;
        }


        PurchaseItemRequest request = new PurchaseItemRequest
        {
            CatalogVersion = CharacterBuilder.instance.ScriptRef.PLAYFAB_CATELOGVERSION,
            CharacterId = character.PlayfabSessionCharacterID,
            ItemId = character.PlayfabCharacterUnlockToken,
            Price = (int)character.CharacterCost,
            VirtualCurrency = LordeNorUserAccount.PLAYFAB_CURRENCY_CREDIT
        };



        PlayFabClientAPI.PurchaseItem(request, PurchaseCharacterResultSuccess, PurchaseItemResultFail);
    }


    /// <summary>
    /// Sends a grant request for each purchased item, using the item ID as both the character name
    /// and the item ID in the "Characters" catalog. Credits are then reduced once, locally and
    /// before any grant replies, by the summed unit prices. For example, items priced 100 and 50
    /// reduce credits by 150.
    /// </summary>
    public void PurchaseCharacterResultSuccess(PurchaseItemResult result)
    {
        float totalcost = 0;
        foreach (ItemInstance i in result.Items)
        {
            Debug.Log("[Purchase Item Success] Succeeded to buy: " + i.DisplayName);

            totalcost += (float)i.UnitPrice;
            GrantCharacterToUserRequest purchaserequest = new GrantCharacterToUserRequest()
            {
                CharacterName = i.ItemId,
                ItemId = i.ItemId,
                CatalogVersion = "Characters"
            };

            PlayFabClientAPI.GrantCharacterToUser(purchaserequest, GrantCharacterSuccess, GrantCharacterFailed);
        }

        // The float total is truncated to long here, after all items have been summed.
        LordeNorUserAccount.Instance.DecreasePlayerCreditValue((long)totalcost);
    }

    public void GrantCharacterSuccess(GrantCharacterToUserResult result)
    {
        // The granted CharacterType is matched against CharacterName, so the character name and
        // the catalog item ID must agree.
        TaldetoCharacterInfos charinfo = GetCharacterInfosFromPlayfabName(result.CharacterType);

        if (charinfo != null)
        {
            // Unlocks the character and stores its new PlayFab character ID, which later
            // preference saves use, and only then notifies listeners so they see the updated
            // state.
            charinfo.IsLocked = false;
            charinfo.PlayfabSessionCharacterID = result.CharacterId;
            //notify listeners!
            charinfo.NotifyListeners();
        }
        else {
            Debug.LogError("Error: can not find character info for...." + result.CharacterType);
        }
    }

    public void GrantCharacterFailed(PlayFabError err)
    {
        // Shows the message to the player but writes nothing to the console.
        GenericErrorLog.Instance.LogErrorToDisplay("Failed to grant character: " + err.ErrorMessage, err.ErrorMessage);
    }


    public void TryPurchaseAsset(TaldetoCharacterInfos character, TaldetoCustomAssetWrapper asset)
    {
        if (character == null)
        {
            Debug.Log("CharacterBuilder::TryPurchaseAsset(), game character is null");
            return;
        }

        if (asset == null)
        {
            Debug.Log("CharacterBuilder::TryPurchaseAsset(), asset is null.");
            return;
        }

        // Unlike a character purchase, no CharacterId is given, so the item is bought for the
        // player rather than for a character.
        PurchaseItemRequest request = new PurchaseItemRequest
        {
            CatalogVersion = CharacterBuilder.instance.ScriptRef.PLAYFAB_CATELOGVERSION,
            ItemId = asset.PlayFab_ID,
            Price = (int)asset.Cost,
            VirtualCurrency = LordeNorUserAccount.PLAYFAB_CURRENCY_CREDIT
        };


        PlayFabClientAPI.PurchaseItem(request, PurchaseItemResultSuccess, PurchaseItemResultFail);
    }


    /// <summary>
    /// Each bought item is matched across all characters by its item ID and its wrapper is
    /// unlocked. Items with no local wrapper are logged but still count toward the credit
    /// reduction.
    /// </summary>
    public void PurchaseItemResultSuccess(PurchaseItemResult result)
    {
        float totalcost = 0;
        TaldetoCustomAssetWrapper asset = null;
        foreach (ItemInstance i in result.Items)
        {
            Debug.Log("[Purchase Item Success] Succeeded to buy: " + i.DisplayName);

            //update asset wrapper
            totalcost += (float)i.UnitPrice;
            asset = CharacterBuilder.instance.GetCustomWrapperFromPlayfabID(i.ItemId);
            if (asset != null)
            {
                asset.IsUnlocked = true;
            }
            else {
                Debug.LogError("Failed to find local item for remote purchase: " + i.ItemId);
            }
        }

        LordeNorUserAccount.Instance.DecreasePlayerCreditValue((long)totalcost);
    }

    /// <summary>
    /// we can use this common function to display errors of all types
    /// </summary>
    public void PurchaseItemResultFail(PlayFabError error)
    {
        // Unlock flags and credits stay unchanged on failure, because only the success callbacks
        // change them.
        GenericErrorLog.Instance.LogErrorToDisplay("Failed to process purchase request. " + error.ErrorMessage, error.GenerateErrorReport());
        Debug.LogError(error.GenerateErrorReport());
    }
    #endregion 
}
