// Stand-in for Unity's UnityEngine.AnimationClip: a blank art placeholder (name only); clips never play.
namespace UnityEngine
{
	public class AnimationClip : Object
	{
	}
}
