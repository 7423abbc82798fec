/*
 * Song access used inside the services: raw Song models by difficulty or id, and in-place updates
 * to the cached song views when a song's stars, favorite state or ownership change, so the views
 * stay current without a full reset.
 */
using System.Collections.Generic;
using EvroVan.Enumeration;
using EvroVan.Model;
using EvroVan.VO;

namespace EvroVan.Service.InnerInterface
{
    public interface IInnerSongService : ISongService
    {
        /// <summary>
        /// 获取歌曲
        /// </summary>
        List<Song> ListSongByDifficulty(PlayDifficulty difficulty);

        Song GetBySongId(int songId);

        /// <summary>
        /// 更新单曲星级
        /// </summary>
        void UpdateSongVoStar(int songId, int star);

        /// <summary>
        /// 更新单曲收藏
        /// </summary>
        void UpdateSongVoIsFavorite(int songId, bool isFavorite, long favoriteTimestamp);

        /// <summary>
        /// 更新单曲拥有
        /// </summary>
        void UpdateSongVoIsOwned(int songId, bool isOwned);

        void CreateNewHomeSongVo();
    }
}
