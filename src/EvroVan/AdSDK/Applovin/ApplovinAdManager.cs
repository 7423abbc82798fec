/*
 * Adapts the AppLovin plugin to IBaseAdManager through a lazily created singleton. Init sets the
 * SDK key, initializes the SDK and subscribes to the load, load-failed, finish and skip delegates
 * of the scene's AdGameObject, which turns plugin event strings into ad-type strings. Interstitial
 * and rewarded ads each keep a static load state plus the latest load and show callbacks. PreLoad
 * moves the state to Loading, and the event handlers move it to LoadSuccess or back to LoadFail
 * and call the stored callbacks. Interstitial shows are gated on that state, rewarded shows on the
 * plugin's own ready check, and banners have no load tracking.
 */
using System;
using System.Collections.Generic;
using EvroVan.AdSDK.Common;
using UnityEngine;

namespace EvroVan.AdSDK.Applovin
{
    /// <summary>
    /// 通过： facebook 测试工具地址 https://www.applovin.com/dashboard/test-devices
    /// </summary>
    public class ApplovinAdManager : IBaseAdManager
    {
        public static string TEST_REWARDED_AD_KEY = "YOUR_TEST_REWARDED_AD_UNIT_ID";
        private static string SDK_KEY = "YOUR_APPLOVIN_SDK_KEY";
        private static string bannerKey = string.Empty;
        private static string interstitialKey = string.Empty;
        private static string rewardedKey = string.Empty;

        /// <summary>
        /// Both states start at LoadFail so the first PreLoad call goes ahead; while Loading or
        /// LoadSuccess, further PreLoad calls return LoadFail without requesting.
        /// </summary>
        private static SingleAdLoadState interstitialLoadState = SingleAdLoadState.LoadFail;
        private static SingleAdLoadState rewardedLoadState = SingleAdLoadState.LoadFail;

        private static ApplovinAdManager instance;

        private bool isListenerInit = false;

        private Dictionary<string, SingleAdLoadState> adLoadStateMap =
            new Dictionary<string, SingleAdLoadState>();

        /// <summary>
        /// Only the latest callback per type is kept, so a newer PreLoad or Show call replaces the
        /// one the pending event would otherwise reach.
        /// </summary>
        private static Action<SingleAdLoadState> interstitialLoadCallback;
        private static Action<SingleAdLoadState> rewardedLoadCallback;
        private static Action<AdShowResult> interstitialShowCallback;
        private static Action<AdShowResult> rewardedShowCallback;

        public static ApplovinAdManager Instance
        {
            // Created on first access and reused; the load states and callbacks are static, so
            // they are shared in any case.
            get { return instance ?? (instance = new ApplovinAdManager()); }
        }

        // 1. 应用启动的时候调用
        public void Init()
        {
            // The key is set before InitializeSdk. Without an AdGameObject in the scene,
            // InitListener subscribes nothing, and a state set to Loading by PreLoad is never
            // moved on by an event.
            AppLovin.SetSdkKey(SDK_KEY);
            AppLovin.InitializeSdk();
            InitListener();
        }

        #region Applovin平台广告事件监听

        // 广告请求监听器名称
        private void InitListener()
        {
            // The first active AdGameObject found is used, and its name is handed to the plugin as
            // the listener target.
            var adGameObject = GameObject.FindObjectOfType<AdGameObject>();
            if (adGameObject != null)
            {
                isListenerInit = true;
                AppLovin.SetUnityAdListener(adGameObject.name);
                // Each Init call adds another subscription, so a second call makes every event run
                // these handlers twice.
                adGameObject.handleApplovinLoaded += HandleApplovinLoaded;
                adGameObject.handleApplovinFinish += HandleApplovinFinish;
                adGameObject.handleApplovinSkip += HandleApplovinSkip;
                adGameObject.handleApplovinLoadFailed += HandleApplovinLoadFailed;
            }
            else
            {
                isListenerInit = false;
                Debug.LogError("Applovin 广告监听器初始化失败");
            }
        }

