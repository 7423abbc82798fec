/*
 * Contract for a native ad loader. LoadAd takes a request, and the outcome arrives through either
 * the load failure event or the custom template loaded event.
 */
namespace GoogleMobileAds.Common
{
    using System;
    using GoogleMobileAds.Api;

    public interface IAdLoaderClient
    {
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        event EventHandler<CustomNativeEventArgs>
            OnCustomNativeTemplateAdLoaded;

        // Loads and ad.
        void LoadAd(AdRequest request);
    }
}
