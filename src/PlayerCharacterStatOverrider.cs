/*
 * Behavior-tree decorators that give their child a utility score and, in most cases, also pick a
 * best candidate, together with the considerations that produce the partial scores. Each decorator
 * finds a named BehaviorDecisionData on the character's PlayerCharacterAIHelper. It writes a
 * target character and/or move into every context, multiplies the context scores, applies a
 * compensation based on how many contexts there are, and caches the result in CurrentUtility.
 * GetUtility returns that cached value scaled by FinalGlobalMultiplier, and most decorators
 * recalculate it only on a random roll tied to difficulty. OnChildStarted can start an inertia
 * boost that raises the cached score for a while; during that time CalculateUtility does not
 * rescore. The UC_ classes each turn one game quantity into a curve-normalized score for a
 * context.
 */
using System.Collections.Generic;
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;

/// <summary>
/// Scores one fixed pairing. The shared TargetCharacter and TargetMove values are written into
/// every context, so no candidate search happens here and nothing is chosen.
/// </summary>
public class BT_UtilityDecisionAction : Decorator
{
    public SharedLordeNorGameCharacter TargetCharacter;
    public SharedIMapCharacterMove TargetMove;
    /// <summary>
    /// Set to Time.time only when the random roll in GetUtility triggers a recalculation;
    /// recalculations started from OnChildStarted do not set it.
    /// </summary>
    [HideInInspector]
    public float TimeForLastUtilityRecalc;
    /// <summary>
    /// IsUseInertia is the switch set in the inspector. IsInertiaEnabled marks that a boost is
    /// running, so OnChildStarted does not restart the timer until CalculateUtility sees the
    /// cooldown run out.
    /// </summary>
    public bool IsUseInertia;
    bool IsInertiaEnabled;
    [SerializeField]
    public float CurrentUtility;
    [SerializeField]
    float CurrentFinalMultiplier;
    /// <summary>
    /// Last fully computed score without inertia. The inertia branch rescales this value instead of
    /// rescoring.
    /// </summary>
    float CurrentUtilityNoMult;
    /// <summary>
    /// Starts at 0, so until Time.time exceeds CooldownPeriod the inertia branch of
    /// CalculateUtility is taken even without OnChildStarted. During that time the score stays at
    /// CurrentUtilityNoMult, which is 0 at first.
    /// </summary>
    float LastTimeStartedCooldown;
    /// <summary>
    /// Fraction added on top of the base score when inertia starts: a value of 2 makes the score
    /// three times its base.
    /// </summary>
    public float IntertiaUtilityBoost = 2.0f;
    public float CooldownPeriod = 3.0f;
    /// <summary>
    /// Applied as score * (1 + value): 0 leaves the score unchanged and -1 makes it 0.
    /// </summary>
    public float FinalGlobalMultiplier;
    public string BehaviorDataName;
    public BehaviorDecisionData BehaviorData;
    private LordeNorGameCharacter selfCharacter;
    private GameObject thischaracter;
    private PlayerCharacterAIHelper AIHelper;
    /// <summary>
    /// Keyed by context name for contexts from index 1 on. Dictionary.Add throws on a repeated key,
    /// so those names must be unique within one BehaviorDecisionData. Here each entry holds the
    /// running product up to that context.
    /// </summary>
    public Dictionary<string, float> Debug_LastUtilValues = new Dictionary<string, float>();

    /// <summary>
    /// Resolves the decision data by name once. If no entry matches, BehaviorData stays null, and
    /// every CalculateUtility returns at once, leaving CurrentUtility at its previous value.
    /// </summary>
    public override void OnAwake() {
        thischaracter = gameObject;
        selfCharacter = gameObject.GetComponent<LordeNorGameCharacter>();
        AIHelper = gameObject.GetComponent<PlayerCharacterAIHelper>();
        BehaviorData = AIHelper.BehaviorDecisionData.Find(x => x.Name == BehaviorDataName);
        if (BehaviorData == null) {
            Debug.Log("Cannot find behavior data for..." + BehaviorDataName);
        }
    }

    /// <summary>
    /// Clears the character's buffered and charging input, so the child starts from an empty input
    /// state. It then starts inertia if that is enabled and not already running. The immediate
    /// recalculation sees 0 seconds elapsed and takes the inertia branch, so the cached base is
    /// multiplied by 1 + IntertiaUtilityBoost rather than rescored.
    /// </summary>
    public override void OnChildStarted() {
        selfCharacter.playerMachine.ClearInputChargingBuffer();
        selfCharacter.playerMachine.ClearInputBuffer();
        if (IsUseInertia && !IsInertiaEnabled) {
            IsInertiaEnabled = true;
            LastTimeStartedCooldown = Time.time;
            CurrentFinalMultiplier = this.IntertiaUtilityBoost;
            CalculateUtility();
        }
    }

    public override float GetUtility() {
        // Random.Range with ints returns 0..99. A recalculation happens only when the roll is
        // among the top PercentChanceToRecalcUtility values: at 100 it always happens, at 0
        // never. Otherwise the cached score is reused.
        if (Random.Range(0,100) >= 100 - GlobalAIHelper.Instance.currentDifficulty.PercentChanceToRecalcUtility) {
            TimeForLastUtilityRecalc = Time.time;
            CalculateUtility();
        }
        // Example: a cached 0.5 with FinalGlobalMultiplier 0.2 returns 0.5 + 0.1 = 0.6.
        return CurrentUtility + CurrentUtility * FinalGlobalMultiplier;
    }

