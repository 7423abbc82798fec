/*
 * Daily task window. Start sets the title from the language service's "Tips" entry and calls
 * TransIn. CloseWindow hands Remove to TransOut as its callback, so the window is reported to the
 * base class and destroyed only when that callback runs.
 */
using DG.Tweening;
using Elvinex.UI;
using static EvroVan.Common.Constant;
using UnityEngine;
using UnityEngine.UI;

namespace EvroVan.UI.Task
{

    public class TaskWindow : WindowBase
    {
        public Text DailyQuestsText;

        void Start()
        {
            LanguageText();
            TransIn();
        }

        private void LanguageText()
        {
            DailyQuestsText.text = Facade.LanguageService.GetBaseShowName("Tips");
        }

        public void CloseWindow()
        {
            TransOut(Remove);
        }

        public override void Remove()
        {
            OnWindowRemove.Invoke(this, true);
            Destroy(gameObject);
        }
    }
}
