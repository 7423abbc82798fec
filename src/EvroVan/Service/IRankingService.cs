/*
 * Season rankings: the current and last season lists arrive through a success callback, and Get
 * returns one entry synchronously.
 */
using System;
using System.Collections.Generic;
using EvroVan.VO;

namespace EvroVan.Service
{
    public interface IRankingService
    {
        void CurrentSeasonRankList(Action<List<RankingVO>> onSuccess);

        void LastSeasonRankList(Action<List<RankingVO>> onSuccess);

        RankingVO Get();
    }
}
