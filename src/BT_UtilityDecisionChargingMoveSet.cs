/*
 * Utility selector for charged moves. From the move set named by CharacterMoveSetToRun, it picks
 * the move that scores highest across the behavior data's contexts, then holds that choice with an
 * inertia multiplier once its child starts. TryInitSub resolves the helper, the behavior data and
 * the move list, and marks the task unconfigured if any piece is missing; CalculateUtility retries
 * it before scoring. Each recalculation checks whether the hold has degraded or timed out and, if
 * so, releases the charged hold on the character's player machine. GetUtility recalculates only on
 * a random roll scaled by difficulty.
 */
using UnityEngine;
using System;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
public class BT_UtilityDecisionChargingMoveSet : BT_UtilityDecisionMoveSet
{
    private float LastStepUtility = 0;
    private int NumStepsDegradingUtility = 0;

    public BT_UtilityDecisionChargingMoveSet()
    {
        
    }

    public override void OnAwake()
    {
        TryInitSub();
    }

    public void TryInitSub()
    {
        // Assumed configured until a check fails. Each failed check logs, clears the flag and
        // returns early.
        IsCorrectlyConfigured = true;
        thischaracter = gameObject;
        selfCharacter = gameObject.GetComponent<LordeNorGameCharacter>();
        AIHelper = gameObject.GetComponent<PlayerCharacterAIHelper>();

        if (AIHelper != null && AIHelper.BehaviorDecisionData != null)
        {
            // Matched by name; with duplicate names List.Find returns the first.
            BehaviorData = AIHelper.BehaviorDecisionData.Find(x => x.Name == BehaviorDataName);
        }
        else
        {
            Debug.Log("Cannot find AI Helper..." + BehaviorDataName);
            IsCorrectlyConfigured = false;
            return;
        }

        if (BehaviorData == null)
        {
            Debug.Log("Cannot find behavior data for..." + BehaviorDataName);
            IsCorrectlyConfigured = false;
            return;
        }

        IMapMoveSet MoveSetToHunt = null;

        if (AIHelper == null)
        {
            Debug.Log("[BT_UtilityDecisionChargingMoveSet::Awake()] AI Helper not found: " + CharacterMoveSetToRun);
            IsCorrectlyConfigured = false;
            return;
        }

        if (AIHelper.Blackboard == null)
        {
            Debug.Log("[BT_UtilityDecisionChargingMoveSet::Awake()] AI blackboard not found: " + CharacterMoveSetToRun);
            IsCorrectlyConfigured = false;
            return;
        }

        if (AIHelper.Blackboard.SelfGameCharacter == null)
        {
            Debug.Log("[BT_UtilityDecisionChargingMoveSet::Awake()] Self game character not found: " + CharacterMoveSetToRun);
            IsCorrectlyConfigured = false;
            return;
        }

        if (AIHelper.Blackboard.SelfGameCharacter.playerMachine.AllIMapMoves == null)
        {
            Debug.Log("[BT_UtilityDecisionChargingMoveSet::Awake()] All IMAP moves not found: " + CharacterMoveSetToRun);
            IsCorrectlyConfigured = false;
            return;
        }

        // Looks in the blackboard's move sets for the one whose id equals CharacterMoveSetToRun.
        MoveSetToHunt = AIHelper.Blackboard.IMapMovesSetsToRun.Find(v => v.MoveSetId == CharacterMoveSetToRun);

        if (MoveSetToHunt == null)
        {
            Debug.Log("[BT_UtilityDecisionMoveSet::Awake()] Moveset not found: " + CharacterMoveSetToRun);
            IsCorrectlyConfigured = false;
            return;
        }

        try
        {
            // Names with no matching character move are logged and skipped, so IMapMovesToRun can
            // hold fewer moves than the set lists.
            foreach (string name in MoveSetToHunt.MoveIds)
            {
                IMapCharacterMove move = AIHelper.Blackboard.SelfGameCharacter.playerMachine.AllIMapMoves.Find(v => v.Name == name);
                if (move != null)
                {
                    IMapMovesToRun.Add(move);
                }
                else
                {
                    Debug.Log("[BT_UtilityDecisionMoveSet::Awake()], No IMapCharacterMove data find for name: " + name);
                }
                
            }
        }
        catch (Exception e)
        {
            // Any exception during the lookup, such as a null MoveIds list in the foreach, marks
            // the task unconfigured; moves added before the exception stay in the list.
            Debug.Log("[BT_UtilityDecisionMoveSet::Awake()] IMap move is not set.");
            IsCorrectlyConfigured = false;
        }
    }

    /// <summary>
    /// The first child start locks in the current choice with a 100x multiplier and records the
    /// start time and utility for the inertia test; the start time and step count are reset
    /// first, so the scoring here does not measure the hold from an earlier start.
    /// </summary>
    public override void OnChildStarted()
    {
        if (!IsInertiaEnabled)
        {
            IsInertiaEnabled = true;
            CurrentFinalMultiplier = 100f;
            LastTimeStartedCooldown = Time.time;
            NumStepsDegradingUtility = 0;

            // If the random roll in GetUtility skips recalculation, CurrentUtility still holds the
            // value computed before the 100x multiplier, and LastStepUtility records that value.
            GetUtility();

            LastStepUtility = CurrentUtility;
        }
    }

