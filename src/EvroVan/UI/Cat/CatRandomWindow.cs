/*
 * Window of the cat visiting Home (ICatRandomService.Get().triggerCat). Feeding it costs
 * GameConfig.CatFoodInitialAmount cat food; once fed, the visit ends: the visit is cleared and
 * onHideCatRandomBtnEvent hides Home's visit button. Closing the window lets Home's start chain go
 * on.
 */
using Elvinex.UI;
using EvroVan.Manager;
using EvroVan.UI.Home;
using EvroVan.VO;
using UnityEngine;
using UnityEngine.UI;
using static EvroVan.Common.Constant;

namespace EvroVan.UI.Cat
{
    public class CatRandomWindow : WindowBase
    {
        public static readonly HideCatRandomBtnEvent onHideCatRandomBtnEvent = new HideCatRandomBtnEvent();

        public Text catName;
        public Image catPreview;

        private int catId;

        private void Start()
        {
            TransIn();
            catId = Facade.CatRandomService.Get().triggerCat.id;
            CatVo catVo = Facade.CatService.ListAllCatVo().Find(vo => vo.id == catId);
            catName.text = catVo.showName;
            catPreview.sprite = catVo.previewImage;
        }

        public void FeedBtnClick()
        {
            CatSoundManager.PlayCatSound(catId);
            if (!Facade.UserCatService.Feed(catId, GameConfig.CatFoodInitialAmount))
            {
                Home.Home.onCatFoodNotEnough.Invoke();
                return;
            }

            Facade.CatRandomService.ResetCatRandomCache();
            onHideCatRandomBtnEvent.Invoke();
            CloseWindow();
        }

        public void CloseWindow()
        {
            TransOut(Remove);
        }

        public override void Remove()
        {
            OnWindowRemove.Invoke(this, true);
            Destroy(gameObject);

            var homePage = FindObjectOfType<HomePage>();
            if (homePage != null)
            {
                homePage.CheckEnjoyingBtnUnlock();
            }
        }
    }
}
