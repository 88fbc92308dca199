/*
 * Shows a time-limited special offer for a single package product. The static OpenPopup fetches
 * the special offer shop, finds the product by id and opens the popup, whose open callback runs
 * onBind and then Bind. Bind fills the package view, the original price and the offer's end time,
 * and Start runs a once-a-second countdown against that end time. A purchase result arrives in
 * OnBuyPackage, which reports it to onBought and then either closes the popup or enables buying
 * again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorroRa.Data;
using UniRx;
using UnityEngine;

namespace DorroRa.UI
{
    public class SpecialOfferPopupController : PopupController
    {
        [SerializeField]
        private GoldShopPackageItem packageInfo;

        [SerializeField]
        private UILabel remainsTimeLabel;

        [SerializeField]
        private UILabel originalPriceLabel;

        private System.Action<bool> onBought;

        private DateTime endDate;

        /// <summary>
        /// Returns false without opening anything when the shop request fails or the product id is
        /// not in its package list. True means only that the popup was asked to open, not that
        /// anything was bought.
        /// </summary>
        public static async Task<bool> OpenPopup(string prefabName, string productId, Service.Contents.IAPInfo iapInfo, DateTime startTime,
            System.Action<bool> onBought, System.Action onBind, System.Action onClosed)
        {
            var result = await Service.MPServiceFacade.Network.Request<Service.Contents.CoinShop>("EnterSpecialOfferShop");
            if (!result.IsSuccess)
            {
                return false;
            }

            var contents = result.GetContents<Service.Contents.CoinShop>();
            var product = contents.ResultData.PackageProduct.FirstOrDefault(p => string.Equals(p.ProductId, productId));

            if (!string.Equals(product.ProductId, productId)) return false;

            PopupManager.Instance.OpenPopup<SpecialOfferPopupController>(prefabName, (popup) =>
            {
                onBind?.Invoke();
                popup.Bind(productId, iapInfo, product.PackageItemList, startTime, onBought);
            }, onClosed: onClosed);

            return true;
        }

        protected override void Start()
        {
            base.Start();
            
            // Each second the remaining whole seconds are recomputed and clamped at 0, so 90.7 s
            // left becomes 90. DistinctUntilChanged skips repeated values, and AddTo ties the
            // subscription to this component's lifetime.
            Observable.Interval(TimeSpan.FromSeconds(1))
                .Select(_ => { return Mathf.Max(0, (int)(endDate - DateTime.Now).TotalSeconds); })
                .DistinctUntilChanged()
                .Subscribe(remainsSec =>
                {
                    if (remainsSec > 0)
                    {
                        remainsTimeLabel.text = StringHelper.GetTimeStringBySeconds(remainsSec);
                    }
                    else
                    {
                        remainsTimeLabel.text = "EXPIRED";
                    }
                }).AddTo(this);
        }

        public void Bind(string productId, Service.Contents.IAPInfo iapInfo, List<Item> itemList, DateTime startDate, System.Action<bool> onBought)
        {
            packageInfo.UpdateData(new Service.Contents.CoinShopPackageProduct { ProductId = productId, View = true, ProductSeq = 0, iapInfo = iapInfo, PackageItemList = itemList }, null, () =>
            {
                packageInfo.EnableBuyButton(false);
            }, OnBuyPackage, () => { });
            // The original price is the real price divided by 0.2, which is five times it: a price
            // of 3 shows as 15.
            this.originalPriceLabel.text = string.Format("{0} {1}", iapInfo.Currency, iapInfo.Price / 0.2f);
            endDate = startDate.AddHours(Momo.ConstantValues.Times.SpecialOfferAvailableHours);
            this.onBought = onBought;
        }

        public void OnBuyPackage(bool isSuccess, Service.Contents.PurchaseCoin purchaseData)
        {
            // The caller hears the outcome before the popup closes. On failure the buy button is
            // enabled again so another purchase can be started.
            this.onBought?.Invoke(isSuccess);
            if(isSuccess)
            {
                OnClosePopup();
                return;
            }
            packageInfo.EnableBuyButton(true);
        }
    }
}
