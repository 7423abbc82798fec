/*
 * Shows a tab's state: SetSelect swaps its sprite and label color between the selected and
 * unselected pairs set in the inspector.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EvroVan.UI.SongList
{
	public class TabButton : MonoBehaviour
	{
		public Text label;
		public Image buttonImage;
		public Sprite selectSprite;
		public Sprite unselectSprite;
		public Color selectColor;
		public Color unselectColor;

		public void SetSelect(bool selected)
		{
			buttonImage.sprite = selected ? selectSprite : unselectSprite;
			label.color = selected ? selectColor : unselectColor;
		}
	}
}
