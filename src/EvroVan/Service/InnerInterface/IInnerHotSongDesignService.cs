/*
 * Extends the hot-song design contract with a check for whether one song is hot.
 */
using EvroVan.Model;

namespace EvroVan.Service.InnerInterface
{
    public interface IInnerHotSongDesignService : IHotSongDesignService
    {
        /// <summary>
        /// 是否是热门歌曲
        /// </summary>
        bool IsHotSong(int songId);
    }
}
