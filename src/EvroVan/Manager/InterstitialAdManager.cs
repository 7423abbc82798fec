/*
 * Decides after each game whether an interstitial ad is due, using thresholds and switches from
 * GameConfig and a per-instance counter of qualifying games. It also wraps showing the ad and
 * logging each outcome to analytics. init creates a single instance, and GetInstance returns null
 * until init has run.
 */
using System;

using EvroVan.AdSDK;
using EvroVan.AdSDK.Common;
using EvroVan.Common;
using EvroVan.Model;

using UnityEngine;

namespace EvroVan.Manager {
    public class InterstitialAdManager {
        private static InterstitialAdManager Instance;

        private int count = 0;


        private static Action<AdShowResult> lr;

        public InterstitialAdManager() {
        }

        public static InterstitialAdManager GetInstance() {
            return Instance;
        }

        public static void init() {
            Debug.Log("init interstitial mgr");
            if (Instance != null)
                return;
            Instance = new InterstitialAdManager();
        }

        /// <summary>
        /// A game that meets the star-ad rule returns true at once and resets the counter.
        /// Otherwise a game with at least the needed stars, with its switch on, adds one to count,
        /// and reaching GameOverInterstitialAdCount returns true and resets. Example: need-star 1,
        /// count 3, star rule not met; games of 2, 0, 1 and 3 stars give counts 1, 1, 2 and 3, so
        /// the fourth game returns true.
        /// </summary>
        public bool gameOverCheckIsShowInterstitialAd(int getStar) {
            if (getStar >= GameConfig.GameOverStarInterstitialAd && GameConfig.GameOverStarInterstitialAdSwitch == 1) {
                count = 0;
                return true;
            }

            if (getStar >= GameConfig.GameOverInterstitialNeedStar && GameConfig.GameOverInterstitialAdSwitch == 1) {
                count++;
            }

            // The count check runs even when the counting switch is off, and a threshold of 0 or
            // less makes every call that reaches this line return true.
            if (count >= GameConfig.GameOverInterstitialAdCount) {
                count = 0;
                return true;
            }

            Debug.Log("当前插屏广告计数" + count);

            return false;
        }

        /// <summary>
        /// 显示插屏广告
        /// </summary>
        void showInterstitialAd() {
            // The counter resets before the ad is requested, so counting starts fresh whatever the
            // ad's outcome.
            count = 0;
            Debug.Log("展示插屏广告");
            // Each AdShowResult maps to a log line and an analytics event in the "ad" category;
            // any other value is ignored.
            AdSDKManager.Instance.ShowInterstitial((result) => { 
                if (result == AdShowResult.Show) {
                    Debug.Log("广告正在展示 ad_game_over_interstitial");
                    ThirdPart.AnalyticsManager.Instance.LogSelectContentEvent("gg_game_over_interstitial_show", "ad");
                } else if (result == AdShowResult.Success) {
                    Debug.Log("广告展示完成");
                    ThirdPart.AnalyticsManager.Instance.LogSelectContentEvent("gg_game_over_interstitial_success", "ad");
                } else if (result == AdShowResult.Failed) {
                    Debug.Log("广告展示失败");
                    ThirdPart.AnalyticsManager.Instance.LogSelectContentEvent("gg_game_over_interstitial_fail", "ad");
                } else if (result == AdShowResult.Skip) {
                    Debug.Log("广告展示跳过");
                    ThirdPart.AnalyticsManager.Instance.LogSelectContentEvent("gg_game_over_interstitial_skip", "ad");
                }
            });
        }
    }
}
