// Stand-in for EnhancedScroller's EnhancedScrollerCellView: the base of a list row component.
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
	public class EnhancedScrollerCellView : MonoBehaviour
	{
		/// <summary>Views are reused only for prefabs with the same identifier.</summary>
		public string cellIdentifier;
		[HideInInspector] public int cellIndex;
		[HideInInspector] public int dataIndex;
		[HideInInspector] public bool active;
	}
}
