/*
 * Shows the end-of-match ranking and rewards of a PK round and offers back, replay and a rewarded
 * ad. Start reads the PK service once, fills the ranking rows and stays subscribed to PkEvent
 * while other players keep playing. A score sync moves a live player up the list, a player
 * finishing rebuilds all rows from the service, and game over clears every play status. Replay
 * leaves and re-enters the room, and OnEnterRoom hands over to the prepare room, which removes
 * this page when its game starts.
 */
using System.Collections.Generic;
using DG.Tweening;
using Elvinex.UI;
using Elvinex.Util;
using EvroVan.AdSDK;
using EvroVan.AdSDK.Common;
using EvroVan.Common;
using static EvroVan.Common.Constant;
using EvroVan.Common.Event;
using EvroVan.Manager;
using EvroVan.Manager.Audio;
using EvroVan.Service;
using EvroVan.Service.Impl;
using EvroVan.ThirdPart;
using EvroVan.UI.Pk;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace EvroVan.UI.Game
{
	public class PkGameOverPage : WindowBase
	{
		public Button backBtn;

		public Button videoRewardBtn;

		public Button replayBtn;
    
		/// <summary>
		/// rankingItem, rankingHeadImg and youTagGameObj are parallel per-slot arrays: index i is
		/// the row shown at rank i + 1, and each needs at least as many entries as the ranking list
		/// has players.
		/// </summary>
		public GameObject[] rankingItem;

		public Image[] rankingHeadImg;

		public GameObject[] youTagGameObj;

		public Text getCoinNumText;

		/// <summary>
		/// The coin and fish amounts are kept as numbers so the ad reward can be added to what the
		/// settlement already showed.
		/// </summary>
		private int getCoinNum;

		public Text getFishNumText;

		private int getFishNum;

		public Text getCupNumText;

		private int getCupNum;

		public Text extraGetScoreText;

		public Text adAddCoinTips;

		public Text adAddCatFoodTips;
		
		private int extraScore;
		
		private IPkModeService pkModeService;

		private bool hasEnterRoom;

		private int myUserId;
		
		/// <summary>
		/// Players still in the match, kept in the order of their rows, highest score first.
		/// </summary>
		public List<PkUserData> aLiveUserDatalist = new List<PkUserData>();

		/// <summary>
		/// Maps a user id to the row that currently shows that user; rows are reassigned whenever
		/// the list is refilled or reordered.
		/// </summary>
		public Dictionary<int, GameObject> dUserRankingItem = new Dictionary<int, GameObject>();
		
		/* 本地化 */
		public Text RankingText;
		public Text AgainText;

		
		/// <summary>
		/// Order matters: myUserId must be set before ShowRankingData marks the player's row, and
		/// DisplayExtraScore looks up that row in dUserRankingItem, which ShowRankingData fills.
		/// </summary>
		private void Start()
		{
			LanguageText();
			pkModeService = Facade.PkModeService;
			myUserId = pkModeService.GetMyPkUserData().userId;
			BindEvent();
			ShowRankingData();
			BindPkEvent();
			SetRewardData();
			CheckIsShowVideoBtn();
			SetAdGetPropertyTips();
			DisplayExtraScore();
			CheckIsPlayWinAudio();
		}

		//标题本地化
		void LanguageText() {
			RankingText.text = Facade.LanguageService.GetBaseShowName("Ranking");
			AgainText.text = Facade.LanguageService.GetBaseShowName("Again");
		}
		
		private void DisplayExtraScore()
		{
			// extraScore must be set through SetExtraScore before Start runs, or the page shows
			// "(+0)".
			extraGetScoreText.text = "(+" + this.extraScore + ")";
			Vector3 tempPosition = extraGetScoreText.gameObject.transform.position;
			int myUserId = Facade.PkModeService.GetMyPkUserData().userId;
			Text scoreText =  dUserRankingItem[myUserId].transform.Find("ScoreText").GetComponent<Text>();
			// Only y is copied, so the bonus keeps its own x and lines up with the player's score
			// row.
			tempPosition.y = scoreText.transform.position.y;
			extraGetScoreText.gameObject.transform.position =  tempPosition;
		}

		public void SetExtraScore(int extraScore)
		{
			this.extraScore = extraScore;
		}
		
		private void SetAdGetPropertyTips()
		{
			adAddCoinTips.text = "+" + GameConfig.PkGameOverAdRewardCoin;
			adAddCatFoodTips.text = "+" + GameConfig.PkGameOverAdRewardCatFood;
		}
		
		private void CheckIsShowVideoBtn()
		{
			PkUserData myPkUserData = pkModeService.GetMyPkUserData();
			// Ranks 1 and 2 keep the ad button; rank 3 or lower hides it, and CheckIsPlayWinAudio
			// plays its sound for the same two ranks.
			if (myPkUserData.ranking >= 3)
			{
				HideVideoBtn();
			}
		}

		private void CheckIsPlayWinAudio()
		{
			PkUserData myPkUserData = pkModeService.GetMyPkUserData();
			if (myPkUserData.ranking <= 2)
			{
				EffectAudioManager.playSound(EffectSound.PkGet1StOr2Rd);
			}
		}

		private void HideVideoBtn()
		{
			videoRewardBtn.gameObject.SetActive(false);
			Vector3 localPosition = replayBtn.transform.localPosition;
			// With the ad button gone, the replay button is centered at local x 0.
			localPosition.x = 0;
			replayBtn.transform.localPosition = localPosition;
		}

		private void SetRewardData()
		{
			PkSettlementData pkSettlementData = Facade.PkModeService.GetSettlementData();
			getCoinNumText.text = "+" + pkSettlementData.coin;
			getFishNumText.text = "+" + pkSettlementData.fish;
			getCoinNum = pkSettlementData.coin;
			getFishNum = pkSettlementData.fish;
			getCupNum = pkSettlementData.cup;
			// A negative count already has its minus sign from ToString, so only other values get
			// "+": -5 shows "-5", 0 shows "+0", 5 shows "+5".
			if (pkSettlementData.cup < 0)
			{
				getCupNumText.text = pkSettlementData.cup.ToString();
			}
			else
			{
				getCupNumText.text = "+" + pkSettlementData.cup;
			}
		}

		private void BindPkEvent()
		{
			PkEvent.scoreSync.AddListener(OnScoreChange);
			PkEvent.userOver.AddListener(OnUserOver);
			PkEvent.enterRoom.AddListener(OnEnterRoom);
			PkEvent.gameOver.AddListener(OnGameOver);
		}

       
		private bool CheckLifeIsEnough()
		{
			// Life is taken only when at least 2 remain; otherwise the power window opens and
			// replay stops.
			if (Facade.UserService.Get().life >= 2)
			{
				Facade.UserService.IncreaseLife(-PkConfig.PkEnergyCost);
				return true;
			}
			
			WindowManager.Show(WindowEnum.getPower, 0.5f);
			return false;
		}

       

		private void OnGameOver()
		{
			foreach (int userId in dUserRankingItem.Keys)
			{
				var item = dUserRankingItem[userId];
				item.transform.Find("Model").gameObject.SetActive(true);
				item.transform.Find("PlayStatus").gameObject.SetActive(false);
				item.transform.Find("LoseTag").gameObject.SetActive(false);
			}
		}
		
		private void OnScoreChange(PkScoreSyncData scoreChangeData)
		{
			// The dictionary must already hold this user id, or the lookup throws.
			dUserRankingItem[scoreChangeData.userId].transform.Find("ScoreText").GetComponent<Text>().text = scoreChangeData.score.ToString();

			for (int i = 0; i < aLiveUserDatalist.Count; i++)
			{
				int userId = aLiveUserDatalist[i].userId;
				if (userId == scoreChangeData.userId)
				{
					aLiveUserDatalist[i].score = scoreChangeData.score;
					// A player at index 0 is already on top, so nothing can move.
					if (i == 0)
						return;
					
					bool bChange = false;    // 是否交换过
					int current = i;
					// The changed player moves up only. For scores [50, 40, 30] where index 2
					// rises to 45: at j = 1, 45 > 40 swaps them into [50, 45, 40]; at j = 0, 45 is
					// not above 50, so it stops at index 1.
					for (int j = i; j >= 0; j--)
					{
						if (aLiveUserDatalist[current].score > aLiveUserDatalist[j].score)
						{
							var temp = aLiveUserDatalist[j];
							aLiveUserDatalist[j] = aLiveUserDatalist[current];
							aLiveUserDatalist[current] = temp;
							current = j;
							bChange = true;
						}
					}
					// The rows are redrawn only when an entry moved; the score text was already
					// set above.
					if (bChange)
						UpdateAliveUserRankingItem();
					return;
				}
			}
		}

		private void OnEnterRoom()
		{
			// Setting this flag keeps the delayed check in OnReplay from showing a network error.
			hasEnterRoom = true;
			WindowManager.HideLoading();
			PkRoomPage page = WindowManager.Show("PkPrepareRoomPage") as PkRoomPage;
			page.gameStartEvent.AddListener(() => { Remove(); });
		}

		// 存活玩家分数排名更新
		private void UpdateAliveUserRankingItem()
		{
			for (int i = 0; i < aLiveUserDatalist.Count; i++)
			{
				var rankingItemGo = rankingItem[i];
				var playerData = aLiveUserDatalist[i];
				var catResource = CatManager.getCatById(playerData.catId);
				// Each live player's ranking is rewritten from their slot, and their row is
				// remapped to that slot.
				playerData.ranking = i + 1;
				rankingItemGo.transform.Find("NameText").GetComponent<Text>().text = playerData.nickname;
				rankingItemGo.transform.Find("ScoreText").GetComponent<Text>().text = playerData.score.ToString();
				rankingHeadImg[i].sprite = PkHeadImgManager.GetHeadSpriteByUserId(playerData.userId);
				dUserRankingItem[playerData.userId] = rankingItemGo;
				youTagGameObj[i].gameObject.SetActive(playerData.userId == myUserId);
			}
		}

		private void OnUserOver(PkUserOverData userOverData)
		{
			ShowRankingData();
		}

		private void ShowRankingData()
		{
			List<PkUserData> userData = Facade.PkModeService.GetPkGameOverRankingData();
			// Only the live list is cleared; each user's dictionary entry is overwritten as the
			// rows are refilled.
			aLiveUserDatalist.Clear();
			for (int i = 0; i < userData.Count; i++)
			{
				var rankingItemGo = rankingItem[i];
				var playerData = userData[i];
				rankingItemGo.transform.Find("NameText").GetComponent<Text>().text = playerData.nickname;
				rankingItemGo.transform.Find("ScoreText").GetComponent<Text>().text = playerData.score.ToString();
				rankingHeadImg[i].sprite = PkHeadImgManager.GetHeadSpriteByUserId(playerData.userId);
				dUserRankingItem[playerData.userId] = rankingItemGo;
				if (playerData.isAlive)
				{
					aLiveUserDatalist.Add(playerData);
					rankingItemGo.transform.Find("PlayStatus").gameObject.SetActive(true);
				}
				else
				{
					// A player who is out loses the model and play status and shows the lose tag
					// instead.
					rankingItemGo.transform.Find("Model").gameObject.SetActive(false);
					rankingItemGo.transform.Find("PlayStatus").gameObject.SetActive(false);
					rankingItemGo.transform.Find("LoseTag").gameObject.SetActive(true);
				}

				if (playerData.userId == myUserId)
				{
					youTagGameObj[i].gameObject.SetActive(true);
				}
				else
				{
					youTagGameObj[i].gameObject.SetActive(false);
				}
			}
		}

		private void OnReplay()
		{
			if (CheckIsNetworkOk() == false)
			{
				return;
			}
			
			if(CheckLifeIsEnough() == false)
			{
				return;
			}
			
			// Leaving the current room comes first, so the player enters a new room.
			pkModeService.SExitRoom();
			pkModeService.SEnterRoom();
			WindowManager.ShowLoading(0.5f);
			StartCoroutine(GameObjectUtil.DelayDo(() =>
			{
                // If no enterRoom event arrives before the delayed action runs, the loading
                // overlay is hidden and a network error is shown.
                if (hasEnterRoom)
                {
                    return;
                }
				WindowManager.HideLoading();
				var errorMsg = Facade.LanguageService.GetBaseShowName("NetworkError");
				WindowManager.ShowTip(errorMsg);
				AnalyticsManager.Instance.LogSelectContentEvent("pk_game_over_replay_network_error", "network");
			}, 15));
			AnalyticsManager.Instance.LogSelectContentEvent( "pk_start_again", "button");
		}
		
		private bool CheckIsNetworkOk()
		{
			// Without a PK login, replay stops here, before any life is spent.
			if (Facade.PkModeService.GetIsHasLogin() == false)
			{
				var errorMsg = Facade.LanguageService.GetBaseShowName("NetworkError");
				WindowManager.ShowTip(errorMsg);
                AnalyticsManager.Instance.LogSelectContentEvent("pk_game_over_check_network_error", "network");
                return false;
			}
			return true;
		}

		private void BindEvent()
		{
            backBtn.onClick.AddListener(() =>
            {
	            // The room is left before going home, and the page removes itself only after
	            // GoHome calls back.
	            pkModeService.SExitRoom();
	            WindowManager.GoHome(() =>{ Remove(); });
            });

			replayBtn.onClick.AddListener(OnReplay);
			
			videoRewardBtn.onClick.AddListener(() =>
			{
				AdSDKManager.Instance.ShowRewarded((result) =>
				{
					if (result == AdShowResult.Show)
					{
						Debug.Log("广告正在观看 ad_game_over_center");
						AnalyticsManager.Instance.LogSelectContentEvent("gg_pk_game_over_show", "button");
					}
					if (result == AdShowResult.Success)
					{
						Debug.Log("广告完整展示");
						// UI and user data are changed through the main-thread dispatcher, as this
						// callback may run off Unity's main thread.
						UnityMainThreadDispatcher.Instance().Enqueue(() =>
						{
							// The button is disabled and then hidden, and the reward is added to
							// both the user's totals and the shown amounts.
							videoRewardBtn.interactable = false;
							Facade.UserService.IncreaseCoin(GameConfig.PkGameOverAdRewardCoin);
							getCoinNum += GameConfig.PkGameOverAdRewardCoin;
							getCoinNumText.text = "+" +  getCoinNum;
							Facade.UserService.IncreaseCatFood(GameConfig.PkGameOverAdRewardCatFood);
							getFishNum += GameConfig.PkGameOverAdRewardCatFood;
							getFishNumText.text = "+" +  getFishNum;
							HideVideoBtn();
						});
						AnalyticsManager.Instance.LogSelectContentEvent("gg_pk_game_over_success", "button");
					}
					if (result == AdShowResult.Failed)
					{
						Debug.Log("广告展示失败");
						AnalyticsManager.Instance.LogSelectContentEvent("gg_pk_game_over_fail", "button");
					}
					if (result == AdShowResult.Skip)
					{
						Debug.Log("广告没看完");
						AnalyticsManager.Instance.LogSelectContentEvent("gg_pk_game_over_Skip", "button");
					}
				});
				AnalyticsManager.Instance.LogSelectContentEvent("gg_pk_game_over", "button");
			});
		}

		public void OnDestroy()
		{
			// The events are reached through the PkEvent class, so these listeners stay attached
			// until they are removed here, and would otherwise call into the destroyed page.
			PkEvent.scoreSync.RemoveListener(OnScoreChange);
			PkEvent.userOver.RemoveListener(OnUserOver);
			PkEvent.enterRoom.RemoveListener(OnEnterRoom);
			PkEvent.gameOver.RemoveListener(OnGameOver);
		}
	}
}