    /// <summary>
    /// Either rescales the cached base while the cooldown window is open, or rescores fully once it
    /// has passed.
    /// </summary>
    public virtual void CalculateUtility() {
        if (BehaviorData == null) {
            return;
        }
        // Seconds since inertia last started, measured from the stamp set in OnChildStarted.
        var timeForCalc = Time.time - LastTimeStartedCooldown;
        if (timeForCalc > CooldownPeriod){
            IsInertiaEnabled = false;
            CurrentFinalMultiplier = 0f;
        }
        else {
            // Mathf.Lerp clamps its factor to 0..1, so the boost fades linearly over the first
            // second only. From then until CooldownPeriod ends it is 0, and the early return keeps
            // the base score frozen. Example: boost 2 and 0.25 s elapsed give 1.5, so the score is
            // base * 2.5.
            CurrentFinalMultiplier = Mathf.Lerp(IntertiaUtilityBoost, 0f, timeForCalc);
            CurrentUtility = CurrentUtilityNoMult + CurrentUtilityNoMult * CurrentFinalMultiplier;
            return;
        }
        // Context scores are chained by multiplication, so any context that returns 0 makes the
        // whole score 0.
        if (BehaviorData.Contexts.Count > 0){
            Debug_LastUtilValues.Clear();
            int contextsMultiplied = 1;
            // Contexts are objects held by the decision data and are overwritten with this
            // decorator's target and move before each GetUtility call. Their inputs must be set
            // before they are scored.
            BehaviorData.Contexts[0].TargetGameCharacter = TargetCharacter.Value;
            BehaviorData.Contexts[0].ChoosenCharacterMove = TargetMove.Value;
            float bestUtility = BehaviorData.Contexts[0].GetUtility();
            for (int i = 1; i < BehaviorData.Contexts.Count; i++) {
                BehaviorData.Contexts[i].TargetGameCharacter = TargetCharacter.Value;
                BehaviorData.Contexts[i].ChoosenCharacterMove = TargetMove.Value;
                bestUtility = bestUtility * BehaviorData.Contexts[i].GetUtility();
                contextsMultiplied++;
                Debug_LastUtilValues.Add(BehaviorData.Contexts[i].Name, bestUtility);
            }
            // Pulls the product back toward its uncompounded size, with n as the context count.
            // Example: scores 0.8 and 0.5 give a product of 0.4; with n = 2 the modification is
            // 0.5 and makeUpGround is 0.3, so the final score is 0.4 + 0.3 * 0.4 = 0.52. With one
            // context the modification is 0 and the score is unchanged.
            float floatModification = 1.0f - (1.0f / contextsMultiplied);
            float makeUpGround = (1.0f - bestUtility) * floatModification;
            bestUtility = bestUtility + (makeUpGround * bestUtility);
            CurrentUtilityNoMult = bestUtility;
            // CurrentFinalMultiplier is always 0 here, because the full path is reached only after
            // the cooldown branch has set it to 0.
            CurrentUtility = bestUtility + bestUtility * CurrentFinalMultiplier;
        }
        else {
            Debug.Log("No contexts found for utilty");
            // CurrentUtilityNoMult keeps its old value in this case.
            CurrentUtility = 0;
        }
    }
}



/// <summary>
/// Scores every other player as a target using the context chain and keeps the highest result as
/// the score. It writes only the target into the contexts, never the move.
/// </summary>
public class BT_UtilityDecisionDefenseLoction : Decorator
{
    public bool IsUseInertia;
    bool IsInertiaEnabled;
    [SerializeField]
    public float CurrentUtility;
    [SerializeField]
    float CurrentFinalMultiplier;
    float CurrentUtilityNoMult;
    float LastTimeStartedCooldown;
    public float IntertiaUtilityBoost = 2.0f;
    public float CooldownPeriod = 3.0f;
    public float FinalGlobalMultiplier;
    [HideInInspector]
    public float TimeForLastUtilityRecalc;
    public string BehaviorDataName;
    public BehaviorDecisionData BehaviorData;
    private LordeNorGameCharacter selfCharacter;
    private GameObject thischaracter;
    private PlayerCharacterAIHelper AIHelper;
    public Dictionary<string, float> Debug_LastUtilValues = new Dictionary<string, float>();

    public override void OnAwake() {
        thischaracter = gameObject;
        selfCharacter = gameObject.GetComponent<LordeNorGameCharacter>();
        AIHelper = gameObject.GetComponent<PlayerCharacterAIHelper>();
        BehaviorData = AIHelper.BehaviorDecisionData.Find(x => x.Name == BehaviorDataName);
        if (BehaviorData == null) {
            Debug.Log("Cannot find behavior data for..." + BehaviorDataName);
        }
    }

    public override void OnChildStarted() {
        selfCharacter.playerMachine.ClearInputChargingBuffer();
        selfCharacter.playerMachine.ClearInputBuffer();
        if (IsUseInertia && !IsInertiaEnabled) {
            IsInertiaEnabled = true;
            LastTimeStartedCooldown = Time.time;
            CurrentFinalMultiplier = this.IntertiaUtilityBoost;
            CalculateUtility();
        }
    }

