/*
 * Timer animation styles, a clock or a pulsing scale; Clock is 0, the default.
 */
namespace EvroVan.UI.Game {
    public enum TimeCounterAnimationType {
        /// <summary>
        /// 普通时钟动画
        /// </summary>
        Clock,
        /// <summary>
        /// 变大变小计数器动画
        /// </summary>
        PunchScale
    }
}
