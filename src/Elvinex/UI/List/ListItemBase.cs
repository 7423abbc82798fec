/*
 * Holds one row's data, size and layout position, and drives whichever renderer is bound to it
 * when the row is shown, moved or hidden.
 */
using System;
using UnityEngine;

namespace Elvinex.UI.List
{
	public class ListItemBase
	{
		public GameObject itemTemplete;
		public Vector2 itemSize;
		public int index;
		public object rowData;
		public ItemRendererBase renderer;
		public Rect rect;
		/// <summary>
		/// The row's top-left corner in content coordinates; y is the top edge and becomes more
		/// negative further down the list.
		/// </summary>
		public Vector2 position;
		public bool visiable;
		public Action<ListItemBase, bool> OnItemChange;

		public ListItemBase(object data)
		{
			rowData = data;
		}

		public void UpdateView()
		{
		}

		public void updateSize(Vector2 size)
		{
			itemSize = size;
			// The rect's origin is the bottom edge, so position must be set before this call.
			rect = new Rect(new Vector2(position.x, position.y - itemSize.y), itemSize);
		}

		public void UpdatePosition(bool animation)
		{
			renderer.UpdatePosition(position, animation);
		}

		public void BindRenderer(ItemRendererBase renderer)
		{
			this.renderer = renderer;
			renderer.item = this;
		}

		public void Show(bool animation)
		{
			renderer.UpdateView();
			if (animation)
				renderer.TransIn();
			else
				renderer.UpdatePosition(position, false);
			visiable = true;
		}

		public void Hide(bool animation)
		{
			// Deactivating without animation triggers the renderer's OnDisable, which returns it
			// to its pool.
			if (animation)
				renderer.TransOut();
			else
				renderer.gameObject.SetActive(false);
			visiable = false;
		}
	}
}
