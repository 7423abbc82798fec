/*
 * Vertical list that redraws every currently visible item from its row data each time it is
 * enabled.
 */
using Elvinex.UI.List;
using EvroVan.VO;
using UnityEngine;

namespace EvroVan.UI.SongList
{
    public class AlbumSongList : FastVList
    {
        protected override void OnEnable()
        {
            base.OnEnable();

            visiableList.ForEach(item => item.renderer.UpdateView());
        }
    }
}