        /// <summary>
        /// Types other than interstitial and rewarded are only logged. Returning to LoadFail lets
        /// the next PreLoad request again.
        /// </summary>
        void HandleApplovinLoadFailed(string showType)
        {
            Debug.LogFormat("Applovin 广告，加载失败 showType: {0}", showType);

            if (showType.Equals(AdShowType.INTERSTITIAL))
            {
                interstitialLoadState = SingleAdLoadState.LoadFail;
                interstitialLoadCallback?.Invoke(interstitialLoadState);
            }

            if (showType.Equals(AdShowType.REWARDED))
            {
                rewardedLoadState = SingleAdLoadState.LoadFail;
                rewardedLoadCallback?.Invoke(rewardedLoadState);
            }
        }

        void HandleApplovinLoaded(string showType)
        {
            Debug.LogFormat("Applovin 广告，加载成功 showType: {0}", showType);
            if (showType.Equals(AdShowType.INTERSTITIAL))
            {
                interstitialLoadState = SingleAdLoadState.LoadSuccess;
                interstitialLoadCallback?.Invoke(interstitialLoadState);
            }

            if (showType.Equals(AdShowType.REWARDED))
            {
                rewardedLoadState = SingleAdLoadState.LoadSuccess;
                rewardedLoadCallback?.Invoke(rewardedLoadState);
            }
        }

        /// <summary>
        /// Closing resets the state to LoadFail, so ShowInterstitial reports Failed until a new
        /// PreLoad succeeds; the stored show callback receives Success.
        /// </summary>
        void HandleApplovinFinish(string showType)
        {
            Debug.LogFormat("Applovin 广告关闭 showType: {0}", showType);
            if (showType.Equals(AdShowType.INTERSTITIAL))
            {
                interstitialLoadState = SingleAdLoadState.LoadFail;
                interstitialShowCallback?.Invoke(AdShowResult.Success);
            }

            if (showType.Equals(AdShowType.REWARDED))
            {
                rewardedLoadState = SingleAdLoadState.LoadFail;
                rewardedShowCallback?.Invoke(AdShowResult.Success);
            }
        }

        /// <summary>
        /// AdGameObject raises skip only for rewarded ads, so the type is not checked; the rewarded
        /// show callback gets Skip rather than Success.
        /// </summary>
        void HandleApplovinSkip(string showType)
        {
            Debug.LogFormat("Applovin 激励广告未看完就关闭 showType: {0}", showType);
            rewardedLoadState = SingleAdLoadState.LoadFail;
            rewardedShowCallback?.Invoke(AdShowResult.Skip);
        }

        #endregion

        #region 插屏和激励广告预加载

        /// <summary>
        /// Always reports LoadFail at once; nothing is requested from the plugin.
        /// </summary>
        public void PreLoadBanner(string adKey, System.Action<SingleAdLoadState> adLoadCallback)
        {
            Debug.LogWarning("Applovin 平台的Banner不支持预加载，也没有相关回调，返回失败先");
            adLoadCallback?.Invoke(SingleAdLoadState.LoadFail);
        }
        
        public void PreLoadInterstitial(string adKey, System.Action<SingleAdLoadState> adLoadCallback)
        {
            // The key and callback are stored before the state check, so even a rejected call
            // replaces the callback that the pending load's event will invoke.
            interstitialKey = adKey;
            interstitialLoadCallback = adLoadCallback;
            try
            {
                // Example: two calls before the plugin answers. The first sets Loading and
                // requests. The second sees Loading and gets LoadFail at once, yet the later
                // loaded event goes to the second call's callback.
                if (interstitialLoadState == SingleAdLoadState.Loading
                    || interstitialLoadState == SingleAdLoadState.LoadSuccess)
                {
                    Debug.LogWarningFormat("Applovin  当前插屏广告正在加载或已加载完，adKey:{0}, loadState: {1}",
                        adKey,
                        interstitialLoadState);
                    adLoadCallback?.Invoke(SingleAdLoadState.LoadFail);
                    return;
                }
                
                interstitialLoadState = SingleAdLoadState.Loading;
                AppLovin.PreloadInterstitial(interstitialKey);
            }
            catch (Exception e)
            {
                // An exception puts the state back to LoadFail, so a retry is not blocked by a
                // stuck Loading.
                interstitialLoadState = SingleAdLoadState.LoadFail;
                adLoadCallback?.Invoke(SingleAdLoadState.LoadFail);
                Debug.LogError(e);
            }
        }

