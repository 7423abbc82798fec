/*
 * Season-end reward popup. Start shows the localized tip and button text and spins the trophy
 * background forever, and updateView displays the level, coin and cat-food amounts. Closing plays
 * the exit transition, then credits the shown amounts to the user, removes the window and asks
 * Home to check what to show next.
 */
using DG.Tweening;
using Elvinex.UI;
using static EvroVan.Common.Constant;
using EvroVan.UI.Home;
using UnityEngine;
using UnityEngine.UI;

namespace EvroVan.UI.RankList
{
    public class SeasonRewardWindow : WindowBase
    {

        public Text tipsText;
        public Text levelText;
        public Text coinText;
        public Text foodText;

        public GameObject sureBtn;
        
        public GameObject trophyBgImage;
        
        private void Start()
        {
            TransIn();
            tipsText.text = Facade.LanguageService.GetBaseShowName("SeasonReward");
            sureBtn.GetComponentInChildren<Text>().text = Facade.LanguageService.GetBaseShowName("OK");
            // Rotating to -360 degrees on z over 4 seconds, with infinite loops and linear easing,
            // gives one steady full turn every 4 seconds.
            trophyBgImage.transform.DORotate(new Vector3(0, 0, -360), 4f, RotateMode.FastBeyond360).SetLoops(-1).SetEase(Ease.Linear);
        }

        public void updateView(string levelString, int coinReward, int catFoodReward)
        {
            levelText.text = levelString;
            // Concatenating with an empty string turns the int into its decimal text.
            coinText.text = string.Empty + coinReward;
            foodText.text = string.Empty + catFoodReward;
        }
        public void CloseWindow()
        {
            TransOut(Remove);
        }

        public override void Remove()
        {
            // The rewards are read back from the labels, so updateView must have run first. Label
            // text that is not a plain integer makes int.Parse throw before anything is credited.
            Facade.UserService.IncreaseCoin(int.Parse(coinText.text));
            Facade.UserService.IncreaseCatFood(int.Parse(foodText.text));
            OnWindowRemove.Invoke(this, true);
            Destroy(gameObject);
            FindObjectOfType<Home.Home>().CheckAnimOrWindowShowOrNot();
            
        }
    }
}
