using System;
using System.Linq;
using UnityEngine;
using Momo;
using DorroRa.Service;
using DorroRa.GameServices;
using static Momo.ConstantValues;
using DorroRa.Extensions;

namespace DorroRa
{
    public static class ItemDataHelper
    {
        /// <summary>
        /// itemType이 Finite이고 만료 종료 시간이 없는 경우 무료 만료 시간 (itemFreeEndDate)을 업데이트한다.
        /// </summary>
        public static bool UpdateFreeEndDate(ItemId itemId)
        {
            // Items with no free time minutes are never changed; the end date is set only when the
            // player holds at least one and none is set yet.
            var minute = itemId.FreeTimeMinutes();
            if (minute > 0)
            {
                var playerItemData = GetItemData(itemId);
                if (playerItemData != null && playerItemData.count > 0)
                {
                    if (playerItemData.free_end_date == null)
                    {
                        playerItemData.free_end_date = DateTime.Now.AddMinutes(minute);
                        playerItemData.on_revision();

                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 특정 아이템의 보유 수량 정보를 조회함
        /// 기존에는 없으면 nil을 뱉었지만, C#에서는 항상 있는거로, 없는 경우 새로 생성
        /// </summary>
        public static Repository.Item GetItemData(ItemId itemId)
        {
            // Never returns null: an unknown item type gets a new zero-count record added to the
            // active context, so even lookups grow the item list.
            var ctx = GameDataHelper.GetActiveContext();
            foreach (var data in ctx.items)
            {
                if (data.type == (int)itemId)
                {
                    return data;
                }
            }

            // 없으면 새로 생성

            var newData = new Repository.Item
            {
                type = (int)itemId,
                free_count = 0,
                charged_count = 0
            };

            ctx.items.Add(newData);
            return newData;
        }

        /// <summary>
        /// [days] 특정 카테고리에 해당하는 보유한 아이템의 개수 반환
        /// </summary>
        public static int GetItemCountByCategory(ItemCategory cat)
        {
            // Counts distinct item kinds in the category with a positive count, not the total
            // quantity.
            return GameService.Inventory.Items.Where(i => i.Key.CategoryOf() == cat && i.Value.Count > 0).Count();
        }

        /// <summary>
        /// 특정 아이템의 보유 수량 정보에서 무료 수량 조회
        /// </summary>
        public static int GetItemFreeCount(ItemId itemId)
        {
            return GetItemData(itemId).free_count;
        }

        /// <summary>
        /// 특정 아이템의 보유 수량 정보에서 유료 수량 조회
        /// </summary>
        public static int GetItemChargedCount(ItemId itemId)
        {
            return GetItemData(itemId).charged_count;
        }

        /// <summary>
        /// 특정 아이템의 보유 수량 정보에서 전체 수량 조회
        /// </summary>
        public static int GetItemCount(ItemId itemId)
        {
            return GetItemData(itemId).count;
        }

        public static bool SetItemCount(Data.Item item, int addCnt)
        {
            var data = GetItemData(item.Id);
            data.charged_count = item.ChargedCount;
            data.free_count = item.FreeCount;
            // When the total exceeds the cap the free count is cut, never the charged count: cap 5
            // and charged 3 leave at most 2 free, and never below 0.
            int maxCount = MaxItemCount(item.Id);
            if (data.count > maxCount)
            {
                data.free_count = Mathf.Max(0, (maxCount - data.charged_count));
            }
            
            var minutes = item.Id.FreeTimeMinutes();
            if (minutes > 0 && addCnt > 0)
            {
                if (addCnt > 0)
                {
                    // addCnt multiplies the free time: 30 minutes with addCnt 3 gives 90 minutes.
                    minutes *= addCnt; // 아이템카운트마다 시간추가를 위해.
                }

                long remainMinutes = 0;
                // Unexpired time left over is added on top, so with 20 minutes left and 90 new the
                // end is 110 minutes from now; expired time is not carried.
                if (data.free_end_date != null && data.free_end_date > DateTime.Now)
                {
                    remainMinutes = (long)((data.free_end_date.Value - DateTime.Now).TotalMinutes);
                }

                data.free_end_date = DateTime.Now.AddMinutes(minutes + remainMinutes);
            }

            // The revision is marked and the repository saved on every call, and the result is
            // always true.
            data.on_revision();
            Repository.Data.save();

            return true;
        }

        public static int MaxItemCount(ItemId itemId)
        {
            switch(itemId)
            {
                case ItemId.Heart:
                    return CommonDefine.MAX_HEART_COUNT;
            }

            // Only Heart has a cap; every other item is effectively unlimited.
            return int.MaxValue;
        }

        /// <summary>
        /// 특정 종류의 무료 또는 유료 수량을 재설정
        /// </summary>
        public static bool ChangeItemCount(Data.Item item)
        {
            var data = GetItemData(item.Id);
            // The item holds deltas added to the stored counts; a negative combined total is
            // rejected with nothing saved.
            var newItem = new Data.Item(item.Id, item.FreeCount + data.free_count, item.ChargedCount + data.charged_count);
            if (newItem.Count < 0)
            {
                return false;
            }
            // The total of the incoming deltas, not of the stored counts, is passed on as addCnt,
            // which only extends free time when positive.
            var previousCount = item.Count;

            // 유료 아이템 갯수가 음수가 되었다면 무료 갯수를 1감소시켜준다.
            if (newItem.ChargedCount < 0)
            {
                // A negative charged count is taken out of the free count: free 4 and charged -1
                // become free 3 and charged 0.
                newItem.FreeCount += newItem.ChargedCount;
                newItem.ChargedCount = 0;
            }

            // 무료 아이템 갯수가 음수가 되었다면 유료 갯수를 1감소시켜준다.
            if (newItem.FreeCount < 0)
            {
                // A negative free count is taken out of the charged count; since the total was
                // checked non-negative, both end at zero or more.
                newItem.ChargedCount += newItem.FreeCount;
                newItem.FreeCount = 0;
            }

            return SetItemCount(newItem, previousCount);
        }

        public static bool HasItem(ItemId itemId, int requiredCount = 1)
        {
            return GetItemCount(itemId) >= requiredCount;
        }

        public static bool HasLimitedTimeItem(ItemId itemId)
        {
            var endDate = GetItemData(itemId)?.free_end_date;
            return endDate != null && endDate > DateTime.Now;
        }

        /// <summary>
        /// [days] 한시간 무료 아이템 조회
        /// 만료 예상시간을 다음과 같이 개선함.
        ///  1. 만료예상시간이 없는 경우 현재시간으로부터 30분간 하트 무료...은 부적절함 (특히 백그라운드 상태라면)
        ///  2. 만료예상시간이 남은 경우 만료시간으로부터 10분씩 무한 연장하는 것은 부적절함 (한번 1시간 하트만들고 30일 평생 늘리는 것이 가능하기 때문)
        /// </summary>
        public static DateTime? GetLimitedItemTime(ItemId itemId)
        {
            // Returns the current time when there is no unexpired end date, so the result is never
            // null and always at least now.
            long expiredMillis = 0;
            var itemFreeEndDate = GetItemData(itemId)?.free_end_date;
            if (itemFreeEndDate != null && itemFreeEndDate > DateTime.Now)
            {
                expiredMillis = (long) (itemFreeEndDate.Value - DateTime.Now).TotalMilliseconds;
            }

            return DateTime.Now.AddMilliseconds(expiredMillis);
        }

        private static DateTime? GetFreeEndDateTime(ItemId id)
        {
            // Only limited-time items listed below get an end date; any other id, or an unlisted
            // limited one, returns null.
            if (id.IsLimitedTimeItem())
            {
                int min = 0;
                switch (id)
                {
                    case ItemId.HeartFree30M:
                    case ItemId.BoosterLineStar30M:
                    case ItemId.BoosterBombStar30M:
                    case ItemId.BoosterRainbow30M:
                        min = 30;
                        break;
                    case ItemId.HeartFree1H:
                    case ItemId.BoosterLineStar1H:
                    case ItemId.BoosterBombStar1H:
                    case ItemId.BoosterRainbow1H:
                        min = 60;
                        break;
                    case ItemId.HeartFree2H:
                    case ItemId.BoosterLineStar2H:
                    case ItemId.BoosterBombStar2H:
                    case ItemId.BoosterRainbow2H:
                        min = 120;
                        break;
                    case ItemId.HeartFree4H:
                    case ItemId.BoosterLineStar4H:
                    case ItemId.BoosterBombStar4H:
                    case ItemId.BoosterRainbow4H:
                        min = 240;
                        break;
                    case ItemId.HeartFree6H:
                        min = 360;
                        break;
                    case ItemId.HeartFree12H:
                        min = 720;
                        break;
                    case ItemId.HeartFree24H:
                        min = 1440;
                        break;
                }

                if (min > 0)
                {
                    return DateTime.Now + new TimeSpan(0, min, 0);
                }
            }
            return null;
        }
    }
}
