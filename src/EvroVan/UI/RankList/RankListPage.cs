/*
 * Ranking window that shows the current or last season's list, the player's own ranking row, and a
 * Facebook login button when the player has no ranking. Start sets the localized labels, plays the
 * entry transition and loads the current season. The season buttons call into RankListView, and
 * each load's completion callback refreshes the own-row area and shows the no-data mask if the
 * list came back empty. Login goes through FacebookAuth and then the auth service; on success it
 * saves the token and user and reloads the current season.
 */
using static EvroVan.Common.Constant;
using EvroVan.UI.Home;
using EvroVan.VO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Elvinex.UI;
using EvroVan.ThirdPart;
using EvroVan.Service.Impl;
using EvroVan.Manager.Http;
using EvroVan.Manager.Http.Result;
using EvroVan.Manager;
using EvroVan.Auth;

namespace EvroVan.UI.RankList
{
    public class RankListPage : WindowBase
    {
        public SeasonSwitchBar seasonSwitchBar;
        public RankListView rankListView;
        public RankItemRender myRankingInfo;
        public Button loginButton;
        public GameObject noDataMask;
        public Text noDataText;
        public Text RankingText;
        public Text LastSeasonText;
        public Text CurrentSeasonText;

        private void Start()
        {
            LanguageText();
            TransIn();
            // RefreshMyInfo runs here and again whenever a list load completes, because a login in
            // between may have given the player a ranking.
            RefreshMyInfo();
            RefreshRankingList();
        }

        /// <summary>
        /// Shows either the own-ranking row or the login button, depending on whether
        /// RankingService holds a ranking. It also hides the no-data mask so that the caller can
        /// decide again from the new list.
        /// </summary>
        private void RefreshMyInfo()
        {
            var rankingVo = Facade.RankingService.Get();
            if (rankingVo != null)
            {
                HideLoginButton();
                ShowMyRankingInfo();
            }
            else
            {
                HideMyRankingInfo();
                ShowLoginButton();
            }
            noDataMask.SetActive(false);
        }

        private void LanguageText()
        {
            RankingText.text = Facade.LanguageService.GetBaseShowName("Ranking");
            LastSeasonText.text = Facade.LanguageService.GetBaseShowName("LastSeason");
            CurrentSeasonText.text = Facade.LanguageService.GetBaseShowName("CurrentSeason");
        }

        public void LastSeasonBtnClick()
        {
            rankListView.LoadLastSeasonRankList(() =>
            {
                RefreshMyInfo();
                // The mask is shown only after RefreshMyInfo, which has just hidden it, so an
                // empty last-season list ends with the mask visible.
                if (rankListView.dataList.Count == 0)
                    ShowNoDataMask();
            });
        }

        /// <summary>
        /// Reloads the current season along the same path Start uses.
        /// </summary>
        public void CurrentSeasonBtnClick()
        {
            RefreshRankingList();
        }

        private void ShowNoDataMask()
        {
            noDataMask.SetActive(true);
            noDataText.text = Facade.LanguageService.GetBaseShowName("RankListNoDataTip");
        }

        private void ShowMyRankingInfo()
        {
            var rankingVo = Facade.RankingService.Get();
            myRankingInfo.gameObject.SetActive(true);
            myRankingInfo.UpdateData(rankingVo);
        }

        private void ShowLoginButton()
        {
            loginButton.gameObject.SetActive(true);
            // Removing the handler before adding it keeps repeated calls from stacking duplicate
            // listeners on the button.
            loginButton.onClick.RemoveListener(OnFacebookLoginClicked);
            loginButton.onClick.AddListener(OnFacebookLoginClicked);
        }

        private void HideLoginButton()
        {
            loginButton.gameObject.SetActive(false);
            // This clears every listener on the button, not only the login handler.
            loginButton.onClick.RemoveAllListeners();
        }

        private void HideMyRankingInfo()
        {
            myRankingInfo.gameObject.SetActive(false);
        }

        private void RefreshRankingList()
        {
            rankListView.RefreshList(()=>{
                RefreshMyInfo();
                if (rankListView.dataList.Count == 0)
                    ShowNoDataMask();
            });
        }

        public override void Remove()
        {
            // The window is reported as removed and destroyed only after the exit transition
            // completes.
            TransOut(() =>
            {
                OnWindowRemove.Invoke(this, true);
                Destroy(gameObject);
            });
        }
            
       private void OnFacebookLoginClicked(){
            Debug.Log("OnFacebookLoginClicked");
            // A user whose type is not temp already counts as logged in, so no request is made. A
            // null user or a temp user goes on to Facebook login.
            var userInfo = Facade.UserInfoService.Get();
            if(userInfo != null && userInfo.type != Model.UserType.temp ){
                Debug.Log("User has logined");
                return;
            }
            // The loading indicator is hidden later on each outcome: a Facebook cancel, a server
            // reply, or a network failure.
            WindowManager.ShowLoading();
            var readPermissions = new List<FacebookReadPermissions>(){FacebookReadPermissions.public_profile, FacebookReadPermissions.email};
            FacebookAuth.LogInWithReadPermissions(readPermissions, result=>{
                if (Facebook.Unity.FB.IsLoggedIn)
                {
                    var aToken = Facebook.Unity.AccessToken.CurrentAccessToken;
                    Debug.Log(string.Format("aToken userId:{0}", aToken.UserId));
                    FacebookLogin(aToken.UserId, aToken.TokenString);
                }
                else
                {
                    WindowManager.HideLoading();
                    Debug.Log("User cancelled login");
                }
            });
            // Logged as soon as the Facebook login call has been made, whatever the login's
            // outcome.
            AnalyticsManager.Instance.LogSelectContentEvent("pk_ranking_login", "button");
        }

        private void FacebookLogin(string facebookId, string accessToken)
        {
            // The first lambda handles a server reply and the second handles a failed request.
            var callback = new BaseResultWebRequestResult<ElvinexLoginResult>((result) =>
            {
                WindowManager.HideLoading();
                // A reply with a non-success code closes the loading indicator and shows the user
                // no message.
                if (result.code != ResultCode.SUCCESS)
                {
                    return;
                }
                Debug.Log("FacebookLoginSuccess result->" + result);
                Facade.AuthService.SaveToken(result.data.token);
                Facade.UserInfoService.SaveUserInfo(result.data.user, null);
                // Reloading the list also reruns RefreshMyInfo, which swaps the login button for
                // the player's own row once a ranking exists.
                RefreshRankingList();
            }, (code, msg) =>
            {
                WindowManager.HideLoading();
                string showMessage = Facade.LanguageService.GetBaseShowName("NetworkError");
                WindowManager.ShowTip(showMessage, 3);
                Debug.Log("request Fail->" + code + " msg->" + msg);
                AnalyticsManager.Instance.LogSelectContentEvent("rankListPage_login_network_error", "network");
            });

           Facade.AuthService.FacebookLogin(facebookId, accessToken, callback);
        }
    }
}
