using UnityEngine;

public class AnimationStateBehaviorResetTriggers : StateMachineBehaviour {

    public string TriggerName;
    // Resets the trigger when this state is entered
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)                                 
    {
        // Clears a trigger set earlier so that it cannot fire again on a later transition.
        animator.ResetTrigger(TriggerName);
    }
}
