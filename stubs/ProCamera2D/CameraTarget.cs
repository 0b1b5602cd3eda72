// Stand-in for ProCamera2D's CameraTarget: one transform the camera follows, with its pull on each axis.
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
	public class CameraTarget
	{
		public Transform TargetTransform;
		public float TargetInfluenceH = 1f;
		public float TargetInfluenceV = 1f;
	}
}
