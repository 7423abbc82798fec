// Stand-in for Unity Ads (UnityEngine.Advertisements): ready once initialized, while the network has ads to give; a shown ad finishes on a later frame.
using System;
using SdkStandIns;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId, bool testMode)
        {
            Debug.LogFormat("Unity Ads Initialize {0}, test mode {1}", gameId, testMode);
            isInitialized = true;
        }

        // Stand-in only: false while the network has no ad to give (no placement is ready then).
        public static bool hasFill = true;

        public static bool IsReady(string placementId) => isInitialized && hasFill;

        public static void Show(string placementId, ShowOptions options)
        {
            Debug.Log("Unity Ads Show " + placementId);
            SdkLoop.Next(() => options?.resultCallback?.Invoke(ShowResult.Finished));
        }
    }
}
