/*
 * Shows a purchase confirmation popup that offers one or two coin-priced products. Bind stores the
 * close callback and hides all buttons. It then fills both small slots when the list has at least
 * two entries, or the big slot when it has exactly one; an empty list leaves every button hidden.
 * A buy press either opens the shop when the player lacks coins for a non-free product, or reports
 * (false, product id) and closes. The close button reports (true, 0). Bind has to run before any
 * press, since both handlers call the stored callback.
 */
using System;
using System.Collections.Generic;
using Momo;
using DorroRa;
using DorroRa.Scene;
using UnityEngine;

public class ConfirmPopupController : PopupController
{
    /// <summary>
    /// One buy slot: count label, currency icon, button and free tag. Each method skips parts that
    /// are not assigned.
    /// </summary>
    [Serializable]
    public class BuyObject
    {
        public UILabel CountLabel;

        public UISprite IconImage;

        public MPUIButton BuyButton;

        public DorroRa.UI.UIItemSaleEventTag freeEventObject;

        public void SetActive(bool active)
        {
            if (this.BuyButton != null)
            {
                this.BuyButton.gameObject.SetActive(active);
            }
        }

        /// <summary>
        /// Free shows the free tag and hides the count label; not free does the reverse.
        /// </summary>
        public void SetFree(bool free)
        {
            if (this.freeEventObject != null)
            {
                freeEventObject.gameObject.SetActive(free);
            }

            if (this.CountLabel != null)
            {
                this.CountLabel.gameObject.SetActive(!free);
            }
        }

        /// <summary>
        /// The same count goes to the label and to the free tag's payment, with 0 passed as its
        /// second value.
        /// </summary>
        public void SetCount(int count)
        {
            if (this.CountLabel != null)
            {
                this.CountLabel.text = count.ToString();
            }

            if (this.freeEventObject != null)
            {
                this.freeEventObject.SetPayment(count, 0);
            }
        }
    }

    [Serializable]
    public class ConfirmPopupObject
    {
        public MPUIButton CloseButton;

        public BuyObject BigButton;

        /// <summary>
        /// Two small slots; Bind addresses index 0 and 1 directly.
        /// </summary>
        public BuyObject[] BuyObjectList = new BuyObject[2];
    }

    public ConfirmPopupObject ConfirmPopup;

    private Action<bool, long> _onClose;

    public override void _Start()
    {
        ConfirmPopup.CloseButton.Initialized(() => OnCloseConfirmPopupButton());

        base._Start();
    }

    void OnDestroy()
    {
        ConfirmPopup.CloseButton.onPress.Clear();

        for (int i = 0; i < ConfirmPopup.BuyObjectList.Length; i++)
        {
            ConfirmPopup.BuyObjectList[i].BuyButton.onPress.Clear();
        }
    }

    /// <summary>
    /// Null data or slot leaves the slot hidden as Bind set it. Only a Coin price gets the gold
    /// icon, count and press handler; any other price type hides the slot again.
    /// </summary>
    private void SetBuyButton(ContinuePopupController.ItemProductData data, BuyObject ui)
    {
        if (data == null)
        {
            return;
        }

        if (ui == null)
        {
            return;
        }

        ui.SetActive(true);

        var itemId = data.PriceType;
        if (itemId == ItemId.Coin)
        {
            ui.IconImage.spriteName = "gold_outline";
            ui.IconImage.MakePixelPerfect();
            ui.SetCount(data.PriceCount);
            ui.BuyButton.Initialized(() => OnBuyButton(data));
        }
        else
        {
            ui.SetActive(false);
        }
    }


    public void Bind(List<ContinuePopupController.ItemProductData> itemProductList, Action<bool, long> onClosePopup, bool isFree)
    {
        _onClose = onClosePopup;

        ConfirmPopup.BuyObjectList[0].SetActive(false);
        ConfirmPopup.BuyObjectList[1].SetActive(false);
        ConfirmPopup.BigButton.SetActive(false);

        // With three or more products only the first two are shown.
        if (itemProductList.Count >= ConfirmPopup.BuyObjectList.Length)
        {
            for (int i = 0; i < ConfirmPopup.BuyObjectList.Length; i++)
            {
                ConfirmPopup.BuyObjectList[i].SetFree(isFree);
                SetBuyButton(itemProductList[i], ConfirmPopup.BuyObjectList[i]);
            }
        }
        else if (itemProductList.Count == 1)
        {
            ConfirmPopup.BigButton.SetFree(isFree);
            SetBuyButton(itemProductList[0], ConfirmPopup.BigButton);
        }
    }

    private void OnBuyButton(ContinuePopupController.ItemProductData itemProductData)
    {
        // The Free flag skips the balance check. When the balance is short, the shop opens for
        // that currency, the popup stays open and the callback is not called.
        if (itemProductData.Free == false && DorroRa.Service.GameService.Inventory[itemProductData.PriceType].Count < itemProductData.PriceCount)
        {
            if (SceneController.Common != null)
            {
                SceneController.Common.OpenShop(itemProductData.PriceType, true);
            }
            return;
        }

        // false tells the caller a product was chosen rather than the popup dismissed.
        _onClose(false, itemProductData.ProductId);

        OnClosePopup();
    }

    public void OnCloseConfirmPopupButton()
    {
        _onClose(true, 0);

        OnClosePopup();
    }

}
