/*
 * On each pointer press, plays a DOTween punch-scale bounce on this object's transform.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Elvinex.UI
{
    /// <summary>
    /// ボタンにつけて使用します
    /// </summary>
    public class ScaleButton:MonoBehaviour,IPointerDownHandler
    {
        public float scale = 0.2f;
        public float duration = 0.3f;
        
        public void OnPointerDown(PointerEventData eventData)
        {
            // Completing the previous tween first resets the scale before the new punch.
            transform.DOKill(true);
            transform.DOPunchScale(Vector3.one * scale, duration,1,1);
        }
    }
}
