/*
 * Maps the game server's HTTP API onto typed calls. Each public endpoint method builds a path
 * under baseUrl and puts its parameters in a query string for GET or a form body for POST. It then
 * hands a BaseResultWebRequestResult to HttpManager, so the JSON reply arrives deserialized as
 * BaseResult<T>. Every request goes through the Get and Post helpers at the bottom, which add the
 * auth header when a token exists and apply the default timeout. All calls are asynchronous, and
 * results come back only through the passed result object.
 */
using Elvinex.Util;
using EvroVan.Common;
using EvroVan.Manager.Http.Result;
using EvroVan.Model;
using EvroVan.Service.Impl;
using System.Collections.Generic;
using UnityEngine;

namespace EvroVan.Manager.Http {
    public static class HttpServerManager {
        /// <summary>
        /// Read again on every request, so a change in the server config applies to the next call;
        /// when no Http server is configured, a built-in default base is used.
        /// </summary>
        private static string baseUrl {
            get {
                return ServerConfig.GetFirstServerUrl(ServerConfig.ServerType.Http)
                        ?? "http://evrovan-http.example";
            }
        }

        public static void GetUserInfo(BaseResultWebRequestResult<UserInfo> result) {
            string url = baseUrl + "/api/user/info";
            Get(url, result);
        }

        /// <summary>
        /// Sends no parameters; the only credential that goes with it is the Auth header, when
        /// GetHeaderDict finds a token.
        /// </summary>
        public static void UserLogin(BaseResultWebRequestResult<ElvinexLoginResult> result) {
            string url = baseUrl + "/api/user/login";
            Get(url, result);
        }

        public static void UserCheckToken(BaseResultWebRequestResult<CheckTokenResult> result) {
            string url = baseUrl + "/api/user/check_token";
            Get(url, result);
        }

        /// <summary>
        /// Both values travel as form fields in the POST body, encoded by UnityWebRequest.
        /// </summary>
        public static void FacebookLogin(string facebookId, string accessToken, BaseResultWebRequestResult<ElvinexLoginResult> result) {
            string url = baseUrl + "/api/facebook/login";
            Dictionary<string, string> form = new Dictionary<string, string>();
            form.Add("facebookId", facebookId);
            form.Add("accessToken", accessToken);
            Post(url, form, result);
        }

        /// <summary>
        /// Example: page 2, season 5, size 20 produce
        /// ".../api/rank/list?page=2&amp;seasonId=5&amp;size=20".
        /// </summary>
        public static void RankList(int page, int seasonId, int size, BaseResultWebRequestResult<RankListResult> result) {
            string url = baseUrl + "/api/rank/list";
            Dictionary<string, string> query = new Dictionary<string, string> {
                { "page", page.ToString() },
                { "seasonId", seasonId.ToString() },
                { "size", size.ToString() }
            };
            Get(url, query, result);
        }

        public static void SeasonGetCurrent(BaseResultWebRequestResult<CurrentSeasonResult> result) {
            string url = baseUrl + "/api/season/get_current";
            Get(url, result);
        }

        public static void seasonGetCup(int seasonId, BaseResultWebRequestResult<PlaySeason> result) {
            string url = baseUrl + "/api/season/get_cup";
            Dictionary<string, string> query = new Dictionary<string, string> {
                { "seasonId", seasonId.ToString() }
            };
            Get(url, query, result);
        }

        public static void seasonAwarded(int seasonId, BaseResultWebRequestResult<bool> result) {
            string url = baseUrl + "/api/season/awarded";
            Dictionary<string, string> form = new Dictionary<string, string> {
                { "seasonId", seasonId.ToString() }
            };
            Post(url, form, result);
        }

        public static void SeasonGetPrev(int seasonId, BaseResultWebRequestResult<int> result) {
            string url = baseUrl + "/api/season/get_prev";
            Dictionary<string, string> query = new Dictionary<string, string> {
                { "seasonId", seasonId.ToString() }
            };
            Get(url, query, result);
        }

        public static void GetUserBackupData(BaseResultWebRequestResult<string> result) {
            string url = baseUrl + "/api/user/get_data";
            Get(url, result);
        }

        /// <summary>
        /// The whole JSON document travels as a single form field named "data".
        /// </summary>
        public static void SaveBackupData(string dataJson, BaseResultWebRequestResult<string> result) {
            string url = baseUrl + "/api/user/save_data";
            var form = new Dictionary<string, string>();
            form.Add("data", dataJson);
            Post(url, form, result);
        }

        /// <summary>
        /// These helpers are public, so other code can send any URL with the same auth header and
        /// timeout.
        /// </summary>
        public static void Get(string url, IWebRequestCallback callback) {
            HttpManager.Get(url, callback, GetHeaderDict(), HttpManager.WEB_REQUEST_TIMEOUT);
        }

        public static void Get(string url, Dictionary<string, string> queryDict, IWebRequestCallback callback) {
            HttpManager.Get(url, queryDict, callback, GetHeaderDict(), HttpManager.WEB_REQUEST_TIMEOUT);
        }

        public static void Post(string url, Dictionary<string, string> formFields, IWebRequestCallback callback) {
            HttpManager.Post(url, formFields, callback, GetHeaderDict(), HttpManager.WEB_REQUEST_TIMEOUT);
        }

        /// <summary>
        /// Returns null, meaning no headers, when the facade, the auth service or the token is
        /// missing, so such requests go out without auth; otherwise it returns a single "Auth"
        /// header that carries the raw token.
        /// </summary>
        private static Dictionary<string, string> GetHeaderDict() {
            if (Constant.Facade == null || Constant.Facade.AuthService == null) {
                return null;
            }

            string token = Constant.Facade.AuthService.GetToken();
            return token != null ? new Dictionary<string, string>() { { "Auth", token } } : null;
        }
    }
}
