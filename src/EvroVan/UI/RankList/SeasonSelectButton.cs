/*
 * Season tab toggle that tints its label and swaps its background sprite for the selected,
 * unselected or disabled state. The Active property turns the attached Button's interactivity on
 * or off, and the disabled look stays until Active is set true again.
 */
using Elvinex.UI.PageSwitcher;
using UnityEngine;
using UnityEngine.UI;

namespace EvroVan.UI.RankList
{
    public class SeasonSelectButton : ToggleButton
    {
        public Text label;
        public Color selectedColor;
        public Color unselectedColor;
        public Color disableColor;
        public Image background;
        public Sprite selectedBg;
        public Sprite unselectedBg;
        public Sprite disableBg;
        private bool active = false;

        /// <summary>
        /// The colors and sprite depend only on the selected flag.
        /// </summary>
        protected override void updateSelect()
        {
            label.color = selected? selectedColor : unselectedColor;
            background.sprite = selected? selectedBg : unselectedBg;
        }

        /// <summary>
        /// Setting true makes the button clickable and restores the look for the current selection;
        /// setting false greys it out and blocks clicks. The field starts false, but nothing is
        /// applied until the setter runs.
        /// </summary>
        public bool Active{
            get{ return active;}
            set{
                active = value;
                if(active){
                    Enable();
                }else{
                    Disable();
                }
            }
        }

        private void Disable(){
             background.sprite = disableBg;
             label.color = disableColor;
             GetComponent<Button>().interactable = false;
        }

        private void Enable(){
            GetComponent<Button>().interactable = true;
            updateSelect();
        }
    }

}
