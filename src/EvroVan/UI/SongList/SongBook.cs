/*
 * Builds the song book screen: one list holding level headings, songs and albums, with three tabs
 * that filter it to all songs, favorites or albums. Start caches the services and subscribes to
 * language and song-list changes, then Init fills the list and reopens the last tab. The selected
 * tab and each tab's scroll position are static, so they survive the screen being destroyed and
 * rebuilt; Update records the first visible index on every frame. Row clicks arrive through the
 * static events of SongItemRender and AlbumItemRender and are handled by static methods that use
 * the static services.
 */
using System.Collections.Generic;
using EvroVan.Enumeration;
using EvroVan.Manager;
using EvroVan.Manager.Audio;
using EvroVan.Model;
using EvroVan.Service;
using EvroVan.UI.Home;
using EvroVan.UI.SongList.Item;
using EvroVan.ThirdPart;
using static EvroVan.Common.Constant;
using EvroVan.Common.Event;
using UnityEngine;
using UnityEngine.UI;
using Elvinex.UI.List;
using EvroVan.VO;

namespace EvroVan.UI.SongList
{
	public class SongBook : MonoBehaviour
	{
		private static IUserService userService;
		private static IFavoriteSongService favoriteSongService;
		private static IBuyService buyService;
		/// <summary>
		/// Per-tab index of the first visible item, plus the selected tab (0 songs, 1 favorites, 2
		/// albums), kept across instances.
		/// </summary>
		private static int starSongIndex;
		private static int favSongIndex;
		private static int albumIndex;
		private static int tabIndex;
		public SongBookList songBookList;
		public GameObject titlePrefab;
		public GameObject songPrefab;
		public GameObject albumPrefab;
		public TabSwitcher tabSwitcher;
		public AlbumPage albumPage;

		//著色文字内容
		public Text listText;
		public Text albumText;
		public Text favoriteText;

		private void Start()
		{
			favoriteSongService = Facade.FavoriteSongService;
			userService = Facade.UserService;
			buyService = Facade.BuyService;

			LanguageText();


			GameEvent.OnLanguageChanged.AddListener(OnLanguageChanged);
			BackupEvent.onSongListChange.AddListener(OnSongListChange);

			this.Init();
		}


		private void Init()
		{
			// A heading row is added whenever a song's level differs from the previous song's, so
			// levels 1, 1, 2 give heading 1, song, song, heading 2, song.
			var allSongVo = Facade.SongService.ListAllSongVo();
			var levelNow = -1;
			songBookList.Clear();
			allSongVo.ForEach(vo =>
			{
				if (levelNow != vo.level)
				{
					// 星级title提示
					songBookList.AddItemData(
						new SongVO {id = -1, level = vo.level, isHot = false, isFavorite = false},
						90f,
						titlePrefab
					);
					levelNow = vo.level;
				}

				// Row heights are 90 for headings, 165 for songs and 240 for albums.
				songBookList.AddItemData(vo, 165f, songPrefab);
			});

			// 添加专辑
			var allAlbumVo = Facade.AlbumService.ListAlbumVo();
			allAlbumVo.ForEach(album =>
			{
				songBookList.AddItemData(album, 240f, albumPrefab);
			});

			songBookList.SetSpacer(20f, 200f);

			// Show passes index 0 when the tab has not changed, so Init also scrolls to the saved
			// index itself.
			switch (tabIndex)
			{
				case 0:
					tabSwitcher.SelectOne(tabSwitcher.buttons[0]);
					ShowStar(false);
					songBookList.ViewItemAt(starSongIndex, false);
					break;
				case 1:
					tabSwitcher.SelectOne(tabSwitcher.buttons[1]);
					ShowFav(false);
					songBookList.ViewItemAt(favSongIndex, false);
					break;
				case 2:
					tabSwitcher.SelectOne(tabSwitcher.buttons[2]);
					ShowAlbum(false);
					songBookList.ViewItemAt(albumIndex, false);
					break;
				// Any other stored tab value opens the song tab.
				default:
					tabSwitcher.SelectOne(tabSwitcher.buttons[0]);
					ShowStar(false);
					songBookList.ViewItemAt(starSongIndex, false);
					break;
			}
		}

		private void LanguageText()
		{
			listText.text = Facade.LanguageService.GetBaseShowName("List");
			albumText.text = Facade.LanguageService.GetBaseShowName("Album");
			favoriteText.text = Facade.LanguageService.GetBaseShowName("Favorite");
		}