    public override float GetUtility() {
        // Int roll of 0..99. The score is recalculated only when the roll is among the top
        // difficulty-percentage values, otherwise the cached value is returned.
        if (Random.Range(0,100) >= 100 - GlobalAIHelper.Instance.currentDifficulty.PercentChanceToRecalcUtility) {
            CalculateUtility();
            TimeForLastUtilityRecalc = Time.time;
        }
        return CurrentUtility + CurrentUtility * FinalGlobalMultiplier;
    }

    public virtual void CalculateUtility() {
        if (BehaviorData == null) {
            return;
        }
        var timeForCalc = Time.time - LastTimeStartedCooldown;
        if (timeForCalc > CooldownPeriod){
            IsInertiaEnabled = false;
            CurrentFinalMultiplier = 0f;
        }
        else {
            CurrentFinalMultiplier = Mathf.Lerp(IntertiaUtilityBoost, 0f, timeForCalc);
            CurrentUtility = CurrentUtilityNoMult + CurrentUtilityNoMult * CurrentFinalMultiplier;
            return;
        }
        // Because bestUtility starts at 0, only a candidate scoring above 0 can win. If none does,
        // or no other player exists, the score becomes 0.
        LordeNorGameCharacter bestTarget = null;
        float bestUtility = 0f;
        if (BehaviorData.Contexts.Count > 0) {
            // Dead players are not filtered out here, unlike in BT_UtilityDesicionTargetCharacter.
            foreach  (var player in GameController.players.Values){
                if (player != selfCharacter.MyPlayer){
                    // Cleared for each candidate, so after the loop it holds only the values of
                    // the last candidate examined, not those of the winner.
                    Debug_LastUtilValues.Clear();
                    int contextsMultiplied = 1;
                    // Each context's ChoosenCharacterMove keeps whatever value was last assigned
                    // to it elsewhere.
                    BehaviorData.Contexts[0].TargetGameCharacter = player.gameCharacterScript;
                    float contextUtility = BehaviorData.Contexts[0].GetUtility();
                    for (int i = 1; i < BehaviorData.Contexts.Count; i++) {
                        BehaviorData.Contexts[i].TargetGameCharacter = player.gameCharacterScript;
                        contextUtility = contextUtility * BehaviorData.Contexts[i].GetUtility();
                        contextsMultiplied++;
                        Debug_LastUtilValues.Add(BehaviorData.Contexts[i].Name, contextUtility);
                    }
                    float floatModification = 1.0f - (1.0f / contextsMultiplied);
                    float makeUpGround = (1.0f - contextUtility) * floatModification;
                    contextUtility = contextUtility + (makeUpGround * contextUtility);
                    // The strict comparison keeps the earlier candidate on ties, in the
                    // dictionary's enumeration order.
                    if (contextUtility > bestUtility) {
                        bestUtility = contextUtility;
                        bestTarget = player.gameCharacterScript;
                    }
                }
            }
        }
        else {
            Debug.Log("No contexts found for utilty");
            // Overwritten just below by the same 0, since bestUtility is still 0.
            CurrentUtility = 0;
        }
        CurrentUtilityNoMult = bestUtility;
        CurrentUtility = bestUtility + bestUtility * CurrentFinalMultiplier;
    }
}



/// <summary>
/// Declares no members, so it behaves exactly as the base Composite.
/// </summary>
public class BT_UtilityDecisionForwarder : Composite
{
}



/// <summary>
/// Picks the best move from a named move set against the current target. Each eligible move is
/// scored through the context chain, and the winner is published in TargetMove. Setup is checked in
/// TryInit and retried on each calculation until it succeeds.
/// </summary>
public class BT_UtilityDecisionMoveSet : Decorator
{
    [HideInInspector]
    public float TimeForLastUtilityRecalc;
    public bool IsUseInertia;
    /// <summary>
    /// These members are protected, so subclasses that override CalculateUtility can reuse the
    /// setup and inertia state.
    /// </summary>
    protected bool IsInertiaEnabled;
    [SerializeField]
    public float CurrentUtility;
    [SerializeField]
    protected float CurrentFinalMultiplier;
    protected float CurrentUtilityNoMult;
    protected float LastTimeStartedCooldown;
    public float IntertiaUtilityBoost = 2.0f;
    public float CooldownPeriod = 3.0f;
    public float FinalGlobalMultiplier;

    public string BehaviorDataName;
    protected BehaviorDecisionData BehaviorData;
    protected LordeNorGameCharacter selfCharacter;
    protected GameObject thischaracter;
    protected PlayerCharacterAIHelper AIHelper;
    /// <summary>
    /// Set to true at the start of each TryInit and set to false by any failed lookup.
    /// CalculateUtility also sets it to false when data or contexts are missing, which makes the
    /// next calculation run TryInit again.
    /// </summary>
    protected bool IsCorrectlyConfigured = true;

    public SharedLordeNorGameCharacter CurrentTargetPlayer;
    /// <summary>
    /// Result of the last full calculation, and null when no eligible move scored above 0.
    /// Calculations that take the inertia branch leave it unchanged.
    /// </summary>
    public IMapCharacterMove TargetMove;

