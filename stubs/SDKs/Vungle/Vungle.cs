// Stand-in for the Vungle Unity plugin (static Vungle class and its events): init, load and play answer on later frames; a played ad is a completed view.
using System;
using System.Collections.Generic;
using SdkStandIns;
using UnityEngine;

public class AdFinishedEventArgs : EventArgs
{
    public bool WasCallToActionClicked { get; set; }
    public bool IsCompletedView { get; set; }
}

public static class Vungle
{
    private static readonly HashSet<string> playable = new HashSet<string>();

    public static event Action onInitializeEvent;
    public static event Action<string> onAdStartedEvent;
    public static event Action<string, AdFinishedEventArgs> onAdFinishedEvent;
    public static event Action<string, bool> adPlayableEvent;
    public static event Action<string> onLogEvent;
    public static event Action<string, string> onPlacementPreparedEvent;
    public static event Action<string, string> onVungleCreativeEvent;

    public static void init(string appId)
    {
        Debug.Log("Vungle init " + appId);
        SdkLoop.Next(() => onInitializeEvent?.Invoke());
    }

    public static void loadAd(string placementId)
    {
        SdkLoop.Next(() =>
        {
            playable.Add(placementId);
            adPlayableEvent?.Invoke(placementId, true);
        });
    }

    public static bool isAdvertAvailable(string placementId) => playable.Contains(placementId);

    public static void playAd(string placementId)
    {
        if (!playable.Remove(placementId)) return;
        SdkLoop.Next(() =>
        {
            onAdStartedEvent?.Invoke(placementId);
            SdkLoop.Next(() => onAdFinishedEvent?.Invoke(placementId, new AdFinishedEventArgs { IsCompletedView = true }));
        });
    }

    /// <summary>
    /// Only logs: the real plugin closes the ad on screen, but no ad is ever shown in this stub.
    /// </summary>
    public static void closeAd(string placementId) => Debug.Log("Vungle closeAd " + placementId);
}
