/*
 * Favorites are held as a dictionary keyed by song id, so each song has at most one entry;
 * SetFavoriteSong changes one song, and SaveAll writes the whole dictionary back.
 */
using System.Collections.Generic;
using EvroVan.Model;

namespace EvroVan.Service
{
    /// <summary>
    /// 个人收藏列表操作服务
    /// </summary>
    public interface IFavoriteSongService
    {
        /// <summary>
        /// 获得用户收藏的列表(歌曲ID为键)
        /// </summary>
        Dictionary<int, FavoriteSong> MapMyFavoriteSong();

        /// <summary>
        /// 设置歌曲是否收藏
        /// </summary>
        bool SetFavoriteSong(int songId, bool isFavorite);

        Dictionary<int, FavoriteSong> createAndSaveDefaultFavoriteSongs();
        
        void SaveAll(Dictionary<int, FavoriteSong> dataFavoriteSongs);
    }
}
