/*
 * Runs the four-player PK preparation room. Start slides the player cards in, binds the room
 * events, puts the local player into the first free slot and tells the service it is ready. Slot
 * index i links roomUserData[i], playerItem[i] and playerHeadImgLoadingAnimation[i]. Arriving
 * players fill slots, head images are set when loaded, and the game starts after the all-ready
 * countdown or a ready timeout; network errors and join timeouts close the room.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Elvinex.UI;
using Elvinex.Util;
using static EvroVan.Common.Constant;
using EvroVan.Common.Event;
using EvroVan.Manager;
using EvroVan.ThirdPart;
using EvroVan.UI.Game;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace EvroVan.UI.Pk
{
    public class PkRoomPage : WindowBase
    {
        public GameObject countDown;
        public GameObject[] playerItem;
        public GameObject vsImageGameObject;
        /// <summary>
        /// Occupied slots hold a player, empty ones are null; a slot is found by the first null.
        /// </summary>
        PkUserData[] roomUserData = new PkUserData[4];
        public Animation[] playerHeadImgLoadingAnimation;
        public TimeCounter timeCounter;
        public Sprite originHeadImg;
        /// <summary>
        /// Invoked right after the PK game is requested; PkMatchPageMain listens to remove itself.
        /// </summary>
        public UnityEvent gameStartEvent = new UnityEvent();

        private void Start()
        {
            PlayItemEnterAnimation();
            // Listeners are bound before SReady and OpenRoomPageCompete, so any room event these
            // calls raise already reaches this page.
            BindEvent();
            AddMyDataToRoom();
            Facade.PkModeService.SReady();
            Facade.PkModeService.OpenRoomPageCompete();
        }

        private void PlayItemEnterAnimation()
        {
            Sequence mySequence = DOTween.Sequence();
            // From() makes each card start 1000 units off to the side (slot 0 from the left, the
            // rest from the right) and slide back into place over 0.6 s, each starting 0.3 s after
            // the previous one.
            mySequence.Insert(0.1f,
                playerItem[0].transform.DOLocalMove(UIUtils.GetXOffsetVec3(playerItem[0].transform, -1000), 0.6f)
                    .From());
            mySequence.Insert(0.4f,
                playerItem[1].transform.DOLocalMove(UIUtils.GetXOffsetVec3(playerItem[1].transform, 1000), 0.6f)
                    .From());
            mySequence.Insert(0.7f,
                playerItem[2].transform.DOLocalMove(UIUtils.GetXOffsetVec3(playerItem[2].transform, 1000), 0.6f)
                    .From());
            mySequence.Insert(1,
                playerItem[3].transform.DOLocalMove(UIUtils.GetXOffsetVec3(playerItem[3].transform, 1000), 0.6f)
                    .From());

            // The VS image is shown at 1.8 s, after the last card has arrived at 1.6 s, and fades
            // in from alpha 0 over one second.
            mySequence.InsertCallback(1.8f, () =>
            {
                vsImageGameObject.SetActive(true);
                Image vsImg = vsImageGameObject.GetComponent<Image>();
                vsImg.color = UIUtils.getTransparentColor(vsImg.color, 0);
                vsImg.DOFade(1, 1);
            });
        }
        

        private void AddMyDataToRoom()
        {
            AddPlayerItem(Facade.PkModeService.GetMyPkUserData());
        }

        private void BindEvent()
        {
            PkEvent.userIn.AddListener(OnPlayerIn);
            PkEvent.allReady.AddListener(OnPlayerAllReady);
            PkEvent.userOut.AddListener(OnPlayerOut);
            PkEvent.loadRemoteHeadImgComplete.AddListener(OnHeadImgLoadComplete);
            PkEvent.networkDisconect.AddListener(OnNetworkError);
            PkEvent.waitingUserInOverTime.AddListener(OnWaitingUserInOverTime);
            PkEvent.waitingAllReadyOverTime.AddListener(OnWaitingAllReadyOverTime);
        }

        private void OnWaitingUserInOverTime()
        {
            // The room is left on the server before the network error removes the window.
            Facade.PkModeService.SExitRoom();
            OnNetworkError();
        }

        private void OnWaitingAllReadyOverTime()
        {
            // With no all-ready message, the game still starts after one second with the fixed
            // song id 10001.
            StartCoroutine(StartGame(10001,1));
        }

        private void OnHeadImgLoadComplete(int userId)
        {
            // Every slot holding this userId gets the sprite from PkHeadImgManager and has its
            // loading animation stopped.
            for (int i = 0; i < roomUserData.Length; i++)
            {
                if (roomUserData[i] == null)
                    continue;
                if (roomUserData[i].userId != userId)
                    continue;
                // The head image is found by path BorderImg/Mask/HeadImg under the card; renaming
                // these objects breaks both this lookup and the one in AddPlayerItem.
                Image headImg =
                    playerItem[i].transform.Find("BorderImg").transform.Find("Mask").transform.Find("HeadImg")
                        .GetComponent<Image>();
                headImg.sprite = PkHeadImgManager.GetHeadSpriteByUserId(userId);
                StopHeadImgLoadingAnimation(i);
            }
        }

        private void OnNetworkError()
        {
            Remove();
            string errString = Facade.LanguageService.GetBaseShowName("NetworkError");
            WindowManager.ShowTip(errString, 3);
            AnalyticsManager.Instance.LogSelectContentEvent("pk_room_network_error", "network");
        }

        private void OnPlayerIn(PkUserData playInData)
        {
            AddPlayerItem(playInData);
        }

        private void OnPlayerOut(int userId)
        {
        }

        private void AddPlayerItem(PkUserData playInData)
        {

            // A userId already in a slot is logged as a duplicate and ignored, so no card is
            // filled twice.
            foreach (var data in roomUserData)
            {
                if (data == null)
                    continue;

                if (data.userId == playInData.userId)
                {
                    Debug.LogError("玩家重复进入房间");
                    return;
                }
            }

            int findSpaceId = 0;

            for (int i = 0; i < roomUserData.Length; i++)
            {
                if (roomUserData[i] != null)
                    continue;
                findSpaceId = i;
                break;
            }

            GameObject item = playerItem[findSpaceId];
            // The slot is filled before the head image step, because OnHeadImgLoadComplete below
            // finds the card by searching roomUserData for the userId.
            roomUserData[findSpaceId] = playInData;

            CatResource catResource = CatManager.getCatById(playInData.catId);

            // The local player's head is taken from PkHeadImgManager directly; another player with
            // an empty avatarUrl is handled as already loaded, and any other player waits for the
            // loadRemoteHeadImgComplete event.
            if (playInData.userId == Facade.PkModeService.GetMyPkUserData().userId)
            {
                Image headImg =
                    item.transform.Find("BorderImg").transform.Find("Mask").transform.Find("HeadImg")
                        .GetComponent<Image>();
                headImg.sprite = PkHeadImgManager.GetHeadSpriteByUserId(playInData.userId);
            }
            else if (playInData.avatarUrl == string.Empty)
            {
                OnHeadImgLoadComplete(playInData.userId);
            }

            Text nameText = item.transform.Find("NameText").GetComponent<Text>();
            nameText.text = playInData.nickname;

            Text lvName = item.transform.Find("LvName").GetComponent<Text>();
            lvName.text = playInData.lvTitle;
        }

        private void PlayHeadImgLoadingAnimation(int index)
        {
            playerHeadImgLoadingAnimation[index].gameObject.SetActive(true);
            playerHeadImgLoadingAnimation[index].Play();
        }

        private void StopHeadImgLoadingAnimation(int index)
        {
            playerHeadImgLoadingAnimation[index].Stop();
            playerHeadImgLoadingAnimation[index].gameObject.SetActive(false);
        }

        private void OnPlayerAllReady(PkAllReadyData allReadyData)
        {
            StartCoroutine(StartGame(allReadyData.songId, allReadyData.countDownSecond));
        }

        private IEnumerator StartGame(int songId, int countDownSecond)
        {
            // Waits the countdown from the all-ready data, for example 3 s, before asking
            // WindowManager to start the PK game with that song.
            yield return new WaitForSeconds(countDownSecond);
                WindowManager.PlayPkGame(songId, () =>
                {
                    // The room window is removed only through this callback, once the PK game is
                    // under way.
                    Remove();
                });
            gameStartEvent.Invoke();
        }

        private void OnDestroy()
        {
            PkEvent.userIn.RemoveListener(OnPlayerIn);
            PkEvent.allReady.RemoveListener(OnPlayerAllReady);
            PkEvent.userOut.RemoveListener(OnPlayerOut);
            PkEvent.loadRemoteHeadImgComplete.RemoveListener(OnHeadImgLoadComplete);
            PkEvent.networkDisconect.RemoveListener(OnNetworkError);
            PkEvent.waitingUserInOverTime.RemoveListener(OnWaitingUserInOverTime);
            PkEvent.waitingAllReadyOverTime.RemoveListener(OnWaitingAllReadyOverTime);
        }
    }
}
