// Stand-in for Unity's UnityEngine.Canvas: there is no layout or drawing, so forcing an update has nothing to do.
namespace UnityEngine
{
	public class Canvas : Behaviour
	{
		public static void ForceUpdateCanvases() { }
	}
}
