// Stand-in for Unity's UnityEngine.UI.ToggleGroup: at most one of its active toggles is on.
namespace UnityEngine.UI
{
	public class ToggleGroup : MonoBehaviour
	{
		[SerializeField] bool m_AllowSwitchOff;

		// Whether every toggle of the group may be off.
		public bool allowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }

		// Turns off the group's other toggles (each fires its onValueChanged).
		public void NotifyToggleOn(Toggle toggle)
		{
			foreach (Toggle t in FindObjectsOfType<Toggle>())
				if (t.group == this && t != toggle) t.isOn = false;
		}

		// Members are the active, enabled toggles whose group is this one.
		internal bool AnyOtherToggleOn(Toggle toggle)
		{
			foreach (Toggle t in FindObjectsOfType<Toggle>())
				if (t.group == this && t != toggle && t.isOn) return true;
			return false;
		}
	}
}
