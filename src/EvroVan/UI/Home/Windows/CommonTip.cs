/*
 * A tip window that shows a title and content; on Close it reports whether the background should
 * hide, then destroys itself.
 */
using DG.Tweening;
using Elvinex.UI;
using UnityEngine;
using UnityEngine.UI;

namespace EvroVan.UI.Home.Windows
{
    public class CommonTip : WindowBase
    {
        public Text titleText;
        public Text contentText;

        private bool needBgHide;

        public void UpdateData(string title, string content, bool hideBg = true)
        {
            titleText.text = title;
            contentText.text = content;
            // hideBg defaults to true, so the background hides on close unless a caller passes
            // false.
            needBgHide = hideBg;
        }

        public void Close()
        {
            OnWindowRemove.Invoke(this, needBgHide);
            Destroy(gameObject);
        }
    }
}
