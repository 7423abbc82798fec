/*
 * Adapts the string-based WebRequestResult into typed callbacks by deserializing the response body
 * as JSON before handing it on. BaseResultWebRequestResult fixes the target type to the server's
 * BaseResult<T> envelope.
 */
using Elvinex.Util;
using EvroVan.Manager.Http.Result;
using System;
using UnityEngine;

namespace EvroVan.Manager.Http {
    public class JsonWebRequestResult<T> : WebRequestResult {
        public JsonWebRequestResult(System.Action<T> successAction, System.Action<int, string> failAction)
            : base((string content) => {
                T result;
                try {
                    result = JsonUtil.DeserializeFromString<T>(content);
                } catch (Exception e) {
                    Debug.LogWarningFormat("DeserializeObject fail, {0}", e.Message);
                    failAction?.Invoke(-1, e.Message);
                    return;
                }
                successAction?.Invoke(result);
            }, failAction) { }
    }

    public class BaseResultWebRequestResult<T> : JsonWebRequestResult<BaseResult<T>> {
        public BaseResultWebRequestResult(Action<BaseResult<T>> successAction, Action<int, string> failAction) : base(successAction, failAction) { }
    }
}
