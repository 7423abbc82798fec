/*
 * Sends player actions to listeners through one shared event. Its payload records the action type
 * and the action's numbers under string keys.
 */
using System.Collections.Generic;
using EvroVan.Enumeration;
using EvroVan.Model;
using UnityEngine;
using UnityEngine.Events;

namespace EvroVan.Common.Event {
    public static class UserBehaviorEvent {
        /// <summary>
        /// 玩家行为事件
        /// </summary>
        public static readonly BehaviorEvent onBehaviorAction = new BehaviorEvent();
    }

    public class BehaviorEvent : UnityEvent<BehaviorData> { }
    /// <summary>
    /// Each builder uses Dictionary.Add, so calling the same builder twice on one instance throws
    /// ArgumentException for the repeated key. Mixing builders keeps every key, but Type takes the
    /// last one called.
    /// </summary>
    public class BehaviorData {
        private TaskBehaviorType type;
        private readonly Dictionary<string, int> dictionary = new Dictionary<string, int>();

        public Dictionary<string, int> Dict => dictionary;
        public TaskBehaviorType Type => type;

        public BehaviorData CheckIn(int totalCheckInCount)
        {
            dictionary.Add(ConditionKey.TOTAL_CHECK_IN_COUNT, totalCheckInCount);
            type = TaskBehaviorType.CheckIn;
            return this;
        }

        /// <summary>
        /// PlaySong(12, 3) leaves Dict holding SongId=12 and SongStar=3, with Type set to PlaySong.
        /// Returning this lets the call chain straight off a new instance.
        /// </summary>
        public BehaviorData PlaySong(int songId, int star)
        {
            dictionary.Add(ConditionKey.SONG_ID, songId);
            dictionary.Add(ConditionKey.SONG_STAR, star);
            type = TaskBehaviorType.PlaySong;
            return this;
        }
    }
}
