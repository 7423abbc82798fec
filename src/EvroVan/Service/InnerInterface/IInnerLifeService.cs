namespace EvroVan.Service.InnerInterface
{
    /// <summary>
    /// 体力服务内部用到的接口
    /// </summary>
    public interface IInnerLifeService : ILifeService
    {
        /// <summary>
        /// 重置的时间
        /// 目前只供定时器调用
        /// </summary>
        void ResetLastRecoverTimestamp();
    }
}
