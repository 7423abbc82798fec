/*
 * Trophy, or cup, count for ranked matches. GetTrophyByRank turns a finishing place into a cup
 * change, Add records a single change, and Save records the cups for one match. TitleByCup and
 * LevelByCup turn a cup total into a title and a level, and ListRatingRules returns the table of
 * rules behind them.
 */
using EvroVan.Model;
using EvroVan.Service.Impl;
using System.Collections.Generic;

namespace EvroVan.Service
{
    public interface ITrophyService
    {
        /// <summary>
        /// 记录单次杯数
        /// </summary>
        bool Add(int diff);

        /// <summary>
        /// 记录1场杯数
        /// </summary>
        void Save(int cup);
        /// <summary>
        /// 奖杯 本地缓存中如果有就拿缓存的///如果没有从服务器拿，如果服务器上没有生成一个新的默认的信息并保存返回
        /// </summary>
        Trophy Get();

        /// <summary>  
        ///  根据名次获取带登记加减
        /// </summary>
        int GetTrophyByRank(int ranking);

        /// <summary>
        ///  称号
        /// </summary>
        string TitleNow();

        /// <summary>
        /// 称号-=规则表
        /// </summary>
        /// <returns></returns>
        List<RatingRule> ListRatingRules();

        /// <summary>
        /// 根据杯数查询称号
        /// </summary>
        string TitleByCup(int cup);

        /// <summary>
        /// 等级
        /// </summary>
        int LevelByCup(int cup);
    }
}
