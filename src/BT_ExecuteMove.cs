/*
 * Behavior tree action that turns the move held in a shared variable into controller input on the
 * character's state machine. OnAwake caches the components. OnUpdate fails with a message when no
 * move is set; otherwise it presses the move's direction and button in the same update and
 * succeeds at once, without waiting for the move to play out.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

using UnityEngine;

public class BT_ExecuteMove : Action
{
    public SharedIMapCharacterMove MoveUtilSelector;

    LordeNorPlayerMachineWithStates characterMachine;
    GameObject thischaracter;

    PlayerCharacterAIHelper AIHelper;

    //allows the user to debug why we fail
    public string LastFailMessage;

    public override void OnAwake()
    {
        thischaracter = gameObject;
        characterMachine = gameObject.GetComponent<LordeNorPlayerMachineWithStates>();
        AIHelper = gameObject.GetComponent<PlayerCharacterAIHelper>();
    }

    public override TaskStatus OnUpdate()
    {
        IMapCharacterMove move = MoveUtilSelector.Value;

        if(move != null)
        {
            ExecuteMove(move);
            return TaskStatus.Success;
        }
        LastFailMessage = "No move found";
        return TaskStatus.Failure;
    }

    /// <summary>
    /// Direction and button are handled separately: first a directional press chosen from
    /// Direction, then one button action chosen from MoveController. Forward and Backward are
    /// relative to facingRight, so Backward on a character facing right presses left.
    /// </summary>
    void ExecuteMove(IMapCharacterMove MoveToExecute)
    {
        if(MoveToExecute.Direction == IMapCharacterMoveDPadDirectional.Up)
        {
            characterMachine.DPadUp();
        }
        else if (MoveToExecute.Direction == IMapCharacterMoveDPadDirectional.Down)
        {
            characterMachine.DPadDown();
        }
        // This starts a new if chain, so the Up/Down checks and the Forward/Backward checks are
        // evaluated independently of each other.
        if (MoveToExecute.Direction == IMapCharacterMoveDPadDirectional.Forward)
        {
            if(characterMachine.facingRight == true)
            {
                characterMachine.DPadRight();
            }
            else
            {
                characterMachine.DPadLeft();
            }
        }
        else if(MoveToExecute.Direction == IMapCharacterMoveDPadDirectional.Backward)
        {
            if (characterMachine.facingRight == false)
            {
                characterMachine.DPadRight();
            }
            else
            {
                characterMachine.DPadLeft();
            }
        }
        //Attack
        if (MoveToExecute.MoveController == IMapCharacterMoveController.PrimaryTap)
        {
            characterMachine.PrimaryTapped();
        }
        else if(MoveToExecute.MoveController == IMapCharacterMoveController.PrimaryHold)
        {
            characterMachine.PrimaryChargeHeld();
        }
        else if (MoveToExecute.MoveController == IMapCharacterMoveController.DefenseTap)
        {
            characterMachine.DefenseTapped();
        }
        else if (MoveToExecute.MoveController == IMapCharacterMoveController.DefenseHold)
        {
            characterMachine.DefenseChargeHeld();
        }
        else if (MoveToExecute.MoveController == IMapCharacterMoveController.AltTap)
        {
            characterMachine.AltTapped();
        }
        else if (MoveToExecute.MoveController == IMapCharacterMoveController.AltHold)
        {
            characterMachine.AltChargeHeld();
        }
        else if (MoveToExecute.MoveController == IMapCharacterMoveController.JumpTap)
        {
            characterMachine.JumpTapped();
        }
        else if (MoveToExecute.MoveController == IMapCharacterMoveController.JumpHold)
        {
            characterMachine.JumpChargeHeld();
        }
    }
}
