/*
 * Editor-created asset storing a list of TaldetoLevel entries for level building.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Level Builder", menuName = "Taldeto Settings/Level Builder")]
public class LevelBuilderSettings : ScriptableObject
{
	public List<TaldetoLevel> levels = new List<TaldetoLevel>(1);
}
