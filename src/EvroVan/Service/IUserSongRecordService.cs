/*
 * Per-song play records keyed by song id: created with defaults, read as one entry or all, and
 * saved as a whole dictionary.
 */
using System.Collections.Generic;
using EvroVan.Model;

namespace EvroVan.Service
{
    /// <summary>
    /// 用户歌曲游戏记录服务
    /// </summary>
    public interface IUserSongRecordService
    {
        UserSongRecord GetBySongId(int songId);

        Dictionary<int, UserSongRecord> createAndSaveDefaultUserSongRecord();

        Dictionary<int, UserSongRecord> MapAllUserSongRecord();

        void SaveAll(Dictionary<int, UserSongRecord> dataUserSongRecords);
    }
}
