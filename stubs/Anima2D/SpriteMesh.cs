// Stand-in for Anima2D's SpriteMesh: the asset pairing a sprite with the mesh built from it.
using UnityEngine;

namespace Anima2D
{
	public class SpriteMesh : ScriptableObject
	{
		public Sprite sprite;
		public Mesh sharedMesh;
	}
}