        /// <summary>
        /// Same flow as PreLoadInterstitial, using the rewarded state, the rewarded callback and
        /// LoadRewardedInterstitial.
        /// </summary>
        public void PreLoadRewarded(string adKey, System.Action<SingleAdLoadState> adLoadCallback)
        {
            rewardedKey = adKey;
            rewardedLoadCallback = adLoadCallback;
            try
            {
                if (rewardedLoadState == SingleAdLoadState.Loading
                    || rewardedLoadState == SingleAdLoadState.LoadSuccess)
                {
                    Debug.LogWarningFormat("Applovin  当前激励广告正在加载或已加载完，adKey:{0}, loadState: {1}",
                        adKey,
                        rewardedLoadState);
                    adLoadCallback?.Invoke(SingleAdLoadState.LoadFail);

                    return;
                }
                
                rewardedLoadState = SingleAdLoadState.Loading;
                AppLovin.LoadRewardedInterstitial(rewardedKey);
            }
            catch (Exception e)
            {
                rewardedLoadState = SingleAdLoadState.LoadFail;
                adLoadCallback?.Invoke(SingleAdLoadState.LoadFail);
                Debug.LogError(e);
            }
        }

        #endregion

        #region 展示广告

        /// <summary>
        /// 目前只有facebook使用
        /// </summary>
        public void ShowBanner(string adKey, System.Action<AdShowResult> adShowCallback, float bannerHeight)
        {
            // The height is ignored and the call goes to the two-argument overload.
            ShowBanner(adKey, adShowCallback);
        }
        
        /// <summary>
        /// Applovin平台上的Banner广告, 展示的时候不会设置具体的高度, 底部广告高度展示的时候omasize一下
        /// </summary>
        /// <param name="adKey"></param>
        /// <param name="adShowCallback"></param>
        public void ShowBanner(string adKey, System.Action<AdShowResult> adShowCallback)
        {
            // On success no callback is made at all; adShowCallback is invoked only when
            // AppLovin.ShowAd throws.
            try
            {
                bannerKey = adKey;
                AppLovin.ShowAd(adKey);
            }
            catch (Exception e)
            {
                adShowCallback?.Invoke(AdShowResult.Failed);
                Debug.LogError(e);
            }
        }

        public void ShowRewarded(string adKey, System.Action<AdShowResult> adShowCallback)
        {
            // Stored before the ready check so HandleApplovinFinish or HandleApplovinSkip can
            // later report Success or Skip to this callback.
            rewardedShowCallback = adShowCallback;
            try
            {
                // Readiness comes from the plugin, not rewardedLoadState. When the ad is shown,
                // the callback gets Show here and later Success or Skip when the ad closes.
                if (AppLovin.IsIncentInterstitialReady(adKey))
                {
                    Debug.LogFormat("调用 AppLovin.ShowRewardedInterstitialForZoneId， zoneId: {0}", adKey);
                    AppLovin.ShowRewardedInterstitialForZoneId(adKey);
                    adShowCallback?.Invoke(AdShowResult.Show);
                }
                else
                {
                    adShowCallback?.Invoke(AdShowResult.Failed);
                    Debug.LogFormat("Applovin 激励广告，未准备好 zoneId: {0}", adKey);
                }
            }
            catch (Exception e)
            {
                adShowCallback?.Invoke(AdShowResult.Failed);
                Debug.LogError(e);
            }
        }

        public void ShowInterstitial(string adKey, System.Action<AdShowResult> adShowCallback)
        {
            interstitialShowCallback = adShowCallback;
            try
            {
                // Gated on the state set by HandleApplovinLoaded, so the interstitial must be
                // preloaded and its loaded event received first.
                if (interstitialLoadState == SingleAdLoadState.LoadSuccess)
                {
                    Debug.LogFormat("调用 AppLovin.AppLovin.ShowInterstitial， zoneId: {0}", adKey);
                    AppLovin.ShowInterstitial(adKey);
                    adShowCallback?.Invoke(AdShowResult.Show);
                }
                else
                {
                    adShowCallback?.Invoke(AdShowResult.Failed);
                    Debug.LogFormat("Applovin 插屏广告，未准备好 zoneId: {0}", adKey);
                }
            }
            catch (Exception e)
            {
                adShowCallback?.Invoke(AdShowResult.Failed);
                Debug.LogError(e);
            }
        }

        #endregion
        
        #region Banner广告Hide

        public void HideBanner()
        {
            try
            {
                // Errors are only logged; no caller is told.
                AppLovin.HideAd();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        #endregion
    }
}
