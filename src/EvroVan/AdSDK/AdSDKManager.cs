/*
 * Routes banner, interstitial and rewarded ads to five network managers (Vungle, AdMob, Unity,
 * Facebook, AppLovin), using per-format lists of platform/key pairs read from a JSON config.
 * Banners are tried in list order, and each failure moves on to the next entry. Interstitial and
 * rewarded ads are loaded ahead of time by a chain that walks the key list until enough ads have
 * loaded, appending each to a show list; a show index then walks forward through that list. A
 * rewarded request waits on a background thread for up to 20 seconds for a loaded ad, then hands
 * the actual show to the main thread. When the dev-mode status is not Normal, every show call goes
 * to TestAdManager instead.
 */
using EvroVan.AdSDK.Admob;
using EvroVan.AdSDK.Applovin;
using EvroVan.AdSDK.Common;
using EvroVan.AdSDK.Facebook;
using EvroVan.AdSDK.Test;
using EvroVan.AdSDK.Unity;
using EvroVan.AdSDK.Vungle;
using EvroVan.Common;
using EvroVan.Enumeration.Resource;
using EvroVan.Manager;
using EvroVan.Manager.Http;
using EvroVan.Manager.Resource;
using System;
using System.Collections.Generic;
using System.Threading;
using Elvinex.Util;
using UnityEngine;

namespace EvroVan.AdSDK
{
    /// <summary>
    /// Nearly all state is static, so every instance method reads and writes the same fields;
    /// Instance is only an access point to them.
    /// </summary>
    public class AdSDKManager
    {
        public const string AD_GAME_OBJECT_NAME = "AdGameObject";
        /// <summary>
        /// Evaluated once when the type initializes: true in every environment except Prod.
        /// </summary>
        public static readonly bool TestMode = Constant.ENVIRONMENT != EnvironmentEnum.Prod;

        /// <summary>
        /// Fallback target for CheckFacebookConnect when no Facebook server URL is configured.
        /// </summary>
        private const string FACEBOOK_URL = "https://graph.facebook.com/";
        
        /// <summary>
        /// Backing field for Instance, created on first access.
        /// </summary>
        private static AdSDKManager instance;

        /// <summary>
        /// Stays null until GetAdConfig loads it; its three lists become the key lists below.
        /// </summary>
        private static AdConfig adConfig;
        
        /// <summary>
        /// Static, and held only while a rewarded wait thread is created and started, not while it
        /// runs.
        /// </summary>
        private static readonly System.Object locker = new System.Object();

        private System.Threading.Timer adTimeOutTimer;

        /// <summary>
        /// Milliseconds the rewarded wait loop has slept, in 100 ms steps. This is one field shared
        /// by every wait thread; it is reset when each thread starts and again by CheckTimeOut.
        /// </summary>
        private int currentAdTimeout;
        
        // 广告超时时间，单位豪秒，时间设置有点长，是因为vungle第一次初始化较慢
        private const int AD_TIMEOUT_MILS = 20 * 1000;

        // 5个平台同时预加载的话会有闪退问题（缓存多个广告时）
        private const int AD_PLATFORM_TO_LOAD = 2;

        /// <summary>
        /// Position in bannerPlatformKeys of the banner last tried. ShowBanner increments it before
        /// reading, so -1 means the next call starts with the first entry.
        /// </summary>
        private static int currentShowBannerIndex = -1;

        /// <summary>
        /// Index of the next entry to show in rewardedShowItemList. Show lists only grow and
        /// entries are never removed, so this equals the number of rewarded ads already handed out.
        /// </summary>
        private static int currentShowRewardIndex;
        /// <summary>
        /// Interstitial counterpart of currentShowRewardIndex, indexing interstitialShowItemList.
        /// </summary>
        private static int currentShowInterstitialIndex;

        /// <summary>
        /// Position in rewardedPlatformKeys of the running preload chain. It is 0 both when idle
        /// and while the first key loads, and it is reset to 0 when the chain ends.
        /// </summary>
        private static int currentLoadRewardIndex;
        /// <summary>
        /// Interstitial counterpart of currentLoadRewardIndex.
        /// </summary>
        private static int currentLoadInterstitialIndex;

        // 记录创建好的激励视频广告的List, 轮询这个list并且展示
        private static List<AdShowItem> rewardedShowItemList = new List<AdShowItem>();
        /// <summary>
        /// Filled by HandleInterstitialLoadCallback and consumed by ShowInterstitial through
        /// currentShowInterstitialIndex.
        /// </summary>
        private static List<AdShowItem> interstitialShowItemList = new List<AdShowItem>();

