/*
 * Tab bar for the season buttons. At start it registers an empty change handler and selects tab
 * index 1.
 */
using Elvinex.UI.PageSwitcher;
using UnityEngine.Events;

namespace EvroVan.UI.RankList
{
    public class SeasonSwitchBar : TabBar
    {
        private void Start(){
            OnSelectChange.AddListener(OnTabChange);
            selectIndex = 1;
        }

        static private void OnTabChange(int index){
        }
    }
}
