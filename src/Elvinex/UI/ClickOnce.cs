/*
 * Disables the attached Button as soon as it is clicked, so repeat taps are ignored. It re-enables
 * the button after disableTime seconds unless once is set, in which case the button stays
 * disabled.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Elvinex.UI
{
    public class ClickOnce : MonoBehaviour
    {
        public Button button;
        public bool once = false;
        public float disableTime = 1f;
        void Awake()
        {
            // Whatever was assigned to button is replaced here by the Button on the same
            // GameObject.
            button = GetComponent<Button>();
            if (button != null)
            {
                button.onClick.AddListener(() =>
                {
                    button.enabled = false;
                    if (!once)
                    {
                        Invoke("reset", disableTime);
                    }
                });
            }
        }

        void reset()
        {
            button.enabled = true;
        }

        void OnDestroy()
        {
            // Cancels a pending re-enable, so it does not run on a destroyed component.
            CancelInvoke("reset");
        }
    }
}
