using DG.Tweening;
using EvroVan.Common.Constant.Facade;
using EvroVan.Manager;
using UnityEngine;
using UnityEngine.UI;

namespace EvroVan.UI.Game.GameOverAdReward
{
    public class CongratulationToGetNewCat : MonoBehaviour
    {
        public Image bgLight;
        public Image catImg;
        public Button okBtn;
        public Text CongratulationsText;
        public Text YouGetANewCat;
        public Text OkText;
        void Start()
        {
            CongratulationsText.text = LanguageService.GetBaseShowName("Congratulations");
            YouGetANewCat.text = LanguageService.GetBaseShowName("YouGetANewCat");
            OkText.text = LanguageService.GetBaseShowName("Ok");
            bindEvent();
            bgLight.transform.DOLocalRotate(new Vector3(0, 0, 300), 7f, RotateMode.Fast)
                .SetEase(Ease.Linear)
                .SetLoops(-1, LoopType.Incremental);
        }

        public void setData(int catId)
        {
            CatResource catResource = CatManager.getCatById(catId);
            if (catResource != null)
            {
                catImg.sprite = catResource.PreviewImage;

                catImg.SetNativeSize();
            }
            else
            {
                remove();
            }
        }

        void remove()
        {
            Destroy(this.gameObject);
        }

        void bindEvent()
        {
            okBtn.onClick.AddListener(() => { remove(); });
        }

        void Update()
        {
        }
    }
}
