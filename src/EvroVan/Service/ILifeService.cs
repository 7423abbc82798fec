/*
 * Stamina record with timed recovery: callers check whether recovery is due, apply one step at a
 * time, and read the last recovery timestamp; watching an ad grants extra stamina.
 */
using EvroVan.Model;

namespace EvroVan.Service {
    public interface ILifeService {
        Life Get();

        /// <summary>
        /// 检查是否需要恢复体力
        /// </summary>
        bool CheckNeedLifeRecover();

        /// <summary>
        /// 恢复一次体力
        /// </summary>
        bool LifeRecoverOnce();

        /// <summary>
        /// 获取上次恢复的时间戳
        /// </summary>
        /// <returns></returns>
        long GetLastRecoverTimestamp();
        
        bool AddWatchAdLife();

        void SaveLife(Life life);
        
        Life CreateAndSaveDefaultLife();
    }
}
