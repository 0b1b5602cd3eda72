/*
 * Asset holding the PlayFab catalog version for characters, a default selection name, and the list
 * of character entries.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Character Builder", menuName = "Taldeto Settings/Character Builder")]
public class TaldetoCharacterSettings : ScriptableObject
{
    public string PLAYFAB_CATELOGVERSION = "Characters";

    public string DefaultCharacterSelName = "Knight 1";
    public List<TaldetoCharacterInfos> characterInfos = new List<TaldetoCharacterInfos>(0);

}