        /// <summary>
        /// Taken from the config in its order, which is the order preload chains try platforms.
        /// </summary>
        private static List<AdPlatformKey> rewardedPlatformKeys;
        private static List<AdPlatformKey> interstitialPlatformKeys;
        /// <summary>
        /// Banner rotation tries these entries in this order.
        /// </summary>
        private static List<AdPlatformKey> bannerPlatformKeys;

        /// <summary>
        /// Refreshed by each rewarded ad's wrapper just before a result is handled, so it holds the
        /// callback of the request whose ad is reporting.
        /// </summary>
        private static Action<AdShowResult> rewardedShowCallback;
        /// <summary>
        /// Set by ShowInterstitial just before the show call; a later show replaces it.
        /// </summary>
        private static Action<AdShowResult> interstitialShowCallback;
        /// <summary>
        /// Set by ShowBanner once an entry is in range, and reused by the failure rotation.
        /// </summary>
        private static Action<AdShowResult> bannerShowCallback;

        /// <summary>
        /// Set only by RequestFacebookCallback when a reply or failure arrives.
        /// </summary>
        public static bool isFacebookConnect = false;

        /// <summary>
        /// Set as soon as Init starts, whether or not the config then loads.
        /// </summary>
        public static bool isAdSDKManagerInit = false;

        /// <summary>
        /// Not locked, so it relies on first access happening from one thread.
        /// </summary>
        public static AdSDKManager Instance => instance ?? (instance = new AdSDKManager());

        /// <summary>
        /// Runs at most once per process; ShowBanner and both preload methods call it when they
        /// find it has not run yet.
        /// </summary>
        public static void Init()
        {
            if (isAdSDKManagerInit == false)
            {
                // Set before the config is read, so if loading fails, later calls to Init do not
                // try again.
                isAdSDKManagerInit = true;
                GetAdConfig();
                // Platform SDKs are started only when a config object was loaded.
                if (adConfig != null)
                {
                    InitAllPlatforms();
                }
            }
            else
            {
                Debug.Log("isAdSDKManager已经初始化，不需要再初始化了");
            }
        }

        /// <summary>
        /// Reads the Android ad-key config and copies its rewarded, interstitial and banner lists
        /// into the static key fields.
        /// </summary>
        private static void GetAdConfig()
        {
            try
            {
                adConfig = JsonManager.Load<AdConfig>(ConfigResourceName.AdKeyAndroid);
                Debug.LogFormat("AdConfig is {0}", JsonUtil.SerializeToString(adConfig));
                rewardedPlatformKeys = adConfig.rewarded;
                interstitialPlatformKeys = adConfig.interstitial;
                bannerPlatformKeys = adConfig.banner;
            }
            catch (Exception e)
            {
                // On any exception the key lists keep their previous values, which are null before
                // a first successful load.
                Debug.LogError(e);
            }
        }

        /// <summary>
        /// Starts every platform manager, whatever the config lists; Vungle goes first.
        /// </summary>
        private static void InitAllPlatforms()
        {
            VungleAdManager.Instance.Init();
            
            AdmobManager.Instance.Init();
            
            UnityAdManager.Instance.Init();
            
            FacebookAdManager.Instance.Init();
            
            ApplovinAdManager.Instance.Init();
        }

        #region Banner
 
