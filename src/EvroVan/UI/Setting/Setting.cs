/*
 * Drives the settings window. On Start it fills the localized labels, the star, song and cat
 * counts, the sound and language state and the version, then keeps them current through event
 * listeners that OnDestroy removes. Login state decides the layout: a normal-type user gets the
 * nickname, avatar and logout button in six rows, and anyone else gets the login button in five.
 * ResizeContent recomputes the list height whenever that changes. Facebook login runs from
 * OnFacebookLoginClicked through the Facebook SDK to FacebookLogin and the server, then saves the
 * token and user and either backs up or recovers data; logout is confirmed in SignOutWindow, which
 * calls back into Logout.
 */
using UnityEngine;
using DG.Tweening;
using Elvinex.UI;
using EvroVan.Manager;
using EvroVan.Model;
using UnityEngine.UI;
using static EvroVan.Common.Constant;
using System;
using EvroVan.Service;
using EvroVan.Enumeration;
using EvroVan.Common.Event;
using System.Collections.Generic;
using EvroVan.Manager.Audio;
using EvroVan.Manager.Native;
using Facebook.Unity;
using EvroVan.Auth;
using EvroVan.Manager.Http;
using EvroVan.Manager.Http.Result;
using Elvinex.Util;
using EvroVan.Service.Common;
using EvroVan.AdSDK.Common;
using EvroVan.ThirdPart;

namespace EvroVan.UI.Setting
{
    public class Setting : WindowBase
    {
        /// <summary>
        /// Shared by every instance and filled from Facade in Awake, which Unity runs before Start,
        /// so they are set before Start reads them.
        /// </summary>
        private static IUserService userService;
        private static ICheckInService checkInService;
        private static IItemOwnService itemOwnService;
        private static IUserInfoService userInfoService;
        public Elvinex.UI.Images.CircleImage headImg;
        /// <summary>
        /// Avatar from the prefab, captured in Start before any downloaded head replaces it, so
        /// Logout can put it back.
        /// </summary>
        private Sprite defaultSprite;
        public GameObject loginBtn;
        public Text nicknameText;
        public GameObject catCount;
        public GameObject songCount;
        public GameObject starCount;
        /// <summary>
        /// Taps counted by TestBtnsTenClick; nothing here resets it.
        /// </summary>
        private int count;
        private long lastTimestamp;
        private long currentTimestamp;
        public GameObject content;
        public GameObject language;
        public GameObject versionInfo;
        public GameObject logoutBtn;
        // sound
        public GameObject offIcon;
        public GameObject offText;
        public GameObject onIcon;
        public GameObject onText;
        // TestBtn
        public GameObject showPlayCat;
        public GameObject showPlayFX;
        public GameObject adResolve;
        public GameObject clearUserData;
        public GameObject addCatFood;
        public GameObject addCoin;
        public GameObject addLife;
        public GameObject addStar;
        public Text LoginText;
        /// <summary>
        /// Handed to AppUtil.openApp by FeedBackBtnClick together with the schema and web URL
        /// below.
        /// </summary>
        static string facebookPackage = "com.facebook.katana";
        static string facebookSchema = "fb://page/000000000000000";
        static string facebookUrl = "https://www.facebook.com/example-page-000000000000000";
        public Text StarText;
        public Text SongText;
        public Text CatsText;
        public Text SoundText;
        public Text OnText;
        public Text OffText;
        public Text LanguageItemText;
        public Text FeedbackText;
        public Text PrivatePolicyText;
        public Text VersionText;
        public Text LogoutText;

        /// <summary>
        /// Vertical gap added to each 126-unit row when ResizeContent computes the list height.
        /// </summary>
        private readonly int padding = 16;

        private void Awake()
        {
            userService = Facade.UserService;
            checkInService = Facade.CheckInService;
            itemOwnService = Facade.ItemOwnService;
            userInfoService = Facade.UserInfoService;
        }

