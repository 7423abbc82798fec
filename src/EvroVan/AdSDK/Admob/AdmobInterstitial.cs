/*
 * Wraps one Google Mobile Ads InterstitialAd and implements IAdmobAd. RequestAd destroys any
 * previous ad, creates a new one for the key, hooks its events and loads it. The load result is
 * reported through the load callback. Show displays the loaded ad and reports Show at once.
 * Closing the ad reports Success and destroys it through Clear, so each interstitial that is shown
 * needs a fresh RequestAd.
 */
using System;
using GoogleMobileAds.Api;
using GoogleMobileAds.Common;
using EvroVan.AdSDK.Common;
using UnityEngine;

namespace EvroVan.AdSDK.Admob
{
    public class AdmobInterstitial : IAdmobAd
    {
        private InterstitialAd interstitialAd;

        /// <summary>
        /// 广告加载回调
        /// </summary>
        private Action<SingleAdLoadState> adLoadCallback;

        /// <summary>
        /// LoadFail until HandleOnAdLoaded runs; Clear and a load failure set it back.
        /// </summary>
        public SingleAdLoadState loadState { get; set; }
        public AdmobInterstitial()
        {
            loadState = SingleAdLoadState.LoadFail;
        } 

        /// <summary>
        /// 广告展示回调
        /// </summary>
        private Action<AdShowResult> adShowCallback { get; set; }

        public void RequestAd(string adKey, Action<SingleAdLoadState> adLoadCallback)
        {
            this.adLoadCallback = adLoadCallback;

            try
            { 
                RequestInterstitial(adKey); 
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                // A failure thrown while requesting only updates loadState; the load callback is
                // not called on this path.
                this.loadState = SingleAdLoadState.LoadFail;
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
                Debug.Log("interstitialAd  =======");
                // With no ad requested the reference is null, the call throws, and the catch
                // reports Failed.
                this.interstitialAd.Show();
                // Show is reported as soon as the SDK call returns; Success arrives later from
                // HandleOnAdClosed.
                adShowCallback(AdShowResult.Show);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                adShowCallback(AdShowResult.Failed);
            }
        }
        
        private void RequestInterstitial(string adKey)
        {
            // Clear runs first so the previous ad's handlers are removed and that ad is destroyed
            // before it is replaced.
            this.Clear();

            var request = AdmobManager.CreateRequest();
            // Initialize an InterstitialAd.
            this.interstitialAd = new InterstitialAd(adKey);
            this.interstitialAd.OnAdLoaded += this.HandleOnAdLoaded;
            this.interstitialAd.OnAdOpening += this.HandleOnAdOpened;
            this.interstitialAd.OnAdClosed += this.HandleOnAdClosed;
            this.interstitialAd.OnAdFailedToLoad += this.HandleOnAdFailedToLoad;
            
            this.interstitialAd.LoadAd(request);
        }

        private void HandleOnAdLoaded(object sender, EventArgs args)
        {
            Debug.Log("谷歌插屏广告加载成功 event received" + args);
            this.loadState = SingleAdLoadState.LoadSuccess;
            // The callback stored by RequestAd is called without a null check.
            this.adLoadCallback(this.loadState);
        }

        private void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            Debug.Log("谷歌插屏广告加载成功失败 event received with message: " + args.Message);
            this.loadState = SingleAdLoadState.LoadFail;
            // A load failure reaches only the load callback; the show callback gets nothing here.
            this.adLoadCallback(this.loadState);
        }

        private void HandleOnAdOpened(object sender, EventArgs args)
        {
            Debug.Log("谷歌插屏广告被点击 event received");
        }

        private void HandleOnAdClosed(object sender, EventArgs args)
        {
            Debug.Log("谷歌插屏广告被关闭 event received ");
            this.CallbackSuccess();
            // Success is reported before Clear destroys the ad and resets loadState, so the next
            // Show needs a new load.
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
        /// Does nothing when no ad exists. Otherwise it unhooks all four handlers, resets loadState
        /// and destroys the SDK object.
        /// </summary>
        public void Clear()
        {
            if (this.interstitialAd != null)
            {
                this.interstitialAd.OnAdLoaded -= this.HandleOnAdLoaded;
                this.interstitialAd.OnAdOpening -= this.HandleOnAdOpened;
                this.interstitialAd.OnAdClosed -= this.HandleOnAdClosed;
                this.interstitialAd.OnAdFailedToLoad -= this.HandleOnAdFailedToLoad;
                this.loadState = SingleAdLoadState.LoadFail;
                this.interstitialAd.Destroy();
                this.interstitialAd = null;
            }
        }
    }
}
