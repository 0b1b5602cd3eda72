// Stand-in for Unity's coroutines, yield instructions and Invoke/InvokeRepeating (scaled, simulated time).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitingOn;
		internal float resumeAt;
		internal int lastFrame;
		internal bool done;
	}
}

namespace UnityEngine.StandIn
{
	internal static class Scheduler
	{
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();

		sealed class InvokeEntry
		{
			public MonoBehaviour owner;
			public string method;
			public float time;
			public float rate;
		}

		internal static void Reset()
		{
			coroutines.Clear();
			invokes.Clear();
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			if (owner.gameObject == null || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine();
			co.owner = owner;
			co.routine = routine;
			co.stack.Push(routine);
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		static void Finish(Coroutine co)
		{
			co.done = true;
			co.stack.Clear();
			coroutines.Remove(co);
		}

		// Runs the coroutine up to its next yield and records what it waits on.
		static void Advance(Coroutine co)
		{
			co.lastFrame = Time.frameCount;
			while (!co.done)
			{
				if (co.owner.isDestroyed) { Finish(co); return; }
				IEnumerator top = co.stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish(co);
					return;
				}
				if (co.done) return;
				if (!moved)
				{
					co.stack.Pop();
					if (co.stack.Count == 0) { Finish(co); return; }
					continue;
				}
				object current = top.Current;
				IEnumerator nested = current as IEnumerator;
				if (nested != null)
				{
					co.stack.Push(nested);
					continue;
				}
				co.waitingOn = current;
				WaitForSeconds wait = current as WaitForSeconds;
				if (wait != null) co.resumeAt = Time.time + wait.seconds;
				return;
			}
		}

		static bool Ready(Coroutine co)
		{
			object w = co.waitingOn;
			if (w == null) return co.lastFrame < Time.frameCount;
			if (w is WaitForSeconds) return Time.time >= co.resumeAt;
			if (w is WaitForEndOfFrame) return false;
			if (w is Coroutine) return ((Coroutine)w).done;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			return co.lastFrame < Time.frameCount;
		}

		internal static void RunCoroutines()
		{
			foreach (Coroutine co in coroutines.ToArray())
				if (!co.done && Ready(co)) Advance(co);
		}

		internal static void RunEndOfFrame()
		{
			foreach (Coroutine co in coroutines.ToArray())
				if (!co.done && co.waitingOn is WaitForEndOfFrame) Advance(co);
		}

		internal static void Stop(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (Coroutine co in coroutines.ToArray())
				if (co.owner == owner && co.routine == routine) Finish(co);
		}

		internal static void Stop(MonoBehaviour owner, Coroutine routine)
		{
			if (routine != null && routine.owner == owner) Finish(routine);
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine co in coroutines.ToArray())
				if (ReferenceEquals(co.owner, owner)) Finish(co);
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
		{
			InvokeEntry e = new InvokeEntry();
			e.owner = owner;
			e.method = method;
			e.time = Time.time + time;
			e.rate = rate;
			invokes.Add(e);
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			invokes.RemoveAll(e => ReferenceEquals(e.owner, owner) && (method == null || e.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return invokes.Exists(e => ReferenceEquals(e.owner, owner) && (method == null || e.method == method));
		}

		internal static void RunInvokes()
		{
			foreach (InvokeEntry e in invokes.ToArray())
			{
				if (!invokes.Contains(e)) continue;
				if (e.owner.isDestroyed) { invokes.Remove(e); continue; }
				if (Time.time < e.time) continue;
				if (e.rate > 0f) e.time += e.rate; else invokes.Remove(e);
				MethodInfo m = FindMethod(e.owner.GetType(), e.method);
				if (m == null)
				{
					Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
					continue;
				}
				Messages.Invoke(e.owner, m, null);
			}
		}

		static MethodInfo FindMethod(Type type, string name)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				if (m != null) return m;
			}
			return null;
		}
	}
}
