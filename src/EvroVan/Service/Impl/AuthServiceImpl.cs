/*
 * Passes login and token-check requests straight to HttpServerManager along with the caller's
 * result callback. It also keeps the auth token cached in memory and backed by storage: GetToken
 * loads the token lazily on first use, SaveToken updates both the memory copy and storage, and
 * clearToken removes it from both.
 */
using EvroVan.Manager.Http;
using EvroVan.Manager.Http.Result;
using EvroVan.Service;
using EvroVan.Service.Common;
using EvroVan.Enumeration;
using UnityEngine;

namespace EvroVan.Service.Impl
{
    public class AuthServiceImpl : IAuthService
    {
        private string token = null;
        public AuthServiceImpl()
        {

        }

        public void UserLogin(BaseResultWebRequestResult<ElvinexLoginResult> result)
        {
            HttpServerManager.UserLogin(result);
        }

        public void FacebookLogin(string facebookId, string accessToken, BaseResultWebRequestResult<ElvinexLoginResult> result)
        {
            HttpServerManager.FacebookLogin(facebookId, accessToken, result);
        }

        public void CheckToken(BaseResultWebRequestResult<CheckTokenResult> result)
        {
            HttpServerManager.UserCheckToken(result);
        }

        public string GetToken()
        {
            // A null stored value leaves the field null, so each later call reads storage again
            // until a token is saved.
            if (token == null)
            {
                token = ServiceDataUtil.Get<string>(StorageKey.TOKEN);
            }

            return token;
        }

        /// <summary>
        /// Sets the memory copy first, because SyncStorage saves the field rather than the
        /// parameter.
        /// </summary>
        public void SaveToken(string token)
        {
            this.token = token;
            SyncStorage();
        }

        public void clearToken()
        {
            this.token = null;
            ServiceDataUtil.Del(StorageKey.TOKEN);
        }

        private void SyncStorage()
        {
            ServiceDataUtil.Save(StorageKey.TOKEN, token);
        }
    }
}
