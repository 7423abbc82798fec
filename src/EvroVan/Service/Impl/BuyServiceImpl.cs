/*
 * Sells songs, themes and whole cats for coins; cat pieces and any other item type are refused.
 * Buy takes the lock and dispatches on the item type. Each handler checks that the item exists, is
 * sold for coins and is not yet owned, and only then calls DoBuy, which checks the balance,
 * deducts the price and records an ownership entry. A song purchase also marks the song as a
 * favourite, logs the spend and reports the count of coin-bought songs to the achievement system.
 */
using System;
using Elvinex.BeanContainer;
using Elvinex.Util;
using EvroVan.Enumeration;
using EvroVan.Manager;
using EvroVan.Model;
using EvroVan.Service.Common;
using EvroVan.Service.InnerInterface;
using UnityEngine;
using System.Linq;
using EvroVan.Common.Event;
using EvroVan.ThirdPart;

namespace EvroVan.Service.Impl
{
    [Service]
    public class BuyServiceImpl : IInnerBuyService
    {
        /// <summary>
        /// Static lock for this class. Buy calls run one at a time, so two of them cannot both pass
        /// the balance check before either deducts, but the lock is separate from the one in
        /// AdvertisementServiceImpl.
        /// </summary>
        private static readonly object locker = new object();

        [Autowired(Type = typeof(CatServiceImpl))]
        private IInnerCatService catService;

        [Autowired(Type = typeof(ItemOwnServiceImpl))]
        private IInnerItemOwnService itemOwnService;

        [Autowired(Type = typeof(SongDesignServiceImpl))]
        private IInnerSongDesignService songDesignService;

        [Autowired(Type = typeof(ThemeServiceImpl))]
        private IInnerThemeService themeService;

        [Autowired(Type = typeof(UserServiceImpl))]
        private IInnerUserService userService;

        [Autowired(Type = typeof(FavoriteSongServiceImpl))]
        private IInnerFavoriteSongService favoriteSongService;

        /// <summary>
        /// Returns true only when the purchase went through; each refusal logs a warning and
        /// returns false.
        /// </summary>
        public bool Buy(int itemId, ItemType type)
        {
            lock (locker)
            {
                switch (type)
                {
                    case ItemType.Song:
                        return BuySong(itemId);
                    case ItemType.Theme:
                        return BuyTheme(itemId);
                    case ItemType.Cat:
                        return BuyCat(itemId);
                    case ItemType.CatPiece:
                        Debug.LogWarningFormat("Buy failed, Nonsupport buy CatPiece");
                        return false;
                    default:
                        Debug.LogWarningFormat("Buy failed, Unexpected ItemType type = {0}", type);
                        return false;
                }
            }
        }

        private bool BuySong(int songId)
        {
            SongDesign songDesign = songDesignService.GetBySongId(songId);
            // Songs use SongDesignType for their sale type, whereas themes and cats compare
            // against ItemTakeType.Coin.
            if (songDesign == null || songDesign.type != SongDesignType.Coin)
            {
                Debug.LogWarningFormat("Buy failed, Song id = {0} not exist or Song don't need buy", songId);
                return false;
            }

            if (itemOwnService.IsItemOwned(songId, ItemType.Song))
            {
                Debug.LogWarningFormat("Buy failed, Song id = {0} is owned", songId);
                return false;
            }
            
            // The favourite flag, analytics and achievement update happen only after DoBuy
            // succeeds.
            if (DoBuy(songId, songDesign.price, ItemType.Song))
            {
                favoriteSongService.SetFavoriteSong(songId, true);
                AnalyticsManager.Instance.LogSpendVirtualCurrencyEvent($"buy_song_{songId}", "coin", songDesign.price);
                // Counts every owned song taken by coin, including this one, and sends the total
                // as the new achievement value.
                int coinBoughtSongCount = itemOwnService.ListItemsByType(ItemType.Song).Count(s => s.takeType == ItemTakeType.Coin);
                AchievementEvent.onAchievementValueChange.Invoke(new AchievementValueData().CoinSongCountUp(coinBoughtSongCount));
                return true;
            }

            return false;
        }
        
        private bool BuyTheme(int themeId)
        {
            Theme theme = themeService.GetThemeById(themeId);
            if (theme == null || theme.type != ItemTakeType.Coin)
            {
                Debug.LogWarningFormat("Buy failed, Theme id = {0} not exist or Theme don't need buy", themeId);
                return false;
            }

            if (itemOwnService.IsItemOwned(themeId, ItemType.Theme))
            {
                Debug.LogWarningFormat("Buy failed, Theme id = {0} is owned", themeId);
                return false;
            }

            if(DoBuy(themeId, theme.price, ItemType.Theme))
            {
                AnalyticsManager.Instance.LogSpendVirtualCurrencyEvent($"buy_theme_{themeId}", "coin", theme.price);
                return true;
            }

            return false;
        }

        private bool BuyCat(int catId)
        {
            Cat cat = catService.GetCatById(catId);
            if (cat == null || cat.type != ItemTakeType.Coin)
            {
                Debug.LogWarningFormat("Buy failed, Cat id = {0} not exist or Cat don't need buy", catId);
                return false;
            }

            if (itemOwnService.IsItemOwned(catId, ItemType.Cat))
            {
                Debug.LogWarningFormat("Buy failed, Cat id = {0} is owned", catId);
                return false;
            }

            return DoBuy(catId, cat.price, ItemType.Cat);
        }

        /// <summary>
        /// Refuses any price above the balance without changing anything; for example, 100 coins
        /// against a price of 120 gives -20 and returns false. A balance of exactly 120 leaves 0
        /// and the purchase is allowed.
        /// </summary>
        private bool DoBuy(int itemId, int itemPrice, ItemType type)
        {
            User user = userService.Get();
            int coinBalance = user.coin - itemPrice;
            if (coinBalance < 0)
            {
                Debug.LogFormat("User coin = {0} is not enough, price = {1}", user.coin, itemPrice);
                return false;
            }
            // Coins are taken off by adding a negative amount, and the ownership record is added
            // after that.
            userService.IncreaseCoin(-itemPrice);

            // add item_owner
            ItemOwn itemOwn = new ItemOwn()
            {
                itemId = itemId,
                type = type,
                count = 1,
                takeType = ItemTakeType.Coin,
                price = itemPrice,
                takeId = 0,
                timestamp = TimeUtil.GetTimeStampNow()
            };
            
            // Stores one unit taken by coin, with the price paid and the current time.
            itemOwnService.Add(itemOwn);
            return true;
        }

    }
}
