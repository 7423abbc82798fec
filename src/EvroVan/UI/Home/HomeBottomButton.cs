/*
 * Switches a bottom tab button between its selected and unselected looks by swapping the icon
 * sprite, the key sprite and the label colour together from one flag.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EvroVan.UI.Home
{
    public class HomeBottomButton : MonoBehaviour
    {
        public Image icon;
        public Sprite icon_selected;
        public Sprite icon_unselected;

        public Image key;
        public Sprite key_selected;
        public Sprite key_unselected;

        public Text text;
        public void setSelectState(bool isSelected)
        {
            icon.sprite = isSelected ? icon_selected : icon_unselected;
            key.sprite = isSelected ? key_selected : key_unselected;
            text.color = isSelected ? new Color(0.8823f, 0.396f, 0.0627f) : new Color(0.7019f, 0.6392f, 0.5411f);
        }
    }
}
