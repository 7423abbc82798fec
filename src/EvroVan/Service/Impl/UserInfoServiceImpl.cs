/*
 * Holds the player's profile from the server, cached in memory and in local storage, together with
 * the avatar texture downloaded from its URL. InitUserInfo starts a chain: a stored token is
 * validated, and then either kept, swapped for a refreshed one, or replaced through a fresh login.
 * Each branch that succeeds ends in GetFromServer, whose result is stored by SaveUserInfo.
 * SaveUserInfo passes the cup count to the trophy service, saves the profile, drops the old avatar
 * and reloads it. It raises onUserInfoChange only once the avatar attempt has finished. Request
 * failures are logged, and only the callback overload of GetFromServer reports them to a caller.
 */
using System;
using Elvinex.BeanContainer;
using UnityEngine;
using EvroVan.Model;
using EvroVan.Service.Common;
using EvroVan.Manager.Http;
using EvroVan.Manager.Http.Result;
using static EvroVan.Common.Constant;
using Elvinex.Util;
using EvroVan.Common.Event;
using EvroVan.Enumeration;
using EvroVan.Service.InnerInterface;

namespace EvroVan.Service.Impl
{
    [Service]
    public class UserInfoServiceImpl : IUserInfoService
    {
        /// <summary>玩家信息缓存</summary>
        private UserInfo userInfo = null;

        /// <summary>
        /// Downloaded avatar. It is null until a download succeeds and is reset by SaveUserInfo and
        /// clearUserInfo.
        /// </summary>
        private Texture2D userHeadTexture;

        public void InitUserInfo()
        {
            // 判断token是否存在，如果存在就校验，如果校验失败或不存在，进行一次登录
            string token = Facade.AuthService.GetToken();
            // A null token skips validation and goes straight to a login request.
            if (token != null)
            {
                CheckToken();
            }
            else
            {
                UserLogin();
            }
        }

        public void SaveUserInfo(UserInfo userInfo, Action<Texture2D> headCallback = null)
        {
            Debug.Log("SaveUserInfo:" + userInfo);
            this.userInfo = userInfo;
            Facade.TrophyService.Save(userInfo.cup);
            // Clearing the texture first means that, if the new profile has no avatar or the
            // download fails, callbacks get null rather than the previous image.
            this.userHeadTexture = null;
            SyncStorage();
            // onUserInfoChange fires inside the avatar callback, so listeners are told only after
            // the download succeeds or fails.
            InitUserHead( tex =>
            {
                UserInfoEvent.onUserInfoChange.Invoke(userInfo);
                headCallback?.Invoke(tex);
            });
        }

        public void GetFromServer(Action<UserInfo> success, Action<int, string> fail)
        {
            BaseResultWebRequestResult<UserInfo> baseResultWRResult =
                new BaseResultWebRequestResult<UserInfo>(
                    (result) =>
                    {
                        // Code 0 is success. A delivered result with any other code is reported as
                        // -1 "Server error", while transport failures pass on their own code and
                        // message.
                        if (result.code == 0)
                        {
                            this.SaveUserInfo(result.data);
                            success?.Invoke(result.data);
                        }
                        else
                        {
                            fail?.Invoke(-1, "Server error");
                        }
                    },
                    (code, msg) =>
                    {
                        Debug.Log("requestFail code->" + code + " msg->" + msg);
                        fail?.Invoke(code, msg);
                    });
            HttpServerManager.GetUserInfo(baseResultWRResult);
        }

        /// <summary>
        /// Overload used by the token and login chain. A non-zero code is ignored silently and a
        /// failure is only logged.
        /// </summary>
        public void GetFromServer()
        {
            BaseResultWebRequestResult<UserInfo> baseResultWRResult =
                new BaseResultWebRequestResult<UserInfo>(
                    (result) =>
                    {
                        if (result.code == 0)
                        {
                            this.SaveUserInfo(result.data);
                        }
                    },
                    (code, msg) =>
                    {
                        Debug.Log("requestFail code->" + code + " msg->" + msg);
                    });
            HttpServerManager.GetUserInfo(baseResultWRResult);
        }

