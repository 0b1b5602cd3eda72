// Stand-in for ProCamera2D's ProCamera2DNumericBoundaries: the camera limits set in the inspector
// (kept as data; the stand-in camera does not clamp to them).
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
	public class ProCamera2DNumericBoundaries : MonoBehaviour
	{
		public float LeftBoundary;
		public float RightBoundary;
		public float TopBoundary;
		public float BottomBoundary;
	}
}
