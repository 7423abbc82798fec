/*
 * Runs the home screen. Start reads the user's data, fills the life, coin and cat-food labels, and
 * locks or unlocks two bottom tabs by star count. It also starts a per-second life recovery
 * countdown and subscribes to user, purchase and shortage events, which OnDestroy unsubscribes.
 * Static fields outlive each instance, so a reloaded home screen remembers previous counts, stars,
 * tab and pending shakes. CheckAnimOrWindowShowOrNot runs 0.3 s after Start: it flies coins or cat
 * food toward their icons when stored totals exceed the remembered ones, then shows an unlock page
 * or the sign-in window. Leaving or returning to page 0 toggles a blurred snapshot background.
 */
using System;
using DG.Tweening;
using Elvinex.Util;
using EvroVan.ThirdPart;
using Elvinex.UI;
using Elvinex.UI.PageSwitcher;
using EvroVan.Common;
using static EvroVan.Common.Constant;
using EvroVan.Common.Event;
using EvroVan.Manager;
using EvroVan.Manager.Audio;
using EvroVan.Model;
using EvroVan.Service;
using EvroVan.VO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using EvroVan.UI.Home.Windows;
using Random = UnityEngine.Random;

namespace EvroVan.UI.Home
{
    public class Home : MonoBehaviour
    {
        /// <summary>
        /// Static events are shared with other screens, which raise them; Start subscribes this
        /// instance and OnDestroy must remove it again, because the events outlive the component.
        /// </summary>
        public static readonly BoughtSongEvent boughtSongEvent = new BoughtSongEvent();
        public static readonly CoinNotEnoughEvent onCoinNotEnough = new CoinNotEnoughEvent();
        public static readonly LifeNotEnoughEvent onLifeNotEnough = new LifeNotEnoughEvent();
        public static readonly CatFoodNotEnoughEvent onCatFoodNotEnough = new CatFoodNotEnoughEvent();
         
        /// <summary>
        /// -1 means not yet known. Start fills these only on the very first load. Later loads keep
        /// the old value, so a gain made elsewhere shows up as a difference for
        /// CheckAnimOrWindowShowOrNot to animate.
        /// </summary>
        public static int lastCoinCount = -1;
        public static int lastCatFoodCount = -1;
        /// <summary>
        /// False means the PK tab was just unlocked and should keep shaking. CheckPkBtnUnlock sets
        /// it false; ShakePkBtn sets it true again once the icon is no longer the unlock sprite.
        /// </summary>
        private static bool pkBtnBeClicked = true;
        
        private static bool catsBtnBeClicked = true;
        /// <summary>
        /// Star count from the previous check, or -1 before the first one. NeedLock and
        /// IsNeedUnlockAnim compare against it to detect the moment a threshold is crossed.
        /// </summary>
        private static int lastStarNum = -1;
        /// <summary>
        /// Tab shown when the screen was last left; Start restores it and then resets it to 0.
        /// </summary>
        private static int lastPageIndex = 0;
        
        private ILifeService lifeService;

        private IUserService userService;

        private ISongService songService;
        
        /// <summary>
        /// Seconds left until the next single life recovery, decremented by CutDown.
        /// </summary>
        private int countDownTime;
        
        public Text coin; // 金币数量
        public Text life; // 电量数量
        public Text catFood;


        //金币飞行特效
        public ParticleFlyToTarget coins;
        public ParticleFlyToTarget catFoods;

        public Image coinIcon;
        public Image catFoodIcon;
        
        public GameObject pkLock;
        public GameObject catsLock;
        
        public Image pkBtnIcon;
        
        public Image catsBtnIcon;
        
        public Sprite lockIcon; // 底部btn 猫 琴 直播 加锁
        public Sprite unlockIcon;

        public RectTransform viewContainer;
        
        public GameObject mask;

        //底部导航栏btn文案
        public Text bottomHomeText;
        public Text bottomMusicText;
        public Text bottomPkText;
        public Text bottomCatsText;

        public GameObject backgroundPrefab;
        private GameObject background;
        public Image blurBackground;
        public Camera blurCamera;

        public PageSwitcher pageSwitcher;
        public TabBar tabBar;

        private void Awake()
        {
            // Runs before Start, which aborts if this initialisation did not set
            // GameManager.inited.
            GameManager.Init();
        }

