/*
 * One row of the rating-rules list. It shows a rule's trophy count, its localized title, and its
 * coin and cat-food rewards.
 */
using static EvroVan.Common.Constant;
using EvroVan.Service.Impl;
using UnityEngine;
using UnityEngine.UI;

namespace EvroVan.UI.Rule
{
    public class LvTemplate : MonoBehaviour
    {
        public Text trophyNum;
        public Text titleBig;
        public Text coinNum;
        public Text catFoodNum;

        public void UpdateData(RatingRule ratingRule)
        {
            // A trophy value of 100 shows as " x 100", with a leading space.
            trophyNum.text = string.Format(" x {0}", ratingRule.trophy);
            titleBig.text = Facade.LanguageService.GetBaseShowName(ratingRule.titleName);
            coinNum.text = ratingRule.coin.ToString();
            catFoodNum.text = ratingRule.catFood.ToString();
        }
    }
}
