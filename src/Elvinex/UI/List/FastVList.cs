/*
 * Lays out a vertical list of item data, keeps renderers only on the rows inside the viewport, and
 * slides the visible rows in or out sideways. UpdateItemListLayout gives each filtered item a top
 * edge and sizes the content. UpdateItemVisible then binds or releases renderers from the scroll
 * offset. ViewItemAt relies on the base class flags to refresh stale data or layout first, and
 * SetSpacer sets one of those flags.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace Elvinex.UI.List
{
	public class FastVList : FastListBase
	{
		/// <summary>
		/// Blank space kept above the first row and below the last, in content units; it is set
		/// through SetSpacer.
		/// </summary>
		private float _bottomSpace;
		private float _topSpace;

		/// <summary>
		/// Running slide sequence; a new TransIn or TransOut kills it, so the killed sequence's
		/// completion callback never runs.
		/// </summary>
		private Sequence transSequence;

		public override void ViewItemAt(int index, bool animation)
		{
			// Pending data or layout is refreshed first so the target row's position is current.
			if (needUpdateData)
				UpdateData(true);
			else if (needUpdateLayout)
				UpdateItemListLayout();

			// Indices past the end are ignored.
			if (index > filterList.Count - 1) return;
			velocity = Vector2.zero;
			// Adding the top spacer back keeps the spacer's gap above the row: with a spacer of
			// 10, row 0 at y -10 gives h 0, the list's top.
			var h = filterList[index].position.y + _topSpace;
			// The animated scroll recomputes the visible rows every frame, so rows appear as they
			// scroll into view.
			if (animation)
				content.DOAnchorPosY(-h, 1f).SetEase(Ease.InOutCubic).OnUpdate(() => { UpdateItemVisible(false); });
			else
			{
				content.anchoredPosition = new Vector2(0, -h);
				UpdateItemVisible(false);
			}
		}

		public new ListItemBase AddItemData(object data, float height, GameObject itemTemplete)
		{
			return AddItemData(data, new Vector2(0, height), itemTemplete);
		}

		public override void UpdateItemListLayout()
		{
			// Rows stack downward from below the top spacer; each row's y is its top edge, so y
			// values are zero or negative.
			var h = -_topSpace;
			for (var i = 0; i < filterList.Count; i++)
			{
				var item = filterList[i];
				item.index = i;
				item.position.y = h;
				h -= item.itemSize.y;
			}

			// Example: top 10, heights 100 and 50, and bottom 20 give rows at -10 and -110 and a
			// content height of 180.
			h -= _bottomSpace;
			content.sizeDelta = new Vector2(content.sizeDelta.x, Mathf.Abs(h));
			UpdateItemVisible(false);
			needUpdateLayout = false;
		}

		public override void UpdateItemVisible(bool animation)
		{
			// The visible band runs from greaterY down to lessY in content coordinates; scrolling
			// down raises anchoredPosition.y and moves the band lower.
			var greaterY = -content.anchoredPosition.y;
			var lessY = -content.anchoredPosition.y - viewSize.y;

			var currentList = new List<ListItemBase>();
			var isStartOut = false;
			for (var i = 0; i < filterList.Count; i++)
			{
				var item = filterList[i];
				// A row is kept when its bottom is above the band's top and its top is below the
				// band's bottom; rows are ordered top to bottom, so the loop stops at the first
				// miss after a hit.
				if (item.position.y - item.itemSize.y < greaterY && item.position.y > lessY)
				{
					currentList.Add(item);
					isStartOut = true;
				}
				else if (isStartOut) break;
			}

			// Iterating backwards lets rows be removed during the loop.
			for (var i = visiableList.Count - 1; i >= 0; i--)
			{
				var item = visiableList[i];
				if (!currentList.Contains(item))
				{
					item.Hide(animation);
					visiableList.Remove(item);
				}
			}

			foreach (var item in currentList)
			{
				// Newly visible rows get a renderer for their template; rows already shown only
				// move.
				if (!item.visiable)
				{
					item.BindRenderer(GetItemRenderer(item.itemTemplete));
					item.Show(animation);
				}
				else
					item.UpdatePosition(animation);

				if (!visiableList.Contains(item)) visiableList.Add(item);
			}
		}

		public void SetSpacer(float top, float bottom)
		{
			_bottomSpace = bottom;
			_topSpace = top;
			needUpdateLayout = true;
		}

		public override void TransIn(TweenCallback complete = null)
		{
			// Disabling the component stops its updates during the slide, and the wrapped callback
			// turns it back on.
			enabled = false;
			velocity = Vector2.zero;
			if (transSequence != null)
				transSequence.Kill();
			var _complete = new TweenCallback(() =>
			{
				enabled = true;
				if (complete != null)
					complete();
			});
			if (visiableList.Count > 0)
			{
				// Sorting by index staggers the slide from the top row down.
				visiableList.Sort((a, b) => { return a.index - b.index; });
				transSequence = DOTween.Sequence();
				for (var i = 0; i < visiableList.Count; i++)
				{
					var itemRect = visiableList[i].renderer.rectTransform;
					// A move still running is finished first, so that it ends before the row is
					// placed. Rows start one list width to the right and slide to x 0, each
					// starting 0.05 s after the previous one.
					itemRect.DOKill(true);
					itemRect.anchoredPosition =
						new Vector2(GetComponent<RectTransform>().rect.width, itemRect.anchoredPosition.y);
					transSequence.Insert(i * 0.05f, itemRect.DOAnchorPosX(0, 0.2f));
				}

				transSequence.OnComplete(_complete);
			}
			else
				_complete();
		}

		public override void TransOut(TweenCallback complete = null)
		{
			enabled = false;
			velocity = Vector2.zero;
			if (transSequence != null)
				transSequence.Kill();
			var _complete = new TweenCallback(() =>
			{
				enabled = true;
				if (complete != null)
					complete();
			});
			if (visiableList.Count > 0)
			{
				visiableList.Sort((a, b) => { return a.index - b.index; });
				transSequence = DOTween.Sequence();
				for (var i = 0; i < visiableList.Count; i++)
				{
					var itemRect = visiableList[i].renderer.rectTransform;
					itemRect.DOKill(true);
					// Delays are reversed so the bottom row leaves first; with four rows they are
					// 0.15, 0.10, 0.05 and 0 s.
					transSequence.Insert((visiableList.Count - i - 1) * 0.05f,
						itemRect.DOAnchorPosX(GetComponent<RectTransform>().rect.width, 0.2f));
				}

				transSequence.OnComplete(_complete);
			}
			else
				_complete();
		}
	}
}
