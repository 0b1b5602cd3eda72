/*
 * Per-character AI state. AIBlackboard holds the character, its moves, its move sets and its
 * current nav-mesh node. PlayerCharacterAIHelper owns that blackboard, the named behavior decision
 * data, and a randomly drifting attack/defense balance. Init must run before tasks rely on the
 * blackboard: it initializes the blackboard, then every utility context, then starts the periodic
 * re-roll. UpdateAllInfo refreshes the node and the move influencers, and callers must set
 * CharacterTransformLocation first because the node lookup uses that field.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class IMapMoveSet
{
    public string MoveSetId;

    public List<string> MoveIds;

    [NonSerialized]
    public List<IMapCharacterMove> Moves = new List<IMapCharacterMove>();

    [NonSerialized]
    AIBlackboard Blackboard;

    /// <summary>
    /// Resolves names against the blackboard's CharacterMoveOptions, which must already be set;
    /// unknown names are dropped. Moves is not cleared, so a second Init appends the same moves
    /// again.
    /// </summary>
    public void Init(AIBlackboard blackboard)
    {
        this.Blackboard = blackboard;

        foreach(string move in MoveIds)
        {
            IMapCharacterMove tempMove = blackboard.CharacterMoveOptions.Find(m=>m.Name==move);
            if(tempMove!=null)
            {
                Moves.Add(tempMove);
            }
        }

    }

}


//used to store data shared between callers that need more context info
[Serializable]
public class AIBlackboard
{
    [HideInInspector]
    public LordeNorGameCharacter SelfGameCharacter;
    volatile float Health;
    volatile float MaxHealth;

    [HideInInspector]
    public List<IMapCharacterMove> CharacterMoveOptions; //list of all moves

    [HideInInspector]
    public Vector2 CharacterTransformLocation;

    NavMeshNode CurrentClosestNode;

    [HideInInspector]
    public NavMeshGrid NavGrid;

    public List<IMapMoveSet> IMapMovesSetsToRun = new List<IMapMoveSet>();

    public NavMeshNode GetCurrentNode()
    {
        return CurrentClosestNode;
    }

    public float GetCurrentHealth()
    {
        return SelfGameCharacter.GetHealthValue();
    }

    public float GetMaxHealth()
    {
        return SelfGameCharacter.maxHealth;
    }

    public Vector2 GetCurrrentPosition()
    {
        return SelfGameCharacter.transform.position;
    }

    public void Init(LordeNorGameCharacter thisCharacter, NavMeshGrid navgrid)
    {
        SelfGameCharacter = thisCharacter;
        NavGrid = navgrid;
        MaxHealth = thisCharacter.maxHealth;

        CharacterMoveOptions = thisCharacter.playerMachine.AllIMapMoves;

        // Moves are initialized, then move sets, and only then is each move activated in a
        // separate pass.
        foreach (IMapCharacterMove move in CharacterMoveOptions)
        {
            move.Init(this);
        }

        foreach (IMapMoveSet moveSet in IMapMovesSetsToRun)
        {
            moveSet.Init(this);
        }

        foreach (IMapCharacterMove move in CharacterMoveOptions)
        {
            move.ActivateMove();
        }

    }

    public void UpdateNavMeshInfo()
    {
        // Unregisters from the old node first, so the character is listed at no more than one
        // node. If NavGrid is null, it returns with CurrentClosestNode still pointing at the old
        // node.
        if (CurrentClosestNode != null)
        {
            CurrentClosestNode.CharactersAtNode.Remove(this);
        }

        if (NavGrid == null)
        {
            return;
        }
        // Looks up the stored CharacterTransformLocation, not the live transform. A null result
        // leaves the character registered nowhere.
        CurrentClosestNode = NavGrid.WorldToGrid(CharacterTransformLocation);

        if (CurrentClosestNode != null)
        {
            CurrentClosestNode.CharactersAtNode.Add(this);
        }
    }

    public void UpdateIMapMoveInfluencers()
    {
        if (CharacterMoveOptions != null)
        {
            foreach (IMapCharacterMove move in CharacterMoveOptions)
            {
                move.UpdateIMapInfluencers();
            }
        }
    }

    public void UpdateAllInfo()
    {
        UpdateNavMeshInfo();
        UpdateIMapMoveInfluencers();
    }

}

public class PlayerCharacterAIHelper : MonoBehaviour
{

    public AIBlackboard Blackboard = new AIBlackboard();

    [HideInInspector]
    public float ReevaulateModifiersXSeconds = 1.0f;
    public float DefenseCharacteristic=0.5f;
    public float AttackCharacteristic = 0.5f;
    public float RecoverabilityCharacteristic = 0.5f;

    public float DefenseModifier=0.5f;
    public float AttackModifier=0.5f;

    public List<BehaviorDecisionData> BehaviorDecisionData = new List<BehaviorDecisionData>();


    bool isDefense;
    float ChangeAmount;

    public void Init(LordeNorGameCharacter thisCharacter, NavMeshGrid navgrid)
    {
        Blackboard.Init(thisCharacter,navgrid);
        foreach (BehaviorDecisionData decisionData in BehaviorDecisionData)
        {
            foreach(UtilityContext context in decisionData.Contexts)
            {
                context.Init(thisCharacter);
            }
        }
        // The method is invoked by name, so renaming it stops the repeat. The interval is read
        // only here, so later changes to ReevaulateModifiersXSeconds have no effect.
        InvokeRepeating("ReevaulateCharacteristics", 0.0f, ReevaulateModifiersXSeconds);
    }

    public void ReevaulateCharacteristics()
    {
        // With DefenseCharacteristic 0.5, about half the re-rolls raise defense. For example, a
        // modifier of 0.5 raised by 0.3 gives 0.8; a further raise of 0.4 is capped at 0.95.
        isDefense = DefenseCharacteristic > UnityEngine.Random.Range(0f, 1f);
        ChangeAmount = UnityEngine.Random.Range(0.1f, 0.6f);

        if(isDefense)
        {
            DefenseModifier = Mathf.Min(DefenseModifier + ChangeAmount, 0.95f);
        }
        else
        {
            DefenseModifier = Mathf.Max(DefenseModifier - ChangeAmount, 0.05f);
        }

        // Attack and defense always sum to 1, so after the first re-roll both stay within 0.05 to
        // 0.95.
        AttackModifier = 1 - DefenseModifier;
    }

}
