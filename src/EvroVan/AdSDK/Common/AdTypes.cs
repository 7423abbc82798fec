/*
 * Shared ad constants and contracts: format names, placement ids, show-result and load-state
 * enums, a delegate that pairs an ad id with an AdResult, and IAdCallback with one method per ad
 * event.
 */
namespace EvroVan.AdSDK.Common
{
    public static class AdShowType
    {
        public const string BANNER = "banner";
        public const string REWARDED = "rewarded";
        public const string INTERSTITIAL = "interstitial";
    }

    public enum AdShowResult
    {
        Show = 0,
        Success = 1,
        Skip = 2,
        Failed = 3
    }

    /// <summary>
    /// Placement ids as strings, the same form that the adKey parameters of the ad managers take.
    /// </summary>
    public static class AdId
    {
        public const string AD_GAME_OVER_INTERSTITIAL = "ad_game_over_interstitial";
        public const string AD_GAME_OVER_LUCKY = "ad_game_over_lucky";
        public const string AD_GAME_OVER_CENTER = "ad_game_over_center";
        public const string AD_GAME_OVER_BOTTOM = "ad_game_over_bottom";
        public const string AD_GAME_OVER_RESURRECTION = "ad_game_over_resurrection";
        public const string AD_GAME_OVER_BOX = "ad_game_over_box";
        public const string AD_GET_COIN = "ad_get_coin";
        public const string AD_GET_ENERGY = "ad_get_energy";
    }

    /// <summary>
    /// Shares member names with AdShowResult but not its values: Success is 1 there and 2 here,
    /// Skip 2 and 3, Failed 3 and 4. A cast between the two enums therefore changes the meaning.
    /// </summary>
    public enum AdResult
    {
        ReadyToShow = 0,
        Show = 1,
        Success = 2,
        Skip = 3,
        Failed = 4
    }

    /// <summary>
    /// Load state for a single ad slot, the type used by the preload callbacks and the loadState
    /// properties.
    /// </summary>
    public enum SingleAdLoadState
    {
        Loading = 0,
        LoadSuccess = 1,
        Owned = 2,
        LoadFail = 3
    }

    /// <summary>
    /// Unlike SingleAdLoadState, its default 0 is None and Loading is the last value.
    /// </summary>
    public enum LoadState
    {
        None = 0,
        Success = 1,
        Fail = 2,
        Loading = 3
    }

    public delegate void AdManagerDelegate(string adId, AdResult showResult);

    public interface IAdCallback
    {
        void AdShow();
        void AdLoadFail();
        void AdFinish();
        void AdLoadSuccess();
        void AdSkip();
        void AdClicked();
    }

}
