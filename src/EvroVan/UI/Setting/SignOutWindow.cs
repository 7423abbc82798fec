/*
 * Confirmation dialog for signing out. On confirm it finds the scene's Setting window, runs its
 * Logout and closes itself; cancel only closes. Labels are localized at Start and on language
 * changes until Remove unsubscribes.
 */
using EvroVan.Manager;
using EvroVan.Manager.Audio;
using DG.Tweening;
using Elvinex.UI;
using UnityEngine;
using UnityEngine.UI;
using static EvroVan.Common.Constant;
using EvroVan.Common.Event;
using EvroVan.ThirdPart;
using EvroVan.Manager.Http;
using EvroVan.Manager.Http.Result;
using Elvinex.Util;
using EvroVan.Auth;
using Newtonsoft.Json;
using EvroVan.Service.Common;

namespace EvroVan.UI.Setting
{
    public class SignOutWindow : WindowBase
    {

        public GameObject cancelBtn;
        public GameObject sureBtn;
        public Text tips;
        public Text logoutTips;
        public void SignOut()
        {
            // With no Setting window in the scene, the dialog stays open and nothing is logged
            // out.
            if (FindObjectOfType<Setting>() == null)
            {
                return;
            }
            FindObjectOfType<Setting>().Logout();
            CloseWindow();
            AnalyticsManager.Instance.LogSelectContentEvent("setting_logout", "button");
        }

        private void Start()
        {
            LanguageText();
            GameEvent.OnLanguageChanged.AddListener(LanguageText);
            TransIn(null);
        }

        private void LanguageText()
        {
            cancelBtn.GetComponentInChildren<Text>().text = Facade.LanguageService.GetBaseShowName("Cancel");
            sureBtn.GetComponentInChildren<Text>().text = Facade.LanguageService.GetBaseShowName("Sure");
            logoutTips.text = Facade.LanguageService.GetBaseShowName("LogoutTips");
            tips.text = Facade.LanguageService.GetBaseShowName("Tips");
        }

        public void CloseWindow()
        {
            EffectAudioManager.playSound(EffectSound.HomeClickCat);
            TransOut(Remove);
        }

        public override void Remove()
        {
            // Unsubscribes first because the language event outlives this window, then passes
            // false to the remove notification, unlike Setting.
            GameEvent.OnLanguageChanged.RemoveListener(LanguageText);
            OnWindowRemove.Invoke(this, false);
            Destroy(gameObject);
        }

    }
}
