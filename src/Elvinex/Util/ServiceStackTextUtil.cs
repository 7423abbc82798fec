/*
 * IJsonConvert backed by ServiceStack.Text and exposed as one internal instance. Serialize and
 * deserialize pass straight through to ServiceStack. SetValue finds a public property by name and
 * converts a value of any type to int, float, string, or a JSON-parsed array of those before
 * assigning it.
 */
using System;
using System.Reflection;
using ServiceStack.Text;
using UnityEngine;
using JsonSerializer = ServiceStack.Text.JsonSerializer;

namespace Elvinex.Util
{
    internal class ServiceStackTextUtil : IJsonConvert
    {
        internal static readonly ServiceStackTextUtil Instance = new ServiceStackTextUtil();

        private ServiceStackTextUtil()
        {
        }

        public string SerializeToString<T>(T t)
        {
            return JsonSerializer.SerializeToString(t);
        }

        public T DeserializeFromString<T>(string content)
        {
            return JsonSerializer.DeserializeFromString<T>(content);
        }

        public void SetValue(Type type, string key, object value)
        {
            var propertyInfo = type.GetProperty(key);
            if (propertyInfo == null)
            {
                return;
            }

            // The value is passed on as object, not cast to string, so numeric values as well as
            // strings can be converted.
            propertyInfo.SetValue(propertyInfo, RealTypeObject(propertyInfo, value));
        }

        private static object RealTypeObject(PropertyInfo propertyInfo, object value)
        {
            object ret = null;
            var jsonUtil = ServiceStackTextUtil.Instance;
            switch (propertyInfo.PropertyType.ToString())
            {
                case "System.Int32":
                    // Convert.ChangeType parses strings with the current culture, so "1.5" and
                    // "1,5" can differ by locale; a null value throws for int and float.
                    ret = Convert.ChangeType(value, propertyInfo.PropertyType);
                    break;
                case "System.Int32[]":
                    // Array cases turn the value into text and parse it as JSON, for example
                    // "[1,2]".
                    ret = jsonUtil.DeserializeFromString<int[]>(value.ToString());
                    break;
                case "System.Single":
                    ret = Convert.ChangeType(value, propertyInfo.PropertyType);
                    break;
                case "System.Single[]":
                    ret = jsonUtil.DeserializeFromString<float[]>(value.ToString());
                    break;
                case "System.String":
                    ret = Convert.ChangeType(value, propertyInfo.PropertyType);
                    break;
                case "System.String[]":
                    ret = jsonUtil.DeserializeFromString<string[]>(value.ToString());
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
