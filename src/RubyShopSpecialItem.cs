/*
 * Fills a ruby shop package card from a JewelPackageProduct: the item slots, the price, and a
 * title and image picked by product id. On the first call it caches the slot objects found under
 * two layouts, an upper nested grid of up to maxCount slots and a lower UIGrid. Packages of four
 * items or fewer use the lower row, and larger ones use the upper grid, whose spacing and scale
 * depend on whether all nine slots are filled. The price text comes from the passed
 * PurchaseItemInfo.
 */
using UnityEngine;
using System;
using DorroRa;
using DorroRa.Scene;
using DorroRa.Data;
using Momo.UnityMacro;
using Momo;

public class RubyShopSpecialItem : MonoBehaviour
{
    [SerializeField]
    private Transform itemParent_up;
    [SerializeField]
    private UIGrid itemParent_down;
    
    /// <summary>
    /// Built lazily on the first UpdateData and reused afterwards, so the child hierarchy is walked
    /// only once.
    /// </summary>
    private ItemObjects[] itemList_up;
    private ItemObjects[] itemList_down;
    private string productId = string.Empty;
    /// <summary>
    /// Number of slots the upper layout holds; a package with exactly this many items switches the
    /// upper grid to its compact spacing.
    /// </summary>
    private const int maxCount = 9;

    [SerializeField]
    private UIGrid itemList_up_Grid;
    [SerializeField]
    private UILabel packageTitle;
    [SerializeField]
    private UILabel lbCurrCost;

    [SerializeField]
    private UISprite packageImage;

    private HSPController.PurchaseItemInfo purchaseItemInfo;

