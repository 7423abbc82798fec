/*
 * Posts loading-indicator and failure-tip UI calls onto the main thread through
 * UnityMainThreadDispatcher, so ad callbacks can drive WindowManager from any thread. Each method
 * only enqueues its work and returns.
 */
using System;
using EvroVan.Manager;
using UnityEngine;

namespace EvroVan.AdSDK.Common
{
    public static class AdUtil
    {
        public static void StopLoadingAd()
        {
            try
            {
                // The try covers only getting the dispatcher and enqueueing; an exception inside
                // the queued action happens later on the main thread and is not caught here.
                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    Debug.Log("StopLoadingAd ad hideLoading");
                    WindowManager.HideLoading();

                });
            }
            catch (Exception e)
            {
                Debug.Log("ad hideLoading false" + e.Message);
            }
        }

        public static void ShowLoading()
        {
            try
            {
                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    Debug.Log("ad start ShowLoading");
                    WindowManager.ShowLoading(0.5f);
                });
            }
            catch (Exception e)
            {
                Debug.Log("ad start ShowLoading failed" + e.Message);
            }
        }

        public static void ToastAdFailTips()
        {
            try
            {
                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    // The text is looked up under the AdLoadFail key when the action runs, not
                    // when it is enqueued.
                    var tipString = EvroVan.Common.Constant.Facade.LanguageService.GetBaseShowName("AdLoadFail");

                    Debug.Log("I2.Loc.LocalizationManager.GetTranslation();" + tipString);
                    WindowManager.ShowTip(tipString, 3f);
                });

            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }
    }
}
