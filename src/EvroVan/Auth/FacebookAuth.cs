/*
 * Static helpers around the Facebook SDK. InitFB either starts initialization or, if the SDK is
 * already initialized, logs an app activation; it wires InitCallback and OnHideUnity as the SDK
 * callbacks. Login converts enum permissions to strings, and Logout delegates to the SDK.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

namespace EvroVan.Auth
{
    public class FacebookAuth
    {
        public static void InitFB()
        {
            InitFB(InitCallback, OnHideUnity);
        }

        /// <summary>
        /// Each permission is sent as its enum member name from ToString, so the member names have
        /// to match the SDK's permission strings.
        /// </summary>
        public static void LogInWithReadPermissions(List<FacebookReadPermissions> perms, FacebookDelegate<ILoginResult> callback)
        {
            List<string> permsStr = new List<string>();
            foreach (var perm in perms)
            {
                permsStr.Add(perm.ToString());
            }
            Debug.Log("auth perms:" + string.Join(",", permsStr.ToArray()));
            FB.LogInWithReadPermissions(permsStr, callback);
        }

        public static void Logout()
        {
            FB.LogOut();
        }

        private static void InitFB(InitDelegate initCallback, HideUnityDelegate onHideUnity)
        {
            if (!FB.IsInitialized)
            {
                // Initialize the Facebook SDK
                FB.Init(initCallback, onHideUnity);
            }
            else
            {
                // Already initialized, signal an app activation App Event
                FB.ActivateApp();
            }
            // This is logged even when FB.Init has only started, because completion is reported
            // later through initCallback.
            Debug.Log("Facebook SDK Initialized");
        }

        /// <summary>
        /// Activation is sent only after a successful init; a failure is only logged.
        /// </summary>
        private static void InitCallback()
        {
            if (FB.IsInitialized)
            {
                // Signal an app activation App Event
                FB.ActivateApp();
            }
            else
            {
                Debug.Log("Facebook SDK Initialize fail");
            }
        }

        /// <summary>
        /// Sets timeScale to 0 while the Facebook UI hides the game and to 1 when the game is shown
        /// again, overwriting whatever value was in effect.
        /// </summary>
        private static void OnHideUnity(bool isGameShown)
        {
            if (!isGameShown)
            {
                // Pause the game - we will need to hide
                Time.timeScale = 0;
            }
            else
            {
                // Resume the game - we're getting focus again
                Time.timeScale = 1;
            }
        }
    }
}
