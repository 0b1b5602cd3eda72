/*
 * ScriptableObject asset, created from the editor's Create menu, that holds one AI difficulty
 * level and the numeric settings paired with it.
 */
using BehaviorDesigner.Runtime;
using UnityEngine;

[CreateAssetMenu(fileName = "AIDifficultySettings", menuName = "Taldeto Settings/AI Difficulty Settings")]
public class AIDifficultySettings : ScriptableObject
{
    public AIDifficultLevel difficulty;
    public float BehaviorUpdateInterval = 0.25f;
    public float PercentChanceToRecalcUtility = 40;
    public int NumUpdateIMapInfoPerSecond = 3;
}
