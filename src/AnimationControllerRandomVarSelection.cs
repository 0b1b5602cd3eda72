using UnityEngine;

public class AnimationControllerRandomVarSelection : StateMachineBehaviour {

    public int MinInt;
    public int MaxInt = 1;
    // OnStateMachineEnter is called before OnStateEnter is called on any state inside this state machine
    override public void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
    {
        // The integer Random.Range excludes its upper bound, so the +1 makes MaxInt reachable: 0
        // or 1 with the defaults.
        animator.SetInteger("RandomInt", Random.Range(MinInt, MaxInt + 1));
    }
}
