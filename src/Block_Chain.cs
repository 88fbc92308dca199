/*
 * A chain fixture with three durability. Each successful durability reduction plays a break sound,
 * shows the main sprite and plays the Block_Chain animation. When the animation ends it plays the
 * chain effect and clears _paring. If durability has reached zero, it also removes the fixture
 * state, sends OnChainClear with the hold's coordinate ID and destroys the chain.
 */
using static Momo.ConstantValues;
using UnityEngine;

public class Block_Chain : StageObjectAttachment_Fixture
{
    protected override void OnAwake()
    {
        base.OnAwake();

        // Set after base.OnAwake, so this value is in place before the icon name is built from it.
        MAX_DURABILITY = 3;

        missionIconName = Momo.SpriteNames.Block.GetChainSpriteName(MAX_DURABILITY);

        onGetMainSpriteName = Momo.SpriteNames.Block.GetChainSpriteName;

        mainSpriteSortingOrder = Momo.ConstantValues.SpriteSortingOrder.Block.Block_Chain;
    }

    /// <summary>
    /// Overridden with no body, so a neighbouring burst does nothing to this block at this level.
    /// </summary>
    public override void OnNeighborBlockBurst()
    {
    }

    protected override bool OnReduceDurability()
    {
        if (base.OnReduceDurability())
        {
            AudioController.Play(AudioNames.InGame.BreakShield);
            _mainSprite.gameObject.SetActive(true);

            bodyAnimator.StopAndPlay("Block_Chain", () =>
            {
                if (_linkedBaseHold != null)
                    _linkedBaseHold.PlayMomoEffect(Momo.PrefabNames.Effect.eff_block_chain, null);

                _paring = false;

                // The zero check runs only after the animation finishes, so the hold keeps its
                // fixture state while the break animation plays.
                if (durability == 0 && _linkedBaseHold != null)
                {
                    _linkedBaseHold.RemoveFixtureState();

                    Momo.NotiCenter.Instance.Notify(Momo.NotiCenter.eNotification.OnChainClear, _linkedBaseHold.IDbyCoord);

                    _linkedBaseHold.DestroyChain();
                }
            });

            return true;
        }

        return false;
    }
}
