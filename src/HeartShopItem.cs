/*
 * Heart shop entry that shows a heart bundle's count and coin cost and buys it with a BuyItem
 * request. UpdateData fills the labels from goods info and enables buying only when the player
 * holds no hearts. OnBuyBtn either sends the request or, when the payment item is short, opens a
 * system popup leading to the coin shop. A successful buy plays an effect and a five-step count
 * animation, then re-checks the button and closes the heart shop popup if it is open. The buying
 * flag blocks a second request meanwhile.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using DorroRa;
using DorroRa.Service;
using DorroRa.Service.Contents;
using DorroRa.Data;

public class HeartShopItem : MonoBehaviour
{
    [SerializeField] private UILabel lbCount;  
    [SerializeField] private UILabel lbPrevCost;
    [SerializeField] private UILabel lbCurrCost;
    [SerializeField] private MPUIButton buyButton;
    [SerializeField] private UISprite buyButtonSprite;
    [SerializeField] private UISprite coinSprite;
    
    [Header("구매 연출")]
    [SerializeField] private Animation heartIconAnimation;
    [SerializeField] private MomoEffect_ParticleSystem effectPrefab;

    /// <summary>
    /// The current cost label sits lower (y -6 instead of 4) when the old price is shown too.
    /// </summary>
    private Vector3 saleCostLabelLocalCoord = new Vector3(30f, -6f, 0f);
    private Vector3 costLabelLocalCoord = new Vector3(30f, 4f, 0f);

    // shop item goods info
    GoodsPayment _payment;
    int _goodsId;

    bool buying;




    /// <summary>
    /// Returns false, leaving the labels untouched, when there is no payment or the heart entry's
    /// count is 0; otherwise only the first payment is used.
    /// </summary>
    public bool UpdateData(ShopGoodsInfo goodsInfo)
    {
        if (goodsInfo.payments.Count == 0)
            return false;

        // 판매 대상이 맞는지 확인
        var item = goodsInfo.items.FirstOrDefault(i => i.Id == ItemId.Heart);
        if (item.Count == 0)
        {
            return false;
        }

        // data reset
        _goodsId = goodsInfo.goodsId;
        _payment = goodsInfo.payments[0];

        // 가격 정보 업데이트
        lbCount.text = string.Format("[i]x{0}", item.Count.CommaString());
        lbCurrCost.text = _payment.Count.CommaString();

        if (_payment.IsDiscounted)
        {
            lbPrevCost.gameObject.SetActive(true);
            lbPrevCost.text = _payment.OriginalCount.ToString();
            lbCurrCost.transform.localPosition = saleCostLabelLocalCoord;
        }
        else
        {
            lbPrevCost.gameObject.SetActive(false);
            lbCurrCost.transform.localPosition = costLabelLocalCoord;
        }

        // Buying is offered only when the inventory holds zero hearts.
        setButtonEnabled(GameService.Inventory[ItemId.Heart].Count == 0);
        buying = false;
        return true;
    }

    /// <summary>
    /// The disabled state dims the prices, swaps to the _dis sprites and clears the press handlers
    /// so taps do nothing; the enabled state restores them and hooks OnBuyBtn.
    /// </summary>
    private void setButtonEnabled(bool enabled)
    {
        if(enabled)
        {
            lbPrevCost.alpha = 1f;
            lbCurrCost.alpha = 1f;
            coinSprite.spriteName = "Lobby_menu_gold";
            coinSprite.MakePixelPerfect();
            buyButtonSprite.spriteName = "btn_popup_green_m";
            buyButton.tweenTarget = null;
            buyButton.isEnabled = true;
            buyButton.Initialized(OnBuyBtn);
        }
        else
        {
            lbPrevCost.alpha = 0.5f;
            lbCurrCost.alpha = 0.5f;
            coinSprite.spriteName = "Lobby_menu_gold_dis";
            coinSprite.MakePixelPerfect();
            buyButtonSprite.spriteName = "btn_popup_green_m_dis";
            buyButton.tweenTarget = null;
            buyButton.isEnabled = false;
            buyButton.onPress.Clear();
        }
    }

    public async void OnBuyBtn()
    {
        if (buying)
            return;

        // 필요한 재화가 충분하다면
        if (GameService.Inventory[_payment.Id].Count >= _payment.Count)
        {
            var requestData = new BuyItem
            {
                GoodsId = _goodsId,
                PayItemId = _payment.Id,
                LogType = STAR_LogType.LOG_ITEM_INC_BUY_HEART,
                PayItemLogType = STAR_LogType.LOG_ITEM_DEC_BUY_HEART,
                StageNo = Singleton<UserManager>.Instance.userData.CurrentStageNo,
            };

            // The flag and the disabled button are set before awaiting, so no second request can
            // start meanwhile.
            buying = true;
            setButtonEnabled(!buying);
            var result = await GameService.Instance.Request<BuyItem>("BuyItem", requestData);
            if (result.IsSuccess)
            {
                AudioController.Play(AudioNames.Popup.Buy_Success);
                StartBuyAnimation(() =>
                {
                    buying = false;
                    setButtonEnabled(GameService.Inventory[ItemId.Heart].Count == 0);
                    if (PopupManager.Instance.IsOpenedPopup(nameof(HeartShopPopupController)))
                    {
                        PopupManager.Instance.CloseCurrentPopup();
                    }
                });
            }
            else
            {
                // On failure buying stays true and the button stays disabled until UpdateData runs
                // again.
                Logger.LogWarning("[HeartShopItem] Failed to purchase heart...");
            }

            return;
        }

        // 재화가 부족하다면 2차 유도팝업
        PopupManager.Instance.OpenSystemPopup(Momo.Localization.Get("popup_shop_coin_notenough"), () => 
        {
            // The confirm callback opens the coin shop only if the common scene controller exists.
            if (null != DorroRa.Scene.SceneController.Common)
            {
                DorroRa.Scene.SceneController.Common.OpenCoinShop();
            }
        });
    }

    /// <summary>
    /// Spawns the effect as a child of the coin sprite with a reset local transform, then runs the
    /// count coroutine, which later calls onFinished.
    /// </summary>
    void StartBuyAnimation(System.Action onFinished)
    {
        currCount = 0;

        var effect = Instantiate(effectPrefab, coinSprite.transform);
        effect.transform.localPosition = Vector3.zero;
        effect.transform.localScale = Vector3.one;
        effect.transform.localRotation = Quaternion.identity;

        effect.Play(null);

        StartCoroutine(OnStartBuyAnimation(onFinished));
    }

    int currCount;
    IEnumerator OnStartBuyAnimation(System.Action onFinished)
    {
        // Runs five rounds showing x1 to x5; without a heart_buy clip no round waits, so all five
        // finish in the same frame and onFinished runs at once.
        while(currCount < 5)
        {
            currCount++;

            heartIconAnimation.Play("heart_buy");
            var clip = heartIconAnimation.GetClip("heart_buy");
            lbCount.text = string.Format("[i]x{0}", currCount);
            if (clip != null)
            {
                yield return new WaitForSeconds(clip.length);
            }
        }

        if (onFinished != null)
            onFinished();
    }
}
