/*
 * Routes ad calls for one ad platform: banners go through the separate admob plugin singleton,
 * while interstitials and rewarded videos are handed to wrapper objects that live in static fields
 * and are created on first preload. Init sets up both plugins and subscribes the banner event
 * handler, so banner outcomes reach the caller only after it has run. Preload methods skip the
 * request while a load is pending or has succeeded. Show methods report Failed at once when no
 * preload has created the wrapper. Banner results arrive later through the event handler, which
 * maps plugin events onto the callback saved by the latest ShowBanner.
 */
using GoogleMobileAds.Api;
using EvroVan.AdSDK.Common;
using EvroVan.Manager;
using System;
using UnityEngine;

namespace EvroVan.AdSDK.Admob
{
    public class AdmobManager : IBaseAdManager
    {
        /// <summary>
        /// 谷歌广告资源
        /// </summary>
        #region app-id
        private const string ANDROID_APP_ID = "YOUR_ADMOB_ANDROID_APP_ID";
        private const string IOS_APP_ID = "YOUR_ADMOB_IOS_APP_ID";
        #endregion

        private static AdmobManager instance;
        /// <summary>
        /// Created on first access; the constructor does no setup, so Init still has to be called.
        /// </summary>
        public static AdmobManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new AdmobManager();
                }
                return instance;
            }
        }

        /// <summary>
        /// Static, so every instance shares the same wrappers; they stay null until the matching
        /// preload method runs.
        /// </summary>
        private static AdmobBanner banner;
        private static AdmobInterstitial interstitial;
        private static AdmobRewardVideo rewardVideo;

        /// <summary>
        /// Only the most recent ShowBanner callback is kept; a new call replaces the earlier one.
        /// </summary>
        private static Action<AdShowResult> bannerShowCallback;

        public void Init()
        {
            // Every platform other than the iPhone player, the editor included, gets the Android
            // ID.
            string appId = Application.platform == RuntimePlatform.IPhonePlayer ? AdmobManager.IOS_APP_ID : AdmobManager.ANDROID_APP_ID;
            Debug.Log(appId);
            GoogleMobileAds.Api.MobileAds.Initialize(appId);
            Debug.Log("MobileAds.Initialize");

            admob.AdProperties adProperties = new admob.AdProperties { isAppMuted = true };
            admob.Admob.Instance().initSDK(appId,adProperties);
            admob.Admob.Instance().bannerEventHandler += OnBannerEventHandler;
        }

        #region 广告展示
        public void ShowBanner(string adKey, Action<AdShowResult> adShowCallback, float bannerHeight)
        {
            bannerShowCallback = adShowCallback;
            int offsetDP = 5;
            // Converts the pixel height to dp: scale is DPI/160, then 5 dp is taken off. With DPI
            // 480 and bannerHeight 150, scale is 3, 150/3 = 50, and the result is 45. The int cast
            // truncates.
            var scale = DeviceManager.DPI / 160f;
            var height = (int)(bannerHeight / scale)- offsetDP;
            Debug.LogFormat("Screen.dpi = {0}, bannerPxHeight = {1},  bannerDpHeight = {2}", DeviceManager.DPI, bannerHeight, height);
            // The banner is named "defaultBanner", the same name HideBanner removes.
            admob.Admob.Instance().showBannerRelative(adKey, new admob.AdSize(-1,height),admob.AdPosition.BOTTOM_CENTER , 0, "defaultBanner");
        }

        public void ShowRewarded(string adKey, Action<AdShowResult> adShowCallback)
        {
            // A wrapper exists once PreLoadRewarded has run, but that does not mean the ad loaded;
            // the wrapper's Show checks that.
            if (rewardVideo == null)
            {
                adShowCallback.Invoke(AdShowResult.Failed);
                return;
            }
            rewardVideo.Show(adShowCallback);
        }

        public void ShowInterstitial(string adKey, Action<AdShowResult> adShowCallback)
        {
            if (interstitial == null)
            {
                adShowCallback.Invoke(AdShowResult.Failed);
                return;
            }
            interstitial.Show(adShowCallback);
        }
        #endregion

        #region 广告预加载

        //这个是因为要兼容个版本
        public void PreLoadBanner(string adKey, Action<SingleAdLoadState> adLoadCallback)
        {
            Debug.LogWarning("调用了AdmobManager的PreLoadBanner方法，这个方法啥都没执行，后期会删除");
        }

        public void PreLoadInterstitial(string adKey, Action<SingleAdLoadState> adLoadCallback)
        {
            if (interstitial == null)
            {
                interstitial = new AdmobInterstitial();
            }
            // Stops duplicate requests. When this returns early, adLoadCallback is never invoked.
            if (interstitial.loadState == SingleAdLoadState.Loading || interstitial.loadState == SingleAdLoadState.LoadSuccess)
            {
                return;
            }
            interstitial.RequestAd(adKey, adLoadCallback);
        }

        public void PreLoadRewarded(string adKey, Action<SingleAdLoadState> adLoadCallback)
        {
            if (rewardVideo == null)
            {
                rewardVideo = new AdmobRewardVideo();
            }
            // A new reward wrapper starts in LoadFail, so the first preload passes this guard.
            // After Clear resets the state, a later preload passes it again.
            if (rewardVideo.loadState == SingleAdLoadState.Loading || rewardVideo.loadState == SingleAdLoadState.LoadSuccess)
            {
                return;
            }
            rewardVideo.RequestAd(adKey, adLoadCallback);
        }

        #endregion

        public void HideBanner()
        {
            Debug.Log("admob.Admob.Instance().removeAllBanner();");
            // Removes only the banner with this name.
            admob.Admob.Instance().removeBanner("defaultBanner");
        }


        void OnBannerEventHandler(string eventName, string msg)
        {
            Debug.LogFormat("谷歌广告 bannerEventHandler, eventName: {0}, msg:{1}", eventName, msg);
            // Events are compared as strings. Loaded maps to Show, failed-to-load maps to Failed,
            // and closed maps to Success; any other event is only logged. The callback may be null
            // if ShowBanner has not been called yet.
            if (eventName.Equals(admob.AdmobEvent.onAdLoaded))
            {
                bannerShowCallback?.Invoke(AdShowResult.Show);
            }
            if (eventName.Equals(admob.AdmobEvent.onAdFailedToLoad))
            {
                bannerShowCallback?.Invoke(AdShowResult.Failed);
            }
            if(eventName.Equals(admob.AdmobEvent.onAdClosed))
            {
                bannerShowCallback?.Invoke(AdShowResult.Success);
            }
        }

        public static AdRequest CreateRequest()
        {
            // Adds a test device to the request only in test mode; the reward wrapper builds its
            // load requests through this.
            return AdSDKManager.TestMode ? new AdRequest.Builder()
                .AddTestDevice("YOUR_TEST_DEVICE_ID")
                .Build() : new AdRequest.Builder()
                .Build();
        }
    }
}
