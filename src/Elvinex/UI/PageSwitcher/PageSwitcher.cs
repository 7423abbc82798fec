/*
 * Slides a horizontal strip of pages to match the tab bar's selection. Each page is created from
 * its template the first time it is opened, and later tab choices are logged to analytics. Start
 * subscribes to the tab bar and sets index 0, which runs the first switch without a log entry.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace Elvinex.UI.PageSwitcher
{
	public class PageSwitcher : MonoBehaviour
	{
		public RectTransform content;
		public Dictionary<int, GameObject> pages;
		private Vector2 pageSize;
		public List<GameObject> pagesTemplete;
		public int selectedIndex;

		public SelectIndexChange OnSelectPageChange = new SelectIndexChange();
		public bool switchAnimation = true;
		public TabBar tabBar;
		public RectTransform viewPort;
		public bool isOpenGameFirstChange = true;

		private void Start()
		{
			pages = new Dictionary<int, GameObject>();
			tabBar.OnSelectChange.AddListener(onTabBarSelectChange);
			pageSize = viewPort.rect.size;

			// Because the tab bar starts at -1, this raises its change event and opens page 0.
			tabBar.selectIndex = 0;
		}

		private void onTabBarSelectChange(int index)
		{
			if (isOpenGameFirstChange)
				isOpenGameFirstChange = false;
			else
			{
				switch (index)
				{
					case 0:
						EvroVan.ThirdPart.AnalyticsManager.Instance.LogSelectContentEvent("common_home", "button");
						break;
					case 1:
						EvroVan.ThirdPart.AnalyticsManager.Instance.LogSelectContentEvent("common_music", "button");
						break;
					case 2:
						EvroVan.ThirdPart.AnalyticsManager.Instance.LogSelectContentEvent("common_pk", "button");
						break;
					case 3:
						EvroVan.ThirdPart.AnalyticsManager.Instance.LogSelectContentEvent("common_cats", "button");
						break;
				}
			}
			viewPageAt(index, switchAnimation);
		}

		public void viewPageAt(int index, bool animation = true)
		{
			selectedIndex = index;
			// All pages are switched on so that pages between the old and new one show during the
			// slide; _updatePageVisiable hides them afterwards.
			foreach (var page in pages.Values)
				page.SetActive(true);
			if (!pages.ContainsKey(index))
			{
				var pageObj = Instantiate(pagesTemplete[index], content);
				// Pages sit one viewport width apart: with a width of 750, page 2 sits at x 1500
				// and the content moves to -1500.
				pageObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(pageSize.x * index, 0);
				pages.Add(index, pageObj);
			}

			if (animation)
				content.DOAnchorPosX(-index * pageSize.x, 0.25f).OnComplete(() => { _updatePageVisiable(); });
			else
			{
				content.anchoredPosition = new Vector2(-index * pageSize.x, 0);
				_updatePageVisiable();
			}

			OnSelectPageChange.Invoke(index);
		}

		private void _updatePageVisiable()
		{
			foreach (var key in pages.Keys) pages[key].SetActive(key == selectedIndex);
		}
	}
}
