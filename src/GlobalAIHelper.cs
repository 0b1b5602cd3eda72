/*
 * Scene-persistent singleton for global AI settings. It holds debug toggles for level nodes, path
 * finding and influences; static tuning constants for hitbox and nav-mesh danger values; and the
 * active difficulty. Awake keeps the first instance across scene loads and destroys any later
 * copy. SetDifficultyLevel selects the matching difficulty settings and pushes their update
 * interval to Behavior Designer's manager.
 */
using System.Collections.Generic;
using UnityEngine;

public class GlobalAIHelper : MonoBehaviour
{
    public static GlobalAIHelper Instance;

    public bool IsDebugLevelNodeMode = false;
    public bool IsDebugPathFindingMode = false;
    public bool IsDebugInfluencesMode = false;

    public static float IMap_ActiveHitboxChanceDropoffWDist = 0.01f;
    public static float IMAP_StartingHitboxValueSelfChar = 1.0f;

    public static float NavMeshRoute_LevelDangerMultiplier = 10f;

    public static float NavMeshNode_PlatformDangerMinValue= 0f;
    public static float NavMeshNode_PlatformDangerMaxValue = 0.2f;
    public static float NavMeshNode_WallDangerMinValue = 0.1f;
    public static float NavMeshNode_WallDangerMaxValue = 0.3f;
    public static float NavMeshNode_AbovePlatformDangerMinValue = 0;
    public static float NavMeshNode_AbovePlatformDangerMaxValue = 0.1f;
    public static float NavMeshNode_NotAbovePlatformDangerMinValue = 0.8f;
    public static float NavMeshNode_NotAbovePlatformDangerMaxValue = 1f;

    public List<AIDifficultySettings> difficulties;
    public AIDifficultySettings defaultDifficultySettings;
    [HideInInspector]
    public AIDifficultySettings currentDifficulty;

    public BehaviorDesigner.Runtime.BehaviorManager manager;

    void Awake()
    {
        // Unity's bool test on Object means an earlier instance that has been destroyed counts as
        // absent.
        if (!Instance)
        {
            Instance = this;
            // The default settings apply until SetDifficultyLevel runs; tasks read them through
            // Instance.
            currentDifficulty = defaultDifficultySettings;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void SetDifficultyLevel(AIDifficultLevel level)
    {
        AIDifficultySettings setting =defaultDifficultySettings;
        // There is no break, so with duplicate entries the last match wins; with no match the
        // default is kept.
        foreach (AIDifficultySettings candidate in difficulties)
        {
            if(candidate.difficulty == level)
            {
                setting = candidate;
            }
        }

        // Null only when nothing matches and no default is assigned.
        if(setting!=null)
        {
            currentDifficulty = setting;
            // Also changes how often Behavior Designer ticks every tree, so difficulty affects how
            // fast all AI fighters react. Without an inspector manager, the scene's running one.
            (manager != null ? manager : BehaviorDesigner.Runtime.BehaviorManager.instance).UpdateIntervalSeconds = currentDifficulty.BehaviorUpdateInterval;
        }
        else
        {
            Debug.LogError("[GLobalIAHelper] Setting not found:" + level);
        }
    }

}
