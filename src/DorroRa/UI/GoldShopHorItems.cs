/*
 * Manages a fixed row of serialized GoldShopItem slots laid out by a UIGrid. DisableAll empties
 * the row, then each SetItem call fills and shows the next hidden slot, so the row holds at most
 * items.Length products at a time.
 */
using System.Collections.Generic;
using DorroRa.Service.Contents;

namespace DorroRa.UI {
public class GoldShopHorItems : UnityEngine.MonoBehaviour
{
    [UnityEngine.SerializeField]
    private GoldShopItem[] items;

    [UnityEngine.SerializeField]
    private UIGrid grid;

    public IEnumerable<GoldShopItem> Items
    {
        get
        {
            return items;
        }
    }

    public void DisableAll()
    {
        foreach (var item in items)
        {
            item.gameObject.SetActive(false);
        }
        grid.Reposition();
    }

    public bool SetItem(
        CoinShopProduct goodsInfo,
        string imageName,
        System.Action preBuy,
        System.Action<bool, PurchaseCoin> postBuy,
        System.Action closedPopup)
    {
        bool bFound = false;

        // Fills the first inactive slot and passes -1 as the product sequence. If every slot is
        // already active, nothing changes and false is returned, though the grid is still
        // repositioned.
        foreach (var item in items)
        {
            if (!item.gameObject.activeSelf)
            {
                item.UpdateData(goodsInfo, -1, imageName, preBuy, postBuy, closedPopup);
                item.gameObject.SetActive(true);
                bFound = true;
                break;
            }
        }
        grid.Reposition();
        return bFound;
    }
}
}
