/*
 * Adapts Unity Ads to IBaseAdManager. Init picks a game id by platform and passes
 * AdSDKManager.TestMode to the SDK. Preloads fetch nothing: they check Advertisement.IsReady and
 * hand each ad type out once. The first ready preload of a type gets LoadSuccess and marks that
 * type Owned, and later preloads get LoadFail until that type's result handler frees it again.
 * ShowAd stores one shared show callback and builds ShowOptions whose resultCallback is the
 * handler for that type. Each handler maps the SDK's Finished, Skipped and Failed to Success, Skip
 * and Failed, then frees the type.
 */
using System;
using EvroVan.AdSDK.Common;
using UnityEngine;
using UnityEngine.Advertisements;

namespace EvroVan.AdSDK.Unity
{
    public class UnityAdManager : IBaseAdManager
    {
        private static UnityAdManager instance;

        public static UnityAdManager Instance => instance ?? (instance = new UnityAdManager());

        private const string ANDROID_GAME_ID = "YOUR_ANDROID_GAME_ID";
        private const string IOS_GAME_ID = "YOUR_IOS_GAME_ID";
        /// <summary>
        /// One callback is shared by every ad type, so a later ShowAd replaces it and any earlier
        /// ad's result goes to the newer caller.
        /// </summary>
        private Action<AdShowResult> adShowCallback;
        private Action<AdShowResult> interstitialShowCallback;

        /// <summary>
        /// Per-type claim flags: LoadFail means the type is free to hand out, Owned means a preload
        /// has already claimed it.
        /// </summary>
        private SingleAdLoadState bannerLoadState = SingleAdLoadState.LoadFail;
        private SingleAdLoadState interstitialLoadState = SingleAdLoadState.LoadFail;
        private SingleAdLoadState rewardedLoadState = SingleAdLoadState.LoadFail;

        public void Init()
        {
            // Every platform other than iPhone uses the Android id.
            string gameId = Application.platform == RuntimePlatform.IPhonePlayer ? IOS_GAME_ID : ANDROID_GAME_ID;
            Advertisement.Initialize(gameId, AdSDKManager.TestMode);
        }

        public void ShowBanner(string adKey, Action<AdShowResult> adShowCallback)
        {
            ShowAd(AdShowType.BANNER, adKey, adShowCallback);
        }

        public void ShowBanner(string adKey, Action<AdShowResult> adShowCallback, float bannerHeight)
        {
             ShowBanner(adKey, adShowCallback);
        }

        public void ShowRewarded(string adKey, Action<AdShowResult> adShowCallback)
        {
            ShowAd(AdShowType.REWARDED, adKey, adShowCallback);
        }

        public void ShowInterstitial(string adKey, Action<AdShowResult> adShowCallback)
        {
            ShowAd(AdShowType.INTERSTITIAL, adKey, adShowCallback);
        }

        public void PreLoadBanner(string adKey, Action<SingleAdLoadState> adLoadCallback)
        {
            PreLoadAd(AdShowType.BANNER, adKey, adLoadCallback);
        }

        public void PreLoadInterstitial(string adKey, Action<SingleAdLoadState> adLoadCallback)
        {
            PreLoadAd(AdShowType.INTERSTITIAL, adKey, adLoadCallback);
        }

        public void PreLoadRewarded(string adKey, Action<SingleAdLoadState> adLoadCallback)
        {
            PreLoadAd(AdShowType.REWARDED, adKey, adLoadCallback);
        }

        public void PreLoadAd(string showType, string adKey, Action<SingleAdLoadState> adLoadCallback)
        {
            // adKey is passed to IsReady and Show as the SDK's placement id; an SDK that is not
            // initialized counts the same as not ready.
            if (Advertisement.isInitialized && Advertisement.IsReady(adKey))
            {
                // Example: the first preload of a ready banner sees LoadFail, answers LoadSuccess
                // and sets Owned, so a second banner preload reaches the final else and gets
                // LoadFail.
                if (showType.Equals(AdShowType.BANNER) && bannerLoadState == SingleAdLoadState.LoadFail)
                {
                    adLoadCallback(SingleAdLoadState.LoadSuccess);
                    // The state becomes Owned only after the callback has run.
                    this.bannerLoadState = SingleAdLoadState.Owned;
                    Debug.Log("Unity PreLoadAd Banner广告准备成功， adKey:" + adKey);
                }
                else if (showType.Equals(AdShowType.INTERSTITIAL) && interstitialLoadState == SingleAdLoadState.LoadFail)
                {
                    adLoadCallback(SingleAdLoadState.LoadSuccess);
                    this.interstitialLoadState = SingleAdLoadState.Owned;
                    Debug.Log("Unity PreLoadAd 插屏广告准备成功， adKey:" + adKey);
                }
                else if (showType.Equals(AdShowType.REWARDED) && rewardedLoadState == SingleAdLoadState.LoadFail)
                {
                    Debug.Log(" adLoadCallback(SingleAdLoadState.LoadSuccess);" + adKey);
                    adLoadCallback(SingleAdLoadState.LoadSuccess);
                    this.rewardedLoadState = SingleAdLoadState.Owned;
                    Debug.Log("Unity PreLoadAd 激励广告准备成功， adKey:" + adKey);
                }
                else
                {
                    // This branch covers both a type that is already Owned and a showType that
                    // matches none of the three constants.
                    Debug.Log("Unity PreLoadAd 广告或已完成回调");
                    adLoadCallback(SingleAdLoadState.LoadFail);
                }
            }
            else
            {
                Debug.Log("Unity PreLoadAd 广告没有准备好， adKey:" + adKey);
                adLoadCallback(SingleAdLoadState.LoadFail);
            }
        }

