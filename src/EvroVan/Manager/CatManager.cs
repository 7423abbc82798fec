/*
 * Keeps a table of cat resources keyed by cat id and raises an event when a cat is chosen. init
 * must run first: it reads the cat list from the cat service, wraps each cat in a CatResource and
 * selects the user's saved cat, which fires OnCatChange. Each CatResource loads its sprites and
 * prefab from the cat's asset bundle on first access and caches them.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using EvroVan.Manager.Resource;
using EvroVan.Model;
using EvroVan.DTO;
using EvroVan.Enumeration.Resource;
using EvroVan.Enumeration.Resource.Type;
using EvroVan.Service;

namespace EvroVan.Manager
{
    [Serializable]
    public class CatResource
    {
        public Cat cat;

		// home page cat
		private Sprite homeCatSprite;
		private GameObject homeCat;

		// play page cat
		private Sprite playCatHand, playCatHappy, playCatNormal, playCatSad;

        private Sprite catHeadImg, previewImage;

        private bool loaded;
        /// <summary>
        /// Computed once from the cat's localPath; every asset below loads from this bundle.
        /// </summary>
        private readonly string bundlePath;

        public CatResource(Cat cat)
        {
            this.cat = cat;
            this.bundlePath = ResourceType.Cat.GetBundlePath(cat.localPath);
        }

        public Sprite HomeCatSprite
        {
            get
            {
                // The null check reloads when nothing is cached yet and also after Unity destroys
                // the cached asset, since destroyed objects compare equal to null.
                if (homeCatSprite == null)
                {
                    homeCatSprite = AssetBundleManager.Load<Sprite>(bundlePath, "final");
                }
                return homeCatSprite;
            }
        }
		/// <summary>
		/// Same lazy pattern; if the load returns null the field stays null, so each access tries
		/// the load again.
		/// </summary>
		public GameObject HomeCat
		{
			get
			{
				if (homeCat == null)
				{
					homeCat = AssetBundleManager.Load<GameObject>(bundlePath, "home_cat");
				}
				return homeCat;
			}
		}
        public Sprite PlayCatHand
        {
            get
            {
                if (playCatHand == null)
                {
                    playCatHand = AssetBundleManager.Load<Sprite>(bundlePath, "hand");
                }
                return playCatHand;
            }
        }
        public Sprite PlayCatHappy
        {
            get
            {
                if (playCatHappy == null)
                {
                    playCatHappy = AssetBundleManager.Load<Sprite>(bundlePath, "mood_happy");
                }
                return playCatHappy;
            }
        }
        public Sprite PlayCatNormal
        {
            get
            {
                if (playCatNormal == null)
                {
                    playCatNormal = AssetBundleManager.Load<Sprite>(bundlePath, "mood_normal");
                }
                return playCatNormal;
            }
        }
        public Sprite PlayCatSad
        {
            get
            {
                if (playCatSad == null)
                {
                    playCatSad = AssetBundleManager.Load<Sprite>(bundlePath, "mood_sad");
                }
                return playCatSad;
            }
        }
        public Sprite CatHeadImg
        {
            get
            {
                if (catHeadImg == null)
                {
                    catHeadImg = AssetBundleManager.Load<Sprite>(bundlePath, "head");
                }
                return catHeadImg;
            }
        }
        public Sprite PreviewImage
        {
            get
            {
                if (previewImage == null)
                {
                    previewImage = AssetBundleManager.Load<Sprite>(bundlePath, "preview");
                }
                return previewImage;
            }
        }
    }

    public class CatData
    {
        /// <summary>
        /// In this code, filled only by CatManager.init.
        /// </summary>
        public Dictionary<int, CatResource> cats;
    }

    public class CatEvent : UnityEngine.Events.UnityEvent<CatResource>
    {
    }

    public class CatManager
    {
        /// <summary>
        /// Listeners receive the chosen CatResource; setCat fires it only for a known id.
        /// </summary>
        public static readonly CatEvent OnCatChange = new CatEvent();
        public static CatData catData;
        private static IUserService _userService;
        private static ICatService _catService;

        /// <summary>
        /// Reads the user's stored cat id on every access and returns null if that id is not in the
        /// table.
        /// </summary>
        public static CatResource CurrentCat
        {
            get
            {
                return getCatById(_userService.Get().catId);
            }
        }

        public static void init()
        {
            _userService = Common.Constant.Facade.UserService;
            _catService = Common.Constant.Facade.CatService;
            catData = new CatData
            {
                cats = new Dictionary<int, CatResource>()
            };

            // Dictionary.Add throws on a repeated key, so the service must return unique cat ids.
            _catService.ListCats().ForEach((cat) =>
            {
                CatResource catResource = new CatResource(cat);
                catData.cats.Add(catResource.cat.id, catResource);
            });

            Debug.Log("Cat Manager inited. cat count:" + CatManager.catData.cats.Count);

            int catId = _userService.Get().catId;
            // Fires OnCatChange at start-up, so listeners registered before init receive the
            // initial cat.
            setCat(catId);
            
        }
		
        public static List<CatResource> getCatList()
        {
            // Returns a new list on each call; its order follows the dictionary, not the cat id.
            return catData.cats.Values.ToList();
        }

        public static CatResource getCatById(int id)
        {
            if (!catData.cats.ContainsKey(id))
            {
                return null;
            }
            return catData.cats[id];
        }

        /// <summary>
        /// Only raises the event; it does not store the id, so CurrentCat still follows the user
        /// service.
        /// </summary>
        public static void setCat(int id)
        {
			CatResource catResource = getCatById(id);
            if (catResource != null)
            {
                Debug.Log("set cat id = " + id);
                OnCatChange.Invoke(catResource);
            }
            else
            {
                Debug.LogWarning("can not get the cat : id = " + id);
            }
        }
    }
}
