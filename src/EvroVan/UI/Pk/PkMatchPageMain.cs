/*
 * Hosts the PK screens and swaps to the preparation room: when a room is entered it opens
 * PKPrepareRoomPage and removes itself once that room's game starts. A coroutine, after waiting
 * one frame, either takes the logged-in path or connects to the PK server, logging on success.
 * Both event listeners are removed in OnDestroy.
 */
using System.Collections;
using static EvroVan.Common.Constant;
using EvroVan.Common.Event;
using EvroVan.Manager;
using EvroVan.Manager.Audio;
using EvroVan.Service;
using UnityEngine;
using Elvinex.UI;

namespace EvroVan.UI.Pk
{
    public class PkMatchPageMain : WindowBase
    {
        public GameObject pkHomePage;
        public GameObject pkPrepareRoomPage;

        private IPkModeService pkModeService;

        private void Start()
        {
            pkModeService = Facade.PkModeService;
            BindEvent();
        }
        
        private IEnumerator CheckIsNeedToConnect()
        {
            // One frame is yielded before the login state is read.
            yield return null;
            if (pkModeService.GetIsHasLogin())
            {
                LoginSuccess();
            }
            else
            {
                StartConnectPkService();
            }
        }

       
        private void StartConnectPkService()
        {
            
            pkModeService.ConnectPkServer((result) =>
            {
                if (result)
                {
                    Debug.Log("<<服务器连接成功");
                }
            });
        }


        private void EnterRoom()
        {
            // The window is cast to PkRoomPage; its gameStartEvent fires after the countdown, when
            // the PK game starts.
            var roomPage = WindowManager.Show("PKPrepareRoomPage", 0f) as PkRoomPage;

            roomPage.gameStartEvent.AddListener(Remove);
        }
        
        
        private void LoginSuccess()
        {
        }


        private void BindEvent()
        {
            PkEvent.enterRoom.AddListener(EnterRoom);
            PkEvent.login.AddListener(LoginSuccess);
        }

        private void OnDestroy()
        {
            PkEvent.enterRoom.RemoveListener(EnterRoom);
            PkEvent.login.RemoveListener(LoginSuccess);
        }
    }
}
