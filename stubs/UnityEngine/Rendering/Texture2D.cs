// Stand-in for Unity's UnityEngine.Texture2D: a blank art placeholder (size only, no pixels).
namespace UnityEngine
{
	public sealed class Texture2D : Object
	{
		Texture2D() { } // for the asset loader

		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		public int width { get; private set; }
		public int height { get; private set; }
	}
}
