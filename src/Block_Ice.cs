/*
 * An ice fixture with four durability. Each successful durability reduction plays a break sound
 * and the ice effect at once. After 0.25 seconds it clears _paring. If durability has reached zero
 * by then, it also removes the fixture state, sends OnIceClear with the hold's coordinate ID and
 * destroys the block.
 */
using static Momo.ConstantValues;
using UnityEngine;

public class Block_Ice : StageObjectAttachment_Fixture
{
    protected override void OnAwake()
    {
        base.OnAwake();

        MAX_DURABILITY = 4;

        missionIconName = Momo.SpriteNames.Block.GetIceSpriteName(MAX_DURABILITY);

        onGetMainSpriteName = Momo.SpriteNames.Block.GetIceSpriteName;

        mainSpriteSortingOrder = Momo.ConstantValues.SpriteSortingOrder.Block.Block_Ice;
    }

    protected override bool OnReduceDurability()
    {
        if (base.OnReduceDurability())
        {
            AudioController.Play(AudioNames.InGame.BreakShield);

            if (_linkedBaseHold != null)
                _linkedBaseHold.PlayMomoEffect(Momo.PrefabNames.Effect.eff_block_ice, null);

            // The delay holds _paring, and the final removal, for a quarter second after the hit.
            DelegationWorker.DriveCoroutineWaitForSeconds(0.25f, () => {
               _paring = false;

                // Durability is read again when the delay ends, not when the hit lands.
                if (durability == 0 && _linkedBaseHold != null)
                {
                    _linkedBaseHold.RemoveFixtureState();

                    Momo.NotiCenter.Instance.Notify(Momo.NotiCenter.eNotification.OnIceClear, _linkedBaseHold.IDbyCoord);

                    _linkedBaseHold.DestroyPak();
                }
            });
                        
            return true;
        }

        return false;
    }
}
