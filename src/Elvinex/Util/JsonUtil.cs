/*
 * Wraps a single IJsonConvert backend, the Newtonsoft one, and guards the calls. Null or empty
 * input returns early. A serialize or deserialize exception is logged and turned into a default
 * result instead of being thrown.
 */
using UnityEngine;

namespace Elvinex.Util
{
    public static class JsonUtil
    {
        private static readonly IJsonConvert JsonConvert = NewtonsoftUtil.Instance;

        public static T DeserializeFromString<T>(string content)
        {
            try
            {
                // Null or empty content returns default(T) without calling the backend, for
                // example null for a Dictionary.
                return string.IsNullOrEmpty(content) ? default(T) : JsonConvert.DeserializeFromString<T>(content);
            }
            catch (System.Exception e)
            {
                Debug.LogErrorFormat("deserialize fail, content:[{0}], e:{1}", content, e.Message);
                return default(T);
            }
        }

        public static string SerializeToString<T>(T t)
        {
            try
            {
                // A null object gives null while a throwing serializer gives string.Empty, so
                // callers can see two different empty results.
                return t == null ? null : JsonConvert.SerializeToString(t);
            }
            catch (System.Exception e)
            {
                Debug.LogErrorFormat("deserialize fail, obj:[{0}], e:{1}", t, e.Message);
                return string.Empty;
            }
        }

        public static void SetValue(System.Type type, string key, object value)
        {
            // Not wrapped in try/catch: exceptions from the backend reach the caller.
            JsonConvert.SetValue(type, key, value);
        }
    }
}
