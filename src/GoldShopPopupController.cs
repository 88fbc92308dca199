/*
 * Fills a gold shop popup from a CoinShop result. Bind hides every cached row, then walks the
 * package products and then the coin products. It takes reusable prefab instances from six
 * per-size caches, fills them, parents them under one table and repositions it. GoodsImages maps
 * product ids to an image, a coin row size and an expanded-only flag, and ExpandGoods sets that
 * flag and rebinds the stored shop. Buy buttons on all instances are locked together, then
 * unlocked by the completion callbacks handed to each item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorroRa.Service.Contents;
using DorroRa.UI;
using UnityEngine;

public class GoldShopPopupController : PopupController
{
    [SerializeField] private UITable table;

    [SerializeField] private CoinItemPrefabCache coinItemSmallSrc;
    [SerializeField] private CoinItemPrefabCache coinItemMediumSrc;
    [SerializeField] private CoinItemPrefabCache coinItemLargeSrc;
    [SerializeField] private PackageItemPrefabCache packageItemSmallSrc;
    [SerializeField] private PackageItemPrefabCache packageItemMediumSrc;
    [SerializeField] private PackageItemPrefabCache packageItemLargeSrc;
    [SerializeField] private GameObject expandButton;
    [SerializeField] private UIScrollView productScrollView;
    [SerializeField] private MPUIButton closeButton;

    private CoinShop shopInfo;

    public enum ShopItemUISize
    {
        Small, Medium, Large
    }

    [Serializable]
    public struct GoodsImage
    {
        public string ProductId;
        public string ImageName;
        public ShopItemUISize UISize;
        public bool ShowOnlyExpanded;
    }

    [Serializable]
    private class PrefabCache<T> where T : UnityEngine.Object
    {
        [SerializeField] private T prefab = null;
        private List<T> instances = new List<T>();

        /// <summary>
        /// Creates instances under parent until index exists, running onInit on each new one, so
        /// index 3 on an empty cache makes four; an existing instance is returned as it is, in
        /// whatever state an earlier Bind left it.
        /// </summary>
        public T Get(int index, Transform parent, Action<T> onInit = null)
        {
            while (instances.Count <= index)
            {
                T instance =  UnityEngine.Object.Instantiate(prefab, parent);
                instances.Add(instance);
                if (onInit != null)
                {
                    onInit(instance);
                }
            }

            return instances[index];
        }

        public IEnumerable<T> Instances { get { return instances; } }
    }

    [Serializable]
    private class CoinItemPrefabCache : PrefabCache<GoldShopHorItems> {}

    [Serializable]
    private class PackageItemPrefabCache : PrefabCache<GoldShopPackageItem> {}

    /// <summary>
    /// Looked up by ProductId with FirstOrDefault; a product with no entry gets the default struct:
    /// null image name, Small size, not expanded-only.
    /// </summary>
    [SerializeField] public List<GoodsImage> GoodsImages = new List<GoodsImage>();

    public bool IsExpandGoods { get; set; } = false;

    public override void _Start()
    {
        closeButton.Initialized(OnClosePopup);
        base._Start();
    }

    private void OnEnable()
    {
        // Each time the popup is enabled, the product list scrolls back to its start.
        productScrollView.ResetPosition();
    }

    private void OnDestroy()
    {
        // Drops the close handler wired in _Start.
        closeButton.onPress.Clear();
    }

    /// <summary>
    /// Maps a package product id to its row; it is rebuilt by each Bind and read by purchase
    /// callbacks, and coin products are never added.
    /// </summary>
    private Dictionary<string, GameObject> items = new Dictionary<string, GameObject>();
    /// <summary>
    /// Hides every instance ever created in all six caches, so rows from an earlier Bind stay
    /// hidden unless reused; coin rows also get DisableAll.
    /// </summary>
    private void deactivateAll()
    {
        foreach (var item in coinItemSmallSrc.Instances)
        {
            item.DisableAll();
            item.gameObject.SetActive(false);
        }
        foreach (var item in coinItemMediumSrc.Instances)
        {
            item.DisableAll();
            item.gameObject.SetActive(false);
        }
        foreach (var item in coinItemLargeSrc.Instances)
        {
            item.DisableAll();
            item.gameObject.SetActive(false);
        }
        foreach (var item in packageItemSmallSrc.Instances)
        {
            item.gameObject.SetActive(false);
        }
        foreach (var item in packageItemMediumSrc.Instances)
        {
            item.gameObject.SetActive(false);
        }
        foreach (var item in packageItemLargeSrc.Instances)
        {
            item.gameObject.SetActive(false);
        }
    }

    public async void Bind(CoinShop shopInfoSrc)
    {
        items.Clear();
        shopInfo = shopInfoSrc;
        // The expand button shows only while expanded-only packages are being skipped.
        expandButton.SetActive(!IsExpandGoods);
        deactivateAll();
        
        var pos = 0;
        int smallPos = 0, mediumPos = 0, largePos = 0;
        var packageList = this.shopInfo.ResultData.PackageProduct;
        for (var i = 0; i < packageList.Count; i += 1)
        {
            var foundInfo = GoodsImages.FirstOrDefault(img => string.Equals(img.ProductId, packageList[i].ProductId));
            if (!IsExpandGoods && foundInfo.ShowOnlyExpanded)
            {
                continue;
            }
            if (!packageList[i].View)
            {
                continue;
            }
            GoldShopPackageItem item = null;
            // Size comes from half the package's item count, rounded down: 0 to 5 items give
            // Small, 6 or 7 give Medium (7 / 2 = 3), 8 or more give Large. Each size keeps its own
            // counter, so instances are reused in order.
            var p = packageList[i].PackageItemList.Count / 2;
            if (p <= 2)
            {
                item = packageItemSmallSrc.Get(smallPos++, table.transform);
            }
            else if (p <= 3)
            {
                item = packageItemMediumSrc.Get(mediumPos++, table.transform);
            }
            else
            {
                item = packageItemLargeSrc.Get(largePos++, table.transform);
            }
            // On success each bought package found in items stays shown only if CanBuyMore; then,
            // success or not, the table closes gaps and all buy buttons unlock.
            item.UpdateData(packageList[i], foundInfo.ImageName, DisableAllButtons, (isSuccess, purchaseResult) =>
            {
                if (isSuccess)
                {
                    foreach (var purchase in purchaseResult.PurchasedProducts)
                    {
                        if (items.ContainsKey(purchase.ProductId))
                        {
                            items[purchase.ProductId].SetActive(purchase.CanBuyMore);
                        }
                    }
                }
                table.Reposition();
                EnableAllButtons();
            }, OnClosePopup);
            item.gameObject.SetActive(true);
            item.gameObject.name = string.Format("0_Package_{0}", packageList[i].ProductId);
            pos += 1;
            // Add throws if two shown packages share a ProductId.
            items.Add(packageList[i].ProductId, item.gameObject);
        }

        // pos is shared by the three coin sizes, so when it is 2 and a Medium product comes, the
        // Medium cache is asked for index 2 and creates any lower instances, which stay hidden.
        pos = 0;
        var goodsList = this.shopInfo.ResultData.CoinProduct;
        for (var i = 0; i < goodsList.Count; i += 1)
        {
            var foundInfo = GoodsImages.FirstOrDefault(img => string.Equals(img.ProductId, goodsList[i].ProductId));
            GoldShopHorItems item = null;
            while (true)
            {
                switch (foundInfo.UISize)
                {
                    case ShopItemUISize.Small:
                        item = coinItemSmallSrc.Get(pos, table.transform, delegate(GoldShopHorItems t) { t.DisableAll(); });
                        break;
                    case ShopItemUISize.Medium:
                        item = coinItemMediumSrc.Get(pos, table.transform, delegate(GoldShopHorItems t) { t.DisableAll(); });
                        break;
                    case ShopItemUISize.Large:
                        item = coinItemLargeSrc.Get(pos, table.transform, delegate(GoldShopHorItems t) { t.DisableAll(); });
                        break;
                }
                // SetItem returning false moves on to the next instance; on true pos is kept, so
                // the next product tries the same position first.
                if (item.SetItem(goodsList[i], foundInfo.ImageName, DisableAllButtons, (_, __)=>
                {
                   this.EnableAllButtons();
                }, OnClosePopup))
                {
                    break;
                }
                ++pos;
            }
            item.gameObject.SetActive(true);
            // The 0_ and 1_ prefixes order package rows before coin rows when names are compared.
            item.gameObject.name = string.Format("1_Coin_{0}", goodsList[i].ProductId);
        }

        table.Reposition();
    }

    /// <summary>
    /// Needs a prior Bind, since it rebinds the shop that Bind stored.
    /// </summary>
    public void ExpandGoods()
    {
        IsExpandGoods = true;
        Bind(this.shopInfo);
    }

    /// <summary>
    /// Yields single shop items: the Items of every coin row plus every package row itself, hidden
    /// instances included.
    /// </summary>
    IEnumerable<GoldShopItem> AllShopItems {
        get {
            foreach (var item in coinItemSmallSrc.Instances.SelectMany(i => i.Items)) {
                yield return item;
            }
            foreach (var item in coinItemMediumSrc.Instances.SelectMany(i => i.Items)) {
                yield return item;
            }
            foreach (var item in coinItemLargeSrc.Instances.SelectMany(i => i.Items)) {
                yield return item;
            }
            foreach (var item in packageItemSmallSrc.Instances) {
                yield return item;
            }
            foreach (var item in packageItemMediumSrc.Instances) {
                yield return item;
            }
            foreach (var item in packageItemLargeSrc.Instances) {
                yield return item;
            }
        }
    }

    /// <summary>
    /// Handed to every item in Bind together with a callback that calls EnableAllButtons, so all
    /// buy buttons lock and unlock together.
    /// </summary>
    void DisableAllButtons() {
        foreach (var item in AllShopItems) {
            item.EnableBuyButton(false);
        }
    }

    void EnableAllButtons() {
        foreach (var item in AllShopItems) {
            item.EnableBuyButton(true);
        }
    }
}
