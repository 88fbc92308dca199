/*
 * Shows one in-game item for sale during a stage and runs its purchase. Bind stores the stage,
 * item id and in-game item view, blocks stage input, and sets localized labels. It then takes the
 * first goods entry for the item from the "ingame_shop" goods data, and BindItemSlot fills the
 * icon, count and price and wires the buy button. OnBuyButton either sends the player to the
 * currency shop or sends a BuyItem request. While the success effect plays, isPlayBuyEvent makes
 * OnClosePopup ignore close requests; OnClose gives input back to the stage.
 */
using System;
using System.Linq;
using Momo;
using DorroRa;
using DorroRa.Data;
using DorroRa.InGame;
using DorroRa.Scene;
using DorroRa.Service;
using UnityEngine;

public class PurchaseInGameItemPopup : PopupController
{
    [System.Serializable]
    public class MainPopupObject
    {
        public UILabel ItemNameLabel;
        public UILabel ItemDescLabel;
        public UITexture ItemImage;
        public UILabel ItemCount;
        public UITexture PaymentItemImage;
        public UILabel PaymentPrice;
        public MPUIButton CloseButton;
        public DorroRa.UI.UIBuyButton BuyButton;
    }
    public MainPopupObject MainPopup;
    
    private DorroRa.ItemId id;
    private Stage stage;
    /// <summary>
    /// While true, OnClosePopup does nothing, so the popup cannot close mid-effect; Bind resets it
    /// and the success callback clears it.
    /// </summary>
    public bool isPlayBuyEvent;

    private UIInGameItem inGameItem;
    
    private void OnDestroy()
    {
        MainPopup.BuyButton.ClearButton();
        MainPopup.CloseButton.onPress.Clear();
    }
    
    protected override void OnClose()
    {
        // Undoes the input block set in Bind; stage is assigned only in Bind, so Bind must run
        // before the popup closes.
        stage.inputEnabled = true;
        base.OnClose();
    }

    public void Bind(Stage stage, bool isEvent, DorroRa.ItemId itemId, UIInGameItem uiItem)
    {
        this.id = itemId;
        this.stage = stage;
        this.inGameItem = uiItem;
        stage.inputEnabled = false;
        
        isPlayBuyEvent = false;
        
        // Known ids map to a name key and a description key; an unknown id logs a warning and
        // blanks both labels, but the goods lookup below still runs.
        switch (itemId)
        {
            case DorroRa.ItemId.InGameRayGun:
                SetLabel("item_130001", "popup_shop_ingameitem_raygun");
                break;
            case DorroRa.ItemId.InGameMagicBomb:
                SetLabel("item_131001", "popup_shop_ingameitem_magicbomb");
                break;
            case DorroRa.ItemId.InGameTransporter:
                SetLabel("item_132001", "popup_shop_ingameitem_transporter");
                break;
            default:
                Logger.WarningFormat("[PurchaseInGameItemPopup] Unrecognized item id - {0}", itemId);
                MainPopup.ItemNameLabel.text = string.Empty;
                MainPopup.ItemDescLabel.text = string.Empty;
                break;
        }

        var goodsIdList = GoodsDataHelper.GetGoodsIds("ingame_shop", itemId).ToList();
        // Only the first goods id is used; an empty list gives null, and BindItemSlot then logs
        // and leaves the icon, price and buy button unset.
        var goodsInfo = goodsIdList.IsValidIndex(0) ? GoodsDataHelper.GetGoods(goodsIdList[0]) : null;
        BindItemSlot(goodsInfo);
        MainPopup.CloseButton.Initialized(() => OnClosePopup());
    }

    /// <summary>
    /// A key with no localized text is shown as the key itself; the description also gets the "[i]"
    /// markup prefix.
    /// </summary>
    void SetLabel(string nameKey, string DescKey)
    {
        var nameText = Momo.Localization.Get(nameKey);
        if (nameText.IsNullOrEmpty())
            nameText = nameKey;
        MainPopup.ItemNameLabel.text = nameText;

        var descText = Momo.Localization.Get(DescKey);
        if (descText.IsNullOrEmpty())
            descText = DescKey;
        MainPopup.ItemDescLabel.text = string.Format("[i]{0}", descText);
    }