        void Start()
        {
            LogTimeUtil.Global.Log("Home.Start");
            if (!GameManager.inited)
            {
                Debug.LogError("Game init fail");
                // Returns before any event listener is added and before the recovery countdown
                // starts.
                return;
            }

            background = Instantiate(backgroundPrefab);

            Facade.UserInfoService.InitUserInfo();
            lifeService = Facade.LifeService;
            userService = Facade.UserService;
            songService = Facade.SongService;
            // -1 is Unity's SleepTimeout.NeverSleep, so the screen stays on while this scene runs.
            Screen.sleepTimeout = -1;
            LanguageText();
            // Applies the current language now, and again on every language change until
            // OnDestroy.
            GameEvent.OnLanguageChanged.AddListener(LanguageText);
            
            // Called before userService.Get(), so the values read below include whatever recovery
            // it applies.
            lifeService.CheckNeedLifeRecover();
            var userInfo = userService.Get();
            
            if (lastCoinCount == -1)
            {
                lastCoinCount = userInfo.coin;
            }
            if (lastCatFoodCount == -1)
            {
                lastCatFoodCount = userInfo.catFood;
            }

            if (life != null)
            {
                life.text = userInfo.life.ToString();
            }

            if (coin != null)
            {
                // Shows the remembered count, not userInfo.coin; the difference is animated later
                // by CoinsFlyAnim.
                coin.text = FormatCoin(lastCoinCount);
            }

            if (catFood != null)
            {
                catFood.text = FormatCoin(lastCatFoodCount);
            }

            // Must run before the two checks below. On first launch NeedLock seeds lastStarNum
            // with the current star count, so no unlock animation plays for tabs that were already
            // open.
            InitBottomBtn(userInfo.star);
            
            //猫榜寻猫Btn未解锁时
            CheckCatsBtnUnlock();

            //PKBtn未解锁时
            CheckPkBtnUnlock();

            
            // The lock overlays get a Button at runtime that shows a tip. The star count put into
            // {[NUM]} matches the thresholds in InitBottomBtn: 20 for PK and 15 for cats.
            pkLock.AddComponent<Button>().onClick.AddListener(() =>
            {
                EffectAudioManager.playSound(EffectSound.CommonClickPianoSound);
                var tipTitle = Facade.LanguageService.GetBaseShowName("UnlockTipTitle");
                var tipContent = Facade.LanguageService.GetBaseShowName("PKUnlockTipContent");
                WindowManager.ShowTip(tipTitle, tipContent.Replace("{[NUM]}", "20"));
            });
            
            catsLock.AddComponent<Button>().onClick.AddListener(() =>
            {
                EffectAudioManager.playSound(EffectSound.CommonClickPianoSound);
                var tipTitle = Facade.LanguageService.GetBaseShowName("UnlockTipTitle");
                var tipContent = Facade.LanguageService.GetBaseShowName("CatsUnlockTipContent");
                WindowManager.ShowTip(tipTitle, tipContent.Replace("{[NUM]}", "15"));
            });

            InitLifeRecoverCountDown();

            // Test builds mark songs 1, 2 and 3 as favourites on every start.
            if (ENVIRONMENT == EnvironmentEnum.Test)
            {
                //测试
                Facade.FavoriteSongService.SetFavoriteSong(1, true);
                Facade.FavoriteSongService.SetFavoriteSong(2, true);
                Facade.FavoriteSongService.SetFavoriteSong(3, true);
            }

            //图标动效
            coins.OnParticleEnter.AddListener(() =>
            {
                // DOKill(true) completes any running punch first, so repeated particle hits don't
                // stack scale changes.
                coinIcon.transform.DOKill(true);
                coinIcon.transform.DOPunchScale(Vector3.one * 0.5f, 0.15f);
            });
            catFoods.OnParticleEnter.AddListener(() =>
            {
                catFoodIcon.transform.DOKill(true);
                catFoodIcon.transform.DOPunchScale(Vector3.one * 0.5f, 0.15f);
                
            });
            
            // The mask stays up until the opening animations and windows are handled. In this file
            // only CloseMask clears it, when no HomePage is found.
            mask.SetActive(true);
            Invoke("CheckAnimOrWindowShowOrNot", 0.3f);
            
            FitIphoneX();
            
            // OnFirstPageChange handles the first page change without the click sound, then swaps
            // itself for OnPageChange. It stays registered only when a non-home tab is being
            // restored.
            pageSwitcher.OnSelectPageChange.AddListener(OnFirstPageChange);
            if (lastPageIndex == 0)
            {
                pageSwitcher.OnSelectPageChange.RemoveListener(OnFirstPageChange);
                pageSwitcher.OnSelectPageChange.AddListener(OnPageChange);
            }

            var index = lastPageIndex;
            // Resetting to 0 before selecting the tab makes a change raised by this selection
            // compare against page 0. A restored non-home tab therefore gets the blur again.
            lastPageIndex = 0;
            tabBar.selectIndex = index;

            boughtSongEvent.AddListener(OnBought);
            onCoinNotEnough.AddListener(GetCoinsBtnClick);
            onLifeNotEnough.AddListener(GetPowerBtnClick);
            onCatFoodNotEnough.AddListener(GetCatFoodBtnClick);
            UserEvent.onLifeChange.AddListener(OnLifeChange);
            UserEvent.onCoinChange.AddListener(OnCoinChange);
            UserEvent.onCatFoodChange.AddListener(OnCatFoodChange);
            BackupEvent.onUserChange.AddListener(OnUserChange);
            
            //延迟实现
            GameManager.AsyncInit();
        }
        /// <summary>
        /// Same blur logic as OnPageChange but silent. It then removes itself, so it runs at most
        /// once.
        /// </summary>
        private void OnFirstPageChange(int index)
        {
            if (index == 0 && lastPageIndex != 0)
            {
                HideBlurBackground();
            }
            if (lastPageIndex == 0 && index != 0)
            {
                ShowBlurBackground(0.5f);
            }

            lastPageIndex = index;
            pageSwitcher.OnSelectPageChange.RemoveListener(OnFirstPageChange);
            pageSwitcher.OnSelectPageChange.AddListener(OnPageChange);
        }
        /// <summary>
        /// The blur toggles only on moves to or from page 0. For example, 0→2 shows it, 2→3 leaves
        /// it, and 3→0 hides it.
        /// </summary>
        private void OnPageChange(int index)
        {
            EffectAudioManager.playSound(EffectSound.CommonClickPianoSound);
            if (index == 0 && lastPageIndex != 0)
            {
                HideBlurBackground();
            }
            if (lastPageIndex == 0 && index != 0)
            {
                ShowBlurBackground(0.5f);
            }

            lastPageIndex = index;
        }



