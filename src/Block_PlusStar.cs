/*
 * A plus-star block with main, edge and icon sprites driven by an Animation. OnInitialize turns
 * off autoplay and sets the idle look, with main and edge shown and the icon hidden. Appear lifts
 * the sprites to the Effect order and plays the appear clip; Event_Appear brings all three back to
 * the PlusStar order. Damage starts a burst that _paring guards: it raises the sprites, plays a
 * sound and plays the burst clip. Event_Burst then clears the guard, removes the block from its
 * stage object and sends OnPlusStar. SetFlyTo switches to the icon alone at the Effect order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static Momo.ConstantValues;
using UnityEngine;

public class Block_PlusStar : StageObjectAttachment
{
    public tk2dSprite _mainSprite;
    public tk2dSprite _iconSprite;
    public tk2dSprite _edgeSprite;
    public Animation ani;
    public string AnimationName_Appear = "Block_PlusStar_Appear";
    public string AnimationName_Burst = "Block_PlusStar_Burst";

    public override void OnInitialize(GameObject stageObject, Action onCreateSuccessFunc = null)
    {
        base.OnInitialize(stageObject, onCreateSuccessFunc);

        // Turning off autoplay keeps the clip from starting on its own; clips run only from Appear
        // and Burst.
        if (ani != null)
            ani.playAutomatically = false;

        Set();
    }

    public void Set()
    {
        if (ani != null)
            ani.Stop();

        _mainSprite.gameObject.SetActive(true);
        _edgeSprite.gameObject.SetActive(true);
        // The icon stays hidden in the idle look; only SetFlyTo shows it.
        _iconSprite.gameObject.SetActive(false);

        _mainSprite.SetAlpha(1.0f);
        _iconSprite.SetAlpha(1.0f);
        _edgeSprite.SetAlpha(1.0f);

        _mainSprite.SortingOrder = Momo.ConstantValues.SpriteSortingOrder.Block.PlusStar;
        _edgeSprite.SortingOrder = Momo.ConstantValues.SpriteSortingOrder.Block.PlusStar;
        _iconSprite.SortingOrder = Momo.ConstantValues.SpriteSortingOrder.Block.PlusStar;
    }

    public void SetFlyTo()
    {
        if (ani != null)
            ani.Stop();

        _edgeSprite.gameObject.SetActive(false);

        _mainSprite.gameObject.SetActive(false);
        _iconSprite.gameObject.SetActive(true);

        _iconSprite.SetAlpha(1.0f);
        _iconSprite.transform.localScale = Vector3.one;

        _iconSprite.SortingOrder = Momo.ConstantValues.SpriteSortingOrder.Block.Effect;
    }

    public void Appear()
    {
        _mainSprite.SortingOrder = Momo.ConstantValues.SpriteSortingOrder.Block.Effect;
        _edgeSprite.SortingOrder = Momo.ConstantValues.SpriteSortingOrder.Block.Effect;

        if (ani != null)
            ani.Play(AnimationName_Appear);
    }

    public void Event_Appear()
    {
        _mainSprite.SetAlpha(1.0f);
        _mainSprite.SortingOrder = Momo.ConstantValues.SpriteSortingOrder.Block.PlusStar;
        _edgeSprite.SortingOrder = Momo.ConstantValues.SpriteSortingOrder.Block.PlusStar;
        _iconSprite.SortingOrder = Momo.ConstantValues.SpriteSortingOrder.Block.PlusStar;
    }

    public override void Damage()
    {
        Burst();
    }

    public override void OnNeighborBlockBurst()
    {
    }

    public override void OnBurst(Stage stage)
    {
        // A hold in the Fixture state gets no default burst effect.
        if (_linkedBaseHold.baseState != BaseHoldState.Fixture)
            stage.PlayDefaultBurstEffect(_linkedBaseHold, _linkedBaseHold.category, null);
    }

    void Burst()
    {
        // While a burst is in progress further damage is ignored, until Event_Burst clears
        // _paring.
        if (_paring)
            return;

        _mainSprite.SortingOrder = Momo.ConstantValues.SpriteSortingOrder.Block.Effect;
        // The +1 draws the icon above the main sprite during the burst.
        _iconSprite.SortingOrder = Momo.ConstantValues.SpriteSortingOrder.Block.Effect + 1;

        _paring = true;

        AudioController.Play(AudioNames.InGame.BreakStar);

        if (ani != null)
            ani.Play(AnimationName_Burst);
    }

    /// <summary>
    /// Waits the given number of seconds, then invokes onNext if one was given.
    /// </summary>
    IEnumerator WaitEffectDelay(float delay, Action onNext)
    {
        yield return new WaitForSeconds(delay);

        if (onNext != null)
            onNext();
    }

    public void Event_Burst()
    {
        _paring = false;

        _linkedStageObject.RemoveObject(Momo.PrefabNames.Block_PlusStar);

        Momo.NotiCenter.Instance.Notify(Momo.NotiCenter.eNotification.OnPlusStar, _linkedBaseHold.IDbyCoord);
    }
}
