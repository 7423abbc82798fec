/*
 * Simulates every ad type without contacting any network. Each preload answers LoadSuccess at
 * once. Each show starts a System.Threading.Timer that ticks once per second and, on the tick
 * where the counter has reached AD_SHOW_SECOND, answers with the result chosen by
 * AdDevModeManager.GetStatus(). Only one simulated show runs at a time: a new show cancels the
 * pending timer and replaces the delegate. Because the timer fires on a thread-pool thread, the
 * result delegate and AdUtil.StopLoadingAd run off Unity's main thread.
 */
using System;
using System.Threading;
using EvroVan.AdSDK.Common;
using UnityEngine;

namespace EvroVan.AdSDK.Test
{
    public class TestAdManager : IBaseAdManager
    {
        private static TestAdManager instance;

        public static TestAdManager Instance => instance ?? (instance = new TestAdManager());

        /// <summary>
        /// With ticks at 0 ms, 1000 ms and 2000 ms, the counter goes 0→1, then 1→2, and the third
        /// tick sees 2 and delivers the result, about two seconds after the show.
        /// </summary>
        private const int AD_SHOW_SECOND = 2;

        private Action<AdShowResult> showResultDelegate;

        private int currentShowSecond;
        private Timer adTimer;

        public void Init()
        {
        }

        public void ShowAd(string adKey, Action<AdShowResult> showResultDelegate)
        {
            this.showResultDelegate = showResultDelegate;
            DisposeAdTimer();
            currentShowSecond = 0;
            // A due time of 0 makes the first tick run immediately; after that the timer ticks
            // every 1000 ms.
            adTimer = new Timer(CheckCountDown, this, 0, 1000);
        }

        public void HideBanner()
        {
        }

        private void CheckCountDown(object state)
        {
            // The timer is disposed before the callback, so later ticks cannot deliver a second
            // result.
            if (currentShowSecond == AD_SHOW_SECOND)
            {
                DisposeAdTimer();
                CallbackResult();
            }
            else
            {
                Debug.Log("******* Test Ad currentShowSecond " + currentShowSecond);
                currentShowSecond++;
            }
        }

        private void DisposeAdTimer()
        {
            Debug.Log("******* DisposeAdTimer");
            if (adTimer == null) return;

            adTimer.Dispose();
            adTimer = null;
        }

        private void CallbackResult()
        {
            Debug.Log("******* TestAd CallbackResult " + AdDevModeManager.GetStatus());
            // Any status other than Skip, Fail or Success sends no result and skips
            // AdUtil.StopLoadingAd.
            switch (AdDevModeManager.GetStatus())
            {
                case AdCallBackStatus.Skip:
                    ShowResult(AdShowResult.Skip);
                    break;
                case AdCallBackStatus.Fail:
                    ShowResult(AdShowResult.Failed);
                    break;
                case AdCallBackStatus.Success:
                    ShowResult(AdShowResult.Success);
                    break;
                default:
                    break;
            }
        }

        private void ShowResult(AdShowResult showResult)
        {
            if (showResultDelegate != null) showResultDelegate(showResult);
            AdUtil.StopLoadingAd();
        }

        public void ShowBanner(string adKey, Action<AdShowResult> adShowCallback)
        {
            ShowAd(adKey, adShowCallback);
        }

        /// <summary>
        /// bannerHeight is accepted but ignored; the call simply forwards.
        /// </summary>
        public void ShowBanner(string adKey, Action<AdShowResult> adShowCallback, float bannerHeight = 500)
        {
             ShowBanner(adKey, adShowCallback);
        }

        public void ShowRewarded(string adKey, Action<AdShowResult> adShowCallback)
        {
            ShowAd(adKey, adShowCallback);
        }

        public void ShowInterstitial(string adKey, Action<AdShowResult> adShowCallback)
        {
            ShowAd(adKey, adShowCallback);
        }

        public void PreLoadBanner(string adKey, Action<SingleAdLoadState> adLoadCallback)
        {
            // The preload callback is invoked synchronously, before this method returns.
            adLoadCallback(SingleAdLoadState.LoadSuccess);
        }

        public void PreLoadInterstitial(string adKey, Action<SingleAdLoadState> adLoadCallback)
        {
            adLoadCallback(SingleAdLoadState.LoadSuccess);
        }

        public void PreLoadRewarded(string adKey, Action<SingleAdLoadState> adLoadCallback)
        {
            adLoadCallback(SingleAdLoadState.LoadSuccess);
        }
        
    }
}
