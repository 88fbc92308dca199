/*
 * Shows one gold-shop coin product and buys it through the server. UpdateData stores the product
 * ids, display text and caller callbacks and wires the buy button to OnBuyBtn. OnBuyBtn then sends
 * a "purchaseCoin" request built from those stored ids, calling preBuy before the request and
 * postBuy after it. Subclasses flag package purchases through IsPackageItem.
 */
using UnityEngine;
using System;
using DorroRa.Service;
using DorroRa.Service.Contents;
using System.Collections;
using Momo;
using DorroRa.UI;
using DorroRa.LocalRecord;
using DorroRa.Data;

public class GoldShopItem : MonoBehaviour
{
    // 구매 버튼
    MPUIButton buyButton;

    // 구매 코인 개수
    [SerializeField]
    private UILabel lbCount;

    // 현재 구매 비용.
    [SerializeField]
    private UILabel lbCurrCost;

    // 항목 아이콘용
    [SerializeField]
    private UISprite uiProductIcon;

    protected string Cost
    {
        set
        {
            lbCurrCost.text = value;
        }
    }

    protected virtual bool IsPackageItem { get { return false; } }

    string productId;
    int productSeq;
    long marketItemSeq;
    GoodsPayment _payment;

    private UIRecieveItemAnimation ReceivedItemAnimation;

    private bool initAwake = false;

    private System.Action onClosedPopup;

    void OnDestroy()
    {
        buyButton.onPress.Clear();
    }

    /// <summary>
    /// Looks up the reward animation and buy button among the children, inactive ones included,
    /// only once. UpdateData calls it too, because a slot can be filled before it is first enabled,
    /// as GoldShopHorItems does.
    /// </summary>
    void InitAwake()
    {
        if (!initAwake)
        {
            initAwake = true;

            if (null == ReceivedItemAnimation)
            {
                ReceivedItemAnimation = gameObject.GetComponentInChildren<UIRecieveItemAnimation>(true);
            }

            if (null == this.buyButton)
            {
                this.buyButton = gameObject.GetComponentInChildren<MPUIButton>(true);
            }
        }
    }

    /// <summary>
    /// Each enable hides any reward animation left visible and re-enables the buy button.
    /// </summary>
    void OnEnable()
    {
        InitAwake();

        if (null != ReceivedItemAnimation)
        {
            ReceivedItemAnimation.SetActive(false);
        }
        EnableBuyButton(true);
    }

    private System.Action onPreBuy;

    private System.Action<bool, PurchaseCoin> onPostBuy;

    // 업데이트 데이터.
    public virtual void UpdateData(
        CoinShopProduct goodsInfo,
        int productSeq,
        string imageName,
        System.Action preBuy,
        System.Action<bool, PurchaseCoin> postBuy,
        System.Action closedPopup)
    {
        this.onClosedPopup = closedPopup;
        this.onPreBuy = preBuy;
        this.onPostBuy = postBuy;
        InitAwake();
        // The icon is left unchanged when imageName is null or empty or when no icon sprite is
        // assigned.
        if (null != uiProductIcon && !string.IsNullOrEmpty(imageName))
        {
            uiProductIcon.spriteName = imageName;
            uiProductIcon.MakePixelPerfect();
        }

        this.productId = goodsInfo.ProductId;
        this.productSeq = productSeq;
        this.marketItemSeq = goodsInfo.iapInfo.ItemSeq;
        lbCount.text = goodsInfo.Count.CommaString();

        // The cost text is the Currency value, a space, then the Price value.
        this.lbCurrCost.text = $"{goodsInfo.iapInfo.Currency} {goodsInfo.iapInfo.Price}";

        if (null != this.ReceivedItemAnimation)
        {
            this.ReceivedItemAnimation.Bind(DorroRa.ItemId.Coin, goodsInfo.Count);
        }

        // 버튼 활성화.
        EnableBuyButton(true);

        // 구매 버튼 연결.
        if (null != this.buyButton) 
        {
            this.buyButton.Initialized(this.OnBuyBtn);
        }
    }

    /// <summary>
    /// Plays the success sound, then runs the reward animation, hides it and calls onComplete.
    /// Without an animation, onComplete runs at once.
    /// </summary>
    void OnRewardAnimation(Action onComplete = null)
    {
        AudioController.Play(AudioNames.Popup.Buy_Success);
        if (ReceivedItemAnimation != null)
        {
            ReceivedItemAnimation.StartAnimation(() =>
            {
                ReceivedItemAnimation.SetActive(false);
                if (onComplete != null)
                    onComplete();
            });
        }
        else if (onComplete != null)
        {
            onComplete();
        }
    }

    // 버튼 활성화.
    public void EnableBuyButton(bool enable)
    {
        if (null != this.buyButton)
        {
            this.buyButton.isEnabled = enable;
        }
    }

    /// <summary>
    /// Coroutine that waits the given seconds, then calls onFinished if one was given.
    /// </summary>
    IEnumerator CheckTime(float time, Action onFinished)
    {
        yield return new WaitForSeconds(time);
        if (onFinished != null)
            onFinished();
    }

    // 버튼 클릭 처리.
    public async void OnBuyBtn()
    {
        PurchaseCoin request = new PurchaseCoin()
        {
            ProductId = productId,
            ProductSeq = productSeq,
            MarketItemSeq = marketItemSeq,
            IsPackagePurchase = IsPackageItem
        };

        // onPreBuy runs before the request is awaited, and onPostBuy runs after the request
        // returns, whether it succeeded or failed.
        if (this.onPreBuy != null)
        {
            this.onPreBuy();
        }

        var result = await Singleton<MPServiceFacade>.Instance.Request("purchaseCoin", request);

        // On success, postBuy gets the server's PurchaseCoin contents. On failure it gets
        // default(PurchaseCoin), so handlers must check the bool before using the value.
        if (result.IsSuccess)
        {
            if (this.onPostBuy != null)
            {
                this.onPostBuy(result.IsSuccess, result.GetContents<PurchaseCoin>());
            }
        }
        else
        {
            if (this.onPostBuy != null)
            {
                this.onPostBuy(result.IsSuccess, default(PurchaseCoin));
            }
        }
    }
}
