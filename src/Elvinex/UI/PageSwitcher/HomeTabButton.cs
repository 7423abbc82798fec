/*
 * Tab button that swaps background, text colour and icon between selected and normal looks, with
 * an optional icon flip or rotation and a squash on every click.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Elvinex.UI.PageSwitcher
{
	public class HomeTabButton:ToggleButton
	{
		public Image background; //背景
		public Image icon; //icon
		public Sprite normalBackground; //未选中背景
		public Color normalColor;
		public Sprite normalIcon; //未选中icon
		public Sprite selectBackground; //选中背景
		public Color selectColor;
		public Sprite selectIcon; //选中icon
		public Text text;
		public bool autoRotateIcon; //是否icon旋转
		public bool flipIcon; //翻转icon

		protected override void onButtonClick()
		{
			// The base call raises the selection request before the squash starts.
			base.onButtonClick();
			icon.SetNativeSize();
			transform.DOKill(true);
			transform.DOPunchScale(new Vector3(0f, 0.2f, 0f), 0.25f, 1, 1);
		}

		protected override void updateSelect()
		{
			background.sprite = selected ? selectBackground : normalBackground;
			text.color = selected ? selectColor : normalColor;
			if (flipIcon)
				FlipIcon();
			else
				icon.sprite = selected ? selectIcon : normalIcon;
			if (autoRotateIcon)
				RotateIcon();
		}

		private void RotateIcon()
		{
			icon.transform.DOKill(true);
			icon.transform.DOPunchScale(Vector3.one * 0.2f, 0.25f, 1, 1);
			// The rotation is relative, so selecting and then deselecting adds +30 and -30 degrees
			// and returns the icon to where it started.
			icon.transform.DOBlendableRotateBy(new Vector3(0, 0, selected ? 30 : -30), 0.3f, RotateMode.Fast);
		}

		private void FlipIcon()
		{
			// The icon narrows to zero width, swaps sprite while edge-on, then widens again over
			// 0.3 s in total.
			DOTween.Sequence().Append(icon.transform.DOScaleX(0, 0.15f)).AppendCallback(() =>
			{
				icon.sprite = selected ? selectIcon : normalIcon;
			}).Append(icon.transform.DOScaleX(1, 0.15f));
		}
	}
}
