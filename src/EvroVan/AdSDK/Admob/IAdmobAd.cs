/*
 * Contract for one AdMob ad slot: request by key with a load-state callback, show with a result
 * callback, clear, and a settable load state.
 */
using System;
using EvroVan.AdSDK.Common;

namespace EvroVan.AdSDK.Admob
{
    public interface IAdmobAd
    {
        SingleAdLoadState loadState {
            get;
            set;
        }

        void RequestAd(string adKey, Action<SingleAdLoadState> adLoadCallback);

        void Show(Action<AdShowResult> adShowCallback);

        void Clear();
    }
}
