namespace EvroVan.Model
{
    /// <summary>
    /// 登录用户类型
    /// </summary>
    public enum UserType
    {
        /// <summary>
        /// 正规
        /// </summary>
        normal = 1,
        /// <summary>
        /// 游客
        /// </summary>
        temp = 2
    }
}
