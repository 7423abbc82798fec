/*
 * Drives one song's play session on screen and routes its outcome. PlaySong and PlayFirstSong load
 * the song's data and build the star thresholds. The run then starts through a prepare page, an
 * autoplay ("appreciate") path or a first-time tutorial, each leading to NewStart and
 * StartPlaySong. Handlers registered in Start react to touches, score, gift boxes, pause, loss and
 * win. A loss can lead to a revive, or to the same end chain a win uses: an optional interstitial
 * ad, then GameOverProcess, the gift-box reward page, the lucky-time page and finally a game-over
 * page. Score, star count, coin total and mode flags are shared across these steps.
 */
using DG.Tweening;
using Elvinex.UI;
using EvroVan.AdSDK;
using EvroVan.AdSDK.Common;
using static EvroVan.Common.Constant;
using EvroVan.Enumeration;
using EvroVan.Game;
using EvroVan.Manager;
using EvroVan.Manager.Audio;
using EvroVan.Service;
using EvroVan.ThirdPart;
using EvroVan.UI.Game.GameOverAdReward;
using EvroVan.UI.Game.GameOverLuckyTime;
using EvroVan.VO;
using UnityEngine;
using UnityEngine.UI;

namespace EvroVan.UI.Game
{
    public class GameUI : MonoBehaviour
    {
        public GameObject bigStarPrefab;
        public RectTransform viewContainor;
        public Button backButton;
        private IPlaySongLogService playSongLogService;
        public EvroVan.Game.Game game;
        public Text scoreText;
        public Image[] stars;
        public GameObject starEmpty;
        public GameObject timeCounterPrefab;
        public GameObject giftBoxPrefab;
        public GameObject appreciateMode;
        public EvroVan.Game.SongPlayData songJsonData;
        private SongVO songVo;
        public GameObject firstTimeTIpsWord;
        private int reviveTime;
        public GameObject firstTimeTeachPage;
        private int score;
        private int starCount;
        /// <summary>
        /// Five ascending progress thresholds; reaching entry i earns star i+1. The table is
        /// rebuilt whenever a song is loaded.
        /// </summary>
        private int[] starRankTable;

        /// <summary>
        /// Running coin total for this session; GameOverProcess, the first-time end paths and the
        /// lucky-time page each add to it before the game-over page shows it.
        /// </summary>
        private int thisGameGetCoinNum;

        private int totalKeyCount;
        private int giftBoxGetCount;
        private bool _isWin;
        private bool isFirstTime;


        /// <summary>
        /// Set the first time an interstitial reports a final result, so the game-over chain is
        /// queued only once even if the ad callback fires again.
        /// </summary>
        private bool InterstitialAdHasCallBack;

        /// <summary>
        /// Local autoplay flag that stops score and star updates; game.isAppreciate is the separate
        /// flag the loss and win handlers read.
        /// </summary>
        private bool isAppreciate;
        private bool appreciateStartFromHome;
        private int firstTimeTeachStepCount;

        private void Awake()
        {
            // Runs in Awake so the managers are set up before Start, or anything else, uses them.
            GameManager.Init();
        }

        private void Start()
        {
            // These are static events, so each listener added here is removed again in OnDestroy.
            GameEvent.OnGameLose.AddListener(OnGameLose);
            GameEvent.OnGameWin.AddListener(OnGameWin);
            GameEvent.OnGetScore.AddListener(OnGetScore);
            GameEvent.OnGetGiftBox.AddListener(OnGiftBoxClick);
            GameEvent.OnGamePause.AddListener(ShowPauseContinuePage);
            KeyNodeEvent.onKeyTouch.AddListener(OnKeyTouch);
            fitIphoneX();

            playSongLogService = Facade.PlaySongLogService;
            BgAudioManager.StopBgSoundSlowly();
            
        }


        void fitIphoneX()
        {
            // Camera aspect is width divided by height, so only screens narrower than 0.48 in
            // portrait pull the container's top edge down by 80 units.
            if (Camera.main.aspect < 0.48f)
            {
                viewContainor.offsetMax = new Vector2(0,-80);
            }
        }



