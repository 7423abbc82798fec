/*
 * Extends the vertical list with a filtered, sorted reshow wrapped in transitions, and with a
 * redraw of the visible rows.
 */
using System;
using DG.Tweening;
using Elvinex.UI.List;
using EvroVan.VO;

namespace EvroVan.UI.SongList
{
    public class SongBookList : FastVList
    {
        public void Show(
            Predicate<ListItemBase> itemFilter,
            Comparison<ListItemBase> itemSorter,
            int posIndex = 0,
            Action callback = null
        )
        {
            // All changes run in the TransOut callback: a null filter keeps the current one, a
            // null sorter skips sorting and relayout, then the list scrolls to posIndex,
            // transitions in and calls callback.
            TransOut(() =>
            {
                if (itemFilter != null)
                {
                    filter = itemFilter;
                    UpdateData();
                }

                if (itemSorter is { })
                {
                    filterList.Sort(itemSorter);
                    UpdateItemListLayout();
                }

                ViewItemAt(posIndex, false);
                TransIn();
                callback?.Invoke();
            });
        }

        public void RefreshView()
        {
            visiableList.ForEach(item =>
            {
                item.renderer.UpdateView();
            });
        }
    }
}
