/*
 * Reads typed configuration objects from JSON, either from files the game has written under a
 * local "Resources" directory or from text assets bundled with the build, and writes downloaded
 * files to that directory. The enum-based Load asks ResourceManager which copy has the higher
 * version. It falls back to the bundled copy when the local one is absent or yields null. Both
 * sources parse through JsonUtil and add their parse time to a shared running total.
 */
using System;
using System.IO;
using EvroVan.Enumeration.Resource;
using EvroVan.Enumeration.Resource.Type;
using EvroVan.Model.Resource;
using Elvinex.Util;
using UnityEngine;

namespace EvroVan.Manager.Resource
{
    public static class JsonManager
    {
        // 本地存储路径前缀
        private const string LOCAL_STORAGE_PATH_PREFIX = "Resources";

        /// <summary>
        /// Running sum of what LogTimeUtil.Log returns after each deserialization step, across
        /// every load from both sources; nothing here resets it.
        /// </summary>
        public static long jsonConvertTotalMillisecond = 0;

        public static T Load<T>(ConfigResourceName configResourceName) where T: class
        {
            var loadResourcePositionEnum = ResourceManager.GetLoadResourcePositionEnum(configResourceName);
            var path = configResourceName.GetLocalPath();

            var result = loadResourcePositionEnum switch
            {
                LoadResourcePositionEnum.LocalStorage => LoadFromLocalStorage<T>(path),
                LoadResourcePositionEnum.Package => LoadFromPackage<T>(path),
                _ => throw new ArgumentOutOfRangeException()
            };
            // A chosen local file that is missing or parses to null still yields the bundled copy,
            // so the caller only gets null when both fail.
            result ??= LoadFromPackage<T>(path);
            
            return result;
        }

        public static T Load<T>(string path) where T: class
        {
            return LoadFromPackage<T>(path);
        }

        /// <summary>
        /// 从本地文件里加载游戏配置
        /// </summary>
        /// <param name="path"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static T LoadFromLocalStorage<T>(string path) where T: class
        {
            LogTimeUtil logTimeUtil = new LogTimeUtil($"JsonManager.LoadFromLocalStorage.{path}", 20);

            var content = FileManager.ReadFile(GetLocalStorageFullPath(path));
            logTimeUtil.Log("ReadFile");

            // A null content, meaning nothing was read, gives null without parsing.
            T result = content == null ? null : JsonUtil.DeserializeFromString<T>(content);
            jsonConvertTotalMillisecond += logTimeUtil.Log("JsonConvert");

            Debug.LogFormat("Load {0} from LocalStorage, result NOT null:{1}", path, result != null);
            return result;
        }

        /// <summary>
        /// 保存到本地文件
        /// </summary>
        /// <param name="path">目录路径（如::data/config/resource）</param>
        /// <param name="content"></param>
        public static void SaveToLocalStorage(string path, string content)
        {
            FileManager.WriteFile(GetLocalStorageFullPath(path), content);
        }

        private static string GetLocalStorageFullPath(string path)
        {
            // Paths are relative to "Resources" under the process's current directory, e.g.
            // "data/config/a.json" becomes "Resources/data/config/a.json".
            var fullPath = $"{LOCAL_STORAGE_PATH_PREFIX}/{path}";
            // Both sides are resolved with Path.GetFullPath and the base gets exactly one trailing
            // separator. So "../x.json" or a sibling folder such as "ResourcesOld" fails the
            // ordinal prefix test and throws, instead of reading or writing outside the directory.
            var basePath = Path.GetFullPath(LOCAL_STORAGE_PATH_PREFIX)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            if (!Path.GetFullPath(fullPath).StartsWith(basePath, StringComparison.Ordinal))
            {
                throw new ArgumentException($"path {path} is outside of {LOCAL_STORAGE_PATH_PREFIX}", nameof(path));
            }

            return fullPath;
        }

        /// <summary>
        /// 从包内文件加载游戏配置
        /// </summary>
        /// <param name="path"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static T LoadFromPackage<T>(string path) where T: class
        {
            LogTimeUtil logTimeUtil = new LogTimeUtil($"JsonManager.LoadFromPackage.{path}", 20);

            // Resources.Load takes the path without its extension; a missing asset gives null
            // through ?. and so a null result.
            var content = UnityEngine.Resources.Load <TextAsset>(DeleteFileExtension(path))?.text;
            logTimeUtil.Log("Resources.Load");

            T result = content == null ? null : JsonUtil.DeserializeFromString<T>(content);
            jsonConvertTotalMillisecond += logTimeUtil.Log("JsonCovert");
            Debug.LogFormat("Load {0} from Package, result NOT null:{1}", path, result != null);

            return result;
        }

        private static string DeleteFileExtension(string path)
        {
            // Only a dot after the first character counts, so "a.json" becomes "a" while ".json"
            // is returned unchanged.
            int extensionIndex = path.LastIndexOf(".", StringComparison.Ordinal);
            return extensionIndex > 0 ? path.Substring(0, extensionIndex) : path;
        }
    }
}
