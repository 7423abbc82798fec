/*
 * IJsonConvert backed by Newtonsoft.Json and exposed as one internal instance. Serialize and
 * deserialize pass straight through to Newtonsoft. SetValue looks up a public property by name on
 * the given type and converts a string value to that property's type before assigning it. The
 * supported types are int, float, string and one-dimensional arrays of each.
 */
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;

namespace Elvinex.Util
{
    internal class NewtonsoftUtil : IJsonConvert
    {
        internal static readonly NewtonsoftUtil Instance = new NewtonsoftUtil();

        private NewtonsoftUtil()
        {
        }

        public string SerializeToString<T>(T t)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(t);
        }

        public T DeserializeFromString<T>(string content)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(content);
        }

        public void SetValue(Type type, string key, object value)
        {
            // An unknown property name is ignored without logging.
            var propertyInfo = type.GetProperty(key);
            if (propertyInfo == null)
            {
                return;
            }

            // The value has to be a string; any other object makes the cast throw.
            propertyInfo.SetValue(propertyInfo, RealTypeObject(propertyInfo, (string) value));
        }

        private static object RealTypeObject(PropertyInfo propertyInfo, string value)
        {
            object ret = null;
            // Matches on the type's full name, for example int becomes System.Int32; array values
            // are parsed as JSON text such as [1,2].
            switch (propertyInfo.PropertyType.ToString())
            {
                case "System.Int32":
                    ret = int.Parse(value);
                    break;
                case "System.Int32[]":
                    ret = Instance.DeserializeFromString<int[]>(value);
                    break;
                case "System.Single":
                    // Invariant culture makes 1.5 parse the same on every device locale; the
                    // int.Parse above uses the current culture.
                    ret = float.Parse(value, CultureInfo.InvariantCulture);
                    break;
                case "System.Single[]":
                    ret = Instance.DeserializeFromString<float[]>(value);
                    break;
                case "System.String":
                    ret = value;
                    break;
                case "System.String[]":
                    ret = Instance.DeserializeFromString<string[]>(value);
                    break;
                default:
                    // Unsupported property types log an error and return null.
                    Debug.LogErrorFormat("Get Real Value ERROR:{0},{1},{2}", propertyInfo, propertyInfo.PropertyType, value.GetType());
                    break;
            }

            return ret;
        }
    }
}
