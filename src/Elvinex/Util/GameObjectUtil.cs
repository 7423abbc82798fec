/*
 * Scene helpers. GetInstanceOrCreate returns an existing loaded component of type T. If there is
 * none, it builds a GameObject named after T, adds T to it and keeps that object across scene
 * loads. DelayDo is a coroutine body that waits a given time and then runs a callback.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace Elvinex.Util
{
    public static class GameObjectUtil
    {
        public static T GetInstanceOrCreate<T>() where T : Component
        {
            // c# reflection
            var name = typeof(T).Name;
            // FindObjectOfType only finds active objects, so an inactive T leads to a second one
            // being created.
            var ret = Object.FindObjectOfType(typeof(T)) as T;
            if (ret != null)
            {
                Debug.LogFormat("find exist {0}!", name);
                return ret;
            }

            Debug.LogFormat("creating GameObject of {0}", name);
            var go = new GameObject(name);
            ret = go.AddComponent<T>();
            if (ret == null)
            {
                Debug.LogErrorFormat("GameObject.AddComponent<{0}> fail", name);
                return ret;
            }
            Debug.LogFormat("create {0} success", name);

            // 这是 global 的 GameObj，不希望随着 Scene 的切换被销毁
            Object.DontDestroyOnLoad(ret);

            return ret;
        }

        /// <summary>
        /// Runs only when passed to StartCoroutine; the wait uses scaled game time, and a null
        /// callback is skipped.
        /// </summary>
        public static IEnumerator DelayDo(UnityAction complete, float delayTime)
        {
            yield return new WaitForSeconds(delayTime);
            complete?.Invoke();
        }
    }
}
