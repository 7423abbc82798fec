/*
 * Callback pair for one web request: body text on success, HTTP code and message on failure.
 */
namespace EvroVan.Manager.Http
{
    public interface IWebRequestCallback
    {
        // 成功回调
        void OnSuccess(string content);

        // 失败回调
        void OnFail(int httpCode, string errMsg);
    }
}