        private void OnApplicationPause(bool isPause)
        {
            // Only going into the background triggers a backup; resuming does nothing.
            if (!isPause) {
                return;
            }

            Debug.Log("backup to Server...");
            Facade.BackupService.BackupToServer();
        }

        private void OnBought(int songId)
        {
            var song = songService.GetSongVoBySongId(songId);
            WindowManager.Show("CoinUnlockPage", 0.8f).GetComponent<UnlockSongPage>().SetData(song);

            EffectAudioManager.playSound(EffectSound.CommonClickPianoSound);
        }

        /// <summary>
        /// 体力数值变化回调
        /// </summary>
        /// <param name="data"></param>
        private void OnLifeChange(ChangeData data)
        {
            // Starts the tween from the number currently in the label, so the label must hold
            // plain digits. Life is only ever written with int.ToString, never FormatCoin.
            DOTween.To(x => { life.text = ((int)x).ToString(); }, int.Parse(life.text), data.CurrentValue, 2.5f)
                .SetEase(Ease.OutExpo);
        }

        private void OnCoinChange(ChangeData data)
        {
            // The tween starts from the remembered count, and the new value is stored at once. A
            // second change arriving mid-tween therefore starts from the final value of the first.
            DOTween.To(x => { coin.text = FormatCoin((int)x); }, lastCoinCount,
                data.CurrentValue, 2.5f).SetEase(Ease.OutExpo);
            lastCoinCount = data.CurrentValue;
        }
        
        private void OnCatFoodChange(ChangeData data)
        {
            DOTween.To(x => { catFood.text = FormatCoin((int)x); }, lastCatFoodCount,
                data.CurrentValue, 2.5f).SetEase(Ease.OutExpo);
            lastCatFoodCount = data.CurrentValue;
        }
        
