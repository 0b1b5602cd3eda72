// Stand-in for Unity's UnityEngine.EventSystems.EventSystem: the selected UI object. The first enabled
// event system is current, as in Unity; scenes that select UI need one.
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		static readonly List<EventSystem> enabledSystems = new List<EventSystem>();

		GameObject selected;

		static EventSystem() { Host.Resetting += () => enabledSystems.Clear(); }

		public static EventSystem current { get { return enabledSystems.Count > 0 ? enabledSystems[0] : null; } }

		public GameObject currentSelectedGameObject { get { return selected; } }

		public void SetSelectedGameObject(GameObject selected) { this.selected = selected; }

		void OnEnable() { enabledSystems.Add(this); }

		void OnDisable() { enabledSystems.Remove(this); }
	}
}
