/*
 * Shows the ruby shop popup with two pooled lists of item views: special package products and
 * normal jewel products. SetRubyShopPopupController fills both lists from the server message and a
 * store price table. It starts collapsed, with only the first few views and a "more" button,
 * unless there are no specials or a full list is requested. The lobby's heart refresh is locked
 * while the popup is filled and unlocked on close. Closing destroys the special views, but the
 * normal views are kept and reused on the next fill.
 */
using System;
using System.Collections.Generic;
using DorroRa.Data;
using DorroRa.Scene;
using DorroRa.Service;
using UnityEngine;
using I2.Loc;


public class RubyShopPopupController : PopupController {

    [SerializeField]
    MPUIButton moreButton;
    [SerializeField]
    GameObject specialItemPrefab;
    [SerializeField]
    GameObject itemPrefab;
    [SerializeField]
    UIScrollView scrollView;
    [SerializeField]
    UIGrid specialGrid;
    [SerializeField]
    UIGrid normalGrid;

    /// <summary>
    /// When false, only the first specialDontMoreCount and normalDontMoreCount views show and
    /// scrolling is off.
    /// </summary>
    bool isMore;

    /// <summary>
    /// These count the views populated by the last fill; SetItemPosition toggles and measures only
    /// these.
    /// </summary>
    int specialFilledCount;
    int normalFilledCount;

    List<RubyShopSpecialItem> specialItemList = new List<RubyShopSpecialItem>();
    List<RubyShopItem> normalItemList = new List<RubyShopItem>();

    [SerializeField]
    float specialInitHeight = 272;
    [SerializeField]
    float normalInitHeight = 249;
    [SerializeField]
    int specialDontMoreCount = 1;
    [SerializeField]
    int normalDontMoreCount = 3;
    #region UIBehaviour

    public override void _Start()
    {
        moreButton.Initialized(OnMoreButton);
        base._Start();
    }

    void OnDestroy()
    {
        moreButton.onPress.Clear();
    }

    protected override void OnClose()
    {
        if (null != SceneController.Lobby)
            SceneController.Lobby.LockToRefreshHeart = false;

        // Special views are destroyed and the list emptied, so the next fill creates them again;
        // normalItemList is not cleared.
        for (int i = 0; i < specialItemList.Count; ++i)
        {
            DestroyImmediate(specialItemList[i].gameObject);
            specialItemList[i] = null;
        }

        specialItemList.Clear();
        specialFilledCount = 0;

        base.OnClose();
    }

    #endregion

    PackageProductComparer packageProductComparer = new PackageProductComparer();
    public void SetRubyShopPopupController(EnterJewelShop msg, Dictionary<string, HSPController.PurchaseItemInfo> purchaseItemTable, bool showFullList = false)
    {
        if (null != SceneController.Lobby)
            SceneController.Lobby.LockToRefreshHeart = true;
        
        // Sorts by the number parsed from each filtered product id, so the pool order follows that
        // number.
        msg.packageProductList.Sort (packageProductComparer);
        //리스트에 추가를 한다.
        int specialIndex = 0;
        for (int i = 0; i < msg.packageProductList.Count; ++i)
        {
            //노출되어야 하는 상품이라면
            if (msg.packageProductList[i].view)
            {
                bool purchased = false;
                //노출되어야 하는 상품 중에서 아직 구매가 가능한 상품이라면
                for (int idIndex = 0; idIndex < msg.buyedProductIdList.Count; ++idIndex)
                {
                    if (string.Equals(msg.packageProductList[i].productId, msg.buyedProductIdList[idIndex]))
                    {
                        purchased = true;
                    }
                }

                if (!purchased)
                {
                    // A new view is created only when the pool has fewer views than the current
                    // index.
                    if (specialItemList.Count <= specialIndex)
                    {
                        GameObject itemObj = GameObject.Instantiate(specialItemPrefab, specialGrid.transform);
                        RubyShopSpecialItem rubyShopSpecialItem = itemObj.GetComponent<RubyShopSpecialItem>();
                        if (null != rubyShopSpecialItem)
                        {
                            specialItemList.Add(rubyShopSpecialItem);
                        }
                    }

                    var productId = msg.packageProductList[i].productId;
                    var priceInfo = GetPriceInfo (productId, purchaseItemTable);
                    specialItemList[specialIndex].gameObject.SetActive(true);
                    specialItemList[specialIndex].UpdateData(msg.packageProductList[i], priceInfo);
                    ++specialIndex;
                }
            }
        }

        // With no listable packages the list opens expanded; showFullList forces expansion either
        // way.
        if (specialIndex == 0)
        {
            isMore = true;
        }
        else
        {
            isMore = false;
        }

        if (showFullList)
        {
            isMore = true;
        }

        specialFilledCount = specialIndex;
        // Leftover pooled views from an earlier, longer fill are hidden.
        for (; specialIndex < specialItemList.Count; ++specialIndex)
        {
            specialItemList[specialIndex].gameObject.SetActive(false);
        }
        specialGrid.repositionNow = true;

        int normalIndex = 0;
        for (int i = 0; i < msg.jewelProductList.Count; ++i)
        {
            if (normalItemList.Count <= normalIndex)
            {
                GameObject itemObj = GameObject.Instantiate(itemPrefab, normalGrid.transform);
                RubyShopItem rubyShopItem = itemObj.GetComponent<RubyShopItem>();
                if (null != rubyShopItem)
                {
                    normalItemList.Add(rubyShopItem);
                }
            }

            var priceInfo = GetPriceInfo (msg.jewelProductList[i].productId, purchaseItemTable);
            normalItemList[normalIndex].gameObject.SetActive(true);
            // The 1-based position picks the ruby sprite: the third row gets Ruby(3).
            normalItemList[normalIndex].UpdateData(msg.jewelProductList[i], normalIndex + 1, priceInfo);
            ++normalIndex;
        }

        normalFilledCount = normalIndex;
        for (; normalIndex < normalItemList.Count; ++normalIndex)
        {
            normalItemList[normalIndex].gameObject.SetActive(false);
        }
        normalGrid.repositionNow = true;

        // Scrolling is reset here, and SetItemPosition may turn it off again when the list is
        // collapsed.
        scrollView.enabled = true;
        scrollView.ResetPosition();
        SetItemPosition();
    }