		private void Update()
		{
			// There is nothing to record while the list is empty or not yet laid out.
			if (songBookList.visiableList == null || songBookList.visiableList.Count == 0)
			{
				return;
			}

			switch (tabIndex)
			{
				case 0:
					// Only the current tab's slot is updated, so the other tabs keep their last
					// position.
					starSongIndex = songBookList.visiableList[0].index;
					break;
				case 1:
					favSongIndex = songBookList.visiableList[0].index;
					break;
				case 2:
					albumIndex = songBookList.visiableList[0].index;
					break;
			}
		}

		private void OnEnable()
		{
			// Listeners are added on enable and removed on disable, so a disabled screen ignores
			// row clicks.
			SongItemRender.onPlayBtnClickEvent.AddListener(OnPlayBtnClick);
			SongItemRender.onFavoriteBtnClickEvent.AddListener(OnFavoriteBtnClick);
			SongItemRender.onBuyBtnClickEvent.AddListener(OnBuyBtnClick);
			AlbumItemRender.onAlbumItemClickEvent.AddListener(OnAlbumClick);
		}

		private void OnDisable()
		{
			SongItemRender.onPlayBtnClickEvent.RemoveListener(OnPlayBtnClick);
			SongItemRender.onFavoriteBtnClickEvent.RemoveListener(OnFavoriteBtnClick);
			SongItemRender.onBuyBtnClickEvent.RemoveListener(OnBuyBtnClick);
			AlbumItemRender.onAlbumItemClickEvent.RemoveListener(OnAlbumClick);
		}

		public void ShowStar(bool needSound = true)
		{
			albumPage.gameObject.SetActive(false);

			if (needSound)
			{
				EffectAudioManager.playSound(EffectSound.CommonClickPianoSound);
			}

			// Clicking the open tab again scrolls to the top, while switching to another tab
			// restores that tab's saved position.
			var oldTabIndex = tabIndex;
			tabIndex = 0;
			songBookList.Show(item =>
				{
					// Keeps only SongVO rows, headings included, and clears inAlbum so unowned
					// star songs show the plain lock rather than the album lock.
					if (item.rowData.GetType().ToString() != "EvroVan.VO.SongVO")
					{
						return false;
					}

					((SongVO) (item.rowData)).inAlbum = false;
					return true;
				}, null,
				oldTabIndex != tabIndex ? starSongIndex : 0,
				delegate { AnalyticsManager.Instance.LogSelectContentEvent("music_list", "button"); }
			);
		}

		public void ShowAlbum(bool needSound = true)
		{
			albumPage.gameObject.SetActive(false);

			if (needSound)
			{
				EffectAudioManager.playSound(EffectSound.CommonClickPianoSound);
			}

			var oldTabIndex = tabIndex;
			tabIndex = 2;
			songBookList.Show(item =>
				{
					// Keeps albums only; every other row is cast to SongVO and gets inAlbum set
					// even though it is hidden.
					if (item.rowData.GetType().ToString() == "EvroVan.VO.AlbumVO")
					{
						return true;
					}

					((SongVO) (item.rowData)).inAlbum = true;
					return false;
				}, null,
				oldTabIndex != tabIndex ? albumIndex : 0,
				delegate { AnalyticsManager.Instance.LogSelectContentEvent("music_album", "button"); }
			);
		}

		public void ShowFav(bool needSound = true)
		{
			albumPage.gameObject.SetActive(false);

			if (needSound)
			{
				EffectAudioManager.playSound(EffectSound.CommonClickPianoSound);
			}

			var oldTabIndex = tabIndex;
			tabIndex = 1;

			songBookList.Show(
				item =>
				{
					// Keeps favorite songs only, since headings have isFavorite false; setting
					// inAlbum makes an unowned star song show its unlock level.
					if (item.rowData.GetType().ToString() != "EvroVan.VO.SongVO" ||
					    !((SongVO) (item.rowData)).isFavorite)
					{
						return false;
					}

					((SongVO) (item.rowData)).inAlbum = true;
					return true;
				}, (a, b) =>
				{
					// 最新的收藏放前面 大的放前面
					var songDataA = a.rowData as SongVO;
					var songDataB = b.rowData as SongVO;
					if (songDataA == null || songDataB == null) return 0;
					// Later favorites come first: with A at 100 and B at 200 the result is 100, so
					// B sorts before A.
					return (int) (songDataB.favoriteTimestamp - songDataA.favoriteTimestamp);
				},
				oldTabIndex != tabIndex ? favSongIndex : 0,
				delegate { AnalyticsManager.Instance.LogSelectContentEvent("music_favorite", "button"); }
			);
		}

		private void OnSongListChange()
		{
			Debug.Log("song book OnSongListChange");
			// Rebuilds the whole list, headings included, from the services.
			Init();
		}

