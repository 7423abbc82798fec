/*
 * Opens another app when it is installed and falls back to a URL otherwise. On Android it checks
 * whether the app is installed by listing the installed packages through JNI.
 */
using System;
using UnityEngine;

namespace EvroVan.Manager.Native {
    public class AppUtil {
        public AppUtil() {
        }
        /// <summary>
        /// Always takes the Android path; the AndroidJavaClass calls inside need the Android player
        /// to be running.
        /// </summary>
        public static void openApp(string appSchema, string url, string package) {
            androidOpenApp(appSchema, url, package);
        }

        private static void androidOpenApp(string appSchema, string url, string package) {
            if (isInstallApp(package)) {
                // appSchema is passed to Application.OpenURL, so it must be a URI that the OS can
                // route to the installed app.
                Application.OpenURL(appSchema);
            } else {
                Application.OpenURL(url);
            }
        }

        /// <summary>
        /// 检测是否安装App
        /// </summary>
        /// <param name="packageName">包名</param>
        /// <returns>true已安装；否则未安装</returns>
        private static bool isInstallApp(string packageName)
        {
            // Walks PackageManager.getInstalledPackages(0) and returns true at the first
            // packageName equal to the argument; CompareTo is culture-sensitive, and an empty list
            // gives false.
            AndroidJavaClass jcPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = jcPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");
            AndroidJavaObject packageInfos = packageManager.Call<AndroidJavaObject>("getInstalledPackages", 0);

            int size = packageInfos.Call<int>("size");
            for (int i = 0; i < size; i++)
            {
                AndroidJavaObject obj = packageInfos.Call<AndroidJavaObject>("get", i);
                string installedName = obj.Get<string>("packageName");
                if (installedName.CompareTo(packageName) == 0)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
