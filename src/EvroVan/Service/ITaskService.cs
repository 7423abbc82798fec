/*
 * Task views for display, and claiming a finished task's coin reward, reported as success.
 */
using System.Collections.Generic;
using EvroVan.VO;

namespace EvroVan.Service
{
    public interface ITaskService
    {
        /// <summary>
        /// 获取任务视图列表
        /// </summary>
        List<TaskVO> ListAllTaskVo();

        /// <summary>
        /// <para>完成任务获取金币</para>
        /// </summary>
        bool FinishTaskAndReceiveReward(int taskId);
    }
}
