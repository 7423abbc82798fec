/*
 * Shows the energy popup: current against maximum energy, either a full panel or a countdown to
 * the next recovery, and a rewarded ad that restores energy. Start sets the localized texts,
 * caches the services and calls Init, which asks the life service to check recovery and then uses
 * Refresh to choose the full or not-full panel. When not full, the countdown is seeded from the
 * last recovery timestamp and CutDown runs every second; each time it reaches zero Refresh runs
 * again, and the timer is cancelled once energy is at the maximum. A successful ad adds energy on
 * the main thread and stops the timer if that fills it.
 */
using DG.Tweening;
using Elvinex.UI;
using Elvinex.Util;
using Newtonsoft.Json.Linq;
using static EvroVan.Common.Constant;
using EvroVan.Manager;
using EvroVan.Manager.Audio;
using EvroVan.Model;
using EvroVan.Service;
using EvroVan.ThirdPart;
using UnityEngine;
using UnityEngine.UI;

using EvroVan.AdSDK.Common;
using EvroVan.AdSDK;

namespace EvroVan.UI.Home.Windows
{
    public class GetPower : WindowBase
    {
        private static ILifeService lifeService;
        private static IUserService userService;
        
        public Text adAddNumber;
        private int countdownTime;
        public GameObject full;
        public Text heartText;
        public GameObject notFull;
        public Text time;
        public Text TitleText;

        public Text WaitText;
        public Text RestoreNowText;
        public Text GetEnergyText;
        public Text EnergiseRecoveredText;
        
        // Start is called before the first frame update
        void Start()
        {
            LanguageText();
            lifeService = Facade.LifeService;
            userService = Facade.UserService;
            Init();
            TransIn();
        }

        // 设置多语言文本
        private void LanguageText()
        {
            TitleText.text = Facade.LanguageService.GetBaseShowName("GetEnergy");
            WaitText.text = Facade.LanguageService.GetBaseShowName("Wait");
            RestoreNowText.text = Facade.LanguageService.GetBaseShowName("RestoreNow");
            GetEnergyText.text = Facade.LanguageService.GetBaseShowName("GetEnergy");
            EnergiseRecoveredText.text = Facade.LanguageService.GetBaseShowName("EnergiseRecovered");
        }

        public void Init()
        {
            // Runs before Refresh reads the user's life, so any change it makes to life or to the
            // last recovery timestamp shows up in this window.
            lifeService.CheckNeedLifeRecover();

            // At full energy Refresh has already shown the full panel, so no countdown starts.
            if (Refresh()) return;

            full.SetActive(false);
            notFull.SetActive(true);

            var pastTime = TimeUtil.GetTimeStampNow()  - lifeService.GetLastRecoverTimestamp();
            // Milliseconds left in the current cycle: with a 300000 ms cycle and 700000 ms since
            // the last recovery, 700000 % 300000 = 100000, so 200000 ms remain, 200 s after the
            // division below.
            int rt = (int)(GameConfig.EnergyRecoverTime - pastTime % GameConfig.EnergyRecoverTime);

            rt /= 1000;
            TransTime(rt);
            // Delay 0 means the first tick runs at once and already takes one second off the
            // seeded value.
            InvokeRepeating("CutDown", 0, 1);
        }

        private bool Refresh()
        {
            int life = userService.Get().life;
            int totalLife = GameConfig.MaxEnergy;
            // Every Refresh rewrites the ad reward and the life/max text, whether or not energy is
            // full.
            adAddNumber.text = string.Format("+{0}", GameConfig.WatchEnergyAdRecover);
            heartText.text = life + "/" + totalLife;
            if (life >= totalLife)
            {
                full.SetActive(true);
                notFull.SetActive(false);
                return true;
            }

            return false;
        }

        public void TransTime(int restTime)
        {
            countdownTime = restTime;
            // Only minutes and seconds: 200 s shows as 03:20, and 3700 s shows as 61:40.
            int m = restTime / 60;
            int s = restTime % 60;
            time.text = $"{m:D2}:{s:D2}";
        }

        public void CutDown()
        {
            countdownTime--;
            TransTime(countdownTime);
            if (countdownTime > 0) return;
            if (Refresh())
            {
                // CancelInvoke with no arguments stops every Invoke on this component; CutDown is
                // the only one this class starts.
                CancelInvoke();
            }
            else
            {
                // Not full yet: a new cycle starts, with the configured milliseconds converted to
                // seconds.
                countdownTime = GameConfig.EnergyRecoverTime / 1000;
            }
        }

        public void AdVideoBtnClick(Button btn)
        {
            AdSDKManager.Instance.ShowRewarded(result =>
            {
                Debug.Log("ad result" + result);
                if (result == AdShowResult.Show)
                {
                    Debug.Log("跳过了广告");
                    AnalyticsManager.Instance.LogSelectContentEvent($"gg_pop_get_energy_show", "ad");
                }

                if (result == AdShowResult.Success)
                {
                    Debug.Log("广告观看完毕");
                    UnityMainThreadDispatcher.Instance().Enqueue(AfterVideoBtnClickProcess);
                    AnalyticsManager.Instance.LogSelectContentEvent($"gg_pop_get_energy_success", "ad");
                }
                if (result == AdShowResult.Failed)
                {
                    Debug.Log("广告展示失败");
                    AnalyticsManager.Instance.LogSelectContentEvent($"gg_pop_get_energy_fail", "ad");
                }
                if (result == AdShowResult.Skip)
                {
                    Debug.Log("跳过了广告");
                    AnalyticsManager.Instance.LogSelectContentEvent($"gg_pop_get_energy_skip", "ad");
                }
            });
            AnalyticsManager.Instance.LogSelectContentEvent($"common_pop_click_get_energy", "button");
        }

        
        // 广告按钮统一处理方法
        public void AfterVideoBtnClickProcess()
        {
            lifeService.AddWatchAdLife();
            // If the ad reward filled energy, Refresh shows the full panel and the countdown
            // stops.
            if (Refresh()) CancelInvoke();
        }

        

        public void CloseWindow()
        {
            TransOut(Remove);   
        }

        public override void Remove()
        {
            // Stops CutDown before the window is reported removed and destroyed.
            CancelInvoke();
            OnWindowRemove.Invoke(this, true);
            Destroy(gameObject);
        }
    }
}