        /// <summary>
        /// 展示banner广告
        /// </summary>
        /// <param name="adShowCallback">Ad show callback.</param>
        public void ShowBanner(Action<AdShowResult> adShowCallback, float unityHeight = 500f, float pxHeight = 220f)
        {
            // The test manager receives an empty key and the caller's callback directly, so no
            // rotation state changes.
            if (ShouldShowTestAd())
            {
                TestAdManager.Instance.ShowBanner(string.Empty, adShowCallback);
                
                return;
            }
            
            // An uninitialized call starts Init and reports Failed at once without trying any
            // platform; the caller has to ask again.
            if (!isAdSDKManagerInit)
            {
                Debug.Log("********* 展示banner时，ADSdkManager未初始化，再初始化...");
                Init();
                adShowCallback?.Invoke(AdShowResult.Failed);
                return;
            }
            
            // Advancing before use turns the reset value -1 into 0, so a fresh rotation begins at
            // the first entry.
            ++currentShowBannerIndex;
            
            // Example: with 3 banner keys, entries 0, 1 and 2 fail in turn, and the fourth pass
            // sees 3 >= 3; the index resets to -1 and the caller gets a single Failed for the
            // whole round.
            if (currentShowBannerIndex >= bannerPlatformKeys.Count)
            {
                Debug.LogFormat("currentShowBannerIndex：{0} >= bannerShowItemList.Count: {1}, banner展示位即将越界，复位，并且banner显示失败", currentShowBannerIndex, bannerPlatformKeys.Count);
                currentShowBannerIndex = -1;
                adShowCallback.Invoke(AdShowResult.Failed);
                return;
            }
            
            // Stored only after the bounds check so HandleBannerShowResult can pass it back into
            // ShowBanner when this entry fails.
            bannerShowCallback = adShowCallback;
            
            AdPlatformKey platformKey = bannerPlatformKeys[currentShowBannerIndex];

            string adKey = platformKey.key;
            string platform = platformKey.platform;
            
            Debug.LogFormat("*******  展示Banner, 要展示的index:{0} 展示的平台: {1}", currentShowBannerIndex, platform);
            
            // AdMob receives pxHeight, Facebook and AppLovin receive unityHeight, and Unity and
            // Vungle receive neither; every lambda keeps both heights so a retry on another
            // platform gets them too.
            switch (platform)
            {
                case AdPlatform.ADMOB:
                {
                    AdmobManager.Instance.ShowBanner(adKey, (result) => {HandleBannerShowResult(result, unityHeight, pxHeight);}, pxHeight);
                    break;
                }

                case AdPlatform.UNITY:
                {
                    UnityAdManager.Instance.ShowBanner(adKey, (result) => {HandleBannerShowResult(result, unityHeight, pxHeight);});
                    break;
                }

                case AdPlatform.VUNGLE:
                {
                    VungleAdManager.Instance.ShowBanner(adKey, (result) => {HandleBannerShowResult(result, unityHeight, pxHeight);});
                    break;
                }

                case AdPlatform.FACEBOOK:
                {
                    FacebookAdManager.Instance.ShowBanner(adKey, (result) => {HandleBannerShowResult(result, unityHeight, pxHeight);}, unityHeight);
                    break;
                }
                
                case AdPlatform.APPLOVIN:
                {
                    ApplovinAdManager.Instance.ShowBanner(adKey, (result) => {HandleBannerShowResult(result, unityHeight, pxHeight);}, unityHeight);
                    break;
                }
                
                // An unknown platform only logs; no result reaches HandleBannerShowResult, so the
                // rotation stops at this entry.
                default:
                {
                    Debug.LogFormat("不支持的广告平台：{0}", platform);
                    break;
                }
            }
        }

        /// <summary>
        /// Show and Success go to the stored banner callback; Failed moves on to the next platform;
        /// Skip is dropped.
        /// </summary>
        public void HandleBannerShowResult(AdShowResult showResult, float unityHeight = 500f, float pxHeight = 220f)
        {
            switch (showResult)
            {
                case AdShowResult.Show:
                {
                    bannerShowCallback?.Invoke(showResult);
                    break;
                }

                case AdShowResult.Success:
                {
                    bannerShowCallback?.Invoke(showResult);
                    break;
                }

                case AdShowResult.Skip:
                {
                    // ads aren't likely to be skippable, this state is not likely to happen
                    break;
                }

                case AdShowResult.Failed:
                {
                    // banner轮询起来
                    ShowBanner(bannerShowCallback, unityHeight, pxHeight);
                    break;
                }
            }
        }

        #endregion

        #region   Interstitial

        /// <summary>
        /// Shows the preloaded interstitial at the current show index; unlike ShowBanner it does
        /// not check isAdSDKManagerInit.
        /// </summary>
        public void ShowInterstitial(Action<AdShowResult> adShowCallback)
        {
            if (ShouldShowTestAd())
            {
                TestAdManager.Instance.ShowInterstitial(string.Empty, adShowCallback);
                return;
            }
            
            // 已经无广告可展示了, 就再加载一遍广告
            if (currentShowInterstitialIndex >= interstitialShowItemList.Count)
            {
                // With nothing left to show, it asks for as many ads as there are interstitial
                // keys and tells the caller Failed right away instead of waiting.
                PreLoadInterstitial(interstitialPlatformKeys.Count);
                adShowCallback.Invoke(AdShowResult.Failed);
                return;
            }

            // Replaced by every call, so results from an earlier interstitial go to the newest
            // caller.
            interstitialShowCallback = adShowCallback;
            
            AdShowItem adShowItem = interstitialShowItemList[currentShowInterstitialIndex];
            
            AdPlatformKey platformKey = adShowItem.platformKey;

            string adKey = platformKey.key;
            string platform = platformKey.platform;
            
            switch (platform)
            {
                case AdPlatform.ADMOB:
                {
                    AdmobManager.Instance.ShowInterstitial(adKey, HandleInterstitialShowResult);
                    break;
                }

                case AdPlatform.UNITY:
                {
                    UnityAdManager.Instance.ShowInterstitial(adKey, HandleInterstitialShowResult);
                    break;
                }

                case AdPlatform.VUNGLE:
                {
                    VungleAdManager.Instance.ShowInterstitial(adKey, HandleInterstitialShowResult);
                    break;
                }

                case AdPlatform.FACEBOOK:
                {
                    FacebookAdManager.Instance.ShowInterstitial(adKey, HandleInterstitialShowResult);
                    break;
                }
                case AdPlatform.APPLOVIN:
                {
                    ApplovinAdManager.Instance.ShowInterstitial(adKey, HandleInterstitialShowResult);
                    break;
                }
                default:
                {
                    Debug.LogFormat("不支持的广告平台：{0}", platform);
                    break;
                }
            }

            // Advanced right after the show call returns, without waiting for its result, so the
            // next call takes the next loaded ad.
            ++currentShowInterstitialIndex;
        }

