/*
 * Plays a collect animation on a gift box and then destroys its game object: a quick punch of the
 * sprite, a move to a target point, then a fade and a shrink.
 */
using DG.Tweening;
using EvroVan.Manager;
using UnityEngine;

namespace EvroVan.Game
{
    public class GiftBox : MonoBehaviour
    {
        public int index;
        private Rect screenRect;
        private Vector3 speed;
        public SpriteRenderer sprite;

        public void flyToAndRemove(Vector3 pos)
        {
            DOTween.Sequence()
                .Append(sprite.transform.DOPunchScale(Vector3.one * 0.5f, 0.2f, 10))
                .Append(transform.DOMove(pos, 0.75f))
                .Append(sprite.DOFade(0, 0.2f))
                .Insert(0.95f, transform.DOScale(Vector3.zero, 0.2f))
                .OnComplete(() => { remove(); });
        }

        public void remove()
        {
            Destroy(gameObject);
        }
    }
}
