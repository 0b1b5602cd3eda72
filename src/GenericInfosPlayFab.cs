/*
 * Plain data holders describing characters and their cosmetics. A basic record pairs a display
 * name and item ID with skin sprite meshes. An advanced record adds a PlayFab catalog item, a
 * prefab, and default and selectable victory, taunt and intro animations. The animation and skin
 * wrappers each carry unlocked and preference flags and a cost kept as text.
 */
using Anima2D;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BasicTaldetoCharacterInfos
{
    //UI Related Information
    public string DisplayName;

    public string PlayFab_ItemID;    

    public List<SpriteMesh> SkinSprite = new List<SpriteMesh>();    
}

[Serializable]
public class AdvancedTaldetoCharacterInfos
{
    public string PlayFab_ItemID;
    public PlayFab.ClientModels.CatalogItem PlayFab_Item;
    public GameObject CharacterPrefab;
    /// <summary>
    /// The three default wrappers and the lists start non-null on each new instance, so callers can
    /// use them without null checks.
    /// </summary>
    public TaldetoAnimWrapper defaultVictoryAnim = new TaldetoAnimWrapper();
    public TaldetoAnimWrapper defaultTauntAnim = new TaldetoAnimWrapper();
    public TaldetoAnimWrapper defaultIntroAnim = new TaldetoAnimWrapper();
    public List<TaldetoAnimWrapper> VictoryAnimInfo = new List<TaldetoAnimWrapper>();
    public List<TaldetoAnimWrapper> TauntAnimInfo = new List<TaldetoAnimWrapper>();
    public List<TaldetoAnimWrapper> IntroAnimInfo = new List<TaldetoAnimWrapper>();
}

[Serializable]
public class TaldetoAnimWrapper
{
    public string name;
    public AnimationClip clip;
    public bool isUnlocked = false;
    public bool isPreference = false;
    /// <summary>
    /// Cost is kept as a string, so any numeric use must parse it first.
    /// </summary>
    public string cost;
}

/// <summary>
/// TaldetoSkinWrapper, unlike the other holders, is not marked Serializable, so Unity will not show
/// or save its fields in the Inspector.
/// </summary>
public class TaldetoSkinWrapper
{
    public string name;
    public bool isPreference;
    public string cost;
    public bool isUnlocked = false;
}
