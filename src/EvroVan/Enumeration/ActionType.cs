/*
 * Kinds of action; only the page action exists, numbered 1, and zero is unnamed.
 */
namespace EvroVan.Enumeration
{
    public enum ActionType
    {
        /// <summary>
        /// 页面
        /// </summary>
        Page = 1,
    }
}
