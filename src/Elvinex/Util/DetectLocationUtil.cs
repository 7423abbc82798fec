/*
 * Looks up the device's country in the background. Init sends an HTTP GET whose JSON reply is read
 * as a string dictionary, and the countryCode entry is stored in a static field. A request error,
 * an unreadable body or an empty body each fall back to US. The reply comes back asynchronously,
 * so currentCountryCode stays null until one of the callbacks runs. CdnUrl is unrelated to this
 * flow and is resolved once from ServerConfig when the type is initialized.
 */
using System.Collections.Generic;
using EvroVan.Manager;
using EvroVan.Manager.Http;
using UnityEngine;

namespace Elvinex.Util
{
    public static class DetectLocationUtil
    {
        /// <summary>
        /// The fixed host is used only when ServerConfig returns null; an empty string from
        /// ServerConfig is kept as is.
        /// </summary>
        public static readonly string CdnUrl = ServerConfig.GetFirstServerUrl(ServerConfig.ServerType.Cdn) ?? "http://cdn-host.example";
        private const string DETECT_URL = "http://ip-api.com/json";
        private const string COUNTRY_CODE_KEY = "countryCode";
        private const string COUNTRY_CODE_VALUE_CN = "CN";
        private const string COUNTRY_CODE_VALUE_US = "US";

        /// <summary>
        /// Null until Detect's success or failure callback runs; only those callbacks write it.
        /// </summary>
        private static string currentCountryCode;

        public static void Init()
        {
            Detect();
        }

        private static bool IsChina => currentCountryCode == COUNTRY_CODE_VALUE_CN;

        private static void Detect()
        {
            HttpManager.Get(DETECT_URL, new WebRequestResult(content =>
            {
                try
                {
                    // JsonUtil already catches parse errors and returns null for empty or bad
                    // content. A null dict makes ContainsKey throw, and the catch below then
                    // applies the US default.
                    var dict = JsonUtil.DeserializeFromString<Dictionary<string, string>>(content);
                    if (dict.ContainsKey(COUNTRY_CODE_KEY))
                    {
                        currentCountryCode = dict[COUNTRY_CODE_KEY];
                    }
                    else
                    {
                        // A valid object without a countryCode entry also ends as US, but goes
                        // straight here instead of through SetDefault's log.
                        currentCountryCode = COUNTRY_CODE_VALUE_US;
                    }
                    Debug.LogFormat("currentCountryCode:{0}", currentCountryCode);
                }
                catch (System.Exception e)
                {
                    Debug.LogWarningFormat("JsonConvert fail, exception={0}, content={1}", e.Message, content);
                    SetDefault();
                }
            }, (httpCode, errMsg) =>
            {
                Debug.LogWarningFormat("Request DETECT_URL[{0}] fail", DETECT_URL);
                SetDefault();
            }), null, 5);
        }

        private static void SetDefault()
        {
            Debug.LogFormat("set default CountryCode to {0}", COUNTRY_CODE_VALUE_US);
            currentCountryCode = COUNTRY_CODE_VALUE_US;
        }
    }
}
