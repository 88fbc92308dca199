/*
 * Keeps a volcano's two sprites layered, with the effect sprite at the Volcano order and the main
 * sprite one below it. Awake and Init both reset to these orders. AddDrawingOrder shifts both
 * sprites by an offset.
 */
using UnityEngine;

public class Block_Volcano : MonoBehaviour
{
    public tk2dSprite mainSprite;
    public tk2dSprite effectSprite;

    public void Awake()
    {
        RevertSpriteSortingOrders();
    }

    public void Init()
    {
        RevertSpriteSortingOrders();
    }

    public void AddDrawingOrder(int order)
    {
        if (mainSprite != null)
        {
            // The offset adds to the current order, so calls stack until the orders are reverted.
            mainSprite.SortingOrder = mainSprite.SortingOrder + order;
        }

        if (effectSprite != null)
        {
            effectSprite.SortingOrder = effectSprite.SortingOrder + order;
        }
    }

    public void RevertSpriteSortingOrders()
    {
        if (mainSprite != null)
        {
            // One below the effect sprite, so the effect always draws on top, for example Volcano
            // 50 gives 49 and 50.
            mainSprite.SortingOrder = Momo.ConstantValues.SpriteSortingOrder.Block.Volcano - 1;
        }

        if (effectSprite != null)
        {
            effectSprite.SortingOrder = Momo.ConstantValues.SpriteSortingOrder.Block.Volcano;
        }
    }
}
