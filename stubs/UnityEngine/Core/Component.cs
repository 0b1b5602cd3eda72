// Stand-in for Unity's UnityEngine.Component, Behaviour and MonoBehaviour (lifecycle, coroutines, Invoke).
using System;
using System.Collections;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject attachedTo;
		internal bool awoken;

		public GameObject gameObject { get { return attachedTo; } }
		public Transform transform { get { return attachedTo == null ? null : attachedTo.transform; } }

		public override string name
		{
			get { return attachedTo == null ? base.name : attachedTo.name; }
			set { if (attachedTo != null) attachedTo.name = value; else base.name = value; }
		}

		public string tag
		{
			get { return attachedTo.tag; }
			set { attachedTo.tag = value; }
		}

		public bool CompareTag(string tag) { return attachedTo.CompareTag(tag); }

		public Component GetComponent(Type type) { return attachedTo.GetComponent(type); }
		public T GetComponent<T>() { return attachedTo.GetComponent<T>(); }
		public Component GetComponent(string type) { return attachedTo.GetComponent(type); }
		public T[] GetComponents<T>() { return attachedTo.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return attachedTo.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return attachedTo.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return attachedTo.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return attachedTo.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return attachedTo.GetComponentInParent<T>(); }

		public void SendMessage(string methodName) { attachedTo.SendMessage(methodName); }
		public void SendMessage(string methodName, SendMessageOptions options) { attachedTo.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value) { attachedTo.SendMessage(methodName, value); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { attachedTo.SendMessage(methodName, value, options); }

		// Engine-side hooks for built-in components (colliders, trees...): called when the component
		// starts or stops taking part in the running scene.
		internal virtual void OnEngineEnable() { }
		internal virtual void OnEngineDisable() { }
	}

	public class Behaviour : Component
	{
		bool enabledFlag = true;

		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (enabledFlag == value) return;
				enabledFlag = value;
				Engine.EnabledChanged(this);
			}
		}

		public bool isActiveAndEnabled { get { return enabledFlag && attachedTo != null && attachedTo.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;
		internal bool enableCalled;

		public static void print(object message) { Debug.Log(message); }

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Scheduler.Start(this, routine);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			object r = Messages.Call(this, methodName, null);
			return r is IEnumerator ? Scheduler.Start(this, (IEnumerator)r) : null;
		}

		public void StopCoroutine(IEnumerator routine) { Scheduler.Stop(this, routine); }
		public void StopCoroutine(Coroutine routine) { Scheduler.Stop(this, routine); }
		public void StopAllCoroutines() { Scheduler.StopAll(this); }

		public void Invoke(string methodName, float time) { Scheduler.AddInvoke(this, methodName, time, -1f); }
		/// <summary>
		/// In this stub a repeatRate of zero or less gives a single call, since RunInvokes drops
		/// entries whose rate is not positive; Unity throws an exception for a repeat rate that
		/// small.
		/// </summary>
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Scheduler.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { Scheduler.CancelInvoke(this, null); }
		public void CancelInvoke(string methodName) { Scheduler.CancelInvoke(this, methodName); }
		public bool IsInvoking() { return Scheduler.IsInvoking(this, null); }
		public bool IsInvoking(string methodName) { return Scheduler.IsInvoking(this, methodName); }
	}
}