        /// <summary>
        /// Success, Skip and Failed each ask for one more preload, Show does not; every result,
        /// Show included, is then forwarded.
        /// </summary>
        public void HandleInterstitialShowResult(AdShowResult showResult)
        {
            switch (showResult)
            {
                case AdShowResult.Show:
                {
                    break;
                }

                case AdShowResult.Success:
                {
                    // 插屏轮询预加载一个后续使用
                    PreLoadInterstitial(1);
                    break;
                }

                case AdShowResult.Skip:
                {
                    // 插屏轮询预加载一个后续使用
                    PreLoadInterstitial(1);
                    break;
                }

                case AdShowResult.Failed:
                {
                    PreLoadInterstitial(1);
                    break;
                }
            }
            interstitialShowCallback?.Invoke(showResult);
        }

        #endregion

        #region Rewarded

        /// <summary>
        /// Test mode shows the loading indicator and goes straight to the test manager. Otherwise a
        /// background thread waits for a loaded ad, and any exception here raises the failure toast
        /// and stops the loading indicator.
        /// </summary>
        public void ShowRewarded(Action<AdShowResult> adShowCallback)
        {
            try
            {
                if (ShouldShowTestAd())
                {
                    AdUtil.ShowLoading();
                    TestAdManager.Instance.ShowRewarded(string.Empty, adShowCallback);
                }
                else
                {
                    lock (locker)
                    {
                        // A separate thread is used because the wait loop sleeps, which would
                        // freeze the main thread if it ran there.
                        System.Threading.Thread thread = new System.Threading.Thread(ShowRewardedThread);
                        AdShowParam adShowParams = new AdShowParam
                            {adShowCallback = adShowCallback};
                        Debug.Log("******* ShowAdParam ShowAd");
                        // The thread receives the caller's callback inside an AdShowParam, since a
                        // parameterized thread start takes a single object.
                        thread.Start(adShowParams);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                AdUtil.ToastAdFailTips();
                AdUtil.StopLoadingAd();
            }
        }

        /// <summary>
        /// Runs on its own thread; it only reads the shared lists and counters and sends all SDK
        /// work to the main thread through UnityMainThreadDispatcher.
        /// </summary>
        private void ShowRewardedThread(System.Object adShowParamsObj)
        {
            // Every request restarts the shared counter, so a new request also resets the timeout
            // of any request already waiting.
            currentAdTimeout = 0;
            Debug.LogWarning(" currentAdTimeout = 0;");
            
            AdShowParam adShowParams = (AdShowParam) adShowParamsObj;

            Action<AdShowResult> showCallback = adShowParams.adShowCallback;
            
            Debug.LogWarningFormat("currentShowRewardIndex = {0}, rewardedShowItemList.Count = {1}", currentShowRewardIndex, rewardedShowItemList.Count);
            
            // 激励视频 如果没有能展示的广告，则进行加载
            if (currentShowRewardIndex >= rewardedShowItemList.Count)
            {
                // The preload aims for two ads and runs on the main thread through the dispatcher,
                // not on this worker.
                AdUtil.ShowLoading();
                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    PreLoadReward(AD_PLATFORM_TO_LOAD);
                });
            }
            
            // Polls every 100 ms until the show list grows past the show index; 200 polls make
            // 20,000 ms, where CheckTimeOut ends the wait.
            while (currentShowRewardIndex >= rewardedShowItemList.Count)
            {
                // 等待一下，再轮询一次
                Thread.Sleep(100);
                currentAdTimeout += 100;
                
                // Logs only when the counter is a multiple of 1000, which means once a second.
                if (currentAdTimeout % 1000 == 0)
                {
                    Debug.LogFormat("*******  当前计时: {0}, 要展示的index:{1}， 展示池大小: {2}", currentAdTimeout, currentShowRewardIndex, rewardedShowItemList.Count);
                }
                // 检查等待超时
                if (CheckTimeOut())
                {
                    // On timeout the caller gets Failed on the main thread, and another preload
                    // starts with the default target of two ads.
                    UnityMainThreadDispatcher.Instance().Enqueue(() =>
                    {
                        showCallback?.Invoke(AdShowResult.Failed);
                        Debug.Log("*******  AdSDKManager 超时内没拿到激励广告，再去拿一次");
                        PreLoadReward();
                    });
                    return;
                }
            }
            
            // The loading indicator stops here because an ad was seen in the list; the timeout
            // path stops it in CheckTimeOut instead.
            AdUtil.StopLoadingAd();

            // The ad is taken, and the index moved on, on the main thread, where the list grows: two requests in
            // quick succession get two ads, each reporting to its own caller; one whose ad another took waits anew.
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                if (currentShowRewardIndex >= rewardedShowItemList.Count)
                {
                    ShowRewarded(showCallback);
                    return;
                }
                AdShowItem adShowItem = rewardedShowItemList[currentShowRewardIndex];
                // This wrapper gives each shown ad its own caller. It writes that caller into the
                // shared field just before each result, including Show and the later Success.
                Action<AdShowResult> handleShowResult = result =>
                {
                    rewardedShowCallback = showCallback;
                    HandleRewardedShowResult(result);
                };
                string adKey = adShowItem.platformKey.key;
                string platform = adShowItem.platformKey.platform;
                
                switch (platform)
                {
                    case AdPlatform.ADMOB:
                    {
                        AdmobManager.Instance.ShowRewarded(adKey, handleShowResult);
                        break;
                    }

                    case AdPlatform.UNITY:
                    {
                        UnityAdManager.Instance.ShowRewarded(adKey, handleShowResult);
                        break;
                    }

                    case AdPlatform.VUNGLE:
                    {
                        VungleAdManager.Instance.ShowRewarded(adKey, handleShowResult);
                        break;
                    }

                    case AdPlatform.FACEBOOK:
                    {
                        FacebookAdManager.Instance.ShowRewarded(adKey, handleShowResult);
                        break;
                    }

                    case AdPlatform.APPLOVIN:
                    {
                        ApplovinAdManager.Instance.ShowRewarded(adKey, handleShowResult);
                        break;
                    }

                    default:
                    {
                        Debug.LogFormat("不支持的广告平台：{0}", platform);
                        break;
                    }
                }

                // Moves on only after the show call has been issued on the main thread, so the
                // next request takes the next item.
                ++currentShowRewardIndex;
            });
        }

        /// <summary>
        /// Fires when the shared counter reaches 20,000 ms; it also resets the counter, shows the
        /// failure toast and stops the loading indicator, and it is called from the wait thread.
        /// </summary>
        private bool CheckTimeOut()
        {
            if (currentAdTimeout >= AD_TIMEOUT_MILS)
            {
                Debug.LogWarning("广告等待超时...");
                currentAdTimeout = 0;
                AdUtil.ToastAdFailTips();
                AdUtil.StopLoadingAd();
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Success, Skip and Failed each ask for one replacement ad, Failed also shows the toast,
        /// and every result goes to the callback the ad's wrapper set.
        /// </summary>
        public void HandleRewardedShowResult(AdShowResult showResult)
        {
            switch (showResult)
            {
                case AdShowResult.Show:
                {
                    break;
                }

                case AdShowResult.Success:
                {
                    PreLoadReward(1); // 激励视频轮询预加载一个后续使用
                    break;
                }

                case AdShowResult.Skip:
                {
                    // ads aren't likely to be skippable, this state is not likely to happen
                    PreLoadReward(1); // 激励视频轮询预加载一个后续使用
                    break;
                }

                case AdShowResult.Failed:
                {
                    AdUtil.ToastAdFailTips();
                    PreLoadReward(1);
                    break;
                }
            }
            rewardedShowCallback?.Invoke(showResult);
        }

        #endregion

        /// <summary>
        /// Hides banners on all five platforms, whichever one showed last.
        /// </summary>
        public void HideBanner()
        {
            try
            {
                AdmobManager.Instance.HideBanner();
                UnityAdManager.Instance.HideBanner();
                VungleAdManager.Instance.HideBanner();
                FacebookAdManager.Instance.HideBanner();
                ApplovinAdManager.Instance.HideBanner();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
            finally
            {
                // Done in finally so that the next ShowBanner starts again at the first platform
                // even if one hide call throws.
                currentShowBannerIndex = -1;    
            }
        }

        /// <summary>
        /// Returns the key of the first Facebook entry in the banner list, or an empty string when
        /// there is none.
        /// </summary>
        public static string GetFacebookBannerKey()
        {
            string facebookBanner = string.Empty;
          
            if (bannerPlatformKeys.Count > 0)
            {
                // Find returns the first match or null, which the following check handles.
                AdPlatformKey platformKey = bannerPlatformKeys.Find((adPlatformKey) => adPlatformKey.platform.Equals(AdPlatform.FACEBOOK)); 
                if (platformKey != null)
                {
                    facebookBanner = platformKey.key;
                }
            }
            return facebookBanner;
        }
        #region Facebook连接

        /// <summary>
        /// Checks whether the Facebook endpoint can be reached. The result arrives later through
        /// RequestFacebookCallback, and isFacebookConnect keeps its old value until then.
        /// </summary>
        public void CheckFacebookConnect()
        {
            // Uses the first configured Facebook server URL, or FACEBOOK_URL when that lookup
            // gives null.
            HttpManager.Get(ServerConfig.GetFirstServerUrl(ServerConfig.ServerType.Facebook) ?? FACEBOOK_URL, null, new RequestFacebookCallback(), null, 5);
        }

        /// <summary>
        /// Translates the reply into isFacebookConnect: any success or any nonzero HTTP code counts
        /// as connected.
        /// </summary>
        private class RequestFacebookCallback : IWebRequestCallback
        {
            public void OnSuccess(string content)
            {
                Debug.LogFormat("RequestFacebookCallback, OnSuccess content is {0}", content);
                isFacebookConnect = true;
            }

            public void OnFail(int httpCode, string errMsg)
            {
                Debug.LogFormat("RequestFacebookCallback, OnFail httpCode is {0}, errMsg is {1}", httpCode, errMsg);
                // Only code 0 clears the flag; an error status still counts as the host having
                // answered.
                if (httpCode == 0)
                {
                    isFacebookConnect = false;
                }
                else
                {
                  isFacebookConnect = true;
                }
            }
        }
        #endregion

        /// <summary>
        /// Wraps the callback so it can pass through the single object argument of a thread start.
        /// </summary>
        private struct AdShowParam
        {
            public Action<AdShowResult> adShowCallback;
        }

        #region   封装提出通用的方法
        /// <summary>
        /// 预加载激励广告
        /// </summary>
        public void PreLoadReward(int platformToPreLoad = AD_PLATFORM_TO_LOAD)
        {
            // Test mode loads nothing, so rewarded calls in test mode never touch the show list.
            if (ShouldShowTestAd())
            {
                Debug.Log("应展示测试广告， 预加载激励视频返回");
                return;
            }

            // If Init still fails to load the config, rewardedPlatformKeys stays as it was.
            if (!isAdSDKManagerInit)
            {
                Debug.Log("预加载激励广告时，AdSDK未初始化成功，尝试初始化");
                Init();
            }
            if (rewardedPlatformKeys.Count == 0)
            {
                Debug.Log("预加载激励视频平台数量为0，或未初始化成功");
                return;
            }

            // A chain that is past its first key is still running, so the call returns. A chain
            // still on its first key also reads 0 here and is not caught.
            if (currentLoadRewardIndex != 0)
            {
                Debug.LogFormat("正在轮询预加载激励视频返回，currentLoadRewardIndex: {0}", currentLoadRewardIndex);
                return;
            }
            
            // Caps the target at the number of keys: asking for 2 with one key configured becomes
            // 1.
            if (rewardedPlatformKeys.Count < platformToPreLoad)
            {
                platformToPreLoad = rewardedPlatformKeys.Count;
            }

            // Subtracts ads already waiting past the show index; with two loaded, index 0 and
            // target 2, RestOfList gives 1, so one more is loaded.
            int platformNeedToPreLoad = platformToPreLoad - RestOfList(rewardedShowItemList, currentShowRewardIndex);
            Debug.LogFormat("此次轮询预加载的激励广告数量为：platformNeedToPreLoad {0}", platformNeedToPreLoad);
            if (platformNeedToPreLoad <= 0)
            {
                return;
            }

            // The loop only checks that some key names a known platform; the chain itself starts
            // at currentLoadRewardIndex, not at the key that matched.
            foreach (var platformKey in rewardedPlatformKeys)
            {
                if (CheckPlatform(platformKey.platform))
                {
                    PreLoadRewardedByPlatform(platformNeedToPreLoad);
                    break;
                }
            }
        }

        /// <summary>
        /// Interstitial twin of PreLoadReward, with the same test-mode, init, busy, cap and
        /// remaining-count rules applied to the interstitial fields.
        /// </summary>
        public void PreLoadInterstitial(int platformToPreLoad = AD_PLATFORM_TO_LOAD)
        {
            if (ShouldShowTestAd())
            {
                Debug.Log("应展示测试广告，预加载插屏广告返回");
                return;
            }

            if (!isAdSDKManagerInit)
            {
                Debug.Log("预加载插屏广告时，AdSDK未初始化成功，尝试初始化");
                Init();
            }
            
            if (interstitialPlatformKeys.Count == 0)
            {
                Debug.Log("预加载插屏广告平台数量为0，或未初始化成功");
                return;
            }

            if (currentLoadInterstitialIndex != 0)
            {
                Debug.LogFormat("正在轮询预加载插屏广告返回，currentLoadInterstitialIndex: {0}", currentLoadInterstitialIndex);
                return;
            }
            
            if (interstitialPlatformKeys.Count < platformToPreLoad)
            {
                platformToPreLoad = interstitialPlatformKeys.Count;
            }

            int platformNeedToPreLoad = platformToPreLoad - RestOfList(interstitialShowItemList, currentShowInterstitialIndex);
            Debug.LogFormat("此次轮询预加载的插屏广告数量为：platformNeedToPreLoad {0}", platformNeedToPreLoad);
            if (platformNeedToPreLoad <= 0)
            {
                    return;
            }
             
            foreach (var platformKey in interstitialPlatformKeys)
            {
                if (CheckPlatform(platformKey.platform))
                {
                    PreLoadInterstitialByPlatform(platformNeedToPreLoad);
                    break;
                }
            }
        }

        /// <summary>
        /// One step of the interstitial chain: it starts loading the key at
        /// currentLoadInterstitialIndex, and the load callback advances the index and calls this
        /// again.
        /// </summary>
        private void PreLoadInterstitialByPlatform(int platformToPreLoad)
        {
            // The chain ends when every key has been tried or the target count reaches 0;
            // resetting the index to 0 marks the chain idle for PreLoadInterstitial.
            if (currentLoadInterstitialIndex >= interstitialPlatformKeys.Count || platformToPreLoad == 0)
            {
                Debug.LogFormat("插屏广告预加载复位，当前加载的index：{0}", currentLoadInterstitialIndex);
                currentLoadInterstitialIndex = 0;
                return;
            }
            
            AdPlatformKey platformKey = interstitialPlatformKeys[currentLoadInterstitialIndex];

            string adKey = platformKey.key;
            
            Debug.LogFormat("正在进行第 {0} 个index的插屏广告预加载，当前平台：{1}， adKey：{2}，还需要加载 {3} 个平台", currentLoadInterstitialIndex, platformKey.platform, platformKey.key, platformToPreLoad);
            
            switch (platformKey.platform)
            {
                case AdPlatform.ADMOB:
                {
                    // The lambda keeps this key and the remaining count, so the callback knows
                    // which platform loaded and how many ads are still needed.
                    AdmobManager.Instance.PreLoadInterstitial(adKey,
                        state => HandleInterstitialLoadCallback(platformKey, state, platformToPreLoad));
                    break;
                }

                case AdPlatform.UNITY:
                {
                    UnityAdManager.Instance.PreLoadInterstitial(adKey,
                        state => HandleInterstitialLoadCallback(platformKey, state, platformToPreLoad));
                    break;
                }

                case AdPlatform.VUNGLE:
                {
                    VungleAdManager.Instance.PreLoadInterstitial(adKey,
                        state => HandleInterstitialLoadCallback(platformKey, state, platformToPreLoad));
                    break;
                }

                case AdPlatform.FACEBOOK:
                {
                    FacebookAdManager.Instance.PreLoadInterstitial(adKey,
                        state => HandleInterstitialLoadCallback(platformKey, state, platformToPreLoad));
                    break;
                }

                case AdPlatform.APPLOVIN:
                {
                    ApplovinAdManager.Instance.PreLoadInterstitial(adKey,
                        state => HandleInterstitialLoadCallback(platformKey, state, platformToPreLoad));
                    break;
                }
                default:
                {
                    Debug.LogFormat("不支持的广告平台：{0}", platformKey.platform);
                    break;
                }
            }
        }
        
        /// <summary>
        /// One step of the rewarded chain, shaped like PreLoadInterstitialByPlatform but using the
        /// rewarded index, keys and callback.
        /// </summary>
        private void PreLoadRewardedByPlatform(int platformToPreLoad)
        {
            // Ends the chain when the keys run out or no more ads are needed, and returns the
            // index to the idle value 0.
            if (currentLoadRewardIndex >= rewardedPlatformKeys.Count || platformToPreLoad == 0)
            {
                Debug.LogFormat("激励视频预加载复位，当前加载的index：{0}", currentLoadRewardIndex);
                currentLoadRewardIndex = 0;
                return;
            }
            
            AdPlatformKey platformKey = rewardedPlatformKeys[currentLoadRewardIndex];

            string adKey = platformKey.key;
            
            Debug.LogFormat("正在进行第 {0} 个index的激励视频预加载，当前平台：{1}， adKey：{2}，还需要加载 {3} 个平台", currentLoadRewardIndex, platformKey.platform, platformKey.key, platformToPreLoad);
            
            switch (platformKey.platform)
            {
                case AdPlatform.ADMOB:
                {
                    AdmobManager.Instance.PreLoadRewarded(adKey,
                        state => HandleRewardedLoadCallback(platformKey, state, platformToPreLoad));
                    break;
                }

                case AdPlatform.UNITY:
                {
                    UnityAdManager.Instance.PreLoadRewarded(adKey,
                        state => HandleRewardedLoadCallback(platformKey, state, platformToPreLoad));
                    break;
                }

                case AdPlatform.VUNGLE:
                {
                    VungleAdManager.Instance.PreLoadRewarded(adKey,
                        state => HandleRewardedLoadCallback(platformKey, state, platformToPreLoad));
                    break;
                }

                case AdPlatform.FACEBOOK:
                {
                    FacebookAdManager.Instance.PreLoadRewarded(adKey,
                        state => HandleRewardedLoadCallback(platformKey, state, platformToPreLoad));
                    break;
                }

                case AdPlatform.APPLOVIN:
                {
                    ApplovinAdManager.Instance.PreLoadRewarded(adKey,
                        state => HandleRewardedLoadCallback(platformKey, state, platformToPreLoad));
                    break;
                }

                default:
                {
                    Debug.LogFormat("不支持的广告平台：{0}", platformKey.platform);
                    break;
                }
            }
        }

        /// <summary>
        /// Loading and Owned do nothing; only LoadSuccess and LoadFail advance the chain.
        /// </summary>
        private void HandleInterstitialLoadCallback(AdPlatformKey platformKey, SingleAdLoadState loadState, int platformToPreLoad)
        {
            switch (loadState)
            {
                case SingleAdLoadState.Loading:
                {
                    break;
                }
                case SingleAdLoadState.LoadSuccess:
                {
                    // A loaded ad becomes showable by being appended to the list that
                    // ShowInterstitial reads.
                    AdShowItem adShowItem = new AdShowItem(platformKey);
                    interstitialShowItemList.Add(adShowItem);  
                    // Only a success lowers the remaining count; a failure moves on to the next
                    // key and keeps the same target.
                    platformToPreLoad--;
                    ++currentLoadInterstitialIndex;
                    PreLoadInterstitialByPlatform(platformToPreLoad);
                    break;
                }
                case SingleAdLoadState.Owned:
                {
                    break;
                }
                case SingleAdLoadState.LoadFail:
                {
                    ++currentLoadInterstitialIndex;
                    PreLoadInterstitialByPlatform(platformToPreLoad);
                    break;
                }
            }
        }

        /// <summary>
        /// Example with keys A, B, C and a target of 2: A succeeds (one ad added, 1 left, index 1),
        /// B fails (index 2), C succeeds (0 left, index 3), and the next step resets the index to
        /// 0.
        /// </summary>
        private void HandleRewardedLoadCallback(AdPlatformKey platformKey, SingleAdLoadState loadState, int platformToPreLoad)
        {
            switch (loadState)
            {
                case SingleAdLoadState.Loading:
                {
                    break;
                }
                case SingleAdLoadState.LoadSuccess:
                {
                    AdShowItem adShowItem = new AdShowItem(platformKey);
                    // Appending here is what lets a waiting ShowRewardedThread leave its loop.
                    rewardedShowItemList.Add(adShowItem);
                    platformToPreLoad--;
                    ++currentLoadRewardIndex;
                    PreLoadRewardedByPlatform(platformToPreLoad);
                    break;
                }
                case SingleAdLoadState.Owned:
                {
                    break;
                }
                case SingleAdLoadState.LoadFail:
                {
                    // A failed platform is skipped, and the same target goes on to the next key.
                    ++currentLoadRewardIndex;
                    PreLoadRewardedByPlatform(platformToPreLoad);
                    break;
                }
            }
        }

        /// <summary>
        /// 检测平台是否存在，存在，返回true
        /// </summary>
        /// <param name="platform">Platform.</param>
        private bool CheckPlatform(string platform)
        {
            // Passes the lookup on to AdPlatform.IsInPlatformKeyList.
            return AdPlatform.IsInPlatformKeyList(platform);
        }
        
        /// <summary>
        /// True for any dev-mode status other than Normal, which sends show calls to TestAdManager
        /// and makes preloads return early.
        /// </summary>
        private bool ShouldShowTestAd()
        {
            return AdDevModeManager.GetStatus() != AdCallBackStatus.Normal;
        }

        /// <summary>
        /// Counts entries after index, not counting the one at index. Example: 3 items and index 1
        /// give 1; an empty list or an index at or past the end gives 0.
        /// </summary>
        private int RestOfList(List<AdShowItem> list, int index)
        {
            if (list.Count == 0)
            {
                return 0;
            }

            if (index <= list.Count - 1)
            {
                return list.Count - 1 - index;
            }

            return 0;
        }
        #endregion
    }
}
