/*
 * Shows the songs unlocked at the player's new star level, each made from a song item prefab
 * placed on one glow effect and animated in one after another. Awake caches the services and
 * subscribes to SongItemRender's static play and favorite events, and OnDestroy unsubscribes them.
 * Playing starts a single game only when the user has enough energy; otherwise Home's
 * not-enough-energy event is raised. Closing reports the window removed and then lets the HomePage
 * decide whether to show its sign window or, with no HomePage, closes the Home mask.
 */
using System.Collections.Generic;
using System.Linq;

using DG.Tweening;
using Elvinex.UI;
using static EvroVan.Common.Constant;
using EvroVan.Manager;
using EvroVan.Manager.Audio;
using EvroVan.Service;
using EvroVan.ThirdPart;
using EvroVan.UI.SongList.Item;
using EvroVan.VO;
using UnityEngine;

using Newtonsoft.Json.Linq;
using EvroVan.Model;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace EvroVan.UI.Home.Windows
{
    public class LevelUnlockPage : WindowBase
    {
        private static IUserService userService;
        private static IFavoriteSongService favoriteSongService;
        private static ISongService songService;
        public RectTransform list;
        public Text unlockLevel;
        public GameObject songItemPrefab;
        public ParticleSystem[] glows;
        public Text UnlockNewSongsText;

        void Awake()
        {
            UnlockNewSongsText.text = Facade.LanguageService.GetBaseShowName("UnlockNewSongs");
            userService = Facade.UserService;
            favoriteSongService = Facade.FavoriteSongService;
            songService = Facade.SongService;
            // The events are static, so these handlers run for clicks on any SongItemRender until
            // OnDestroy removes them.
            SongItemRender.onPlayBtnClickEvent.AddListener(OnPlayBtnClick);
            SongItemRender.onFavoriteBtnClickEvent.AddListener(OnFavoriteBtnClick);
        }
        
        void OnPlayBtnClick(int songId)
        {
            EffectAudioManager.playSound( EffectSound.CommonClickPianoSound, 1f );
            // Having exactly the cost of one song is enough.
            if (userService.Get().life >= GameConfig.PlaySongEnergyCost)
            {
                WindowManager.PlaySingleGame(songId);
                OnWindowRemove.Invoke(this, true);
                Destroy(gameObject);
            }
            else
            {
                Home.onLifeNotEnough.Invoke();
            }
        }

        /// <summary>
        /// Static, so it reaches the favorite service only through the static field set in Awake.
        /// </summary>
        static void OnFavoriteBtnClick(int songId, SongItemRender item)
        {
            EffectAudioManager.playSound( EffectSound.CommonClickPianoSound, 1f );
            // Toggles: reads whether the song is in the favorites map and asks for the opposite;
            // if the service returns false the icon stays as it is.
            bool isFavorite = favoriteSongService.MapMyFavoriteSong().ContainsKey(songId);
            bool res = favoriteSongService.SetFavoriteSong(songId, !isFavorite);
            if (!res) return;
            // The icon follows the row data's isFavorite flag read after the service call, not the
            // local isFavorite value.
            item.favoriteIcon.sprite = ((SongVO)item.item.rowData).isFavorite ? item.heartLight : item.heartDark;
            if (((SongVO)item.item.rowData).isFavorite)
            {
                AnalyticsManager.Instance.LogSelectContentEvent($"level_unlock_favorite_song_{songId}", "button");
                AnalyticsManager.Instance.LogSelectContentEvent($"favorite_song_{songId}", "button");
            }
            else
            {
                AnalyticsManager.Instance.LogSelectContentEvent($"level_unlock_cancel_favorite_song_{songId}", "button");
                AnalyticsManager.Instance.LogSelectContentEvent($"cancel_favorite_song_{songId}", "button");
            }
            
        }

        public void UpdateData(List<int> songIds)
        {
            // One sequence chains the items, so each one pops in after the one before it finishes.
            Sequence seq = DOTween.Sequence();
            unlockLevel.text = userService.Get().star.ToString();
            Dictionary<int, SongVO> allLevelMap = songService.ListAllSongVo().ToDictionary(songVo => songVo.id);
            for (int i = 0; i < songIds.Count; i++)
            {
                var songId = songIds[i];
                // An unknown id is skipped but still uses its index: with ids [5, 99, 7] and 99
                // unknown, song 7 goes on glow 2.
                if (!allLevelMap.ContainsKey(songId)) continue;
                SongVO songVo = allLevelMap[songId];

                // Only as many songs as there are glows are shown; the loop stops at the first
                // index without a glow.
                if (i >= glows.Length) break;
                GameObject item = Instantiate(songItemPrefab,
                    glows[i].transform.position,
                    Quaternion.identity, list);

                item.GetComponent<SongItemRender>().UpdateData(songVo);
                // Starts fully transparent; the fade to visible begins when its scale tween
                // starts.
                item.transform.FadeAll(0.0f, 0);
                // Copies the loop index so the completion callback plays this item's glow and not
                // the last value of i.
                var cur_i = i;
                // From() scales down from 2 to the prefab's own scale with InBack easing after a
                // 0.5 s delay, so each item takes about 1 s in the sequence.
                seq.Append(item.transform.DOScale(2, 0.5f).SetEase(Ease.InBack).SetDelay(0.5f).From().OnStart(
                    () =>
                    {
                        item.transform.FadeAll(1.0f ,0.5f);
                        
                    }).OnComplete(
                    () =>
                    {
                        glows[cur_i].Play();
                        EffectAudioManager.playSound(EffectSound.HomeUnlockStarSong, 1f);
                    }
                ));


            }
            // 埋点
            AnalyticsManager.Instance.LogLevelUpEvent("level_star", userService.Get().star);
            // Every requested id is logged as unlocked, including ones skipped above for lacking
            // song data or a glow.
            foreach (var cur_id in songIds)
            {
                AnalyticsManager.Instance.LogUnlockAchievementEvent($"song_{cur_id}");
            }
        }

        public void Close()
        {
            OnWindowRemove.Invoke(this, true);
            Destroy(gameObject);
            var homePage = FindObjectOfType<HomePage>();
            // With no HomePage in the scene, the Home mask is closed directly.
            if (homePage == null)
            {
                FindObjectOfType<Home>().CloseMask();
            }
            else
            {
                homePage.ShowSignWindowOrNot();
            }
        }

        private void OnDestroy()
        {
            SongItemRender.onPlayBtnClickEvent.RemoveListener(OnPlayBtnClick);
            SongItemRender.onFavoriteBtnClickEvent.RemoveListener(OnFavoriteBtnClick);
        }
    }
}
