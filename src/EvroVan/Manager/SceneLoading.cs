/*
 * Shows a loading screen through an Animator and runs a one-shot callback when the close or open
 * animation reports completion. close and open play their animation state and store the callback.
 * CloseComplete and OpenComplete call and clear it, and OpenComplete also deactivates the object.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace EvroVan.Manager
{
    public class SceneLoading : MonoBehaviour
    {
        public Animator animator;
        public Image loadingTip;
        public Text titleText;

        private TweenCallback closeCallBack;
        private TweenCallback openCallBack;

        private void Awake()
        {
        }

        public void showLoading(string text = null, TweenCallback complete = null)
        {
        }

        public void hideLoading(TweenCallback complete = null)
        {
        }

        public void CloseComplete()
        {
            if (closeCallBack != null)
                closeCallBack();
            // Cleared after the call, so a later completion without a new close does not run the
            // callback again.
            closeCallBack = null;
        }

        public void OpenComplete()
        {
            if (openCallBack != null)
                openCallBack();
            openCallBack = null;
            gameObject.SetActive(false);
        }

        public void close(TweenCallback complete = null)
        {
            animator.Play("inAnimation");
            closeCallBack = complete;
        }

        private void open(TweenCallback complete = null)
        {
            animator.Play("outAnimation");
            openCallBack = complete;
        }
    }
}