    /// <summary>
    /// Matched against MoveSetId in the blackboard's IMapMovesSetsToRun.
    /// </summary>
    public string CharacterMoveSetToRun;
    /// <summary>
    /// Cleared and refilled by each TryInit that gets past the move-set lookup, so repeated setup
    /// does not add duplicate moves.
    /// </summary>
    protected List<IMapCharacterMove> IMapMovesToRun = new List<IMapCharacterMove>();
    public Dictionary<string, float> Debug_LastUtilValues = new Dictionary<string, float>();

    public override void OnAwake() {
        TryInit();
    }

    /// <summary>
    /// Checks each dependency in turn and stops at the first failure, returning false. Moves named
    /// in the set but missing from AllIMapMoves are logged and skipped without failing, so a set
    /// can resolve to fewer moves, or none, and still count as configured.
    /// </summary>
    public bool TryInit() {
        IsCorrectlyConfigured = true;
        thischaracter = gameObject;
        selfCharacter = gameObject.GetComponent<LordeNorGameCharacter>();
        AIHelper = gameObject.GetComponent<PlayerCharacterAIHelper>();
        BehaviorData = AIHelper.BehaviorDecisionData.Find(x => x.Name == BehaviorDataName);
        if (BehaviorData == null) {
            IsCorrectlyConfigured = false;
            return IsCorrectlyConfigured;
        }
        if (AIHelper == null) {
            IsCorrectlyConfigured = false;
            return IsCorrectlyConfigured;
        }
        if (AIHelper.Blackboard == null) {
            IsCorrectlyConfigured = false;
            return IsCorrectlyConfigured;
        }
        if (AIHelper.Blackboard.SelfGameCharacter == null) {
            IsCorrectlyConfigured = false;
            return IsCorrectlyConfigured;
        }
        if (AIHelper.Blackboard.SelfGameCharacter.playerMachine.AllIMapMoves == null) {
            IsCorrectlyConfigured = false;
            return IsCorrectlyConfigured;
        }
        // The move set is looked up by id on the blackboard, and its move names are then resolved
        // against the character's full move list.
        var moveSet = AIHelper.Blackboard.IMapMovesSetsToRun.Find(v => v.MoveSetId == CharacterMoveSetToRun);
        if (moveSet == null) {
            Debug.Log("[BT_UtilityDecisionMoveSet::Awake()] Moveset not found: " + CharacterMoveSetToRun);
                IsCorrectlyConfigured = false;
            return IsCorrectlyConfigured;
        }
        IMapMovesToRun.Clear();
        foreach (var moveId in moveSet.MoveIds) {
            var move = AIHelper.Blackboard.SelfGameCharacter.playerMachine.AllIMapMoves.Find(v => v.Name == moveId);
            if (move != null) {
                IMapMovesToRun.Add(move);
            }
            else {
                Debug.Log("[BT_UtilityDecisionMoveSet::Awake()], No IMapCharacterMove data find for name: " + moveId);
            }
        }
        return IsCorrectlyConfigured;
    }

    public override void OnChildStarted() {
        selfCharacter.playerMachine.ClearInputChargingBuffer();
        selfCharacter.playerMachine.ClearInputBuffer();
        if (IsUseInertia && !IsInertiaEnabled) {
            IsInertiaEnabled = true;
            LastTimeStartedCooldown = Time.time;
            CurrentFinalMultiplier = this.IntertiaUtilityBoost;
            CalculateUtility();
        }
    }

    public override float GetUtility() {
        // Int roll of 0..99. At a setting of 0 the cached score and TargetMove never change
        // here.
        if (Random.Range(0,100) >= 100 - GlobalAIHelper.Instance.currentDifficulty.PercentChanceToRecalcUtility) {
            TimeForLastUtilityRecalc = Time.time;
            CalculateUtility();
        }
        return CurrentUtility + CurrentUtility * FinalGlobalMultiplier;
    }

