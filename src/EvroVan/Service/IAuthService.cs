/*
 * Login and token handling. Guest and Facebook logins and token checks report through a result
 * callback instead of a return value, so the caller must carry on inside that callback. The token
 * itself is read, saved and cleared synchronously in the local cache.
 */
using System;
using EvroVan.Manager.Http;
using EvroVan.Manager.Http.Result;

namespace EvroVan.Service
{
    public interface IAuthService
    {
        /// <summary>
        /// 默认游客登录
        /// </summary>
        void UserLogin(BaseResultWebRequestResult<ElvinexLoginResult> result);

        /// <summary>
        /// FB新登录
        /// </summary>
        void FacebookLogin(String userId, String accessToken, BaseResultWebRequestResult<ElvinexLoginResult> result);

        /// <summary>
        /// 校验登录状态
        /// </summary>
        void CheckToken(BaseResultWebRequestResult<CheckTokenResult> result);

        /// <summary>
        /// 获取token 
        /// </summary>
        /// <returns></returns>
        string GetToken();

        /// <summary>
        /// 保存token
        /// </summary>
        /// <param name="token"></param>
        void SaveToken(string token);

        /// <summary>
        /// 清除本地缓存的所有token
        /// </summary>
        void clearToken();
    }
}
