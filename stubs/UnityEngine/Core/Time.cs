// Stand-in for Unity's UnityEngine.Time: simulated frames of a fixed length, scaled by timeScale.
namespace UnityEngine
{
	public static class Time
	{
		static float frameDelta;
		static bool inFixedStep;
		static float scale = 1f;

		static double frameTime, fixedTimeD, unscaledTimeD;

		public static float time { get { return (float)(inFixedStep ? fixedTimeD : frameTime); } }
		public static float unscaledTime { get { return (float)unscaledTimeD; } }
		/// <summary>
		/// Moves only by the simulated frame deltas, unlike Unity, where it follows the real clock
		/// and can change within a frame.
		/// </summary>
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get; private set; }

		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDelta; } }

		public static float timeScale
		{
			get { return scale; }
			set { scale = value < 0f ? 0f : value; }
		}

		// True while another fixed step is due in this frame.
		internal static bool FixedStepDue { get { return fixedTimeD + fixedDeltaTime <= frameTime + 1e-9; } }

		internal static void Reset()
		{
			frameTime = unscaledTimeD = fixedTimeD = 0d;
			frameDelta = 0f;
			frameCount = 0;
			scale = 1f;
			fixedDeltaTime = 0.02f;
			inFixedStep = false;
		}

		internal static void BeginFrame(float unscaledDelta)
		{
			frameCount++;
			unscaledTimeD += unscaledDelta;
			frameDelta = unscaledDelta * scale;
			frameTime += frameDelta;
		}

		internal static void BeginFixedStep()
		{
			fixedTimeD += fixedDeltaTime;
			inFixedStep = true;
		}

		internal static void EndFixedStep() { inFixedStep = false; }
	}
}
