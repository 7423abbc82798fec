namespace EvroVan.Model
{
    /// <summary>
    /// 存放成就筛选条件
    /// </summary>
    public static class AchievementKey
    {
        /// <summary>
        /// 用户星星总数
        /// </summary>
        public const string USER_STAR = "UserStar";

        /// <summary>
        /// 用户金币音乐的数量
        /// </summary>
        public const string COIN_SONG_COUNT = "CoinSongCount";
    }
}
