/*
 * Keeps one tab highlighted: clicking any listed button, or calling SelectOne, first unselects
 * every button and then selects the given one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace EvroVan.UI.SongList
{
	public class TabSwitcher : MonoBehaviour
	{
		public List<TabButton> buttons;

		private void Start()
		{
			buttons.ForEach(btn => { btn.GetComponent<Button>().onClick.AddListener(() => { SelectOne(btn); }); });
		}

		public void SelectOne(TabButton btn)
		{
			buttons.ForEach(b => { b.SetSelect(false); });
			btn.SetSelect(true);
		}
	}
}
