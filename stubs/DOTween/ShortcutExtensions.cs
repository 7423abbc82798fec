// Stand-in for DOTween's shortcut extensions (DG.Tweening.ShortcutExtensions): the DO… calls the game makes on Unity objects.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static Tweener Make(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration) =>
            new Tweener { target = target, getter = get, setter = set, end = end, duration = duration };

        static Tweener MakeF(object target, Func<float> get, Action<float> set, float end, float duration) =>
            Make(target, () => new Vector3(get(), 0, 0), v => set(v.x), new Vector3(end, 0, 0), duration);

        static float Wrap(float d) => ((d % 360) + 540) % 360 - 180;

        static Tweener Rotate(Transform t, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration, RotateMode mode)
        {
            var tw = Make(t, get, set, end, duration);
            if (mode == RotateMode.Fast)
                tw.curve = (a, b, x) => a + new Vector3(Wrap(b.x - a.x), Wrap(b.y - a.y), Wrap(b.z - a.z)) * x;
            else if (mode == RotateMode.LocalAxisAdd)
                tw.curve = (a, b, x) => a + b * x;
            return tw;
        }

        // Random offsets scaled by strength, one per vibration, fading out; ends back at the start value.
        static Tweener Shake(Transform t, Func<Vector3> get, Action<Vector3> set, Vector3 strength, float duration, int vibrato, bool fadeOut)
        {
            var rnd = new System.Random();
            int n = Math.Max(vibrato, 1);
            var dirs = new Vector3[n];
            for (int i = 0; i < n; i++)
                dirs[i] = new Vector3((float)rnd.NextDouble() * 2 - 1, (float)rnd.NextDouble() * 2 - 1, (float)rnd.NextDouble() * 2 - 1);
            var tw = Make(t, get, set, strength, duration);
            tw.curve = (a, b, x) => x >= 1 ? a
                : a + Vector3.Scale(dirs[Math.Min(n - 1, Math.Max(0, (int)(x * n)))], b) * (fadeOut ? 1 - x : 1);
            return tw;
        }

        /// <summary>
        /// The snapping argument is ignored here and in every other move and anchor tween of this
        /// stub, so values are never rounded; DOTween rounds them to whole numbers when snapping is
        /// true.
        /// </summary>
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) =>
            Make(t, () => t.position, v => t.position = v, endValue, duration);

        public static Tweener DOMoveY(this Transform t, float endValue, float duration, bool snapping = false) =>
            MakeF(t, () => t.position.y, y => { var p = t.position; p.y = y; t.position = p; }, endValue, duration);

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) =>
            Make(t, () => t.localPosition, v => t.localPosition = v, endValue, duration);

        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false) =>
            MakeF(t, () => t.localPosition.y, y => { var p = t.localPosition; p.y = y; t.localPosition = p; }, endValue, duration);

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) =>
            Make(t, () => t.localScale, v => t.localScale = v, endValue, duration);

        public static Tweener DOScale(this Transform t, float endValue, float duration) =>
            t.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScaleX(this Transform t, float endValue, float duration) =>
            MakeF(t, () => t.localScale.x, x => { var s = t.localScale; s.x = x; t.localScale = s; }, endValue, duration);

        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Rotate(t, () => t.eulerAngles, v => t.eulerAngles = v, endValue, duration, mode);

        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Rotate(t, () => t.localEulerAngles, v => t.localEulerAngles = v, endValue, duration, mode);

        /// <summary>
        /// The elasticity argument is ignored in this stub; DOTween uses it to set how far the
        /// punch swings back past the start value.
        /// </summary>
        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            var tw = Make(t, () => t.localScale, v => t.localScale = v, punch, duration);
            tw.curve = (a, b, x) => a + b * ((float)Math.Sin(x * Math.PI * (vibrato + 1)) * (1 - x));
            return tw;
        }

        /// <summary>
        /// The randomness argument is ignored in this stub, which picks fully random directions;
        /// DOTween uses it to bound how much each shake's direction may vary.
        /// </summary>
        public static Tweener DOShakePosition(this Transform t, float duration, float strength = 1, int vibrato = 10,
            float randomness = 90, bool snapping = false, bool fadeOut = true) =>
            t.DOShakePosition(duration, new Vector3(strength, strength, 0), vibrato, randomness, snapping, fadeOut);

        public static Tweener DOShakePosition(this Transform t, float duration, Vector3 strength, int vibrato = 10,
            float randomness = 90, bool snapping = false, bool fadeOut = true) =>
            Shake(t, () => t.position, v => t.position = v, strength, duration, vibrato, fadeOut);

        public static Tweener DOShakeRotation(this Transform t, float duration, Vector3 strength, int vibrato = 10,
            float randomness = 90, bool fadeOut = true) =>
            Shake(t, () => t.localEulerAngles, v => t.localEulerAngles = v, strength, duration, vibrato, fadeOut);

        /// <summary>
        /// Returns a single Tweener in this stub, whereas DOTween's DOLocalJump returns a Sequence;
        /// snapping is ignored.
        /// </summary>
        public static Tweener DOLocalJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            var tw = Make(t, () => t.localPosition, v => t.localPosition = v, endValue, duration);
            tw.curve = (a, b, x) => a + (b - a) * x + new Vector3(0, jumpPower * Math.Abs((float)Math.Sin(Math.PI * numJumps * x)), 0);
            return tw;
        }

        public static Tweener DOBlendableLocalMoveBy(this Transform t, Vector3 byValue, float duration, bool snapping = false)
        {
            var last = Vector3.zero;
            return Make(t, () => Vector3.zero, v => { t.localPosition += v - last; last = v; }, byValue, duration);
        }

        /// <summary>
        /// The mode argument is ignored in this stub, which always adds the offset to the Euler
        /// angles linearly; DOTween applies it.
        /// </summary>
        public static Tweener DOBlendableRotateBy(this Transform t, Vector3 byValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            var last = Vector3.zero;
            return Make(t, () => Vector3.zero, v => { t.eulerAngles += v - last; last = v; }, byValue, duration);
        }

        public static Tweener DOAnchorPos(this RectTransform t, Vector2 endValue, float duration, bool snapping = false) =>
            Make(t, () => t.anchoredPosition, v => t.anchoredPosition = v, endValue, duration);

        public static Tweener DOAnchorPosX(this RectTransform t, float endValue, float duration, bool snapping = false) =>
            MakeF(t, () => t.anchoredPosition.x, x => { var p = t.anchoredPosition; p.x = x; t.anchoredPosition = p; }, endValue, duration);

        public static Tweener DOAnchorPosY(this RectTransform t, float endValue, float duration, bool snapping = false) =>
            MakeF(t, () => t.anchoredPosition.y, y => { var p = t.anchoredPosition; p.y = y; t.anchoredPosition = p; }, endValue, duration);

        public static Tweener DOFade(this Graphic g, float endValue, float duration) =>
            MakeF(g, () => g.color.a, a => { var c = g.color; c.a = a; g.color = c; }, endValue, duration);

        public static Tweener DOFade(this SpriteRenderer r, float endValue, float duration) =>
            MakeF(r, () => r.color.a, a => { var c = r.color; c.a = a; r.color = c; }, endValue, duration);

        public static Tweener DOFillAmount(this Image i, float endValue, float duration) =>
            MakeF(i, () => i.fillAmount, f => i.fillAmount = f, endValue, duration);

        // Kills the tweens made on this object (complete: jump them to their end first).
        public static int DOKill(this Component target, bool complete = false) => DOTween.KillTarget(target, complete);
    }
}