        public void PlaySong(SongVO song, bool isAppreciate = false, bool appreciateStartFromHome = false)
        {
            this.appreciateStartFromHome = appreciateStartFromHome;
            songVo = song;
            songJsonData = Facade.SongService.GetSongPlayDataBySongId(songVo.id);
            game.LoadTheme(song.themeId);
            game.playThemeBgSound();
            totalKeyCount = songJsonData.getTotalKeyCount();
            // Integer division applies. For 30 keys the table is [10, 20, 29, 45, 59]. Stars 1 to
            // 3 come within the first pass through the keys. Stars 4 and 5 need progress beyond
            // one pass, which OnKeyTouch reaches by adding a full key count for each finished
            // play.
            starRankTable = new[]
            {
                totalKeyCount / 3, totalKeyCount / 3 * 2, totalKeyCount - 1, totalKeyCount + totalKeyCount / 2,
                totalKeyCount * 2 - 1
            };

            Debug.Log("init star rank table: " + starRankTable[0] + "," + starRankTable[1] + "," + starRankTable[2] +
                      "," + starRankTable[3] + "," + starRankTable[4]);

            if (isAppreciate)
            {
                PlayAppreciate();
            }
            else
            {
                showPrepareUI();
            }
            
        }

        /// <summary>
        /// With a countdown, the cat, hit line and star bar appear now and play starts when the
        /// 3-second counter ends. Without one (autoplay), the song-name animation runs first and
        /// play starts one second after the cat enters, with score and stars hidden.
        /// </summary>
        private void NewStart(bool isShowCountDown = true)
        {
            
            if (isShowCountDown)
            {
                var counter = Instantiate(timeCounterPrefab, transform).GetComponent<TimeCounter>();
                counter.StartCounter(3, () =>
                {
                    StartPlaySong();
                }, TimeCounterAnimationType.PunchScale);
                game.CatTransIn();
                game.HitLineFlash();
                ShowEmptyStarBar();
                scoreText.gameObject.SetActive(true);
                EffectAudioManager.playSound(EffectSound.SingleGameCountDown, 1f,
                    "audios/effect_sounds");
            }
            else
            {
                var songNamePage = WindowManager.Show("ShowSongNamePage", 0f, 0.3f) as ShowSongNamePage;
                songNamePage.PlayNameTextAnim(songVo, () =>
                {
                    game.CatTransIn();
                    Invoke(nameof(StartPlaySong), 1f);
                });
                scoreText.gameObject.SetActive(false);
                HideEmptyStarBar();
            }
            // Runs on both branches, so an audio player is prepared before play begins.
            AndroidAudioTrackPlayer.preloadAudioPlayer(44100);
        }

        public void showPrepareUI()
        {
            // Gift-box count and score are reset before the prepare page shows, so a replay starts
            // from zero.
            giftBoxGetCount = 0;
            UpdateScore(0);
            var prepareUi = WindowManager.Show("PreparePlayUI", 0.35f, -1) as PreparePlayUI;
            HideEmptyStarBar();
            scoreText.gameObject.SetActive(false);
            // If the window is not a PreparePlayUI the bars stay hidden and no button gets wired.
            if (!prepareUi) return;
            prepareUi.updateData(songVo);
            prepareUi.OnPlayButtonClick.AddListener(() =>
            {
                game.isAppreciate = false;
                backButton.gameObject.SetActive(false);
                ShowEmptyStarBar();
                scoreText.gameObject.SetActive(true);
                NewStart();
            });
            prepareUi.OnAutoPlayButtonClick.AddListener(() => { PlayAppreciate(); });
        }

        public void PlayAppreciate()
        {
            // game.isAppreciate must be set before NewStart, because the loss and win handlers
            // read it to pick the autoplay branch.
            game.isAppreciate = true;
            NewStart(false);
            isAppreciate = true;
            appreciateMode.SetActive(true);
            var appreciateBar = appreciateMode.GetComponent<AppreciateBar>();
            appreciateBar.SetData(songVo);
            appreciateBar.clickBackBtn.AddListener(BackToStart);
            appreciateBar.clickNextBtn.AddListener(() => { AppreciateNextBtnOnClick(); });
        }

        public void HideEmptyStarBar()
        {
            starEmpty.gameObject.SetActive(false);
        }

        public void ShowEmptyStarBar()
        {
            starEmpty.gameObject.SetActive(true);
        }

