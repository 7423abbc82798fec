/*
 * Brings downloaded resources up to date with a server manifest. Execute loads the current
 * manifest through JsonManager (the newer of downloaded and bundled) and requests the remote
 * manifest over HTTP. Only in the success callback does it compare the two and request each
 * outdated item; the remote manifest is written locally once every such item is stored. The steps
 * share state through static fields: FindExpireResource needs both manifests set, and
 * DownloadExpireResource needs the list FindExpireResource fills. If the manifest request fails,
 * nothing after it runs.
 */
using System.Collections.Generic;
using Elvinex.Util;
using EvroVan.Enumeration.Resource;
using EvroVan.Enumeration.Resource.Type;
using EvroVan.Manager.Http;
using EvroVan.Model.Resource;
using UnityEngine;

namespace EvroVan.Manager.Resource
{
    public static class UpdateResourceManager
    {
        /// <summary>
        /// Evaluated once when the type is initialized, and appended to ResourceUrlPrefix.
        /// </summary>
        private static readonly string NetworkResourceListPath = GameConfig.ResourceVersionUrl ?? "configs/resources_version.json";

        /// <summary>
        /// A property, so each URL uses DetectLocationUtil.CdnUrl as it is at the time of the
        /// request.
        /// </summary>
        private static string ResourceUrlPrefix => DetectLocationUtil.CdnUrl + "/resource/";
        
        private static bool run;
        
        private static ConfigResource<List<ResourceItem>> networkResource;

        private static ConfigResource<List<ResourceItem>> localResource;

        private static Dictionary<string, ResourceItem> localResourceDict;

        private static List<ResourceItem> expireResourceItemList;

        /// <summary>
        /// Outdated items requested but not yet stored; the remote manifest is saved only at 0.
        /// </summary>
        private static int downloadingCount;

        private static string BuildUrl(string path)
        {
            return $"{ResourceUrlPrefix}{path}";
        }

        public static void Execute()
        {
            if (run)
            {
                Debug.Log("UpdateResourceProcess already Execute");
                return;
            }
            
            // The flag is set before the request and never cleared, so at most one update attempt
            // runs per process, even when the request fails.
            run = true;
            Debug.Log("UpdateResourceProcess Execute");
            GetLocalResourceVersion();
            GetNetworkResourceVersion(() =>
            {
                FindExpireResource();
                DownloadExpireResource();
                SaveNetworkResourceVersion();
            });
        }

        private static void GetLocalResourceVersion()
        {
            Debug.LogFormat("GetLocalResourceVersion...");
            localResource = JsonManager.Load<ConfigResource<List<ResourceItem>>>(ConfigResourceName.ResourcesVersion);
            Debug.LogFormat("Local.ResourceVersion: {0}", localResource);
        }

        private static void GetNetworkResourceVersion(System.Action action)
        {
            Debug.LogFormat("GetNetworkResourceVersion...");
            HttpManager.Get(BuildUrl(NetworkResourceListPath),
                new JsonWebRequestResult<ConfigResource<List<ResourceItem>>>(resourcesVersion =>
                {
                    networkResource = resourcesVersion;
                    Debug.LogFormat("Network.ResourceVersion: {0}", networkResource);
                    action?.Invoke();
                }, (httpStatusCode, errMsg) =>
                {
                    Debug.LogWarningFormat($"request ResourcesVersion from network fail, stop update process");
                }));
        }

        private static void FindExpireResource()
        {
            Debug.LogFormat("FindExpireResource...");
            expireResourceItemList = new List<ResourceItem>();

            // The manifest's overall version gates the item check: if the local one is equal or
            // newer, no item is downloaded even where an item version differs.
            if (localResource.version >= networkResource.version)
            {
                Debug.Log("not need update");
                return;
            }

            InitLocalResourceDict();
            // Example: local {a:2, b:1} and remote {a:2, b:3, c:1} mark b, which is older, and c,
            // which is absent locally.
            foreach (var networkResourceItem in networkResource.data)
            {
                if (localResourceDict.ContainsKey(networkResourceItem.name))
                {
                    var localResourceItem = localResourceDict[networkResourceItem.name];
                    if (localResourceItem.version >= networkResourceItem.version)
                    {
                        Debug.LogFormat("ResourceItem: {0}, version: {1}, NOT need to update",
                            localResourceItem.name, localResourceItem.version);
                        continue;
                    }
                }

                Debug.LogFormat("ResourceItem: {0}, version: {1}, NEED to update", networkResourceItem.name,
                    networkResourceItem.version);
                expireResourceItemList.Add(networkResourceItem);
            }
        }

        private static void InitLocalResourceDict()
        {
            // Names in the local manifest must be unique, since Dictionary.Add throws on a
            // repeated key.
            localResourceDict = new Dictionary<string, ResourceItem>(localResource.data.Count);
            foreach (var resourceItem in localResource.data)
            {
                localResourceDict.Add(resourceItem.name, resourceItem);
            }
        }

        private static void DownloadExpireResource()
        {
            Debug.LogFormat("DownloadExpireResource DownloadItem.Count: {0}", expireResourceItemList?.Count ?? -1);
            if (expireResourceItemList is null || expireResourceItemList.Count == 0)
            {
                return;
            }

            downloadingCount = expireResourceItemList.Count;
            foreach (var resourceItem in expireResourceItemList)
            {
                // Each item is fetched from ResourceUrlPrefix plus its remotePath, and all
                // requests are started together in this loop.
                HttpManager.Get(BuildUrl(resourceItem.remotePath),
                    new WebRequestResult(resourceItemContent =>
                    {
                        Debug.LogFormat("SaveOrUpdateExpireResource...");
                        // The item's type string selects how the content is stored. A type for
                        // which ResourceType.Parse returns null is skipped by ?.; the manifest
                        // itself is saved last, below. A failed download is only logged, and
                        // leaves the remote manifest unsaved, so the next start requests again.
                        var resourceType = ResourceType.Parse(resourceItem.type);
                        if (resourceItem.name != ConfigResourceName.ResourcesVersion.Name())
                            resourceType?.Save(resourceItem.name, resourceItemContent);
                        if (--downloadingCount == 0)
                            SaveNetworkResourceVersion();
                    }, (httpCode, errMsg) =>
                    {
                        Debug.LogErrorFormat("download {0} fail, errMsg={1}", resourceItem.remotePath, errMsg);
                    }));
            }
        }
        
        private static void SaveNetworkResourceVersion()
        {
            if (downloadingCount > 0)
                return;
            Debug.LogFormat("SaveOrUpdateUpdateResourceVersion");
            // 一定要放在最后，表示更新流程执行成功
            ResourceType.Config.Save(ConfigResourceName.ResourcesVersion.Name(), JsonUtil.SerializeToString(networkResource));
        }
    }
}
