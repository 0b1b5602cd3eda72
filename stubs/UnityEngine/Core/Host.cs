// The engine stand-in's own host-facing API (not part of Unity): what the player executable does in Unity.
// A host (the example program or a test) registers scene setups, loads a scene and steps frames.
using System;
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
	public static class Host
	{
		static readonly Queue<Action> posted = new Queue<Action>();

		// Length of one simulated frame in seconds (unscaled).
		public static float FrameDeltaTime { get; set; } = 1f / 60f;

		// Raised by Reset so that stand-ins can clear their static state.
		internal static event Action Resetting;

		// Destroys every object, forgets the scenes and restarts time at zero.
		public static void Reset()
		{
			Engine.constructing = 0;
			Engine.UnloadScene(true);
			Scheduler.Reset();
			SceneManagement.SceneManager.ResetAll();
			Time.Reset();
			lock (posted) posted.Clear();
			FrameDeltaTime = 1f / 60f;
			PlayerPrefs.Reload();
			if (Resetting != null) Resetting();
		}

		// `setup` builds the scene's objects and wires their fields, as the scene file would; the
		// objects wake (Awake, OnEnable) after it returns. The build index is the registration order.
		public static void RegisterScene(string name, Action setup)
		{
			SceneManagement.SceneManager.Register(name, setup);
		}

		// Loads a scene at once, as pressing Play on it in the editor does.
		public static void LoadScene(string name)
		{
			SceneManagement.SceneManager.LoadNow(name);
		}

		public static void Step(int frames = 1)
		{
			for (int i = 0; i < frames; i++) Engine.Frame();
		}

		public static void StepSeconds(float seconds)
		{
			int frames = Mathf.CeilToInt(seconds / FrameDeltaTime);
			Step(frames);
		}

		// Steps until `done` holds (checked before each frame); false if it did not within maxFrames.
		public static bool StepUntil(Func<bool> done, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (done()) return true;
				Engine.Frame();
			}
			return done();
		}

		// Thread-safe: runs `action` on the main thread at the start of the next frame.
		internal static void Post(Action action)
		{
			lock (posted) posted.Enqueue(action);
		}

		internal static void RunPosted()
		{
			Action[] due;
			lock (posted)
			{
				due = posted.ToArray();
				posted.Clear();
			}
			foreach (Action a in due)
			{
				try { a(); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}
	}
}
