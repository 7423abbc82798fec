/*
 * Fills in the display text of album, cat and song view objects in the user's language. Init loads
 * four JSON tables, each mapping a source key to a map from language code to text. The Process
 * methods read the user's language, look up each raw field in the matching table and write the
 * result into the view object's show fields. Any lookup that fails falls back to the raw key.
 * ProcessAll does this for the full lists returned by the album, cat and song services.
 */
using System;
using System.Collections.Generic;
using Elvinex.BeanContainer;
using Elvinex.Util;
using EvroVan.Enumeration;
using EvroVan.Enumeration.Resource;
using EvroVan.Manager;
using EvroVan.Manager.Resource;
using EvroVan.Service.InnerInterface;
using EvroVan.VO;
using UnityEngine;

namespace EvroVan.Service.Impl
{
    [Service]
    public class LanguageServiceImpl : IInnerLanguageService, ILanguageService
    {
        private Dictionary<string, Dictionary<string, string>> albumLanguageItemDictCache;
        private Dictionary<string, Dictionary<string, string>> baseLanguageItemDictCache;
        private Dictionary<string, Dictionary<string, string>> catLanguageItemDictCache;
        private Dictionary<string, Dictionary<string, string>> songLanguageItemDictCache;

        [Autowired(Type = typeof(UserServiceImpl))]
        private IInnerUserService userService;

        [Autowired(Type = typeof(AlbumServiceImpl))]
        private IAlbumService albumService;

        [Autowired(Type = typeof(CatServiceImpl))]
        private ICatService catService;

        [Autowired(Type = typeof(SongServiceImpl))]
        private IInnerSongService songService;

        public void ProcessAll()
        {
            Language language = GetLanguage();
            // The language is read once and shared by all three passes.
            ProcessAlbum(albumService.ListAlbumVo(), language);
            ProcessCat(catService.ListAllCatVo(), language);
            ProcessSong(songService.ListAllSongVo(), language);
        }

        /// <summary>
        /// 获取用户的语言
        /// </summary>
        private Language GetLanguage()
        {
            string languageCode = userService.Get().language;
            return Language.ParseFromCodeOrText(languageCode);
        }

        /// <summary>
        /// The view objects are changed in place; nothing is returned.
        /// </summary>
        public void ProcessAlbum(List<AlbumVO> albumVoList)
        {
            ProcessAlbum(albumVoList, GetLanguage());
        }

        private void ProcessAlbum(List<AlbumVO> albumVoList, Language language)
        {
            foreach (AlbumVO vo in albumVoList)
            {
                // Name and remark are looked up in the same album table, so both need their own
                // keys in it.
                vo.showName = GetShowName(albumLanguageItemDictCache, vo.name, language);
                vo.showRemark = GetShowName(albumLanguageItemDictCache, vo.remark, language);
            }
        }

        public string GetBaseShowName(string key)
        {
            Language language = GetLanguage();
            // The base table holds keys that are not tied to an album, cat or song; the language
            // is read again on every call.
            return GetShowName(baseLanguageItemDictCache, key, language);
        }

        public void ProcessCat(List<CatVo> catVoList)
        {
            ProcessCat(catVoList, GetLanguage());
        }

        private void ProcessCat(List<CatVo> catVoList, Language language)
        {
            foreach (CatVo vo in catVoList)
            {
                vo.showName = GetShowName(catLanguageItemDictCache, vo.name, language);
                vo.showBackgroundStory = GetShowName(catLanguageItemDictCache, vo.backgroundStory, language);
                vo.showChanceDescription = GetShowName(catLanguageItemDictCache, vo.chanceDescription, language);
            }
        }

        public void ProcessSong(List<SongVO> songVoList)
        {
            ProcessSong(songVoList, GetLanguage());
        }

        private void ProcessSong(List<SongVO> songVoList, Language language)
        {
            Debug.LogFormat("{0}, number of song: {1}", "UpdateSongLanguage", songVoList.Count);
            foreach (SongVO vo in songVoList)
            {
                vo.showName = GetShowName(songLanguageItemDictCache, vo.name, language);
                vo.showArtist = GetShowName(songLanguageItemDictCache, vo.artist, language);
            }
        }

        /// <summary>
        /// Every failure returns the key itself: a null table or key (with a warning), a key
        /// missing from the table, a language code missing for that key, or an exception (with a
        /// warning). For example, a key with only an "en" entry, asked for in "fr", returns the key
        /// unchanged.
        /// </summary>
        private static string GetShowName(IReadOnlyDictionary<string, Dictionary<string, string>> jsonDictionary, string key,
            Language language)
        {
            if (jsonDictionary == null || key == null)
            {
                Debug.LogWarningFormat("jsonDictionary:{0}, key:{1}", jsonDictionary, key);
                return key;
            }

            if (!jsonDictionary.ContainsKey(key))
            {
                return key;
            }

            try
            {
                Dictionary<string, string> languageDictionary = jsonDictionary[key];
                // The lookup uses the language's Code, so table entries must be keyed by code.
                return languageDictionary.ContainsKey(language.Code) ? languageDictionary[language.Code] : key;
            }
            catch (Exception e)
            {
                Debug.LogWarningFormat("exception={0}, key={1}", e.Message, key);
                return key;
            }
        }

        [Init]
        public void Init()
        {
            // If Init has not run, the tables are null and every lookup returns its raw key with a
            // warning.
            albumLanguageItemDictCache =
                JsonManager.Load<Dictionary<string, Dictionary<string, string>>>(ConfigResourceName.AlbumLanguage);
            baseLanguageItemDictCache =
                JsonManager.Load<Dictionary<string, Dictionary<string, string>>>(ConfigResourceName.BaseLanguage);
            catLanguageItemDictCache =
                JsonManager.Load<Dictionary<string, Dictionary<string, string>>>(ConfigResourceName.CatLanguage);
            songLanguageItemDictCache =
                JsonManager.Load<Dictionary<string, Dictionary<string, string>>>(ConfigResourceName.SongLanguage);
        }
    }
}
