/*
 * Horizontal list that snaps to the theme nearest the viewport centre. Dragging and the list's own
 * inertia update selectIndex from the content position, assuming 500-unit item spacing, and fire
 * OnSelectChange only when the index changes. Once the user lets go and the scroll speed drops
 * under 200, Update tweens the selected item to the centre. ViewItemAt first applies any pending
 * data or layout update, then centres the item either with a one-second tween or directly.
 */
using DG.Tweening;
using Elvinex.UI.List;
using UnityEngine;
using UnityEngine.EventSystems;

namespace EvroVan.UI.Skin
{
    public class ThemeHList : FastHList
    {
        private bool draging;
        public int selectIndex;
        /// <summary>
        /// Starts at int.MinValue so the first computed index always differs from it and fires
        /// OnSelectChange.
        /// </summary>
        private int lastSelectIndex = int.MinValue;

        public override void ViewItemAt(int index, bool animation)
        {
            if (needUpdateData)
                UpdateData(true);
            else if (needUpdateLayout) UpdateItemListLayout();
            if (index > filterList.Count - 1)
                return;
            velocity = Vector2.zero;
            var target = filterList[index].rect.center.x;
            if (animation)
            {
                // Kills any running tween on content so a new snap does not fight an earlier one.
                content.DOKill();
                // Moves content so the item's centre x lands at half the view width.
                content.DOAnchorPosX(-target + viewSize.x / 2, 1f).SetEase(Ease.InOutCubic).OnUpdate(() =>
                {
                    // 这里不调用更新是否可见的函数， 会导致在慢慢滑动的时候卡顿
                    UpdateItemVisible(false);
                });
            }
            else
            {
                content.anchoredPosition = new Vector2(-target + viewSize.x / 2, content.anchoredPosition.y);
                UpdateItemVisible(false);
            }
        }

        private void Update()
        {
            // A list at rest skips both selection tracking and snapping.
            if (velocity.x == 0) return;
            updateSelect();
            Debug.Log("speed " + velocity.magnitude);
            if (!draging)
                if (velocity.magnitude < 200)
                    ViewItemAt(selectIndex, true);
        }


        public override void OnBeginDrag(PointerEventData eventData)
        {
            base.OnBeginDrag(eventData);
            draging = true;
            // Stops a running snap tween so it does not pull against the finger.
            content.DOKill();
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
            base.OnEndDrag(eventData);
            draging = false;
        }

        public override void OnDrag(PointerEventData eventData)
        {
            base.OnDrag(eventData);
            updateSelect();
        }

        protected void updateSelect()
        {
            // Example: view width 1000 and content x -500 give round((500 + 500) / 500) - 1 = 1,
            // which is then clamped to the valid item range.
            selectIndex = Mathf.RoundToInt((viewSize.x / 2 - content.anchoredPosition.x) / 500) - 1;
            if (selectIndex < 0)
                selectIndex = 0;
            else if (selectIndex > filterList.Count - 1) selectIndex = filterList.Count - 1;

            if (selectIndex != lastSelectIndex)
            {
                OnSelectChange.Invoke(selectIndex);
                lastSelectIndex = selectIndex;
            }
        }
    }
}
