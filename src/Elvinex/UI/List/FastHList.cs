/*
 * The horizontal list: lays items out left to right and binds renderers to those overlapping the
 * viewport.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Elvinex.UI.List
{
    public class FastHList : FastListBase
    {

        /// <summary>
        /// Padding before the first item and after the last, included in the content width.
        /// </summary>
        float leftSpace;
        float rightSpace;

        public FastHList() : base()
        {
        }

        /// <summary>
        /// Places filtered items left to right at their own widths and sizes the content to fit.
        /// For example, leftSpace 10, widths 100 and 50 and rightSpace 5 put items at x 10 and 110
        /// and make the content 165 wide. Each item's index is renumbered to its filtered position,
        /// then visibility is refreshed without animation.
        /// </summary>
        public override void UpdateItemListLayout()
        {
            var curPosX = leftSpace;
            for (int i = 0; i < filterList.Count; i++)
            {
                var item = filterList[i];
                item.index = i;
                item.position.x = curPosX;
                item.rect.x = curPosX;
                curPosX += item.itemSize.x;
            }
            curPosX += rightSpace;
            content.sizeDelta = new Vector2(curPosX, content.sizeDelta.y);
            UpdateItemVisible(false);
            needUpdateLayout = false;
        }

        public override void UpdateItemVisible(bool animation)
        {
            // Content moves left as anchoredPosition.x goes negative, so negating it gives the
            // viewport's left edge in content coordinates.
            viewRect.x = -content.anchoredPosition.x;
            viewRect.y = -content.anchoredPosition.y - viewSize.y;
            var tmpList = new List<ListItemBase>();
            bool hitOne = false;

            // Layout keeps items in increasing x order, so the first miss after a run of overlaps
            // ends the visible range and the scan stops early.
            for (int i = 0; i < filterList.Count; i++)
            {
                var item = filterList[i];
                if (item.rect.Overlaps(viewRect))
                {
                    tmpList.Add(item);
                    hitOne = true;
                }
                else
                {
                    if (hitOne)
                    {
                        break;
                    }
                }
            }

            // Walking backward lets entries be removed without skipping the one after.
            for (int i = visiableList.Count - 1; i >= 0; i--)
            {
                if (!tmpList.Contains(visiableList[i]))
                {
                    visiableList[i].Hide(animation);
                    visiableList.Remove(visiableList[i]);
                }
            }

            foreach (var item in tmpList)
            {
                // Only newly visible items are given a renderer; items already shown just move to
                // their updated position.
                if (!item.visiable)
                {
                    item.BindRenderer(GetItemRenderer(item.itemTemplete));
                    item.Show(animation);
                }
                else
                {
                    item.UpdatePosition(animation);
                }
                if (!visiableList.Contains(item))
                {
                    visiableList.Add(item);
                }
            }
        }

        /// <summary>
        /// The new spacing takes effect at the next layout pass.
        /// </summary>
        public void SetSpacer(float left, float right)
        {
            leftSpace = left;
            rightSpace = right;
            needUpdateLayout = true;
        }
    }
}
