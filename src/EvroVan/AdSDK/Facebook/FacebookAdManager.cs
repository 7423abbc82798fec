/*
 * Adapts Facebook Audience Network ads to IBaseAdManager through a lazily created singleton.
 * Preloading creates one IFacebookAd per unit key in a pool, choosing banner, interstitial or
 * rewarded by type the first time a key is seen, and asks it to load only while its state is
 * LoadFail. Interstitial and rewarded shows look the key up in that pool and show only ads in
 * LoadSuccess or Owned state. Banners are shown instead as a FacebookNativeAd window through
 * WindowManager, with results relayed through FacebookNativeAdBridge, and HideBanner destroys that
 * window.
 */
using System;
using System.Collections.Generic;
using EvroVan.AdSDK.Common;
using EvroVan.Manager;
using UnityEngine;

namespace EvroVan.AdSDK.Facebook
{
    public class FacebookAdManager : IBaseAdManager
    {
        private static FacebookAdManager instance;
        private Action<AdShowResult> showResultDelegate;
        public const string BIND_GAME_OBJECT_NAME = "AdGameObject";
        public static float bannerHeight;
        private FacebookNativeAd currentShowBanner;
        // 预加载的fb原生广告池

        private Dictionary<string, IFacebookAd> adPool = new Dictionary<string, IFacebookAd>();

        public static FacebookAdManager Instance
        {
            get { return instance ?? (instance = new FacebookAdManager()); }
        }

        // 2. 游戏开始的时候调用
        public void Init()
        {
        }
        #region 预加载广告

        public void PreLoadBanner(string adKey, Action<SingleAdLoadState> adLoadCallback)
        {
            PreLoad(AdShowType.BANNER, adKey, adLoadCallback);
        }

        // 预加载插屏
        public void PreLoadInterstitial(string adKey, Action<SingleAdLoadState> adLoadCallback)
        {
            PreLoad(AdShowType.INTERSTITIAL, adKey, adLoadCallback);
        }

        // 预加载激励广告
        public void PreLoadRewarded(string adKey, Action<SingleAdLoadState> adLoadCallback)
        {
            PreLoad(AdShowType.REWARDED, adKey, adLoadCallback);
        }

        /// <summary>
        /// Pool entries are only ever added, so the same object per key serves every later preload
        /// and show.
        /// </summary>
        private void PreLoad(string showType, string adKey, Action<SingleAdLoadState> adLoadCallback)
        {
            // The type matters only for a new key; a key already pooled keeps its first type. An
            // unknown type adds nothing, and the lookup below then throws KeyNotFoundException.
            if (!adPool.ContainsKey(adKey))
            {
                if (showType.Equals(AdShowType.BANNER))
                {
                    var facebookBanner = new FacebookBanner(adKey);
                    adPool.Add(adKey, facebookBanner);
                }

                if (showType.Equals(AdShowType.INTERSTITIAL))
                {
                    var facebookInterstitial = new FacebookInterstitial(adKey);
                    adPool.Add(adKey, facebookInterstitial);
                }

                if (showType.Equals(AdShowType.REWARDED))
                {
                    var facebookRewarded = new FacebookRewarded(adKey);
                    adPool.Add(adKey, facebookRewarded);
                }
            }

            // Any state other than LoadFail skips the request and reports LoadFail at once, so
            // only a fresh or failed ad loads again.
            var ad = adPool[adKey];
            // 广告只加载一次吧，合理么？
            if (ad.loadState == SingleAdLoadState.LoadFail)
            {
                Debug.LogFormat("FacebookAdManager  正在预加载广告， adKey: {0}", adKey);
                ad.RequestAd(adLoadCallback);
            }
            else
            {
                Debug.LogFormat("FacebookAdManager  不加载广告返回， adKey: {0}， 当前状态：{1}", adKey,
                    ad.loadState);
                adLoadCallback?.Invoke(SingleAdLoadState.LoadFail);
            }
        }

        #endregion

        #region 展示广告

        /// <summary>
        /// Facebook的Banner广告, 展示的时候需要设置banner广告在安全区的高度
        /// </summary>
        /// <param name="adKey"></param>
        /// <param name="adShowCallback"></param>
        /// <param name="bannerHeight"></param>
        public void ShowBanner(string adKey, Action<AdShowResult> adShowCallback, float bannerHeight)
        {
            try
            {
                // With no Facebook connection reported by AdSDKManager, the window is not created
                // and Failed is reported.
                if (!AdSDKManager.isFacebookConnect)
                {
                    Debug.Log("FacebookAdManager  Facebook网络不可用,不加载banner");
                    adShowCallback?.Invoke(AdShowResult.Failed);
                    return;
                }
                
                // FB 的banner 除了展现时需要，加载时不需要，这里做一下，banner的高宽默认值与安全区值的差
                var deltaBannerHeight = 10f;
                // Example: a requested height of 220 is stored as 210.
                FacebookAdManager.bannerHeight = bannerHeight - deltaBannerHeight;
                
                // Registered before the window is shown; a Failed result removes the banner before
                // the caller hears of it.
                FacebookNativeAdBridge.SetAdShowCallback(result =>
                {
                    if (result == AdShowResult.Failed)
                    {
                        HideBanner();    
                    }

                    adShowCallback?.Invoke(result);
                });

                // adKey is not used on this path. The cast gives null if the window is not a
                // FacebookNativeAd, and HideBanner's check then finds nothing to destroy.
                currentShowBanner = WindowManager.Show("FacebookNativeAd", 0f, -1f) as FacebookNativeAd;
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                adShowCallback?.Invoke(AdShowResult.Failed);
            }
        }

        public void ShowRewarded(string adKey, Action<AdShowResult> adShowCallback)
        {
            Show(adKey, adShowCallback);
        }

        public void ShowInterstitial(string adKey, Action<AdShowResult> adShowCallback)
        {
            Show(adKey, adShowCallback);
        }
        
        private void Show(string adKey, Action<AdShowResult> adShowCallback)
        {
            // A key never passed to PreLoad fails here instead of throwing from the indexer.
            if (!adPool.ContainsKey(adKey))
            {
                Debug.LogFormat("Facebook 当前广告位没有预加载 adId: {0}", adKey);
                adShowCallback?.Invoke(AdShowResult.Failed);
                return;
            }

            IFacebookAd ad = adPool[adKey];
            if (ad == null)
            {
                Debug.LogFormat("not exist in admobPreLoadAdPool, adId: {0}", adKey);
                adShowCallback?.Invoke(AdShowResult.Failed);
                return;
            }

            // Owned counts as showable alongside LoadSuccess; the ad object then reports Show or
            // Failed itself.
            if (ad.loadState == SingleAdLoadState.LoadSuccess ||
                ad.loadState == SingleAdLoadState.Owned)
            {
                ad.Show(adShowCallback);
            }
            else
            {
                Debug.LogFormat("Facebook 当前广告位展示失败 adId: {0}， 当前状态不为Success：{1}", adKey,
                    ad.loadState);
                adShowCallback?.Invoke(AdShowResult.Failed);
            }
        }

        #endregion

        #region Banner广告Hide

        public void HideBanner()
        {
            try
            {
                // Unity's bool conversion treats both null and an already destroyed object as
                // false.
                if (currentShowBanner)
                {
                    Debug.LogWarning("GameObject.Destroy(currentShowBanner);");
                    GameObject.Destroy(currentShowBanner);
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        #endregion

        private void ShowResult(AdShowResult showResult)
        {
            showResultDelegate?.Invoke(showResult);
        }
    }
}