    /// <summary>
    /// TargetMove is replaced only on the full path, after the cooldown has passed. Every earlier
    /// return leaves it as it was.
    /// </summary>
    public virtual void CalculateUtility() {
        // Failed setup is retried here, so data that becomes available later can still be picked
        // up. While setup keeps failing, the cached score is returned unchanged.
        if (!IsCorrectlyConfigured) {
            TryInit();
            if (!IsCorrectlyConfigured) {
                return;
            }
        }
        if (BehaviorData == null) {
            Debug.LogError("[BT_UtilityDecisionMoveSet], No Behavior data found. Exiting calc utiltiy. Disabling");
            IsCorrectlyConfigured = false;
            return;
        }
        if (BehaviorData.Contexts == null) {
            Debug.LogError("[BT_UtilityDecisionMoveSet], No context for behavior data found. Exiting calc utiltiy. Disabling");
            IsCorrectlyConfigured = false;
            return;
        }

        var timeForCalc = Time.time - LastTimeStartedCooldown;
        if (timeForCalc > CooldownPeriod) {
            IsInertiaEnabled = false;
            CurrentFinalMultiplier = 0f;
        }
        else {
            CurrentFinalMultiplier = Mathf.Lerp(IntertiaUtilityBoost, 0f, timeForCalc);
            CurrentUtility = CurrentUtilityNoMult + CurrentUtilityNoMult * CurrentFinalMultiplier;
            return;
        }
        IMapCharacterMove bestTarget = null;
        float bestUtility = 0f;

        if (BehaviorData.Contexts.Count > 0) {

            foreach  (var move in IMapMovesToRun){
                // Skips moves flagged UtilityZeroIsOn. It also skips moves whose IsAirMove equals
                // the grounded state, meaning an air move while grounded or a ground move while
                // airborne, unless IsAirGroundMove allows both.
                if (move.UtilityZeroIsOn || ((move.IsAirMove == selfCharacter.playerMachine.IsCharacterGrounded() && !move.IsAirGroundMove))) {
                    continue;
                }
                int contextsMultiplied = 1;

                BehaviorData.Contexts[0].ChoosenCharacterMove = move;
                BehaviorData.Contexts[0].TargetGameCharacter = CurrentTargetPlayer.Value;
                float contextUtility = BehaviorData.Contexts[0].GetUtility();

                // Cleared for each move, so it ends up holding the factors of the last eligible
                // move scored. Each entry is that context's own score rather than the running
                // product.
                Debug_LastUtilValues.Clear();
                for (int i = 1; i < BehaviorData.Contexts.Count; i++) {
                    BehaviorData.Contexts[i].ChoosenCharacterMove = move;
                    BehaviorData.Contexts[i].TargetGameCharacter = CurrentTargetPlayer.Value;
                    float incomingUtil = BehaviorData.Contexts[i].GetUtility();
                    contextUtility = contextUtility * incomingUtil;
                    contextsMultiplied++;
                    Debug_LastUtilValues.Add(BehaviorData.Contexts[i].Name, incomingUtil);
                }
                float floatModification = 1.0f - (1.0f / contextsMultiplied);
                float makeUpGround = (1.0f - contextUtility) * floatModification;
                contextUtility = contextUtility + (makeUpGround * contextUtility);
                // The strict comparison keeps the earlier move in the set on ties.
                if (contextUtility > bestUtility) {
                    bestUtility = contextUtility;
                    bestTarget = move;
                }
            }
        }
        else {
            Debug.Log("No contexts found for utilty");
            CurrentUtility = 0;
        }
        CurrentUtilityNoMult = bestUtility;
        CurrentUtility = bestUtility + bestUtility * CurrentFinalMultiplier;
        // Written even when no move qualifies, in which case TargetMove becomes null.
        TargetMove = bestTarget;
    }
}



/// <summary>
/// Picks the best other player while the shared TargetMove is placed in every context, and stores
/// the winner in TargetCharacter. It has no random gate and keeps no debug values.
/// </summary>
public class BT_UtilityDecisionTargetLocation : Decorator
{
    public bool IsUseInertia;
    bool IsInertiaEnabled;
    [SerializeField]
    float CurrentUtility;
    [SerializeField]
    float CurrentFinalMultiplier;
    float CurrentUtilityNoMult;
    float LastTimeStartedCooldown;
    public float IntertiaUtilityBoost = 2.0f;
    public float CooldownPeriod = 3.0f;
    public float FinalGlobalMultiplier;
    public string BehaviorDataName;
    public LordeNorGameCharacter TargetCharacter;
    public SharedIMapCharacterMove TargetMove;
    public BehaviorDecisionData BehaviorData;
    private LordeNorGameCharacter selfCharacter;
    private GameObject thischaracter;
    private PlayerCharacterAIHelper AIHelper;

    public override void OnAwake() {
        thischaracter = gameObject;
        selfCharacter = gameObject.GetComponent<LordeNorGameCharacter>();
        AIHelper = gameObject.GetComponent<PlayerCharacterAIHelper>();
        BehaviorData = AIHelper.BehaviorDecisionData.Find(x => x.Name == BehaviorDataName);
        if (BehaviorData == null) {
            Debug.Log("Cannot find behavior data for..." + BehaviorDataName);
        }
    }

    public override void OnChildStarted() {
        selfCharacter.playerMachine.ClearInputChargingBuffer();
        selfCharacter.playerMachine.ClearInputBuffer();
        if (IsUseInertia && !IsInertiaEnabled) {
            IsInertiaEnabled = true;
            LastTimeStartedCooldown = Time.time;
            CurrentFinalMultiplier = this.IntertiaUtilityBoost;
            CalculateUtility();
        }
    }

    /// <summary>
    /// Recalculates on every call. The cost of each query therefore grows with the number of
    /// players times the number of contexts, unless the cooldown window short-circuits it.
    /// </summary>
    public override float GetUtility() {
        CalculateUtility();
        return CurrentUtility + CurrentUtility * FinalGlobalMultiplier;
    }

