/*
 * Serializable descriptor for a versioned resource: name, type and remote path, as public fields
 * hidden from the Unity Inspector.
 */
using System;
using UnityEngine;

namespace EvroVan.Model.Resource
{
    [Serializable]
    public class ResourceItem
    {
        [HideInInspector]
        public string name;
        [HideInInspector]
        public string type;
        [HideInInspector]
        public long version;
        [HideInInspector]
        public string remotePath;
    }
}