        /// <summary>
        /// 数据还原
        /// </summary>
        /// <param name="user"></param>
        private void OnUserChange(User user)
        {
            // Handles data being replaced by a restore. The labels are set directly without
            // tweens, and the remembered counts and tab locks are re-evaluated from the new user.
            Debug.Log("home onUserChange:" + user);
            life.text = Facade.UserService.Get().life.ToString();
            
            coin.text = FormatCoin(user.coin);
            lastCoinCount = user.coin;

            catFood.text = Facade.UserService.Get().catFood.ToString();
            lastCatFoodCount = Facade.UserService.Get().catFood;

            InitBottomBtn(user.star);


            //猫榜寻猫Btn未解锁时
            CheckCatsBtnUnlock();

            //PKBtn未解锁时
            CheckPkBtnUnlock();

            //喜爱歌曲btn
            var homePage = FindObjectOfType<HomePage>();
            // No HomePage in the scene means there is no favourite-song button to refresh.
            if(homePage==null)
                return;
            
            homePage.CheckEnjoyingBtnUnlock();
        }
        /// <summary>
        /// Also the handler for onCoinNotEnough, so any screen raising that event opens the
        /// GetCoins window here.
        /// </summary>
        public void GetCoinsBtnClick()
        {
            EffectAudioManager.playSound(EffectSound.CommonClickPianoSound);
            WindowManager.Show("GetCoins", 0.8f);

            //记录开始获得金币云打点
            AnalyticsManager.Instance.LogSelectContentEvent("common_get_coin", "button");
        }

        /// <summary>
        /// Also the handler for onLifeNotEnough.
        /// </summary>
        public void GetPowerBtnClick()
        {
            EffectAudioManager.playSound(EffectSound.CommonClickPianoSound);
            WindowManager.Show("GetPower", 0.8f);

            //记录开始获得能量云打点
            AnalyticsManager.Instance.LogSelectContentEvent("common_get_energy", "button");
        }
        
        /// <summary>
        /// Also the handler for onCatFoodNotEnough.
        /// </summary>
        public void GetCatFoodBtnClick()
        {
            EffectAudioManager.playSound(EffectSound.CommonClickPianoSound);
            WindowManager.Show("GetCatFood", 0.8f);
        }

        /// <summary>
        /// 多语言
        /// </summary>
        private void LanguageText()
        {
            this.bottomHomeText.text = Facade.LanguageService.GetBaseShowName("Home");
            this.bottomMusicText.text = Facade.LanguageService.GetBaseShowName("Music");
            this.bottomPkText.text = Facade.LanguageService.GetBaseShowName("Pk");
            this.bottomCatsText.text = Facade.LanguageService.GetBaseShowName("Cats");
        }

        private void FitIphoneX()
        {
            // Without a main camera the layout is left unchanged.
            if (Camera.main == null)
            {
                return;
            }

            // Aspect is width/height. A 9:16 screen (0.5625) returns here, while a taller one such
            // as 1125×2436 (about 0.46) gets the container inset by 60 at the bottom and 80 at the
            // top.
            if (Camera.main.aspect >= 0.48f)
            {
                return;
            }

            Debug.Log("~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~ an");
            viewContainer.offsetMin = new Vector2(0, 60.0f);
            viewContainer.offsetMax = new Vector2(0, -80.0f);
        }

        private void InitLifeRecoverCountDown()
        {
            // Times are treated as milliseconds. With EnergyRecoverTime 300000 and 710000 elapsed,
            // 710000 % 300000 = 110000, leaving 190000 ms, so the countdown is 190 s. The % binds
            // before the subtraction.
            var pastTime = Elvinex.Util.TimeUtil.GetTimeStampNow() - lifeService.GetLastRecoverTimestamp();
            int lastCountDown = (int) (GameConfig.EnergyRecoverTime - pastTime % GameConfig.EnergyRecoverTime);
            lastCountDown /= 1000;
            countDownTime = lastCountDown;
            // The first call comes immediately, so one second is taken off at once.
            InvokeRepeating("CutDown", 0f, 1f);
        }