    public virtual void CalculateUtility() {
        if (BehaviorData == null) {
            return;
        }
        var timeForCalc = Time.time - LastTimeStartedCooldown;
        if (timeForCalc > CooldownPeriod){
            IsInertiaEnabled = false;
            CurrentFinalMultiplier = 0f;
        }
        else {
            CurrentFinalMultiplier = Mathf.Lerp(IntertiaUtilityBoost, 0f, timeForCalc);
            CurrentUtility = CurrentUtilityNoMult + CurrentUtilityNoMult * CurrentFinalMultiplier;
            return;
        }
        LordeNorGameCharacter bestTarget = null;
        float bestUtility = 0f;

        if (BehaviorData.Contexts.Count > 0){
            // As in the defense decorator, dead players are still scored; only the character
            // itself is excluded.
            foreach  (var player in GameController.players.Values){
                if (player != selfCharacter.MyPlayer){
                    int contextsMultiplied = 1;
                    BehaviorData.Contexts[0].TargetGameCharacter = player.gameCharacterScript;
                    BehaviorData.Contexts[0].ChoosenCharacterMove = TargetMove.Value;
                    float contextUtility = BehaviorData.Contexts[0].GetUtility();
                    for (int i = 1; i < BehaviorData.Contexts.Count; i++) {
                        BehaviorData.Contexts[i].TargetGameCharacter = player.gameCharacterScript;
                        BehaviorData.Contexts[i].ChoosenCharacterMove = TargetMove.Value;
                        contextUtility = contextUtility * BehaviorData.Contexts[i].GetUtility();
                        contextsMultiplied++;
                    }
                    float floatModification = 1.0f - (1.0f / contextsMultiplied);
                    float makeUpGround = (1.0f - contextUtility) * floatModification;
                    contextUtility = contextUtility + (makeUpGround * contextUtility);
                    if (contextUtility > bestUtility) {
                        bestUtility = contextUtility;
                        bestTarget = player.gameCharacterScript;
                    }
                }
            }
        }
        else {
            Debug.Log("No contexts found for utilty");
            CurrentUtility = 0;
        }
        CurrentUtilityNoMult = bestUtility;
        CurrentUtility = bestUtility + bestUtility * CurrentFinalMultiplier;
        // Null when no other player scored above 0. The inertia branch leaves the previous target
        // in place.
        TargetCharacter = bestTarget;
    }
}



/// <summary>
/// Uses the same selection as BT_UtilityDecisionTargetLocation, but behind the difficulty roll, and
/// it also skips dead players as well as the character itself.
/// </summary>
public class BT_UtilityDesicionTargetCharacter : Decorator
{
    public bool IsUseInertia;
    bool IsInertiaEnabled;
    [SerializeField]
    public float CurrentUtility;
    [SerializeField]
    float CurrentFinalMultiplier;
    float CurrentUtilityNoMult;
    float LastTimeStartedCooldown;
    public float IntertiaUtilityBoost = 2.0f;
    public float CooldownPeriod = 3.0f;
    public float FinalGlobalMultiplier;
    [HideInInspector]
    public float TimeForLastUtilityRecalc;
    public string BehaviorDataName;
    public LordeNorGameCharacter TargetCharacter;
    public SharedIMapCharacterMove TargetMove;
    public BehaviorDecisionData BehaviorData;
    private LordeNorGameCharacter selfCharacter;
    private GameObject thischaracter;
    private PlayerCharacterAIHelper AIHelper;
    public Dictionary<string, float> Debug_LastUtilValues = new Dictionary<string, float>();

    public override void OnAwake() {
        thischaracter = gameObject;
        selfCharacter = gameObject.GetComponent<LordeNorGameCharacter>();
        AIHelper = gameObject.GetComponent<PlayerCharacterAIHelper>();
        BehaviorData = AIHelper.BehaviorDecisionData.Find(x => x.Name == BehaviorDataName);
        if (BehaviorData == null) {
            Debug.Log("Cannot find behavior data for..." + BehaviorDataName);
        }
    }

    public override void OnChildStarted() {
        selfCharacter.playerMachine.ClearInputChargingBuffer();
        selfCharacter.playerMachine.ClearInputBuffer();
        if (IsUseInertia && !IsInertiaEnabled) {
            IsInertiaEnabled = true;
            LastTimeStartedCooldown = Time.time;
            CurrentFinalMultiplier = this.IntertiaUtilityBoost;
            CalculateUtility();
        }
    }

    public override float GetUtility() {
        // Int roll of 0..99. At a setting of 0 the cached target is kept.
        if (Random.Range(0,100) >= 100 - GlobalAIHelper.Instance.currentDifficulty.PercentChanceToRecalcUtility) {
            CalculateUtility();
            TimeForLastUtilityRecalc = Time.time;
        }
        return CurrentUtility + CurrentUtility * FinalGlobalMultiplier;
    }