		private void OnLanguageChanged()
		{
			albumPage.gameObject.SetActive(false);
			LanguageText();
			// Only the rows currently visible are redrawn.
			songBookList.RefreshView();
		}

		private void OnAlbumClick(AlbumVO album)
		{
			EffectAudioManager.playSound(EffectSound.CommonClickPianoSound);
			// Clicking an album while the page is open closes the page instead of loading the new
			// album.
			if (albumPage.gameObject.activeInHierarchy == false)
			{
				albumPage.gameObject.SetActive(true);
				albumPage.UpdateData(album);
			}
			else
			{
				albumPage.gameObject.SetActive(false);
			}
		}

		private static void OnPlayBtnClick(int songId)
		{
			// Clicks are ignored while a LevelUnlockPage exists in the scene.
			if (FindObjectOfType(typeof(EvroVan.UI.Home.Windows.LevelUnlockPage)) != null)
			{
				return;
			}

			EffectAudioManager.playSound(EffectSound.CommonClickPianoSound);
			// Playing needs at least GameConfig.PlaySongEnergyCost life; otherwise the home
			// screen's life-shortage event fires.
			if (userService.Get().life >= GameConfig.PlaySongEnergyCost)
			{
				WindowManager.PlaySingleGame(songId);
				AnalyticsManager.Instance.LogSelectContentEvent($"music_click_play_song_{songId}", "button");
				AnalyticsManager.Instance.LogSelectContentEvent($"click_play_song_{songId}", "button");
			}
			else
			{
				Home.Home.onLifeNotEnough.Invoke();
			}
		}

		private static void OnFavoriteBtnClick(int songId, SongItemRender item)
		{
			if (FindObjectOfType(typeof(EvroVan.UI.Home.Windows.LevelUnlockPage)) != null)
			{
				return;
			}

			EffectAudioManager.playSound(EffectSound.CommonClickPianoSound);
			var map = favoriteSongService.MapMyFavoriteSong();
			// The new favorite state comes from the service's map, not from the row's SongVO.
			var isFavorite = map.ContainsKey(songId);
			var success = favoriteSongService.SetFavoriteSong(songId, !isFavorite);
			if (!success)
			{
				return;
			}

			// The icon and the analytics read isFavorite from the row's SongVO after the service
			// call, so they show whatever state that object holds at that point.
			item.favoriteIcon.sprite = ((SongVO) (item.item.rowData)).isFavorite ? item.heartLight : item.heartDark;
			if (((SongVO) (item.item.rowData)).isFavorite)
			{
				AnalyticsManager.Instance.LogSelectContentEvent($"music_favorite_song_{songId}", "button");
				AnalyticsManager.Instance.LogSelectContentEvent($"favorite_song_{songId}", "button");
			}
			else
			{
				AnalyticsManager.Instance.LogSelectContentEvent($"music_cancel_favorite_song_{songId}", "button");
				AnalyticsManager.Instance.LogSelectContentEvent($"cancel_favorite_song_{songId}", "button");
			}
		}

		private static void OnBuyBtnClick(int songId, SongItemRender item)
		{
			var success = buyService.Buy(songId, ItemType.Song);
			if (success)
			{
				// Redraws the row from its own data; if the SongVO is now owned, the row becomes
				// playable with a gold background.
				item.ShowGoldSong();
				Home.Home.boughtSongEvent.Invoke(songId);
				Home.Home.lastCoinCount = userService.Get().coin;
				AnalyticsManager.Instance.LogSelectContentEvent($"success_buy_song_{songId}", "button");
			}
			else
			{
				Home.Home.onCoinNotEnough.Invoke();
			}

			// Logged on every click, whether or not the purchase succeeded.
			AnalyticsManager.Instance.LogSelectContentEvent($"music_click_buy_song_{songId}", "button");
		}

		private void OnDestroy()
		{
			// Besides the row events, this also removes the language and song-list listeners that
			// were added in Start.
			SongItemRender.onPlayBtnClickEvent.RemoveListener(OnPlayBtnClick);
			SongItemRender.onFavoriteBtnClickEvent.RemoveListener(OnFavoriteBtnClick);
			SongItemRender.onBuyBtnClickEvent.RemoveListener(OnBuyBtnClick);
			AlbumItemRender.onAlbumItemClickEvent.RemoveListener(OnAlbumClick);
			GameEvent.OnLanguageChanged.RemoveListener(OnLanguageChanged);
			BackupEvent.onSongListChange.RemoveListener(OnSongListChange);
		}
	}
}
