/*
 * Action task that publishes the move last chosen by a BT_UtilityDecisionMoveSet selector into a
 * shared variable. It succeeds when a move is chosen, and otherwise clears the variable and fails.
 * It only reads the selector's TargetMove and does not trigger a recalculation.
 */
using UnityEngine;
using System;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

public class BT_SetSharedSelectedIMapMove: BehaviorDesigner.Runtime.Tasks.Action
{
    public SharedIMapCharacterMove TargetSharedMove;

    public BT_UtilityDecisionMoveSet TargetMoveSetSelector;


    LordeNorPlayerMachineWithStates characterMachine;
    private GameObject thischaracter;
    private PlayerCharacterAIHelper AIHelper;

    public string LastFailMessage;

    public BT_SetSharedSelectedIMapMove()
    {
        
    }

    public override void OnAwake()
    {
        thischaracter = gameObject;
        characterMachine = gameObject.GetComponent<LordeNorPlayerMachineWithStates>();
        AIHelper = gameObject.GetComponent<PlayerCharacterAIHelper>();
    }

    public override TaskStatus OnUpdate()
    {
        IMapCharacterMove TargetMove= TargetMoveSetSelector.TargetMove;

        if(TargetMove!=null)
        {
            TargetSharedMove.Value = TargetMove;
            return TaskStatus.Success;
        }

        TargetSharedMove.Value = null;
        LastFailMessage = "No move found.";
        return TaskStatus.Failure;
    }
}
