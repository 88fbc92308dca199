/*
 * Shows a purchasable package. The package's coin entry feeds the inherited gold-shop price and
 * buy logic, while each non-coin entry gets its own sub-item with an icon and count in a table.
 * Sub-items are pooled in subItemInst and reused across UpdateData calls, and
 * GoldShopPackageSubItem draws one entry.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using DorroRa.Service;
using DorroRa.Service.Contents;
using DorroRa.Data;
using System;

namespace DorroRa.UI
{
    public class GoldShopPackageItem : GoldShopItem
    {
        [SerializeField]
        private UILabel packageName;

        [SerializeField]
        private UIGrid packageItemsTable;

        [SerializeField]
        private GoldShopPackageSubItem subItemSrc;

        /// <summary>
        /// Makes purchase requests sent from this item carry IsPackagePurchase set to true.
        /// </summary>
        protected override bool IsPackageItem { get { return true; } }

        public void UpdateData(CoinShopPackageProduct goodsInfo,
            string imageName,
            System.Action preBuy,
            System.Action<bool, PurchaseCoin> postBuy,
            System.Action closedPopup)
        {
            Logger.Log($"SetGoodsInfo: {goodsInfo.ProductId}");

            this.packageName.text = goodsInfo.iapInfo.ItemName;

            // Hides every pooled sub-item first, so entries left over from a larger earlier
            // package don't stay visible.
            foreach (var item in subItemInst)
            {
                item.gameObject.SetActive(false);
            }

            var whoBuyMe = goodsInfo.PackageItemList.Where(i => i.Id != ItemId.Coin).ToList();

            for (int i = 0; i < whoBuyMe.Count; i++)
            {
                // The pool grows by one copy of subItemSrc under the table when needed and never
                // shrinks. For example, a package with a coin entry plus two items uses slots 0
                // and 1. A later package with one item reuses slot 0 and leaves slot 1 hidden.
                while (i >= subItemInst.Count)
                {
                    subItemInst.Add(GameObject.Instantiate<GoldShopPackageSubItem>(subItemSrc, packageItemsTable.transform));
                }

                subItemInst[i].SetData(whoBuyMe[i].Id, whoBuyMe[i].Count);
                subItemInst[i].gameObject.SetActive(true);
            }

            packageItemsTable.Reposition();

            // The base item only sees the coin amount, the iap info and the package's ProductSeq.
            base.UpdateData(
                new CoinShopProduct
                {
                    ProductId = goodsInfo.ProductId,
                    Count = goodsInfo.PackageItemList.FirstOrDefault(i => i.Id == ItemId.Coin).Count,
                    iapInfo = goodsInfo.iapInfo,
                },
                goodsInfo.ProductSeq,
                imageName, preBuy, postBuy, closedPopup);
        }
        private List<GoldShopPackageSubItem> subItemInst = new List<GoldShopPackageSubItem>();
    }

    public class GoldShopPackageSubItem : MonoBehaviour
    {
        [SerializeField]
        private UITexture itemImage;

        [SerializeField]
        private UILabel itemCount;

        public void SetData(ItemId itemID, int count)
        {
            Logger.Log($"SetItem: {itemID}, {count}");
            this.itemImage.mainTexture = Momo.ConstantValues.LoadItemIconTexture(itemID);
            this.itemImage.MakePixelPerfect();

            this.itemCount.text = $"{count}";
        }
    }
}
