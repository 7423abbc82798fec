/*
 * Serializable user profile holding int counters for life, coin, star and cat food, the selected
 * theme and cat ids, language and sound settings, and account timestamps.
 */
using System;

namespace EvroVan.Model
{
    [Serializable]
    public class User
    {
        public int life { get; set; }
        public int coin { get; set; }
        public int star { get; set; }
        public int themeId { get; set; }
        public int catId { get; set; }
        public string language { get; set; }
        public bool soundOn { get; set; }

        public int luckyAdShowCount { get; set; }
        public long createTimestamp { get; set; }
        public long lastLoginTimestamp { get; set; }
        public int catFood { get; set; } 
    }
}
