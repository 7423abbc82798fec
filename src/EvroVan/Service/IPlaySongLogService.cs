/*
 * Records one song play with its score and stars and returns the coins earned from it.
 */
namespace EvroVan.Service
{
    public interface IPlaySongLogService
    {
        /// <summary>
        /// 玩家玩歌曲日志
        /// </summary>
        /// <param name="songId"></param>
        /// <param name="score"></param>
        /// <param name="star">大于0未通关 小于等于0已经通关</param>
        /// <returns>金币收益</returns>
        int Play(int songId, int score, int star);
    }
}
