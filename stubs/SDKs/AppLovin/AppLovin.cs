// Stand-in for the AppLovin Unity plugin: its native bridge answers by sending "onAppLovinEventReceived" to the listener GameObject (found by name) on a later frame. A rewarded video plays to its end and its reward is approved, unless the player closes it early.
using System.Collections.Generic;
using SdkStandIns;
using UnityEngine;

public static class AppLovin
{
    private static string listenerName;
    private static readonly HashSet<string> loaded = new HashSet<string>();
    private static bool bannerShown;

    public static void SetSdkKey(string sdkKey) => Debug.Log("AppLovin SetSdkKey " + sdkKey);

    public static void InitializeSdk() => Debug.Log("AppLovin InitializeSdk");

    public static void SetUnityAdListener(string gameObjectName) => listenerName = gameObjectName;

    public static void PreloadInterstitial(string zoneId) => Load("INTER:" + zoneId, "LOADEDINTER");

    public static void LoadRewardedInterstitial(string zoneId) => Load("REWARDED:" + zoneId, "LOADEDREWARDED");

    public static bool IsIncentInterstitialReady(string zoneId) => loaded.Contains("REWARDED:" + zoneId);

    public static void ShowInterstitial(string zoneId) => Play("INTER:" + zoneId, "HIDDENINTER");

    // Stand-in only: the player closes the next rewarded video before its end, so no reward is approved.
    public static bool closeNextRewardedEarly;

    public static void ShowRewardedInterstitialForZoneId(string zoneId)
    {
        var closedEarly = closeNextRewardedEarly;
        closeNextRewardedEarly = false;
        Play("REWARDED:" + zoneId, closedEarly ? "USERCLOSEDEARLY" : "REWARDAPPROVEDINFO|1|coins", "HIDDENREWARDED");
    }

    public static void ShowAd(string zoneId)
    {
        bannerShown = true;
        Debug.Log("AppLovin banner shown " + zoneId);
    }

    public static void HideAd()
    {
        bannerShown = false;
        Debug.Log("AppLovin banner hidden");
    }

    private static void Load(string ad, string loadedEvent)
    {
        SdkLoop.Next(() =>
        {
            loaded.Add(ad);
            Send(loadedEvent);
        });
    }

    private static void Play(string ad, params string[] events)
    {
        if (!loaded.Remove(ad)) return;
        SdkLoop.Next(() =>
        {
            foreach (var ev in events) Send(ev);
        });
    }

    private static void Send(string ev)
    {
        var listener = listenerName == null ? null : GameObject.Find(listenerName);
        if (listener) listener.SendMessage("onAppLovinEventReceived", ev);
        else Debug.LogWarning("AppLovin: no listener object for " + ev);
    }
}
