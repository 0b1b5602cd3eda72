// Stand-in for Unity's UnityEngine.CanvasGroup: keeps its alpha; nothing is drawn.
namespace UnityEngine
{
	public class CanvasGroup : Behaviour
	{
		[SerializeField] float m_Alpha = 1f;

		public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
	}
}
