/*
 * Contract that each ad network manager implements: Init, preload of banner, interstitial and
 * rewarded ads by key with a load-state callback, show of each by key with a result callback, and
 * hiding the banner. Only ShowBanner also takes a height.
 */
using System;
using UnityEngine;

namespace EvroVan.AdSDK.Common
{
    // 各个平台的广告Manager继承
    public interface IBaseAdManager
    {
        void Init();
        void PreLoadBanner(string adKey, Action<SingleAdLoadState> adLoadCallback);
        void PreLoadInterstitial(string adKey, Action<SingleAdLoadState> adLoadCallback);
        void PreLoadRewarded(string adKey, Action<SingleAdLoadState> adLoadCallback);
        void ShowBanner(string adKey, Action<AdShowResult> adShowCallback, float bannerHeight);
        void ShowRewarded(string adKey, Action<AdShowResult> adShowCallback);
        void ShowInterstitial(string adKey, Action<AdShowResult> adShowCallback);
        void HideBanner();
    }
}
