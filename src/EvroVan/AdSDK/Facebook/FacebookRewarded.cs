/*
 * Wraps one Audience Network rewarded video unit and follows the same cycle as the interstitial
 * wrapper. RequestAd builds a fresh ad object, binds its events and loads it, and the load or
 * error handler answers the stored load callback. Show plays the video only when loadState is
 * LoadSuccess or Owned, reporting Show at once and Success when the video closes. The complete and
 * succeed events are bound but only log, so the Success sent on close does not depend on them. A
 * close resets loadState to LoadFail, so RequestAd is needed again before the next show.
 */
using System;
using AudienceNetwork;
using EvroVan.AdSDK.Common;
using UnityEngine;

namespace EvroVan.AdSDK.Facebook
{
    public class FacebookRewarded : IFacebookAd
    {
        
        /// <summary>
        /// Holds the most recent RequestAd callback; the load, error and exception paths answer it.
        /// </summary>
        private Action<SingleAdLoadState> adLoadCallback;
        /// <summary>
        /// Holds the most recent Show callback; the close handler answers it with Success.
        /// </summary>
        private Action<AdShowResult> adShowCallback;
        private RewardedVideoAd rewardedVideoAd;

        public FacebookRewarded(string adKey)
        {
            this.adKey = adKey;
            loadState = SingleAdLoadState.LoadFail;
        }

        public string adKey { get; set; }
        public SingleAdLoadState loadState { get; set; }

        public void RequestAd(Action<SingleAdLoadState> adLoadCallback)
        {
            this.adLoadCallback = adLoadCallback;

            // A request already in flight is not restarted, but the callback stored above now
            // receives its result.
            if (loadState == SingleAdLoadState.Loading) return;
            
            Debug.LogFormat("FacebookRewarded, RequestAd adId = {0}", this.adKey);

            try
            {
                loadState = SingleAdLoadState.Loading;
                // The old video object is disposed before a new one is created for this request.
                if (rewardedVideoAd != null) rewardedVideoAd.Dispose();
                
                rewardedVideoAd = new RewardedVideoAd(adKey);
                BindEventHandler();
                rewardedVideoAd.Register(GameObject.Find(FacebookAdManager.BIND_GAME_OBJECT_NAME));
                rewardedVideoAd.LoadAd();
            }
            catch (Exception e)
            {
                // A failure while creating, registering or loading is reported as LoadFail at
                // once.
                loadState = SingleAdLoadState.LoadFail;
                if (adLoadCallback != null) adLoadCallback(loadState);
                Debug.LogError(e);
            }
        }

        public void Show(Action<AdShowResult> adShowCallback)
        {
            this.adShowCallback = adShowCallback;

            try
            {
                // Owned is accepted as ready alongside LoadSuccess.
                if (loadState == SingleAdLoadState.LoadSuccess || loadState == SingleAdLoadState.Owned)
                {
                    Debug.LogFormat("=======  开始调用Facebook 激励广告的Show方法, adId: {0}", adKey);
                    
                    rewardedVideoAd.Show();
                    // Show is sent as soon as the SDK call returns; the reward outcome arrives
                    // later through HandleAdDidClose.
                    adShowCallback(AdShowResult.Show);
                }
                else
                {
                    Debug.LogFormat("=======  开始调用Facebook 激励广告的Show方法, 但广告未准备好, adId: {0}, loadState = {1}", adKey, loadState);
                    adShowCallback(AdShowResult.Failed);
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                adShowCallback(AdShowResult.Failed);
            }
        }

        private void BindEventHandler()
        {
            rewardedVideoAd.rewardedVideoAdDidLoad += HandleAdDidLoad;
            rewardedVideoAd.rewardedVideoAdDidFailWithError += HandleAdDidFailWithError;
            rewardedVideoAd.rewardedVideoAdDidClose += HandleAdDidClose;

            // These two events only write log lines and do not change loadState or call any
            // callback.
            rewardedVideoAd.rewardedVideoAdComplete += HandleAdComplete;
            rewardedVideoAd.rewardedVideoAdDidSucceed += HandleAdDidSucceed;
        }

        void HandleAdDidLoad()
        {
            Debug.LogFormat("Facebook 激励广告加载成功, adId = {0}", this.adKey);
            loadState = SingleAdLoadState.LoadSuccess;
            if (adLoadCallback != null) adLoadCallback(loadState);
        }

        void HandleAdDidFailWithError(string error)
        {
            Debug.LogFormat("Facebook 激励广告加载失败，adId: {0}, 原因：{1}", adKey, error);
            loadState = SingleAdLoadState.LoadFail;
            if (adLoadCallback != null) adLoadCallback(loadState);
        }

        void HandleAdComplete()
        {
            Debug.LogFormat("Facebook 激励广告观看完毕?，adId: {0}", adKey);
        }

        void HandleAdDidSucceed()
        {
            Debug.LogFormat("Facebook 激励广告 HandleAdDidSucceed?，adId: {0}", adKey);
        }

        void HandleAdDidClose()
        {
            Debug.LogFormat("Facebook 激励广告已被关闭, adId: {0}", this.adKey);
            
            // Closing uses up the loaded video, so the state drops to LoadFail. Every close is
            // reported as Success, whether or not the complete event fired.
            loadState = SingleAdLoadState.LoadFail;
            if (adShowCallback != null) adShowCallback(AdShowResult.Success);
        }

        public void Clear()
        {
            // Clear marks the unit not ready and disposes the video object if one exists.
            loadState = SingleAdLoadState.LoadFail;
            if (rewardedVideoAd) rewardedVideoAd.Dispose();
        }
    }
}
