// Stand-in for Facebook's Audience Network Unity SDK (AdView, InterstitialAd, RewardedVideoAd, NativeAd, AdChoices): no network; loads succeed on a later frame, a shown ad completes and closes on later frames. AdSize/AdPosition come from src/AudienceNetwork/FBAdTypes.cs.
using System;
using SdkStandIns;
using UnityEngine;

namespace AudienceNetwork
{
    // What every Audience Network ad shares: placement id, the GameObject it reports to, disposal.
    public abstract class AdBase : IDisposable
    {
        public string PlacementId { get; }
        protected GameObject owner;
        protected bool loaded, disposed;

        protected AdBase(string placementId) { PlacementId = placementId; }

        // Runs on a later frame unless the ad has been disposed by then.
        protected void Later(Action action) => SdkLoop.Next(() => { if (!disposed) action(); });

        protected void Load(Action didLoad)
        {
            Debug.Log(GetType().Name + " LoadAd " + PlacementId);
            Later(() =>
            {
                loaded = true;
                didLoad?.Invoke();
            });
        }

        public bool IsValid() => loaded && !disposed;

        public void Dispose() => disposed = true;

        public static implicit operator bool(AdBase ad) => ad != null && !ad.disposed;
    }

    public class AdView : AdBase
    {
        public FBAdViewBridgeCallback adViewDidLoad;
        /// <summary>
        /// This stub never invokes this callback, since every load succeeds, while the real SDK
        /// reports a failed load through it.
        /// </summary>
        public FBAdViewBridgeErrorCallback adViewDidFailWithError;
        public AdSize Size { get; }
        public AdPosition Position { get; private set; }
        public bool Shown { get; private set; }

        public AdView(string placementId, AdSize size) : base(placementId) { Size = size; }

        public void Register(GameObject gameObject) => owner = gameObject;

        public void LoadAd() => Load(() => adViewDidLoad?.Invoke());

        public bool Show(AdPosition position)
        {
            Position = position;
            Shown = IsValid();
            return Shown;
        }
    }

    public class InterstitialAd : AdBase
    {
        public FBInterstitialAdBridgeCallback InterstitialAdDidLoad;
        public FBInterstitialAdBridgeErrorCallback InterstitialAdDidFailWithError;
        public FBInterstitialAdBridgeCallback InterstitialAdDidClose;

        public InterstitialAd(string placementId) : base(placementId) { }

        public void Register(GameObject gameObject) => owner = gameObject;

        public void LoadAd() => Load(() => InterstitialAdDidLoad?.Invoke());

        public bool Show()
        {
            if (!IsValid()) return false;
            loaded = false;
            Later(() => InterstitialAdDidClose?.Invoke());
            return true;
        }
    }

    public class RewardedVideoAd : AdBase
    {
        public FBRewardedVideoAdBridgeCallback rewardedVideoAdDidLoad;
        public FBRewardedVideoAdBridgeErrorCallback rewardedVideoAdDidFailWithError;
        public FBRewardedVideoAdBridgeCallback rewardedVideoAdComplete;
        public FBRewardedVideoAdBridgeCallback rewardedVideoAdDidSucceed;
        public FBRewardedVideoAdBridgeCallback rewardedVideoAdDidClose;

        public RewardedVideoAd(string placementId) : base(placementId) { }

        public void Register(GameObject gameObject) => owner = gameObject;

        public void LoadAd() => Load(() => rewardedVideoAdDidLoad?.Invoke());

        // The video plays to its end: complete and the reward confirmed, then closed on the next frame.
        public bool Show()
        {
            if (!IsValid()) return false;
            loaded = false;
            Later(() =>
            {
                rewardedVideoAdComplete?.Invoke();
                rewardedVideoAdDidSucceed?.Invoke();
                Later(() => rewardedVideoAdDidClose?.Invoke());
            });
            return true;
        }
    }

    public class NativeAd : AdBase
    {
        public FBNativeAdBridgeCallback NativeAdDidLoad;
        public FBNativeAdBridgeErrorCallback NativeAdDidFailWithError;
        public FBNativeAdBridgeCallback NativeAdDidDownloadMedia;
        public FBNativeAdBridgeCallback NativeAdWillLogImpression;
        /// <summary>
        /// This stub never invokes this callback, since it has no user taps, while in the real SDK
        /// it fires when a registered view is clicked.
        /// </summary>
        public FBNativeAdBridgeCallback NativeAdDidClick;

        public string AdvertiserName { get; private set; }
        public string SocialContext { get; private set; }
        public string Body { get; private set; }
        public string SponsoredTranslation { get; private set; }
        public string CallToAction { get; private set; }

        public NativeAd(string placementId) : base(placementId) { }

        public void RegisterGameObject(GameObject gameObject) => owner = gameObject;

        // The stand-in's ad has no advertiser: its texts say so.
        public void LoadAd() => Load(() =>
        {
            AdvertiserName = "Audience Network stand-in";
            SocialContext = string.Empty;
            Body = "Ad placeholder (" + PlacementId + ")";
            SponsoredTranslation = "Sponsored";
            CallToAction = "Open";
            NativeAdDidLoad?.Invoke();
            Later(() => NativeAdDidDownloadMedia?.Invoke());
        });

        /// <summary>
        /// This stub ignores the three views and only schedules the impression callback, while the
        /// real SDK registers them for clicks.
        /// </summary>
        public void RegisterGameObjectsForInteraction(RectTransform mediaView, RectTransform callToActionButton, RectTransform iconView)
        {
            Later(() => NativeAdWillLogImpression?.Invoke());
        }
    }

    // The small "AdChoices" badge a native ad carries.
    public class AdChoices : MonoBehaviour
    {
        private NativeAd ad;

        public void SetAd(NativeAd nativeAd) => ad = nativeAd;
    }
}
