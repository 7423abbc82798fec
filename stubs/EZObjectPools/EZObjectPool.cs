// Stand-in for EZObjectPools' EZObjectPool: a pool of inactive clones of a template, handed out active at a given place.
using System.Collections.Generic;
using UnityEngine;

namespace EZObjectPools
{
    public class EZObjectPool : MonoBehaviour
    {
        public GameObject Template;
        public int PoolSize;
        public bool AutoResize;
        public List<GameObject> ObjectList = new List<GameObject>();

        public static EZObjectPool CreateObjectPool(GameObject template, string name, int size, bool autoResize,
            bool instantiateImmediate, bool shared)
        {
            var pool = new GameObject(name).AddComponent<EZObjectPool>();
            pool.Template = template;
            pool.PoolSize = size;
            pool.AutoResize = autoResize;
            if (instantiateImmediate)
                for (int i = 0; i < size; i++) pool.NewObject();
            return pool;
        }

        GameObject NewObject()
        {
            var g = Instantiate(Template, transform);
            g.SetActive(false);
            ObjectList.Add(g);
            return g;
        }

        public bool TryGetNextObject(Vector3 pos, Quaternion rot, out GameObject obj)
        {
            obj = ObjectList.Find(o => o != null && !o.activeSelf);
            if (obj == null && (AutoResize || ObjectList.Count < PoolSize)) obj = NewObject();
            if (obj == null) return false;
            obj.transform.position = pos;
            obj.transform.rotation = rot;
            obj.SetActive(true);
            return true;
        }

        public int ActiveObjectCount() => ObjectList.FindAll(o => o != null && o.activeSelf).Count;
    }
}
