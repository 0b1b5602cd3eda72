/*
 * Projects each character move onto the navigation grid as weighted influences that the AI reads
 * as danger. IMapCharacterMove.Init hands its blackboard to every IMapVector. Each vector's Init
 * then walks from Origin toward SimpleDistance one grid unit at a time and records one
 * IMapMoveWorldInfluence per step, holding a cell offset and a falling weight. While the move is
 * active, UpdateIMapInfluencers takes each influence off its old NavMeshNode and adds it at the
 * owner's current cell plus its offset, mirrored when facing left. Every add or remove makes that
 * node recompute its move danger, and the hitbox observer switches influence types between
 * potential and active.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BehaviorDesigner.Runtime;

#region IMapMoveWorldInfluenceDEBUGGER
/// <summary>
/// Gizmo component that InitDebugNode attaches to a spawned debug object; it draws one sphere at
/// its influence's current node.
/// </summary>
public class IMapMoveWorldInfluenceDebugger : MonoBehaviour
{
    public IMapMoveWorldInfluence influence;

    private void OnDrawGizmos()
    {
        // Influences that are off the grid draw nothing, whether never placed or out of bounds on
        // the last update.
        if (influence.WorldNode == null)
            return;

        // Draws only while the main camera is the one rendering the gizmos.
        if (Camera.current != Camera.main)
            return;
        
        // Each type has its own base radius scaled by InfluencePercent, so a potential hitbox at
        // weight 0.5 draws with radius 4.95 × 0.5 = 2.475.
        if (influence.InfluenceType == IMapMoveInfluenceType.PotentialHitbox)
        {
            Gizmos.color = Color.yellow; //potential collision
            Gizmos.DrawSphere(influence.WorldNode.Position, 4.95f * influence.InfluencePercent);
        }

        if(influence.InfluenceType == IMapMoveInfluenceType.CharacterMove)
        {
            Gizmos.color = Color.green; //character move
            Gizmos.DrawSphere(influence.WorldNode.Position, 5.75f * influence.InfluencePercent);
        }

        if (influence.InfluenceType == IMapMoveInfluenceType.ActiveHitbox)
        {
            Gizmos.color = Color.red; //colliding at node
            Gizmos.DrawSphere(influence.WorldNode.Position, 6.2f * influence.InfluencePercent);
        }
    }
}
#endregion
#region IMap Influence Node Classes
/// <summary>
/// One weighted cell of a move, stored as an offset from the owner's current cell and linked to at
/// most one NavMeshNode at a time through WorldNode.
/// </summary>
public class IMapMoveWorldInfluence
{
    [HideInInspector]
    public IMapCharacterMove        IMapMove;

    [HideInInspector]
    public NavMeshNode              WorldNode;

    /// <summary>
    /// Weight of this cell, which falls by the vector's drop-off at each step after the first; it
    /// scales both the utility scores and the gizmo size.
    /// </summary>
    public float                    InfluencePercent;

    /// <summary>
    /// Projected hitbox damage and knockback, read once in IMapVector.Init; zero for character-move
    /// vectors and for vectors without a hitbox.
    /// </summary>
    public float                    MoveDamage;
    public float                    MoveKnockback;
    /// <summary>
    /// Cell offsets from the owner's current node, made by truncating the local point; X is
    /// mirrored when the owner faces left.
    /// </summary>
    public int                      RelativeX;
    public int                      RelativeY;
    /// <summary>
    /// Step number along the vector, 0 at the origin.
    /// </summary>
    public int                      Index;

    /// <summary>
    /// Starts as CharacterMove or PotentialHitbox depending on the vector; MoveOn and MoveOff
    /// overwrite it in place for every influence of a vector.
    /// </summary>
    public IMapMoveInfluenceType    InfluenceType;

    [NonSerialized]
    public AIBlackboard OwnerAIBlackboard;

    private IMapMoveWorldInfluenceDebugger DebugNode;



    /// <summary>
    /// Stores each argument as given. WorldNode is normally null here and is set later by
    /// AddToWorld, so building an influence does not touch the grid.
    /// </summary>
    public void Init(AIBlackboard owner, IMapMoveInfluenceType type, NavMeshNode worldnode, int index, int relativeX, 
        int relativeY, float influenceAmnt, float movedamage = 0, float moveknockback = 0, IMapCharacterMove move = null)
    {
        OwnerAIBlackboard   = owner;
        InfluenceType       = type;
        WorldNode           = worldnode;
        MoveDamage          = movedamage;
        MoveKnockback       = moveknockback;
        RelativeX           = relativeX;
        RelativeY           = relativeY;
        Index               = index;
        InfluencePercent    = influenceAmnt;
        IMapMove            = move;

        // A debug object is made only when global influence debugging is on and the owning move
        // exists and has debugging enabled; the nested ifs check for a null move before its flag
        // is read.
        if (GlobalAIHelper.Instance.IsDebugInfluencesMode)
            if (IMapMove != null)
                if (IMapMove.DebuggingModeOn)
                    InitDebugNode();
    }

    #region Debug
    public void InitDebugNode() //debug
    {
        // Spawns the Resources prefab named Influence and points a new debugger component back at
        // this influence.
        GameObject go       = UnityEngine.Object.Instantiate(Resources.Load("Influence")) as GameObject;

        DebugNode           = go.AddComponent<IMapMoveWorldInfluenceDebugger>();
        DebugNode.influence = this;
    }
    #endregion

    /// <summary>
    /// Expects the influence to be off the grid already, because it does not leave any previous
    /// node; UpdateIMapInfluencers calls RemoveFromWorld first for that reason.
    /// </summary>
    public void AddToWorld(NavMeshNode worldnode)
    {
        WorldNode = worldnode;
        WorldNode.MoveInfluencersAtNode.Add(this);
        // The node recomputes its move danger on every add, so its value counts this influence at
        // once.
        WorldNode.CalcNodeDangerValueFromMoves_MaxValue();
    }
    /// <summary>
    /// Leaves the grid untouched when the influence is already unplaced, and in every case ends
    /// with WorldNode null.
    /// </summary>
    public void RemoveFromWorld()
    {
        if (WorldNode != null)
        {
            WorldNode.MoveInfluencersAtNode.Remove(this);
            WorldNode.CalcNodeDangerValueFromMoves_MaxValue();
        }

        WorldNode           = null;
    }

}
#endregion
#region IMap Base Classes
/// <summary>
/// One straight line of a move, running from Origin to the point SimpleDistance relative to the
/// owner and split into grid-unit steps. It also observes its Hitbox, so the type of its influences
/// follows the hitbox's active state.
/// </summary>
[System.Serializable]
public class IMapVector : HitboxOnObserver
{
    [NonSerialized]
    public IMapCharacterMove                OwnerMove;

    public LordeNorHitbox                 Hitbox;

    /// <summary>
    /// True makes Init emit CharacterMove influences with no damage; false emits PotentialHitbox
    /// influences carrying the hitbox's projected damage and knockback.
    /// </summary>
    public bool                             IsCharacterMoveVector;

    public Vector2                          Origin;
    /// <summary>
    /// Used as the end point that the steps move toward, not as a length.
    /// </summary>
    public Vector2                          SimpleDistance;
    public float                            SimpleSpeed;

    [HideInInspector]
    public List<IMapMoveWorldInfluence>     InfluencedNodes = new List<IMapMoveWorldInfluence>();

    /// <summary>
    /// Scratch values for UpdateIMapInfluencers, overwritten on each call.
    /// </summary>
    private NavMeshNode currentNode;
    private int modifierX;
    private int modifierY;
    private int TargetX;
    private int TargetY;

    /// <summary>
    /// The influences start from Origin raised by half the controller height.
    /// </summary>
    public void Init(IMapCharacterMove owner)
    {
        Vector2 origin = Origin;
        origin.y += (owner.OwnerBlackboard.SelfGameCharacter.playerMachine.controller.height / 2);

        // Taking the old influences off the grid and clearing prevents duplicate influences when
        // the vector is initialised again.
        foreach (IMapMoveWorldInfluence influencedNode in InfluencedNodes)
            influencedNode.RemoveFromWorld();
        InfluencedNodes.Clear();
        // The first two influences get this weight, and each later step loses one
        // hitboxValueDropOff.
        float hitboxValue           = GlobalAIHelper.IMAP_StartingHitboxValueSelfChar;
        float hitboxValueDropOff    = GlobalAIHelper.IMap_ActiveHitboxChanceDropoffWDist;
        // Registers this vector so that the hitbox's active state reaches HitboxIsActive.
        if (Hitbox != null)
            Hitbox.HiboxActiveObservers.Add(this); //HitboxObserver

        // Set before the branches below, because they read its blackboard for every influence.
        OwnerMove = owner;
        if (IsCharacterMoveVector)
        {
            // The number of steps plus one. For a path 2.5 units long, unitDist is 3.5 and the
            // loop runs for i = 0 to 3, which gives five influences counting the origin.
            float           unitDist = (Vector2.Distance(origin, SimpleDistance) / NavMeshGrid.UnitSize) + 1;
            IMapMoveWorldInfluence node = new IMapMoveWorldInfluence();
            Vector2         nextWorldUnitVector = origin;

            // The column offset divides by UnitSize and the row offset by 7.5 × √3; both casts
            // truncate toward zero, so -0.4 and 0.4 both give 0.
            node.Init(OwnerMove.OwnerBlackboard, IMapMoveInfluenceType.CharacterMove, null, 0, (int)(nextWorldUnitVector.x / NavMeshGrid.UnitSize), 
                (int)(nextWorldUnitVector.y / (7.5f * Mathf.Sqrt(3))), hitboxValue, 0, 0, owner);
            InfluencedNodes.Add(node);

            for (int i = 0; i < unitDist; i++)
            {
                node                = new IMapMoveWorldInfluence();
                // MoveTowards stops at the end point, so steps past it repeat that point; in the
                // 2.5-unit example, indices 3 and 4 share the end cell.
                nextWorldUnitVector = Vector2.MoveTowards(nextWorldUnitVector, SimpleDistance, NavMeshGrid.UnitSize);

                node.Init(OwnerMove.OwnerBlackboard, IMapMoveInfluenceType.CharacterMove, null, (i + 1), (int)(nextWorldUnitVector.x / NavMeshGrid.UnitSize),
                    (int)(nextWorldUnitVector.y / (7.5f * Mathf.Sqrt(3))), hitboxValue, 0, 0, owner);
                // Lowered after use, so index n gets start − (n − 1) × drop-off for n ≥ 1. The
                // value is not clamped, so long vectors can reach zero or negative weights.
                hitboxValue -= hitboxValueDropOff;
                InfluencedNodes.Add(node);
            }
        }
        else
        {
            float           unitDist = (Vector2.Distance(origin, SimpleDistance) / NavMeshGrid.UnitSize) + 1;
            IMapMoveWorldInfluence node = new IMapMoveWorldInfluence();
            Vector2         nextWorldUnitVector = origin;

            // Damage and knockback are projected here only, so later hitbox changes reach the
            // influences only when Init runs again.
            if (Hitbox != null)
            {
                node.Init( OwnerMove.OwnerBlackboard, IMapMoveInfluenceType.PotentialHitbox, null, 0, (int)(nextWorldUnitVector.x / NavMeshGrid.UnitSize), 
                    (int)(nextWorldUnitVector.y / (7.5f * Mathf.Sqrt(3))), hitboxValue, Hitbox.GetProjectedDamage(), Hitbox.GetProjectedKnockback(), owner);
            }
            else
            {
                node.Init(OwnerMove.OwnerBlackboard, IMapMoveInfluenceType.PotentialHitbox, null, 0, (int)(nextWorldUnitVector.x / NavMeshGrid.UnitSize), 
                    (int)(nextWorldUnitVector.y / (7.5f * Mathf.Sqrt(3))), hitboxValue, 0, 0, owner);
            }

            InfluencedNodes.Add(node);

            for (int i = 0; i < unitDist; i++)
            {
                node                = new IMapMoveWorldInfluence();
                nextWorldUnitVector = Vector2.MoveTowards(nextWorldUnitVector, SimpleDistance, NavMeshGrid.UnitSize);

                if (Hitbox != null)
                {
                    node.Init(OwnerMove.OwnerBlackboard, IMapMoveInfluenceType.PotentialHitbox, null, (i + 1), (int)(nextWorldUnitVector.x / NavMeshGrid.UnitSize), 
                        (int)(nextWorldUnitVector.y / (7.5f * Mathf.Sqrt(3))), hitboxValue, Hitbox.GetProjectedDamage(), Hitbox.GetProjectedKnockback(), owner);
                }
                else
                {
                    node.Init(OwnerMove.OwnerBlackboard, IMapMoveInfluenceType.PotentialHitbox, null, (i + 1), (int)(nextWorldUnitVector.x / NavMeshGrid.UnitSize), 
                        (int)(nextWorldUnitVector.y / (7.5f * Mathf.Sqrt(3))), hitboxValue, 0, 0, owner);
                }

                hitboxValue -= hitboxValueDropOff;
                InfluencedNodes.Add(node);
            }

        }
    }

    //hitbox observer
    public void HitboxIsActive(bool IsON)
    {
        // Called by the observed hitbox; the type switch applies to the influences wherever they
        // sit now.
        if (IsON)
            MoveOn();
        else
            MoveOff();
    }

    /// <summary>
    /// Re-places every influence around the owner's current cell, and must be called after the
    /// owner moves because influences otherwise stay where they were last placed.
    /// </summary>
    public void UpdateIMapInfluencers()
    {
        // Reset so that an owner moving slower than 0.1 gets no lead offset.
        modifierX = 0;
        modifierY = 0;

        // Counted forward like the offsets, so moving against the facing gives -1.
        if (Mathf.Abs(OwnerMove.OwnerBlackboard.SelfGameCharacter.playerMachine.controller.CurrentVelocity.x) > 0.1f)
            modifierX = (OwnerMove.OwnerBlackboard.SelfGameCharacter.playerMachine.controller.CurrentVelocity.x > 0f) == OwnerMove.OwnerBlackboard.SelfGameCharacter.playerMachine.facingRight ? 1 : -1;

        // Once vertical speed passes 0.1, the lead follows the sign of the input direction rather
        // than the velocity; a zero or negative direction gives -1.
        if (Mathf.Abs(OwnerMove.OwnerBlackboard.SelfGameCharacter.playerMachine.controller.CurrentVelocity.y) > 0.1f)
        {
            if (OwnerMove.OwnerBlackboard.SelfGameCharacter.playerMachine.moveDirection.y > 0d)
                modifierY = 1;
            else
                modifierY = -1;
        }
        
        // Each influence is removed before being placed again, as AddToWorld requires, and one
        // whose target is out of bounds stays removed.
        foreach (IMapMoveWorldInfluence influencedNode in InfluencedNodes)
        {
            if (influencedNode.WorldNode != null)
                influencedNode.RemoveFromWorld();

            // With no current node the influence stays off the grid.
            if(OwnerMove.OwnerBlackboard.GetCurrentNode() == null)
            {
                Debug.Log("UpdateIMapInfluencers, player's current node not found.");
                continue;
            }

            currentNode = OwnerMove.OwnerBlackboard.GetCurrentNode();

            // Facing right adds the offsets, while facing left subtracts the X offset and lead.
            // Example: at cell (10, 4) with RelativeX 2 and RelativeY 1, facing and moving left
            // and not moving vertically, modifierX is 1 and the target is (10 − 2 − 1, 4 + 1) =
            // (7, 5).
            if (OwnerMove.OwnerBlackboard.SelfGameCharacter.playerMachine.facingRight)
            {
                TargetX = currentNode.X + influencedNode.RelativeX + modifierX;
                TargetY = currentNode.Y + influencedNode.RelativeY + modifierY;

                // Targets outside the grid array are skipped, which leaves the influence unplaced
                // until a later update lands in range.
                if ((TargetX >= 0) && (TargetY >= 0) && (TargetX < OwnerMove.OwnerBlackboard.NavGrid.Nodes.GetLength(0)) && (TargetY < OwnerMove.OwnerBlackboard.NavGrid.Nodes.GetLength(1)))
                {
                    NavMeshNode newWorldNode = OwnerMove.OwnerBlackboard.NavGrid.Nodes[TargetX, TargetY];
                    influencedNode.AddToWorld(newWorldNode);
                }
            }
            else
            {
                TargetX = currentNode.X - influencedNode.RelativeX - modifierX;
                TargetY = currentNode.Y + influencedNode.RelativeY + modifierY;

                if ((TargetX >= 0) && (TargetY >= 0) && (TargetX < OwnerMove.OwnerBlackboard.NavGrid.Nodes.GetLength(0)) && (TargetY < OwnerMove.OwnerBlackboard.NavGrid.Nodes.GetLength(1)))
                {
                    NavMeshNode newWorldNode = OwnerMove.OwnerBlackboard.NavGrid.Nodes[TargetX, TargetY];
                    influencedNode.AddToWorld(newWorldNode);
                }
            }
        }
    }

    /// <summary>
    /// Retypes the influences without moving them, so each node recomputes its move danger only on
    /// the next add or remove.
    /// </summary>
    public void MoveOn()
    {
        foreach (IMapMoveWorldInfluence influencedNode in InfluencedNodes)
        {
            influencedNode.InfluenceType = IMapMoveInfluenceType.ActiveHitbox; //update at same node, save from re-calcuating at new node
        }

    }
    /// <summary>
    /// Sets every influence to PotentialHitbox, including influences that began as CharacterMove.
    /// </summary>
    public void MoveOff()
    {
        foreach (IMapMoveWorldInfluence influencedNode in InfluencedNodes)
        {
            influencedNode.InfluenceType = IMapMoveInfluenceType.PotentialHitbox; //update at same node, save from re-calcuating at new node
        }

    }

}
#endregion
/// <summary>
/// A move the AI can choose. It owns the vectors that lay its influences on the grid, and
/// IsMoveActive decides whether those influences follow the owner.
/// </summary>
[System.Serializable]
public class IMapCharacterMove
{
    public string                           Name;

    [NonSerialized]
    public AIBlackboard                     OwnerBlackboard;

    public IMapCharacterMoveController      MoveController;

    public IMapCharacterMoveDPadDirectional Direction;
    public bool                             IsCharacterHoldToCharge;

    public bool                             IsAirMove;
    public bool                             IsAirGroundMove;

    public float                            MoveStartupLag;

    [HideInInspector]
    public bool                             IsMoveActive;

    public bool                             UtilityZeroIsOn;
    public bool                             DebuggingModeOn;

    public List<IMapVector>                 MoveVectors = new List<IMapVector>();

    /// <summary>
    /// Clears the active flag but leaves the influences on their current nodes; DeactivateMove also
    /// removes them.
    /// </summary>
    public void DisableMove()
    {
        UtilityZeroIsOn = true;
        IsMoveActive = false;
    }

    /// <summary>
    /// Same effect as ActivateMove.
    /// </summary>
    public void EnableeMove()
    {
        UtilityZeroIsOn = false;
        IsMoveActive = true;
    }

    /// <summary>
    /// The blackboard is stored first because each vector's Init reads it through this move.
    /// </summary>
    public void Init(AIBlackboard blackboard)
    {
        OwnerBlackboard = blackboard;
        foreach (IMapVector vector in MoveVectors)
        {
            vector.Init(this);
        }
    }

    #region Calculations
    /// <summary>
    /// Damage is divided by 150, weighted by InfluencePercent and halved, while an active hitbox
    /// ignores the weight. Example: damage 30 at weight 0.8 gives 0.2 × 0.8 × 0.5 = 0.08, or 0.2
    /// when active.
    /// </summary>
    public static float GetUtilityValueForMove(IMapMoveWorldInfluence IMapNode)
    {
        float value = (((IMapNode.MoveDamage / 150f) * IMapNode.InfluencePercent) * 0.5f);

        if (IMapNode.InfluenceType == IMapMoveInfluenceType.ActiveHitbox)
        {
            value = (IMapNode.MoveDamage / 150f); //active then final out
        }
            

        return value;
    }

    /// <summary>
    /// Same score plus 0.03, so the example above gives 0.11, or 0.23 when active.
    /// </summary>
    public static float GetUtilityValueForPotentialMove(IMapMoveWorldInfluence IMapNode)
    {
        float value = (((IMapNode.MoveDamage / 150f) * IMapNode.InfluencePercent) * 0.5f);

        if (IMapNode.InfluenceType == IMapMoveInfluenceType.ActiveHitbox)
        {
            value = (IMapNode.MoveDamage / 150f); //active then final out
        }

        float final = 0.03f + value; //final - stops it from being overridden by other values
        return final;
    }
    #endregion
    #region Simple Setters
    /// <summary>
    /// Also takes every influence of every vector off the grid, so no node keeps this move's
    /// danger.
    /// </summary>
    public void DeactivateMove()
    {
        IsMoveActive        = false;
        UtilityZeroIsOn     = true;

        foreach (IMapVector vector in MoveVectors)
        {
            foreach (IMapMoveWorldInfluence influence in vector.InfluencedNodes)
            {
                influence.RemoveFromWorld();
            }
        }
    }

    public void ActivateMove()
    {
        IsMoveActive    = true;
        UtilityZeroIsOn = false;
    }
    #endregion

    #region Hitbox Influencer Set Start
    /// <summary>
    /// Sets every vector's influences to active hitboxes; MoveOff sets them all back to potential
    /// hitboxes.
    /// </summary>
    public void MoveOn()
    {
        foreach (IMapVector vector in MoveVectors)
        {
            vector.MoveOn();
        }
    }

    public void MoveOff()
    {
        foreach (IMapVector vector in MoveVectors)
        {
            vector.MoveOff();
        }
    }

    public void UpdateIMapInfluencers()
    {
       // Inactive moves skip the update, so their influences keep their last nodes unless
       // DeactivateMove removed them.
       if (IsMoveActive)
        {
            foreach (IMapVector vector in MoveVectors)
            {
                vector.UpdateIMapInfluencers();
            }
        }
    }
    #endregion

}

[System.Serializable]
public class SharedIMapCharacterMove : SharedVariable<IMapCharacterMove>
{
    /// <summary>
    /// Each conversion wraps the move in a new shared variable, which lets a move be assigned
    /// directly where the shared type is expected.
    /// </summary>
    public static implicit operator SharedIMapCharacterMove(IMapCharacterMove value)
    {
        return new SharedIMapCharacterMove { Value = value };
    }
}
