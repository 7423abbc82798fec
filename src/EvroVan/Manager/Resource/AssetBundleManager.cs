/*
 * Loads asset bundles packed under StreamingAssets for the Android platform and hands out assets
 * from them. Every public loader goes through LoadBundle, which caches each bundle by path for the
 * life of the process. LoadBundle tries local storage first and the packaged copy second. Init
 * must run before any load because it creates the cache dictionary; it also preloads three
 * bundles, including the prefabs/auto_statics bundle that GameManager instantiates right after.
 */
using System.Collections.Generic;
using UnityEngine;
using EvroVan.Enumeration;

namespace EvroVan.Manager.Resource {
    public static class AssetBundleManager {
        /// <summary>
        /// The platform path segment is fixed to Android, whatever platform the game runs on.
        /// </summary>
        private static readonly string Platform = EvroVan.Enumeration.Platform.Android.Value;

        // StreamingAssets目录相对的bundle打包目录
        private static readonly string PackageBundlePathPrefix = string.Format("{0}/AssetBundle/{1}", Application.streamingAssetsPath, Platform);

        // 工程相对路径
        private static readonly string ASSET_PATH_PREFIX = "Assets/AssetSource";
        private static readonly string LOCAL_STORAGE_BUNDLE_PATH_PREFIX = "Resources";

        private static bool init = false;

        // key为bundle路径
        private static Dictionary<string, AssetBundle> assetBundleDict;

        /// <summary>
        /// A second call does nothing; a load before Init fails with a NullReferenceException
        /// because assetBundleDict is still null.
        /// </summary>
        public static void Init() {
            if (init) {
                return;
            }

            init = true;
            assetBundleDict = new Dictionary<string, AssetBundle>();

            PreloadAssetBundle();
        }

        private static void PreloadAssetBundle() {
            LoadBundle("prefabs/auto_statics");  //预加载 window 管理器 
            LoadBundle("prefabs/windows");
            LoadBundle("audios/effect_sounds");
        }

        /// <summary>
        /// 加载指定bundle指定文件
        /// </summary>
        /// <param name="bundlePath"></param>
        /// <param name="assetName"></param>
        /// <returns></returns>
        public static T Load<T>(string bundlePath, string assetName) where T : Object {
            Debug.LogFormat("Load bundlePath={0}, assetName={1}", bundlePath, assetName);
            AssetBundle bundle = LoadBundle(bundlePath);
            // Returns null when the bundle cannot be loaded; LoadAsset also returns null when the
            // bundle has no asset of that name and type.
            if (bundle == null) {
                return null;
            }

            return bundle.LoadAsset<T>(assetName);
        }

        public static T[] LoadAll<T>(string bundlePath) where T : Object {
            Debug.LogFormat("LoadAll bundlePath={0}", bundlePath);
            AssetBundle bundle = LoadBundle(bundlePath);
            // Returns null rather than an empty array when the bundle fails to load.
            if (bundle == null) {
                return null;
            }

            return bundle.LoadAllAssets<T>();
        }

        /// <summary>
        /// 加载指定bundle指定文件，assetPath为相对AssetSource的资源路径，与AssetImporter的assetPath一样
        /// </summary>
        /// <returns>The by path.</returns>
        /// <param name="bundlePath">AB资源文件路径.</param>
        /// <param name="assetPath">Asset path.</param>
        public static T LoadByPath<T>(string bundlePath, string assetPath) where T : UnityEngine.Object {
            Debug.LogFormat("LoadByPath bundlePath={0}, assetPath={1}", bundlePath, assetPath);
            AssetBundle bundle = LoadBundle(bundlePath);
            if (bundle == null) {
                return null;
            }
            // Example: assetPath "ui/icon.png" is looked up as "Assets/AssetSource/ui/icon.png",
            // the project-relative path stored in the bundle.
            return bundle.LoadAsset<T>(GetAssetFullPath(assetPath));
        }

        private static string GetAssetFullPath(string assetPath) {
            return string.Format("{0}/{1}", ASSET_PATH_PREFIX, assetPath);
        }

        /// <summary>
        /// bundle加载逻辑：先从本地存储中加载，再从包内加载
        /// </summary>
        /// <returns>The bundle.</returns>
        /// <param name="bundlePath">Bundle path.</param>
        private static AssetBundle LoadBundle(string bundlePath) {
            // 是否已加载
            if (assetBundleDict.ContainsKey(bundlePath)) {
                return assetBundleDict[bundlePath];
            }

            //从本地缓存加载
            AssetBundle bundle = LoadBundleFromLocalStorage(bundlePath);
            if (bundle != null) {
                assetBundleDict[bundlePath] = bundle;
                return bundle;
            }

            //本地没有，从包内加载
            bundle = LoadBundleFromPackage(bundlePath);
            // A null result is cached too, so a bundle that failed to load once returns null on
            // later calls without another attempt.
            assetBundleDict[bundlePath] = bundle;
            return bundle;
        }

        private static AssetBundle LoadBundleFromLocalStorage(string bundlePath) {
            return null;
        }

        public static void SaveBundleToLocalStorage(string bundlePath, string content) {
        }

        private static string GetLocalStorageBundleFullPath(string path) {
            return string.Format("{0}/{1}", LOCAL_STORAGE_BUNDLE_PATH_PREFIX, path);
        }

        private static AssetBundle LoadBundleFromPackage(string bundlePath) {
            string bundleFullPath = GetPackageBundleFullPath(bundlePath);
            Debug.LogFormat("bundleFullPath={0}", bundleFullPath);

            // WWW can read the StreamingAssets path even on Android, where it lies inside the
            // package; the empty loop blocks the caller until the download finishes, which makes
            // every loader synchronous.
            WWW www = new WWW(bundleFullPath);
            while (!www.isDone) {
            }
            AssetBundle bundle = www.assetBundle;

            if (bundle == null) {
                Debug.LogWarningFormat("load AssetBundle from Path:{0} fail", bundleFullPath);
            } else {
                Debug.LogFormat("load AssetBundle:{0} from Path:{1}", bundle, bundleFullPath);
            }
            return bundle;
        }

        private static string GetPackageBundleFullPath(string bundlePath) {
            return string.Format("{0}/{1}", PackageBundlePathPrefix, bundlePath);
        }
    }
}
