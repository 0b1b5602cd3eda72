// Stand-in for Unity's UnityEngine.UI.Graphic: the base of drawn UI elements; keeps its colour (nothing is drawn).
namespace UnityEngine.UI
{
	public abstract class Graphic : MonoBehaviour
	{
		[SerializeField] Color m_Color = Color.white;

		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
	}
}
