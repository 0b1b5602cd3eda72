// Stand-in for Unity's UnityEngine.LayerMask over the project's fixed layer table.
namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] layers = new string[32];

		static LayerMask()
		{
			string[] named = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
				"Player1", "Player2", "Player3", "Player4", "TempCast", "Level", "Platform", "Wall" };
			named.CopyTo(layers, 0);
		}

		int mask;

		public int value
		{
			get { return mask; }
			set { mask = value; }
		}

		public static implicit operator int(LayerMask m) { return m.mask; }

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask m;
			m.mask = intVal;
			return m;
		}

		public static int NameToLayer(string layerName)
		{
			for (int i = 0; i < layers.Length; i++) if (layers[i] != null && layers[i] == layerName) return i;
			return -1;
		}

		public static int GetMask(params string[] layerNames)
		{
			int m = 0;
			foreach (string n in layerNames)
			{
				int l = NameToLayer(n);
				if (l >= 0) m |= 1 << l;
			}
			return m;
		}
	}
}
