/*
 * Song design lookups for other services: a list sorted ascending or descending, a lookup by song
 * id, and a star-threshold unlock that adds songs to owned items.
 */
using EvroVan.Model;
using System.Collections.Generic;

namespace EvroVan.Service.InnerInterface
{
    public interface IInnerSongDesignService : ISongDesignService
    {
        List<SongDesign> ListSongDesign(bool isAsc);

        /// <summary>
        /// 扫描所有星星歌曲，是否有歌曲到了通关的阶段(星星达标)，解锁此歌曲到道具表
        /// </summary>
        /// <returns></returns>
        bool TryUnlockSongToItemOwn(int star);

        /// <summary>
        /// 通过id拿数据
        /// </summary>
        SongDesign GetBySongId(int songId);
    }
}