    public async void OnBuyButton(ItemProductData itemProductData)
    {
        var inven = GameService.Inventory;
        // With a price of 30 and 20 held, this opens the shop for that currency and returns
        // without a request, leaving the buy button enabled.
        if (inven[itemProductData.PriceType].Count < itemProductData.PriceCount)
        {
            //구매 시 보유한 재화보다 비용이 더 크면 상점의 재화 구매화면으로 전환
            if (SceneController.Common != null)
            {
                SceneController.Common.OpenShop(itemProductData.PriceType, true);
            }
            return;
        }

        // The button stays disabled while the request is awaited, so repeated taps send no second
        // request.
        MainPopup.BuyButton.enabled = false;
        var reqMsg = new DorroRa.Service.Contents.BuyItem();
        reqMsg.GoodsId = (int)itemProductData.ProductId;
        reqMsg.PayItemId = itemProductData.PriceType;
        reqMsg.LogType = LogTypeHelper.LOG_ITEM_INC_BUY_INGAME_ITEM_SINGE_IN_STAGE(stage.mapIndex);
        reqMsg.PayItemLogType = LogTypeHelper.LOG_ITEM_DEC_USE_INGAME_ITEM_IN_STAGE(stage.mapIndex);
        reqMsg.StageNo = stage.mapIndex;
        // A successful result plays the success effect and closes the popup when it ends; any
        // other result closes it at once.
        var result = await Singleton<GameService>.Instance.Request("BuyItem", reqMsg);
        if (result.IsSuccess)
        {
            isPlayBuyEvent = true;
            // Close handlers are removed so the close button cannot interrupt the success effect.
            MainPopup.CloseButton.onPress.Clear();
            var responeMsg = result.GetContents<DorroRa.Service.Contents.BuyItem>();
            // The response entry whose Id matches this popup's item supplies the count handed to
            // the effect.
            var itemData = responeMsg.ResultData.Items.Find(it => it.Id == this.id);
            SuccessPurchase(itemData.Count, () =>
            {
                // The flag is cleared first; otherwise OnClosePopup would ignore the close.
                isPlayBuyEvent = false;
                OnClosePopup();
            });
        }
        else
        {
            OnClosePopup();
        }
    }

    /// <summary>
    /// Plays the sound and the button effect, then runs the in-game item's effect with a 0.5f
    /// argument. With no item view, onFinished runs at once so the popup still closes.
    /// </summary>
    void SuccessPurchase(int count, Action onFinished)
    {
        AudioController.Play(AudioNames.Popup.Buy_Success);
        MainPopup.BuyButton.PlaySuccessEffect(null);
        if (this.inGameItem != null)
        {
            StartCoroutine(this.inGameItem.BuySuccessEffect(count, onFinished, 0.5f));
        }
        else if (onFinished != null)
        {
            onFinished();
        }
    }

    public override void OnClosePopup()
    {
        if (!isPlayBuyEvent)
            base.OnClosePopup();
    }

    void BindItemSlot(ShopGoodsInfo goodsInfo)
    {
        if (goodsInfo == null || goodsInfo.items.Count == 0)
        {
            Logger.LogWarning("[PurchaseInGameItemPopup] No goods items");
            return;
        }

        var item = goodsInfo.items[0];
        MainPopup.ItemImage.mainTexture = Momo.ConstantValues.LoadItemIconTexture(item.Id);
        MainPopup.ItemImage.MakePixelPerfect();
        // A goods item count of 3 is shown as "x3".
        MainPopup.ItemCount.text = string.Format("x{0}", item.Count);

        // With no payment entry the buy button is never initialized, so the popup can only be
        // closed.
        if (goodsInfo.payments.Count > 0)
        {
            var payment = goodsInfo.payments[0];
			MainPopup.PaymentItemImage.mainTexture = Momo.ConstantValues.LoadItemIconTexture(payment.Id);
            MainPopup.PaymentItemImage.SetDimensionsWidth(73);
            MainPopup.PaymentPrice.text = payment.Count.ToString();
            // The price data is captured by the button callback, so each tap checks the same
            // payment id and count.
            var itemProductData = new ItemProductData
            {
                ProductId = goodsInfo.goodsId,
                PriceType = payment.Id,
                PriceCount = payment.Count,
                PrevPriceCount = payment.OriginalCount,
            };
            MainPopup.BuyButton.InitializedButton(() => OnBuyButton(itemProductData));
        }
    }

    public class ItemProductData
    {
        public long ProductId;
        public DorroRa.ItemId PriceType;
        public int PriceCount;
        public int PrevPriceCount;
    }    
}