        void Start()
        {
            LanguageText();
            // Registered so the labels follow later language switches; OnDestroy removes this same
            // delegate.
            GameEvent.OnLanguageChanged.AddListener(LanguageText);
            TransIn(null);
            // Null data makes each handler read the current value from the services instead of
            // from an event payload.
            OnStarChange(null);
            OnSongChange(null);
            OnCatChange(null);
            UserEvent.onStarChange.AddListener(OnStarChange);
            ItemEvent.onCatChange.AddListener(OnCatChange);
            ItemEvent.onSongChange.AddListener(OnSongChange);
            BackupEvent.onUserChange.AddListener(OnUserChange);
            BackupEvent.onItemOwnListChange.AddListener(onItemOwnListChange);
            UserInfo userInfo = userInfoService.Get();
            // Taken before GetHead, whose callback may swap in the downloaded avatar.
            defaultSprite = headImg.sprite;
            if (userInfo != null && userInfo.type == UserType.normal)
            {
                Facade.UserInfoService.GetHead((Texture2D tex) =>
                {
                    // The callback can arrive after the window is destroyed; Unity's overloaded ==
                    // treats the destroyed image as null, so the sprite is left alone.
                    if (headImg == null)
                    {
                        return;
                    }
                    // The rect covers the whole texture, and the zero Vector2 puts the pivot at
                    // the sprite's bottom-left corner.
                    Sprite newSprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2());
                    headImg.sprite = newSprite;
                });
                loginBtn.SetActive(false);
                nicknameText.text = userInfo.nickname;
                nicknameText.gameObject.SetActive(true);
                logoutBtn.SetActive(true);
                // One more row than the logged-out layout, for the logout button made visible just
                // above.
                ResizeContent(6);
            }
            else
            {
                ResizeContent(5);
            }
            starCount.GetComponent<Text>().text = string.Empty + userService.Get().star;
            songCount.GetComponent<Text>().text = string.Empty + itemOwnService.ListItemsByType(ItemType.Song).Count;
            catCount.GetComponent<Text>().text = string.Empty + itemOwnService.ListItemsByType(ItemType.Cat).Count;
            // Index 1 is the second Text under the button, which holds the value. includeInactive
            // is needed because these debug buttons stay inactive until ShowTestBtns runs.
            showPlayFX.GetComponentsInChildren<Text>(true)[1].text = string.Empty + GameConfig.ShowPlayFX;
            showPlayCat.GetComponentsInChildren<Text>(true)[1].text = string.Empty + GameConfig.ShowPlayCat;
            adResolve.GetComponentsInChildren<Text>(true)[1].text = AdDevModeManager.GetStatusString();
            // A second listener on the same event, refreshing the language value shown in the
            // Language row; OnDestroy removes both listeners.
            GameEvent.OnLanguageChanged.AddListener(OnLanguageChange);
            UpdateSoundUI();
            UpdateLanguageUI();
            versionInfo.GetComponentInChildren<Text>().text = Application.version;
        }

        /// <summary>
        /// Sets every static label from the language service by key; runs at Start and on each
        /// language change.
        /// </summary>
        private void LanguageText()
        {
            LoginText.text = Facade.LanguageService.GetBaseShowName("Login");
            StarText.text = Facade.LanguageService.GetBaseShowName("Stars");
            SongText.text = Facade.LanguageService.GetBaseShowName("Songs");
            CatsText.text = Facade.LanguageService.GetBaseShowName("Cats");
            SoundText.text = Facade.LanguageService.GetBaseShowName("Sound");
            OnText.text = Facade.LanguageService.GetBaseShowName("On");
            OffText.text = Facade.LanguageService.GetBaseShowName("Off");
            LanguageItemText.text = Facade.LanguageService.GetBaseShowName("Language");
            FeedbackText.text = Facade.LanguageService.GetBaseShowName("Feedback");
            PrivatePolicyText.text = Facade.LanguageService.GetBaseShowName("PrivacyPolicy");
            VersionText.text = Facade.LanguageService.GetBaseShowName("Version");
            LogoutText.text = Facade.LanguageService.GetBaseShowName("Logout");
        }

        public void FeedBackBtnClick()
        {
            EffectAudioManager.playSound(EffectSound.HomeClickCat);

            AppUtil.openApp(facebookSchema, facebookUrl, facebookPackage);

            AnalyticsManager.Instance.LogSelectContentEvent("setting_feedback", "button");
        }


