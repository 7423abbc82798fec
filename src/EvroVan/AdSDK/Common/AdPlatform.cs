/*
 * Names the supported ad platforms as string constants and checks whether a given string is one of
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvroVan.AdSDK.Common
{
    /**
 * 目前的广告平台
 */
    public static class AdPlatform
    {
        public const string ADMOB = "admob";
        public const string UNITY = "unity";
        public const string VUNGLE = "vungle";
        public const string FACEBOOK = "facebook";
        public const string APPLOVIN = "applovin";

        /// <summary>
        /// A new list is built on each call.
        /// </summary>
        public static IEnumerable<string> GetAdPlatformKeyList()
        {
            return new List<string>
            {
                ADMOB,
                UNITY,
                VUNGLE,
                FACEBOOK,
                APPLOVIN,
            };
        }

        public static bool IsInPlatformKeyList(string value)
        {
            // The comparison is ordinal and case-sensitive, so "AdMob" is not found; a null value
            // returns false.
            return GetAdPlatformKeyList().Any(key => key.Equals(value));
        }
    }
}
