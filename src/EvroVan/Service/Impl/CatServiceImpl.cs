/*
 * Serves the cat catalogue loaded from JSON config at Init. It builds display objects (CatVo) that
 * merge each catalogue entry with the player's progress, ownership and current selection.
 * Ownership comes from owned items of type Cat, progress from the user-cat service, and the
 * finished list passes through the language service before it is cached. The CatVo cache is built
 * lazily; ResetAllCatVo rebuilds it, while SetCatById and SetCatIsOwnById only patch flags in
 * place.
 */
using System;
using System.Collections.Generic;
using EvroVan.Common.Event;
using EvroVan.Enumeration;
using EvroVan.Enumeration.Resource;
using EvroVan.Manager;
using EvroVan.Manager.Resource;
using EvroVan.Model;
using EvroVan.Service.Common;
using EvroVan.Service.InnerInterface;
using EvroVan.VO;
using Elvinex.BeanContainer;
using Elvinex.Util;
using UnityEngine;

namespace EvroVan.Service.Impl
{
    [Service]
    public class CatServiceImpl : IInnerCatService
    {
        private List<Cat> catListCache;
        private List<CatVo> catVoListCache;
        
        [Autowired(Type = typeof(UserCatServiceImpl))]
        private IInnerUserCatService userCatService;

        [Autowired(Type = typeof(UserServiceImpl))]
        private IInnerUserService userService;
        
        [Autowired(Type = typeof(ItemOwnServiceImpl))]
        private IInnerItemOwnService itemOwnService;
        
        [Autowired(Type = typeof(LanguageServiceImpl))]
        private IInnerLanguageService languageService;

        public CatServiceImpl()
        {

        }

        public List<Cat> ListCats()
        {
            return catListCache;
        }

        /// <summary>
        /// Linear search; returns null when no catalogue entry has the id.
        /// </summary>
        public Cat GetCatById(int catId)
        {
            return catListCache.Find((c) =>
            {
                return c.id == catId;
            });
        }

        [Init(Order = ServiceInitOrderConstant.CAT_SERVICE)]
        public void Init()
        {
            catListCache = LoadCatList();
        }

        private List<Cat> LoadCatList()
        {
            return JsonManager.Load<List<Cat>>(ConfigResourceName.Cat);
        }
        

        /// <summary>
        /// Maps each owned item id to its catalogue entry; an id missing from the catalogue maps to
        /// null, and a duplicate owned id makes Dictionary.Add throw.
        /// </summary>
        public Dictionary<int,Cat> GetUserOwnCatDictionary()
        {
            List<ItemOwn> itemOwnList = itemOwnService.ListItemsByType(Enumeration.ItemType.Cat);
            Debug.Log("拥有的猫的数量：" + itemOwnList.Count);
            Dictionary<int,Cat> ownCatDictionary = new Dictionary<int, Cat>();
            foreach (ItemOwn catOwn in itemOwnList)
            {
                Cat cat = GetCatById(catOwn.itemId);
                ownCatDictionary.Add(catOwn.itemId, cat);
            }
            return ownCatDictionary;
        }

        public List<CatVo> ListAllCatVo()
        {
            if (catVoListCache != null)
            {
                return catVoListCache;
            }

            ResetAllCatVo();
            return catVoListCache;
        }

        public void ResetAllCatVo()
        {
            // Capacity matches the catalogue, since one CatVo is made per catalogue cat, owned or
            // not.
            List<CatVo> cats = new List<CatVo>(catListCache.Count);
            var ownCatDictionary = GetUserOwnCatDictionary();
            foreach (Cat cat in catListCache)
            {
                UserCat userCat = userCatService.GetByCatId(cat.id); // userCat为空会报错
                int[] thisCatNeed = cat.levelUpNeedCatFood;
                CatVo catVo = new CatVo();
                ModelUtil.CopyProperties(cat, ref catVo);
                catVo.previewImage = CatManager.getCatById(cat.id).PreviewImage;
                catVo.backgroundStory = cat.backgroundStory;
                catVo.level = userCat.level;
                // Levels start at 1, so level 1 reads index 0 of levelUpNeedCatFood; a level past
                // the array's length throws.
                catVo.levelUpNeed = thisCatNeed[userCat.level-1];
                catVo.addition = userCat.addition;
                catVo.favor = userCat.favor;
                catVo.isUsing = cat.id == userService.Get().catId;
                catVo.isOwn = ownCatDictionary.ContainsKey(cat.id);
                // The show fields start as the raw catalogue text, and ProcessCat below receives
                // the whole list before it is cached.
                catVo.showName = cat.name;
                catVo.showBackgroundStory = cat.backgroundStory;
                catVo.showChanceDescription = cat.chanceDescription;

                cats.Add(catVo);
            }
            languageService.ProcessCat(cats);
            catVoListCache = cats;
        }

        /// <summary>
        /// Reads the cache directly, so ListAllCatVo or ResetAllCatVo must have run first; returns
        /// null for an unknown id.
        /// </summary>
        public CatVo GetCatVoById(int catId)
        {
            return catVoListCache.Find(cat => cat.id == catId);
        }

        public void SetCatById(int catId)
        {
            CatManager.setCat(catId);
            // Clears every flag before setting one, so exactly one CatVo is marked in use; an id
            // absent from the cache throws on the next line.
            catVoListCache.ForEach(vo => vo.isUsing = false);
            GetCatVoById(catId).isUsing = true;
        }

        public void SetCatIsOwnById(int catId)
        {
            if (catVoListCache == null)
            {
                // Builds the cache on first use so the flag below has something to patch.
                catVoListCache = ListAllCatVo();
            }
            catVoListCache.ForEach(vo => { if (vo.id == catId) vo.isOwn = true; });
        }
    }
}