        private void StartPlaySong()
        {
            // isFirstTime is passed through so the game can run its tutorial variant; it stays
            // false unless PlayFirstSong set it.
            game.PlaySong(songVo, songJsonData,isFirstTime);
            game.SetGameRunningStatus(true);
        }

        /// <summary>
        /// Tutorial entry point. It builds the same star table as PlaySong but leaves the theme
        /// sound unstarted, hides the back button and score, and opens the tutorial page after half
        /// a second.
        /// </summary>
        public void PlayFirstSong(SongVO song)
        {
            songVo = song;
            songJsonData = Facade.SongService.GetSongPlayDataBySongId(songVo.id);
            game.LoadTheme(song.themeId);
            scoreText.gameObject.SetActive(false);
            HideEmptyStarBar();
            totalKeyCount = songJsonData.getTotalKeyCount();

            starRankTable = new[]
            {
                totalKeyCount / 3, totalKeyCount / 3 * 2, totalKeyCount - 1, totalKeyCount + totalKeyCount / 2,
                totalKeyCount * 2 - 1
            };
            Invoke(nameof(ShowFirstGameUi),0.5f);
            backButton.gameObject.SetActive(false);
            isFirstTime = true;
        }

        public void ShowFirstGameUi()
        {
            giftBoxGetCount = 0;
            UpdateScore(0);
            var firstTimeGameUi = WindowManager.Show("GameFirstTimePage", 0, -1) as FirstTimeGamePage;
            firstTimeGameUi.SetData(songVo);
            firstTimeGameUi.PlayBtnOnClick.AddListener(() =>
            {
                firstTimeTeachPage.SetActive(true);
                firstTimeTeachPage.GetComponent<FirstTimeTeachGameUi>().SetData(game.HitLine.transform);
                game.PlayFirstTimeTeach();
                game.FirstPlayTickSingleKeyNode();
                // This listener is added inside the play-button handler. The first step pass feeds
                // a long key node, and the second shows the ready text and fades the page out
                // after 2 seconds.
                game.firstTimeTeachUiStepPass.AddListener(() =>
                {
                    firstTimeTeachStepCount++;
                    if (firstTimeTeachStepCount == 1)
                    {
                        game.FirstPlayTickLongKeyNode();
                        firstTimeTeachPage.GetComponent<FirstTimeTeachGameUi>().ShowLongKeyNodeWord();
                    }

                    if (firstTimeTeachStepCount == 2)
                    {
                        firstTimeTeachPage.GetComponent<FirstTimeTeachGameUi>().ShowReadyWord();
                        Invoke(nameof(FadeOutFirstTimeTeachPage), 2);
                    }
                });
            });
        }

        public void FadeOutFirstTimeTeachPage()
        {
            // The order is fade, hide the page, cat entry, and only then the counted start, so
            // play cannot begin while the tutorial page is still visible.
            UIUtils.FadeAll(firstTimeTeachPage.transform, 0, 1, () =>
            {
                firstTimeTeachPage.gameObject.SetActive(false);
                game.CatTransIn(()=>
                {
                    NewStart();
                    ShowEmptyStarBar();
                    game.FirstTimeTeachComplete();
                });
            });
        }

        public void setFirstTimeTipsWordPos()
        {
            firstTimeTIpsWord.transform.position = game.HitLine.transform.position;
        }

        /// <summary>
        /// Pause and the revive path share the ResumePlayUI window. They differ only in the resume
        /// call wired to its play button. Key nodes are cleared and the game stopped before the
        /// window appears.
        /// </summary>
        public void ShowPauseContinuePage()
        {
            game.ClearKeyNode();
            game.SetGameRunningStatus(false);
            var ui = WindowManager.Show("ResumePlayUI", 0, -1).GetComponent<ResumePlayUI>();
            ui.OnPlayButtonClick.AddListener(PauseContinueStart);
        }


        public void ShowResumePreparePage()
        {
            game.ClearKeyNode();
            game.SetGameRunningStatus(false);
            var ui = WindowManager.Show("ResumePlayUI", 0, -1).GetComponent<ResumePlayUI>();
            ui.OnPlayButtonClick.AddListener(ResumeStart);
        }

