// Stand-in for Unity's UnityEngine.UI.Toggle: on/off state, its group and onValueChanged (fired by the isOn setter).
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Toggle : Selectable
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool> { }

		[SerializeField] bool m_IsOn;
		[SerializeField] ToggleGroup m_Group;

		public ToggleEvent onValueChanged = new ToggleEvent();

		public ToggleGroup group
		{
			get { return m_Group; }
			set
			{
				m_Group = value;
				// Joining a group while on turns the group's other toggles off.
				if (m_Group != null && m_IsOn && InLiveGroup()) m_Group.NotifyToggleOn(this);
			}
		}

		// Setting a new value fires onValueChanged. In an active group, turning one on turns the others off,
		// and the last toggle that is on stays on unless the group allows switching off.
		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value) return;
				if (!value && InLiveGroup() && !m_Group.allowSwitchOff && !m_Group.AnyOtherToggleOn(this)) return;
				m_IsOn = value;
				if (value && InLiveGroup()) m_Group.NotifyToggleOn(this);
				onValueChanged.Invoke(m_IsOn);
			}
		}

		bool InLiveGroup() { return m_Group != null && m_Group.isActiveAndEnabled && isActiveAndEnabled; }
	}
}
