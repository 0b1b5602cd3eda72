// Stand-in for Unity's UnityEngine.UI.Image: keeps its sprite and fill amount (nothing is drawn).
namespace UnityEngine.UI
{
	public class Image : Graphic
	{
		[SerializeField] Sprite m_Sprite;
		[SerializeField] float m_FillAmount = 1f;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }

		// Clamped to 0..1.
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
	}
}
