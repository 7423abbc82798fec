/*
 * Wraps the SDK's shared rewarded video object. RequestAd marks the state Loading and starts a
 * load, and SDK events then set LoadSuccess or LoadFail and pass that state to the load callback.
 * Show plays the ad only if the SDK reports it loaded, and reports Show right away. The final
 * result comes when the ad closes: Success if the reward event fired during playback, Skip
 * otherwise. The close handler then calls Clear, so another load is needed before the next show.
 */
using System;
using GoogleMobileAds.Api;
using EvroVan.AdSDK.Common;
using UnityEngine;

namespace EvroVan.AdSDK.Admob
{
    public class AdmobRewardVideo:IAdmobAd
    {
        public AdmobRewardVideo()
        {
            // Starting in LoadFail lets the manager's preload guard pass on the first call.
            this.loadState = SingleAdLoadState.LoadFail;
        }

        private RewardBasedVideoAd rewardBasedVideoAd;
        /// <summary>
        /// Replaced on every RequestAd, so load events report to the latest caller.
        /// </summary>
        private Action<SingleAdLoadState> adLoadCallback;

        /// <summary>
        /// Set by the reward event, then read and reset when the ad closes.
        /// </summary>
        private bool isRewardSuccess;

        public SingleAdLoadState loadState { get ; set; }
        Action<AdShowResult> adShowCallback { get; set; }
        public void RequestAd(string adKey,Action<SingleAdLoadState> adLoadCallback)
        {
            this.adLoadCallback = adLoadCallback;
            try
            {
                // A second request while Loading only swaps the callback; no new load starts.
                if (loadState != SingleAdLoadState.Loading)
                {
                    loadState = SingleAdLoadState.Loading;
                    RequestReward(adKey);
                }
            } catch (Exception e)
            {
                Debug.LogError(e);
                // On an exception the state drops back to LoadFail, but the load callback is not
                // invoked.
                loadState = SingleAdLoadState.LoadFail;
            }
          
        }



        public void Show(Action<AdShowResult> adShowCallback)
        {
            this.adShowCallback = adShowCallback;
            try
            {
                // If no request has reached RequestReward, the field is still null; the exception
                // this raises is caught below and reported as Failed.
                if (rewardBasedVideoAd.IsLoaded())
                {
                    Debug.Log("=======  开始调用谷歌激励视频的Show方法");
                   
                    rewardBasedVideoAd.Show();
                    // Show is reported as soon as playback starts; Success or Skip follows from
                    // the close handler.
                    adShowCallback.Invoke(AdShowResult.Show);
                }else
                {
                    Debug.Log("=======  开始调用谷歌激励视频的Show方法, 但广告未准备好");
                }
            } catch (Exception e)
            {
                Debug.LogError(e);
                adShowCallback.Invoke(AdShowResult.Failed);
            }
          
        }

        #region 加载初始化

        private void InitRewardAd()
        {
            // The SDK object is a shared instance. The handlers are attached only once, because
            // this method runs only while the field is null.
            rewardBasedVideoAd = RewardBasedVideoAd.Instance;

            rewardBasedVideoAd.OnAdLoaded += HandleOnAdLoaded;
            rewardBasedVideoAd.OnAdOpening += HandleOnAdOpened;
            rewardBasedVideoAd.OnAdClosed += HandleOnAdClosed;
            rewardBasedVideoAd.OnAdRewarded += HandleOnAdReward;
            rewardBasedVideoAd.OnAdFailedToLoad += HandleOnAdFailedToLoad;
        }

        private void RequestReward(string adKey)
        {
            if (rewardBasedVideoAd == null)
            {
                InitRewardAd();
            }
            AdRequest request = AdmobManager.CreateRequest();
            rewardBasedVideoAd.LoadAd(request, adKey);
        }

        #endregion

        #region 事件处理
        private void HandleOnAdLoaded(object sender, EventArgs args)
        {
            Debug.Log("谷歌激励广告加载成功 event received" + args);
            // The state is set before the callback runs, so the callback and the manager's guard
            // both see LoadSuccess.
            loadState = SingleAdLoadState.LoadSuccess;
            adLoadCallback.Invoke(loadState);
        }

        private void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            Debug.Log("谷歌激励广告加载失败 event received with message: "
                                + args.Message);
            loadState = SingleAdLoadState.LoadFail;
            adLoadCallback.Invoke(loadState);
        }

        private void HandleOnAdOpened(object sender, EventArgs args)
        {
            Debug.Log("谷歌激励广告被打开 event received");
        }

        private void HandleOnAdClosed(object sender, EventArgs args)
        {
            Debug.Log("谷歌激励广告被关闭 event received " + args);

            // The reward flag decides the result: with a reward event it is Success, without one
            // (the ad was closed early) it is Skip.
            if (!isRewardSuccess)
            {
                CallbackSkip();
            }
            else
            {
                CallbackSuccess();
            }
            // Runs after the callback, resetting the flag and load state for the next cycle.
            Clear();
        }


        private void HandleOnAdReward(object sender, Reward reward)
        {
            Debug.Log("谷歌激励广告，观看广告时间达到奖励 event received ");
            isRewardSuccess = true;
        }

        /// <summary>
        /// 广告退回游戏
        /// </summary>
        public void HandleOnAdToApp(object sender, EventArgs args)
        {
            Debug.Log("HandleAdClosed event received");
        }

        public void HandleOnAdLeavingApplication(object sender, EventArgs args)
        {
            Debug.Log("HandleAdLeavingApplication event received");
        }

        #endregion

        #region 回调Callback
        void CallbackSuccess()
        {
            adShowCallback?.Invoke(AdShowResult.Success);
        }

        void CallbackSkip()
        {
            adShowCallback?.Invoke(AdShowResult.Skip);
        }

        void CallbackFail()
        {
            adShowCallback?.Invoke(AdShowResult.Failed);
        }

        #endregion

        public void Clear()
        {
            isRewardSuccess = false;
            // LoadFail, not LoadSuccess, makes the manager's preload guard let a new request
            // through.
            loadState = SingleAdLoadState.LoadFail;
        }
    }
}
