// Stand-in for the "admob" Unity plugin (Admob.Instance(), banners by instance name, bannerEventHandler): no network, a shown banner loads on the next frame.
using System.Collections.Generic;
using SdkStandIns;
using UnityEngine;

namespace admob
{
    public delegate void AdmobEventHandler(string eventName, string msg);

    public class AdProperties
    {
        public bool isAppMuted;
    }

    public class AdSize
    {
        public int Width, Height;
        public AdSize(int width, int height) { Width = width; Height = height; }
    }

    public static class AdPosition
    {
        public const int BOTTOM_CENTER = 5;
    }

    public static class AdmobEvent
    {
        public const string onAdLoaded = "onAdLoaded";
        public const string onAdFailedToLoad = "onAdFailedToLoad";
        public const string onAdClosed = "onAdClosed";
    }

    public class Admob
    {
        private static Admob instance;
        // Banners shown, by instance name.
        private readonly HashSet<string> banners = new HashSet<string>();

        public event AdmobEventHandler bannerEventHandler;

        public static Admob Instance() => instance ?? (instance = new Admob());

        public void initSDK(string appId, AdProperties properties)
        {
            Debug.Log("admob initSDK " + appId + ", muted " + properties?.isAppMuted);
        }

        /// <summary>
        /// Every banner loads here: this stub never raises onAdFailedToLoad or onAdClosed, which
        /// the plugin reports through the same handler when a load fails or an ad is closed.
        /// </summary>
        public void showBannerRelative(string adUnitId, AdSize size, int position, int marginY, string instanceName)
        {
            Debug.LogFormat("admob showBannerRelative {0} {1}x{2} at {3} as {4}", adUnitId, size.Width, size.Height, position, instanceName);
            banners.Add(instanceName);
            SdkLoop.Next(() =>
            {
                if (banners.Contains(instanceName)) bannerEventHandler?.Invoke(AdmobEvent.onAdLoaded, instanceName);
            });
        }

        public void removeBanner(string instanceName)
        {
            Debug.Log("admob removeBanner " + instanceName);
            banners.Remove(instanceName);
        }
    }
}
