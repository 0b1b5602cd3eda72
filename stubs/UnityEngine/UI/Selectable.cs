// Stand-in for Unity's UnityEngine.UI.Selectable: the base of controls; interactable flag and selection.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : MonoBehaviour
	{
		[SerializeField] bool m_Interactable = true;

		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

		// Makes this object the event system's selected object; does nothing without an event system.
		public virtual void Select()
		{
			if (EventSystem.current == null) return;
			EventSystem.current.SetSelectedGameObject(gameObject);
		}
	}
}
