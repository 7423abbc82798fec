/*
 * A static relay that holds a single show callback: native ad windows report results here, and
 * each SetAdShowCallback replaces the previous receiver. Events arriving while no callback is set
 * are dropped.
 */
using System;
using AudienceNetwork;
using EvroVan.AdSDK.Common;
using UnityEngine;

namespace EvroVan.AdSDK.Facebook
{
    public class FacebookNativeAdBridge
    {
        private static Action<AdShowResult> showCallback;

        public static void HandleFacebookEvent(AdShowResult adShowResult)
        {
            if (showCallback == null) return;
            showCallback(adShowResult);
        }

        public static void SetAdShowCallback(Action<AdShowResult> adShowCallback)
        {
            showCallback = adShowCallback;
        }
    }
}
