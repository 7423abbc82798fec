// Stand-in for the Bugly crash-report agent: logs what it is given.
using UnityEngine;

public static class BuglyAgent
{
    public static void InitWithAppId(string appId) => Debug.Log("Bugly InitWithAppId " + appId);

    public static void EnableExceptionHandler() => Debug.Log("Bugly EnableExceptionHandler");
}
