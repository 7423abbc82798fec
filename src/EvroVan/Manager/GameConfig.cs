/*
 * Holds global game settings as static members. The public fields carry their values in code,
 * while the properties with private setters start at their type defaults, 0 or null, and in this
 * code are filled only by Init, which loads the base config JSON as a list of id and value pairs
 * and hands each pair, with the GameConfig type, to a JSON helper. Init must therefore run before
 * any of those properties is read, or callers see zeros and null arrays.
 */
using UnityEngine;
using System.Collections.Generic;
using EvroVan.Enumeration.Resource;
using EvroVan.Manager.Resource;
using EvroVan.DTO;

namespace EvroVan.Manager
{
    /// <summary>
    /// 全局配置
    /// </summary>
    public static class GameConfig
    {
        // 体验版本号 
        public static string ver = "0.1b";

        // auto check the song plays right notes frequency
		public static float TickLength = 3f;
        
        // 最大速度限制，防止速度过快导致手指跟不上
        public static float MaxSpeedLimit = 0.12f;

		// test switch
		public static bool ShowPlayCat = true;
		/// <summary>
		/// Like ShowPlayCat, a plain public field that any code can change at run time.
		/// </summary>
		public static bool ShowPlayFX = true;


		#region 游戏基础配置

		/// <summary>
		/// 空白处弹奏音符，打断电子琴回复时间
		/// </summary>
		public static int EnergyRecoverTime { get; private set; }
		/// <summary>
		/// 弹奏空白处增加的电子琴体力
		/// </summary>
		public static int WatchEnergyAdRecover { get; private set; }

		/**
         * [电子琴]体力值上限
         */
		public static int MaxEnergy { get; private set; }

		/**
         * 弹奏歌曲体力消耗
         */
		public static int PlaySongEnergyCost { get; private set; }

		/**
         * 看广告体力恢复次数
         */
		public static int WatchEnergyAdRecoverCount { get; private set; }

		/**
         * 看广告后奖励的猫币
         */
		public static int[] WatchCoinAdReward { get; private set; }

		/**
         * 看广告后猫币恢复时间间隔
         */
		public static int WatchCoinAdRecoveryTime { get; private set; }

		/**
         * 看广告后奖励的猫粮
         */
		public static int[] WatchCatFoodAdReward { get; private set; }

		/**
         * 看广告后猫粮恢复时间间隔
         */
		public static int WatchCatFoodAdRecoveryTime { get; private set; }

		/**
         * 初始化账户中猫粮数量
         */
		public static int CoinInitialAmount { get; private set; }

		/**
         * 初始化账户中电子琴的数量
         */
		public static int EnergyInitialAmount { get; private set; }

		/**
         * 签到奖励
         */
		public static int[] CheckInReward { get; private set; }

		/**
         * 结算奖励
         */
		public static int[] GameOverStarReward { get; private set; }

		/**
         * 出现第几关时可以出现结束页面广告
         */
		public static int GameOverStarAppearAdButton { get; private set; }

		/**
         * 完成一首歌曲的基础奖励
         */
		public static int GameOverCenterAdReward { get; private set; }

		/**
         * 完成歌曲后，触发随机额外奖励几倍机会的倍数
         */
		public static int GameOverLuckyAdReward { get; private set; }

		/**
         * 看一次广告之后，奖励随机倍数机会的日次数
         */
		public static int GameOverLuckyAdCount { get; private set; }

		/**
         * 总分星级进度条
         */
		public static float[] SongStarProgress { get; private set; }

		/// <summary>
		/// This and the settings near it are set only through Init; nothing here gives them a
		/// starting value.
		/// </summary>
		public static int ReviveCount { get; private set; }

		public static int EachIntervalTime { get; private set; }
		public static int GameOverInterstitialNeedStar { get; private set; }
		/**
     * 几次结算一次插屏广告
     */
		public static int GameOverInterstitialAdCount { get; private set; }

