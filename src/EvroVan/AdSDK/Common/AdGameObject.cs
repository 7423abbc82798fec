/*
 * Receives AppLovin event strings on a scene MonoBehaviour and turns them into ad-type calls on
 * four public delegates that ApplovinAdManager subscribes to. A reward-approved event is
 * remembered until the rewarded ad is hidden, and that decides between the finish and skip
 * delegates.
 */
using System;
using UnityEngine;

namespace EvroVan.AdSDK.Common
{
    public class AdGameObject : MonoBehaviour
    {
        public Action<string> handleApplovinLoaded;
        public Action<string> handleApplovinLoadFailed;
        public Action<string> handleApplovinFinish;
        public Action<string> handleApplovinSkip;

        private bool isApplovinRewardApproved;

        void Start()
        {
            Debug.Log("AdGameObject Start!");
        }

        #region Applovin广告请求、点击回调

        private void onAppLovinEventReceived(string ev)
        {
            // Matching uses Contains, and the first matching branch wins, so the order of checks
            // decides where a string with several markers goes; unmatched events are only logged.
            Debug.LogFormat("Applovin 监听到广告事件： ev={0}", ev);
            // applovin 激励广告事件监听: https://dash.applovin.com/documentation/mediation/unity3d/ad-formats/setting-listener
            if (ev.Contains("LOADEDREWARDED"))
            {
                handleApplovinLoaded?.Invoke(AdShowType.REWARDED);
            }
            else if (ev.Contains("LOADEDINTER"))
            {
                handleApplovinLoaded?.Invoke(AdShowType.INTERSTITIAL);
            }
            else if (ev.Contains("LOADREWARDEDFAILED"))
            {
                handleApplovinLoadFailed?.Invoke(AdShowType.REWARDED);
            }
            else if (ev.Contains("LOADINTERFAILED"))
            {
                handleApplovinLoadFailed?.Invoke(AdShowType.INTERSTITIAL);
            }
            else if (ev.Contains("REWARDAPPROVEDINFO"))
            {
                // Only sets the flag; the outcome is reported when the rewarded ad is hidden.
                isApplovinRewardApproved = true;
            }
            else if (ev.Contains("HIDDENREWARDED"))
            {
                // Closed: finished only if the reward was approved, else skipped
                if (isApplovinRewardApproved) handleApplovinFinish?.Invoke(AdShowType.REWARDED);
                else handleApplovinSkip?.Invoke(AdShowType.REWARDED);
                // Cleared after every rewarded hide so approval from one ad cannot carry into the
                // next.
                isApplovinRewardApproved = false;
            }
            else if (ev.Contains("HIDDENINTER"))
            {
                // Interstitials have no skip path; every hide counts as finished.
                handleApplovinFinish?.Invoke(AdShowType.INTERSTITIAL);
            }
        }

        #endregion
    }
}
