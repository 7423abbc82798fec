/*
 * Holds lists of server addresses grouped by kind, loaded from the Server configuration by Init. A
 * lookup by ServerType returns the first address. It returns null when Init has not run, the kind
 * is absent or its list is empty.
 */
using System.Collections.Generic;
using EvroVan.Enumeration.Resource;
using EvroVan.Manager.Resource;
using UnityEngine;

namespace EvroVan.Manager
{
    public static class ServerConfig
    {
        private static Dictionary<string, List<string>> serverConfigList;

        /// <summary>
        /// A fixed set of instances behind a private constructor; Type() gives the key used in the
        /// configuration dictionary, such as "cdn".
        /// </summary>
        public class ServerType
        {
            public static readonly ServerType Cdn = new ServerType("cdn");
            public static readonly ServerType Http = new ServerType("http");
            public static readonly ServerType Socket = new ServerType("socket");
            // The address of the Facebook reachability check, so that a setting can point it at this machine.
            public static readonly ServerType Facebook = new ServerType("facebook");

            private readonly string type;

            private ServerType(string type)
            {
                this.type = type;
            }

            public string Type()
            {
                return type;
            }
        }

        public static void Init()
        {
            serverConfigList = JsonManager.Load<Dictionary<string, List<string>>>(ConfigResourceName.Server);
            Debug.LogFormat("svfCfg: {0}", serverConfigList);
        }

        public static string GetFirstServerUrl(ServerType serverType)
        {
            var serverUrlList = GetServerUrls(serverType);
            if (serverUrlList is null || serverUrlList.Count == 0)
            {
                return null;
            }

            // With ["a","b"] under "http", Http yields "a"; later entries are not used here.
            return serverUrlList[0];
        }

        private static List<string> GetServerUrls(ServerType serverType)
        {
            string type = serverType.Type();
            if (serverConfigList is null || !serverConfigList.ContainsKey(type) || serverConfigList[type].Count == 0)
            {
                // 为了避免逻辑处理时判断空、异常
                return new List<string>();
            }

            return serverConfigList[type];
        }
    }
}
