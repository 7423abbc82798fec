/*
 * Wraps one Audience Network AdView banner for a single unit key and tracks its load state, which
 * is all FacebookAdManager checks before showing. RequestAd disposes any previous view, creates a
 * new rectangle-sized view, hooks its loaded and failed events and starts loading; those events
 * set LoadSuccess or LoadFail and call the stored load callback. Show places the loaded view at
 * the bottom. HideBanner or Clear disposes it and returns to LoadFail so the next preload starts
 * over.
 */
using System;
using AudienceNetwork;
using EvroVan.AdSDK.Common;
using UnityEngine;
using AdPosition = AudienceNetwork.AdPosition;
using AdSize = AudienceNetwork.AdSize;

namespace EvroVan.AdSDK.Facebook
{
    public class FacebookBanner : IFacebookAd
    {
        private Action<SingleAdLoadState> adLoadCallback;
        private Action<AdShowResult> adShowCallback;
        private AdView adView;
        private AdSize currentAdSize = AdSize.RECTANGLE_HEIGHT_250;
        private AdPosition currentAdPosition = AdPosition.BOTTOM;

        public FacebookBanner(string adKey)
        {
            this.adKey = adKey;
            this.loadState = SingleAdLoadState.LoadFail;
        }

        public string adKey { get; set; }
        public SingleAdLoadState loadState { get; set; }

        #region 预加载广告, 但是对外只依赖：loadState属性，用于判断是否加载好

        public void RequestAd(Action<SingleAdLoadState> adLoadCallback)
        {
            // A request while one is in flight returns without calling the new callback; the
            // earlier callback stays stored and gets the result.
            if (loadState == SingleAdLoadState.Loading)
            {
                return;
            }

            this.adLoadCallback = adLoadCallback;
            try
            {
                this.loadState = SingleAdLoadState.Loading;

                // Every request builds a new view with new event subscriptions, after disposing
                // the old view.
                adView?.Dispose();
                adView = new AdView(adKey, currentAdSize);
                BindEventHandler();
                // The view is registered to the scene object named by BIND_GAME_OBJECT_NAME, found
                // by exact name among active objects.
                adView.Register(GameObject.Find(FacebookAdManager.BIND_GAME_OBJECT_NAME));
                adView.LoadAd();
            }
            catch (Exception e)
            {
                // A throw during setup returns the state to LoadFail, so later requests are not
                // blocked.
                this.loadState = SingleAdLoadState.LoadFail;
                adLoadCallback?.Invoke(this.loadState);
                Debug.LogError(e);
            }
        }

        #endregion

        #region 获取广告，开始展示

        /// <summary>
        /// 展示native形式的banner广告
        /// </summary>
        /// <param name="adShowCallback"></param>
        public void Show(Action<AdShowResult> adShowCallback)
        {
            this.adShowCallback = adShowCallback;

            try
            {
                // Showing leaves the state at LoadSuccess, so the same view can be shown again
                // until HideBanner or Clear resets it.
                if (this.loadState == SingleAdLoadState.LoadSuccess ||
                    this.loadState == SingleAdLoadState.Owned)
                {
                    Debug.LogFormat("=======  开始调用Facebook banner广告的Show方法, adId: {0}", adKey);
                    adView.Show(currentAdPosition);
                    adShowCallback.Invoke(AdShowResult.Show);
                }
                else
                {
                    Debug.LogFormat("=======  开始调用Facebook banner广告的Show方法, 但广告未准备好, adId: {0}, loadState = {1}",
                        adKey, loadState);
                    adShowCallback.Invoke(AdShowResult.Failed);
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                adShowCallback.Invoke(AdShowResult.Failed);
            }
        }

        #endregion

        #region 绑定广告事件回调

        private void BindEventHandler()
        {
            adView.adViewDidLoad += HandleAdDidLoad;
            adView.adViewDidFailWithError += HandleAdDidFailWithError;
        }

        #region 几种Banner广告加载事件回调

        /// <summary>
        /// banner广告加载成功回调，可以直接显示
        /// </summary>
        private void HandleAdDidLoad()
        {
            Debug.LogFormat("Facebook banner广告加载成功: adId: {0}", adKey);
            this.loadState = SingleAdLoadState.LoadSuccess;
            adLoadCallback?.Invoke(this.loadState);
        }

        /// <summary>
        /// banner广告加载失败回调
        /// </summary>
        /// <param name="error">失败原因</param>
        private void HandleAdDidFailWithError(string error)
        {
            Debug.LogFormat("Facebook banner广告加载失败，adId: {0}, 原因：{1}", adKey, error);
            this.loadState = SingleAdLoadState.LoadFail;
            adLoadCallback?.Invoke(this.loadState);
        }

        #endregion

        #endregion
        
        /// <summary>
        /// 隐藏广告广告
        /// </summary>
        public void HideBanner()
        {
            try
            {
                if (adView != null)
                {
                    // With no view, the state is untouched here; Clear sets LoadFail itself first,
                    // so it resets the state either way.
                    this.loadState = SingleAdLoadState.LoadFail;
                    adView.Dispose();
                    adView = null;
                    Debug.Log("Facebook banner广告, 调用了Dispose方法");
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        public void Clear()
        {
            loadState = SingleAdLoadState.LoadFail;
            HideBanner();
        }
    }
}
