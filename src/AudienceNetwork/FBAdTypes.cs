/*
 * Shared types for the Audience Network ad bridge. It defines position and size enums for
 * placement. For each ad kind (interstitial, rewarded video, native and ad view) it declares a
 * public success callback and error callback, plus internal variants that also take an int unique
 * id. It also defines an internal settings interface for test devices, a URL prefix, the
 * child-directed flag and the bidder token.
 */
namespace AudienceNetwork
{
	public enum AdPosition
	{
		/// <summary>
		/// CUSTOM is 0, so it is the value of an AdPosition that was never assigned.
		/// </summary>
		CUSTOM = 0,
		TOP = 1,
		BOTTOM = 2
	}

	// Must match definition in FBAdView.mm
	public enum AdSize
	{
        BANNER_HEIGHT_50 = 0,
		BANNER_HEIGHT_90 = 1,
		RECTANGLE_HEIGHT_250 = 2
	}

	public delegate void FBInterstitialAdBridgeCallback();
	public delegate void FBInterstitialAdBridgeErrorCallback(string error);
	internal delegate void FBInterstitialAdBridgeExternalCallback(int uniqueId);
	internal delegate void FBInterstitialAdBridgeErrorExternalCallback(int uniqueId, string error);

	public delegate void FBRewardedVideoAdBridgeCallback();
	public delegate void FBRewardedVideoAdBridgeErrorCallback(string error);
	internal delegate void FBRewardedVideoAdBridgeExternalCallback(int uniqueId);
	internal delegate void FBRewardedVideoAdBridgeErrorExternalCallback(int uniqueId, string error);

	public delegate void FBNativeAdBridgeCallback();
	public delegate void FBNativeAdBridgeErrorCallback(string error);
	internal delegate void FBNativeAdBridgeExternalCallback(int uniqueId);
	internal delegate void FBNativeAdBridgeErrorExternalCallback(int uniqueId, string error);

	/// <summary>
	/// Internal to this assembly and separate from the GoogleMobileAds NativeAdType of the same
	/// name, because the two live in different namespaces.
	/// </summary>
	internal enum NativeAdType {
		NativeAd = 0,
		NativeBannerAd = 1
	}

	public delegate void FBAdViewBridgeCallback();
	public delegate void FBAdViewBridgeErrorCallback(string error);
	internal delegate void FBAdViewBridgeExternalCallback(int uniqueId);
	internal delegate void FBAdViewBridgeErrorExternalCallback(int uniqueId, string error);

	internal interface IAdSettingsBridge
	{
		void addTestDevice(string deviceID);
		void setUrlPrefix(string urlPrefix);
		void setIsChildDirected(bool childDirected);
		/// <summary>
		/// Returns the token as a string; the other three settings methods return nothing.
		/// </summary>
		string getBidderToken();
	}

}