        public void SoundBtnClick()
        {
            EffectAudioManager.playSound(EffectSound.HomeClickCat);
            // Flips the stored flag. UpdateSoundUI and the analytics branch then re-read it, so
            // both reflect the new value.
            userService.SetSoundOn(!userService.Get().soundOn);
            UpdateSoundUI();
            if (!userService.Get().soundOn)
            {
                AnalyticsManager.Instance.LogSelectContentEvent("setting_sound_off", "button");
            }
            else
            {
                AnalyticsManager.Instance.LogSelectContentEvent("setting_sound_on", "button");
            }
        }


        public void LanguageBtnClick()
        {
            EffectAudioManager.playSound(EffectSound.HomeClickCat);
            WindowManager.Show("LanguageWindow");
            AnalyticsManager.Instance.LogSelectContentEvent("setting_language", "button");
        }

        public void PolicyBtnClick()
        {
            EffectAudioManager.playSound(EffectSound.HomeClickCat);
            // The policy address is the CDN base from DetectLocationUtil with the configured
            // privacy path appended.
            Application.OpenURL(DetectLocationUtil.CdnUrl + GameConfig.PrivacyUrl);
            AnalyticsManager.Instance.LogSelectContentEvent("setting_privacy", "button");
        }

        public void LogoutBtnClick()
        {
            EffectAudioManager.playSound(EffectSound.HomeClickCat);
            // Data is pushed to the server before the confirm dialog opens; the sign-out itself
            // happens only when SignOutWindow.SignOut calls Logout.
            Facade.BackupService.BackupToServer();
            WindowManager.Show("SignOutWindow");
            AnalyticsManager.Instance.LogSelectContentEvent("setting_logout_btn_click", "button");
        }

        public void TestBtnsTenClick()
        {
            // Because of the pre-increment, exactly the tenth tap unlocks the debug buttons; later
            // taps keep counting but never hit 10 again.
            if (++count == 10) ShowTestBtns();
        }
        private void ShowTestBtns()
        {
            showPlayCat.SetActive(true);
            showPlayFX.SetActive(true);
            clearUserData.SetActive(true);
            adResolve.SetActive(true);
            addCatFood.SetActive(true);
            addCoin.SetActive(true);
            addLife.SetActive(true);
            addStar.SetActive(true);
            // Fixed at 14 rows whichever login layout is showing, for example 14 × 142 = 1988
            // units tall.
            ResizeContent(14);
        }

        public void ShowPlayCatBtnClick()
        {
            GameConfig.ShowPlayCat = !GameConfig.ShowPlayCat;
            // The label is refreshed from the toggled value; no includeInactive is passed because
            // the button is active when it is clicked.
            showPlayCat.GetComponentsInChildren<Text>()[1].text = string.Empty + GameConfig.ShowPlayCat;
        }
        public void ShowPlayFXBtnClick()
        {
            GameConfig.ShowPlayFX = !GameConfig.ShowPlayFX;
            showPlayFX.GetComponentsInChildren<Text>()[1].text = string.Empty + GameConfig.ShowPlayFX;
        }

        public void ClearUserDataBtnClick()
        {
            Debug.Log("点击清除用户数据");
            // Wipes both local storage and the cached service data; the window's labels are not
            // refreshed afterwards.
            LocalStorageUtil.DelAll();
            ServiceDataUtil.DelAll();
        }

        public void Ad_ResolveBtnClick()
        {
            // NextStatus advances the ad dev mode and returns the text for the new state, which is
            // shown on the button.
            adResolve.GetComponentsInChildren<Text>()[1].text = AdDevModeManager.NextStatus();
        }

        /// <summary>
        /// Fixed debug grants: 1000 cat food, 100 lives, 1000 coins and 100 stars.
        /// </summary>
        public void AddCatFood()
        {
            userService.IncreaseCatFood(1000);
        }
        public void AddLife()
        {
            userService.IncreaseLife(100);
        }
        public void AddCoin()
        {
            userService.IncreaseCoin(1000);
        }
        public void AddStar()
        {
            userService.AddStar(100);
        }


        private void OnLanguageChange()
        {
            UpdateLanguageUI();
        }

        private void UpdateSoundUI()
        {
            // Exactly one of each on/off pair is active, driven by the stored soundOn flag.
            bool status = userService.Get().soundOn;
            onText.SetActive(status);
            offText.SetActive(!status);
            onIcon.SetActive(status);
            offIcon.SetActive(!status);
        }