        /// <summary>
        /// After the countdown it calls PauseContinueGame. It also generates one preview key node
        /// straight away, so a note is visible during the count.
        /// </summary>
        private void PauseContinueStart()
        {
            var counter = Instantiate(timeCounterPrefab, transform).GetComponent<TimeCounter>();
            counter.StartCounter(3, () =>
            {
                game.PauseContinueGame();
                game.SetGameRunningStatus(true);
            }, TimeCounterAnimationType.PunchScale);
            EffectAudioManager.playSound(EffectSound.SingleGameCountDown, 1f,
                "audios/effect_sounds");
            game.GenOnePreviewKeyNode();
            AndroidAudioTrackPlayer.preloadAudioPlayer(44100);
        }

        /// <summary>
        /// Resumes after a revive through ResumeGame. It prepares the audio player again because
        /// the loss path released it before the revive window.
        /// </summary>
        private void ResumeStart()
        {
            var counter = Instantiate(timeCounterPrefab, transform).GetComponent<TimeCounter>();

            counter.StartCounter(3, () =>
            {
                game.ResumeGame();
                game.SetGameRunningStatus(true);
            }, TimeCounterAnimationType.PunchScale);
            EffectAudioManager.playSound(EffectSound.SingleGameCountDown, 1f,
                "audios/effect_sounds");
            AndroidAudioTrackPlayer.preloadAudioPlayer(44100);
        }

        /// <summary>
        /// Progress is the touched node's last key index plus one full key count for each completed
        /// play. For example, with 30 keys and PlayCount 1, a node ending at progress index 16
        /// gives 46, which is rank 4.
        /// </summary>
        private void OnKeyTouch(KeyNode node)
        {
            var sectionIndex = node.sectionIndex;
            var endKeyIndex = node.keyStartIndex + node.keyCount - 1;
            var processIndex = songJsonData.getTotalProgressIndex(sectionIndex, endKeyIndex) +
                               totalKeyCount * game.PlayCount;
            var rank = GetStarRank(processIndex);
            if (isAppreciate) return;
            // Only one star is granted per touch even if the rank jumps by more. Later touches
            // close the gap, since rank is rechecked against starCount each time.
            if (rank > starCount)
            {
                GetStar(1);
            }
        }

        private void OnGetScore(int s)
        {
            UpdateScore(score + s);
        }

        private void UpdateScore(int s)
        {
            // In autoplay the score and its text stay frozen.
            if (isAppreciate) return;
            score = s;
            scoreText.text = score.ToString();
            // DOKill(true) completes the running punch before the next one starts. This keeps
            // rapid scoring from stacking scale tweens away from the text's normal size.
            scoreText.transform.DOKill(true);
            scoreText.transform.DOPunchScale(Vector3.one * 0.5f, 0.2f, 1, 1f);
        }

        private void GetStar(int count)
        {
            starCount += count;
            // starCount runs 1 to 5, so the matching star image is at index starCount - 1.
            var star = stars[starCount - 1].transform;
            ShowGetStarAnimation(star);
            Debug.Log("get star :" + starCount);
        }

        /// <summary>
        /// Checks from the highest threshold down and returns the first one reached. With the
        /// 30-key table, progress 29 returns 3 and progress 9 returns 0.
        /// </summary>
        private int GetStarRank(int s)
        {
            if (s >= starRankTable[4])
                return 5;
            if (s >= starRankTable[3])
                return 4;
            if (s >= starRankTable[2])
                return 3;
            if (s >= starRankTable[1])
                return 2;
            if (s >= starRankTable[0])
                return 1;
            return 0;
        }

        /// <summary>
        /// A large star scales up with an overshoot while starting rotated by 72 degrees. It then
        /// shrinks, straightens and flies to the slot, and only on arrival is the slot star shown
        /// and the flying copy destroyed.
        /// </summary>
        private void ShowGetStarAnimation(Transform targetStar)
        {
            var targetPos = targetStar.position;
            var star = Instantiate(bigStarPrefab, transform).transform;
            star.localScale = Vector3.zero;
            star.rotation = Quaternion.Euler(0, 0, 72);
            star.DOScale(Vector3.one * 2, 1f).SetEase(Ease.OutBack).OnComplete(() =>
            {
                star.DOScale(Vector3.one, 1f);
                star.DORotate(new Vector3(0, 0, 0), 1f);
                star.DOMove(targetPos, 1).OnComplete(() =>
                {
                    targetStar.gameObject.SetActive(true);
                    targetStar.DOPunchScale(Vector3.one * 0.5f, 0.5f, 1, 0f);
                    Destroy(star.gameObject);
                });
            });
        }

