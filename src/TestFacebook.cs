/*
 * Test screen for social-network login. Awake runs the auth, HTTP, game config, server config and constant init
 * calls, passing whether this is a debug build, and caches the user info service that Start uses
 * to init user info. The login button asks for the public_profile and email read permissions. When
 * the SDK then reports a logged-in user, the current token's user id and token string go to the
 * auth service's Facebook login request. A reply with code 0 stores the returned token and then
 * reloads user info from the server; failed requests are only logged.
 */
using System.Collections.Generic;
using Facebook.Unity;
using static EvroVan.Common.Constant;
using EvroVan.Auth;
using UnityEngine;
using EvroVan.Common.Event;
using EvroVan.Service;
using EvroVan.Manager.Http;
using EvroVan.Manager.Http.Result;
using EvroVan.UI;
using EvroVan.Common;

public class TestFacebook: MonoBehaviour
{
  private IUserInfoService userInfoService;

  void Awake() {
    FacebookAuth.InitFB();

    EvroVan.Manager.Http.HttpManager.Init();
    EvroVan.Manager.GameConfig.Init();
    EvroVan.Manager.ServerConfig.Init();
    EvroVan.Common.Constant.Init(Debug.isDebugBuild);

    this.userInfoService = Facade.UserInfoService;
  }

    void Start()
    {
        userInfoService.InitUserInfo();
        
    }
  public void onLoginClicked()
  {
    Debug.Log("onLoginClicked");
    List<FacebookReadPermissions> permissions = new List<FacebookReadPermissions>();
    permissions.Add(FacebookReadPermissions.public_profile);
    permissions.Add(FacebookReadPermissions.email);
    FacebookAuth.LogInWithReadPermissions(permissions, AuthCallback);
  }

  public void onLogoutClicked()
  {
    Debug.Log("onLogoutClicked");
    FacebookAuth.Logout();
  }

  private void AuthCallback(ILoginResult result) {
    // Branches on the SDK's current login state rather than on the result object, so any outcome
    // without a logged-in user takes the else path.
    if (FB.IsLoggedIn) {
      var aToken = AccessToken.CurrentAccessToken;
      Debug.Log(string.Format("aToken userId:{0}", aToken.UserId));
      FacebookLogin(aToken.UserId,aToken.TokenString);
    } else {
      Debug.Log("User cancelled login");
    }
  }

  private void FacebookLogin(string facebookId,string accessToken){
    BaseResultWebRequestResult<ElvinexLoginResult> responseListener = new BaseResultWebRequestResult<ElvinexLoginResult>(
         (result) =>
         {
            FacebookLoginSuccess(result);

         },
         requestFail);
    Facade.AuthService.FacebookLogin(facebookId,accessToken, responseListener);
  }

  private void requestFail(int code,string msg){
    UnityEngine.Debug.Log("request Fail->"+code+" msg->"+msg);
  }

      private void FacebookLoginSuccess(BaseResult<ElvinexLoginResult> result)
    {
      // Replies with a non-zero code fall through silently: nothing is saved and nothing is
      // logged.
      if (result.code == ResultCode.SUCCESS){
        UnityEngine.Debug.Log("FacebookLoginSuccess result->" + result);

        Facade.AuthService.SaveToken(result.data.token);
        Facade.UserInfoService.GetFromServer();

      }
    }
}
