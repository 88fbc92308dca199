/*
 * Stone fixture with five durability that configures its base class in OnAwake; its Set, SetFlyTo
 * and shape overrides only defer to the base.
 */
using Momo;
using UnityEngine;

public class Stone : StageObjectAttachment_Fixture
{
    protected override void OnAwake()
    {
        base.OnAwake();

        MAX_DURABILITY = 5;
        missionIconName = SpriteNames.Block.GetStoneSpriteName(1);
        onGetMainSpriteName = SpriteNames.Block.GetStoneSpriteName;
        mainSpriteSortingOrder = ConstantValues.SpriteSortingOrder.Block.Stone;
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

    /// <summary>
    /// Acts only when the base reports a reduction. On reaching 0 the cell's fixture state is
    /// cleared at once, while hiding the sprite, the clear notification and removal of the object
    /// wait for the hit animation; _paring is cleared when that animation ends.
    /// </summary>
    protected override bool OnReduceDurability()
    {
        if (base.OnReduceDurability())
        {
            // Re-shown before the hit animation plays.
            _mainSprite.gameObject.SetActive(true);
            AudioController.Play(AudioNames.InGame.BreakStone);

            if (durability == 0)
            {
                _linkedBaseHold.RemoveFixtureState();
            }

            bodyAnimator.StopAndPlay(PrefabNames.InGame.Block_Stone
            , () =>
            {
                if (_linkedBaseHold != null)
                {
                    _linkedBaseHold.PlayMomoEffect(Momo.PrefabNames.Effect.eff_block_stone);
                }
                
                _paring = false;

                if (durability == 0)
                {
                    _mainSprite.gameObject.SetActive(false);

                    if (_linkedBaseHold != null)
                    {
                        Momo.NotiCenter.Instance.Notify(Momo.NotiCenter.eNotification.OnStoneClear, _linkedBaseHold.IDbyCoord);
                        _linkedBaseHold.RemoveObject(PrefabNames.Stone);
                    }
                }
            }
            );

            return true;
        }

        return false;
    }
}
