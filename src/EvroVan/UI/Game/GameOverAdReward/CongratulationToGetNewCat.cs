/*
 * Shows a popup announcing a newly obtained cat. Start localizes its three labels, makes the OK
 * button destroy the popup, and spins the background light forever. setData looks the cat up by id
 * and shows its preview image, or destroys the popup at once when the lookup returns null.
 */
using DG.Tweening;
using static EvroVan.Common.Constant;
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
            CongratulationsText.text = Facade.LanguageService.GetBaseShowName("Congratulations");
            YouGetANewCat.text = Facade.LanguageService.GetBaseShowName("YouGetANewCat");
            OkText.text = Facade.LanguageService.GetBaseShowName("Ok");
            bindEvent();
            // Turns 300 degrees every 7 seconds at constant speed. Incremental looping starts each
            // cycle from the previous end angle, so the light keeps turning instead of snapping
            // back.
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

                // Resizes the image to the sprite's own pixel size, so each cat keeps its
                // proportions.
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
