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
        private void Awake()
        {
            base.Awake();
            rankingService = Facade.RankingService;
        }

        public void RefreshList(Action onSuccess)
        {
            Clear();
            rankingService.CurrentSeasonRankList((rankList)=>{
                rankList.ForEach((rankingVo)=>{
                    AddItemData(rankingVo, 130f, rankItemPrefab);
                });
                onSuccess();
            });
        }

        public void LoadLastSeasonRankList(Action onSuccess){
            Clear();
            rankingService.LastSeasonRankList((rankList)=>{
                rankList.ForEach((rankingVo)=>{
                    AddItemData(rankingVo, 130f, rankItemPrefab);
                });
                onSuccess();
            });
        }
    }

}
