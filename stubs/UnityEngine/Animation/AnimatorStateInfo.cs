// Stand-in for Unity's UnityEngine.AnimatorStateInfo: passed to state machine behaviours; src reads nothing from it.
namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
	}
}
