/*
 * Drives the home screen: it shows the current home song's name and star rating, the player's star
 * count and head image, the cat-random button and the Enjoying-mode lock icon, and it sends the
 * play, sign, cat and info buttons to their windows. Start reads user, song and cat data from the
 * Facade services and subscribes to language, star, backup and user-info events, and OnDestroy
 * unsubscribes them. Opening popups form a chain: ShowSignWindowOrNot may open Sign, and removing
 * Sign calls CheckFirstShowCatRandomWindow. That may open the cat window, or it moves on to
 * CheckEnjoyingBtnUnlock, which closes the Home mask, after an unlock fade when the star count
 * first reaches 10.
 */
using System;
using EvroVan.Auth;
using static EvroVan.Common.Constant;
using EvroVan.Common.Event;
using EvroVan.Manager;
using EvroVan.Manager.Audio;
using EvroVan.Model;
using EvroVan.Service;
using EvroVan.ThirdPart;
using EvroVan.UI.Cat;
using EvroVan.VO;
using DG.Tweening;
using Elvinex.Util;
using Newtonsoft.Json;
using ServiceStack.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace EvroVan.UI.Home
{
    public class HomePage : MonoBehaviour
    {
        public GameObject stars;

        public Text songName;

        public Button playBtn;

        public Image enjoyingBtnIcon;

        public Sprite lockCd;
        public Sprite unlockCd;

        public Sprite starLight;


        public Sprite starDark;

        public Text star;

        // 头像相关
        public Image headImg;
        public Sprite defaultHeadImg;

        // 猫猫相关
        public GameObject littleCat;
        public GameObject catRandomBtn;

        private SongVO songVo;

        private ISongService songService;

        /// <summary>
        /// The services are static, so all HomePage instances share them, and each Awake assigns
        /// them again.
        /// </summary>
        static IUserService userService;

        static ICheckInService checkInService;

        static ICatRandomService catRandomService;


        /// <summary>
        /// Holds the star count seen at the last unlock check, where -1 means it has not been read
        /// yet. Because it is static it survives the page being rebuilt, so the unlock fade plays
        /// on the call that first sees 10 or more stars and not again while stars stay at 10 or
        /// above.
        /// </summary>
        private static int lastStarNum = -1;
        /// <summary>
        /// Set once the Sign window has opened on its own. Because it is static, later visits to
        /// the page skip straight to the cat check.
        /// </summary>
        private static bool hasOpenApp;
        public Text EnjoyingText;
        public Text PlayText;

        /// <summary>
        /// The services are fetched here so they are ready before Start and the button handlers use
        /// them.
        /// </summary>
        private void Awake()
        {
            userService = Facade.UserService;
            checkInService = Facade.CheckInService;
            songService = Facade.SongService;
            catRandomService = Facade.CatRandomService;
            FacebookAuth.InitFB();
        }

        void Start()
        {
            LanguageText();
            GameEvent.OnLanguageChanged.AddListener(LanguageText);
            // The scene's starting sprite is kept as the fallback for when no head texture is
            // available.
            defaultHeadImg = headImg.sprite;

            var user = userService.Get();
            if (star != null)
            {
                star.text = user.star.ToString();
            }

            songVo = songService.GetHomeSongVo();

            UpdateView();

            UserInfo userInfo = Facade.UserInfoService.Get();
            if (userInfo != null)
            {
                // The head loads through a callback. Once the page's objects are destroyed,
                // headImg compares equal to null, so a late callback does nothing.
                Facade.UserInfoService.GetHead((headTexture) =>
                {
                    if (headImg == null)
                    {
                        return;
                    }

                    if (headTexture != null)
                    {
                        // The sprite covers the whole texture, with its pivot at the bottom-left
                        // corner (0,0).
                        Sprite headSprite = Sprite.Create(headTexture,
                            new Rect(0, 0, headTexture.width, headTexture.height),
                            new Vector2(0, 0));
                        headImg.sprite = headSprite;
                    }
                    else
                    {
                        headImg.sprite = defaultHeadImg;
                    }
                });
            }

            playBtn.onClick.AddListener(OnPlayBtnClick);
            // Language changes trigger both LanguageText and UpdateView, so the button labels and
            // the song name are both refreshed.
            GameEvent.OnLanguageChanged.AddListener(UpdateView);

            CatRandomWindow.onHideCatRandomBtnEvent.AddListener(HideCatRandomWindow);
            UserEvent.onStarChange.AddListener(OnStarChange);
            BackupEvent.onUserChange.AddListener(OnUserChange);
            BackupEvent.onSongListChange.AddListener(OnSongListChange);
            UserInfoEvent.onUserInfoChange.AddListener(onUserInfoChange);

            // The lock icon is set here without animation; the fade from locked to unlocked
            // happens later, in CheckEnjoyingBtnUnlock.
            InitEnjoyingBtn();
            ShowCatRandomWindowOrNot();
        }

        void LanguageText()
        {
            EnjoyingText.text = Facade.LanguageService.GetBaseShowName("Enjoying");
            PlayText.text = Facade.LanguageService.GetBaseShowName("Play");
        }

        void OnSongListChange()
        {
            Debug.Log("home page OnSongListChange:");

            // When the song list changes, the home song is looked up again instead of reusing the
            // old SongVO.
            songVo = songService.GetHomeSongVo();
            UpdateView();
        }

        private void onUserInfoChange(UserInfo userInfo)
        {
            Debug.Log("onUserInfoChange:" + userInfo);
            Facade.UserInfoService.GetHead((tex) =>
            {
                if (headImg == null)
                {
                    return;
                }

                if (tex == null)
                {
                    headImg.sprite = defaultHeadImg;
                    return;
                }

                Sprite headSprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0, 0));
                headImg.sprite = headSprite;
            });
        }

        void OnUserChange(User user)
        {
            Debug.Log("homepage onUserChange:" + user);
            star.text = user.star.ToString();
        }

        // 只更新歌单数据，不做请求
        void UpdateView()
        {
            // Star images under stars are lit in order: image i is lit when i+1 is at most
            // songVo.star. With 3 images and a rating of 2, the first two are light and the third
            // is dark.
            songName.text = songVo.showName;
            Image[] imgs = this.stars.GetComponentsInChildren<Image>();
            for (int i = 0; i < imgs.Length; i++)
            {
                var starNum = i + 1;
                imgs[i].sprite = starNum <= songVo.star ? starLight : starDark;
            }
        }

        public void ShowSignWindowOrNot()
        {
            // Sign opens on its own at most once while the static flag stays unset, and not at all
            // once today's check-in is done. In those cases the chain moves straight to the
            // cat-window check.
            if (hasOpenApp || checkInService.IsCheckIn())
            {
                CheckFirstShowCatRandomWindow();
                return;
            }

            // The flag is set before showing, so a second call cannot open Sign again. When Sign
            // is removed, it calls CheckFirstShowCatRandomWindow.
            hasOpenApp = true;
            WindowManager.Show("Sign", 0.8f);
        }

        public void ShowCatRandomWindowOrNot()
        {
            // The button and the little cat are shown only while a trigger cat exists, and the
            // button then pulses.
            var showBtn = catRandomService.Get().triggerCat != null;
            catRandomBtn.SetActive(showBtn);
            littleCat.SetActive(showBtn);
            if (showBtn == true)
            {
                CatRandomBtnAnim();
            }
        }

        public void CheckFirstShowCatRandomWindow()
        {
            if (catRandomService.Get().triggerCat == null)
            {
                CheckEnjoyingBtnUnlock();
                return;
            }

            // The cat window opens on its own only the first time, and the flag is stored through
            // the service before the window shows. When the window opens, this method does not go
            // on to CheckEnjoyingBtnUnlock.
            if (catRandomService.Get().firstShow == false)
            {
                catRandomService.SetFirstShowTrue();
                WindowManager.Show("CatRandomWindow", 0.8f);
            }
            else
            {
                CheckEnjoyingBtnUnlock();
            }
        }

        public void InitEnjoyingBtn()
        {
            User user = userService.Get();
            if (lastStarNum == -1)
            {
                lastStarNum = user.star;
            }

            // Enjoying mode unlocks at 10 stars. If the user already has 10 but lastStarNum was
            // below 10, the locked icon stays so that CheckEnjoyingBtnUnlock can animate the
            // change.
            if (user.star < 10)
            {
                enjoyingBtnIcon.sprite = lockCd;
            }
            else
            {
                enjoyingBtnIcon.sprite = lastStarNum < 10 ? lockCd : unlockCd;
            }
        }

        public void CheckEnjoyingBtnUnlock()
        {
            var home = FindObjectOfType<Home>();
            var user = userService.Get();
            if (lastStarNum == -1)
            {
                lastStarNum = user.star;
            }

            // This runs only on the call that sees stars cross 10. For example, with lastStarNum 8
            // and star 12, it shows the locked icon, fades it out over 0.5 s, swaps to the
            // unlocked icon, fades it in over 0.5 s, then closes the Home mask. Every other case
            // closes the mask at once.
            if (user.star >= 10 && lastStarNum < 10)
            {
                enjoyingBtnIcon.sprite = lockCd;
                enjoyingBtnIcon.DOFade(0f, 0.5f).OnComplete(() =>
                {
                    enjoyingBtnIcon.sprite = unlockCd;
                    enjoyingBtnIcon.DOFade(1f, 0.5f).OnComplete(home.CloseMask);
                });
                
            }
            else
            {
                home.CloseMask();
            }

            // The count is recorded after the check, so the crossing animation is not repeated on
            // later calls.
            lastStarNum = user.star;
        }

        void HideCatRandomWindow()
        {
            Debug.Log("收到事件隐藏随机窗口按钮");
            catRandomBtn.SetActive(false);
            littleCat.SetActive(false);
        }

        public void CatRandomBtnAnim()
        {
            // Scales the button to 1.3 over 0.8 s and repeats forever. With DOTween's default
            // restart loop, the button snaps back to its start scale each cycle.
            catRandomBtn.GetComponent<RectTransform>().DOScale(1.3f, 0.8f).SetEase(Ease.Linear).SetLoops(-1);
        }

        public void OnPlayBtnClick()
        {
            EffectAudioManager.playSound(EffectSound.CommonClickPianoSound, 1.0f, "audios/effect_sounds");
            // The song starts only if life covers the energy cost; otherwise Home handles the
            // shortfall. The analytics event is logged either way.
            if (userService.Get().life >= GameConfig.PlaySongEnergyCost)
            {
                WindowManager.PlaySingleGame(songVo.id);
            }
            else
            {
                Home.onLifeNotEnough.Invoke();
            }
            AnalyticsManager.Instance.LogSelectContentEvent("home_play", "button");
        }

        public void SignBtnClick()
        {
            EffectAudioManager.playSound(EffectSound.CommonClickPianoSound, 1.0f, "audios/effect_sounds");
            WindowManager.Show("Sign", 0.8f);
        }

        public void CatRandomWindowBtnClick()
        {
            WindowManager.Show("CatRandomWindow", 0.8f);
            AnalyticsManager.Instance.LogSelectContentEvent("home_cat_random", "button");
        }

        public void EnjoyingBtnClick()
        {
            EffectAudioManager.playSound(EffectSound.CommonClickPianoSound, 1.0f, "audios/effect_sounds");
            // The lock state is read from the icon sprite, so it follows whatever InitEnjoyingBtn
            // or CheckEnjoyingBtnUnlock set last. The tip fills the {[NUM]} placeholder with the
            // same 10-star threshold.
            if (enjoyingBtnIcon.sprite == lockCd)
            {
                var title = Facade.LanguageService.GetBaseShowName("UnlockTipTitle");
                var content = Facade.LanguageService.GetBaseShowName("EnjoyingModeUnlockTipContent");
                WindowManager.ShowTip(title, content.Replace("{[NUM]}", "10"));
            }
            else
            {
                WindowManager.PlayAppreciateGame(0);
                AnalyticsManager.Instance.LogSelectContentEvent("home_enjoying", "button");
            }
        }

        public void MyInfoClick()
        {
            EffectAudioManager.playSound(EffectSound.CommonClickPianoSound, 1.0f, "audios/effect_sounds");
            WindowManager.Show("SettingPage", 0.2f, 0f);
            AnalyticsManager.Instance.LogSelectContentEvent("home_my_info", "button");
        }

        /// <summary>
        /// The events are reached through their types and outlive this page, so every listener
        /// added in Start is removed here to stop calls into a destroyed page.
        /// </summary>
        private void OnDestroy()
        {
            GameEvent.OnLanguageChanged.RemoveListener(LanguageText);
            GameEvent.OnLanguageChanged.RemoveListener(UpdateView);
            CatRandomWindow.onHideCatRandomBtnEvent.RemoveListener(HideCatRandomWindow);
            UserEvent.onStarChange.RemoveListener(OnStarChange);
            BackupEvent.onUserChange.RemoveListener(OnUserChange);
            BackupEvent.onSongListChange.RemoveListener(OnSongListChange);
            UserInfoEvent.onUserInfoChange.RemoveListener(onUserInfoChange);
        }

        void OnStarChange(ChangeData data)
        {
            // Counts the shown number from its current text to the new value over 2.5 s with an
            // ease-out, cutting each float step down to an int. Going from 5 to 15, for example,
            // it climbs quickly and then slows near 15.
            DOTween.To(x =>
                {
                    star.text = ((int)x).ToString();
                }, int.Parse(star.text), data.CurrentValue, 2.5f)
                .SetEase(Ease.OutCubic);
        }
    }
}
