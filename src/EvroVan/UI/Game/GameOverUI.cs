/*
 * Runs the end-of-song results window. Awake hides every element and wires the video and share
 * buttons. Start then plays one timed sequence: song name, rolling score, stars one by one, coins,
 * the ad button and finally the back, replay and share buttons. updateData fills in the song,
 * score, stars and coins, and startAnimation reads totalScore and totalStarNum when Start runs, so
 * they must be set before then or the field defaults are shown. A bottom banner is shown on Start
 * and hidden in OnDestroy, and a rewarded video adds coins to the shown total.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using EvroVan.VO;
using static EvroVan.Common.Constant;
using EvroVan.Manager;
using EvroVan.Manager.Audio;
using EvroVan.Manager.Native;
using EvroVan.ThirdPart;
using EvroVan.AdSDK;
using EvroVan.AdSDK.Common;
using System.Collections.Generic;
using Elvinex.UI;
using Elvinex.Util;

namespace EvroVan.UI.Game {

    public class GameOverUI : WindowBase {
        public GameObject bottomBtnsGroup;
        public GameObject coinContainer;
        public Text coinText;
        public Image[] lightStars;
        public Button replayButton;
        public Text scoreText;
        public Text seeVideoAddCoinNumText;
        public Button shareButton;
        public SongVO songInfo;
        public Text songName;
        public GameObject starsContainer;
        public Button videoButton;
        public Button videoLoadingBtn;
        public Button backBtn;
        public Button replayBtn;
        public ParticleSystem glowWithColorRibbon;
        public ParticleSystem starBoom;

        /// <summary>
        /// Coin total shown as "+ n"; updateData sets it and a completed rewarded video adds to it.
        /// </summary>
        private int totalCoin;
        /// <summary>
        /// Target value for the score roll; updateData replaces this default.
        /// </summary>
        private int totalScore = 352;
        private int scoreTextDisplayScore;
        private bool isRoolScoreAnimationRunning;
        private bool isRoolCoinAnimationRunning;
        private int coinTextDisplayScore;
        private int displayCoinAddEachTime;
        private int displayScoreAddEachTime;
        /// <summary>
        /// Number of stars lit by playStarJumpAnimation; it indexes lightStars, so it has to stay
        /// within that array's length.
        /// </summary>
        public int totalStarNum = 3;

        public Text LoadingText;
        public UnityEvent OnReplayClickEvent = new UnityEvent();

        /// <summary>
        /// Hiding runs before binding so every element starts at zero opacity before Start fades it
        /// in.
        /// </summary>
        private void Awake() {
            hideEveryContext();
            BindEvent();
        }

        private void Start() {
            startAnimation();
            seeVideoAddCoinNumText.text = "+" + GameConfig.GameOverCenterAdReward.ToString();
            showBanner();
        }
        
        private float GetViewPortBottomHeight()
        {
            // Works out to 750 / aspect / 2 + the parent's local y. For example, with aspect 0.5
            // and a parent y of -600: 750 / 0.5 / 2 = 750, and 750 - 600 = 150.
            float pixelValue = 750.0f / Camera.main.aspect / 2 - (-(backBtn.transform.parent.localPosition.y));
            Debug.LogFormat("dev -> bottom height {0}", pixelValue);
            
            return pixelValue;
        }
        
        private float GetScreenBottomHeight()
        {
            // The same parent position converted to screen pixels; showBanner passes both values
            // to the banner call.
            float pixelValue = Camera.main.WorldToScreenPoint(backBtn.transform.parent.transform.position).y;
            Debug.LogFormat("dev -> bottom height {0}", pixelValue);
            return pixelValue;
        }

        public void onReplayButtonClick() {
            // Replay only goes ahead if the user's life covers the song's energy cost; otherwise
            // the GetPower window opens and this window stays.
            if (Facade.UserService.Get().life >= GameConfig.PlaySongEnergyCost) {
                // This window is removed through the callback passed to PlaySingleGame.
                WindowManager.PlaySingleGame(songInfo.id, () => { this.Remove();} );
                AnalyticsManager.Instance.LogSelectContentEvent("game_over_click_again","button");
            }
            else {
                WindowManager.Show("GetPower", 0.8f);
            }
        }

        /// <summary>
        /// Offsets in this sequence are seconds from its start. The song name fades in over 0 to
        /// 0.5. The ribbon plays at 0.5. The score rolls from 0.4 to 2.9. Stars begin at 1.1, and
        /// coins fade in from 1.5.
        /// </summary>
        private void startAnimation() {
            //animations when window pop up
            Sequence s = DOTween.Sequence()
                .Append(songName.DOFade(1, 0.5f)).InsertCallback(0.5f, () => {
                    glowWithColorRibbon.Play();
                })
                .Insert(0.4f,DOTween.To((x) => {
                    // The tweened float is cast, so the shown score is truncated. OutCubic makes
                    // it climb fast and then settle on totalScore.
                    scoreText.text = ((int) x).ToString();
                }, 0, totalScore, 2.5f).SetEase(Ease.OutCubic))
                .InsertCallback(0.4f,()=>{
                    PlayScoreRollSound();
                })
                .InsertCallback(1.1f,()=>{
                    fadeMoveInStars();
                })
                .InsertCallback(1.5f,()=>{
                    coinContainer.transform.FadeAll(1, 0.5f);
                });
        }

        private void PlayScoreRollSound()
        {
            // For scores of 50 or less the roll is silent.
            if (totalScore > 50)
            {
                EffectAudioManager.playSound(EffectSound.GameOverScoreRoll, 1f);
            }
        }

        private void fadeMoveInStars() {
            // Saves the laid-out position, drops the stars 30 units and slides them back up while
            // they fade in.
            var endValue = starsContainer.transform.localPosition;
            var startValue = new Vector3(endValue.x,endValue.y - 30f,0);

            starsContainer.transform.localPosition = startValue;
            starsContainer.transform.DOLocalMove(endValue ,0.5f);
            
            // The star chain only starts once the container's fade completes.
            starsContainer.transform.FadeAll(1, 0.5f,()=>{
                playStarJumpAnimation();
            });
        }

        /// <summary>
        /// Recursive chain. Each call lights one star, moves the starBoom effect to it and plays
        /// the star sound at once. Then, after a 0.3s delay, the star shrinks from 1.5x to its
        /// normal scale. OnComplete calls the next index, so stars appear one after another. With 3
        /// stars, calls 0, 1 and 2 light stars and call 3 takes the else branch.
        /// </summary>
        private void playStarJumpAnimation(int starIndex = 0) {
            if (starIndex < totalStarNum) {

                lightStars[starIndex].gameObject.SetActive(true);

                var starPos = lightStars[starIndex].transform.localPosition;  
                starBoom.gameObject.SetActive(true);
                starBoom.transform.localPosition = starPos;
                starBoom.Play(); 

                lightStars[starIndex].transform.DOScale(1.5f, 0.3f).From()
                    .SetDelay(0.3f)
                    .OnComplete(() => {
                    playStarJumpAnimation(starIndex + 1);
                });
                EffectAudioManager.playSound(EffectSound.SingleGameGetStar, 1f);
            }
            else {
                // Reached after the last star, or straight away when totalStarNum is 0. The back,
                // replay and share images then fade in 1.5s, 1.8s and 2.1s into a new sequence.
                fadeMoveInAdBtn();
                DOTween.Sequence()
                    .Insert(1.5f, backBtn.GetComponent<Image>().DOFade(1, 0.5f))
                    .Insert(1.8f, replayBtn.GetComponent<Image>().DOFade(1, 0.5f))
                    .Insert(2.1f, shareButton.GetComponent<Image>().DOFade(1, 0.5f));
            }
        }

        private void fadeMoveInAdBtn() {
            // From() makes the button start at 2.5x and shrink to its current scale, overshooting
            // on both ends because of InOutBack.
            videoButton.transform.DOScale(2.5f, 0.6f).SetEase(Ease.InOutBack).From();
            videoButton.transform.FadeAll(1, 0.5f);
        }


        /// <summary>
        /// 在播放开始动画前隐藏所有的相关内容，比如4颗星，coin数，小喇叭广告按钮
        /// </summary>
        public void hideEveryContext() {
            //hide everything
            songName.color = songName.color.getTransparentColor(0);
            // Zero-duration fades set these groups invisible at once, so startAnimation and
            // fadeMoveInStars can fade them back to 1.
            starsContainer.transform.FadeAll(0, 0);
            coinContainer.transform.FadeAll(0, 0);
            videoButton.transform.FadeAll(0, 0);

            // These button images are reset to opacity 0 so the last sequence in
            // playStarJumpAnimation can fade them in.
            backBtn.GetComponent<Image>().setImgOpacity(0);
            replayBtn.GetComponent<Image>().setImgOpacity(0);
            shareButton.GetComponent<Image>().setImgOpacity(0);
        }

        private void showBanner()
        {
            // Each result value is logged as its own analytics event. The two heights place the
            // banner relative to the bottom button row.
            AdSDKManager.Instance.ShowBanner((result) =>
            {
                if (result == AdShowResult.Show)
                {
                    Debug.Log("banner广告正在展示");
                    AnalyticsManager.Instance.LogSelectContentEvent("gg_game_over_bottom_show","ad");
                }
                else if (result == AdShowResult.Success)
                {
                    Debug.Log("广告完整展示");
                    AnalyticsManager.Instance.LogSelectContentEvent("gg_game_over_bottom_success","ad");
                }
                else if (result == AdShowResult.Failed)
                {
                    AnalyticsManager.Instance.LogSelectContentEvent("gg_game_over_bottom_fail","ad");
                }
            }, GetViewPortBottomHeight(), GetScreenBottomHeight());
            
        }
        
        private void hideBanner()
        {
            Debug.Log("隐藏banner广告");
            AdSDKManager.Instance.HideBanner();
        }


        public void onBackButtonClick() {
            EffectAudioManager.playSound(EffectSound.HomeClickCat);
            WindowManager.GoHome(() => { this.Remove();} );
            AnalyticsManager.Instance.LogSelectContentEvent("game_over_click_back","button");
        }

        public void updateData(SongVO info, int score, int starCount, int coinCount, bool haveShowLuckTimeUI = false, bool isFirstTime = false) {
            // May run before Start, in which case the animation picks up these values.
            songInfo = info;
            songName.text = info.showName;
            totalCoin = coinCount;
            updateCoinText();

            totalScore = score;
            totalStarNum = starCount;

            // The video button is hidden if the luck-time UI was already shown, on a first play,
            // or when no star was earned. Any one of these is enough.
            if (haveShowLuckTimeUI) {
                videoButton.gameObject.SetActive(false);
            }

            if (isFirstTime) {
                videoButton.gameObject.SetActive(false);
            }

            if (starCount < 1) {
                videoButton.gameObject.SetActive(false);
            }

            // A score is only posted when it is above zero, but play_end is logged every time.
            if (score > 0)
            {
                AnalyticsManager.Instance.LogPostScoreEvent(score, starCount, info.id.ToString());
            }
            
            AnalyticsManager.Instance.LogSelectContentEvent("play_end","button");
        }

        public void updateCoinText() {
            coinText.text = "+ " + totalCoin;
        }

        public void transOut(TweenCallback complete) {
            transform.FadeAll(0, 0.5f, complete);
        }
        
        public void seeAd()
        {
            // Result callbacks hand UI work to UnityMainThreadDispatcher, so Unity objects are
            // only touched from the main thread.
            AdSDKManager.Instance.ShowRewarded((result) =>
            {
                if (result == AdShowResult.Show)
                {
                    Debug.Log("广告正在观看 ad_game_over_center");
                    AnalyticsManager.Instance.LogSelectContentEvent("gg_game_over_center_show","ad");
                    
                }
                else if (result == AdShowResult.Success)
                {
                    Debug.Log("广告完整展示");
                    // On a full view the reward is applied through SeeAdComplete.
                    UnityMainThreadDispatcher.Instance().Enqueue(() => SeeAdComplete());
                    
                    AnalyticsManager.Instance.LogSelectContentEvent("gg_game_over_center_success","ad");
                }
                else if (result == AdShowResult.Failed)
                {
                    Debug.Log("广告展示失败");
                    // On failure the loading button is swapped back for the video button so the
                    // user can try again.
                    UnityMainThreadDispatcher.Instance().Enqueue(() =>
                    {
                        videoLoadingBtn.gameObject.SetActive(false);
                        videoButton.gameObject.gameObject.SetActive(true);
                    });
                    AnalyticsManager.Instance.LogSelectContentEvent("gg_game_over_center_fail","ad");
                }
                else if (result == AdShowResult.Skip)
                {
                    Debug.Log("广告没看完");
                    // A skipped video gives no reward and restores the video button the same way
                    // as a failure.
                    UnityMainThreadDispatcher.Instance().Enqueue(() =>
                    {
                        videoLoadingBtn.gameObject.SetActive(false);
                        videoButton.gameObject.gameObject.SetActive(true);
                    });
                    AnalyticsManager.Instance.LogSelectContentEvent("gg_game_over_center_skip","ad");
                } 
      
            });
        }

        private void SeeAdComplete()
        {
            // Adds the value returned by ObtainSettleAdReward to the shown total, then hides both
            // ad buttons so the reward can't be claimed again from this window.
            totalCoin += Facade.AdvertisementService.ObtainSettleAdReward ();
            updateCoinText ();

            videoButton.gameObject.SetActive(false);
            videoLoadingBtn.gameObject.SetActive(false);
            EffectAudioManager.playSound(EffectSound.GameOverGetCoinByAd, 1f);
        }

        public void BindEvent()
        {
            // The loading button replaces the video button before the ad starts, which blocks a
            // second click while the ad loads.
            videoButton.onClick.AddListener(() =>
            {
                videoLoadingBtn.gameObject.SetActive(true);
                videoButton.gameObject.gameObject.SetActive(false);
                seeAd();
                AnalyticsManager.Instance.LogSelectContentEvent("game_over_click_center_ad","button");
            });

            shareButton.onClick.AddListener(() =>
            {
                // The share text is built from the CDN base URL plus the welcome path and passed
                // to NativeShare.
                string shareUrl = DetectLocationUtil.CdnUrl + GameConfig.WelcomeUrl;
                string quoteText = "Join the EvroVan 2019 into the rhythm wave! visit: " + shareUrl;
                NativeShare.share(quoteText, string.Empty, null);
                AnalyticsManager.Instance.LogSelectContentEvent("game_over_click_share","button");

            });
        }

        /// <summary>
        /// Only the video button's listeners are cleared here. OnWindowRemove is raised before
        /// Destroy, and the banner is hidden later in OnDestroy.
        /// </summary>
        public override void Remove()
        {
            videoButton.onClick.RemoveAllListeners();
           
            OnWindowRemove.Invoke(this, true);
            Destroy(gameObject);
        }

        private void OnDestroy()
        {
            // Errors from hiding the banner are caught and logged so they don't escape OnDestroy.
            try
            {
                
                this.hideBanner();
            }
            catch (Exception exception)
            {
                Debug.Log("hide banner error!!!");
                Debug.Log(exception);
            }
        }

    }
}
