/*
 * Fills one row of the ruby shop list. UpdateData sets the ruby sprite by position, the count with
 * an optional bonus breakdown, the popularity and value badges, and the price text. It then wires
 * the buy button to OnBuyBtn. SetBonus and SetSale move the count and cost labels between fixed
 * local positions, depending on whether a second line is shown.
 */
using UnityEngine;
using DorroRa.Data;
using Momo;
using I2.Loc;

public partial class RubyShopItem : MonoBehaviour
{
    [SerializeField]
    UISprite spRuby = null;
    [SerializeField]
    GameObject saleIcon = null;
    [SerializeField]
    UILabel lbPrevCost = null;
    [SerializeField]
    UILabel lbCurrCost = null;
    [SerializeField]
    GameObject bonusIcon = null;
    [SerializeField]
    UILabel lbBounsRate = null;
    [SerializeField]
    UILabel lbBonusCount = null;
    [SerializeField]
    UILabel lbCurrCount = null;
    [SerializeField]
    GameObject mostPopular = null;
    [SerializeField]
    GameObject mostValue = null;
    [SerializeField]
    MPUIButton buyButton = null;

    /// <summary>
    /// Both are stored by UpdateData on each refresh.
    /// </summary>
    string productId = string.Empty;
    HSPController.PurchaseItemInfo purchaseItemInfo = null;

    /// <summary>
    /// The current cost label sits at y -6 when the struck-out original cost is shown and at y 4
    /// otherwise.
    /// </summary>
    Vector3 saleCostLabelLocalCoord = new Vector3(0, -6f, 0);
    Vector3 costLabelLocalCoord = new Vector3(0, 4f, 0);

    /// <summary>
    /// The count label sits at y -30 when the bonus breakdown line is visible and at y -42
    /// otherwise.
    /// </summary>
    Vector3 bonusCountLabelLocalCoord = new Vector3(-111f, -30f, 0);
    Vector3 countLabelLocalCoord = new Vector3(-111f, -42f, 0);

    /// <summary>
    /// 아이템 정보 갱신
    /// </summary>
    public void UpdateData(JewelProduct jewelInfo, int index , HSPController.PurchaseItemInfo purchaseItemInfo)
    {
        productId = jewelInfo.productId;
        this.purchaseItemInfo = purchaseItemInfo;
        spRuby.spriteName = SpriteNames.Item.Ruby(index);
        spRuby.MakePixelPerfect();
        if(jewelInfo.onJewelPlusEvent)
        {
            // With jewelCount 120 and orgJewelCount 100, the bonus is 20, shown in two colours as
            // "100+20", with the rate label reading "BONUS" and the percent value.
            SetBonus(
                true, 
                currCount:jewelInfo.jewelCount, 
                prevCount:jewelInfo.orgJewelCount, 
                bonusCount:jewelInfo.jewelCount - jewelInfo.orgJewelCount, 
                bonusRate: jewelInfo.bonusRate
            );
        }
        else
        {
            SetBonus(false, jewelInfo.jewelCount);
        }

        SetMostPopular(jewelInfo.isMostPopular);
        SetMostValue(jewelInfo.isBestValue);

        // The sale state is always off here; the store price string is used when price info
        // exists, otherwise the product id text is displayed instead.
        SetSale(false, this.purchaseItemInfo != null ? this.purchaseItemInfo.PriceString : productId);
        buyButton.Initialized (OnBuyBtn);

    }

    /// <summary>
    /// 세일 상태 설정
    /// isSale - 세일 상태 여부
    /// currCost - 현재 보석(금액), 단위 포함
    /// prevCost - 세일 중일때 원가
    /// </summary>
    void SetSale(bool isSale, string currCost, string prevCost = "")
    {
        saleIcon.SetActive(isSale);
        lbCurrCost.text = currCost;
        if(isSale)
        {
            lbPrevCost.gameObject.SetActive(true);
            lbPrevCost.text = prevCost.ToString();

            lbCurrCost.transform.localPosition = saleCostLabelLocalCoord;
        }
        else
        {
            lbPrevCost.gameObject.SetActive(false);

            lbCurrCost.transform.localPosition = costLabelLocalCoord;
        }
    }

    /// <summary>
    /// 보너스 상태 설정
    /// isBonus - 보너스 노출 여부
    /// currCount - 현재 갯수
    /// prevCount - 보너스 추가 전 원본 갯수
    /// bonusCount - 보너스 갯수
    /// bonusRate - 보너스 비율
    /// </summary>
    void SetBonus(bool isBonus, int currCount, int prevCount = 0, int bonusCount = 0, int bonusRate = 0)
    {
        bonusIcon.SetActive(isBonus);
        lbCurrCount.text = currCount.CommaString();
        if (isBonus)
        {
            lbBonusCount.gameObject.SetActive(true);
            // The color tags give the original count and the added bonus different colours within
            // one label.
            lbBonusCount.text = $"[CD7627]{prevCount.CommaString()}[0EB951]+{bonusCount.CommaString()}";
            lbBounsRate.text = "BONUS\n" + bonusRate.ToString() + "%";

            lbCurrCount.transform.localPosition = bonusCountLabelLocalCoord;
        }
        else
        {
            lbBonusCount.gameObject.SetActive(false);

            lbCurrCount.transform.localPosition = countLabelLocalCoord;
        }
    }

    /// <summary>
    /// 인기 상품 세팅
    /// </summary>
    /// <param name="isMostPopular"></param>
    void SetMostPopular(bool isMostPopular)
    {
        mostPopular.SetActive(isMostPopular);
    }

    /// <summary>
    /// 가성비 상품 세팅
    /// </summary>
    /// <param name="isMostValue"></param>
    void SetMostValue(bool isMostValue)
    {
        mostValue.SetActive(isMostValue);
    }
}
