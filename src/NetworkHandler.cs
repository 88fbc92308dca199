/*
 * Singleton that sends server requests for the jewel shop and heart gifts and hands each result
 * back through a callback or a returned Task. RequestEnterJewelShop caches the shop entry result,
 * and RequestBuyJewel reads that cached entry for the shop and package IDs, so a successful entry
 * has to come before a purchase. The callback-based methods pass null on failure, which lets
 * callers tell a failure apart from an empty result.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UnityEngine.Networking;
using UI.Message;
using MomoLib;
using MomoLib.TimeExtension;
using DorroRa.Data;
using DorroRa.Service;
using DorroRa.Service.Contents;
using DorroRa.Data.Event;
using UnityEngine.SceneManagement;

public class NetworkHandler : Singleton<NetworkHandler>
{
    /// <summary>
    /// Set by RequestEnterJewelShop and reset to null after a failed entry.
    /// </summary>
    private DorroRa.Data.EnterJewelShop _reservedJewelShopInfo;

    public void ResetNetworkHandlerData()
    {
    }

    public void OnQuitApplication()
    {
        SceneManager.LoadScene("CorpLogo");
    }    

    /// <summary>
    /// Declared async void, so callers cannot await it; the outcome arrives only through onEntered,
    /// which receives null on failure.
    /// </summary>
    public async void RequestEnterJewelShop(Action<DorroRa.Data.EnterJewelShop> onEntered)
    {
        var content = new DorroRa.Service.Contents.EnterDiamondShop
        {
        };
            
        var result = await Singleton<GameService>.Instance.Request("EnterDiamondShop", content);
        if (result.IsSuccess)
        {
            _reservedJewelShopInfo = result.GetContents<DorroRa.Service.Contents.EnterDiamondShop>().Result;
            onEntered(_reservedJewelShopInfo);
        }
        else
        {
            Logger.LogError($"[NetworkItemHandler/RequestEnterJewelShop]FAILED");
            _reservedJewelShopInfo = null;
            onEntered(null);
        }
    }

    /// <summary>
    /// onBuyed receives the decoded BuyDiamond contents on success and null on failure.
    /// </summary>
    public async void RequestBuyJewel(string productId, Action<DorroRa.Service.Contents.BuyDiamond?> onBuyed)
    {
        var shopId = _reservedJewelShopInfo.shopId;
        var packageId = _reservedJewelShopInfo.packageId;

        // The shop and package IDs come from the entry result cached by RequestEnterJewelShop.
        var content = new DorroRa.Service.Contents.BuyDiamond
        {
            ShopID = _reservedJewelShopInfo.shopId,
            PackageID = _reservedJewelShopInfo.packageId,
            ProductID = productId
        };
            
        var result = await Singleton<GameService>.Instance.Request("BuyDiamond", content);
        if (result.IsSuccess)
        {
            onBuyed(result.GetContents<DorroRa.Service.Contents.BuyDiamond>());
        }
        else
        {
            Logger.LogError($"[NetworkItemHandler/RequestBuyJewel]FAILED");
            onBuyed(null);
        }
    }

    public async void RequestAlreadyAskHeart(Action<List<string>> onConfirmed)
    {
        // The callback is optional; failure passes null rather than an empty list.
        var result = await MPServiceFacade.Network.Request("AlreadyHeartRequestedFriends", string.Empty);
        if (result.IsSuccess)
        {
            onConfirmed?.Invoke(result.GetContents<List<string>>());
        }
        else
        {
            onConfirmed?.Invoke(null);
        }
    }

    public async void RequestAlreadySendHeart(Action<List<string>> onConfirmed)
    {
        var result = await MPServiceFacade.Network.Request("AlreadyHeartSentFriends", string.Empty);
        if (result.IsSuccess)
        {
            onConfirmed?.Invoke(result.GetContents<List<string>>());
        }
        else
        {
            onConfirmed?.Invoke(null);
        }
    }

    /// <summary>
    /// The raw result is returned whether or not the request succeeds, and failure is only logged,
    /// so callers must check IsSuccess themselves.
    /// </summary>
    public async Task<MPServiceResult> GiveHeartItem(List<string> friendUserNo)
    {
        var sendHeartToFriends = new DorroRa.Service.Contents.SendHeartToFriends { FriendUserIDs = friendUserNo };
        var result = await Singleton<MPServiceFacade>.Instance.Request("sendHeart", sendHeartToFriends);
        if (!result.IsSuccess)
        {
            Logger.LogError($"[NetworkItemHandler/GiveHeartItem]FAILED");
        }
        return result;
    }

    public async Task<MPServiceResult> RequestHeartItem(List<string> friendUserNo)
    {
        var sendHeartToFriends = new DorroRa.Service.Contents.SendHeartToFriends { FriendUserIDs = friendUserNo };
        // Same request payload as GiveHeartItem but sent under the "sendHeartRequest" name.
        var result = await Singleton<MPServiceFacade>.Instance.Request("sendHeartRequest", sendHeartToFriends);
        if (!result.IsSuccess)
        {
            Logger.LogError($"[NetworkItemHandler/GiveHeartItem]FAILED");
        }
        return result;
    }

}
