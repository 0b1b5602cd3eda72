// Stand-in for Unity's UnityEngine.AnimationClip: a blank art placeholder (name only) that plays nothing; the keys
// an Animator plays are data on the Animator (see Animator.cs).
namespace UnityEngine
{
	public class AnimationClip : Object
	{
	}
}
