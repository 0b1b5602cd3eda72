/*
 * Asset holding the card list and the PlayFab catalog version that PlayerCardBuilder requests
 * prices from.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Player Card Builder", menuName = "Taldeto Settings/Player Card Builder")]
public class PlayerCardSettings : ScriptableObject
{
    public List<TaldetoPlayerCardInfo> cardInfos = new List<TaldetoPlayerCardInfo>(0);
    public string PLAYFAB_CATELOGVERSION = "PlayerCards_V1";


}