    public virtual void CalculateUtility() {
        if (BehaviorData == null) {
            return;
        }
        var elapsed = Time.time - LastTimeStartedCooldown;
        if (elapsed > CooldownPeriod){
            IsInertiaEnabled = false;
            CurrentFinalMultiplier = 0f;
        }
        else {
            CurrentFinalMultiplier = Mathf.Lerp(IntertiaUtilityBoost, 0f, elapsed);
            CurrentUtility = CurrentUtilityNoMult + CurrentUtilityNoMult * CurrentFinalMultiplier;
            return;
        }
        LordeNorGameCharacter chosenCharacter = null;
        float highestUtility = 0f;

        if (BehaviorData.Contexts.Count > 0){
            foreach  (var candidate in GameController.players.Values){
                // Skipping dead players here means a match with no living opponents scores 0 and
                // sets TargetCharacter to null.
                if (candidate == selfCharacter.MyPlayer || !candidate.isAlive){
                    continue;
                }
                Debug_LastUtilValues.Clear();
                int multipliedCount = 1;
                var firstContext = BehaviorData.Contexts[0];
                firstContext.TargetGameCharacter = candidate.gameCharacterScript;
                firstContext.ChoosenCharacterMove = TargetMove.Value;
                float candidateUtility = firstContext.GetUtility();
                for (int index = 1; index < BehaviorData.Contexts.Count; index++) {
                    var context = BehaviorData.Contexts[index];
                    context.TargetGameCharacter = candidate.gameCharacterScript;
                    context.ChoosenCharacterMove = TargetMove.Value;
                    candidateUtility *= context.GetUtility();
                    multipliedCount++;
                    Debug_LastUtilValues.Add(context.Name, candidateUtility);
                }
                // The same compensation as in the other decorators: (1 - p) * (1 - 1/n) is added
                // back as a fraction of p. Example: p = 0.4 with n = 2 gives 0.52.
                float compensation = (1.0f - candidateUtility) * (1.0f - (1.0f / multipliedCount));
                candidateUtility += compensation * candidateUtility;
                if (candidateUtility > highestUtility) {
                    highestUtility = candidateUtility;
                    chosenCharacter = candidate.gameCharacterScript;
                }
            }
        }
        else {
            Debug.Log("No contexts found for utilty");
            CurrentUtility = 0;
        }
        CurrentUtilityNoMult = highestUtility;
        CurrentUtility = highestUtility + highestUtility * CurrentFinalMultiplier;
        // Set from the winning candidate's game character, or null when no living opponent scored
        // above 0.
        TargetCharacter = chosenCharacter;
    }
}



/// <summary>
/// Normalizes the AI helper's AttackModifier over default bounds of 0 to 1, unless the curve
/// parameters carry their own bounds.
/// </summary>
[CreateAssetMenu(menuName = "Util Consideration/Attack Percent")]
public class UC_AttackPercent : UtilityConsideration
{
    public override float CalculateUtilty (UtilityContext context) {
        // Defaults are written into the context's CurveParameter, which the curve then reads when
        // it normalizes.
        if (context.CurveParameter.MinType == ParameterValueTypes.UseConsiderationDefault) {
            context.CurveParameter.SetMinValueFromConsideration(0);
        }
        if (context.CurveParameter.MaxType == ParameterValueTypes.UseConsiderationDefault) {
            context.CurveParameter.SetMaxValueFromConsideration(1f);
        }
        var modifier = context.AIHelper.AttackModifier;
        var value = context.Curve.GetNormalizedValue(modifier, context.CurveParameter);
        return value;
    }
}



/// <summary>
/// Scores a move by its highest hit value against any other character standing on a node that one
/// of its non-movement vectors influences.
/// </summary>
[CreateAssetMenu(menuName = "Util Consideration/Hit Chance of iMapMove")]
public class UC_ChanceOfIMapHittingAnyPlayer : UtilityConsideration
{
    public override float CalculateUtilty (UtilityContext context) {
        // Returns 0 when no move is set, which in a multiplied chain makes the whole decorator
        // score 0.
        if (context.ChoosenCharacterMove == null) {
            Debug.Log("Calcutility, UC_DistanceIMapMoveToTargetPlayer, no selected move set");
            return 0f;
        }

        if (context.CurveParameter.MinType == ParameterValueTypes.UseConsiderationDefault) {
            context.CurveParameter.SetMinValueFromConsideration(0f);
        }
        if (context.CurveParameter.MaxType == ParameterValueTypes.UseConsiderationDefault) {
            context.CurveParameter.SetMaxValueFromConsideration(1f);
        }

        var returnUtil = 0f;
        var chanceOfIMapMoveHittingAnyPlayer = 0f;
        foreach(var vector in context.ChoosenCharacterMove.MoveVectors) {
            // Vectors that move the character are skipped; only the remaining vectors are checked
            // for characters they could hit.
            if (vector.IsCharacterMoveVector) {
                continue;
            }
            foreach (var influencedNode in vector.InfluencedNodes) {
                if (influencedNode.WorldNode != null) {
                    foreach (var blackboard in influencedNode.WorldNode.CharactersAtNode) {
                        // Characters are compared by game character, so a node occupied only by
                        // this AI adds nothing.
                        if (blackboard.SelfGameCharacter != context.AIHelper.Blackboard.SelfGameCharacter) {
                            // The value depends only on the node, so several characters on one
                            // node give the same value. The highest value across nodes is kept,
                            // starting from 0.
                            returnUtil = IMapCharacterMove.GetUtilityValueForPotentialMove (influencedNode);
                            if (returnUtil > chanceOfIMapMoveHittingAnyPlayer){
                                chanceOfIMapMoveHittingAnyPlayer = returnUtil;
                            }
                        }
                    }
                }
            }
        }
        var value = context.Curve.GetNormalizedValue (chanceOfIMapMoveHittingAnyPlayer, context.CurveParameter);
        return value;
    }
}


