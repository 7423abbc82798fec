/*
 * Saves and loads service data as JSON files named after a key under the "service" directory,
 * through FileManager and JsonUtil. Get falls back to LocalStorageUtil when no file data is
 * returned, and it also adds the time spent converting to a shared counter. Save and Get must use
 * the same key, for example "UserAchievement", which maps to service/UserAchievement.json.
 */
using System;
using Elvinex.Util;
using EvroVan.Manager;
using UnityEngine;

namespace EvroVan.Service.Common
{
    public static class ServiceDataUtil
    {
        private const string DATA_DIRECTORY = "service";
        /// <summary>
        /// The counter accumulates the value returned by each Get call's LogTimeUtil.Log and is
        /// never reset in this class.
        /// </summary>
        public static long jsonConvertTotalMillisecond = 0;
        
        public static void Save(string key, object data)
        {
            FileManager.WriteFile(GetDataPath(key), JsonUtil.SerializeToString(data));
        }

        public static T Get<T>(string key)
        {
            var logUtil = new LogTimeUtil(nameof(ServiceDataUtil), 20);

            string fileData = FileManager.ReadFile(GetDataPath(key));
            try
            {
                // A parse failure is caught below and turns into default(T), which is null for
                // reference types, so callers can recover with ??.
                T result = fileData != null ? JsonUtil.DeserializeFromString<T>(fileData) : LocalStorageUtil.Get<T>(key);
                jsonConvertTotalMillisecond += logUtil.Log("JsonConvert");
                return result;
            }
            catch (Exception e)
            {
                Debug.LogError($"ServiceDataUtil Get error:{e.Message}");
            }
            return default(T);
        }
        
        public static void DelAll()
        {
            // This removes every key's file at once, whereas Del removes a single one.
            FileManager.DeleteDir(DATA_DIRECTORY);
        }
        
        public static void Del(string key)
        {
            FileManager.DeleteFile(GetDataPath(key));
        }
        
        private static string GetDataPath(string key)
        {
            // Path.Combine uses the platform's separator, giving "service/key.json" or
            // "service\key.json".
            return System.IO.Path.Combine(DATA_DIRECTORY, $"{key}.json");
        }
    }
}
