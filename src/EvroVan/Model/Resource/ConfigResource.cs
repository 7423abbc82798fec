/*
 * Generic serializable wrapper that pairs a version number with a data payload of type T.
 */
using System;
using Elvinex.Util;
using UnityEngine;

namespace EvroVan.Model.Resource
{
    [Serializable]
    public class ConfigResource<T>
    {

        [HideInInspector]
        public long version { get; set; }

        [HideInInspector]
        public T data { get; set; }

        /// <summary>
        /// Returns the whole wrapper, version included, serialized to a string by JsonUtil.
        /// </summary>
        public override string ToString()
        {
            return JsonUtil.SerializeToString(this);
        }
    }
}
