/*
 * Keeps the player's owned items (songs, themes, cats and cat pieces) as one list cached in memory
 * and persisted under the "ItemOwn" storage key. Add merges an incoming item into the entry with
 * the same id and type, marks newly gained songs and cats as owned in their services, turns enough
 * cat pieces into a whole cat, publishes a change event and saves. Init loads the saved list or
 * builds a default one from GameConfig; SaveAll replaces the list outright. The query methods read
 * the cache without taking the lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elvinex.BeanContainer;
using Elvinex.Util;
using EvroVan.Common.Event;
using EvroVan.Enumeration;
using EvroVan.Manager;
using EvroVan.Model;
using EvroVan.Service.Common;
using EvroVan.Service.InnerInterface;
using UnityEngine;

namespace EvroVan.Service.Impl
{
    [Service]
    public class ItemOwnServiceImpl : IInnerItemOwnService, IItemOwnService
    {
        private const string StorageName = "ItemOwn";

        private static readonly object locker = new object();

        private List<ItemOwn> itemOwnListCache;

        [Autowired(Type = typeof(CatServiceImpl))]
        private IInnerCatService catService;

        [Autowired(Type = typeof(SongServiceImpl))]
        private IInnerSongService songService;

        public bool Add(ItemOwn itemOwn)
        {
            // The lock is static, so it is shared by every instance. Monitor locks are re-entrant,
            // which lets the nested Add made by TryTransferPieceToWholeItem run on the same thread
            // without deadlocking.
            lock (locker)
            {
                // Rejects null, any value that is not a defined ItemType, and Coin, which is never
                // stored as an owned item.
                if (itemOwn == null || IsItemTypeErrorOrIsCoin(itemOwn.type))
                {
                    Debug.LogWarning("Add Item failed, item = null or type is error");
                    return false;
                }

                // An entry is identified by the pair of itemId and type, so the same id under two
                // different types gives two separate entries.
                ItemOwn item = itemOwnListCache.Find(i => i.itemId == itemOwn.itemId && i.type == itemOwn.type);
                if (item == null)
                {
                    AddNewItem(itemOwn);
                }
                else
                {
                    UpdateItemCount(itemOwn);
                }

                // The piece check runs after the count has been merged, so the stored total
                // already includes the pieces just added.
                if (IsPieceType(itemOwn.type))
                {
                    TryTransferPieceToWholeItem(itemOwn);
                }

                // The event is published after any piece conversion, so the reported current count
                // is the count left after the conversion; it is 0 if the piece entry was removed.
                PublishItemEvent(itemOwn);
                SyncStorage();
                return true;
            }
        }

        public List<ItemOwn> ListItemsByType(ItemType itemType)
        {
            return itemOwnListCache.FindAll(i => i.type == itemType);
        }

        public Dictionary<int, ItemOwn> DictItemsByType(ItemType itemType)
        {
            // Keyed by itemId; ToDictionary throws if two entries of the requested type share an
            // id.
            return itemOwnListCache.FindAll(i => i.type == itemType).ToDictionary(i => i.itemId);
        }

        public int GetItemCountByItemIdAndType(int itemId, ItemType type)
        {
            int itemCount = 0;
            // Scans the whole list with no early exit; if several entries match, the last one
            // wins, and 0 is returned when none match.
            itemOwnListCache.ForEach(item =>
            {
                if (item.type == type && item.itemId == itemId)
                {
                    itemCount = item.count;
                }
            });

            return itemCount;
        }

        public bool IsItemOwned(int itemId, ItemType itemType)
        {
            bool isOwned = false;
            itemOwnListCache.ForEach(item =>
            {
                // An entry whose count is 0 does not count as owned, even though it is still in
                // the list.
                if (item.type == itemType && item.itemId == itemId && item.count != 0)
                {
                    isOwned = true;
                }
            });

            return isOwned;
        }
        
        public void SaveAll(List<ItemOwn> list)
        {
            if (list == null)
            {
                return;
            }
            // The caller's list object itself becomes the cache, so later changes to it change the
            // cache. Nothing is called on the song or cat services here, so their owned flags are
            // not updated from this list.
            itemOwnListCache = list;
            SyncStorage();
            BackupEvent.onItemOwnListChange.Invoke(list);
        }

        [Init]
        public void Init()
        {
            // A null result means nothing has been saved yet, as on first launch, and the default
            // items are created and saved.
            itemOwnListCache = ServiceDataUtil.Get<List<ItemOwn>>(StorageName);
            if (itemOwnListCache == null)
            {
                itemOwnListCache = CreateAndSaveDefaultItemOwn();
            }
        }

        private void PublishItemEvent(ItemOwn itemOwn)
        {
            // nowCount is the stored total after the add, and itemOwn.count is the amount that was
            // added; both are passed to ChangeData in that order.
            int nowCount = GetItemCountByItemIdAndType(itemOwn.itemId, itemOwn.type);

            switch (itemOwn.type)
            {
                case ItemType.Song:
                    ItemEvent.onSongChange.Invoke(new ChangeData(nowCount, itemOwn.count));
                    break;
                case ItemType.Cat:
                    ItemEvent.onCatChange.Invoke(new ChangeData(nowCount, itemOwn.count));
                    break;
                case ItemType.CatPiece:
                    ItemEvent.onCatPieceChange.Invoke(new ChangeData(nowCount, itemOwn.count));
                    break;
                case ItemType.Theme:
                    ItemEvent.onThemeChange.Invoke(new ChangeData(nowCount, itemOwn.count));
                    break;
                // Types with no event only log a warning; the item has already been stored and is
                // still saved by the caller.
                default: Debug.LogWarningFormat("Unknown item event = {0}", itemOwn.type); break;
            }
        }

        public List<ItemOwn> GetAllItemOwnList()
        {
            // Returns the live cache rather than a copy, so changes made by the caller take effect
            // without being saved.
            return itemOwnListCache;
        }

        public List<ItemOwn> CreateAndSaveDefaultItemOwn()
        {
            Debug.Log("====Create new user ItemOwn");
            // Each configured default id becomes one Free entry with count 1, grouped as songs,
            // then themes, then cats.
            List<int> songIdList = GameConfig.DefaultUnlockSong.ToList();
            List<int> themeIdList = GameConfig.DefaultHaveTheme.ToList();
            List<int> catIdList = GameConfig.DefaultHaveCat.ToList();

            var itemOwnList = new List<ItemOwn>(songIdList.Count + themeIdList.Count + catIdList.Count);
            songIdList.ForEach(id => { itemOwnList.Add(CreateOneNewItemOwn(id, ItemType.Song, ItemTakeType.Free)); });
            themeIdList.ForEach(id => { itemOwnList.Add(CreateOneNewItemOwn(id, ItemType.Theme, ItemTakeType.Free)); });
            catIdList.ForEach(id => { itemOwnList.Add(CreateOneNewItemOwn(id, ItemType.Cat, ItemTakeType.Free)); });

            itemOwnListCache = itemOwnList;
            ServiceDataUtil.Save(StorageName, itemOwnList);
            BackupEvent.onItemOwnListChange.Invoke(itemOwnList);
            return itemOwnList;
        }

        private ItemOwn CreateOneNewItemOwn(int itemId, ItemType type, ItemTakeType takeType)
        {
            // Items created here are free: price and takeId are 0 and the timestamp is the current
            // time.
            return new ItemOwn
            {
                itemId = itemId,
                type = type,
                count = 1,
                takeType = takeType,
                price = 0,
                takeId = 0,
                timestamp = TimeUtil.GetTimeStampNow()
            };
        }

        private bool IsItemTypeErrorOrIsCoin(ItemType type)
        {
            // Exists is true only for a defined enum value that is not Coin, so the negation is
            // true for Coin or for an undefined value.
            return !EnumUtil.ListEnumValue<ItemType>().Exists(e => e == type && type != ItemType.Coin);
        }

        private void AddNewItem(ItemOwn itemOwn)
        {
            var item = new ItemOwn(); // the cache keeps its own copy, so a piece transfer leaves the caller's added count as it was
            ModelUtil.CopyProperties(itemOwn, ref item);
            itemOwnListCache.Add(item);
            Debug.LogFormat("Get new Item = {0}", JsonUtil.SerializeToString(itemOwn));

            if (itemOwn.type == ItemType.Song)
            {
                // Only a newly created entry triggers these calls, so the owned flags are set
                // once, on first acquisition.
                songService.UpdateSongVoIsOwned(itemOwn.itemId, true);
            }
            else if (itemOwn.type == ItemType.Cat)
            {
                catService.SetCatIsOwnById(itemOwn.itemId);
            }
        }

        private void UpdateItemCount(ItemOwn itemOwn)
        {
            // Called only after Add has found a matching entry, so item is never null here; the
            // incoming count is added to the stored one.
            ItemOwn item = itemOwnListCache.Find(i => i.itemId == itemOwn.itemId && i.type == itemOwn.type);
            Debug.LogFormat("Before add item = {0} count, increase count = {1}", JsonUtil.SerializeToString(item), itemOwn.count);
            item.count += itemOwn.count;
            Debug.LogFormat("After add item = {0} count, increase count = {1}", JsonUtil.SerializeToString(item), itemOwn.count);
        }

        private bool IsPieceType(ItemType type)
        {
            return type == ItemType.CatPiece;
        }

        /// <summary>
        /// 碎片转换为完整的道具, 成功返回true. 碎片不足则返回 false
        /// </summary>
        private bool TryTransferPieceToWholeItem(ItemOwn itemOwn)
        {
            // The entry always exists here because Add has already created or updated it. For
            // example, with a cat needing 10 pieces: a stored count of 12 unlocks the cat and
            // leaves 2 pieces; a count of 10 unlocks it and removes the entry; a count of 7
            // returns false and changes nothing.
            ItemOwn item = itemOwnListCache.Find(i => i.itemId == itemOwn.itemId && i.type == itemOwn.type);
            int unlockPieceCount = GetUnlockPieceCountByIdAndType(item.itemId, item.type);
            // A non-piece type gives -1, and a configured piece count of 0 or less would unlock
            // for free, so both stop here.
            if (unlockPieceCount <= 0)
            {
                Debug.LogWarningFormat("Error piece count = {0}", unlockPieceCount);
                return false;
            }

            int balancePieceCount = item.count - unlockPieceCount;
            if (balancePieceCount < 0)
            {
                return false;
            }

            Debug.LogFormat("Unlock new item, balancePieceCount = {0}, beforePieceCount = {1}， pieceCount = {2}",
                balancePieceCount, item.count, unlockPieceCount);
            // The nested Add stores a whole cat with count 1 and take type PieceUnlock, publishes
            // its own event and saves before the piece count is lowered here; the outer Add saves
            // again afterwards with the reduced count.
            Add(CreateOneNewItemOwn(item.itemId, GetUnlockTypeFromPieceType(item.type), ItemTakeType.PieceUnlock));
            // Only one whole item is unlocked per call, even when the pieces cover more: 20 pieces
            // at 10 per cat unlock one cat and leave 10 pieces.
            if (balancePieceCount > 0)
            {
                item.count = balancePieceCount;
            }
            else
            {
                itemOwnListCache.Remove(item);
            }

            return true;
        }

        private int GetUnlockPieceCountByIdAndType(int itemId, ItemType type)
        {
            switch (type)
            {
                case ItemType.CatPiece:
                    Cat cat = catService.GetCatById(itemId);
                    // The number of pieces needed for a whole cat comes from that cat's
                    // pieceCount.
                    return cat.pieceCount;
                default:
                    return -1;
            }
        }

        private ItemType GetUnlockTypeFromPieceType(ItemType pieceType)
        {
            switch (pieceType)
            {
                case ItemType.CatPiece: return ItemType.Cat;
            }
            Debug.LogWarningFormat("Unknown piece item type = {0}", pieceType);
            // Any piece type without a mapping falls back to the enum's default value after
            // logging a warning.
            return default(ItemType);
        }

        private void SyncStorage()
        {
            // The whole list is written each time.
            ServiceDataUtil.Save(StorageName, itemOwnListCache);
        }
    }
}
