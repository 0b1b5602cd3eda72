// Stand-in for Unity's 3D colliders and terrain data. Only dead code paths and a 3D trigger sample name them;
// there is no 3D physics here, so they carry their values and take part in nothing.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;
	}

	public class TerrainCollider : Collider
	{
		public TerrainData terrainData;
	}

	public class TerrainData : Object
	{
		public Vector3 size;
		public int heightmapResolution = 33;

		float[,] heights;

		public float[,] GetHeights(int xBase, int yBase, int width, int height)
		{
			float[,] result = new float[height, width];
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
					result[y, x] = heights == null ? 0f : heights[yBase + y, xBase + x];
			return result;
		}
	}
}
