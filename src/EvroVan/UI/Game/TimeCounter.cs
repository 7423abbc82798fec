/*
 * Counts down whole seconds from startCount, updating a text and either a radial fill or a
 * punch-scale effect on each tick. StartCounter resets the state and schedules counterTick every
 * second, starting one second later. The tick that takes the count below zero calls the completion
 * handler and then destroys the counter's object. Example: a start of 10 shows 10, then 9 down to
 * 0 at ten seconds, and completes at eleven.
 */
using DG.Tweening;
using Elvinex.UI;
using UnityEngine;
using UnityEngine.UI;

namespace EvroVan.UI.Game
{
    public class TimeCounter : MonoBehaviour
    {
        public bool autoStart;
        public Image circleImage;
        private TweenCallback completeHandler;
        public Text counterText;
        private int currentCount;
        public int startCount;
        public TimeCounterAnimationType type;

        private void Start()
        {
            if (autoStart)
            {
                // Starts without a completion handler, so only the object's destruction marks the
                // end.
                StartCounter(startCount);
            }
        }

        public void StartCounter(int startCount, TweenCallback complete = null, TimeCounterAnimationType type = TimeCounterAnimationType.Clock)
        {
            this.startCount = startCount;
            this.type = type;
            currentCount = startCount;
            circleImage.fillAmount = 1;
            counterText.text = startCount.ToString();
            completeHandler = complete;
            circleImage.gameObject.SetActive(true);
            // Cancels any earlier schedule so a restart does not run two ticks per second.
            CancelInvoke("counterTick");
            InvokeRepeating("counterTick", 1, 1);
        }

        public void StopCounter()
        {
            CancelInvoke("counterTick");
        }

        private void updateCount()
        {
            counterText.text = currentCount.ToString();
            if (type == TimeCounterAnimationType.Clock)
            {
                // The fill is the fraction left; with a start of 10, a count of 9 tweens the fill
                // to 0.9 over 0.3 seconds.
                circleImage.DOFillAmount(currentCount / (float)startCount, 0.3f);
            }
            else
            {
                counterText.transform.DOPunchScale(Vector3.one * 0.4f, 0.5f, 1);
            }
        }

        private void counterTick()
        {
            currentCount--;
            // The count 0 is shown for a full second before this branch is reached.
            if (currentCount < 0)
            {
                CancelInvoke("counterTick");
                if (completeHandler != null)
                {
                    completeHandler();
                }

                remove();
            }
            else
            {
                updateCount();
            }
        }

        /// <summary>
        /// Stops the ticks before destroying the object, so no tick fires during the optional
        /// half-second fade.
        /// </summary>
        public void remove(bool isPlayFade = false)
        {
            CancelInvoke("counterTick");
            if (!isPlayFade)
                Destroy(gameObject);
            else
            {
                UIUtils.FadeAll(transform, 0, 0.5f, () => { Destroy(gameObject); });
            }
        }
    }
}
