// Stand-in for Anima2D's SpriteMeshInstance: the component drawing a SpriteMesh (through the
// SkinnedMeshRenderer beside it) with a tint colour; here it only keeps its state.
using UnityEngine;

namespace Anima2D
{
	public class SpriteMeshInstance : MonoBehaviour
	{
		public SpriteMesh spriteMesh;
		public Color color = Color.white;

		public Mesh sharedMesh
		{
			get { return spriteMesh != null ? spriteMesh.sharedMesh : null; }
		}
	}
}
