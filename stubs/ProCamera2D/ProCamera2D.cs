// Stand-in for ProCamera2D's ProCamera2D: the multi-target follow camera. Each LateUpdate it puts
// its transform (z kept) at the influence-weighted mean of its targets' positions, straight away
// (no smoothing; the durations passed in are not eased over). Nothing is rendered.
using System.Collections.Generic;
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
	public class ProCamera2D : MonoBehaviour
	{
		static ProCamera2D instance;

		public List<CameraTarget> CameraTargets = new List<CameraTarget>();

		/// <summary>The camera of the loaded scene, or null if it has none.</summary>
		public static ProCamera2D Instance
		{
			get
			{
				if (instance == null)
				{
					instance = FindObjectOfType<ProCamera2D>();
				}
				return instance;
			}
		}

		void Awake()
		{
			instance = this;
		}

		public CameraTarget AddCameraTarget(Transform targetTransform, float targetInfluence = 1f)
		{
			CameraTarget target = new CameraTarget();
			target.TargetTransform = targetTransform;
			target.TargetInfluenceH = targetInfluence;
			target.TargetInfluenceV = targetInfluence;
			CameraTargets.Add(target);
			return target;
		}

		public void RemoveCameraTarget(Transform targetTransform, float duration = 0f)
		{
			CameraTargets.RemoveAll(t => t.TargetTransform == targetTransform);
		}

		public void RemoveAllCameraTargets(float duration = 0f)
		{
			CameraTargets.Clear();
		}

		/// <summary>The target entry for targetTransform, or null if the camera does not follow it.</summary>
		public CameraTarget GetCameraTarget(Transform targetTransform)
		{
			return CameraTargets.Find(t => t.TargetTransform == targetTransform);
		}

		void LateUpdate()
		{
			float sumX = 0f, sumY = 0f, weightH = 0f, weightV = 0f;
			foreach (CameraTarget target in CameraTargets)
			{
				if (target.TargetTransform == null)
				{
					continue;
				}
				Vector3 position = target.TargetTransform.position;
				sumX += position.x * target.TargetInfluenceH;
				sumY += position.y * target.TargetInfluenceV;
				weightH += target.TargetInfluenceH;
				weightV += target.TargetInfluenceV;
			}
			Vector3 cameraPosition = transform.position;
			if (weightH > 0f)
			{
				cameraPosition.x = sumX / weightH;
			}
			if (weightV > 0f)
			{
				cameraPosition.y = sumY / weightV;
			}
			transform.position = cameraPosition;
		}
	}
}