    public override float GetUtility()
    {
        // Recalculates only when a roll from 0 to 99 is among the top difficulty-percentage
        // values, so a higher setting means more recalculations.
        if (UnityEngine.Random.Range(0, 100) >= 100 - GlobalAIHelper.Instance.currentDifficulty.PercentChanceToRecalcUtility)
        {
            TimeForLastUtilityRecalc = Time.time;
            CalculateUtility();
        }

        // Returns the stored value even when no recalculation ran. For example, CurrentUtility 0.5
        // with FinalGlobalMultiplier 0.2 returns 0.6.
        return CurrentUtility + (CurrentUtility * FinalGlobalMultiplier);
    }

    public override void CalculateUtility()
    {
        // Configuration is retried on each call, so a task whose helper or data becomes available
        // later can recover.
        if (!IsCorrectlyConfigured)
        {
            TryInitSub();
            if (!IsCorrectlyConfigured)
            {
                return;
            }
        }

        if (BehaviorData == null)
        {
            Debug.LogError("[BT_UtilityDecisionMoveSet], No Behavior data found. Exiting calc utiltiy. Disabling");
            IsCorrectlyConfigured = false;
            return;
        }

        if (BehaviorData.Contexts == null)
        {
            Debug.LogError("[BT_UtilityDecisionMoveSet], No context for behavior data found. Exiting calc utiltiy. Disabling");
            IsCorrectlyConfigured = false;
            return;
        }

        // Inertia is cleared and the hold released once the utility has fallen below its start on
        // three recalculations, or the move has been held for more than 1.5 seconds.
        bool endInertia = false;

        //first check if Inertia needs to be turned off
        float timeSinceMoveStarted = Time.time - LastTimeStartedCooldown;

        // The degradation and timeout checks apply only once a move has been chosen.
        if(TargetMove!=null)
        {
            if(NumStepsDegradingUtility>=3 || timeSinceMoveStarted>1.5f)
            {
                endInertia = true;
            }
        }

        if(endInertia)
        {
            IsInertiaEnabled = false;
            CurrentFinalMultiplier = 0;
            // Tells the character's player machine that the hold is released.
            ExecuteStop();
        }

        IMapCharacterMove bestTarget = null;
        // Starting at -100 lets any scored move win. If every move is skipped, bestTarget stays
        // null and CurrentUtility becomes -100 plus its multiple.
        float currentBest = -100f;

        if (BehaviorData.Contexts.Count > 0)
        {
            foreach (IMapCharacterMove target in IMapMovesToRun)
            {
                // && binds tighter than ||. A move is therefore skipped when its utility is
                // zeroed, or when its air flag equals the grounded state and it is not usable both
                // ways. For example, a ground move with IsAirMove false is skipped while airborne.
                if (target.UtilityZeroIsOn || target.IsAirMove == selfCharacter.playerMachine.IsCharacterGrounded() && !target.IsAirGroundMove)
                {
                    continue;
                }

                int contextsMultiplied = 1;

                // Every context is pointed at the same candidate move and current target before
                // scoring. The contexts are shared objects, so after the loop they keep the last
                // candidate.
                BehaviorData.Contexts[0].ChoosenCharacterMove = target;
                BehaviorData.Contexts[0].TargetGameCharacter = CurrentTargetPlayer.Value;

                float utility = BehaviorData.Contexts[0].GetUtility();

                for (int ii = 1; ii < BehaviorData.Contexts.Count; ii++)
                {
                    BehaviorData.Contexts[ii].ChoosenCharacterMove = target;
                    BehaviorData.Contexts[ii].TargetGameCharacter = CurrentTargetPlayer.Value;

                    utility *= BehaviorData.Contexts[ii].GetUtility();
                    contextsMultiplied++;
                }

                // Offsets the shrinkage from multiplying several scores. For example, contexts
                // scoring 0.8 and 0.5 give 0.4, the multiplier is 1 - 1/2 = 0.5, percentConsider
                // is (1 - 0.4) * 0.5 = 0.3, and utility becomes 0.4 + 0.3 * 0.4 = 0.52. A single
                // context is left unchanged.
                float percentTimeThroughMultiplier = 1f - (1f / contextsMultiplied);

                float percentConsider = (1f - utility) * percentTimeThroughMultiplier;
                utility = utility + (percentConsider * utility);

                if (utility > currentBest)
                {
                    currentBest = utility;
                    bestTarget = target;
                }
            }
        }
        else
        {
            Debug.Log("No contexts found for utilty");
            // Overwritten below by the -100 default, so an empty context list scores -100 scaled
            // by the multiplier.
            CurrentUtility = 0;
        }
        CurrentUtilityNoMult = currentBest;
        // During inertia the 100 multiplier turns 0.52 into 0.52 + 52 = 52.52. The unmultiplied
        // score is kept separately in CurrentUtilityNoMult.
        CurrentUtility = currentBest + (currentBest * CurrentFinalMultiplier);
        TargetMove = bestTarget;

        // Counts the recalculations whose utility fell below the one at the start of the hold.
        if(CurrentUtility < LastStepUtility)
        {
            NumStepsDegradingUtility++;
        }

    }

    private void ExecuteStop()
    {
        selfCharacter.playerMachine.AI_IsHoldReleased();
    }

}
