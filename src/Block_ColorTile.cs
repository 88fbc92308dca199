/*
 * A color tile whose sprite stays hidden until it is painted. Set shows the sprite at the
 * ColorTile sorting order, and SetFlyToMissionBoard raises it to the Effect order; both then save
 * the drawing orders. Appear can optionally notify OnDrawingClear and play the paint sound. It
 * then sets the tile, plays its animation and starts the hold effect.
 */
using Momo;
using static Momo.ConstantValues;
using UnityEngine;

public class Block_ColorTile : StageObjectAttachment
{
    public tk2dSprite _mainSprite;

    public override void OnInitialize(GameObject stageObject, System.Action onCreateSuccessFunc = null)
    {
        base.OnInitialize(stageObject, onCreateSuccessFunc);

        _mainSprite.gameObject.SetActive(false);
    }

    public void SetFlyToMissionBoard()
    {
        _mainSprite.gameObject.SetActive(true);
        _mainSprite.SortingOrder = Momo.ConstantValues.SpriteSortingOrder.Block.Effect;
        SaveDrawingOrders();
    }

    public void Set()
    {
        _mainSprite.gameObject.SetActive(true);
        _mainSprite.SortingOrder = Momo.ConstantValues.SpriteSortingOrder.Block.ColorTile;
        SaveDrawingOrders();
    }

    public void Appear(bool noti, System.Action onComplete = null)
    {
        if (noti == true)
        {
            Momo.NotiCenter.Instance.Notify(Momo.NotiCenter.eNotification.OnDrawingClear);
            AudioController.Play("SFX_Block_Paint");
        }

        Set();

        // onComplete runs only when the animation finishes.
        bodyAnimator.StopAndPlay("Block_ColorTile", () =>
        {
            _mainSprite.gameObject.SetActive(true);

            if (onComplete != null)
                onComplete();
        });

        // The hold effect starts at the same time as the animation, without waiting for it to
        // finish.
        if (_linkedBaseHold != null)
            _linkedBaseHold.PlayMomoEffect(Momo.PrefabNames.Effect.eff_block_colortile, null);
    }
}
