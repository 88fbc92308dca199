/*
 * A lava attachment that plays a creation effect and animation on initialize. It becomes
 * damageable when that animation ends, provided it is still live and a success callback was given.
 * Damage and neighboring bursts both go to RemoveLava. RemoveLava uses the in-progress flag to
 * ignore repeat calls, records a score, clears the fixture state, posts a lava-clear notification
 * and destroys the lava after the removal animation.
 */
using System;
using UnityEngine;
using Momo;
using static Momo.ConstantValues;



public class Lava : StageObjectAttachment
{
    #region Member Variables
    [SerializeField]
    private tk2dSprite _mainSprite = null;
    #endregion
    #region Public Methods
    protected override void OnAwake()
    {
        base.OnAwake();
        this._mainSprite.SortingOrder = SpriteSortingOrder.Block.Lava;
    }

    public override void OnInitialize(GameObject stageObject, Action onCreateSuccessFunc = null)
    {
        base.OnInitialize(stageObject, onCreateSuccessFunc);
        this._linkedStageObject.PlayMomoEffect(PrefabNames.Effect.eff_block_lava_make);
        this._mainSprite.SortingOrder = SpriteSortingOrder.Block.Lava;
        this.bodyAnimator.StopAndPlay("Block_Lava_Make", () =>
        {
            if(true == this.isLive)
            {
                if(null != onCreateSuccessFunc)
                {
                    // This class lifts DamageProof only here, so a creation without a callback
                    // never clears it in this code.
                    this.DamageProof = false;
                    onCreateSuccessFunc();
                }
            }
        });
    }

    public override void OnRemove()
    {
        base.OnRemove();
    }
    #endregion

    #region MessageRegists
    public override void Damage()
    {
        this.RemoveLava();
    }

    public override void OnNeighborBlockBurst()
    {
        this.RemoveLava();
    }
    #endregion

    #region Private Methods
    void RemoveLava()
    {
        // 지우는 중이라면 Skip
        if(true == this._paring)
        {
            return;
        }

        this._paring = true;
        Scoreboard.instance.Record(InGameScoreDefine.Remove_Lava);
        AudioController.Play(AudioNames.InGame.RemoveLava);

        if (null != this._linkedBaseHold)
        {
            this._linkedBaseHold.RemoveFixtureState();
            NotiCenter.Instance.Notify(
                    NotiCenter.eNotification.OnLavaClear,
                    this._linkedBaseHold.IDbyCoord
                );
            this._linkedBaseHold.PlayMomoEffect(PrefabNames.Effect.eff_block_lava_remove);
            this.bodyAnimator.StopAndPlay("Block_Lava_Remove", () =>
            {
                this._linkedBaseHold.DestroyLava();
                this._paring = false;
            });
        }
    }
    #endregion
}
