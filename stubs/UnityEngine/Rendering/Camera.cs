// Stand-in for Unity's UnityEngine.Camera: nothing renders. main is the first enabled camera tagged
// "MainCamera"; current (the camera rendering right now) is always null since no rendering happens.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public static Camera main
		{
			get
			{
				foreach (Camera c in FindObjectsOfType<Camera>()) if (c.CompareTag("MainCamera")) return c;
				return null;
			}
		}

		public static Camera current { get { return null; } }
	}
}
