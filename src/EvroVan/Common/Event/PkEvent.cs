/*
 * Holds the shared UnityEvent channels that carry online head-to-head match messages, plus the
 * plain payload records that some of them pass. Each field in PkEvent is one static instance, so a
 * listener added anywhere hears every invoke from anywhere in the app, and it stays until removed.
 * Login, room entry, game start, game over and disconnect carry no data. User out, play ready and
 * head image loading carry one int. User in, all ready, score sync and user over carry the records
 * declared here.
 */
using UnityEngine;
using UnityEngine.Events;

namespace EvroVan.Common.Event {
    /// <summary>
    /// Payload for userIn. The constructor sets nothing, so ints stay 0, strings stay null and
    /// isAlive stays false until the sender fills them.
    /// </summary>
    public class PkUserData {
        public int userId;
        public int catId;
        public int level;
        public string avatarUrl;
        public string lvTitle;
        public int score;
        public int ranking;
        public bool isAlive;
        public string nickname;

        public PkUserData() {
        }
    }

    /// <summary>
    /// Payload for allReady, which pairs the song to play with a countdown length in seconds.
    /// </summary>
    public class PkAllReadyData {
        public int songId;
        public int countDownSecond;

        public PkAllReadyData() {
        }
    }

    public class PkScoreSyncData {
        public int userId;
        public int score;

        public PkScoreSyncData() {
        }
    }

    /// <summary>
    /// Payload for userOver, which gives one player's final score and ranking and whether they
    /// finished.
    /// </summary>
    public class PkUserOverData {
        public int userId;
        public int score;
        public int ranking;
        public bool isFinished;

        public PkUserOverData() {
        }
    }

    /// <summary>
    /// The readonly fields stop the event objects from being replaced, but any code can still add
    /// or remove listeners on them.
    /// </summary>
    public static class PkEvent {
        #region
        public static readonly OnGetPkDataEvent login = new OnGetPkDataEvent();
        public static readonly OnGetPkDataEvent enterRoom = new OnGetPkDataEvent();
        public static readonly OnGetPkIntDataEvent userOut = new OnGetPkIntDataEvent();
        public static readonly OnGetPkIntDataEvent playReady = new OnGetPkIntDataEvent();
        public static readonly OnGetPkPlayerInDataEvent userIn = new OnGetPkPlayerInDataEvent();
        public static readonly OnGetPkAllReadyDataEvent allReady = new OnGetPkAllReadyDataEvent();
        public static readonly OnGetPkDataEvent gameStart = new OnGetPkDataEvent();
        public static readonly OnGetPkScoreSyncEvent scoreSync = new OnGetPkScoreSyncEvent();
        public static readonly OnGetPkUserOverEvent userOver = new OnGetPkUserOverEvent();
        public static readonly OnGetPkDataEvent gameOver = new OnGetPkDataEvent();
        public static readonly OnGetPkDataEvent networkDisconect = new OnGetPkDataEvent();
        public static readonly OnGetPkIntDataEvent loadRemoteHeadImgComplete = new OnGetPkIntDataEvent();
        #endregion

        #region 超时事件

        /// <summary>
        /// The events in the timeout region are separate no-argument channels, apart from the main
        /// match events above.
        /// </summary>
        public static readonly OnGetPkDataEvent waitingUserInOverTime = new OnGetPkDataEvent();
        public static readonly OnGetPkDataEvent waitingAllReadyOverTime = new OnGetPkDataEvent();
        public static readonly OnGetPkDataEvent waitingGameStartOverTime = new OnGetPkDataEvent();
        public static readonly OnGetPkDataEvent waitingUserOverOverTime = new OnGetPkDataEvent();
        #endregion

    }

    public class OnGetPkDataEvent : UnityEvent { }

    public class OnGetPkIntDataEvent : UnityEvent<int> { }

    public class OnGetPkPlayerInDataEvent : UnityEvent<PkUserData> { }

    public class OnGetPkAllReadyDataEvent : UnityEvent<PkAllReadyData> { }

    public class OnGetPkScoreSyncEvent : UnityEvent<PkScoreSyncData> { }

    public class OnGetPkUserOverEvent : UnityEvent<PkUserOverData> { }
}
