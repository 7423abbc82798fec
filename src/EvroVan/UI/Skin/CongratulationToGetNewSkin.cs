/*
 * Popup announcing a newly obtained theme. setData shows the theme's preview at a fixed 200x220
 * size, or destroys the popup at once when no theme matches the id. Meanwhile the background light
 * spins endlessly, and the OK button destroys the popup.
 */
using DG.Tweening;
using EvroVan.Manager;
using UnityEngine;
using UnityEngine.UI;

namespace EvroVan.UI.Skin
{
    public class CongratulationToGetNewSkin : MonoBehaviour
    {
        public Image bgLight;
        public Button okBtn;

        public Image themeImg;

        private void Start()
        {
            bindEvent();
            // Incremental loops add another 300 degrees about Z every 7 seconds, so the spin keeps
            // accumulating instead of snapping back.
            bgLight.transform.DOLocalRotate(new Vector3(0, 0, 300), 7.0f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);
        }

        public void setData(int themeId)
        {
            var theme = ThemeManager.getThemeByID(themeId);
            if (theme != null)
            {
                themeImg.sprite = theme.PreviewImage;
                themeImg.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 220);
            }
            else
            {
                Remove();
            }
        }

        private void Remove()
        {
            Destroy(gameObject);
        }

        private void bindEvent()
        {
            okBtn.onClick.AddListener(() => { Remove(); });
        }
    }
}
