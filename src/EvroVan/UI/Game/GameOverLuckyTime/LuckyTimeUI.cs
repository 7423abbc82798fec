/*
 * Shows the game-over lucky-time chest, which pays coins for watching a rewarded ad. Start
 * localizes the labels, resets CoinCount, wires the buttons, starts the star effect and shows the
 * configured reward amount. The watch button switches to a loading state and calls playAd. The ad
 * callback logs analytics for each result, restores the button on failure or skip, and on success
 * queues seeAdOnFinished on the main thread. seeAdOnFinished claims the reward, hides the buttons,
 * plays the chest-opening effects and closes the window 4s after the shake ends.
 */
using System;
using DG.Tweening;
using Elvinex.UI;
using EvroVan.AdSDK;
using EvroVan.AdSDK.Common;
using static EvroVan.Common.Constant;
using EvroVan.Manager;
using EvroVan.Manager.Audio;
using EvroVan.ThirdPart;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace EvroVan.UI.Game.GameOverLuckyTime
{
    public class LuckyTimeUI : WindowBase
    {
    public Image BombCycleLight;
    public Button CloseBtn;
    public Image CloseChest;
    /// <summary>
    /// Stays 0 until a successful ad, then holds the value returned by ObtainLuckyAdReward.
    /// </summary>
    [HideInInspector]public int CoinCount ;
    public ParticleSystem CoinParticle;
    public ParticleSystem FlashStar;
    public UnityEvent OnGameOverLuckyTimeDestroy;
    public Image OpenChest;
    public Text SeeAdCanGetCoinNumText;
    public Button SeeAdToOpenBtn;
    public Button SeeAdToOpenBtnLoading;
    public ParticleSystem StarBombFx;
    public Text LuckyTimeText;
    public Text SkipText;
    public Text GetNowText;
    public Text LoadingText;

    void Start ()
    {
            LanguageText();
        this.CoinCount = 0;
        this.bindEvent();
        this.playFlashStarAnimation();
        SeeAdCanGetCoinNumText.text = GameConfig.GameOverLuckyAdReward.ToString();
        EffectAudioManager.playSound(EffectSound.SongListUnlockCoinSong);
    }

        void LanguageText() {
            LuckyTimeText.text = Facade.LanguageService.GetBaseShowName("LuckyTime");
            SkipText.text = Facade.LanguageService.GetBaseShowName("Skip");
            GetNowText.text = Facade.LanguageService.GetBaseShowName("GetNow");
             LoadingText.text = Facade.LanguageService.GetBaseShowName("Loading");
            
    }

        void playFlashStarAnimation()
    {
        this.FlashStar.Play();
    }

        public void playAd()
    {
        this.FlashStar.Stop();
        // Show logs and returns early. Success, Failed and Skip are each checked on their own.
        // Analytics calls run directly in the callback, while UI work is queued on the main
        // thread.
        AdSDKManager.Instance.ShowRewarded(result =>
        {
            if (result == AdShowResult.Show)
            {
                Debug.Log("幸运时刻广告正在展示");
                AnalyticsManager.Instance.LogSelectContentEvent("gg_game_over_lucky_show",
                    "ad");
                return;
            }

            if (result == AdShowResult.Success)
            {
                UnityMainThreadDispatcher.Instance().Enqueue(() => { this.seeAdOnFinished(); });
                AnalyticsManager.Instance.LogSelectContentEvent(
                    "gg_game_over_lucky_success", "ad");
            }

            // Failed and Skip both put the watch button back and hide the loading button so the
            // player can try again.
            if (result == AdShowResult.Failed)
            {
                Debug.Log("广告加载失败");
                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    this.SeeAdToOpenBtn.gameObject.SetActive(true);
                    this.SeeAdToOpenBtnLoading.gameObject.SetActive(false);
                });
                AnalyticsManager.Instance.LogSelectContentEvent("gg_game_over_lucky_fail",
                    "ad");
            }

            if (result == AdShowResult.Skip)
            {
                Debug.Log("广告跳过");
                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    this.SeeAdToOpenBtn.gameObject.SetActive(true);
                    this.SeeAdToOpenBtnLoading.gameObject.SetActive(false);
                });
                AnalyticsManager.Instance.LogSelectContentEvent("gg_game_over_lucky_skip",
                    "ad");
            }
        });
    }

        void seeAdOnFinished()
    {
            Debug.Log("see ad finished");
            // The reward is claimed before any animation, and the close and watch buttons are
            // hidden so nothing can be tapped during the sequence.
            CoinCount = Facade.AdvertisementService.ObtainLuckyAdReward();
            CloseBtn.gameObject.SetActive(false);
            SeeAdToOpenBtn.gameObject.SetActive(false);
            CloseBtn.gameObject.SetActive(false);
            SeeAdToOpenBtnLoading.gameObject.SetActive(false);
            // The chest shakes for 2s with strength 20. Then it grows to 1.6 and fades out over
            // 1s, the open chest appears 0.3s in, and closePage is invoked by name 4s later.
            CloseChest.transform.DOShakePosition(2, new Vector3(20, 20, 20), 90, 90, false, true).OnComplete(
                    () =>
                    {
                        CloseChest.transform.DOScale(1.6f, 1f);
                        Invoke("showOpenChest", 0.3f);
                        StarBombFx.Play();

                        playSprayAnimation();
                        playBombCycleLightAnimation();

                        EffectAudioManager.playSound(EffectSound.GameOverGetCoinByAd);
                        FlashStar.Play();
                        CloseChest.DOFade(0, 1f).SetEase(Ease.InCubic).OnComplete(() => { });
                        Invoke("closePage", 4f);
                    });
    }

        void showOpenChest()
    {
        this.OpenChest.gameObject.SetActive(true);
    }

        void playSprayAnimation()
    {
        this.CoinParticle.Play();
    }

        void playBombCycleLightAnimation()
    {
        this.BombCycleLight.gameObject.SetActive(true);
        this.BombCycleLight.transform.localScale = new Vector3(0, 0, 0);
        // The ring grows from 0 to 3 while fading to 0 over 1s. With InCubic, most of the change
        // happens near the end.
        this.BombCycleLight.transform.DOScale(3f, 1f)
                .SetEase(Ease.InCubic);
        this.BombCycleLight.DOFade(0, 1f)
                .SetEase(Ease.InCubic);
    }

        /// <summary>
        /// Reached from the close button and from the timed Invoke after a reward. Remove runs
        /// before the destroy event.
        /// </summary>
        public void closePage()
    {
        Remove();
        OnGameOverLuckyTimeDestroy.Invoke();

    
    }

        void bindEvent()
    {
        CloseBtn.onClick.AddListener(()=> {
            this.closePage();

        });

        SeeAdToOpenBtn.onClick.AddListener(()=> {
            // Swapping to the loading button before playAd stops repeated taps while the ad loads.
            SeeAdToOpenBtn.gameObject.SetActive(false);
            SeeAdToOpenBtnLoading.gameObject.SetActive(true);
            playAd();
            AnalyticsManager.Instance.LogSelectContentEvent("game_over_lucky_click_watch_ad", "button");
        });
    }

        
    }
}
