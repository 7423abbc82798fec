/*
 * Shared static UnityEvents for achievements: two parameterless notifications for progress and
 * state changes, and one that passes an AchievementValueData.
 */
using System;
using EvroVan.Model;
using UnityEngine.Events;

namespace EvroVan.Common.Event
{
    public static class AchievementEvent
    {
        public static readonly AchievementChange onProgressChange = new AchievementChange();
        public static readonly AchievementChange onStateChange = new AchievementChange();
        public static readonly AchievementValueChange onAchievementValueChange = new AchievementValueChange();
    }

    public class AchievementChange : UnityEvent
    {
    }

    public class AchievementValueChange : UnityEvent<AchievementValueData>
    {
    }

    public class AchievementValueData
    {
        private String key;

        public String Key
        {
            get { return key; }
        }

        private int value;
        public int Value
        {
            get { return value; }
        }

        /// <summary>
        /// This method and CoinSongCountUp overwrite both key and value on the same object and
        /// return it. A reused instance therefore holds only the last call's pair, so listeners
        /// should read it before it is changed again.
        /// </summary>
        public AchievementValueData UserStarUp(int userStar)
        {
            key = AchievementKey.USER_STAR;
            value = userStar;
            return this;
        }

        public AchievementValueData CoinSongCountUp(int coinSongCount)
        {
            key = AchievementKey.COIN_SONG_COUNT;
            value = coinSongCount;
            return this;
        }
    }
}
