namespace EvroVan.Manager.Http.Result
{
    /// <summary>
    /// 请求返回结果码
    /// </summary>
    public enum ResultCode
    {
        /// 成功
        SUCCESS = 0,
        /// 失败
        ERROR = 500,
        /// 未找到
        NOT_FOUND = 404,
        /// 未登录
        NOT_LOGIN = 10001,
        /// 没有保存过的数据
        NO_SAVED_DATA = 10003
    }
}
