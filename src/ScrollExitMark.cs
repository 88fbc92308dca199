/*
 * Keeps its one sprite at the Block_Hole sorting order, set on Awake and whenever reverted.
 */
using static Momo.ConstantValues;
using UnityEngine;

public class ScrollExitMark : MonoBehaviour
{
    public tk2dSprite _mainSprite;

    private void Awake()
    {
        RevertSpriteSortingOrders();
    }

    public void RevertSpriteSortingOrders()
    {
        _mainSprite.SortingOrder = SpriteSortingOrder.Block.Block_Hole;
    }
}
