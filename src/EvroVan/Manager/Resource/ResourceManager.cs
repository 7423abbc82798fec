/*
 * Decides, per configuration name, whether the downloaded copy or the bundled copy is newer, using
 * two version manifests read at start-up (GameManager._init, before it loads any config), then
 * starts the remote update. Until the manifests are read, GetLoadResourcePositionEnum always answers
 * Package, and the static flag turns later Init calls into no-ops.
 */
using EvroVan.Enumeration.Resource;
using EvroVan.Model.Resource;
using UnityEngine;

namespace EvroVan.Manager.Resource
{
    public static class ResourceManager
    {
        private static bool init = false;

        /// <summary>
        /// Manifest snapshots are taken only in ReadResourceVersion, so a manifest the updater writes
        /// later in the same process is not re-read here.
        /// </summary>
        private static ConfigResource<System.Collections.Generic.List<ResourceItem>> localStorageResourceVersion;

        private static ConfigResource<System.Collections.Generic.List<ResourceItem>> packageResourceVersion;
        
        /// <summary>
        /// 初始化
        /// </summary>
        public static void Init()
        {
            Debug.Log("ResourceManager Init");
            if (init)
            {
                Debug.Log("ResourceManager has init");
                return;
            }

            init = true;
            // Manifests were read before the update starts (GameManager._init, before the configs
            // load), so this run's choices reflect downloads saved by earlier runs.
            UpdateResource();
        }

        public static void ReadResourceVersion()
        {
            localStorageResourceVersion =
                JsonManager.LoadFromLocalStorage<ConfigResource<System.Collections.Generic.List<ResourceItem>>>(
                    ConfigResourceName.ResourcesVersion.GetLocalPath());
            packageResourceVersion =
                JsonManager.LoadFromPackage<ConfigResource<System.Collections.Generic.List<ResourceItem>>>(
                    ConfigResourceName.ResourcesVersion.GetLocalPath());
        }

        /// <summary>
        /// 从哪儿加载配置文件
        /// </summary>
        /// <param name="configResourceName"></param>
        /// <returns></returns>
        public static LoadResourcePositionEnum GetLoadResourcePositionEnum(ConfigResourceName configResourceName)
        {
            // Before Init, or if either manifest is missing or has no data list, every config
            // comes from the bundled build.
            if (localStorageResourceVersion == null || packageResourceVersion == null)
            {
                return LoadResourcePositionEnum.Package;
            }

            if (localStorageResourceVersion.data == null || packageResourceVersion.data == null)
            {
                return LoadResourcePositionEnum.Package;
            }

            var localStorageResourceItem =
                localStorageResourceVersion.data.Find(item => item.name == configResourceName.Name());
            var packageResourceItem = packageResourceVersion.data.Find(item => item.name == configResourceName.Name());
            // A name missing locally gives Package, and one present locally but missing from the
            // bundle gives LocalStorage. Otherwise the local copy must be strictly newer: local 4
            // against bundled 3 picks local, while 3 and 3 picks the bundle.
            if (localStorageResourceItem == null)
            {
                return LoadResourcePositionEnum.Package;
            }

            if (packageResourceItem == null)
            {
                return LoadResourcePositionEnum.LocalStorage;
            }

            return localStorageResourceItem.version > packageResourceItem.version
                ? LoadResourcePositionEnum.LocalStorage
                : LoadResourcePositionEnum.Package;
        }
        
        /// <summary>
        /// 更新资源
        /// </summary>
        private static void UpdateResource()
        {
            Debug.Log("UpdateResource");
            UpdateResourceManager.Execute();
        }
    }
}
