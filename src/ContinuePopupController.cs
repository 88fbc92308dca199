/*
 * Shows the offer to continue a stage. Bind lists the granted boosters as item icons, passes the
 * per-objective mission counts to the mission layout, and sets up the price and buy button from
 * the first payment entry. Both exits end in the onClose callback: (false, product id) after a
 * completed buy, or (true, 0) after the player confirms quitting. isPlayBuyEvent stays set while
 * the success effect plays, so the close button is ignored until the purchase has been reported.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using DorroRa;
using DorroRa.Scene;
using DorroRa.Data;
using DorroRa.Service;
using DorroRa.Service.Contents;
using DorroRa.UI;
using System;

public class ContinuePopupController : PopupController
{
    [System.Serializable]
    public class BuyObject
    {
        public UILabel FinalPrice;
        public UILabel OriginalPrice;

        public GameObject FreeObjectRoot;
        public UIBuyButton BuyButton;

        private bool isFree = false;
        private int price = 0;

        public bool IsFree
        {
            set
            {
                isFree = value;
                updatePrice();
            }
        }

        public int Price
        {
            set
            {
                price = value;
                updatePrice();
            }
        }

        /// <summary>
        /// When free, FinalPrice shows 0 and OriginalPrice shows the real price beside the free
        /// marker. When not free, only FinalPrice is written, so OriginalPrice keeps whatever it
        /// last held.
        /// </summary>
        void updatePrice()
        {
            FreeObjectRoot.SetActive(isFree);
            if (isFree)
            {
                FinalPrice.text = "0";
                OriginalPrice.text = price.ToString();
            }
            else
            {
                FinalPrice.text = price.ToString();
            }
        }
    }

    [System.Serializable]
    public class MainPopupObject
    {
        public UITable continueItems;
        public UITexture[] continueItemTextures;
        public GameObject[] continueItemPlusImgs;
        public GameObject[] continueItemBgItem;
        public GameObject[] continueItemBgMove;
        public UILabel[] continueItemCount;

        public MPUIButton CloseButton;
        public BuyObject BuyObject;
    }

    /// <summary>
    /// One purchasable continue offer. Free skips the check on the player's stock of PriceType.
    /// </summary>
    public class ItemProductData
    {
        public long ProductId;

        public ItemId PriceType;
        public int PriceCount;
        public bool Free;
    }

    public MainPopupObject MainPopup;

    /// <summary>
    /// Receives (quit, productId): (true, 0) when the player gives up, or (false, ProductId) after
    /// a purchase.
    /// </summary>
    System.Action<bool, long> _onClose;
    List<ItemProductData> itemProductList = new List<ItemProductData>();
    public bool isPlayBuyEvent = false;

    [SerializeField]
    private UIMissionLayout _missionLayout;
    bool IsFree = false;

    Stage stage;

    /// <summary>
    /// Removes the button callbacks that Bind registered.
    /// </summary>
    void OnDestroy()
    {
        MainPopup.CloseButton.onPress.Clear();
        MainPopup.BuyObject.BuyButton.ClearButton();
    }

    /// <summary>
    /// Hides each item icon and plus sign, so slots left from a longer earlier list don't stay
    /// visible. Null entries are skipped, and backgrounds and count labels are left as they are.
    /// </summary>
    void Init()
    {
        foreach (var textures in MainPopup.continueItemTextures)
        {
            if (null == textures) continue;
            textures.gameObject.SetActive(false);
        }

        foreach (var plusImgs in MainPopup.continueItemPlusImgs)
        {
            if (null == plusImgs) continue;
            plusImgs.SetActive(false);
        }
    }

    public void Bind(Stage stage, IEnumerable<MissionTable.MissionInfo> missionInfoList, EnterStageContinue.Result continueGoodsInfo, System.Action<bool,long> onClose, bool isFree = false)
    {
        isPlayBuyEvent = false;
        
        Init();

        this.stage = stage;
        _onClose = onClose;
        IsFree = isFree;

		//재도전 아이템들 
		SetItemSlots(continueGoodsInfo.Goods);

		// 미션 관련
		List<Tuple<MissionType, int, int>> missionCategoryList = new List<Tuple<MissionType, int, int>>();
        // Each objective becomes one (type, category, count) entry. A mission without objectives
        // becomes one entry with category 0 and its total count. Example: one mission with two
        // objectives plus one with none gives three entries.
        foreach(var missionInfo in missionInfoList)
        {
            if(null != missionInfo.MissionObject.objectives && missionInfo.MissionObject.objectives.Count > 0)
            {
                foreach(var objective in missionInfo.MissionObject.objectives)
                {
                    missionCategoryList.Add(new Tuple<MissionType, int, int>(missionInfo.MissionType, objective.category, objective.count));
                }
            }
            else
            {
                // objectives가 없을 경우 totalCount를 사용
                missionCategoryList.Add(new Tuple<MissionType,int,int>(missionInfo.MissionType, 0, missionInfo.MissionObject.TotalObjectiveCount));
            }
        }
        _missionLayout.SetMissionCount(missionCategoryList.Count, missionCategoryList);

        //가격 
        itemProductList.Clear();
        var continuePaymentInfo = continueGoodsInfo.Payments;
        // Only the first payment is used. With no payments, the buy button is not initialized and
        // itemProductList stays empty.
        if (continuePaymentInfo.Count > 0)
        {
            var paymentInfo = continuePaymentInfo[0];
            var itemData = new ItemProductData();
            itemData.ProductId = continueGoodsInfo.GoodsId;
            itemData.PriceType = paymentInfo.Id;
            itemData.PriceCount = paymentInfo.Count;
            // Each setter redraws the labels, so the display is correct once Price has been set
            // after IsFree.
            MainPopup.BuyObject.IsFree = isFree;
            MainPopup.BuyObject.Price = paymentInfo.Count;
            
            // The handler captures this call's itemData, whose Free flag is filled in on the next
            // line before any press can read it.
            MainPopup.BuyObject.BuyButton.InitializedButton(() => { OnBuyButton(itemData); });
            itemData.Free = isFree;
            itemProductList.Add(itemData);
        }

        MainPopup.CloseButton.Initialized(OnCloseMainPopupButton);
    }

    public override void OnClosePopup()
    {
        Init();
        base.OnClosePopup();
    }

    /// <summary>
    /// Maps each continue good to the booster icons it grants. RainbowBallx2 yields two
    /// BoosterRainbow entries, and goods missing from the switch yield nothing.
    /// </summary>
    private IEnumerable<ItemId> translateContinueItems(List<StageContinueGoods> list)
    {
        foreach (var g in list)
        {
            switch (g)
            {
                case StageContinueGoods.Move5:
                    yield return ItemId.BoosterMoveUp;
                    break;
                case StageContinueGoods.MixBall:
                    yield return ItemId.BoosterLineBomb;
                    break;
                case StageContinueGoods.RainbowBall:
                    yield return ItemId.BoosterRainbow;
                    break;
                case StageContinueGoods.RainbowBallx2:
                    yield return ItemId.BoosterRainbow;
                    yield return ItemId.BoosterRainbow;
                    break;
            }
        }
    }

    /// <summary>
    /// Example: [Move5, RainbowBallx2] becomes [BoosterMoveUp, BoosterRainbow, BoosterRainbow].
    /// Three slots show, the move slot gets the move background and no count label, and plus images
    /// 0 and 1 appear between the slots.
    /// </summary>
    void SetItemSlots(List<StageContinueGoods> itemIdList)
    {
        var listItemId = translateContinueItems(itemIdList).ToList();
        for(int i=0; i< listItemId.Count; ++i)
        {
            if( i >= MainPopup.continueItemTextures.Length)
            {
                break; // 여러개 나올 수 있는 부분이 있으니 예외 처리
            }
            MainPopup.continueItemTextures[i].gameObject.SetActive(true);
            MainPopup.continueItemTextures[i].mainTexture = Momo.ConstantValues.LoadItemIconTexture(listItemId[i]);
            MainPopup.continueItemTextures[i].SetDimensionsHeight(100);

            if (listItemId[i] == ItemId.BoosterMoveUp)
            {
                MainPopup.continueItemBgItem[i].SetActive(false);
                MainPopup.continueItemBgMove[i].SetActive(true);
                MainPopup.continueItemCount[i].gameObject.SetActive(false);
            }
            else
            {
                MainPopup.continueItemBgItem[i].SetActive(true);
                MainPopup.continueItemBgMove[i].SetActive(false);
                MainPopup.continueItemCount[i].gameObject.SetActive(true);
                MainPopup.continueItemCount[i].text = "x1";
            }

            // The plus sign before slot i is plus image i-1, so the first slot has none.
            if( 0 < i && i <= MainPopup.continueItemPlusImgs.Length)
            {
                MainPopup.continueItemPlusImgs[i -1].SetActive(true);
            }
        }
        MainPopup.continueItems.Reposition();
        // Four or more icons shrink the table to 0.85 scale. Fewer icons restore full scale.
        if (listItemId.Count >= 4)
        {
            MainPopup.continueItems.transform.localScale = new Vector3(0.85f,0.85f);
        }
        else
        {
            MainPopup.continueItems.transform.localScale = Vector3.one;
        }
    }

    public void OnCloseMainPopupButton()
    {
        // Ignored while the success effect plays, because the popup is already closing with a
        // purchase result.
        if (this.isPlayBuyEvent)
            return;

        PopupManager.Instance.OpenPopup<ConfirmQuitPopupController>("ConfirmQuitPopupController",
            (ConfirmQuitPopupController confirmPopup) =>
            {
                if (null != confirmPopup)
                {
                    // The first callback only dismisses the confirmation. The second closes both
                    // popups and reports a quit with product id 0.
                    confirmPopup.Bind(stage, () => {
                        confirmPopup.OnClosePopup();
                    }, () =>
                    {
                        confirmPopup.OnClosePopup();
                        OnClosePopup();
                        
                        _onClose(true, 0);
                    });
                }
            }, null, null, "Prefabs/UI/Popup/");
    }

    void OnBuyButton(ItemProductData itemProductData)
    {
        // A paid offer needs at least PriceCount of the PriceType item. Otherwise the shop opens
        // for that currency, if the common scene controller exists, and nothing is bought.
        if (!itemProductData.Free && GameService.Inventory[itemProductData.PriceType].Count < itemProductData.PriceCount)
        {
            if(SceneController.Common != null)
            {
                SceneController.Common.OpenShop(itemProductData.PriceType, true);
            }
            return;
        }
        // Clearing the close handler and disabling the buy button stop a second press or a quit
        // from running during the success effect.
        isPlayBuyEvent = true;

        //Item
        MainPopup.CloseButton.onPress.Clear();
        MainPopup.BuyObject.BuyButton.enabled = false;
        MainPopup.BuyObject.BuyButton.PlaySuccessEffect(() =>
        {
            // The flag is cleared before the purchase is reported and the popup closes.
            isPlayBuyEvent = false;
            _onClose(false, itemProductData.ProductId);
            OnClosePopup();
        });
    }
}