		/**
     * 五星广告开关
     */
		public static int GameOverStarInterstitialAd { get; private set; }

		/**
     * 结算加载插屏时，星数插屏开关
     */
		public static int GameOverStarInterstitialAdSwitch { get; private set; }

		/**
     * 结算加载插屏时，衡量次数插屏开关
     */
		public static int GameOverInterstitialAdSwitch { get; private set; }

		/**
         * 神秘物体数量
         */
		public static int SpecialPieceCount { get; private set; }

		/**
         * 神秘物体出现概率
         */
		public static float AppearPieceProbability { get; private set; }

		/**
     * 更换出现神秘物体概率所需首数
     */
		public static int AfterSongsRestartPieceProbability { get; private set; }

		/**
     * 连续几次未出现神优物体时出现神秘物体
     */
		public static int AfterTimesAppearPiece { get; private set; }

		/**
         * 设置页面-外链接 隐私政策地址
         */
		public static string PrivacyUrl { get; private set; }

        /**
         * 欢迎页面url
         */
        public static string WelcomeUrl { get; private set; }

        /**
        * 资源服务器版本号文件
        */
        public static string ResourceVersionUrl { get; private set; }

        /**
        * 初始拥有的猫id数组
        */
        public static int[] DefaultHaveCat { get; private set; }

		/// <summary>
		/// An array like DefaultHaveCat; it stays null until Init assigns it, so reading its length
		/// earlier throws.
		/// </summary>
		public static int[] DefaultHaveTheme { get; private set; }
        /**
        * 初始拥有的歌曲id数组
        */
        public static int[] DefaultUnlockSong { get; private set; }

        /**
        * 初始使用的猫id
        */
        public static int DefaultUseCat { get; private set; }

        /**
         * 初始使用的歌曲id
         */
        public static int DefaultUseTheme { get; private set; }

        /**
         * 喂猫初始猫粮数量
         */
        public static int CatFoodInitialAmount { get; private set; }

        /**
         * 猫窗随机概率, 表示猫窗随机出现的概率, 取值范围为0~1, 即概率为0%~100%
         */
        public static float CatRandomWindowProbability { get; private set; }

        /**
         * 猫窗停靠的时间, 单位为秒
         */
        public static int CatRandomWindowDuration { get; private set; }

        /**
         * 每次遇到猫窗时，好感度不为0的猫加一个随机值范围
         */
        public static int CatRandomAddFavorNotZeroTimes { get; private set; }

		/**
         * 对战结算猫币整数奖励
         */
		public static int PkGameOverAdRewardCoin { get; private set; }

		/**
         * 对战结算猫粮整数奖励
         */
		public static int PkGameOverAdRewardCatFood { get; private set; }

		/**
         * 礼物盒领取猫粮数量
         */
		public static int GiftRewardGetCatFoodNum { get; private set; }
		/**
         * 礼物盒看视频领取猫粮数量
         */
		public static int GiftRewardSeeAdGetCatFoodNum { get; private set; }

        /// <summary>
        /// Calling it again reloads the JSON and applies every entry once more, in list order.
        /// </summary>
        public static void Init()
        {
			// Timing logger for this method; each Log call below marks one step by name.
			Elvinex.Util.LogTimeUtil timeLogger = new Elvinex.Util.LogTimeUtil ("GameConfig.Init", 50);
            // The config comes as a list of entries, each holding an id and a value.
            List<CommonConfigDTO> list = JsonManager.Load<List<CommonConfigDTO>>(ConfigResourceName.Base);
			timeLogger.Log ("LoadJson");
            foreach (CommonConfigDTO item in list) {
                // Passes the GameConfig type with the entry's id and value unchanged, so each id
                // has to name a member of GameConfig for the value to land there.
                Elvinex.Util.JsonUtil.SetValue(typeof(GameConfig), item.id, item.value);
            }
			timeLogger.Log ("for loop done");
        }

		#endregion
    }
}