/// <summary>
/// Feeds 0.5 through the curve with a newly constructed UtilityCurveParameterData. The context's
/// own curve parameters are ignored, so the result depends only on the curve.
/// </summary>
[CreateAssetMenu(menuName = "Util Consideration/Constant")]
public class UC_Constant : UtilityConsideration
    {
        public override float CalculateUtilty (UtilityContext context) {
            UtilityCurveParameterData newData = new UtilityCurveParameterData();
            float value = context.Curve.GetNormalizedValue(.5f, newData);
            return value;
        }
    }
/// <summary>
/// Works like UC_AttackPercent but reads DefenseModifier, again over default bounds of 0 to 1.
/// </summary>
[CreateAssetMenu(menuName = "Util Consideration/Defense Percent")]
public class UC_DefensePercent : UtilityConsideration
{
    public override float CalculateUtilty (UtilityContext context) {
        if (context.CurveParameter.MinType == ParameterValueTypes.UseConsiderationDefault) {
            context.CurveParameter.SetMinValueFromConsideration(0);
        }
        if (context.CurveParameter.MaxType == ParameterValueTypes.UseConsiderationDefault) {
            context.CurveParameter.SetMaxValueFromConsideration(1f);
        }
        var modifier = context.AIHelper.DefenseModifier;
        var value = context.Curve.GetNormalizedValue(modifier, context.CurveParameter);
        return value;
    }
}

/// <summary>
/// Scores the distance between this AI and the target over default bounds of 0 to 100, after
/// optional clamping.
/// </summary>
[CreateAssetMenu(menuName = "Util Consideration/Distance to target attack player")]
public class UC_DistanceToTargetAttackPlayer : UtilityConsideration
{
    public override float CalculateUtilty (UtilityContext context) {
        // A missing target, or a target without a player, scores 0 directly instead of going
        // through the curve.
        if (context.TargetGameCharacter == null) {
            return 0;
        }
        if (context.TargetGameCharacter.MyPlayer == null) {
            return 0;
        }
        if (context.CurveParameter.MinType == ParameterValueTypes.UseConsiderationDefault) {
            context.CurveParameter.SetMinValueFromConsideration(0f);
        }
        if (context.CurveParameter.MaxType == ParameterValueTypes.UseConsiderationDefault) {
            context.CurveParameter.SetMaxValueFromConsideration(100f);
        }

        float distance = 0;
        // A dead target keeps a distance of 0, so it is scored as if it stood at the AI's
        // position.
        if (context.TargetGameCharacter.MyPlayer.isAlive) {
            distance = Vector2.Distance(context.AIHelper.Blackboard.GetCurrrentPosition(), context.TargetGameCharacter.AIBlackboard.GetCurrrentPosition());
        }
        // With default minimum clamping only a negative distance is replaced, and Vector2.Distance
        // does not return one. With custom clamping, any distance below MinClampThreshold becomes
        // MinClampConstant.
        if (context.CurveParameter.MinClampType == ParameterValueTypes.UseConsiderationDefault){
            if (distance < 0) {
                distance = context.CurveParameter.MinClampConstant;
            }
        }
        else {
            if (distance < context.CurveParameter.MinClampThreshold) {
                distance = context.CurveParameter.MinClampConstant;
            }
        }
        // With default maximum clamping, any distance above 1 becomes MaxClampConstant. Example
        // with custom clamping: threshold 50 and constant 100 turn a distance of 60 into 100
        // before normalization.
        if (context.CurveParameter.MaxClampType == ParameterValueTypes.UseConsiderationDefault){
            if (distance > 1f) {
                distance = context.CurveParameter.MaxClampConstant;
            }
        }
        else {
            if (distance > context.CurveParameter.MaxClampThreshold) {
                distance = context.CurveParameter.MaxClampConstant;
            }
        }
        var value = context.Curve.GetNormalizedValue(distance, context.CurveParameter);
        return value;
    }
}

/// <summary>
/// Scores a move by the largest projected damage among its vectors that have a hitbox, over default
/// bounds of 0 to 150.
/// </summary>
[CreateAssetMenu(menuName = "Util Consideration/IMap move damage")]
public class UC_IMapDamage : UtilityConsideration
{
    public override float CalculateUtilty (UtilityContext context) {
        if (context.ChoosenCharacterMove == null) {
            Debug.Log("Calcutility, UC_IMapDamage, no selected move set");
            return 0f;
        }

        if (context.CurveParameter.MinType == ParameterValueTypes.UseConsiderationDefault) {
            context.CurveParameter.SetMinValueFromConsideration(0f);
        }
        if (context.CurveParameter.MaxType == ParameterValueTypes.UseConsiderationDefault) {
            context.CurveParameter.SetMaxValueFromConsideration(150f);
        }
        var damageReturn = 0f;
        var highestDamage = 0f;
        // Vectors without a Hitbox are ignored. If there are none at all, 0 is normalized, and a
        // move whose damages are all 0 or below also yields 0.
        foreach (var imapVector in context.ChoosenCharacterMove.MoveVectors) {
            if (imapVector.Hitbox != null) {
                damageReturn = imapVector.Hitbox.GetProjectedDamage();
                if (damageReturn > highestDamage) {
                    highestDamage = imapVector.Hitbox.GetProjectedDamage();
                }
            }
        }
        var value = context.Curve.GetNormalizedValue(highestDamage, context.CurveParameter);
        return value;
    }
}
