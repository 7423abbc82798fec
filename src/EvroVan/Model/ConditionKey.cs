/*
 * String keys naming values a condition can test, such as song id, song stars and total check-ins;
 * condition checks receive their behavior data keyed by such strings.
 */
namespace EvroVan.Model
{
    public static class ConditionKey
    {
        /// <summary>
        /// 歌曲Id 1001~9999
        /// </summary>
        public const string SONG_ID = "SongId";

        /// <summary>
        /// 歌曲星级 0~3
        /// </summary>
        public const string SONG_STAR = "SongStar";

        /// <summary>
        /// 已经签到次数
        /// </summary>
        public const string TOTAL_CHECK_IN_COUNT = "TotalCheckInCount";
    }
}