        public void ShowAd(string showType, string adKey, Action<AdShowResult> adShowCallback)
        {
            this.adShowCallback = adShowCallback;
            // The options are built before the try so that the catch block can still call the
            // type's result handler.
            var showOptions = CreateShowOptionsByShowType(showType);
            try
            {
                if (Advertisement.isInitialized && Advertisement.IsReady(adKey))
                {
                    Debug.LogFormat("Unity 正在展示{0}广告，adKey: {1}", showType, adKey);
                    Advertisement.Show(adKey, showOptions);
                    // Show is reported right after the SDK call; the final result comes later
                    // through showOptions.resultCallback.
                    ShowAdResult(AdShowResult.Show);
                }
                else
                {
                    Debug.Log("Unity 广告没有准备好， adKey:" + adKey);
                    // Answered as the SDK's own failed result: reported, and the type's preloaded state freed
                    showOptions.resultCallback(ShowResult.Failed);
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                // An exception follows the same path as a placement that is not ready: Failed is
                // reported and the type's claim is released.
                showOptions.resultCallback(ShowResult.Failed);
            }
        }

        public void HideBanner()
        {
            // Banners cannot be hidden from code here; the call only logs.
            Debug.Log("Unity广告不支持代码隐藏Banner");
        }

        private void HandleBannerShowResult(ShowResult result)
        {
            if (result == ShowResult.Finished)
            {
                Debug.Log("Unity Banner展示完毕，调起奖励");
                ShowAdResult(AdShowResult.Success);
            }
            else if (result == ShowResult.Skipped)
            {
                Debug.Log("Unity  Banner跳过");
                ShowAdResult(AdShowResult.Skip);
            }
            else if (result == ShowResult.Failed)
            {
                Debug.Log("Unity  Banner失败");
                ShowAdResult(AdShowResult.Failed);
            }

            // The claim is released after any result, success or not, so the next banner preload
            // can claim it.
            bannerLoadState = SingleAdLoadState.LoadFail;
        }

        private void HandleInterstitialShowResult(ShowResult result)
        {
            if (result == ShowResult.Finished)
            {
                // Finished maps to Success; unlike the other handlers, this branch writes no log
                // line.
                ShowAdResult(AdShowResult.Success);
            }
            else if (result == ShowResult.Skipped)
            {
                Debug.Log("Unity Interstitial跳过");
                ShowAdResult(AdShowResult.Skip);
            }
            else if (result == ShowResult.Failed)
            {
                Debug.Log("Unity Interstitial失败");
                ShowAdResult(AdShowResult.Failed);
            }

            // Releases the interstitial claim for the next preload.
            interstitialLoadState = SingleAdLoadState.LoadFail;
        }

        private void HandleRewardedShowResult(ShowResult result)
        {
            if (result == ShowResult.Finished)
            {
                Debug.Log("Unity Rewarded展示完毕，调起奖励");
                ShowAdResult(AdShowResult.Success);
            }
            else if (result == ShowResult.Skipped)
            {
                Debug.Log("Unity Rewarded跳过");
                ShowAdResult(AdShowResult.Skip);
            }
            else if (result == ShowResult.Failed)
            {
                Debug.Log("Unity Rewarded失败");
                ShowAdResult(AdShowResult.Failed);
            }

            // Releases the rewarded claim for the next preload.
            rewardedLoadState = SingleAdLoadState.LoadFail;
        }

        private void ShowAdResult(AdShowResult showResult)
        {
            // A null callback means the result is dropped.
            if (adShowCallback != null) adShowCallback(showResult);
        }

        /// <summary>
        /// Each known type string gets its own handler; a string matching none of them leaves
        /// resultCallback unset.
        /// </summary>
        private ShowOptions CreateShowOptionsByShowType(string showType)
        {
            ShowOptions adOption = new ShowOptions();
            if (showType.Equals(AdShowType.BANNER))
            {
                adOption.resultCallback = HandleBannerShowResult;
            }

            if (showType.Equals(AdShowType.INTERSTITIAL))
            {
                adOption.resultCallback = HandleInterstitialShowResult;
            }

            if (showType.Equals(AdShowType.REWARDED))
            {
                adOption.resultCallback = HandleRewardedShowResult;
            }

            return adOption;
        }
    }
}
