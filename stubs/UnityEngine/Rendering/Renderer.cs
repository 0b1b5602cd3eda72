// Stand-in for Unity's UnityEngine.Renderer: the base of the renderer placeholders; nothing is drawn.
namespace UnityEngine
{
	public class Renderer : Component
	{
	}
}
