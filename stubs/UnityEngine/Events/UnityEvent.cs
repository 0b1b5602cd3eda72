// Stand-in for Unity's UnityEngine.Events.UnityEvent and UnityEvent<T0>: runtime listeners only.
// Listeners added from code are not copied by Instantiate, as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	[Serializable]
	public class UnityEvent
	{
		[NonSerialized] List<UnityAction> calls;

		List<UnityAction> Calls { get { return calls ?? (calls = new List<UnityAction>()); } }

		public void AddListener(UnityAction call) { Calls.Add(call); }

		// Removes every registration of the same method on the same target.
		public void RemoveListener(UnityAction call) { Calls.RemoveAll(c => c == call); }

		public void RemoveAllListeners() { Calls.Clear(); }

		// Runs the listeners registered when the call starts; changes made by a listener apply to the next call.
		public void Invoke()
		{
			foreach (UnityAction call in Calls.ToArray()) call();
		}
	}

	[Serializable]
	public class UnityEvent<T0>
	{
		[NonSerialized] List<UnityAction<T0>> calls;

		List<UnityAction<T0>> Calls { get { return calls ?? (calls = new List<UnityAction<T0>>()); } }

		public void AddListener(UnityAction<T0> call) { Calls.Add(call); }

		public void RemoveListener(UnityAction<T0> call) { Calls.RemoveAll(c => c == call); }

		public void RemoveAllListeners() { Calls.Clear(); }

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> call in Calls.ToArray()) call(arg0);
		}
	}
}
