/*
 * Wraps one Google Mobile Ads BannerView. RequestAd destroys any previous view and creates a
 * 360x250 banner anchored at the bottom. It then hooks the view's events, loads it and reports the
 * load result through the load callback. After loading, the banner stays hidden unless Show was
 * already called, which isBannerShow records. Show and HideBanner change visibility, and Show
 * reports through the show callback. Closing the ad reports Success and tears the view down
 * through Clear, so a fresh RequestAd is needed before the next Show.
 */
using System;
using GoogleMobileAds.Api;
using EvroVan.AdSDK.Common;
using UnityEngine;

namespace EvroVan.AdSDK.Admob
{
    public class AdmobBanner
    {
        /// <summary>
        /// Null before RequestAd and after Clear; Show on a null view throws, and the catch reports
        /// Failed.
        /// </summary>
        private BannerView bannerView;

        /// <summary>
        /// 广告加载回调
        /// </summary>
        private Action<SingleAdLoadState> adLoadCallback;

        /// <summary>
        /// Starts as LoadFail and returns to it on Clear, on a load failure or when the request
        /// throws.
        /// </summary>
        public SingleAdLoadState loadState { get; set; }
        /// <summary>
        /// Set by Show, even before loading finishes, so that HandleOnAdLoaded leaves the banner
        /// visible; HideBanner and Clear reset it.
        /// </summary>
        public bool isBannerShow = false;

        public AdmobBanner()
        {
            loadState = SingleAdLoadState.LoadFail;
        }

        /// <summary>
        /// 广告展示回调
        /// </summary>
        private Action<AdShowResult> adShowCallback { get; set; }

        public void RequestAd(string adKey, Action<SingleAdLoadState> adLoadCallback)
        {
            // Stored first because the SDK calls the handlers later; it must not be null, since
            // every handler calls it without a check.
            this.adLoadCallback = adLoadCallback;

            try
            {
                RequestBanner(adKey);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                this.loadState = SingleAdLoadState.LoadFail;
                this.adLoadCallback(this.loadState);
            }
        }

        /// <summary>
        /// 显示广告
        /// </summary>
        public void Show(Action<AdShowResult> adShowCallback)
        {
            this.adShowCallback = adShowCallback;
            Debug.Log("ShowAd  =======");
            try
            {
                Debug.Log("ShowBannerAd  =======");
                this.isBannerShow = true;
                // The show callback gets Show at once. Success comes later from HandleOnAdClosed,
                // and Failed comes from a load failure.
                this.bannerView.Show();
                adShowCallback(AdShowResult.Show);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                adShowCallback(AdShowResult.Failed);
            }
        }

        /// <summary>
        /// 隐藏广告
        /// </summary>
        public void HideBanner()
        {
            if (this.bannerView == null)
            {
                return;
            }

            try
            {
                this.isBannerShow = false;
                this.bannerView.Hide();
                Debug.Log("谷歌广告，调用了隐藏banner的方法");
            }
            catch (Exception e)
            {
                Debug.Log("隐藏banner失败, " + e.Message);
            }
        }

        private void RequestBanner(string adKey)
        {
            // Clear unhooks and destroys any previous view, so its events can no longer reach this
            // instance.
            this.Clear();
            Debug.Log("RequestBanner");
            var request = AdmobManager.CreateRequest();
            // AdSize is given in density-independent pixels.
            this.bannerView = new BannerView(adKey, new AdSize(360, 250), AdPosition.Bottom);
            // Register for ad events.
            this.bannerView.OnAdLoaded += this.HandleOnAdLoaded;
            this.bannerView.OnAdOpening += this.HandleOnAdOpened;
            this.bannerView.OnAdClosed += this.HandleOnAdClosed;
            this.bannerView.OnAdFailedToLoad += this.HandleOnAdFailedToLoad;
            // Load a banner ad.
            this.bannerView.LoadAd(request);
        }

        private void HandleOnAdLoaded(object sender, EventArgs args)
        {
            Debug.Log("谷歌Banner广告加载成功 event received" + args);
            // A freshly loaded banner is hidden unless Show has already asked for it to be
            // visible.
            if (!this.isBannerShow)
            {
                this.bannerView.Hide();
                this.isBannerShow = false;
            }

            this.loadState = SingleAdLoadState.LoadSuccess;
            this.adLoadCallback(this.loadState);
        }

        private void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            Debug.Log("谷歌Banner广告加载失败 event received with message: " + args.Message);
            this.loadState = SingleAdLoadState.LoadFail;
            this.adLoadCallback(this.loadState);
            // Also reports Failed to any show callback stored by an earlier Show.
            this.CallbackFail();
        }

        private void HandleOnAdOpened(object sender, EventArgs args)
        {
            Debug.Log("HandleAdOpened event received" + args);
        }

        private void HandleOnAdClosed(object sender, EventArgs args)
        {
            Debug.Log("HandleAdClose event received " + args);
            // Success is reported before Clear destroys the view and resets loadState.
            this.CallbackSuccess();
            this.Clear();
        }

        public void HandleOnAdToApp(object sender, EventArgs args)
        {
            Debug.Log("HandleAdClosed event received");
        }

        public void HandleOnAdLeavingApplication(object sender, EventArgs args)
        {
            Debug.Log("HandleAdLeavingApplication event received");
        }

        private void CallbackSuccess()
        {
            this.adShowCallback?.Invoke(AdShowResult.Success);
        }


        private void CallbackFail()
        {
            this.adShowCallback?.Invoke(AdShowResult.Failed);
        }

        /// <summary>
        /// Does nothing when no view exists. Otherwise it unhooks all four handlers, resets
        /// isBannerShow and loadState, and destroys the SDK view.
        /// </summary>
        public void Clear()
        {
            if (this.bannerView != null)
            {
                this.bannerView.OnAdLoaded -= this.HandleOnAdLoaded;
                this.bannerView.OnAdOpening -= this.HandleOnAdOpened;
                this.bannerView.OnAdClosed -= this.HandleOnAdClosed;
                this.bannerView.OnAdFailedToLoad -= this.HandleOnAdFailedToLoad;
                this.isBannerShow = false;
                this.loadState = SingleAdLoadState.LoadFail;
                this.bannerView.Destroy();
                this.bannerView = null;
            }
        }
    }
}