        private void CutDown()
        {
            // When the count reaches 0, one life is recovered and the count restarts at a full
            // period in seconds. Recovery goes through lifeService, whose change event updates the
            // label.
            countDownTime--;
            if (countDownTime > 0)
            {
                return;
            }
            
            lifeService.LifeRecoverOnce();
            countDownTime = GameConfig.EnergyRecoverTime / 1000;
        }

        /// <summary>
        /// Values below 10000 are shown whole. Larger values are divided down and cut to three
        /// characters, truncating rather than rounding, with a dangling dot dropped. For example,
        /// 12345 → "12.345" → "12." → "12k"; 19999 → "19k"; 123456 → "123k"; 1234567 → "1.2M".
        /// </summary>
        static private string FormatCoin(int coinNum)
        {
            string result = coinNum.ToString();
            if (coinNum < 10000)
            {
                return result;
            }

            if (coinNum < 1000000)
            {
                result = (coinNum / 1000.0) + "";
                if (result.Length > 3)
                {
                    result = result.Substring(0, 3);
                }
                if (result[result.Length - 1] == '.')
                {
                    result = result.Substring(0, result.Length - 1);
                }
                return result + "k";
            }

            result = (coinNum / 1000000.0) + "";
            if (result.Length > 3)
            {
                result = result.Substring(0, 3);
            }
            if (result[result.Length - 1] == '.')
            {
                result = result.Substring(0, result.Length - 1);
            }
            return result + "M";
        }

        void OnDestroy()
        {
            // Mirrors every event subscription made in Start; the static events would otherwise
            // keep calling a destroyed component.
            GameEvent.OnLanguageChanged.RemoveListener(LanguageText);
            boughtSongEvent.RemoveListener(OnBought);
            onCoinNotEnough.RemoveListener(GetCoinsBtnClick);
            onLifeNotEnough.RemoveListener(GetPowerBtnClick);
            onCatFoodNotEnough.RemoveListener(GetCatFoodBtnClick);
            UserEvent.onLifeChange.RemoveListener(OnLifeChange);
            UserEvent.onCoinChange.RemoveListener(OnCoinChange);
            UserEvent.onCatFoodChange.RemoveListener(OnCatFoodChange);
            BackupEvent.onUserChange.RemoveListener(OnUserChange);
        }

        /// <summary>
        /// Kills any fade first, so a running fade-out cannot deactivate the image after this call.
        /// </summary>
        public void ShowBlurBackground(float animationDuration = 2.0f)
        {
            blurBackground.DOKill();
            blurBackground.gameObject.SetActive(true);

            // The blur camera is enabled just long enough to render a single frame from the
            // origin, so the blur image shows a still snapshot rather than a live view.
            blurCamera.transform.position = Vector3.zero;
            blurCamera.gameObject.SetActive(true);
            blurCamera.Render();
            blurCamera.gameObject.SetActive(false);

            blurBackground.color = new Color(1, 1, 1, 0);
            blurBackground.DOFade(1, animationDuration).OnComplete(() =>
            {
                // The real background is hidden only once the blur is fully opaque, so there is
                // never a frame with neither.
                background.gameObject.SetActive(false); 
            });
        }

        public void HideBlurBackground()
        {
            if (background != null)
            {
                // Re-enabled immediately, so it is visible underneath while the blur fades out.
                background.gameObject.SetActive(true);
            }
            if (!blurBackground.gameObject.activeSelf)
            {
                return;
            }

            // Killing the fade-in also drops its OnComplete, which would otherwise hide the
            // background again after this call.
            blurBackground.DOKill();

            blurBackground.DOFade(0, 1).OnComplete(() =>
            {
                blurBackground.gameObject.SetActive(false);
            });
        }
        
        
        //金币翻滚动画
        void CoinsFly2Do(Action complete)
        {
            // Clears earlier callbacks, so only the latest completion action runs when the coins
            // arrive.
            coins.OnParticleFlyComplete.RemoveAllListeners();
            coins.OnParticleFlyComplete.AddListener(() =>
            {
                complete?.Invoke();
            });
            //显示动画
            CoinsFlyAnim();
        }

