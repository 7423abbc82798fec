/*
 * Moves the player's saved progress between local storage and the server through the Facade
 * services. BackupToServer gathers each local store into one BackupData object, serializes it to
 * JSON and posts it, and it skips users who are missing or of temp type. RecoverFromServer fetches
 * that JSON and writes each part back. ResetAllData instead recreates every store with defaults.
 * Both restore paths then rebuild the cat and song caches, fire the change events and reset the
 * achievement check timestamp.
 */
using System.Collections.Generic;
using Elvinex.BeanContainer;
using Elvinex.Util;
using static EvroVan.Common.Constant;
using EvroVan.Common.Event;
using EvroVan.Enumeration;
using EvroVan.Manager;
using EvroVan.Manager.Http;
using EvroVan.Manager.Http.Result;
using EvroVan.Model;
using UnityEngine;

namespace EvroVan.Service.Impl
{
    [Service]
    public class BackupServiceImpl : IBackupService
    {
        public void BackupToServer()
        {
            UserInfo userInfo = Facade.UserInfoService.Get();
            // Without user info, or with a temp user, nothing is sent.
            if (userInfo == null || userInfo.type == UserType.temp)
            {
                Debug.Log("No user or temp user, quit backup.");
                return;
            }

            Debug.Log("BackupToServer...");
            User user = Facade.UserService.Get();
            Model.Coin coin = Facade.CoinService.Get();
            CheckIn checkIn = Facade.CheckInService.Get();
            Dictionary<int, UserCat> userCats = Facade.UserCatService.MapAllUserCat();
            Dictionary<int, FavoriteSong> favoriteSongs = Facade.FavoriteSongService.MapMyFavoriteSong();
            Dictionary<int, UserSongRecord> userSongRecords = Facade.UserSongRecordService.MapAllUserSongRecord();
            List<ItemOwn> itemOwnList = Facade.ItemOwnService.GetAllItemOwnList();
            Model.CatFood catFood = Facade.CatFoodService.Get();
            Model.Life life = Facade.LifeService.Get();

            BackupData data = new BackupData()
            {
                user = user,
                coin = coin,
                checkIn = checkIn,
                userCats = userCats,
                favoriteSongs = favoriteSongs,
                userSongRecords = userSongRecords,
                itemOwnList = itemOwnList,
                catFood = catFood,
                life = life,
            };

            // Success and failure callbacks only log, so a failed upload leaves local data
            // unchanged and is not retried here.
            string jsonBackUpData = JsonUtil.SerializeToString(data);
            var resultRequest = new BaseResultWebRequestResult<string>((result) =>
            {
                Debug.Log($"save data success->{result.msg}");
            },
            (code, msg) =>
            {
                Debug.Log($"request Fail->{code} msg->{msg}");
            });

            HttpServerManager.SaveBackupData(jsonBackUpData, resultRequest);
        }

        public void RecoverFromServer()
        {
            Debug.Log("RecoverFromServer");
            var resultRequest = new BaseResultWebRequestResult<string>((res) =>
            {            
                // The payload is the JSON string in res.data and is deserialized back into the
                // same BackupData shape that BackupToServer sends.
                BackupData data = JsonUtil.DeserializeFromString<BackupData>(res.data);
                RecoveryBackupData(data);
            },
            (code, msg) =>
            {
                Debug.Log($"get data  Fail->{code} msg->{msg}");
            });

            HttpServerManager.GetUserBackupData(resultRequest);
        }

        public void ResetAllData()
        {
            Debug.Log("ResetAllData");
            // The user info is reset first, and then each store is overwritten with its default
            // record.
            Facade.UserInfoService.InitUserInfo();

            Facade.LifeService.CreateAndSaveDefaultLife();
            Facade.CoinService.CreateAndSaveDefaultCoin();
            Facade.CheckInService.CreateAndSaveDefaultCheckIn();
            Facade.CatFoodService.CreateAndSaveDefaultCatFood();
            Facade.UserService.CreateAndSaveDefaultUser();
            Facade.ItemOwnService.CreateAndSaveDefaultItemOwn();
            Facade.UserCatService.CreateAndSaveDefaultUserCat();
            Facade.FavoriteSongService.createAndSaveDefaultFavoriteSongs();
            Facade.UserSongRecordService.createAndSaveDefaultUserSongRecord();
            // The cat and song caches are rebuilt after the stores are rewritten and before the
            // events fire, so listeners read the new state.
            Facade?.CatService?.ResetAllCatVo();
            BackupEvent.onUserCatsChange.Invoke();
            Facade.SongService.ResetAllSongVo();
            Facade.SongService.ResetHomeSongVo();
            BackupEvent.onSongListChange.Invoke();
            AchievementManager.GetInstance().ResetCheckTimestamp();
        }

        private void RecoveryBackupData(BackupData data)
        {
            // A null payload leaves every store as it is.
            if(data == null)
            {
                return;
            }
            // Each part of the backup replaces its local store in turn; the refresh below matches
            // the one in ResetAllData.
            Facade.LifeService.SaveLife(data.life);
            Facade.CoinService.SaveCoin(data.coin);
            Facade.CheckInService.SaveCheckIn(data.checkIn);
            Facade.CatFoodService.SaveCatFood(data.catFood);
            Facade.UserService.SaveUser(data.user);
            Facade.ItemOwnService.SaveAll(data.itemOwnList);
            Facade.UserCatService.SaveAll(data.userCats);
            Facade.FavoriteSongService.SaveAll(data.favoriteSongs);
            Facade.UserSongRecordService.SaveAll(data.userSongRecords);
            Facade?.CatService?.ResetAllCatVo();
            BackupEvent.onUserCatsChange.Invoke();
            Facade.SongService.ResetAllSongVo();
            Facade.SongService.ResetHomeSongVo();
            BackupEvent.onSongListChange.Invoke();
            AchievementManager.GetInstance().ResetCheckTimestamp();
        }

    }
}
