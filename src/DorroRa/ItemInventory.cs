/*
 * Keeps a per-item record of free and charged counts and free-use end dates, plus a star-point cap
 * and a heart end date, for the rest of the game to read and observe. Sync methods copy values in
 * from data helpers or the active player context. The indexer creates a zeroed record on first
 * access, so lookups never return null. A one-second timer started in the constructor clears item
 * free periods once they pass, and SyncItemInfos also refreshes the heart end date, may save the
 * repository and reports the transport count to achievements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;

namespace DorroRa
{
    public class ItemInventory
    {
        /// <summary>
        /// Counts are held in SecReactiveProperty fields so that changes can be observed; IsFree
        /// only checks that an end date is set, not that it lies in the future.
        /// </summary>
        public class ItemInfo
        {
            public DateTime? FreeEndDate;
            private SecReactiveProperty<int> freeCount = new SecReactiveProperty<int>(0);
            private SecReactiveProperty<int> chargedCount = new SecReactiveProperty<int>(0);

            public IObservable<int> CountRx
            {
                get
                {
                    // Emits the sum whenever either count changes: with free 2 and charged 3 it
                    // yields 5, and setting FreeCount to 4 then ChargedCount to 1 emits 7 and then
                    // 5.
                    return Observable
                        .CombineLatest(freeCount, chargedCount)
                        .Select(l => l.Select(v => (int) v).Sum());
                }
            }

            public int Count { get { return (int)freeCount.Value + (int)chargedCount.Value; } }

            public int FreeCount { get { return (int)freeCount.Value; } set { freeCount.Value = (SecValue<int>)value; } }
            public int ChargedCount { get { return (int)chargedCount.Value; } set { chargedCount.Value = (SecValue<int>)value; } }
            public bool IsFree { get { return FreeEndDate.HasValue; } }
        }

        private Dictionary<ItemId, ItemInfo> _itemInfo = new Dictionary<ItemId, ItemInfo>();

        private SecReactiveProperty<int> _maxStarPoint = new SecReactiveProperty<int>();

        public int MaxStarPoint
        {
            get { return (int)_maxStarPoint.Value; }
            private set { _maxStarPoint.Value = (SecValue<int>)value; }
        }

        public IObservable<int> MaxStarPointObservable()
        {
            return _maxStarPoint.Select(v => (int)v);
        }
        
        public DateTime? HeartFreeEndDate { get; private set; }
        /// <summary>
        /// This compares against local time directly, so it turns false as soon as the end date
        /// passes, before the timer clears the date.
        /// </summary>
        public bool IsHeartFree => HeartFreeEndDate is { } d && d > DateTime.Now;

        public IEnumerable<KeyValuePair<ItemId, ItemInfo>> Items { get { return _itemInfo; } }

        /// <summary>
        /// A missing id gets a new zero-count record stored in the dictionary, so reading any id
        /// also adds it to Items.
        /// </summary>
        public ItemInfo this[ItemId itemId]
        {
            get
            {
                ItemInfo result = null;

                if (!_itemInfo.TryGetValue(itemId, out result))
                {
                    result = new ItemInfo();
                    _itemInfo.Add(itemId, result);
                }

                return result;
            }
        }

        public ItemInventory()
        {
            // Each tick drops free end dates that are already past; counts are not touched.
            Observable.Interval(TimeSpan.FromSeconds(1.0))
                .Subscribe(_ =>
                {
                    foreach (var item in _itemInfo.Values)
                    {
                        if (item.IsFree)
                        {
                            if (item.FreeEndDate is { } d && d < DateTime.Now)
                            {
                                item.FreeEndDate = null;
                            }
                        }
                    }

                    if (HeartFreeEndDate is { } h)
                    {
                        if (HeartFreeEndDate is { } d && d < DateTime.Now)
                        {
                            HeartFreeEndDate = null;
                        }
                    }
                });
        }

        /// <summary>
        /// Entries and free end dates stay in place; only both counts are set to zero, which
        /// notifies count observers.
        /// </summary>
        public void ClearInven()
        {
            foreach (var itemInfo in _itemInfo)
            {
                itemInfo.Value.FreeCount = 0;
                itemInfo.Value.ChargedCount = 0;
            }
        }
        
        public void SyncMaxStarPoint()
        {
            MaxStarPoint = StarBoxDataHelper.GetRequiredStarCount(StarBoxDataHelper.GetCurrentStarBoxId());
        }

        /// <summary>
        /// With ids given, each listed item is overwritten from ItemDataHelper, end date included
        /// even when null; with none or null, every item in the active context is synced and items
        /// not in the context keep their values.
        /// </summary>
        public void SyncItemInfos(params ItemId[] itemId)
        {
            int modifiedFreeEndDateCount = 0;

            if (itemId != null && itemId.Length > 0)
            {
                for (int i = 0; i < itemId.Length; i++)
                {
                    if (ItemDataHelper.UpdateFreeEndDate(itemId[i]))
                    {
                        modifiedFreeEndDateCount++;
                    }

                    var data = ItemDataHelper.GetItemData(itemId[i]);

                    this[itemId[i]].FreeCount = data.free_count;
                    this[itemId[i]].ChargedCount = data.charged_count;
                    this[itemId[i]].FreeEndDate = data.free_end_date;
                }
            }
            else
            {
                // Existing records go in first so that the loop below also reassigns items missing
                // from the context, while context items are given fresh records built from the
                // context values.
                var cached = new Dictionary<ItemId, ItemInfo>();
                foreach (var item in _itemInfo)
                {
                    cached.Add(item.Key, item.Value);
                }

                var context = Repository.Data.player.active_context();
                foreach (var itemData in context.items)
                {
                    if (ItemDataHelper.UpdateFreeEndDate((ItemId)itemData.type))
                    {
                        modifiedFreeEndDateCount++;
                    }

                    cached.Set((ItemId)itemData.type, new ItemInfo
                        {
                            FreeCount = itemData.free_count,
                            ChargedCount = itemData.charged_count,
                            FreeEndDate = itemData.free_end_date
                        });
                }

                foreach (var cache in cached)
                {
                    var itemInfo = this[cache.Key];

                    // 개수는 항상 동기화 해준다
                    itemInfo.FreeCount = cache.Value.FreeCount;
                    itemInfo.ChargedCount = cache.Value.ChargedCount;

                    // A free end date is copied only if it is still in the future; otherwise the
                    // record keeps whatever end date it already had.
                    if (cache.Value.IsFree)
                    {
                        if (cache.Value.FreeEndDate is { } d && d > DateTime.Now)
                        {
                            itemInfo.FreeEndDate = cache.Value.FreeEndDate;
                        }
                    }
                }
            }

            // 서버에서 값이 제대로 들어왔다면 저장해준다.
            if (modifiedFreeEndDateCount > 0)
            {
                // Saves once per call, only when UpdateFreeEndDate returned true for at least one
                // item.
                Repository.Data.save();
            }
            
            // Runs after both paths, so the heart end date is refreshed on every sync whichever
            // items were named.
            HeartFreeEndDate = ItemDataHelper.GetLimitedItemTime(ItemId.Heart);

            DorroRa.Service.GameServiceHandler.HandleAchievement(AchievementConditionType.VehicleCount,
                c => ItemDataHelper.GetItemCountByCategory(ItemCategory.Transport), 0, AchievementComp.Always, true);
        }

        public IObservable<int> ObserveItemCount(ItemId itemId)
        {
            return this[itemId].CountRx;
        }
    }
}
