/*
 * Provides platform behaviour for running inside the Unity editor, where no store, push or sign-in
 * service is called. Setting MPServiceFacade.UserIDForEditor switches both Token and UserID away
 * from their base values. The purchase catalogue is built locally, so shop code gets a successful
 * result without network access. Notifications are only logged, and web views open in the system
 * browser.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Toast.Billing;
using Toast.Gamebase.GamebaseResponse.Purchase;
using UnityEngine;

#pragma warning disable CS1998
namespace DorroRa.Service
{
    public class UnityEditorPlatformService : AbstractPlatformService
    {
        public UnityEditorPlatformService() : base()
        {
        }

        protected override bool IsAuthenticated(LoginType loginType)
        {
            // Only guest login counts as authenticated in the editor. Every other login type
            // returns false.
            switch (loginType)
            {
                case LoginType.Guest:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// When an editor user id is set, a fixed ticket string replaces the base token. When it is
        /// null or empty, the base token is used.
        /// </summary>
        public override string Token =>
            string.IsNullOrEmpty(Singleton<MPServiceFacade>.Instance.UserIDForEditor)
                ? base.Token
                // PASS ticket for testing
                : "<PASS_AUTH_TICKET>";

        public override string UserID
        {
            get => string.IsNullOrEmpty(Singleton<MPServiceFacade>.Instance.UserIDForEditor) ? base.UserID : Singleton<MPServiceFacade>.Instance.UserIDForEditor;
            // The setter always writes the base value. While an editor user id is set, the getter
            // keeps returning that id, and the assigned value only appears once the override is
            // cleared.
            set => base.UserID = value;
        }

        protected override void InitializePlatform()
        {
            Logger.Log("[UnityEditorPlatformService] Initialized...");
        }

        public override void RegisterNotification(long remainsMSec, string msg, string id = null)
        {
            // Only logs the request. Nothing is scheduled and the id is ignored.
            Logger.Log($"[UnityEditorPlatformService] A notification will be fired after {remainsMSec}ms: {msg}");
        }

        public override void CancelRegisteredNotification(string id = null)
        {
            // Only logs. The id is ignored.
            Logger.Log($"[UnityEditorPlatformService] Cancel all registered local notifications...");
        }

        public override async Task<PurchasableItemsResult> UpdatePurchasableItemList()
        {
            // Error code 0 is returned without any network check. Unlike the mobile version, this
            // does not fill the shared purchasableItems cache.
            var result = new PurchasableItemsResult()
            {
                Result = new PlatformRequestResult()
                {
                    ErrorCode = 0,
                }
            };
            
            // Fourteen KRW items are added in string order of itemName, so "10,000 Coins" comes
            // before "150 Coins". Callers that want price order must sort the list themselves.
            var dummyProducts = new List<PurchasableItem>();
            dummyProducts.Add(new PurchasableItem
            {
                currency = "KRW",
                itemName = "1,000 Coins",
                itemSeq = 1003876L,
                marketItemId = "gg_gb_10479_coin3",
                price = 11000f
            });
            dummyProducts.Add(new PurchasableItem
            {
                currency = "KRW",
                itemName = "10,000 Coins",
                itemSeq = 1003879L,
                marketItemId = "gg_gb_10479_coin6",
                price = 89000f
            });
            dummyProducts.Add(new PurchasableItem
            {
                currency = "KRW",
                itemName = "150 Coins",
                itemSeq = 1003874L,
                marketItemId = "gg_gb_10479_coin1",
                price = 2200f
            });
            dummyProducts.Add(new PurchasableItem
            {
                currency = "KRW",
                itemName = "2,500 Coins",
                itemSeq = 1003877L,
                marketItemId = "gg_gb_10479_coin4",
                price = 25000f
            });
            dummyProducts.Add(new PurchasableItem
            {
                currency = "KRW",
                itemName = "5,000 Coins",
                itemSeq = 1003878L,
                marketItemId = "gg_gb_10479_coin5",
                price = 48000f
            });
            dummyProducts.Add(new PurchasableItem
            {
                currency = "KRW",
                itemName = "500 Coins",
                itemSeq = 1003875L,
                marketItemId = "gg_gb_10479_coin2",
                price = 6500f
            });
            dummyProducts.Add(new PurchasableItem
            {
                currency = "KRW",
                itemName = "Constellation Pack",
                itemSeq = 1003882L,
                marketItemId = "gg_gb_10479_pack3",
                price = 18000f
            });
            dummyProducts.Add(new PurchasableItem
            {
                currency = "KRW",
                itemName = "Galaxy Pack",
                itemSeq = 1003883L,
                marketItemId = "gg_gb_10479_pack4",
                price = 40000f
            });
            dummyProducts.Add(new PurchasableItem
            {
                currency = "KRW",
                itemName = "Multiverse Pack",
                itemSeq = 1003885L,
                marketItemId = "gg_gb_10479_pack6",
                price = 110000f
            });
            dummyProducts.Add(new PurchasableItem
            {
                currency = "KRW",
                itemName = "Now or Never Offer",
                itemSeq = 1003887L,
                marketItemId = "gg_gb_10479_offer2",
                price = 6500f
            });
            dummyProducts.Add(new PurchasableItem
            {
                currency = "KRW",
                itemName = "Special Offer",
                itemSeq = 1003886L,
                marketItemId = "gg_gb_10479_offer1",
                price = 2200f
            });
            dummyProducts.Add(new PurchasableItem
            {
                currency = "KRW",
                itemName = "Star Pack",
                itemSeq = 1003881L,
                marketItemId = "gg_gb_10479_pack2",
                price = 7500f
            });
            dummyProducts.Add(new PurchasableItem
            {
                currency = "KRW",
                itemName = "Super Value Pack",
                itemSeq = 1003880L,
                marketItemId = "gg_gb_10479_pack1",
                price = 2200f
            });
            dummyProducts.Add(new PurchasableItem
            {
                currency = "KRW",
                itemName = "Universe Pack",
                itemSeq = 1003884L,
                marketItemId = "gg_gb_10479_pack5",
                price = 60000f
            });
            
            result.purchasableItems = dummyProducts;
            return result;
        }

        public override async Task OpenWebView(string url, System.Action onShow = null, System.Action onClose = null)
        {
            // Both callbacks fire synchronously around Application.OpenURL. onClose runs right
            // after the external browser is asked to open, not when the user leaves the page, and
            // the returned task is already complete.
            onShow?.Invoke();
            Application.OpenURL(url);
            onClose?.Invoke();
        }
    }
}
