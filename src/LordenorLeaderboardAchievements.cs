/*
 * Keeps one persistent object that sends leaderboard scores and newly earned achievements through
 * LordeNorUserAccount, using the IDs held in ScriptRef. Leaderboard values are written directly.
 * Achievements follow a set order: ONAchiecementsLoaded records which configured achievements the
 * platform already reports as complete, then calls PushAchievementsToServer. That method starts a
 * coroutine only after both that load and the player's stats have synced. The coroutine compares
 * per-character matches played and the player level against fixed thresholds, and writes 100 for
 * each newly met achievement, guarded by one boolean flag per achievement.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using UnityEngine.SocialPlatforms;

public class LordenorLeaderboardAchievements : MonoBehaviour
{

    /// <summary>
    /// Set by the first instance to wake. Every other method reaches the account and character data
    /// through similar static instances.
    /// </summary>
    public static LordenorLeaderboardAchievements Instance;

    /// <summary>
    /// Settings object that every ID lookup in this class reads. Awake overwrites it with
    /// AndroidScriptRef, so a value assigned to it in the inspector does not survive startup.
    /// </summary>
    public AchievementsLeaderboardSettings ScriptRef;
    public AchievementsLeaderboardSettings IOSScriptRef;
    public AchievementsLeaderboardSettings AndroidScriptRef;

    /// <summary>
    /// Becomes true only inside ONAchiecementsLoaded, and stays true. Until then
    /// PushAchievementsToServer returns without doing anything, so no achievement is written before
    /// the platform's current state has been read.
    /// </summary>
    public bool IsSyncdAchievements = false;
    /// <summary>
    /// Each AchievIsSynced flag marks one achievement as already done, either because the platform
    /// reported it above 99 percent or because the coroutine wrote it. Nothing in this class sets a
    /// flag back to false, so a set flag permanently suppresses writes for that achievement.
    /// </summary>
    public bool AchievIsSynced_Welcome = false;
    public bool AchievIsSynced_5Matches_Prometheus = false;
    public bool AchievIsSynced_5Matches_Triton = false;
    public bool AchievIsSynced_5Matches_Atlas = false;
    public bool AchievIsSynced_5Matches_Theia = false;
    public bool AchievIsSynced_5Matches_Kratos = false;
    public bool AchievIsSynced_20Matches_Prometheus = false;
    public bool AchievIsSynced_20Matches_Triton = false;
    public bool AchievIsSynced_20Matches_Atlas = false;
    public bool AchievIsSynced_20Matches_Theia = false;
    public bool AchievIsSynced_20Matches_Kratos = false;
    public bool AchievIsSynced_50Matches_Prometheus = false;
    public bool AchievIsSynced_50Matches_Triton = false;
    public bool AchievIsSynced_50Matches_Atlas = false;
    public bool AchievIsSynced_50Matches_Theia = false;
    public bool AchievIsSynced_50Matches_Kratos = false;
    public bool AchievIsSynced_PlayerLvl_2 = false;
    public bool AchievIsSynced_PlayerLvl_5 = false;
    public bool AchievIsSynced_PlayerLvl_10 = false;
    public bool AchievIsSynced_PlayerLvl_20 = false;
    public bool AchievIsSynced_PlayerLvl_40 = false;
    public bool AchievIsSynced_PlayerLvl_80 = false;

    // Use this for initialization
    void Awake()
    {
        // Singleton guard: the first instance keeps itself across scene loads, and any later copy,
        // such as one in a reloaded scene, destroys its own GameObject.
        if (Instance == null)
        {
            Instance = this;
            // Assigned before any other method can read ScriptRef, because all IDs come from it.
            ScriptRef = AndroidScriptRef;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            Destroy(this.gameObject);
        }
    }
     
    /// <summary>
    /// Writes three scores in the order XP, matches played, eliminations. The parameter order
    /// differs from the write order: eliminations comes second in the signature but is written
    /// last. Callers must pass the values in signature order.
    /// </summary>
    public void SyncLeaderboardInfoWithServer(long xp, long eliminiations, long matchesplayed)
    {
        LordeNorUserAccount.Instance.WriteLeaderboard_Native(ScriptRef.LeaderboardID_XP, xp);
        LordeNorUserAccount.Instance.WriteLeaderboard_Native(ScriptRef.LeaderboardID_MatchesPlayed, matchesplayed);
        LordeNorUserAccount.Instance.WriteLeaderboard_Native(ScriptRef.LeaderboardID_Eliminations, eliminiations);
    }
    
    /// <summary>
    /// Callback for the platform's loaded achievements. It only marks achievements as done and
    /// never clears a flag. Progress of 99 or below, or an ID that matches no configured ID, leaves
    /// the flags as they were. An empty array changes no flag but still marks the load as done and
    /// triggers a push.
    /// </summary>
    public void ONAchiecementsLoaded(IAchievement[] achieve)
    {
        Debug.Log("Syncing achievements...");
        // Set before the loop, so the push at the end of this method passes its first guard even
        // when the array is empty.
        IsSyncdAchievements = true;

        foreach (IAchievement a in achieve)
        {
            Debug.Log(a.id + ": " + a.percentCompleted);

            // The configured IDs are tested as one else-if chain, so each loaded achievement can
            // set at most one flag.
            if (ScriptRef.Achievements_Welcome == a.id)
            {
                // percentCompleted is reported on a 0 to 100 scale. Example: 100 or 99.5 counts as
                // complete, while 99 or 50 leaves the flag false, and the coroutine may then write
                // it again.
                if(a.percentCompleted > 99) {
                    AchievIsSynced_Welcome = true;
                }
            }
            else if (ScriptRef.Achievements_5Matches_Prometheus == a.id)
            {
                if (a.percentCompleted > 99)
                {
                    AchievIsSynced_5Matches_Prometheus = true;
                }
            }
            else if (ScriptRef.Achievements_5Matches_Triton == a.id)
            {
                if (a.percentCompleted > 99)
                {
                    AchievIsSynced_5Matches_Triton = true;
                }
            }
            else if (ScriptRef.Achievements_5Matches_Atlas == a.id)
            {
                if (a.percentCompleted > 99)
                {
                    AchievIsSynced_5Matches_Atlas = true;
                }
            }
            else if (ScriptRef.Achievements_5Matches_Theia == a.id)
            {
                if (a.percentCompleted > 99)
                {
                    AchievIsSynced_5Matches_Theia = true;
                }
            }
            else if (ScriptRef.Achievements_5Matches_Kratos == a.id)
            {
                if (a.percentCompleted > 99)
                {
                    AchievIsSynced_5Matches_Kratos = true;
                }
            }
            else if (ScriptRef.Achievements_20Matches_Prometheus == a.id)
            {
                if (a.percentCompleted > 99)
                {
                    AchievIsSynced_20Matches_Prometheus = true;
                }
            }
            else if (ScriptRef.Achievements_20Matches_Triton == a.id)
            {
                if (a.percentCompleted > 99)
                {
                    AchievIsSynced_20Matches_Triton = true;
                }
            }
            else if (ScriptRef.Achievements_20Matches_Atlas == a.id)
            {
                if (a.percentCompleted > 99)
                {
                    AchievIsSynced_20Matches_Atlas = true;
                }
            }
            else if (ScriptRef.Achievements_20Matches_Theia == a.id)
            {
                if (a.percentCompleted > 99)
                {
                    AchievIsSynced_20Matches_Theia = true;
                }
            }
            else if (ScriptRef.Achievements_20Matches_Kratos == a.id)
            {
                if (a.percentCompleted > 99)
                {
                    AchievIsSynced_20Matches_Kratos = true;
                }
            }
            else if (ScriptRef.Achievements_50Matches_Prometheus == a.id)
            {
                if (a.percentCompleted > 99)
                {
                    AchievIsSynced_50Matches_Prometheus = true;
                }
            }
            else if (ScriptRef.Achievements_50Matches_Triton == a.id)
            {
                if (a.percentCompleted > 99)
                {
                    AchievIsSynced_50Matches_Triton = true;
                }
            }
            else if (ScriptRef.Achievements_50Matches_Atlas == a.id)
            {
                if (a.percentCompleted > 99)
                {
                    AchievIsSynced_50Matches_Atlas = true;
                }
            }
            else if (ScriptRef.Achievements_50Matches_Theia == a.id)
            {
                if (a.percentCompleted > 99)
                {
                    AchievIsSynced_50Matches_Theia = true;
                }
            }
            else if (ScriptRef.Achievements_50Matches_Kratos == a.id)
            {
                if (a.percentCompleted > 99)
                {
                    AchievIsSynced_50Matches_Kratos = true;
                }
            }
            else if (ScriptRef.Achievements_PlayerLvl_2 == a.id)
            {
                if (a.percentCompleted > 99)
                {
                    AchievIsSynced_PlayerLvl_2 = true;
                }
            }
            else if (ScriptRef.Achievements_PlayerLvl_5 == a.id)
            {
                if (a.percentCompleted > 99)
                {
                    AchievIsSynced_PlayerLvl_5 = true;
                }
            }
            else if (ScriptRef.Achievements_PlayerLvl_10 == a.id)
            {
                if (a.percentCompleted > 99)
                {
                    AchievIsSynced_PlayerLvl_10 = true;
                }
            }
            else if (ScriptRef.Achievements_PlayerLvl_20 == a.id)
            {
                if (a.percentCompleted > 99)
                {
                    AchievIsSynced_PlayerLvl_20 = true;
                }
            }
            else if (ScriptRef.Achievements_PlayerLvl_40 == a.id)
            {
                if (a.percentCompleted > 99)
                {
                    AchievIsSynced_PlayerLvl_40 = true;
                }
            }
            else if (ScriptRef.Achievements_PlayerLvl_80 == a.id)
            {
                if (a.percentCompleted > 99)
                {
                    AchievIsSynced_PlayerLvl_80 = true;
                }
            }
        }

        // Runs after every flag from the load is set, so the coroutine does not resend
        // achievements the platform already holds.
        PushAchievementsToServer();
    }

    /// <summary>
    /// Public entry point that can be called repeatedly, for example after stats change. Each call
    /// that passes both guards starts a new coroutine run.
    /// </summary>
    public void PushAchievementsToServer()
    {
        if (!IsSyncdAchievements)
        {
            Debug.Log("[PushAchievementsToServer] Not syncd yet, not pushing.");
            return;
        }

        // Thresholds are read from LordeNorUserAccount stats. Pushing before those stats load
        // would compare against unloaded values.
        if (!LordeNorUserAccount.Instance.IsPlayerStatsSynced)
        {
            Debug.Log("[PushAchievementsToServer] Player stats not syned yet.");
            return;
        }
        
        // StartCoroutine runs the coroutine synchronously only up to its first yield, which
        // follows the line that reads LordeNorUserAccount.Instance. An exception raised in a later
        // step of the coroutine is reported by Unity's coroutine runner, not by this catch.
        try
        {
            StartCoroutine(PushAchievementsToServer_Android());
        }
        catch
        {
            Debug.Log("[Achievements] Error caught during push.");
        }
    }

    /// <summary>
    /// Performs at most one pass over the thresholds. In every block the flag is checked and set
    /// with no yield in between, so if two runs overlap, only one of them writes a given
    /// achievement.
    /// </summary>
    IEnumerator PushAchievementsToServer_Android()
    {
        LordeNorUserAccount user = LordeNorUserAccount.Instance;

        // Waits one frame before any check, so the first real work happens after the calling
        // frame.
        yield return null;

        // Returns early right after the welcome write, so the character and level checks wait for
        // a later call to PushAchievementsToServer.
        if (!AchievIsSynced_Welcome)
        {
            AchievIsSynced_Welcome = true;
            LordeNorUserAccount.Instance.WriteAchievement_Native(ScriptRef.Achievements_Welcome, 100);
            yield break;
        }

        // Walks every character in CharacterBuilder's settings and waits one frame per character.
        // Only the five listed unique IDs are checked. Any other character is skipped, and so is
        // any of the five that is missing from the list.
        foreach (TaldetoCharacterInfos x in CharacterBuilder.instance.ScriptRef.characterInfos)
        {
            yield return null;

            if (x.CharacterUniqueID == "Prometheus")
            {
                // Within one character, no early return happens, so several tiers can be written
                // in the same pass. Example: 23 local matches with no flags set writes the 5 and
                // 20 tiers but not the 50 tier.
                if (!AchievIsSynced_5Matches_Prometheus && x.GetLocal_MatchesPlayed() >= 5)
                {
                    // The flag is set before the write call, so a later run skips this achievement
                    // whatever the write call does.
                    AchievIsSynced_5Matches_Prometheus = true;
                    LordeNorUserAccount.Instance.WriteAchievement_Native(ScriptRef.Achievements_5Matches_Prometheus, 100);
                }
                if (!AchievIsSynced_20Matches_Prometheus && x.GetLocal_MatchesPlayed() >= 20)
                {
                    AchievIsSynced_20Matches_Prometheus = true;
                    LordeNorUserAccount.Instance.WriteAchievement_Native(ScriptRef.Achievements_20Matches_Prometheus, 100);
                }
                if (!AchievIsSynced_50Matches_Prometheus && x.GetLocal_MatchesPlayed() >= 50)
                {
                    AchievIsSynced_50Matches_Prometheus = true;
                    LordeNorUserAccount.Instance.WriteAchievement_Native(ScriptRef.Achievements_50Matches_Prometheus, 100);
                }
            }
            else if (x.CharacterUniqueID == "Triton")
            {
                if (!AchievIsSynced_5Matches_Triton && x.GetLocal_MatchesPlayed() >= 5)
                {
                    AchievIsSynced_5Matches_Triton = true;
                    LordeNorUserAccount.Instance.WriteAchievement_Native(ScriptRef.Achievements_5Matches_Triton, 100);
                }
                if (!AchievIsSynced_20Matches_Triton && x.GetLocal_MatchesPlayed() >= 20)
                {
                    AchievIsSynced_20Matches_Triton = true;
                    LordeNorUserAccount.Instance.WriteAchievement_Native(ScriptRef.Achievements_20Matches_Triton, 100);
                }
                if (!AchievIsSynced_50Matches_Triton && x.GetLocal_MatchesPlayed() >= 50)
                {
                    AchievIsSynced_50Matches_Triton = true;
                    LordeNorUserAccount.Instance.WriteAchievement_Native(ScriptRef.Achievements_50Matches_Triton, 100);
                }
            }
            else if (x.CharacterUniqueID == "Atlas")
            {
                if (!AchievIsSynced_5Matches_Atlas && x.GetLocal_MatchesPlayed() >= 5)
                {
                    AchievIsSynced_5Matches_Atlas = true;
                    LordeNorUserAccount.Instance.WriteAchievement_Native(ScriptRef.Achievements_5Matches_Atlas, 100);
                }
                if (!AchievIsSynced_20Matches_Atlas && x.GetLocal_MatchesPlayed() >= 20)
                {
                    AchievIsSynced_20Matches_Atlas = true;
                    LordeNorUserAccount.Instance.WriteAchievement_Native(ScriptRef.Achievements_20Matches_Atlas, 100);
                }
                if (!AchievIsSynced_50Matches_Atlas && x.GetLocal_MatchesPlayed() >= 50)
                {
                    AchievIsSynced_50Matches_Atlas = true;
                    LordeNorUserAccount.Instance.WriteAchievement_Native(ScriptRef.Achievements_50Matches_Atlas, 100);
                }
            }
            else if (x.CharacterUniqueID == "Theia")
            {
                if (!AchievIsSynced_5Matches_Theia && x.GetLocal_MatchesPlayed() >= 5)
                {
                    AchievIsSynced_5Matches_Theia = true;
                    LordeNorUserAccount.Instance.WriteAchievement_Native(ScriptRef.Achievements_5Matches_Theia, 100);
                }
                if (!AchievIsSynced_20Matches_Theia && x.GetLocal_MatchesPlayed() >= 20)
                {
                    AchievIsSynced_20Matches_Theia = true;
                    LordeNorUserAccount.Instance.WriteAchievement_Native(ScriptRef.Achievements_20Matches_Theia, 100);
                }
                if (!AchievIsSynced_50Matches_Theia && x.GetLocal_MatchesPlayed() >= 50)
                {
                    AchievIsSynced_50Matches_Theia = true;
                    LordeNorUserAccount.Instance.WriteAchievement_Native(ScriptRef.Achievements_50Matches_Theia, 100);
                }
            }
            else if (x.CharacterUniqueID == "Kratos")
            {
                if (!AchievIsSynced_5Matches_Kratos && x.GetLocal_MatchesPlayed() >= 5)
                {
                    AchievIsSynced_5Matches_Kratos = true;
                    LordeNorUserAccount.Instance.WriteAchievement_Native(ScriptRef.Achievements_5Matches_Kratos, 100);
                }
                if (!AchievIsSynced_20Matches_Kratos && x.GetLocal_MatchesPlayed() >= 20)
                {
                    AchievIsSynced_20Matches_Kratos = true;
                    LordeNorUserAccount.Instance.WriteAchievement_Native(ScriptRef.Achievements_20Matches_Kratos, 100);
                }
                if (!AchievIsSynced_50Matches_Kratos && x.GetLocal_MatchesPlayed() >= 50)
                {
                    AchievIsSynced_50Matches_Kratos = true;
                    LordeNorUserAccount.Instance.WriteAchievement_Native(ScriptRef.Achievements_50Matches_Kratos, 100);
                }
            }
        }

        // Level tiers are checked in ascending order, and each one ends the coroutine after its
        // write, so at most one level achievement is written per run. Example: a level-12 player
        // with none synced gets level 2 now, level 5 on the next push, and level 10 on the push
        // after that. Levels 20, 40 and 80 are not reached.
        if (!AchievIsSynced_PlayerLvl_2 && user.GetPlayerLevelValue() >= 2)
        {
            AchievIsSynced_PlayerLvl_2 = true;
            LordeNorUserAccount.Instance.WriteAchievement_Native(ScriptRef.Achievements_PlayerLvl_2, 100);
            yield break;
        }
        if (!AchievIsSynced_PlayerLvl_5 && user.GetPlayerLevelValue() >= 5)
        {
            AchievIsSynced_PlayerLvl_5 = true;
            LordeNorUserAccount.Instance.WriteAchievement_Native(ScriptRef.Achievements_PlayerLvl_5, 100);
            yield break;
        }
        if (!AchievIsSynced_PlayerLvl_10 && user.GetPlayerLevelValue() >= 10)
        {
            AchievIsSynced_PlayerLvl_10 = true;
            LordeNorUserAccount.Instance.WriteAchievement_Native(ScriptRef.Achievements_PlayerLvl_10, 100);
            yield break;
        }
        if (!AchievIsSynced_PlayerLvl_20 && user.GetPlayerLevelValue() >= 20)
        {
            AchievIsSynced_PlayerLvl_20 = true;
            LordeNorUserAccount.Instance.WriteAchievement_Native(ScriptRef.Achievements_PlayerLvl_20, 100);
            yield break;
        }
        if (!AchievIsSynced_PlayerLvl_40 && user.GetPlayerLevelValue() >= 40)
        {
            AchievIsSynced_PlayerLvl_40 = true;
            LordeNorUserAccount.Instance.WriteAchievement_Native(ScriptRef.Achievements_PlayerLvl_40, 100);
            yield break;
        }
        // Last tier. Once all six level flags are true, a run that gets here makes no level write.
        if (!AchievIsSynced_PlayerLvl_80 && user.GetPlayerLevelValue() >= 80)
        {
            AchievIsSynced_PlayerLvl_80 = true;
            LordeNorUserAccount.Instance.WriteAchievement_Native(ScriptRef.Achievements_PlayerLvl_80, 100);
            yield break; 
        }
    }
}
