/*
 * Wraps the Vungle SDK behind IBaseAdManager for three ad kinds (banner, interstitial and
 * rewarded), each with its own load state, placement key, load callback and show callback. Init
 * starts the SDK and subscribes to SDK events. The PreLoad methods request a placement only when
 * its state is LoadFail and move it to Loading; the adPlayableEvent handler then sets LoadSuccess
 * or LoadFail and reports through the stored load callback. The Show methods play an ad only after
 * LoadSuccess, and the start and finish handlers report Show, then Success or Skip, resetting the
 * state so a new preload is needed. Events are routed by comparing the placement id with each
 * stored key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using EvroVan.AdSDK.Common;
using System.Linq;

namespace EvroVan.AdSDK.Vungle
{
    public class VungleAdManager : IBaseAdManager
    {
        /// <summary>
        /// Created on the first read of Instance and reused on every later read.
        /// </summary>
        private static VungleAdManager instance = null;

        /// <summary>
        /// InitVungle passes IOS_APP_ID on the iPhone player and this value on every other
        /// platform, including the editor.
        /// </summary>
        private const string ANDROID_APP_ID = "YOUR_VUNGLE_ANDROID_APP_ID";
        private const string IOS_APP_ID = "YOUR_VUNGLE_IOS_APP_ID";

        /// <summary>
        /// Only the onInitializeEvent handler sets this, so it stays false after InitVungle returns
        /// until the SDK reports initialization.
        /// </summary>
        private bool isVungleInitialize = false;

        public static VungleAdManager Instance
        {
            get => instance ?? (instance = new VungleAdManager());
        }

        /// <summary>
        /// All three states start at LoadFail, the only state in which a PreLoad method issues a
        /// new request. These fields are static and shared by every instance, unlike the key
        /// fields.
        /// </summary>
        private static SingleAdLoadState rewardLoadState = SingleAdLoadState.LoadFail;
        private static SingleAdLoadState interstitialLoadState = SingleAdLoadState.LoadFail;
        private static SingleAdLoadState bannerLoadState = SingleAdLoadState.LoadFail;
        /// <summary>
        /// Each load callback is replaced on every PreLoad call that passes the initialization
        /// check, including calls that are then skipped. adPlayableEvent invokes it.
        /// </summary>
        private static Action<SingleAdLoadState> rewardLoadCallback;
        private static Action<SingleAdLoadState> interstitialLoadCallback;
        private static Action<SingleAdLoadState> bannerLoadCallback;
        /// <summary>
        /// Each show callback holds the one passed to the last matching Show call. It receives Show
        /// when the ad starts, then Success or Skip when the ad finishes.
        /// </summary>
        private static Action<AdShowResult> rewardShowCallback;
        private static Action<AdShowResult> interstitialShowCallback;
        private static Action<AdShowResult> bannerShowCallback;

        List<VungleAdModel> placementList = new List<VungleAdModel>();

        private bool showImmediately = false;
        /// <summary>
        /// These keys hold the placement from the last preload that actually sent a request. SDK
        /// event handlers compare incoming placement ids with them to pick the ad kind, and
        /// HideBanner closes bannerKey.
        /// </summary>
        private string rewardKey = string.Empty;
        private string bannerKey = string.Empty;
        private string interstitialKey = string.Empty;

        /// <summary>
        /// Each call adds another set of event subscriptions, so a second call makes every SDK
        /// event run its handler twice.
        /// </summary>
        public void Init()
        {
            InitVungle();

            // We initialize event handlers after initialization of the plugin.
            InitializeEventHandlers();
        }

        /// <summary>
        /// Initialization completes later, when onInitializeEvent sets isVungleInitialize.
        /// </summary>
        private void InitVungle()
        {
            // We initialize the Vungle plugin with the app id.
            var appId = Application.platform == RuntimePlatform.IPhonePlayer ? IOS_APP_ID : ANDROID_APP_ID;
            global::Vungle.init(appId);
        }

        /// <summary>
        /// Stores the callback before anything else so that start and finish events for bannerKey
        /// can reach it; adKey should therefore equal the key given to PreLoadBanner. The ad plays
        /// only if the state is LoadSuccess and the SDK reports the placement available. Otherwise,
        /// or if an SDK call throws, Failed is reported at once and the state is left as it was.
        /// </summary>
        public void ShowBanner(string adKey, Action<AdShowResult> adShowCallback)
        {
            bannerShowCallback = adShowCallback;
            try
            {
                    if (bannerLoadState == SingleAdLoadState.LoadSuccess && global::Vungle.isAdvertAvailable(adKey))
                    {
                        Debug.Log("***** Vungle playAd 广告位id: " + adKey);
                        global::Vungle.playAd(adKey);
                    }
                    else
                    {
                        Debug.Log("***** Vungle 当前广告尚未初始准备好..., 广告位id: " + adKey);
                        adShowCallback.Invoke(AdShowResult.Failed);
                    }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                adShowCallback.Invoke(AdShowResult.Failed);
            }
        }

        /// <summary>
        /// Forwards to the two-argument overload; bannerHeight is not used.
        /// </summary>
        public void ShowBanner(string adKey, Action<AdShowResult> adShowCallback, float bannerHeight)
        {
            ShowBanner(adKey, adShowCallback);
        }

        /// <summary>
        /// Same flow as ShowBanner, gated on rewardLoadState. After playAd the state stays
        /// LoadSuccess until onAdFinishedEvent resets it.
        /// </summary>
        public void ShowRewarded(string adKey, Action<AdShowResult> adShowCallback)
        {
            rewardShowCallback = adShowCallback;
            try
            {
                if (rewardLoadState == SingleAdLoadState.LoadSuccess && global::Vungle.isAdvertAvailable(adKey))
                {
                    Debug.Log("***** Vungle playAd 广告位id: " + adKey);
                    global::Vungle.playAd(adKey);
                }
                else
                {
                    Debug.Log("***** Vungle 当前广告尚未初始准备好..., 广告位id: " + adKey);
                    adShowCallback.Invoke(AdShowResult.Failed);
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                adShowCallback.Invoke(AdShowResult.Failed);
            }
        }

        /// <summary>
        /// Same flow as ShowBanner, gated on interstitialLoadState.
        /// </summary>
        public void ShowInterstitial(string adKey, Action<AdShowResult> adShowCallback)
        {
            interstitialShowCallback = adShowCallback;
            try
            {
                if (interstitialLoadState == SingleAdLoadState.LoadSuccess && global::Vungle.isAdvertAvailable(adKey))
                {
                    Debug.Log("***** Vungle playAd 广告位id: " + adKey);
                    global::Vungle.playAd(adKey);
                }
                else
                {
                    Debug.Log("***** Vungle 当前广告尚未初始准备好..., 广告位id: " + adKey);
                    adShowCallback.Invoke(AdShowResult.Failed);
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                adShowCallback.Invoke(AdShowResult.Failed);
            }
        }


        /// <summary>
        /// Reports LoadFail at once while the SDK has not signaled initialization. Otherwise it
        /// replaces the stored callback and sends a request only from LoadFail. In Loading or
        /// LoadSuccess the new callback gets LoadFail now and, having replaced the old one, also
        /// receives the next adPlayableEvent result. Example: a second call during Loading gets
        /// LoadFail immediately, then LoadSuccess when the ad becomes playable.
        /// </summary>
        public void PreLoadBanner(string adKey, Action<SingleAdLoadState> adLoadCallback)
        {
            if (!CheckVungleInitialize())
            {
                adLoadCallback.Invoke(SingleAdLoadState.LoadFail);
                return;
            }
            bannerLoadCallback = adLoadCallback;
            if (bannerLoadState == SingleAdLoadState.LoadFail)
            {
                // The key is stored before loadAd so that the resulting adPlayableEvent can be
                // matched to the banner.
                bannerKey = adKey;
                bannerLoadState = SingleAdLoadState.Loading;
                global::Vungle.loadAd(adKey);
            }
            else
            {
                Debug.LogFormat($"Vungle Banner广告已加载或在加载中，跳过");
                adLoadCallback.Invoke(SingleAdLoadState.LoadFail);
            }
        }

        /// <summary>
        /// Same initialization gate and skip rule as PreLoadBanner, applied to the interstitial
        /// state and key.
        /// </summary>
        public void PreLoadInterstitial(string adKey, Action<SingleAdLoadState> adLoadCallback)
        {
            if (!CheckVungleInitialize())
            {
                adLoadCallback.Invoke(SingleAdLoadState.LoadFail);
                return;
            }
            interstitialLoadCallback = adLoadCallback;

            if (interstitialLoadState == SingleAdLoadState.LoadFail)
            {
                interstitialKey = adKey;
                interstitialLoadState = SingleAdLoadState.Loading;
                global::Vungle.loadAd(adKey);
            }
            else
            {
                Debug.LogFormat($"Vungle 插屏广告已加载或在加载中，跳过");
                adLoadCallback.Invoke(SingleAdLoadState.LoadFail);
            }

        }

        /// <summary>
        /// Same initialization gate and skip rule as PreLoadBanner, applied to the rewarded state
        /// and key.
        /// </summary>
        public void PreLoadRewarded(string adKey, Action<SingleAdLoadState> adLoadCallback)
        {
            if (!CheckVungleInitialize())
            {
                adLoadCallback.Invoke(SingleAdLoadState.LoadFail);
                return;
            }

            rewardLoadCallback = adLoadCallback;
            Debug.Log("PreLoadRewarded loadSate" + rewardLoadState);
            if (rewardLoadState == SingleAdLoadState.LoadFail)
            {
                rewardKey = adKey;
                rewardLoadState = SingleAdLoadState.Loading;
                global::Vungle.loadAd(adKey);
            }
            else
            {
                Debug.LogFormat($"Vungle 激励广告已加载或在加载中，跳过");
                adLoadCallback.Invoke(SingleAdLoadState.LoadFail);
            }
        }

        /// <summary>
        /// Closes the ad only after a banner preload has recorded a key. Neither bannerKey nor
        /// bannerLoadState is changed here.
        /// </summary>
        public void HideBanner()
        {
            if (!bannerKey.Equals(string.Empty))
            {
                global::Vungle.closeAd(bannerKey);
            }
        }

        /// <summary>
        /// Each handler checks the placement id against all three keys separately, so a placement
        /// stored under two kinds updates both.
        /// </summary>
        private void InitializeEventHandlers()
        {
            global::Vungle.onAdStartedEvent += placementId =>
            {
                Debug.Log("Ad " + placementId + " is starting!  Pause your game " +
                     " animation or sound here.");

                if (placementId.Equals(bannerKey))
                {
                    bannerShowCallback?.Invoke(AdShowResult.Show);
                }
                if (placementId.Equals(interstitialKey))
                {
                    interstitialShowCallback?.Invoke(AdShowResult.Show);
                }
                if (placementId.Equals(rewardKey))
                {
                    rewardShowCallback?.Invoke(AdShowResult.Show);
                }
            };

            // A finished ad returns its kind to LoadFail, so the next Show fails until a new
            // preload succeeds.
            global::Vungle.onAdFinishedEvent += (placementId, args) =>
            {
                Debug.Log("Ad finished - placementId " + placementId +
       ", was call to action clicked:" + args.WasCallToActionClicked + ", is completed view:" + args.IsCompletedView);

                // IsCompletedView picks Success or Skip for interstitial and rewarded ads; the
                // banner branch always reports Success.
                var _rewarded = args.IsCompletedView;

                if (placementId.Equals(bannerKey))
                {
                    bannerShowCallback?.Invoke(AdShowResult.Success);

                    // The banner state resets after its callback runs, so a PreLoadBanner called
                    // from inside that callback still sees LoadSuccess and is skipped. The
                    // interstitial and rewarded branches reset before their callbacks.
                    bannerLoadState = SingleAdLoadState.LoadFail;
                }
                if (placementId.Equals(interstitialKey))
                {
                    interstitialLoadState = SingleAdLoadState.LoadFail;
                    if (_rewarded)
                        interstitialShowCallback?.Invoke(AdShowResult.Success);
                    else
                        interstitialShowCallback?.Invoke(AdShowResult.Skip);
                }
                if (placementId.Equals(rewardKey))
                {
                    rewardLoadState = SingleAdLoadState.LoadFail;
                    if (_rewarded)
                        rewardShowCallback?.Invoke(AdShowResult.Success);
                    else
                        rewardShowCallback?.Invoke(AdShowResult.Skip);
                }
            };

            // True sets LoadSuccess and false sets LoadFail, which also allows that kind to be
            // preloaded again. The result goes to the last stored load callback.
            global::Vungle.adPlayableEvent += (placementId, adPlayable) =>
            {
                Debug.Log("Ad's playable state has been changed! placementId " + placementId + ". Now: " + adPlayable);
                if (placementId.Equals(bannerKey))
                {
                    bannerLoadState = adPlayable ? SingleAdLoadState.LoadSuccess : SingleAdLoadState.LoadFail;
                    Debug.LogFormat("Vungle banner 广告预加载状态：{0}", bannerLoadState);
                    bannerLoadCallback?.Invoke(bannerLoadState);
                }
                if (placementId.Equals(interstitialKey))
                {
                    interstitialLoadState = adPlayable ? SingleAdLoadState.LoadSuccess : SingleAdLoadState.LoadFail;
                    Debug.LogFormat("Vungle 插屏 广告预加载状态：{0}", interstitialLoadState);
                    interstitialLoadCallback?.Invoke(interstitialLoadState);
                }
                if (placementId.Equals(rewardKey))
                {
                    rewardLoadState = adPlayable ? SingleAdLoadState.LoadSuccess : SingleAdLoadState.LoadFail;
                    Debug.LogFormat("Vungle 激励 广告预加载状态：{0}", rewardLoadState);
                    rewardLoadCallback?.Invoke(rewardLoadState);
                }
            };

            // The only place isVungleInitialize becomes true.
            global::Vungle.onInitializeEvent += () =>
            {
                Debug.Log("******  Vungle initialized");
                isVungleInitialize = true;
            };

            global::Vungle.onLogEvent += log =>
            {
                Debug.Log("******  来自VungleSDK的Log: " + log);
            };

            global::Vungle.onPlacementPreparedEvent += (placementId, bidToken) =>
            {
                Debug.Log("******  来自VungleSDK <onPlacementPreparedEvent> Placement Ad is prepared with bidToken! " + placementId + " " + bidToken);
            };

            global::Vungle.onVungleCreativeEvent += (placementId, creativeID) =>
            {
                Debug.Log("******  来自VungleSDK <onVungleCreativeEvent> Placement Ad is about to play with creative ID " + placementId + " " + creativeID);
            };
        }

        /// <summary>
        /// Returns the first model in list order whose adKey equals the argument, or null when none
        /// matches.
        /// </summary>
        private VungleAdModel FindAdModelByPlacementId(string adKey)
        {
            return placementList.Find(model => model.adKey.Equals(adKey));
        }

        /// <summary>
        /// When the flag is false, this calls InitVungle again but returns the flag as it stands
        /// afterwards. That value stays false until onInitializeEvent fires, so the triggering
        /// PreLoad reports LoadFail.
        /// </summary>
        private bool CheckVungleInitialize()
        {
            if (!isVungleInitialize)
            {
                Debug.LogWarning("Vungle SDK 未初始化，尝试初始化...");
                InitVungle();
            }
            return isVungleInitialize;
        }

        /// <summary>
        /// Pairs a placement key with a show type string and a playable flag; lookups match on
        /// adKey.
        /// </summary>
        private class VungleAdModel
        {
            public string adKey;
            public string showType;
            public bool playable;

            public VungleAdModel(string adKey, string showType, bool playable)
            {
                this.adKey = adKey;
                this.showType = showType;
                this.playable = playable;
            }
        }
    }
}