        public UserInfo Get()
        {
            // Lazy load: the first call reads storage and later calls return the cached object. If
            // storage holds nothing, null is returned and the read is retried on the next call.
            return userInfo ?? (userInfo = ServiceDataUtil.Get<UserInfo>(StorageKey.USER_INFO));
        }

        /// <summary>
        /// 获取微信头像 贴图
        /// </summary>
        /// <param name="callback"></param>
        public void GetHead(Action<Texture2D> callback)
        {
            // The first request starts a download and later ones reuse the cached texture. Each
            // call made while no texture is cached starts its own download.
            if (userHeadTexture == null)
            {
                InitUserHead(callback);
                return;
            }
            
            callback?.Invoke(userHeadTexture);
        }

        public void InitUserHead(Action<Texture2D> callback = null)
        {
            // With no profile or no avatar URL, the callback still runs at once with the current
            // texture, which may be null. The download's success and failure paths both call back
            // as well.
            if (userInfo == null || string.IsNullOrEmpty(userInfo.avatarUrl))
            {
                callback?.Invoke(userHeadTexture);
                return;
            }
            
            HttpManager.GetTexture2D(userInfo.avatarUrl,
                (tex) =>
                {
                    userHeadTexture = tex;
                    callback?.Invoke(userHeadTexture);
                },
                (code, msg) =>
                {
                    callback?.Invoke(userHeadTexture);
                });
        }

        /// <summary>
        /// Removes the cached and stored profile and the avatar. The auth token is not touched
        /// here.
        /// </summary>
        public void clearUserInfo()
        {
            userInfo = null;
            userHeadTexture = null;
            ServiceDataUtil.Del(StorageKey.USER_INFO);
        }

        private void SyncStorage()
        {
            ServiceDataUtil.Save(StorageKey.USER_INFO, userInfo);
        }

        /// <summary>
        /// On code 0: a valid token leads straight to a fetch, and a refreshed token is stored
        /// first and then fetched with. If neither holds, a new login is made. A non-zero code ends
        /// the chain without a fetch.
        /// </summary>
        private void CheckToken()
        {
            BaseResultWebRequestResult<CheckTokenResult> baseResultWRResult =
                new BaseResultWebRequestResult<CheckTokenResult>(
                    (result) =>
                    {
                        if (result.code == 0)
                        {
                            if (result.data.tokenValid)
                            {
                                GetFromServer();
                            }
                            else
                            {
                                if (result.data.tokenRefreshed)
                                {
                                    //保存刷新的token
                                    Facade.AuthService.SaveToken(result.data.newToken);
                                    GetFromServer();
                                }
                                else
                                {
                                    UserLogin();
                                }
                            }
                        }
                    },
                    (code, msg) =>
                    {
                        Debug.Log("requestFail code->" + code + " msg->" + msg);
                    });
            Facade.AuthService.CheckToken(baseResultWRResult);
        }

        /// <summary>
        /// On success the returned token is saved and then the profile is fetched. A non-zero code
        /// or a failure stops the chain, and a failure is only logged.
        /// </summary>
        private void UserLogin()
        {
            BaseResultWebRequestResult<ElvinexLoginResult> baseResultWRResult =
                new BaseResultWebRequestResult<ElvinexLoginResult>(
                    (result) =>
                    {
                        Debug.Log("loginSuccess result->" + result);
                        if (result.code == 0)
                        {
                            Facade.AuthService.SaveToken(result.data.token);
                            GetFromServer();
                        }
                    },
                    (code, msg) =>
                    {
                        Debug.Log("requestFail code->" + code + " msg->" + msg);
                    });
            Facade.AuthService.UserLogin(baseResultWRResult);
        }
    }
}
