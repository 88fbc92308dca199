/*
 * Forwards an animation event on a block to the linked jewel's UFO category handler, when one is
 * set.
 */
using UnityEngine;

public class JewelAnimationEvent : MonoBehaviour {

    public Jewel linkedJewel;


	public JewelAnimationEvent() {}
    public void OnBlockCategoryChanged()
    {
        if (linkedJewel != null){
            linkedJewel.BlockUFO_CategoryChanged();

        }

    }
}
