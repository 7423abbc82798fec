namespace EvroVan.Model
{
    /// <summary>
    /// 用户的绑定类型
    /// </summary>
    public enum UserBindType
    {
        /// <summary>
        /// 未绑定
        /// </summary>
        none,
        /// <summary>
        /// Facebook绑定
        /// </summary>
        facebook
    }
}
