/*
 * Shows an item's texture and a formatted count label, with the label's visibility decided by a
 * predicate. SetItemDefault derives the category from the id and builds a predicate that hides the
 * count below a threshold, raising that threshold to 2 for limited-time items and the Transport
 * category. The overload taking an int showCount resets the icon height to 190 and then goes
 * through SetItemDefault, which ends in the predicate-based SetItem.
 */
using System;
using DorroRa.UI;
using UnityEngine;
using DorroRa;
using Momo;

namespace DorroRa.UI
{
    public class UIItemIcon : MonoBehaviour
    {
        public UITexture ItemIcon = null;
        public UILabel ItemConunt = null;
        public int ItemIconHeight = 190;

        ItemCategory itemCategory = ItemCategory.NONE;



        public void InitScale()
        {
            if (ItemIcon != null)
            {
                ItemIcon.transform.localScale = Vector3.one;
            }
            if (ItemConunt != null)
            {
                ItemConunt.transform.localScale = Vector3.one;
            }
        }

        /// <summary>
        /// Toggles both the whole object and the count label's object, so reactivating also brings
        /// the label's object back.
        /// </summary>
        public void SetActive(bool active)
        {
            gameObject.SetActive(active);
            SetItemCountActive(active);
        }
        /// <summary>
        /// Splits an id in base 10000; e.g. 140003 gives category 14 here and type 3 in
        /// GetItemType.
        /// </summary>
        public short GetItemCategory(int itemId)
        {
            return (short)(itemId / 10000);
        }
        public short GetItemType(int itemId)
        {
            return (short)(itemId % 10000);
        }

        /// <summary>
        /// Unlike SetItemDefault, showCount defaults to 0 here, so any count of zero or more shows
        /// the label unless the limited-time or Transport rule raises the threshold to 2.
        /// </summary>
        public void SetItem(ItemId itemId, int count, int showCount = 0, string countFormat = "X{0}")
        {
            ItemIconHeight = 190;
            SetItemDefault(itemId, count, showCount, countFormat);
        }

        public void SetItem(ItemId itemId, int count, Func<bool> enableCountFunc, string countFormat = "X{0}")
        {
            if (ItemIcon != null)
                ItemIcon.SetTextureByCategory(itemId, ItemIconHeight);

            if (ItemConunt != null)
            {
                // The count is turned into a string first, so the default format with 3 yields
                // "X3".
                ItemConunt.text = string.Format(countFormat, count.ToString());
                // The label is also hidden for ItemId.INVALID whatever the predicate returns.
                ItemConunt.enabled = enableCountFunc() && (itemId != ItemId.INVALID);
            }
        }

        public void SetItemDefault(ItemId itemId, int count, int showCount = 1, string countFormat = "X{0}")
        {
            SetItemDefault(itemId.CategoryOf(), itemId, count, showCount, countFormat);
        }
        public void SetItemDefault(ItemCategory category, ItemId itemId, int count, int showCount = 1, string countFormat = "X{0}")
        {
            itemCategory = category;

            SetItem(itemId, count, () =>
            {
                // This assigns the captured parameter when the predicate runs; e.g. a Transport
                // item with count 1 gets threshold 2 and the label is hidden, while count 2 shows
                // it.
                showCount = itemId.IsLimitedTimeItem() || category == ItemCategory.Transport ? 2 : showCount;

                return count >= showCount;

            }, countFormat);

        }
        public void SetItemMaterial(Material mat )
        {
            if(ItemIcon!=null)
            {
                ItemIcon.material = mat;
            }
        }

        public void SetItemCountActive(bool active)
        {
            if (ItemConunt != null)
                ItemConunt.gameObject.SetActive(active);
        }


    }
}
