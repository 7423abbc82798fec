/*
 * Daily check-in: the reward list, checking in with a success flag, today's status, and the stored
 * CheckIn record.
 */
using System.Collections.Generic;
using EvroVan.Model;

namespace EvroVan.Service
{
    public interface ICheckInService
    {
        List<int> ListCheckInReward();

        bool CheckIn();

        /// <summary>
        /// 今天是否已经签到
        /// </summary>
        bool IsCheckIn();

        CheckIn Get();
        
        CheckIn CreateAndSaveDefaultCheckIn();
        
        void SaveCheckIn(CheckIn dataCheckIn);
    }
}
