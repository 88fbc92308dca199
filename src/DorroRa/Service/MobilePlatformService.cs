/*
 * Fetches the purchasable item catalogue from Gamebase for mobile platforms and keeps a copy in
 * the shared purchasableItems list. Without a network it returns error code 110 and leaves the
 * cached list as it was.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Toast.Billing;
using Toast.Gamebase;
using Toast.Gamebase.GamebaseResponse.Purchase;

#pragma warning disable CS1998

namespace DorroRa.Service
{
    public abstract class MobilePlatformService : AbstractPlatformService
    {
        protected MobilePlatformService()
            : base()
        {
        }

        public override async Task<PurchasableItemsResult> UpdatePurchasableItemList()
        {
            if (!IsNetworkAvailable)
            {
                return new PurchasableItemsResult()
                {
                    Result = new PlatformRequestResult()
                    {
                        ErrorCode = 110,
                        ErrorMessage = "Network not available",
                    },
                };
            }
            
            // The cache is cleared before the request, so a failed request leaves it empty. The
            // raw response and the Gamebase error code and message are still returned to the
            // caller.
            purchasableItems.Clear();
            var result = await GamebaseAsync.Purchase.RequestItemListPurchasable(true);
            if (result.IsSuccess)
            {
                purchasableItems.AddRange(result.Response);
            }
            return new PurchasableItemsResult()
            {
                purchasableItems = result.Response,
                Result = new PlatformRequestResult()
                {
                    ErrorCode = result.Error.code,
                    ErrorMessage = result.Error.message,
                },
            };
        }
    }
}
