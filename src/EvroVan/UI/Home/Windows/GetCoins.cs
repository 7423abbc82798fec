/*
 * Shows a popup that offers coins for a rewarded ad, mirroring the reward and watch count that the
 * scene's HomeRewardButton already displays. Start stops early if there is no HomeRewardButton;
 * otherwise it wires the coin particles, caches services and copies that button's texts once per
 * second. Watch counts come from the static HomeRewardButton.coinRef, and a successful ad is
 * queued onto the main thread, credits coins through the coin service and, 0.15 seconds later,
 * flies 16 coin particles to the Home coin icon. Each ad result and each click is logged as an
 * analytics event.
 */
using System.Linq;

using DG.Tweening;
using Elvinex.UI;
using Elvinex.Util;
using EvroVan.AdSDK;
using EvroVan.AdSDK.Common;
using static EvroVan.Common.Constant;
using EvroVan.Manager;
using EvroVan.Manager.Audio;
using EvroVan.Service;
using EvroVan.ThirdPart;
using UnityEngine;
using UnityEngine.UI;

namespace EvroVan.UI.Home.Windows
{
    public class GetCoins : WindowBase
    {
        private static ICoinService coinService;
        private static IUserService userService;
        
        private HomeRewardButton homeRewardButton;

        public GameObject startCoin;
        public Text coinText;
        public Text rewardText;
        public Text timesText;
        public ParticleFlyToTarget coinParticle;
        public Text TitleText;
        public Text ContentText; 
        // Start is called before the first frame update
        void Start()
        {
            TitleText.text = Facade.LanguageService.GetBaseShowName("GetCoins");
            ContentText.text = Facade.LanguageService.GetBaseShowName("GetCoinsForFreeByWatchAds");
            homeRewardButton = FindObjectOfType<HomeRewardButton>();
            // Without a HomeRewardButton the window stops here: the particle listeners and
            // services are not set, and it is neither animated in nor refreshed.
            if (homeRewardButton == null) return;
            coinParticle.OnParticleFlyComplete.AddListener(() =>
            {
            });
            coinParticle.OnParticleEnter.AddListener(() =>
            {
                Home home = FindObjectOfType<Home>();
                home.coinIcon.transform.DOKill(true);
                home.coinIcon.transform.DOPunchScale(Vector3.one * 0.5f, 0.15f);
            });
            coinService = Facade.CoinService;
            userService = Facade.UserService;
            TransIn();
            // Runs at once and then every second by method name, so the texts follow the button's
            // own updates.
            InvokeRepeating("UpdateView", 0, 1);
            
        }

        private void UpdateView()
        {
            // Copies the strings the HomeRewardButton last rendered rather than working out values
            // here.
            rewardText.text = homeRewardButton.reward.text;
            coinText.text = userService.Get().coin.ToString();
            timesText.text = homeRewardButton.canWatchCount.text;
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

        public void AdVideoBtnClick(Button btn)
        {
            // No watches left: the shared record is re-read from the coin service and no ad is
            // shown for this click.
            if(HomeRewardButton.coinRef.ownedWatchAdCount<= 0)
            {
                HomeRewardButton.coinRef = coinService.Get();
                return;
            }
            
            AdSDKManager.Instance.ShowRewarded(result =>
            {
                Debug.Log("ad result" + result);
                if (result == AdShowResult.Show)
                { 
                    Debug.Log("广告正在观看");
                    AnalyticsManager.Instance.LogSelectContentEvent($"gg_pop_get_coin_show", "ad");
                }

                if (result == AdShowResult.Success)
                {
                    Debug.Log("广告观看完毕");
                    UnityMainThreadDispatcher.Instance().Enqueue(AfterVideoBtnClickProcess);
                    AnalyticsManager.Instance.LogSelectContentEvent($"gg_pop_get_coin_success", "ad");
                }

                if (result == AdShowResult.Failed)
                {
                    Debug.Log("广告展示失败");
                    AnalyticsManager.Instance.LogSelectContentEvent($"gg_pop_get_coin_fail", "ad");
                }

                if (result == AdShowResult.Skip)
                {
                    Debug.Log("跳过了广告");
                    AnalyticsManager.Instance.LogSelectContentEvent($"gg_pop_get_coin_skip", "ad");
                }
            });
            // Logged once the ad request is made, for every click that had watches left.
            AnalyticsManager.Instance.LogSelectContentEvent($"common_pop_click_get_icon", "button");
        }
        
        // 广告按钮统一处理方法
        public void AfterVideoBtnClickProcess()
        {
            coinService.AddWatchAdReward();
            Invoke("CoinsFly", 0.15f);
        }
        
        private void CoinsFly()
        {
            Home home = FindObjectOfType<Home>();
            coinParticle.burst(16, startCoin.transform.parent.position, home.coinIcon.transform.position);

            EffectAudioManager.playSound( EffectSound.GameOverGetCoinByAd, 1f );
            
            // Read after the service has added the reward, so Home gets the new coin total.
            Home.lastCoinCount = userService.Get().coin;
        }
    }
}