        void CoinsFlyAnim()
        {
            var userInfo = userService.Get();

            // Starts the particle flight toward the coin icon. Each particle reaching it triggers
            // the icon punch set up in Start.
            coins.burst(16, Vector3.zero, coinIcon.transform.position);
            EffectAudioManager.playSound(EffectSound.GameOverGetCoinByAd);
            //数量增加从
            DOTween.To(x => { coin.text = FormatCoin((int)x); }, lastCoinCount,
                    userInfo .coin, 2.5f)
                .SetEase(Ease.OutExpo);
            // Stored at once, so a later change event tweens from this total.
            lastCoinCount = userInfo .coin;
        }
        
        void CatFoodsFly2Do(Action complete)
        {
            // Same pattern as CoinsFly2Do, but for cat food and without a sound effect.
            catFoods.OnParticleFlyComplete.RemoveAllListeners();
            catFoods.OnParticleFlyComplete.AddListener(() =>
            {
                complete?.Invoke();
            });
            //显示动画
            CatFoodsFlyAnim();
        }

        void CatFoodsFlyAnim()
        {
            var userInfo = userService.Get();

            catFoods.burst(16, Vector3.zero, catFoodIcon.transform.position);
            DOTween.To(x => { catFood.text = FormatCoin((int)x); }, lastCatFoodCount,
                    userInfo .catFood, 2.5f)
                .SetEase(Ease.OutExpo);
            lastCatFoodCount = userInfo .catFood;
        }
        
        
        /// <summary>
        /// 决定动画or弹窗执行
        /// </summary>
        public void CheckAnimOrWindowShowOrNot()
        {
            var userInfo = userService.Get();
            //增加判断是否有金币有变化 exe解锁动画完再开始显示弹窗
            if (userInfo.coin> lastCoinCount)
            {
                CoinsFly2Do(()=>
                {
                    lastCoinCount = userInfo.coin;
                    CheckLevelUnlockPageShow();
                });

                if (userInfo.catFood > lastCatFoodCount)
                {
                        CatFoodsFly2Do(() =>
                        {
                            lastCatFoodCount = userInfo.catFood;
                        });
                }
            }
            else if (userInfo.catFood> lastCatFoodCount)
            {
                CatFoodsFly2Do(()=>
                {
                    lastCatFoodCount = userInfo.catFood;
                    CheckLevelUnlockPageShow();
                });
            }
            else
            {
                CheckLevelUnlockPageShow();
            }
        }

        private void CheckLevelUnlockPageShow()
        {
            // Newly unlocked songs take precedence over the sign-in window.
            var unlockSongIds = AchievementManager.GetInstance().ListNewestUnlockSongIds();
            if (unlockSongIds.Count > 0)
            {
                var levelUnlockPage = WindowManager.Show("LevelUnlockPage", 0.8f);
                levelUnlockPage.GetComponent<LevelUnlockPage>().UpdateData(unlockSongIds);
            }
            else
            {
                var homePage = FindObjectOfType<HomePage>();
                if (homePage == null)
                {
                    // Without a HomePage nothing else will follow, so the mask is lifted here.
                    CloseMask();
                    return;
                }

                homePage.ShowSignWindowOrNot();
            }
        }

        public void CloseMask()
        {
            mask.SetActive(false);
        }

        private void ShakePkBtn()
        {
            // Repeats every 2 s while the PK icon is the unlock sprite. Once it changes, the flag
            // is reset and the repeating call cancelled, though this last call still shakes once.
            if(pkBtnIcon.sprite!=unlockIcon)
            {
                pkBtnBeClicked = true;
                CancelInvoke("ShakePkBtn");
                
            }

            pkBtnIcon.transform.DOShakeRotation(1, new Vector3(0, 0, 30), 10, 90, true).SetEase(Ease.OutQuad);
        }
        
        private void ShakeCatsBtn()
        {
            if(catsBtnIcon.sprite!=unlockIcon)
            {
                catsBtnBeClicked = true;
                CancelInvoke("ShakeCatsBtn");
            }

            catsBtnIcon.transform.DOShakeRotation(1, new Vector3(0, 0, 30), 10, 90, true).SetEase(Ease.OutQuad);
        }

