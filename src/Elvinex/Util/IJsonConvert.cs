/*
 * Internal JSON contract: deserialize a string into T, serialize a T to a string, and set a value
 * by type and key.
 */
using System;

namespace Elvinex.Util
{
    internal interface IJsonConvert
    {
        T DeserializeFromString<T>(string content);

        string SerializeToString<T>(T t);

        void SetValue(Type type, string key, object value);
    }
}
