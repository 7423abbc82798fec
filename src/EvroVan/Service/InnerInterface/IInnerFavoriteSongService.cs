/*
 * Extends the favorites contract with a lookup of one song's favorite record.
 */
using EvroVan.Model;

namespace EvroVan.Service.InnerInterface
{
    public interface IInnerFavoriteSongService : IFavoriteSongService
    {
        /// <summary>
        /// 通过id拿数据
        /// </summary>
        FavoriteSong GetBySongId(int songId);
    }
}