        private void InitBottomBtn(int star)
        {
            // Tab 2 becomes interactable exactly at 20 stars, even while the lock overlay is still
            // shown for an unlock animation to come.
            pageSwitcher.tabBar.buttons[2].GetComponent<Button>().interactable = star >= 20;

            //pk btn是否需求加锁
            var pkLock = NeedLock(star, 20);

            //如果没加锁（说明已经解锁了） 生成解锁icon
            this.pkLock.SetActive(pkLock);

            if (pkLock)
            {
                pkBtnIcon.sprite = lockIcon;
            }
            // A tab unlocked in an earlier visit but not yet acknowledged keeps the unlock icon
            // and resumes shaking below.
            if (!pkBtnBeClicked)
            {
                pkBtnIcon.sprite = unlockIcon;
            }
            
            //这一句需要放在设置sprite后
            pkBtnIcon.SetNativeSize();
            
            if (!pkLock && !pkBtnBeClicked)
            {
                InvokeRepeating("ShakePkBtn", 0f,2f);
            }
            
            
            // Tab 3 (cats) follows the same rules with a threshold of 15 stars.
            pageSwitcher.tabBar.buttons[3].GetComponent<Button>().interactable = star >= 15;
            var catsLock = NeedLock(star, 15);
            this.catsLock.SetActive(catsLock);
            if (catsLock)
            {
                catsBtnIcon.sprite = lockIcon;
            }

            if (!catsBtnBeClicked)
            {
                catsBtnIcon.sprite = unlockIcon;
            }


            catsBtnIcon.SetNativeSize();
            
            if (!catsLock && !catsBtnBeClicked)
            {
                InvokeRepeating("ShakeCatsBtn", 0f, 2f);
            }
        }

        /// <summary>
        /// 决定是否加锁
        /// </summary>
        /// <param name="star"></param>
        /// <param name="standard"></param>
        /// <returns></returns>
        private static bool NeedLock(int star,int standard)
        {
            // The first call seeds the previous star count with the current one, so nothing counts
            // as newly crossed.
            if (lastStarNum == -1)
            {
                lastStarNum = star;
            }
                

            if (star < standard)
                return true;

            // Still locked if the previous check was below the threshold, leaving the reveal to
            // the unlock animation.
            return lastStarNum < standard;

        }

        /// <summary>
        /// 决定是否执行解锁动画
        /// </summary>
        /// <param name="star"></param>
        /// <param name="standard"></param>
        /// <param name="yes"></param>
        /// <param name="no"></param>
        /// <returns></returns>
        private static void IsNeedUnlockAnim(int star,int standard,Action yes,Action no)
        {
            if (lastStarNum == -1)
            {
                lastStarNum = star;
            }
            // Yes only when this call crosses the threshold. For example, with standard 20, 14→21
            // runs yes, while 21→25 and 10→19 run no.
            if (star >= standard && lastStarNum<standard)
            {
                yes();
            }
            else
            {
                no();
            }
        }

        /// <summary>
        /// 刷新pk btn状态
        /// </summary>
        public void CheckPkBtnUnlock()
        {
            var star = Facade.UserService.Get().star;
            // When the 20-star threshold is crossed, the lock is removed, the unlock icon set and
            // the shake started until the icon changes.
            IsNeedUnlockAnim(star, 20, () =>
            {
                
                pkLock.SetActive(false);
                pkBtnIcon.sprite = unlockIcon;

               
                
                pkBtnBeClicked = false;
                InvokeRepeating("ShakePkBtn", 0f, 2f);
            }, () =>
            {
                
                
            });
            
            // Recording the stars here makes the crossing fire only once. CheckCatsBtnUnlock does
            // not record them, so it must run before this method, as Start and OnUserChange do.
            lastStarNum = star;
        }


        /// <summary>
        /// 刷新cats btn状态
        /// </summary>
        public void CheckCatsBtnUnlock()
        {
            var star = Facade.UserService.Get().star;
            // Uses the 15-star threshold with the lastStarNum left by the previous PK check. Going
            // 14→21 unlocks both tabs.
            IsNeedUnlockAnim(star, 15, () =>
            {
                catsLock.SetActive(false);
                catsBtnIcon.sprite = unlockIcon;
                
                catsBtnBeClicked = false;
                
                InvokeRepeating("ShakeCatsBtn", 0f, 2f);
            }, () =>
            {
            
            });
        }
    }
}
