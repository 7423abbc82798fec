/*
 * Scrolling list of season ranking rows, filled from the ranking service with one fixed-height row
 * per entry. Both load methods clear the list first and use a shared request counter, so only the
 * most recent request adds rows and calls back.
 */
using Elvinex.UI.List;
using static EvroVan.Common.Constant;
using System;
using UnityEngine;

namespace EvroVan.UI.RankList
{
    public class RankListView : FastVList
    {
        public GameObject rankItemPrefab;
        private static Service.IRankingService rankingService;
        private int lastRequest; // only the season asked for last fills the list
        private void Awake()
        {
            base.Awake();
            rankingService = Facade.RankingService;
        }

        public void RefreshList(Action onSuccess)
        {
            Clear();
            // Each load takes a new number. A reply whose number is no longer the latest is
            // dropped, so switching seasons quickly never mixes two lists or fires an outdated
            // onSuccess.
            var request = ++lastRequest;
            rankingService.CurrentSeasonRankList((rankList)=>{
                if (request != lastRequest) return;
                rankList.ForEach((rankingVo)=>{
                    // Each row is 130 units tall and is built from rankItemPrefab.
                    AddItemData(rankingVo, 130f, rankItemPrefab);
                });
                onSuccess();
            });
        }

        public void LoadLastSeasonRankList(Action onSuccess){
            Clear();
            var request = ++lastRequest;
            rankingService.LastSeasonRankList((rankList)=>{
                if (request != lastRequest) return;
                rankList.ForEach((rankingVo)=>{
                    AddItemData(rankingVo, 130f, rankItemPrefab);
                });
                onSuccess();
            });
        }
    }

}
