// Stand-in for Unity's UnityEngine.UI.Text: keeps its string (nothing is drawn).
namespace UnityEngine.UI
{
	public class Text : Graphic
	{
		[SerializeField] string m_Text = "";

		// Setting null stores the empty string.
		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
	}
}
