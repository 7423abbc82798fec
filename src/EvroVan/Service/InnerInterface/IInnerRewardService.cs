/*
 * Claimed rewards keyed by int id, with calls that record a claimed task reward or a list of
 * rewards for one achievement.
 */
using System.Collections.Generic;
using EvroVan.Model;

namespace EvroVan.Service.InnerInterface
{
    /// <summary>
    /// 获取任务是否已经领取
    /// 标记任务已领取
    /// </summary>
    public interface IInnerRewardService : IRewardService
    {
        /// <summary>
        /// 获取已经领取任务的本地缓存
        /// </summary>
        Dictionary<int, Reward> MapReward();

        bool AddTaskReward(int id, int taskId);

        bool AddAchievementReward(List<int> rewardIds, int achievementId);
    }
}