        private void UpdateLanguageUI()
        {
            // The stored language may be a code or display text; ParseFromCodeOrText accepts
            // either, and its Text is what gets shown.
            language.GetComponentInChildren<Text>().text = EvroVan.Enumeration.Language.ParseFromCodeOrText(userService.Get().language).Text;
        }

        /// <summary>
        /// Height is (126 + padding) per row: 5 rows give 142 × 5 = 710 and 6 rows give 852. Width
        /// is fixed at 750.
        /// </summary>
        private void ResizeContent(int btnCount)
        {
            content.GetComponent<RectTransform>().sizeDelta = new Vector2(750, (126 + padding) * btnCount);
            // Keeps the world x but moves the content's world y to 0 after every resize.
            content.GetComponent<RectTransform>().position = new Vector2(content.GetComponent<RectTransform>().position.x, 0);
        }

        /// <summary>
        /// 星星数变化
        /// </summary>
        private void OnStarChange(ChangeData data)
        {
            // Null data comes from the first call in Start, so the value is read from the user
            // service; otherwise the event's CurrentValue is used.
            string starCountNum = data == null ? userService.Get().star.ToString() : data.CurrentValue.ToString();
            starCount.GetComponent<Text>().text = starCountNum;
        }

        /// <summary>
        /// 歌曲数量变化
        /// </summary>
        private void OnSongChange(ChangeData data)
        {
            // The payload is ignored and the count is recomputed from owned items of type Song.
            songCount.GetComponent<Text>().text = itemOwnService.ListItemsByType(ItemType.Song).Count.ToString();
        }

        /// <summary>
        /// 猫咪数量变化
        /// </summary>
        private void OnCatChange(ChangeData data)
        {
            catCount.GetComponent<Text>().text = itemOwnService.ListItemsByType(ItemType.Cat).Count.ToString();
        }

        /// <summary>
        /// 用户信息变化监听
        /// </summary>
        private void OnUserChange(User user)
        {
            Debug.Log("setting OnUserChange:" + user);
            // Raised by backup events, so the star count comes from the supplied user rather than
            // from the service.
            starCount.GetComponent<Text>().text = (user.star).ToString();
        }

        /// <summary>
        /// 拥有的Cat或者Item数量发生变化
        /// </summary>
        private void onItemOwnListChange(List<ItemOwn> list)
        {
            Debug.Log("onItemOwnListChange:" + list);
            // Both counts are recounted from the service, not taken from the list passed in.
            songCount.GetComponent<Text>().text = itemOwnService.ListItemsByType(ItemType.Song).Count.ToString();
            catCount.GetComponent<Text>().text = itemOwnService.ListItemsByType(ItemType.Cat).Count.ToString();
        }

        /// <summary>
        /// 窗口销毁时 撤销监听
        /// </summary>
        private void OnDestroy()
        {
            GameEvent.OnLanguageChanged.RemoveListener(LanguageText);
            UserEvent.onStarChange.RemoveListener(OnStarChange);
            ItemEvent.onCatChange.RemoveListener(OnCatChange);
            ItemEvent.onSongChange.RemoveListener(OnSongChange);
            GameEvent.OnLanguageChanged.RemoveListener(OnLanguageChange);
            BackupEvent.onUserChange.RemoveListener(OnUserChange);
            BackupEvent.onItemOwnListChange.RemoveListener(onItemOwnListChange);
        }

        public void CloseWindow()
        {
            // The transition out ends in Remove, which destroys this window; the check-in prompt
            // is checked right after the transition starts.
            TransOut(Remove);
            ShowSignOrNot();
        }

        /// <summary>
        /// 检查是否需要签到 并显示签到窗口
        /// </summary>
        public void ShowSignOrNot()
        {
            Debug.Log("进入检查是否已签到方法");
            UserInfo userInfo = userInfoService.Get();
            // 只有普通用户才需要签到
            if (userInfo != null && userInfo.type == UserType.normal)
            {
                // Sign opens only when IsCheckIn reports no check-in yet; temp users and missing
                // user info skip this.
                if (!checkInService.IsCheckIn())
                {
                    WindowManager.Show("Sign");
                }
            }
        }

        public override void Remove()
        {
            // Notifies listeners with true, whereas SignOutWindow passes false; Destroy runs after
            // the notification.
            OnWindowRemove.Invoke(this, true);
            Destroy(gameObject);
        }

