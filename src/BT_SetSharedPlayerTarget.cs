/*
 * Action task that copies the character chosen by a BT_UtilityDesicionTargetCharacter task into
 * the shared target variables so other tasks in the tree can read it. It succeeds when the
 * selector holds a character. Otherwise it resets the outputs to null and the zero vector and
 * fails.
 */
using UnityEngine;
using System;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

public class BT_SetSharedPlayerTarget: BehaviorDesigner.Runtime.Tasks.Action
{
    public SharedVector2 TargetPoint;
    public SharedLordeNorGameCharacter TargetGameCharacter;

    public BT_UtilityDesicionTargetCharacter TargetCharacterUtilSelector;


    LordeNorPlayerMachineWithStates characterMachine;
    private GameObject thischaracter;
    private PlayerCharacterAIHelper AIHelper;

    public string LastFailMessage;

    public BT_SetSharedPlayerTarget()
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
        LordeNorGameCharacter selectedTarget= GetSelectedTarget();

        if(selectedTarget!=null)
        {
            TargetGameCharacter.Value = selectedTarget;
            // Stored as a Vector2, so the transform's z is dropped.
            TargetPoint.Value = selectedTarget.transform.position;
            return TaskStatus.Success;
        }

        TargetGameCharacter.Value = null;
        TargetPoint.Value = Vector2.zero;
        LastFailMessage = "No character found";
        return TaskStatus.Failure;
    }


    private LordeNorGameCharacter GetSelectedTarget()
    {
        // Only reads the selector's stored choice; no selection is run here.
        return TargetCharacterUtilSelector.TargetCharacter;
    }

}
