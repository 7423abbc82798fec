/*
 * Wraps UnityWebRequest so that static callers can issue GET, form POST and texture downloads
 * without owning a MonoBehaviour. Init finds or creates a single HttpManager component, and every
 * request runs as a coroutine on it. Get, Post and GetTexture2D start a coroutine and return at
 * once; the result arrives later through an IWebRequestCallback or the supplied delegates. Init
 * must run before any request, because each request is started on the stored instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace EvroVan.Manager.Http {
    public class HttpManager : MonoBehaviour {
        private static HttpManager instance;

        /// <summary>
        /// Timeout in seconds, assigned to UnityWebRequest.timeout; it is the default for both Get
        /// overloads and for Post.
        /// </summary>
        public const int WEB_REQUEST_TIMEOUT = 5;

        private HttpManager() { }

        public static void Init() {
            Debug.Log("WebRequestManager Init");

            if (instance != null) {
                Debug.Log("instance not null, don't need init");
                return;
            }

            instance = Elvinex.Util.GameObjectUtil.GetInstanceOrCreate<HttpManager>();
        }

        /// <summary>
        /// BuildUrl appends the query values exactly as given, without URL encoding.
        /// </summary>
        public static void Get(string url, Dictionary<string, string> queryDict, IWebRequestCallback callback, Dictionary<string, string> headerDict = null, int timeout = WEB_REQUEST_TIMEOUT) {
            url = BuildUrl(url, queryDict);
            Get(url, callback, headerDict, timeout);
        }

        public static void Get(string url, IWebRequestCallback callback, Dictionary<string, string> headerDict = null, int timeout = WEB_REQUEST_TIMEOUT) {
            Debug.Log("Get url=" + url);
            instance.StartCoroutine(RealGet(url, callback, headerDict, timeout));
        }

        private static IEnumerator RealGet(string url, IWebRequestCallback callback, Dictionary<string, string> headerDict, int timeout) {
            using (UnityWebRequest webRequest = UnityWebRequest.Get(url)) {
                AddHeader(webRequest, headerDict);
                webRequest.timeout = timeout;

                yield return webRequest.SendWebRequest();

                // A network error and an HTTP error status both go to OnFail with the response
                // code; exactly one of OnFail or OnSuccess runs per request, and OnSuccess gets
                // the body as text.
                if (webRequest.isNetworkError || webRequest.isHttpError) {
                    Debug.LogWarningFormat("Request fail, url={0}, error={1}", webRequest.url, webRequest.error);
                    callback.OnFail((int)webRequest.responseCode, webRequest.error);
                }
                else {
                    Debug.Log("Request success, url=" + webRequest.url);
                    callback.OnSuccess(webRequest.downloadHandler.text);
                }
            }
        }

        public static void Post(string url, Dictionary<string, string> formFields, IWebRequestCallback callback, Dictionary<string, string> headerDict = null, int timeout = WEB_REQUEST_TIMEOUT) {
            Debug.Log("Post url=" + url);
            instance.StartCoroutine(RealPost(url, formFields, callback, headerDict, timeout));
        }

        private static IEnumerator RealPost(string url, Dictionary<string, string> formFields, IWebRequestCallback callback, Dictionary<string, string> headerDict, int timeout) {
            // The dictionary overload of UnityWebRequest.Post sends the fields as an
            // application/x-www-form-urlencoded body.
            using (UnityWebRequest webRequest = UnityWebRequest.Post(url, formFields)) {
                AddHeader(webRequest, headerDict);
                webRequest.timeout = timeout;

                yield return webRequest.SendWebRequest();

                if (webRequest.isNetworkError || webRequest.isHttpError) {
                    // Post logs failures as errors, while Get logs them as warnings.
                    Debug.LogErrorFormat("Request fail, url={0}, error={1}", webRequest.url, webRequest.error);
                    callback.OnFail((int)webRequest.responseCode, webRequest.error);
                }
                else {
                    Debug.Log("Request success, url=" + webRequest.url);
                    callback.OnSuccess(webRequest.downloadHandler.text);
                }
            }
        }


        /// <summary>
        /// Unlike Get and Post, this sends no custom headers and uses no timeout; either callback
        /// may be null.
        /// </summary>
        public static void GetTexture2D(string uri, System.Action<Texture2D> callback,System.Action<int,string>  failCallback =null) {
            instance.StartCoroutine(GetImage(uri, callback, failCallback));
        }
        private static IEnumerator GetImage(string uri, System.Action<Texture2D> callback, System.Action<int, string> failCallback) {
            using (var www = UnityWebRequestTexture.GetTexture(uri)) {
                yield return www.SendWebRequest();

                if (www.isNetworkError || www.isHttpError) {
                    failCallback?.Invoke((int)www.responseCode, www.error);
                    Debug.Log(string.Format("GetImage error:{0}", www.error));
                }
                else {
                    var texture = DownloadHandlerTexture.GetContent(www);
                    callback?.Invoke(texture);
                }
            }
        }

        private static string BuildUrl(string url, Dictionary<string, string> queryDict) {
            if (queryDict == null) {
                return url;
            }

            string query = string.Empty;
            foreach (string key in queryDict.Keys) {
                if (query.Length > 0) {
                    query += "&";
                }

                query = query + key + "=" + queryDict[key];
            }

            if (url.Contains("?")) {
                url = url + "&" + query;
            }
            else {
                url = url + "?" + query;
            }
            return url;
        }

        /// <summary>
        /// A null dictionary means no extra headers; each entry goes through SetRequestHeader, so
        /// the key must be a header name that UnityWebRequest accepts.
        /// </summary>
        private static void AddHeader(UnityWebRequest request, Dictionary<string, string> headerDict) {
            if (headerDict == null) {
                return;
            }

            foreach (string key in headerDict.Keys) {
                request.SetRequestHeader(key, headerDict[key]);
            }
        }
    }
}
