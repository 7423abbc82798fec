/*
 * Holds a cat-food amount and shows it as "+N". SetItemData replaces the amount and AddNum adds to
 * it; both refresh the label immediately.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EvroVan.UI.Game.GameOverAdReward
{
    public class GameOverAdRewardItem : MonoBehaviour
    {
        public Text getCatFoodNumText;
        private int getCatFoodNum;

        public void SetItemData(int num)
        {
            getCatFoodNum = num;
            UpdateCatFoodNumText();
        }

        public void AddNum(int num)
        {
            getCatFoodNum += num;
            UpdateCatFoodNumText();
        }

        private void UpdateCatFoodNumText()
        {
            getCatFoodNumText.text = "+" + getCatFoodNum;
        }
    }
}
