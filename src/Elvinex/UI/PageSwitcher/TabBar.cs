/*
 * Keeps one of several toggle buttons selected and reports the chosen index. Button clicks map
 * back to the button's list position, and the setter updates the buttons' looks before raising
 * OnSelectChange.
 */
using System.Collections.Generic;

namespace Elvinex.UI.PageSwitcher
{
	using UnityEngine;

	public class TabBar : MonoBehaviour
	{
		private Dictionary<ToggleButton, int> buttonMap;
		public List<ToggleButton> buttons = new List<ToggleButton>();

		private ToggleButton currentSelect;
		private int _selectIndex = -1;
		public int selectIndex
		{
			get { return _selectIndex; }
			set
			{
				// Setting the same index does nothing and raises no event.
				if (_selectIndex == value)
					return;
				_selectIndex = value;
				updateSelectIndex();
				OnSelectChange.Invoke(value);
			}
		}
		public SelectIndexChange OnSelectChange = new SelectIndexChange();

		private void Awake()
		{
			buttonMap = new Dictionary<ToggleButton, int>();
			// Buttons must be in the list before Awake; buttons added later are not mapped.
			for (var i = 0; i < buttons.Count; i++)
			{
				var btn = buttons[i];
				btn.OnSelectChange.AddListener(onTabButtonSelectChange);
				buttonMap.Add(btn, i);
			}
		}

		private void onTabButtonSelectChange(ToggleButton btn)
		{
			selectIndex = buttonMap[btn];
		}

		private void updateSelectIndex()
		{
			if (currentSelect != null)
				currentSelect.setSelect(false);
			currentSelect = buttons[_selectIndex];
			currentSelect.setSelect(true);
		}
	}
}
