/*
 * Declares the game's global events as static UnityEvent fields, plus typed subclasses for events
 * that carry a gift box, a score or nothing. Any code can add listeners or invoke them; a listener
 * stays registered for the life of the app until it is removed.
 */
using UnityEngine;
using UnityEngine.Events;
using EvroVan.Game;

namespace EvroVan.Manager
{
	public class GiftBoxEvent : UnityEvent<GiftBox> {}

	public class LanguageChangeEvent : UnityEvent {}
    /// <summary>
    /// Listeners receive the score as an int.
    /// </summary>
    public class ScoreEvent : UnityEvent<int>  { }

	public static class GameEvent
    {
        /// <summary>
        /// 通关
        /// </summary>
        public static readonly UnityEvent OnGameWin = new UnityEvent();

        /// <summary>
        /// 失败
        /// </summary>
        public static readonly UnityEvent OnGameLose = new UnityEvent();

        /// <summary>
        /// 继续游戏
        /// </summary>
        public static readonly UnityEvent OnGameStart = new UnityEvent();

        /// <summary>
        /// 歌曲播放完毕
        /// </summary>
        public static readonly UnityEvent OnSongPlayComplete = new UnityEvent();

        /// <summary>
        /// 暂停游戏
        /// </summary>
        public static readonly UnityEvent OnGamePause = new UnityEvent();

		/// <summary>
		/// 领盒子
		/// </summary>
		public static readonly GiftBoxEvent OnGetGiftBox = new GiftBoxEvent();

        /// <summary>
        /// 获得得分
        /// </summary>
        public static readonly ScoreEvent OnGetScore = new ScoreEvent();

		/// <summary>
		/// Carries no data; listeners are only told that the language changed.
		/// </summary>
		public static readonly LanguageChangeEvent OnLanguageChanged = new LanguageChangeEvent();

    }
}
