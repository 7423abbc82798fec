/*
 * Raises OnClose whenever this window's GameObject is destroyed, however it closed.
 */
using UnityEngine;
using UnityEngine.Events;

namespace EvroVan.UI.Achievement
{
    public class AlertWindowBase : MonoBehaviour
    {
        public UnityEvent OnClose = new UnityEvent();

        void OnDestroy()
        {
            OnClose.Invoke();
        }
    }
}
