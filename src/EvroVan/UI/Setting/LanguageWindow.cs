/*
 * Language settings window. Its title is localized at start and again each time OnLanguageChanged
 * fires. CloseWindow runs the exit transition and then Remove, which drops that listener before
 * destroying the window.
 */
using Elvinex.UI;
using static EvroVan.Common.Constant;
using EvroVan.Manager;
using UnityEngine;
using UnityEngine.UI;

namespace EvroVan.UI.Setting
{
    public class LanguageWindow : WindowBase
    {
        public Text Title;

        private void Start()
        {
            LanguageText();
            GameEvent.OnLanguageChanged.AddListener(LanguageText);
            TransIn();
        }

        private void LanguageText()
        {
            Title.text = Facade.LanguageService.GetBaseShowName("Language");
        }

        public void CloseWindow()
        {
            TransOut(Remove);
        }

        public override void Remove()
        {
            // Removing the listener first keeps the event from calling LanguageText on a destroyed
            // window.
            GameEvent.OnLanguageChanged.RemoveListener(LanguageText);
            // This window passes false here, where the other windows in these files pass true.
            OnWindowRemove.Invoke(this, false);
            Destroy(gameObject);
        }
    }
}
