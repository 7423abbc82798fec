/*
 * Adds saving a single song record into the stored set.
 */
using EvroVan.Model;

namespace EvroVan.Service.InnerInterface
{
    /// <summary>
    /// 用户歌曲游戏记录服务
    /// </summary>
    public interface IInnerUserSongRecordService : IUserSongRecordService
    {
        void SaveWithUpdate(UserSongRecord userSongRecord);
    }
}