    public void UpdateData(JewelPackageProduct jewelInfo, HSPController.PurchaseItemInfo purchaseItemInfo)
    {
        
        if (itemList_up == null)
        {
            // Walks all grandchildren of itemParent_up, so i numbers the slots in
            // child-then-grandchild order.
            int i = 0;
            itemList_up = new ItemObjects[maxCount];
            for (int k = 0; k < itemParent_up.childCount; k++)
            {
                Transform children = itemParent_up.GetChild(k);

                for(int m = 0; m < children.childCount; m++)
                {
                    Transform rect = children.GetChild(m);

                    if (null != rect)
                    {
                        var itemObjects = new ItemObjects();
                        itemObjects.RootObject = rect.gameObject;
                        // Each slot is expected to have an Item child with a UITexture; Base and
                        // Center are optional, and their Count labels are looked up only when they
                        // are present.
                        itemObjects.ItemIcon = rect.Find("Item").GetComponent<UITexture>();
                        itemObjects.RootBase = rect.Find("Base");

                        if(null != itemObjects.RootBase)
                        {
                            itemObjects.CountText = itemObjects.RootBase.transform.Find("Count").GetComponent<UILabel>();
                        }

                        itemObjects.RootCenter = rect.Find("Center");

                        if (null != itemObjects.RootCenter)
                        {
                            itemObjects.CountTextCenter = itemObjects.RootCenter.transform.Find("Count").GetComponent<UILabel>();
                        }

                        itemList_up[i] = itemObjects;
                        i++;
                    }
                }
            }
        }

        if (itemList_down == null)
        {
            // Sized to the lower grid's direct children, one slot each.
            itemList_down = new ItemObjects[itemParent_down.transform.childCount];
            for (int i = 0; i < itemParent_down.transform.childCount; i++)
            {
                Transform rect = itemParent_down.GetChild(i);

                if (null != rect)
                {
                    var itemObjects = new ItemObjects();
                    itemObjects.RootObject = rect.gameObject;
                    itemObjects.ItemIcon = rect.Find("Item").GetComponent<UITexture>();
                    itemObjects.RootBase = rect.Find("Base");

                    if (null != itemObjects.RootBase)
                    {
                        itemObjects.CountText = itemObjects.RootBase.transform.Find("Count").GetComponent<UILabel>();
                    }

                    itemList_down[i] = itemObjects;
                }

            }
        }

        productId = jewelInfo.productId;
        this.purchaseItemInfo = purchaseItemInfo;

        // Item 갯수가 4개면 아래. 아니면 위열
        if (jewelInfo.productItemList.Count <= 4)
        {
            itemParent_up.gameObject.SetActive(false);
            itemParent_down.gameObject.SetActive(true);

            int k = 0;
            // Here k always equals i, so slot i shows item i and slots past the item count are
            // hidden. For 3 items, slots 0 to 2 are filled and the rest are switched off.
            for (int i = 0; i < itemList_down.Length; i++)
            {
                if (k < jewelInfo.productItemList.Count)
                {
                    itemList_down[i].RootObject.SetActive(true);
                    itemList_down[i].RootBase.gameObject.SetActive(true);

                    // The texture path is ItemPath plus the sprite name for the item id; a missing
                    // texture leaves the slot's previous icon in place.
                    Texture2D itemTexture = Resources.Load<Texture2D>(Momo.ConstantValues.Path.ItemPath + SpriteNames.Item.Get(jewelInfo.productItemList[k].itemId));

                    if (null != itemTexture)
                    {
                        itemList_down[i].ItemIcon.mainTexture = itemTexture;
                    }

                    itemList_down[i].CountText.text = jewelInfo.productItemList[k].itemCount.CommaString();
                }
                else
                {
                    itemList_down[i].RootObject.SetActive(false);
                }

                k += 1;
            }

            // Asks the grid to lay out its children again after the active slots changed.
            itemParent_down.repositionNow = true;
        }
        else
        {
            itemParent_up.gameObject.SetActive(true);
            itemParent_down.gameObject.SetActive(false);

            int k = 0;
            for(int i = 0; i < itemList_up.Length; i++)
            {
                // For 5 to 7 items, slot 1 is skipped without advancing k, and slot 0 shows its
                // count in the Center label instead of Base. With 5 items, item 0 goes to slot 0,
                // slot 1 is hidden, items 1 to 4 fill slots 2 to 5, and slots 6 to 8 are hidden.
                if(i == 1 && jewelInfo.productItemList.Count < 8) // Index 1은 3,4,5,6 에서 3,5,6이 결제 중앙정렬되는 케이스
                {
                    itemList_up[1].RootObject.SetActive(false);
                    itemList_up[0].RootBase.gameObject.SetActive(false);
                    itemList_up[0].RootCenter.gameObject.SetActive(true);
                }
                else
                {
                    if(k < jewelInfo.productItemList.Count)
                    {
                        itemList_up[i].RootObject.SetActive(true);
                        itemList_up[i].RootBase.gameObject.SetActive(true);

                        Texture2D itemTexture = Resources.Load<Texture2D>(Momo.ConstantValues.Path.ItemPath + SpriteNames.Item.Get(jewelInfo.productItemList[k].itemId));

                        if (null != itemTexture)
                        {
                            itemList_up[i].ItemIcon.mainTexture = itemTexture;
                        }

                        itemList_up[i].CountText.text = jewelInfo.productItemList[k].itemCount.CommaString();

                        // Keeps the Center label in step with the count but hidden; slot 0's
                        // Center is switched back on when slot 1 is skipped, which happens after
                        // this step.
                        if(null != itemList_up[i].RootCenter)
                        {
                            itemList_up[i].RootCenter.gameObject.SetActive(false);
                            itemList_up[i].CountTextCenter.text = jewelInfo.productItemList[k].itemCount.CommaString();
                        }
                    }
                    else
                    {
                        itemList_up[i].RootObject.SetActive(false);
                    }

                    k += 1;
                }
            }

            // A full nine-item package scales every slot to 0.8, shortens rows from 45 to 35, and
            // moves the grid slightly left.
            if(jewelInfo.productItemList.Count == maxCount)
            {
                itemList_up_Grid.transform.localPosition = new Vector3(-141f, -74.5f, 0f); ;
                itemList_up_Grid.cellHeight = 35.0f;
                itemList_up_Grid.repositionNow = true;

                for(int i =0; i < itemList_up.Length; i++)
                {
                    itemList_up[i].RootObject.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
                }
            }
            else
            {
                // Any other count restores full scale and the 45 row height, undoing an earlier
                // nine-item layout on a reused card.
                itemList_up_Grid.transform.localPosition = new Vector3(-132.6822f, -74.5f, 0f);;
                itemList_up_Grid.cellHeight = 45.0f;
                itemList_up_Grid.repositionNow = true;

                for(int i =0; i < itemList_up.Length; i++)
                {
                    itemList_up[i].RootObject.transform.localScale = Vector3.one;
                }
            }
        }

        lbCurrCost.text = this.purchaseItemInfo.PriceString;

        // Package 이미지 넣어줌
        int imageIndex = 0;

        // Maps the product id to an image index from 1 to 6, with the three prefixes of each pack
        // sharing one index. An unknown id logs an error and keeps index 0, which still drives the
        // title and sprite name below.
        switch (productId)
        {
            case "gg_10479_pack1":
            case "as_10479_pack1":
            case "fb_10479_pack1":
                imageIndex = 1;
            break;

            case "gg_10479_pack2":
            case "as_10479_pack2":
            case "fb_10479_pack2":
                imageIndex = 2;
                break;

            case "gg_10479_pack3":
            case "as_10479_pack3":
            case "fb_10479_pack3":
                imageIndex = 3;
                break;

            case "gg_10479_pack4":
            case "as_10479_pack4":
            case "fb_10479_pack4":
                imageIndex = 4;
                break;

            case "gg_10479_pack5":
            case "as_10479_pack5":
            case "fb_10479_pack5":
                imageIndex = 5;
                break;

            case "gg_10479_pack6":
            case "as_10479_pack6":
            case "fb_10479_pack6":
                imageIndex = 6;
                break;
            default:
                Logger.LogError("[RubyShopSpecialItem]Unable to find product ID " + productId);
                break;
        }

        // Title and sprite name both come from the same index; the sprite name is made by
        // formatting the index into RubyShopPackageImage.
        this.packageTitle.text = DorroRa.Name.RubyPackageName(imageIndex);
        this.packageImage.spriteName = string.Format(Momo.SpriteNames.Lobby.RubyShopPackageImage, imageIndex);
    }
    
    /// <summary>
    /// Cached references for one slot; RootBase and RootCenter may be null when the slot lacks
    /// those children.
    /// </summary>
    private class ItemObjects
    {
        public GameObject RootObject;
        public UITexture ItemIcon;
        public Transform RootBase;//base는 예약어로 해두 변수명
        public UILabel CountText;
        public Transform RootCenter;
        public UILabel CountTextCenter;
    }
}