    public void OnMoreButton()
    {
        isMore = true;

        scrollView.enabled = true;
        scrollView.ResetPosition();

        SetItemPosition();
    }

    void SetItemPosition()
    {
        moreButton.gameObject.SetActive(!isMore);
        scrollView.enabled = isMore;

        // Only views filled by the last fill step are toggled; pooled views it hid stay hidden.
        for (int i = specialDontMoreCount; i < specialFilledCount; ++i)
        {
            specialItemList[i].gameObject.SetActive(isMore);
        }

        // Normal views from index normalDontMoreCount upward follow the expanded state; with the
        // default of 3, rows four and on show only when expanded.
        for (int i = normalDontMoreCount; i < normalFilledCount; ++i)
        {
            normalItemList[i].gameObject.SetActive(isMore);
        }

        // If cellHeight were 150 with 3 specials, the normal grid starts at 272 - 450 = -178 when
        // expanded and at 272 - 150 = 122 when collapsed; with no specials it stays at
        // normalInitHeight.
        float normalPosY = normalInitHeight;
        if (specialFilledCount > 0)
        {
            specialGrid.transform.localPosition = new Vector3(0, specialInitHeight, 0);
            if (isMore)
            {
                normalPosY = specialInitHeight - specialGrid.cellHeight * specialFilledCount;
            }
            else
            {
                normalPosY = specialInitHeight - specialGrid.cellHeight * specialDontMoreCount;
            }
        }
        if (normalItemList.Count > 0)
        {
            normalGrid.transform.localPosition = new Vector3(0, normalPosY, 0);
        }
    }

    /// <summary>
    /// Returns the table entry for the id, or null after logging an error; a null entry makes the
    /// row show the raw product id as its price.
    /// </summary>
    HSPController.PurchaseItemInfo GetPriceInfo (string productIDFromServer, Dictionary<string, HSPController.PurchaseItemInfo> purchaseItemTable) {              
        string strPrice = string.Empty;
        var productIDFipped = productIDFromServer;        
        HSPController.PurchaseItemInfo purchaseItemInfo = null;
        if (purchaseItemTable.ContainsKey (productIDFipped)) {
            purchaseItemInfo = purchaseItemTable[productIDFipped];      
            strPrice = purchaseItemInfo.PriceString;     
        }else{            
            Logger.LogError("[RubyShopPoupController]Not found product ID from HSP list - " + productIDFipped);
            strPrice = productIDFipped;
        }
        return purchaseItemInfo;
    }
            
    class PackageProductComparer : IComparer<JewelPackageProduct>
    {
        /// <summary>
        /// Orders by the integers parsed from the filtered ids: if filtering yields 3 and 12, the 3
        /// sorts first. A parse failure logs both ids and treats them as equal.
        /// </summary>
        public int Compare (JewelPackageProduct x, JewelPackageProduct y)
        {
            int tmpX = 0;
            int tmpY = 0;
            try{
                tmpX = int.Parse(StringHelper.FilterNumbers(x.productId));
                tmpY = int.Parse(StringHelper.FilterNumbers(y.productId));
            }catch{                
                Logger.LogError("[PackageProductComparer]Package number filtering failed - x : " + x.productId);
                Logger.LogError("[PackageProductComparer]Package number filtering failed - y : " + y.productId);
                return 0;
            }
            if (tmpX < tmpY)
                return -1;
            if (tmpX > tmpY)
                return +1;
            return 0;
        }
    }
}