        /// <summary>
        /// A tutorial run ends immediately with no revive or ad. Autoplay restarts the song. A
        /// normal run offers revives until reviveTime reaches GameConfig.ReviveCount and then goes
        /// to the ad check as a loss.
        /// </summary>
        private void OnGameLose()
        {
            if (isFirstTime)
            {
                game.SetGameRunningStatus(false);
                thisGameGetCoinNum += playSongLogService.Play(songVo.id, score, starCount);
                ShowGameOverUi();
                return;
            }

            if (this.game.isAppreciate)
            {
                BackToStart();
                return;
            }

            game.SetGameRunningStatus(false);
            if (reviveTime >= GameConfig.ReviveCount)
            {
                CheckIsShowInterstitialAd(false);
            }
            else
            {
                var ui = WindowManager.Show("ReviveUI", 0.5f, -1) as ReviveUI;
                if (ui)
                {
                    // The revive window receives the star table so it can relate the current state
                    // to the star thresholds.
                    ui.setData(songVo.id, score, starCount, starRankTable);
                    ui.OnRevive.AddListener(() =>
                    {
                        reviveTime++;
                        Debug.Log("打点");
                        ShowResumePreparePage();
                    });
                    ui.OnCancelRevive.AddListener(() => { CheckIsShowInterstitialAd(false); });
                }

                // The audio player is released while the revive window is up; ResumeStart prepares
                // it again.
                AndroidAudioTrackPlayer.releaseAudioPlayer();
            }
        }

        private void OnGameWin()
        {
            game.SetGameRunningStatus(false);
            if (isFirstTime)
            {
                _isWin = true;
                thisGameGetCoinNum += playSongLogService.Play(songVo.id, score, starCount);
                ShowGameOverUi();
                return;
            }

            // In autoplay a finished song moves straight on to the next one instead of ending.
            if (this.game.isAppreciate)
            {
                AppreciateNextBtnOnClick();
            }
            else
            {
                CheckIsShowInterstitialAd(true);
            }
        }


        private void CheckIsShowInterstitialAd(bool isWin)
        {
            // The manager decides from the star count whether an ad is due. When none is due, the
            // game-over chain runs synchronously.
            var isShowAD = InterstitialAdManager.GetInstance().gameOverCheckIsShowInterstitialAd(starCount);
            if (isShowAD)
            {
                AdSDKManager.Instance.ShowInterstitial((result) =>
                {
                    // "Show" only means the ad has appeared. The callback returns and waits for a
                    // later final result before continuing.
                    if (result == AdShowResult.Show)
                    {
                        Debug.Log("广告正在展示 ad_game_over_interstitial");
                        AnalyticsManager.Instance.LogSelectContentEvent("gg_game_over_interstitial_show", "ad");
                        return;
                    }

                    if (InterstitialAdHasCallBack) return;

                    // Queued onto Unity's main thread because the chain opens windows and changes
                    // scene objects.
                    UnityMainThreadDispatcher.Instance().Enqueue(() => { GameOverProcess(isWin); });
                    InterstitialAdHasCallBack = true;

                    if (result == AdShowResult.Success)
                    {
                        Debug.Log("广告展示完成");
                        AnalyticsManager.Instance.LogSelectContentEvent("gg_game_over_interstitial_success", "ad");
                    }

                    if (result == AdShowResult.Failed)
                    {
                        Debug.Log("广告展示失败");
                        AnalyticsManager.Instance.LogSelectContentEvent("gg_game_over_interstitial_fail", "ad");
                    }

                    if (result == AdShowResult.Skip)
                    {
                        Debug.Log("广告展示跳过");
                        AnalyticsManager.Instance.LogSelectContentEvent("gg_game_over_interstitial_skip", "ad");
                    }
                });
            }
            else
            {
                GameOverProcess(isWin);
            }
        }


