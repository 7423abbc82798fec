/*
 * IWebRequestCallback implementation that records the outcome of one request in readable
 * properties and forwards it to optional delegates. OnSuccess and OnFail each set Done, fill
 * Content, HttpCode and ErrMsg, and only then invoke the matching delegate. A caller can therefore
 * either poll the properties or react in the delegate, and the delegate already sees the filled
 * properties.
 */
using UnityEngine;

namespace EvroVan.Manager.Http {
    public class WebRequestResult : IWebRequestCallback {
        private readonly System.Action<string> successAction;
        private readonly System.Action<int, string> failAction;

        public WebRequestResult(System.Action<string> successAction, System.Action<int, string> failAction) {
            this.successAction = successAction;
            this.failAction = failAction;
        }

        public bool Done { get; private set; }
        public bool Success { get; private set; }

        public string Content { get; private set; }
        public int HttpCode { get; private set; }
        public string ErrMsg { get; private set; }

        public virtual void OnSuccess(string content) {
            Debug.Log("WebRequestResult.OnSuccess");
            this.Done = true;
            this.Success = true;

            this.Content = content;
            // On success HttpCode is always 200, not the real status; the actual response code is
            // kept only on failure.
            this.HttpCode = 200;
            this.ErrMsg = string.Empty;

            successAction?.Invoke(Content);
        }

        public virtual void OnFail(int httpCode, string errMsg) {
            Debug.Log("WebRequestResult.OnFail, errMsg=" + errMsg);
            this.Done = true;
            this.Success = false;

            // A failure clears Content to an empty string, so Content never keeps text from an
            // earlier success.
            this.Content = string.Empty;
            this.HttpCode = httpCode;
            this.ErrMsg = errMsg;

            failAction?.Invoke(HttpCode, ErrMsg);
        }

        public override string ToString() {
            // The doubled braces print literal braces around the field list.
            return string.Format("{{Done={0}, Success={1}, Content={2}, HttpCode={3}, ErrMsg={4}}}", Done, Success, Content, HttpCode, ErrMsg);
        }
    }
}
