/*
 * Song views for lists and the home screen, plus play data for one song. The view lists are reset
 * on demand by ResetAllSongVo and ResetHomeSongVo, and IInnerSongService updates the star,
 * favorite and ownership flags of single entries.
 */
using System.Collections.Generic;
using EvroVan.Game;
using EvroVan.VO;

namespace EvroVan.Service
{
    public interface ISongService
    {
        /// <summary>
        /// 通过Id拿单曲视图
        /// </summary>
        SongVO GetSongVoBySongId(int songId);

        /// <summary>
        /// 通过id获得游玩数据
        /// </summary>
        SongPlayData GetSongPlayDataBySongId(int songId);

        /// <summary>
        /// 获取单曲视图
        /// </summary>
        List<SongVO> ListAllSongVo();

        /// <summary>
        /// 在线歌曲曲库
        /// </summary>
        SongVO GetHomeSongVo();

        /// <summary>
        /// 首页随机歌曲ID
        /// </summary>
        /// <returns></returns>
        int GetRandomSongId();

        /// <summary>
        /// 重置所有单曲数据
        /// </summary>
        void ResetAllSongVo();

        /// <summary>
        /// 重置在线歌曲曲库
        /// </summary>
        void ResetHomeSongVo();
    }
}
