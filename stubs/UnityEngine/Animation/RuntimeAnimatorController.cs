// Stand-in for Unity's UnityEngine.RuntimeAnimatorController: a blank art placeholder (name only).
namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		protected RuntimeAnimatorController() { }
	}
}
