using UnityEngine;

/// <summary>
/// Data for one entry of a fighter list: its icon, its key (the fighter's CharacterName), whether
/// it is locked and what it costs.
/// </summary>
public class EnhancedGeneralScrollerData
{
	public Sprite Icon;
	public string ID;
	public bool IsLocked;
	public TaldetoCharacterInfos characterInfo;
	public float Cost;
}
