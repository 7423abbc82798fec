/*
 * Small text tip made by WindowManager.ShowTip from its tip template: it shows the text and
 * removes itself once its time is up, leaving the blur of any window below it as it is.
 */
using Elvinex.UI;
using UnityEngine.UI;

namespace EvroVan.UI.Controller
{
    public class Tip : WindowBase
    {
        public Text tipText;

        public void Show(string text, float autoHideTime)
        {
            tipText.text = text;
            Invoke("Hide", autoHideTime);
        }

        private void Hide()
        {
            OnWindowRemove.Invoke(this, false);
            Destroy(gameObject);
        }
    }
}
