/*
 * A one-hit jewelry piece with no mission icon or sprite delegate. When the base reduces its
 * durability, it fades its sprite, clears the hold's fixture state, plays the stone break sound
 * and posts a jewelry-clear notification.
 */
using UnityEngine;
using Momo;
using static Momo.ConstantValues;


public class Jewelry : StageObjectAttachment_Fixture
{
    protected override void OnAwake()
    {
        MAX_DURABILITY = 1;
        this.missionIconName = string.Empty;
        this.onGetMainSpriteName = null;

        this.mainSpriteSortingOrder = ConstantValues.SpriteSortingOrder.Block.Stone;
    }

    // Private Methods

    protected override bool OnReduceDurability()
    {
        if(base.OnReduceDurability() == true)
        {
            this._mainSprite.FadeOut(0.25f);
            this._linkedBaseHold.RemoveFixtureState();
            AudioController.Play(AudioNames.InGame.BreakStone);
            // The object is removed and the in-progress flag cleared only when the break effect
            // completes, while the notification below goes out at once.
            this._linkedStageObject.CreateVertexColorAniEffect("BreakStone4"
                , Vector3.zero
                , () =>
            {
                this._paring = false;
                this._linkedStageObject.RemoveObject(PrefabNames.Jewelry);
            });
            // Call Remove Event
            NotiCenter.Instance.Notify(
                    NotiCenter.eNotification.OnJewelryClear,
                    this._linkedBaseHold.IDbyCoord
                );
            return true;
        }
        return false;
    }
}
