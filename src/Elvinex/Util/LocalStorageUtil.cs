/*
 * Stores values in PlayerPrefs as JSON strings and reads them back by deserializing. Set is marked
 * obsolete with a compile error, so only Get and the delete methods can be called.
 */
using UnityEngine;

namespace Elvinex.Util
{
    public static class LocalStorageUtil
    {
        [System.Obsolete("不要再使用 LocalStorageUtil 存储数据", true)]
        public static void Set(string key, object value)
        {
            PlayerPrefs.SetString(key, JsonUtil.SerializeToString(value));
        }

        public static T Get<T>(string key)
        {
            // A missing key gives an empty string, which JsonUtil turns into default(T).
            var json = PlayerPrefs.GetString(key);
            return JsonUtil.DeserializeFromString<T>(json);
        }

        public static void Del(string key)
        {
            PlayerPrefs.DeleteKey(key);
        }

        public static void DelAll()
        {
            PlayerPrefs.DeleteAll();
        }
    }
}
