// Stand-in for TextMesh Pro's TMPro.TextMeshProUGUI: a UI text that keeps its string (nothing is drawn).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public class TextMeshProUGUI : Graphic
	{
		[SerializeField] protected string m_text = "";

		public string text { get { return m_text; } set { m_text = value ?? ""; } }

		public void SetText(string text)
		{
			this.text = text;
		}
	}
}
