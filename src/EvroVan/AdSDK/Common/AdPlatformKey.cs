/*
 * Data shapes for ad configuration: a platform name paired with a unit key, per-format lists of
 * such pairs, and a wrapper that marks whether a pair has been shown.
 */
using System.Collections.Generic;

namespace EvroVan.AdSDK.Common
{
    public class AdPlatformKey
    {
        public string platform;
        public string key;
    }

    public class AdConfig
    {
        public List<AdPlatformKey> rewarded { get; set; }
        public List<AdPlatformKey> interstitial { get; set; }

        public List<AdPlatformKey> banner { get; set; }
    }

    public class AdShowItem
    {
        public AdPlatformKey platformKey;
        public bool hasShow;

        public AdShowItem(AdPlatformKey platformKey)
        {
            this.platformKey = platformKey;
        }
    }
}