        /// <summary>
        /// Records the outcome for ShowGameOverUi, clears the notes and logs the play, adding the
        /// coins returned. It shows the reward page only if gift boxes were collected; otherwise it
        /// goes straight to the lucky-time check.
        /// </summary>
        private void GameOverProcess(bool isWin)
        {
            _isWin = isWin;
            game.ClearKeyNode();
            thisGameGetCoinNum += playSongLogService.Play(songVo.id, score, starCount);
            if (giftBoxGetCount > 0)
            {
                var gameOverAdRewardUI  = WindowManager.Show("AdRewardPage", 0.8f, -1) as GameOverAdRewardUI;
                if (gameOverAdRewardUI)
                {
                    gameOverAdRewardUI.SetData(giftBoxGetCount);
                    gameOverAdRewardUI.onGameOverAdRewardDestroy.AddListener(CheckIsShowLuckyTimePage);
                    
                }
                
            }
            else
            {
                CheckIsShowLuckyTimePage();
            }

            AndroidAudioTrackPlayer.releaseAudioPlayer();
        }

        private void CheckIsShowLuckyTimePage()
        {
            // Lucky time needs at least one star and the advertisement service's consent. Its
            // coins are added before the game-over page so they appear in the total.
            if (starCount > 0 && Facade.AdvertisementService.IsShowLuckyAd())
            {
                var luckyTime = WindowManager.Show("LuckyTimeUI", 0.8f, -1) as LuckyTimeUI;
                if (luckyTime)
                {
                    luckyTime.OnGameOverLuckyTimeDestroy.AddListener(() =>
                    {
                        thisGameGetCoinNum += luckyTime.CoinCount;
                        ShowGameOverUi(true);
                    });
                }
            }
            else
            {
                ShowGameOverUi();
            }
        }

        /// <summary>
        /// The win sound depends on _isWin, which the end paths set beforehand. The page chosen
        /// depends on whether this was the tutorial run.
        /// </summary>
        private void ShowGameOverUi(bool haveShowLuckTimeUI = false)
        {
            if (_isWin)
            {
                EffectAudioManager.playSound(EffectSound.SingleGameWin, 1f,
                    "audios/effect_sounds");
                
            }
            Debug.Log("show game over UI");
            if (!isFirstTime)
            {
                var gameOverPage = WindowManager.Show("GameOverUI", 0f, 0.5f) as GameOverUI;
                if (gameOverPage) gameOverPage.updateData(songVo, score, starCount, thisGameGetCoinNum, haveShowLuckTimeUI,isFirstTime);
            }
            else
            {
                var gameOverPage = WindowManager.Show("FirstTimeGameOverUIPage", 0f, 0.5f) as FirstTimeGameOverPage;
                if (gameOverPage) gameOverPage.updateData(songVo, score, starCount, thisGameGetCoinNum, haveShowLuckTimeUI,isFirstTime);
            }
        }

        /// <summary>
        /// The collected box is not moved itself. A fresh copy is spawned at its position and flown
        /// to the cat, and the count feeds the reward page.
        /// </summary>
        private void OnGiftBoxClick(GiftBox gift)
        {
            var giftBoxImg = Instantiate(giftBoxPrefab).GetComponent<GiftBox>();
            giftBoxImg.transform.position = gift.transform.position;
            giftBoxImg.flyToAndRemove(game.Cat.transform.position);
            giftBoxGetCount++;
        }


        public void BackButtonClick()
        {
            BackToStart();
        }


        public void AppreciateNextBtnOnClick()
        {
            WindowManager.PlayAppreciateGame(0);
        }


        /// <summary>
        /// Restarts a single game for the current song through the window manager. GoHome is also
        /// called first when the item service reports the song as not owned.
        /// </summary>
        public void BackToStart()
        {
            var isOwnSong = Facade.ItemOwnService.IsItemOwned(songVo.id, ItemType.Song);
            if (!isOwnSong)
            {
                Debug.LogWarning("song not own, return to home page");
                WindowManager.GoHome();
            }
            WindowManager.PlaySingleGame(this.songVo.id);
        }

        private void OnDestroy()
        {
            // Removes every listener added in Start, so a destroyed instance no longer receives
            // the static events.
            GameEvent.OnGameLose.RemoveListener(OnGameLose);
            GameEvent.OnGameWin.RemoveListener(OnGameWin);
            GameEvent.OnGetScore.RemoveListener(OnGetScore);
            GameEvent.OnGetGiftBox.RemoveListener(OnGiftBoxClick);
            GameEvent.OnGamePause.RemoveListener(ShowPauseContinuePage);
            KeyNodeEvent.onKeyTouch.RemoveListener(OnKeyTouch);
        }
    }
}
