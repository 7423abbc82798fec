/*
 * A UI window that loads one Facebook native ad and fills its text fields, media view, icon and
 * call-to-action button from it. Start saves the window's authored local position, then parks it
 * at y -99999 so it stays out of sight while the ad loads. When the load event fires, ShowAd
 * restores that position and applies FacebookAdManager.bannerHeight as the height. Every outcome
 * goes through FacebookNativeAdBridge: Failed for an empty key, a load error or an invalid ad, and
 * Show once the ad is displayed. OnDestroy silences the SDK handlers, disposes the ad and destroys
 * the window's children.
 */
using AudienceNetwork;
using Elvinex.UI;
using EvroVan.AdSDK.Common;
using UnityEngine;
using UnityEngine.UI;

namespace EvroVan.AdSDK.Facebook
{
    public class FacebookNativeAd : WindowBase
    {
        private NativeAd nativeAd;

        [Header("Text:")] public Text advertiserName;

        public Text socialContext;

        public Text body;

        public Text sponsored;

        [Header("Images:")] public GameObject mediaView;

        public GameObject iconImage;

        public Button callToActionButton;

        [SerializeField] [Header("Ad Choices:")] public AdChoices adChoices;

        
        private string nativeAdKey;

        /// <summary>
        /// x, y and z hold the authored local position captured in Start, which ShowAd puts back
        /// once the ad is ready.
        /// </summary>
        private float x = 0;
        private float y = 0;
        private float z = 0;
        private float bannerHeight = 0;

        void Awake()
        {
            Debug.Log("Native ad ready to load.");
        }

        // Use this for initialization
        void Start()
        {
            Debug.LogFormat("this.position x={0}, y={1}, z={2}", transform.localPosition.x,
                transform.localPosition.y, transform.localPosition.z);
            // The height is read once, at Start, so later changes to
            // FacebookAdManager.bannerHeight do not affect this window.
            bannerHeight = FacebookAdManager.bannerHeight;

            x = transform.localPosition.x;
            y = transform.localPosition.y;
            z = transform.localPosition.z;
            // The window is moved far below the view instead of being hidden, so it still exists
            // and can be registered with the SDK.
            transform.localPosition = new Vector3(0, -99999, 0);

            LoadAd();
        }

        void OnDestroy()
        {
            if (nativeAd != null)
            {
                // The handlers are replaced with empty lambdas before Dispose, so any event the
                // SDK still delivers does nothing on the destroyed window.
                nativeAd.NativeAdDidLoad = () => { };
                nativeAd.NativeAdDidFailWithError = (string error) => { };
                nativeAd.NativeAdDidDownloadMedia = () => { };
                nativeAd.NativeAdDidClick = () => { };
            }

            if (nativeAd) nativeAd.Dispose();

            // Each child object is destroyed along with the window itself.
            for (int i = 0; i < transform.childCount; i++)
            {
                Destroy(transform.GetChild(i).gameObject);
            }

            Destroy(gameObject);

            Debug.Log("Native ad was destroyed!");
        }

        void NativeAdDidLoad()
        {
            Debug.Log("Native ad loaded.");
            ShowAd();
        }

        public void LoadAd()
        {
            string bannerKey = AdSDKManager.GetFacebookBannerKey();
            // With no key configured, no ad object is created and the failure is reported at once.
            if (bannerKey.Equals(string.Empty))
            {
                FacebookNativeAdBridge.HandleFacebookEvent(AdShowResult.Failed);
                return;
            }
            
            // A second LoadAd disposes the earlier ad before creating a new one.
            if (nativeAd != null)
            {
                nativeAd.Dispose();
            }

            nativeAd = new NativeAd(bannerKey);
            Debug.Log("gameObject.transform.parent.name = " + gameObject.transform.parent.name);

            // The ad is registered on this window's GameObject before any handlers are bound or
            // loading starts.
            nativeAd.RegisterGameObject(gameObject);

            nativeAd.NativeAdDidLoad += NativeAdDidLoad;

            nativeAd.NativeAdDidDownloadMedia = () => { Debug.Log("Native ad media downloaded"); };
            // A load error is the only SDK event here that reaches the bridge, and it reports
            // Failed.
            nativeAd.NativeAdDidFailWithError = (string error) =>
            {
                Debug.Log("Native ad failed to load with error: " + error);
                FacebookNativeAdBridge.HandleFacebookEvent(AdShowResult.Failed);
            };
            nativeAd.NativeAdWillLogImpression = () => { Debug.Log("Native ad logged impression."); };
            nativeAd.NativeAdDidClick = () => { Debug.Log("Native ad clicked."); };

            nativeAd.LoadAd();
            Debug.Log("Native ad loading...");
        }

        public void ShowAd()
        {
            // Even after the load event, an ad that is no longer valid is reported as Failed and
            // the window stays parked off-screen.
            if (nativeAd == null || !nativeAd.IsValid())
            {
                Debug.Log("Native ad is not ready.");
                FacebookNativeAdBridge.HandleFacebookEvent(AdShowResult.Failed);
                return;
            }
            
            Debug.Log("Native ad showing.");
            
            // Only the height changes; the width set in the layout is kept.
            GetComponent<RectTransform>().sizeDelta = new Vector2(GetComponent<RectTransform>().sizeDelta.x, bannerHeight);
            transform.localPosition = new Vector3(x, y, z);

            // Show is reported before the views are registered and the text is filled in.
            FacebookNativeAdBridge.HandleFacebookEvent(AdShowResult.Show);

            // The media view, the button and the icon become the ad's clickable areas.
            nativeAd.RegisterGameObjectsForInteraction((RectTransform) mediaView.transform,
                (RectTransform) callToActionButton.transform, (RectTransform) iconImage.transform);
            adChoices.SetAd(nativeAd);

            // Set the Text.
            advertiserName.text = nativeAd.AdvertiserName;
            socialContext.text = nativeAd.SocialContext;
            body.text = nativeAd.Body;
            sponsored.text = nativeAd.SponsoredTranslation;

            callToActionButton.GetComponentInChildren<Text>().text = nativeAd.CallToAction;
        }
        
    }
}
