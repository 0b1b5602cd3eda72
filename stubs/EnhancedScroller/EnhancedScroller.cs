// Stand-in for EnhancedScroller's EnhancedScroller: a vertical list that asks its Delegate for the
// rows and builds them from cell prefabs under its own transform, reusing recycled views.
// Nothing scrolls or is drawn; every row is built at once.
using System.Collections.Generic;
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
	public class EnhancedScroller : MonoBehaviour
	{
		public IEnhancedScrollerDelegate Delegate { get; set; }

		readonly List<EnhancedScrollerCellView> activeCellViews = new List<EnhancedScrollerCellView>();
		readonly List<EnhancedScrollerCellView> recycledCellViews = new List<EnhancedScrollerCellView>();

		/// <summary>Recycles the current rows and builds one row per cell the delegate reports,
		/// laid out top to bottom by the delegate's sizes.</summary>
		public void ReloadData()
		{
			foreach (EnhancedScrollerCellView view in activeCellViews)
			{
				if (view != null)
				{
					view.active = false;
					view.gameObject.SetActive(false);
					recycledCellViews.Add(view);
				}
			}
			activeCellViews.Clear();

			if (Delegate == null)
			{
				return;
			}

			int count = Delegate.GetNumberOfCells(this);
			float offset = 0f;
			for (int i = 0; i < count; i++)
			{
				float size = Delegate.GetCellViewSize(this, i);
				EnhancedScrollerCellView view = Delegate.GetCellView(this, i, i);
				if (view == null)
				{
					continue;
				}
				view.dataIndex = i;
				view.cellIndex = i;
				view.active = true;
				view.transform.SetParent(transform, false);
				view.transform.localPosition = new Vector3(0f, -offset, 0f);
				view.gameObject.SetActive(true);
				activeCellViews.Add(view);
				offset += size;
			}
		}

		/// <summary>A recycled view with the prefab's identifier, or a new copy of the prefab.</summary>
		public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
		{
			for (int i = 0; i < recycledCellViews.Count; i++)
			{
				EnhancedScrollerCellView recycled = recycledCellViews[i];
				if (recycled != null && recycled.cellIdentifier == cellPrefab.cellIdentifier)
				{
					recycledCellViews.RemoveAt(i);
					recycled.gameObject.SetActive(true);
					return recycled;
				}
			}
			EnhancedScrollerCellView view = Instantiate(cellPrefab);
			view.transform.SetParent(transform, false);
			return view;
		}
	}
}
