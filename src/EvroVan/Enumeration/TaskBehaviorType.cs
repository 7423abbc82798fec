/*
 * Player actions that tasks track, checking in or playing a song, numbered from 1.
 */
namespace EvroVan.Enumeration
{
    public enum TaskBehaviorType
    {
        /// <summary>
        /// 签到
        /// </summary>
        CheckIn = 1,
        /// <summary>
        /// 玩歌曲
        /// </summary>
        PlaySong = 2
    }
}
