/*
 * Runs the home-screen button for watching a rewarded ad to earn coins. It shows how many watches
 * remain, and either the next reward or a countdown to the next recovery, ticking once a second
 * through CutDown. With watches left, a click shows the ad, and on success it grants the reward on
 * the main thread and flies coin particles to the Home coin icon. With none left, it opens the
 * GetCoins window. The Coin snapshot is a static field that CutDown, the coin-change event and
 * clicks read again from the service.
 */
using EvroVan.AdSDK;
using static EvroVan.Common.Constant;
using EvroVan.Common.Event;
using EvroVan.Manager;
using EvroVan.Manager.Audio;
using EvroVan.Model;
using EvroVan.Service;
using Elvinex.UI;
using Elvinex.Util;
using DG.Tweening;
using EvroVan.AdSDK.Common;
using EvroVan.ThirdPart;
using UnityEngine;
using UnityEngine.UI;

namespace EvroVan.UI.Home
{
    public class HomeRewardButton : MonoBehaviour
    {
        /// <summary>
        /// Static so that the static RecoverCountDown can read it. It is a snapshot and is
        /// refreshed from coinService where it may be out of date.
        /// </summary>
        public static Coin coinRef;
        private static ICoinService coinService;

        public Text canWatchCount;

        public ParticleFlyToTarget coins;

        /// <summary>
        /// Seconds until the next watch recovers, derived from the recovery period, which is in
        /// milliseconds.
        /// </summary>
        private int countDownTime;
        public Text reward;

        private void Start()
        {
            coinService = Facade.CoinService;
            coinRef = coinService.Get();
            InitRecoverCountDown();
            WatchAdEvent.onWatchAdCoinChange.AddListener(UpdateView);
            BackupEvent.onCoinChange.AddListener(OnCoinChange);

            var btn = GetComponent<Button>();
            btn.onClick.AddListener(() =>
            {
                if (coinRef.ownedWatchAdCount <= 0)
                {
                    coinRef = coinService.Get();
                    EffectAudioManager.playSound(EffectSound.CommonClickPianoSound, 1.0f, "audios/effect_sounds");
                    WindowManager.Show("GetCoins", 0.8f);
                    return;
                }

                Debug.Log("reward button onclicked!");
                // Each result value is handled separately, and only Success grants anything.
                AdSDKManager.Instance.ShowRewarded((result) =>
                {
                    Debug.Log("ad result" + result);
                    //开始播放广告,
                    //Started = 0,
                    if (result == AdShowResult.Show)
                    {
                        Debug.Log("广告正在观看");
                        AnalyticsManager.Instance.LogSelectContentEvent("gg_common_get_coin_show", "ad");
                    }

                    //广告播放完成，提示玩家领取奖励
                    if (result == AdShowResult.Success)
                    {
                        Debug.Log("广告观看完毕");
                        // The reward is queued onto the main thread through the dispatcher, so the
                        // reward and the coin animation touch Unity objects there.
                        UnityMainThreadDispatcher.Instance().Enqueue(()=>{
                            AfterVideoBtnClickProcess();
                        });
                        AnalyticsManager.Instance.LogSelectContentEvent("gg_common_get_coin_success", "ad");
                    }

                    //广告加载失败
                    if (result == AdShowResult.Failed)
                    {
                        Debug.Log("广告展示失败");
                        AnalyticsManager.Instance.LogSelectContentEvent("gg_common_get_coin_fail", "ad");
                    }

                    if (result == AdShowResult.Skip)
                    {
                        Debug.Log("跳过了广告");
                        AnalyticsManager.Instance.LogSelectContentEvent("gg_common_get_coin_skip", "ad");
                    }
                });
                
                AnalyticsManager.Instance.LogSelectContentEvent("common_watch_ad_get_coin", "button");
            });
        }

        public void AfterVideoBtnClickProcess()
        {
            coinService.AddWatchAdReward();
            // Coins fly 0.15 s after the reward is added.
            Invoke("CoinsFly", 0.15f);
        }

