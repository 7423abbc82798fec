// Stand-in for the Google Mobile Ads Unity plugin (GoogleMobileAds.Api): no network; loads succeed on a later frame, a shown ad opens, rewards (rewarded video) and closes on later frames.
using System;
using System.Collections.Generic;
using SdkStandIns;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId) => Debug.Log("MobileAds.Initialize " + appId);
    }

    public class AdRequest
    {
        public List<string> TestDevices { get; private set; }

        public class Builder
        {
            private readonly List<string> testDevices = new List<string>();

            public Builder AddTestDevice(string deviceId)
            {
                testDevices.Add(deviceId);
                return this;
            }

            public AdRequest Build() => new AdRequest { TestDevices = new List<string>(testDevices) };
        }
    }

    public class AdSize
    {
        public int Width { get; }
        public int Height { get; }
        public AdSize(int width, int height) { Width = width; Height = height; }
    }

    public enum AdPosition
    {
        Top,
        Bottom
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class CustomNativeEventArgs : EventArgs
    {
    }

    // What the three ad formats share: the load/open/close events, the loaded state and the full-screen show.
    public abstract class AdBase
    {
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;

        protected bool loaded, destroyed;

        protected void Load(string adUnitId, AdRequest request)
        {
            Debug.Log(GetType().Name + " LoadAd " + adUnitId);
            SdkLoop.Next(() =>
            {
                if (destroyed) return;
                loaded = true;
                OnLoaded();
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        protected virtual void OnLoaded() { }

        public bool IsLoaded() => loaded;

        // A full-screen ad: opens on the next frame, closes on the frame after; the loaded ad is used up.
        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            SdkLoop.Next(() =>
            {
                OnAdOpening?.Invoke(this, EventArgs.Empty);
                SdkLoop.Next(() =>
                {
                    Finish();
                    OnAdClosed?.Invoke(this, EventArgs.Empty);
                });
            });
        }

        protected virtual void Finish() { }

        public void Destroy() => destroyed = true;
    }

    public class InterstitialAd : AdBase
    {
        private readonly string adUnitId;

        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

        public void LoadAd(AdRequest request) => Load(adUnitId, request);
    }

    public class RewardBasedVideoAd : AdBase
    {
        private static RewardBasedVideoAd instance;

        public static RewardBasedVideoAd Instance => instance ?? (instance = new RewardBasedVideoAd());

        public event EventHandler<Reward> OnAdRewarded;

        public void LoadAd(AdRequest request, string adUnitId) => Load(adUnitId, request);

        protected override void Finish() => OnAdRewarded?.Invoke(this, new Reward { Type = "coins", Amount = 1 });
    }

    // A banner shows itself once loaded; Show and Hide only change whether it is visible.
    public class BannerView : AdBase
    {
        private readonly string adUnitId;

        public bool Visible { get; private set; }

        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { this.adUnitId = adUnitId; }

        public void LoadAd(AdRequest request) => Load(adUnitId, request);

        protected override void OnLoaded() => Visible = true;

        public new void Show() => Visible = true;

        public void Hide() => Visible = false;
    }
}
