/*
 * Holds the string keys under which the game caches configuration tables and per-user data
 * locally. Each constant names one storage entry, so two constants must never share a value or
 * their entries would overwrite each other. Changing a value leaves data stored under the old key
 * unreachable.
 */
namespace EvroVan.Enumeration
{
    /// <summary>
    /// 本地缓存key
    /// </summary>
    public static class StorageKey
    {
        // 缓存配置文件
        public const string ACHIEVEMENT = "Achievement";
        public const string ADVERTISEMENT = "Advertisement";
        public const string CAT = "Cat";
        // 缓存用户的数据
        public const string USER_CAT = "UserCat";
        public const string CHECK_IN = "CheckIn";
        public const string COIN = "Coin";
        public const string CATFOOD = "CatFood";
        public const string FAVORITE_SONG = "FavoriteSong";
        public const string HOT_SONG_DESIGN = "HotSongDesign";
        public const string ITEM_OWN = "ItemOwn";
        public const string LIFE = "Life";
        public const string PLAY_SONG_LOG = "PlaySongLog";
        public const string REWARD = "Reward";
        public const string SONG = "Song";
        public const string SONG_DESIGN = "SongDesign";
        public const string TASK = "Task";
        public const string THEME = "Theme";
        public const string USER = "User";

        /// <summary>
        /// Per-user achievement, task, song reward and random task progress entries.
        /// </summary>
        public const string ACHIEVEMENT_SUMMARY = "AchievementSummary";
        public const string USER_ACHIEVEMENT = "UserAchievement";
        public const string USER_SONG_REWORD = "UserSongReword";
        public const string USER_TASK = "UserTask";
        public const string RANDOM_TASK = "RandomTask";

        public const string CAT_RANDOM = "CatRandom";

        /// <summary>
        /// Login token, cached user profile and last-fetched season play data.
        /// </summary>
        public const string TOKEN = "Token";
        public const string USER_INFO = "UserInfo";
        public const string PLAY_SEASON = "PlaySeason";
    }
}
