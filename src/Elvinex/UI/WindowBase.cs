/*
 * Base for window components. Subclasses animate their appearance and disappearance with DOTween
 * scale tweens, and Remove notifies listeners through OnWindowRemove before destroying the
 * window's GameObject.
 */
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;

namespace Elvinex.UI
{

    public class WindowEvent : UnityEvent<WindowBase, bool> { }

    public class WindowBase : MonoBehaviour
    {
        public WindowEvent OnWindowRemove = new WindowEvent();

        /// <summary>
        /// ウィンドウの自身を消すときに使用します
        /// </summary>
        public virtual void Remove()
        {
            // Listeners receive the window and true before Destroy is called, so they can still
            // access it.
            OnWindowRemove?.Invoke(this, true);
            Destroy(gameObject);
        }

        /// <summary>
        /// ウィンドウをTweenで表示する
        /// </summary>
        /// <param name="complete">終了時のコールバック</param>
        protected void TransIn(TweenCallback complete = null)
        {
            // From() makes the tween start at zero scale and grow to the current scale.
            transform
            .DOScale(0.0f, 0.3f)
            .From()
            .SetEase(Ease.OutBack)
            .OnComplete(()=> {
                complete?.Invoke();
            });
        }

        protected void TransOut(TweenCallback complete = null)
        {
            transform
            .DOScale(0.0f, 0.25f)
            .SetEase(Ease.InBack)
            .OnComplete(() => {
                complete?.Invoke();
            });
        }
    }
}
