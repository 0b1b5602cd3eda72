// Stand-in for X-WeaponTrail's XftWeapon.XWeaponTrail: a sword-trail effect. Nothing is drawn; it
// keeps whether the trail is on.
using UnityEngine;

namespace XftWeapon
{
	public class XWeaponTrail : MonoBehaviour
	{
		public bool IsActive { get; private set; }

		public void Init()
		{
			IsActive = false;
		}

		public void Activate()
		{
			IsActive = true;
		}

		public void Deactivate()
		{
			IsActive = false;
		}

		/// <summary>Fades the trail out over fadeTime in the asset; here it stops at once.</summary>
		public void StopSmoothly(float fadeTime)
		{
			IsActive = false;
		}
	}
}
