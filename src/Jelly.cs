/*
 * A jelly attachment with a durability of two. Each successful durability reduction from the base
 * fixture plays the jelly removal sound. If a hold is linked, it also plays the jelly effect there
 * and posts a jelly-clear notification with the hold's coordinate ID. After a Time.deltaTime wait,
 * a coroutine clears the in-progress flag and removes the jelly once durability is zero.
 */
using UnityEngine;
using Momo;
using static Momo.ConstantValues;



public class Jelly : StageObjectAttachment_Fixture
{
    protected override void OnAwake()
    {
        MAX_DURABILITY = 2;
        this.missionIconName = SpriteNames.Block.GetJellySpriteName(1);
        // The main sprite delegate is the same name function that gave the mission icon its step-1
        // name.
        this.onGetMainSpriteName = SpriteNames.Block.GetJellySpriteName;

        this.mainSpriteSortingOrder = ConstantValues.SpriteSortingOrder.Block.Jelly;
    }

    // Message Regist

    public override void OnNeighborBlockBurst()
    {
        // Empty Code
    }

    public override void SetFlyTo()
    {
        base.SetFlyTo();
    }

    public override void Set()
    {
        base.Set();
    }

    protected override void OnChangeShapeByCurrentDurability()
    {
        base.OnChangeShapeByCurrentDurability();
    }

    // Private Methods

    protected override bool OnReduceDurability()
    {
        if(base.OnReduceDurability() == true)
        {
            AudioController.Play(AudioNames.InGame.RemoveJelly);
            // Null Check
            if(null != this._linkedBaseHold)
            {
                this._linkedBaseHold.PlayMomoEffect(PrefabNames.Effect.eff_block_jelly);
                NotiCenter.Instance.Notify(
                    NotiCenter.eNotification.OnJellyClear,
                    this._linkedBaseHold.IDbyCoord
                );
                // The callback checks durability and the hold link again because either may change
                // during the wait, so a first hit (durability 2 to 1) only clears the flag.
                StartCoroutine(this.WaitForTime(Time.deltaTime, () =>
                {
                    this._paring = false;
                    // Check Durability == 0
                    if(0 == this.durability && null != this._linkedBaseHold)
                    {
                        this._linkedBaseHold.RemoveObject(PrefabNames.Jelly);
                    }
                }));
                
                
            }
            return true;
        }
        return false;
    }
}
