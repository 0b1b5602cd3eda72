// Stand-in for Unity's UnityEngine.SceneManagement and AsyncOperation: scenes are setups the host registered.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		internal string sceneName;
		public float progress { get; internal set; }
		public bool isDone { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }
		public event Action<AsyncOperation> completed;

		internal void Complete()
		{
			progress = 1f;
			isDone = true;
			if (completed != null) completed(this);
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene
	{
		readonly string sceneName;
		readonly int index;

		internal Scene(string name, int buildIndex)
		{
			sceneName = name;
			index = buildIndex;
		}

		public string name { get { return sceneName; } }
		public int buildIndex { get { return sceneName == null ? -1 : index; } }
		public bool IsValid() { return sceneName != null; }
	}

	public static class SceneManager
	{
		static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		static readonly List<AsyncOperation> loading = new List<AsyncOperation>();
		static Scene active;
		static string pendingLoad;

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		public static Scene GetActiveScene() { return active; }

		internal static void Register(string name, Action setup)
		{
			scenes.RemoveAll(s => s.Key == name);
			scenes.Add(new KeyValuePair<string, Action>(name, setup));
		}

		internal static void ResetAll()
		{
			scenes.Clear();
			loading.Clear();
			active = default(Scene);
			pendingLoad = null;
			sceneLoaded = null;
		}

		static string NameOf(int buildIndex)
		{
			return buildIndex >= 0 && buildIndex < scenes.Count ? scenes[buildIndex].Key : null;
		}

		static bool Known(string name)
		{
			if (scenes.Exists(s => s.Key == name)) return true;
			Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
			return false;
		}

		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			// The mode is ignored, so an Additive load still unloads the current scene and
			// sceneLoaded reports Single; Unity keeps the loaded scenes for Additive.
			if (Known(sceneName)) pendingLoad = sceneName;
		}

		public static void LoadScene(int sceneBuildIndex) { LoadScene(NameOf(sceneBuildIndex) ?? "#" + sceneBuildIndex); }

		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			// The mode is ignored here as in LoadScene, so the scene always loads as Single.
			if (!Known(sceneName)) return null;
			AsyncOperation op = new AsyncOperation();
			op.sceneName = sceneName;
			loading.Add(op);
			return op;
		}

		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(NameOf(sceneBuildIndex) ?? "#" + sceneBuildIndex); }

		// Loading takes a few frames; it stops at 0.9 until scene activation is allowed.
		internal static void AdvanceAsyncLoads()
		{
			foreach (AsyncOperation op in loading.ToArray())
			{
				if (op.progress < 0.9f) op.progress = Mathf.Min(0.9f, op.progress + 0.3f);
				else if (op.allowSceneActivation && pendingLoad == null)
				{
					loading.Remove(op);
					pendingLoad = op.sceneName;
					pendingOp = op;
				}
			}
		}

		static AsyncOperation pendingOp;

		internal static void RunPendingLoad()
		{
			if (pendingLoad == null) return;
			string name = pendingLoad;
			AsyncOperation op = pendingOp;
			pendingLoad = null;
			pendingOp = null;
			LoadNow(name);
			if (op != null) op.Complete();
		}

		internal static void LoadNow(string name)
		{
			int index = scenes.FindIndex(s => s.Key == name);
			if (index < 0)
			{
				Known(name);
				return;
			}
			Engine.UnloadScene(false);
			active = new Scene(name, index);
			Engine.constructing++;
			try
			{
				scenes[index].Value();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			finally
			{
				Engine.constructing--;
			}
			Engine.AwakenAll();
			if (sceneLoaded != null) sceneLoaded(active, LoadSceneMode.Single);
		}
	}
}
