using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Toast.Gamebase.GamebaseResponse.Purchase;
using UnityEngine;
using UniRx;

namespace DorroRa.Service
{
    public struct PurchasableItemsResult
    {
        public PlatformRequestResult Result;
        public List<PurchasableItem> purchasableItems;

        public PurchasableItem Find(string itemId)
        {
            foreach (var item in this.purchasableItems)
            {
                if (string.Equals(item.marketItemId, itemId))
                {
                    return item;
                }
            }

            return null;
        }
    }

    public struct PlatformRequestResult
    {
        /// <summary>
        /// 성공했으면 0 이다.
        /// </summary>
        public int ErrorCode;

        public string ErrorMessage;

        public bool IsSuccess => this.ErrorCode == 0;
    }

    public static class PlatformServiceFactory
    {
        public static IPlatformService CreatePlatformService()
        {
            IPlatformService platformService = null;
#if UNITY_EDITOR
            platformService = new UnityEditorPlatformService();
#elif UNITY_ANDROID
            platformService = new AndroidPlatformService();
#endif

            return platformService;
        }

        public static LoginType GetLoginTypeExceptGuest(this IPlatformService platformService)
        {
            return platformService.GetLoginTypeExcept(LoginType.Guest);
        }

        public static LoginType GetLoginTypeExcept(this IPlatformService platformService, LoginType except)
        {
            foreach (var loginType in platformService.LoginTypes)
            {
                if (loginType != except)
                {
                    return loginType;
                }
            }
            
            return LoginType.Unknown;
        }
    }
}
