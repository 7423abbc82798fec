/*
 * Button that requests selection on click and updates its look only when its selected state
 * actually changes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Elvinex.UI.PageSwitcher
{
	public class ToggleButton: MonoBehaviour
	{
		public bool selected;
		public ToggleButtonEvent OnSelectChange = new ToggleButtonEvent();

		private void Awake()
		{
			GetComponent<Button>().onClick.AddListener(onButtonClick);
		}

		protected virtual void onButtonClick()
		{
			// The click does not change selected itself; the owner must call setSelect.
			if (!selected)
				OnSelectChange.Invoke(this);
		}

		public void setSelect(bool bSelected)
		{
			if (selected == bSelected) return;
			selected = bSelected;
			updateSelect();
		}

		protected virtual void updateSelect()
		{
		}
	}
}
