/*
 * Sends a show request to the matching AdSDKManager method based on the ad type string. It wraps
 * the caller's callback so it runs at most once per ShowAd call. A static dictionary keyed by that
 * type string holds a done flag. ShowAd clears the flag first, and each wrapped callback checks
 * it, invokes the caller and then sets it, so repeat notifications for the same request are logged
 * and dropped. Because the flag is keyed by type, a newer ShowAd of the same type clears it again
 * even if an earlier request's callback has not fired yet.
 */
using System.Collections.Generic;
using EvroVan.AdSDK.Common;
using UnityEngine;

namespace EvroVan.AdSDK
{
    /**
 * 广告sdk管理器, 注意广告sdk中的所有方法都要在主线程中调用
 * 如需在多线程中调用请使用PlatForm中的主线程定时器
 */
    public static class AdSdkMgrProxy
    {
        
        // 用于判断 广告回调已经执行过了
        private static readonly Dictionary<string, bool> adStates = new Dictionary<string, bool>();

        private static bool IsCallbackDone(string adId)
        {
            // The indexer throws KeyNotFoundException for a type that never went through
            // ResetAdState; ShowAd resets the key before any of its wrapped callbacks can read it.
            return adStates[adId];
        }

        private static void AdCallbackDone(string adId)
        {
            adStates[adId] = true;
        }

        // 每次调用ShowAd的时候，需要先reset方法，将对应广告键的值改为false
        private static void ResetAdState(string adId)
        {
            // Adds the key on first use so the assignment below is always an update; the added
            // true is overwritten at once.
            if (!adStates.ContainsKey(adId))
            {
                adStates.Add(adId, true);
            }

            adStates[adId] = false;
        }

        /// <summary>
        /// 展示广告的入口
        /// </summary>
        /// <param name="showType">广告展示类型: banner, interstitial, reward</param>
        /// <param name="adShowResult">广告展示回调</param>
        public static void ShowAd(string showType, System.Action<AdShowResult> adShowResult)
        {
            ResetAdState(showType);
            // A type matching none of the three constants calls neither the SDK nor the callback.
            // A null showType already fails in ResetAdState's dictionary lookup.
            if (showType.Equals(AdShowType.BANNER))
            {
                AdSDKManager.Instance.ShowBanner(result =>
                {
                    if (IsCallbackDone(showType))
                    {
                        Debug.LogWarning("广告多次触发了。。。。");
                        return;
                    }
                    
                    // The caller runs before the flag is set, so if it throws, the flag stays
                    // false and a repeat notification would reach the caller again.
                    adShowResult.Invoke(result);
                    AdCallbackDone(showType);
                }, 500f, 220f);
            }
            else if (showType.Equals(AdShowType.INTERSTITIAL))
            {
                AdSDKManager.Instance.ShowInterstitial(result =>
                {
                    if (IsCallbackDone(showType))
                    {
                        Debug.LogWarning("广告多次触发了。。。。");
                        return;
                    }
                    
                    adShowResult.Invoke(result);
                    AdCallbackDone(showType);
                });
            }
            else if (showType.Equals(AdShowType.REWARDED))
            {
                AdSDKManager.Instance.ShowRewarded(result =>
                {
                    if (IsCallbackDone(showType))
                    {
                        Debug.LogWarning("广告多次触发了。。。。");
                        return;
                    }
                    
                    adShowResult.Invoke(result);
                    AdCallbackDone(showType);
                });
            }
        }
    }
}