        public void Logout()
        {
            Debug.Log("Logout");
            // Local credentials are cleared before the Facebook session ends and all game data are
            // reset.
            Facade.UserInfoService.clearUserInfo();
            Facade.AuthService.clearToken();
            // 登出fb
            FacebookAuth.Logout();
            // The null-conditional access skips the reset when Facade or its backup service is
            // absent.
            Facade?.BackupService?.ResetAllData();
            loginBtn.SetActive(true);
            nicknameText.gameObject.SetActive(false);
            logoutBtn.SetActive(false);
            // Back to the five-row logged-out layout with the prefab avatar.
            ResizeContent(5);
            headImg.sprite = defaultSprite;
        }

        public void OnFacebookLoginClicked()
        {
            // The loading overlay stays up until one of the callbacks below hides it.
            WindowManager.ShowLoading(0.5f);

            Debug.Log("OnFacebookLoginClicked");

            UserInfo userInfo = Facade.UserInfoService.Get();
            // Any existing user whose type is not temp counts as logged in, so this button then
            // acts as logout.
            if (userInfo != null && userInfo.type != UserType.temp)
            {
                Debug.Log("User has logined");
                Logout();
                return;
            }

            // Requests only the public profile and email read permissions.
            List<FacebookReadPermissions> permissions = new List<FacebookReadPermissions>();
            permissions.Add(FacebookReadPermissions.public_profile);
            permissions.Add(FacebookReadPermissions.email);
            FacebookAuth.LogInWithReadPermissions(permissions, (ILoginResult result) =>
            {
                // Success is judged by FB.IsLoggedIn, not by the result object. The user id and
                // token string go to the server login, which hides the loading overlay itself.
                if (FB.IsLoggedIn)
                {
                    AccessToken currentAccessToken = AccessToken.CurrentAccessToken;
                    Debug.Log(string.Format("login Success userId:{0}", currentAccessToken.UserId));
                    FacebookLogin(currentAccessToken.UserId, currentAccessToken.TokenString);
                }
                else
                {
                    WindowManager.HideLoading();
                    Debug.Log(string.Format("User not login, result:{0}, error:{1}", result.GetType(), result.Error));
                }
            });
            AnalyticsManager.Instance.LogSelectContentEvent("setting_login", "button");
        }

        private void FacebookLogin(string facebookId, string accessToken)
        {
            // In the success callback, a code other than SUCCESS only hides the loading overlay
            // and leaves the UI as it was.
            BaseResultWebRequestResult<ElvinexLoginResult> webRequestResult = new BaseResultWebRequestResult<ElvinexLoginResult>((BaseResult<ElvinexLoginResult> res) =>
            {
                WindowManager.HideLoading();
                if (res.code != ResultCode.SUCCESS)
                {
                    return;
                }
                Debug.Log("FacebookLoginSuccess result->" + res);
                // The token is saved first, then the user info; the avatar callback guards against
                // a destroyed window as in Start.
                Facade.AuthService.SaveToken(res.data.token);
                Facade.UserInfoService.SaveUserInfo(res.data.user, (Texture2D tex) =>
                {
                    if (headImg == null)
                    {
                        return;
                    }
                    Sprite newSprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2());
                    headImg.sprite = newSprite;
                });
                loginBtn.SetActive(false);
                nicknameText.text = res.data.user.nickname;
                nicknameText.gameObject.SetActive(true);
                logoutBtn.SetActive(true);
                ResizeContent(6);
                // A new server account receives this device's data through a backup, while an
                // existing account is recovered from the server.
                if (res.data.newUser)
                {
                    Facade.BackupService.BackupToServer();
                }
                else
                {
                    Facade.BackupService.RecoverFromServer();
                }
            }, (int code, string msg) =>
            {
                // The failure callback hides loading, shows the localized network error tip for 3
                // seconds and logs the code and message.
                WindowManager.HideLoading();
                string moreText = Facade.LanguageService.GetBaseShowName("NetworkError");
                WindowManager.ShowTip(moreText, 3f);
                Debug.Log("request Fail->" + code + " msg->" + msg);
                AnalyticsManager.Instance.LogSelectContentEvent("setting_login_network_error", "network");
            });
            // Sends the request; the two callbacks above handle its outcome.
            Facade.AuthService.FacebookLogin(facebookId, accessToken, webRequestResult);
        }
    }
}