        private void CoinsFly()
        {
            var home = FindObjectOfType<Home>();
            // Bursts 16 particles from the world origin to the Home coin icon, then records the
            // new coin total in Home.lastCoinCount.
            coins.burst(16, Vector3.zero, home.coinIcon.transform.position);
            EffectAudioManager.playSound(EffectSound.GameOverGetCoinByAd, 1.0f, "audios/effect_sounds");
            Home.lastCoinCount = Facade.UserService.Get().coin;
        }


        private void InitRecoverCountDown()
        {
            // Times are in milliseconds. The remainder of the elapsed time over one period shows
            // how far into the current period it is. For example, a 3,600,000 ms period and
            // 5,000,000 ms elapsed leave 1,400,000, so 2,200,000 ms, or 2200 s, remain.
            var pastTime = TimeUtil.GetTimeStampNow() - coinRef.lastRecoverTimestamp;
            int countDown = (int) (GameConfig.WatchCoinAdRecoveryTime - pastTime % GameConfig.WatchCoinAdRecoveryTime);
            countDown /= 1000;
            countDownTime = countDown;
            // CutDown then runs every second, starting after one second, until OnDestroy cancels
            // it.
            InvokeRepeating("CutDown", 1f, 1f);
            UpdateView();
        }

        private void CutDown()
        {
            countDownTime--;

            // At the maximum count, which is the length of the reward table, the timer keeps
            // counting down, but the view update and the reset are skipped.
            if (coinRef.ownedWatchAdCount >= GameConfig.WatchCoinAdReward.Length)
            {
                return;
            }

            UpdateView();

            if (countDownTime > 0)
            {
                return;
            }

            // 隔一个周期，重置一次time，让ownedCount +1
            coinRef = coinService.Get();
            // Restarts a full period, converted from milliseconds to seconds.
            countDownTime = GameConfig.WatchCoinAdRecoveryTime / 1000;
        }

        /// <summary>
        /// The optional parameter lets this method serve as a listener for the watch-ad coin event.
        /// </summary>
        public void UpdateView(object data = null)
        {
            if (coinRef == null)
            {
                return;
            }

            canWatchCount.text = coinRef.ownedWatchAdCount.ToString();
            if (coinRef.ownedWatchAdCount <= 0)
            {
                reward.text = RecoverCountDown();
            }
            else
            {
                // The reward table is indexed by the remaining watches, so with 3 watches left it
                // shows WatchCoinAdReward[2].
                reward.text = "+" + GameConfig.WatchCoinAdReward[coinRef.ownedWatchAdCount - 1];
            }
        }

        private void OnCoinChange(Coin coin)
        {
            // Reads a fresh Coin instead of using the event argument, then updates the text the
            // same way UpdateView does.
            coinRef = coinService.Get();
            canWatchCount.text = coinRef.ownedWatchAdCount.ToString();
            if (coinRef.ownedWatchAdCount <= 0)
            {
                reward.text = RecoverCountDown();
                return;
            }
            reward.text = "+" + GameConfig.WatchCoinAdReward[coinRef.ownedWatchAdCount - 1];
        }

        public static string RecoverCountDown()
        {
            var pastTime = TimeUtil.GetTimeStampNow() - coinRef.lastRecoverTimestamp;
            // Uses the same remainder formula as InitRecoverCountDown, formatted as HH:MM:SS, so
            // 2200 s gives 00:36:40.
            int countDown = (int) (GameConfig.WatchCoinAdRecoveryTime - pastTime % GameConfig.WatchCoinAdRecoveryTime) / 1000;
            int sec = countDown % 60;
            int minute = countDown / 60 % 60;
            int hour = countDown / 3600;
            return string.Format("{0:00}:{1:00}:{2:00}", hour, minute, sec);
        }

        private void OnDestroy()
        {
            // Cancels the repeating timer and detaches the event listeners, so nothing calls into
            // the destroyed button.
            CancelInvoke("CutDown");
            WatchAdEvent.onWatchAdCoinChange.RemoveListener(UpdateView);
            BackupEvent.onCoinChange.RemoveListener(OnCoinChange);
        }
    }
}
