using UnityEngine;

public class RelativeAnimationController : StateMachineBehaviour {
    Vector3 lastPos;
	// OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
        lastPos = animator.transform.position;
    }

    /// <summary>
    /// Moves the parent to the last animated position and zeroes the local offset, so the movement
    /// from the animation is kept.
    /// </summary>
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.transform.parent.position = lastPos;
        animator.transform.localPosition = Vector3.zero;
    }
}
