// Stand-in for the AppsFlyer Unity plugin: logs what it is given.
using UnityEngine;

public static class AppsFlyer
{
    public static void setAppsFlyerKey(string key) => Debug.Log("AppsFlyer setAppsFlyerKey " + key);

    public static void setAppID(string appId) => Debug.Log("AppsFlyer setAppID " + appId);

    public static void init(string devKey, string callbackObject) => Debug.LogFormat("AppsFlyer init {0}, callbacks to {1}", devKey, callbackObject);
}
