/*
 * Shows one album. It fills the header renderer, then rebuilds the song list from the album's song
 * ids, resolving each through SongService into a 170-high row with 20 and 200 spacers. Finally it
 * scrolls to the first song.
 */
using static EvroVan.Common.Constant;
using EvroVan.UI.SongList.Item;
using EvroVan.VO;
using UnityEngine;

namespace EvroVan.UI.SongList
{
    public class AlbumPage : MonoBehaviour
    {
        public AlbumSongList albumSongList;
        public AlbumItemRender albumItemRender;

        public GameObject songPrefab;

        public void UpdateData(AlbumVO albumVo)
        {
            albumItemRender.UpdateData(albumVo);
            albumSongList.Clear();
            albumSongList.SetSpacer(20, 200);
            foreach (var songId in albumVo.songId)
            {
                var songVO = Facade.SongService.GetSongVoBySongId(songId);
                albumSongList.AddItemData(songVO, 170, songPrefab);
            }

            albumSongList.ViewItemAt(0, false);
        }
    }
}
