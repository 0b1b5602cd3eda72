// Stand-in for the Unity engine's player loop: object registry, lifecycle messages, frames, destruction.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
	internal static partial class Engine
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly HashSet<GameObject> inScene = new HashSet<GameObject>();
		static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
		static int registered;
		internal static int constructing;

		// Implemented by the physics stand-in: moves nothing, sends the trigger messages of one fixed step.
		static partial void PhysicsStep();

		// Implemented by the Animator stand-in: plays the keys of the clips that run.
		static partial void AnimationStep();

		// Implemented by the ParticleSystem stand-in: sends the particle collision messages of one frame.
		static partial void ParticleStep();

		internal static int Register(GameObject go)
		{
			objects.Add(go);
			inScene.Add(go);
			return ++registered;
		}

		internal static IEnumerable<GameObject> AllGameObjects()
		{
			foreach (GameObject go in objects.ToArray()) if (!go.isDestroyed) yield return go;
		}

		internal static bool IsInScene(GameObject go) { return inScene.Contains(go); }

		// Takes a loaded asset (a prefab) out of the scene: it gets no messages and is not found.
		internal static void RemoveFromScene(GameObject go)
		{
			foreach (GameObject g in Hierarchy(go)) { objects.Remove(g); inScene.Remove(g); }
		}

		// Wakes every root object, in creation order, after a scene's setup has built them.
		internal static void AwakenAll()
		{
			foreach (GameObject go in objects.ToArray())
				if (!go.isDestroyed && go.transform.parent == null) Awaken(go);
		}

		// Depth first: the object itself, then its children in sibling order.
		internal static IEnumerable<GameObject> Hierarchy(GameObject root)
		{
			Stack<Transform> stack = new Stack<Transform>();
			stack.Push(root.transform);
			while (stack.Count > 0)
			{
				Transform t = stack.Pop();
				if (t.gameObject.isDestroyed) continue;
				yield return t.gameObject;
				for (int i = t.children.Count - 1; i >= 0; i--) stack.Push(t.children[i]);
			}
		}

		// Objects under `root` that are active in the hierarchy when `root` is (their own flags on).
		static List<GameObject> ActiveSubtree(GameObject root)
		{
			List<GameObject> list = new List<GameObject>();
			Stack<Transform> stack = new Stack<Transform>();
			stack.Push(root.transform);
			while (stack.Count > 0)
			{
				Transform t = stack.Pop();
				GameObject go = t.gameObject;
				if (go.isDestroyed || (go != root && !go.activeSelfFlag)) continue;
				list.Add(go);
				for (int i = t.children.Count - 1; i >= 0; i--) stack.Push(t.children[i]);
			}
			return list;
		}

		static bool Live(GameObject go) { return constructing == 0 && IsInScene(go); }

		internal static void ComponentAdded(Component c)
		{
			if (!Live(c.gameObject) || !c.gameObject.activeInHierarchy) return;
			Wake(c);
		}

		static void Wake(Component c)
		{
			if (c.isDestroyed) return;
			if (!c.awoken)
			{
				c.awoken = true;
				if (c is MonoBehaviour) Messages.Call((MonoBehaviour)c, "Awake", null);
			}
			if (c.isDestroyed || !c.gameObject.activeInHierarchy) return;
			Behaviour b = c as Behaviour;
			if (b == null || b.enabled) Enable(c);
		}

		static void Enable(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				if (mb.enableCalled) return;
				mb.enableCalled = true;
				Messages.Call(mb, "OnEnable", null);
			}
			else c.OnEngineEnable();
		}

		static void Disable(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				if (!mb.enableCalled) return;
				mb.enableCalled = false;
				Messages.Call(mb, "OnDisable", null);
			}
			else c.OnEngineDisable();
		}

		// Wakes every object of a finished hierarchy (after Instantiate or a scene setup).
		internal static void Awaken(GameObject root)
		{
			if (!Live(root) || !root.activeInHierarchy) return;
			foreach (GameObject go in ActiveSubtree(root))
				foreach (Component c in go.components.ToArray()) if (go.activeInHierarchy) Wake(c);
		}

		internal static void ActivationChanged(GameObject go, bool wasActive)
		{
			if (!Live(go)) return;
			bool nowActive = go.activeInHierarchy;
			if (wasActive == nowActive) return;
			if (nowActive)
			{
				Awaken(go);
				return;
			}
			foreach (GameObject g in ActiveSubtree(go))
				foreach (Component c in g.components.ToArray())
				{
					if (!c.awoken) continue;
					Behaviour b = c as Behaviour;
					if (b == null || b.enabled) Disable(c);
					if (c is MonoBehaviour) Scheduler.StopAll((MonoBehaviour)c);
				}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (b.gameObject == null || !Live(b.gameObject) || !b.gameObject.activeInHierarchy || !b.awoken) return;
			if (b.enabled) Enable(b); else Disable(b);
		}

		internal static void ScheduleDestroy(Object obj, float t)
		{
			pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.isDestroyed) return;
			GameObject go = obj as GameObject;
			Component comp = obj as Component;
			if (go != null)
			{
				if (go.activeInHierarchy) ActivationChangedForDestroy(go);
				List<GameObject> all = new List<GameObject>(Hierarchy(go));
				foreach (GameObject g in all)
					foreach (Component c in g.components.ToArray())
						if (c.awoken && c is MonoBehaviour) Messages.Call((MonoBehaviour)c, "OnDestroy", null);
				Transform p = go.transform.parent;
				if (p != null) p.children.Remove(go.transform);
				foreach (GameObject g in all)
				{
					foreach (Component c in g.components)
					{
						c.isDestroyed = true;
						if (c is MonoBehaviour) { Scheduler.StopAll((MonoBehaviour)c); Scheduler.CancelInvoke((MonoBehaviour)c, null); }
					}
					g.isDestroyed = true;
					objects.Remove(g);
					inScene.Remove(g);
				}
			}
			else if (comp != null)
			{
				if (comp is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
				GameObject owner = comp.gameObject;
				if (comp.awoken && owner.activeInHierarchy)
				{
					Behaviour b = comp as Behaviour;
					if (b == null || b.enabled) Disable(comp);
				}
				if (comp.awoken && comp is MonoBehaviour) Messages.Call((MonoBehaviour)comp, "OnDestroy", null);
				comp.isDestroyed = true;
				owner.components.Remove(comp);
				if (comp is MonoBehaviour) { Scheduler.StopAll((MonoBehaviour)comp); Scheduler.CancelInvoke((MonoBehaviour)comp, null); }
			}
			else
			{
				// In this stub, other objects, ScriptableObjects included, are only marked as
				// destroyed and get no messages; Unity sends a ScriptableObject OnDisable and
				// OnDestroy when it is destroyed.
				obj.isDestroyed = true;
			}
		}

		static void ActivationChangedForDestroy(GameObject go)
		{
			foreach (GameObject g in ActiveSubtree(go))
				foreach (Component c in g.components.ToArray())
				{
					if (!c.awoken) continue;
					Behaviour b = c as Behaviour;
					if (b == null || b.enabled) Disable(c);
				}
		}

		static void ProcessDestroys(bool all)
		{
			if (pendingDestroy.Count == 0) return;
			List<KeyValuePair<Object, float>> due = new List<KeyValuePair<Object, float>>();
			for (int i = pendingDestroy.Count - 1; i >= 0; i--)
			{
				if (all || pendingDestroy[i].Value <= Time.time)
				{
					due.Insert(0, pendingDestroy[i]);
					pendingDestroy.RemoveAt(i);
				}
			}
			foreach (KeyValuePair<Object, float> d in due) DestroyNow(d.Key);
		}

		static IEnumerable<MonoBehaviour> Behaviours()
		{
			foreach (GameObject go in objects.ToArray())
			{
				if (go.isDestroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && !mb.isDestroyed && mb.enabled && mb.awoken && go.activeInHierarchy) yield return mb;
				}
			}
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour mb in Behaviours())
			{
				if (mb.started) continue;
				mb.started = true;
				object r = Messages.Call(mb, "Start", null);
				if (r is System.Collections.IEnumerator && !mb.isDestroyed) mb.StartCoroutine((System.Collections.IEnumerator)r);
			}
		}

		static void RunMessage(string message)
		{
			foreach (MonoBehaviour mb in Behaviours())
				if (mb.started && !mb.isDestroyed && mb.enabled) Messages.Call(mb, message, null);
		}

		// Unity's main thread has a synchronization context that hands work posted from other
		// threads (a BackgroundWorker's completion) to the main thread's next frame.
		sealed class MainThreadContext : System.Threading.SynchronizationContext
		{
			public override void Post(System.Threading.SendOrPostCallback d, object state) { Host.Post(() => d(state)); }
			public override System.Threading.SynchronizationContext CreateCopy() { return this; }
		}

		static readonly MainThreadContext mainThreadContext = new MainThreadContext();

		internal static void Frame()
		{
			System.Threading.SynchronizationContext previous = System.Threading.SynchronizationContext.Current;
			System.Threading.SynchronizationContext.SetSynchronizationContext(mainThreadContext);
			try
			{
				RunFrame();
			}
			finally
			{
				// In this stub the main-thread context is current only while a frame runs, so code
				// run between frames, such as scene setup, sees the previous context; on Unity's
				// main thread its synchronization context stays current at all times.
				System.Threading.SynchronizationContext.SetSynchronizationContext(previous);
			}
		}

		static void RunFrame()
		{
			Time.BeginFrame(Host.FrameDeltaTime);
			Host.RunPosted();
			RunStarts();
			while (Time.FixedStepDue)
			{
				Time.BeginFixedStep();
				RunStarts();
				RunMessage("FixedUpdate");
				PhysicsStep();
				Time.EndFixedStep();
			}
			RunStarts();
			RunMessage("Update");
			Scheduler.RunInvokes();
			Scheduler.RunCoroutines();
			AnimationStep();
			ParticleStep();
			RunMessage("LateUpdate");
			SceneManagement.SceneManager.AdvanceAsyncLoads();
			Scheduler.RunEndOfFrame();
			// In this stub, objects whose destruction falls due this frame are still present while
			// the end-of-frame coroutines above run; Unity completes destruction before rendering,
			// and WaitForEndOfFrame resumes only after rendering.
			ProcessDestroys(false);
			SceneManagement.SceneManager.RunPendingLoad();
		}

		// Unloads the objects of the current scene (all of them when `everything` is set).
		internal static void UnloadScene(bool everything)
		{
			foreach (GameObject go in objects.ToArray())
			{
				if (go.isDestroyed || go.transform.parent != null) continue;
				if (!everything && go.dontDestroyOnLoad) continue;
				DestroyNow(go);
			}
			if (everything) { objects.Clear(); inScene.Clear(); pendingDestroy.Clear(); }
		}
	}

	// Finds and calls Unity messages by name on the runtime type: private ones included, the most
	// derived declaration wins, a base class's private message runs when the subclass has none.
	internal static class Messages
	{
		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo[]> cache = new Dictionary<KeyValuePair<Type, string>, MethodInfo[]>();

		static MethodInfo[] Find(Type type, string name)
		{
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
			MethodInfo[] found;
			if (cache.TryGetValue(key, out found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) list.Add(m);
				if (list.Count > 0) break;
			}
			found = list.ToArray();
			cache[key] = found;
			return found;
		}

		internal static bool Has(MonoBehaviour mb, string name) { return Find(mb.GetType(), name).Length > 0; }

		// A parameterless message on a non-component (a ScriptableObject's Awake/OnEnable).
		internal static void CallPlain(object target, string name)
		{
			foreach (MethodInfo m in Find(target.GetType(), name))
				if (m.GetParameters().Length == 0) { Invoke(target, m, null); return; }
		}

		// Calls the message with no argument (or with `arg` when one parameter takes it).
		internal static object Call(MonoBehaviour mb, string name, object arg)
		{
			MethodInfo[] ms = Find(mb.GetType(), name);
			if (ms.Length == 0) return null;
			MethodInfo pick = null;
			foreach (MethodInfo m in ms)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 1 && arg != null && ps[0].ParameterType.IsInstanceOfType(arg)) { pick = m; break; }
				if (ps.Length == 0 && pick == null) pick = m;
			}
			if (pick == null) return null;
			return Invoke(mb, pick, pick.GetParameters().Length == 1 ? new object[] { arg } : null);
		}

		internal static bool Send(MonoBehaviour mb, string name, object arg)
		{
			MethodInfo[] ms = Find(mb.GetType(), name);
			foreach (MethodInfo m in ms)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg)))
				{
					Invoke(mb, m, new object[] { arg });
					return true;
				}
			}
			foreach (MethodInfo m in ms)
				if (m.GetParameters().Length == 0) { Invoke(mb, m, null); return true; }
			return false;
		}

		internal static object Invoke(object target, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}
	}
}
