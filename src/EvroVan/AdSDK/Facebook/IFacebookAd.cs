/*
 * Contract for one Audience Network ad slot. Unlike IAdmobAd, the key is a settable property, so
 * RequestAd takes only the load callback.
 */
using System;
using EvroVan.AdSDK.Common;

namespace EvroVan.AdSDK.Facebook
{
    public interface IFacebookAd
    {
        string adKey {
            get;
            set;
        }

        SingleAdLoadState loadState {
            get;
            set;
        }

        void RequestAd(Action<SingleAdLoadState> adLoadCallback);

        void Show(Action<AdShowResult> adShowCallback);
        void Clear();
    }
}
