/*
 * Renders one song row, or one level heading row, in the song list. UpdateData picks a layout from
 * the song's type, ownership and inAlbum flag: coin songs go to ShowGoldSong, owned star songs to
 * ShowStarSong, unowned star songs to the album-lock or plain lock view, and any other type to the
 * plain lock. The localized play and unlock texts are cached in fields by UpdateView and OnEnable.
 * Play, favorite and buy clicks are raised on static events shared by every row and carry the
 * row's song id, so a single listener handles all rows.
 */
using Elvinex.UI.List;
using static EvroVan.Common.Constant;
using EvroVan.Common.Event;
using EvroVan.Enumeration;
using EvroVan.VO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace EvroVan.UI.SongList.Item
{
	public class SongItemRender : ItemRendererBase
	{
		// 事件
		public static readonly PlayBtnClickEvent onPlayBtnClickEvent = new PlayBtnClickEvent();
		public static readonly BuyBtnClickEvent onBuyBtnClickEvent = new BuyBtnClickEvent();
		public static readonly FavoriteBtnClickEvent onFavoriteBtnClickEvent = new FavoriteBtnClickEvent();

		// 属性们
		public Text author;
		public Image background;
		public GameObject buyBtn;
		public Text difficulty;
		public Color easyColor;
		public Image favoriteIcon;
		public Sprite goldSongBg;
		public Color hardColor;
		public Sprite heartDark;
		public Sprite heartLight;
		public Sprite lockedSongBg;
		public Image lockIcon;
		public GameObject albumLock;
		public Color normalColor;
		public Sprite normalSongBg;
		public GameObject playBtn;
		public Text songName;
		public GameObject starBar;
		public Sprite starDark;
		public Sprite starLight;
		public Text unlockStarNum;
		public Text playBtnText;
		/// <summary>
		/// Cached localized texts; template holds a {[NUM]} placeholder that ShowAlbumLockSong
		/// replaces with the song's level.
		/// </summary>
		private string showPlayBtnText;
		private string template;

		public override void UpdateView()
		{
			if (item == null)
			{
				return;
			}

			// The strings are loaded only while still empty, so repeated redraws skip the language
			// lookup.
			if (string.IsNullOrEmpty(template))
			{
				template = Facade.LanguageService.GetBaseShowName("StarsUnlock");
			}

			if (string.IsNullOrEmpty(showPlayBtnText))
			{
				showPlayBtnText = Facade.LanguageService.GetBaseShowName("Play");
			}

			// If the row data is not a SongVO, UpdateData gets null and returns after setting the
			// play text.
			var vo = item.rowData as SongVO;
			UpdateData(vo);
		}

		private void OnEnable()
		{
			// Unlike UpdateView, this reloads both strings on every enable, so a row enabled after
			// a language change shows the new texts.
			showPlayBtnText = Facade.LanguageService.GetBaseShowName("Play");
			template = Facade.LanguageService.GetBaseShowName("StarsUnlock");
			UpdateView();
		}

		// 更新item数据	
		public void UpdateData(SongVO songVo)
		{
			playBtnText.text = showPlayBtnText;

			// A row that is given a song directly, without list data, wraps the song in a new
			// ListItemBase so that later clicks can read item.rowData.
			if (item?.rowData == null)
			{
				item = new ListItemBase(songVo);
			}

			if (songVo == null)
			{
				return;
			}

			songName.text = songVo.showName;
			author.text = songVo.showArtist;

			switch (songVo.difficulty)
			{
				case PlayDifficulty.Easy:
					difficulty.text = "EASY";
					difficulty.color = easyColor;
					break;
				case PlayDifficulty.Normal:
					difficulty.text = "NORM";
					difficulty.color = normalColor;
					break;
				case PlayDifficulty.Hard:
					difficulty.text = "HARD";
					difficulty.color = hardColor;
					break;
				// Unknown difficulties are shown like Easy.
				default:
					difficulty.text = "EASY";
					difficulty.color = easyColor;
					break;
			}

			// 初始化收藏按钮状态
			favoriteIcon.sprite = songVo.isFavorite ? heartLight : heartDark;

			// Example: a Star song with isOwned false and inAlbum true shows the album lock with
			// its level; with inAlbum false it shows the plain lock.
			switch (songVo.type)
			{
				case SongDesignType.Coin: // 金币曲子
					ShowGoldSong(songVo);
					break;
				case SongDesignType.Star: // 星级曲子
					if (songVo.isOwned)
					{
						ShowStarSong(songVo);
					}
					else
					{
						if (songVo.inAlbum)
						{
							ShowAlbumLockSong(songVo);
						}
						else
						{
							ShowLockedSong();
						}
					}
					break;
				default:
					ShowLockedSong();
					break;
			}
		} // UpdateData

		/// <summary>
		/// A null argument falls back to the row's data, so the buy handler can redraw the row
		/// without passing a song.
		/// </summary>
		public void ShowStarSong(SongVO songVo = null)
		{
			if (songVo == null)
			{
				songVo = item.rowData as SongVO;
			}

			if (songVo == null)
			{
				return;
			}

			playBtn.SetActive(true);
			starBar.SetActive(true);
			buyBtn.SetActive(false);
			lockIcon.gameObject.SetActive(false);
			albumLock.gameObject.SetActive(false);
			background.sprite = normalSongBg;
			// Lights the first images up to the star count, so star 2 with three images gives
			// light, light, dark.
			var list = starBar.GetComponentsInChildren<Image>();
			for (var index = 0; index < list.Length; index++)
			{
				list[index].sprite = index < songVo.star ? starLight : starDark;
			}
		}

		public void ShowGoldSong(SongVO songVo = null)
		{
			if (songVo == null)
			{
				songVo = item.rowData as SongVO;
			}

			if (songVo == null)
			{
				return;
			}

			// The heart is set again here because this method is also called on its own, outside
			// UpdateData.
			favoriteIcon.sprite = songVo.isFavorite ? heartLight : heartDark;
			// 解锁
			if (songVo.isOwned)
			{
				// An owned coin song is laid out like a star song, and the gold background is set
				// after ShowStarSong has replaced it.
				ShowStarSong(songVo);
				background.sprite = goldSongBg;
			}
			else
			{
				buyBtn.SetActive(true);
				playBtn.SetActive(false);
				starBar.SetActive(false);
				lockIcon.gameObject.SetActive(false);
				albumLock.gameObject.SetActive(false);
				background.sprite = goldSongBg;
				var list = starBar.GetComponentsInChildren<Image>();
				for (var index = 0; index < list.Length; index++)
				{
					list[index].sprite = index < songVo.star ? starLight : starDark;
				}

				// The price goes into the first Text found under the buy button.
				buyBtn.GetComponentInChildren<Text>().text = songVo.price.ToString();
			}


		} // ShowGoldSong

		// 锁定曲子
		private void ShowLockedSong()
		{
			lockIcon.gameObject.SetActive(true);
			albumLock.gameObject.SetActive(false);
			playBtn.SetActive(false);
			starBar.SetActive(false);
			buyBtn.SetActive(false);
			background.sprite = lockedSongBg;
		}

		private void ShowAlbumLockSong(SongVO songVo)
		{
			// Relies on template having been loaded by UpdateView or OnEnable.
			unlockStarNum.text = template.Replace("{[NUM]}", songVo.level.ToString());
			albumLock.gameObject.SetActive(true);
			lockIcon.gameObject.SetActive(false);
			playBtn.SetActive(false);
			starBar.SetActive(false);
			buyBtn.SetActive(false);
			background.sprite = lockedSongBg;
		}

		public void PlaySong()
		{
			// Assumes the row holds a SongVO; the id reaches every listener of the static event.
			var songVo = (SongVO) item.rowData;
			onPlayBtnClickEvent.Invoke(songVo.id);
		}

		private void Start()
		{
			favoriteIcon.gameObject.GetComponent<Button>().onClick.AddListener(FavoriteClick);
		}

		public void FavoriteClick()
		{
			var songVo = (SongVO) item.rowData;
			onFavoriteBtnClickEvent.Invoke(songVo.id, this);
		}

		public void BuyClick()
		{
			var songVo = (SongVO) item.rowData;
			onBuyBtnClickEvent.Invoke(songVo.id, this);
		}
	}

	/// <summary>
	/// Heading row for one level; its data is a SongVO whose level fills the {[NUM]} slot of the
	/// unlock template, which is reloaded on every redraw.
	/// </summary>
	public class TitleItemRender : ItemRendererBase
	{
		public Text title;
		private string template;

		public override void UpdateView()
		{
			template = Facade.LanguageService.GetBaseShowName("StarsUnlock");

			var vo = item.rowData as SongVO;
			if (vo == null)
			{
				return;
			}

			title.text = template.Replace("{[NUM]}", vo.level.ToString());
		}
	}
}
