/*
 * Extension helpers for UGUI alpha and position. FadeAll sets or tweens the alpha of every Image
 * and Text under a transform, the colour helpers replace only the alpha channel, and
 * GetXOffsetVec3 builds a shifted local position. FadeAll applies colours at once when duration is
 * zero and otherwise starts one DOFade per component.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Elvinex.UI
{
    public static class UIUtils
    {
        /// <summary>
        /// 単純に自分のgameObjectのものを
        /// </summary>
        /// <param name="transform">対象のTransform</param>
        /// <param name="endValue">0から1の値</param>
        /// <param name="duration">演出の秒数</param>
        /// <param name="complete">終了時のコールバック</param>
        public static Tweener FadeAll(this Transform transform, float endValue, float duration, TweenCallback complete = null)
        {
            Tweener t = null;

            // A duration of exactly zero skips tweening, so colours change at once and complete
            // runs synchronously before the method returns null.
            if (duration == 0)
            {
                foreach (var image in transform.GetComponentsInChildren<Image>())
                {
                    image.color = getTransparentColor(image.color, endValue);
                }

                foreach (var text in transform.GetComponentsInChildren<Text>())
                {
                    text.color = getTransparentColor(text.color, endValue);
                }

                var img = transform.GetComponent<Image>();
                if (img != null)
                {
                    img.color = getTransparentColor(img.color, endValue);
                }

                var txt = transform.GetComponent<Text>();
                if (txt != null)
                {
                    txt.color = getTransparentColor(txt.color, endValue);
                }

                complete?.Invoke();
            }
            else
            {
                foreach (var image in transform.GetComponentsInChildren<Image>())
                {
                    // Each loop overwrites t, so t ends up holding the last tween started.
                    t = image.DOFade(endValue, duration);
                }

                foreach (var text in transform.GetComponentsInChildren<Text>())
                {
                    t = text.DOFade(endValue, duration);
                }

                var img = transform.GetComponent<Image>();
                if (img != null)
                {
                    t = img.DOFade(endValue, duration);
                }

                var txt = transform.GetComponent<Text>();
                if (txt != null)
                {
                    t = txt.DOFade(endValue, duration);
                }

                // complete is attached only to that last tween, and every fade shares the same
                // duration, so it fires when the fades end together. With no Image or Text found,
                // complete never runs.
                if (t != null && complete != null)
                {
                    t.OnComplete(complete);
                }
            }

            return t;
        }

        /// <summary>
        /// 指定したColorを透明(デフォルト)にして返す(0から1の値)
        /// </summary>
        /// <param name="color">対象のColor</param>
        /// <param name="alpha">透過度 0から1の値 </param>
        public static Color getTransparentColor(this Color color, float alpha = 0)
        {
            // Color is a struct, so only the local copy changes, and callers must use the returned
            // value.
            color.a = alpha;
            return color;
        }

        public static void setImgOpacity(this Image img, float opaticy)
        {
            Color imageColor = img.color;
            imageColor.a = opaticy;
            img.color = imageColor;
        }
        
        /// <summary>
        /// Example: localPosition (1, 2, 0) with deviation 0.5 returns (1.5, 2, 0), and the
        /// transform itself is not moved.
        /// </summary>
        public static Vector3 GetXOffsetVec3(Transform target,float deviation)
        {
            Vector3 vec3 = target.localPosition;
            vec3.x += deviation;
            return vec3;
        }
    }
}
