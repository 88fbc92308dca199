/*
 * Turns a matched sequence into a single hyper jewel, all from the constructor. MakeHyper picks
 * the hyper and reports its former colour. The other breakable jewels in the sequence are tweened
 * onto the hyper and hidden, while mystery jewels are burst in place. After _timeToMerge, a wait
 * callback runs UpdateFrame, then PlayMakeHyper, then ChangeHyperJewelShape with the merged jewels
 * and their starting positions. If the sequence is empty or no hyper is made, the event removes
 * itself at once.
 */
using System.Collections.Generic;
using UnityEngine;
using Momo;
using System;
using CustomTool;

public partial class Stage : MonoBehaviour
{
    partial class BlockMergingToHyper : BurstToNotifyNeighbor
    {
        private const float _timeToMerge = 0.2f;
        private const float _timeToHyperize = 0.1f;
        private Stage _stage;
        private Vector3 _scaleSize=new Vector3(1.2f,1.2f,1f);
        /// <summary>
        /// Holds of the sequence that the constructor flags with SpecialBlockTargetedBlock.
        /// </summary>
        List<BaseHold> SpecialBlockTargetedBlockList = new List<BaseHold>();

        public BlockMergingToHyper(Stage stage, Sequence sequence)
        {
            if (sequence.IsNullOrEmpty())
            {
                Logger.LogError("[BlockMergingToHyper]sequence is empty");
                stage.Remove(this);

                return;
            }

            var previousCategoryOfHyper = Category.None;

            var hyperJewel = sequence.MakeHyper((previousCategory) =>
            {
                previousCategoryOfHyper = previousCategory;
            });

            // When no hyper is made, the sequence is burst as an ordinary match instead, provided
            // it has any blocks.
            if (null == hyperJewel)
            {
                if(sequence.Count > 0)
                    stage.ShowMatchedBlockBurst(sequence.blocks, false, false, false, false, true, false);

                stage.Remove(this);

                return;
            }

            SpecialBlockTargetedBlockList.Clear();

            // Removing the hyper jewel from judge.bangs means it is no longer listed there
            // alongside the matched jewels.
            stage.judge.bangs.Remove(hyperJewel);

            //fixtureLock 이런거 하이퍼 생성되면 사라진다는 것 같은데
            if(hyperJewel.basehold.isDamagedFixture)
            {
                hyperJewel.basehold.DamageAttachment(false, false);
            }

            // 하이퍼 생성 위치에 damaged fixture가 있으면 추가된 블록으로 계산되어야 함도
            stage.AddDamagedBlockThisMatch(hyperJewel.IDbyCoord);
            
            //Achievement for make HyperCategory
            stage.AchieveNormalBlock(previousCategoryOfHyper, hyperJewel.basehold);

            _stage = stage;

            hyperJewel.spriteAnimator.Stop();
            hyperJewel.Animator.Stop();
            hyperJewel.rotationPivot.transform.localRotation = Quaternion.identity;

            // The hyper keeps the basic sprite of its former colour during the merge tween; its
            // shape changes later, in ChangeHyperJewelShape.
            hyperJewel.sprite.SetBasicBlock(previousCategoryOfHyper);

            NotiCenter.Instance.Notify(NotiCenter.eNotification.OnMergedToHyper, hyperJewel);

            //머지할 보석 찾기
            List<Jewel> jewelsToMerge = new List<Jewel>();
            // Start positions are captured before the tweens move the jewels; they are passed on
            // to ChangeHyperJewelShape.
            List<Vector3> jewelsToMergePositions = new List<Vector3>();
            markingHolders.Clear();
            markingHolders.Add(hyperJewel.basehold);

            // isBreakable is recomputed for each jewel, and only breakable jewels notify their
            // neighbours and merge. Unbreakable non-mystery jewels keep their place; they are only
            // flagged and cleared of fixtures.
            bool isBreakable = false;
            foreach (var j in sequence)
            {
                isBreakable = j.basehold.isJewelBreakable;
                j.basehold.SpecialBlockTargetedBlock = true;
                SpecialBlockTargetedBlockList.Add(j.basehold);

                if (isBreakable)
                {
                    NotifyBlockDamagedToNeighbors(_stage, j.basehold, false);
                }

                if (hyperJewel != j)
                {
                    if(j.basehold.isDamagedFixture)
                    {
                        j.basehold.DamageAttachment(false, false);
                    }

                    if (j.IsMistery)
                    {
                        if (isBreakable)
                        {
                            //Burst Mystery Stage
                            if (false == j.isOpenQuestionBoxAni)
                                stage.BurstQuestionBox(j.basehold, true, true);
                        }
                    }
                    else
                    {
                        if (isBreakable)
                        {
                            jewelsToMerge.Add(j);
                            jewelsToMergePositions.Add(j.transform.position);
                            markingHolders.Add(j.basehold);
                        }
                    }
                }
            }


            //고정물 있으면 없어져야 함
            if(hyperJewel.basehold.isDamagedFixture)
            {
                hyperJewel.basehold.DamageAttachment(false, false);
            }

            // If the hyper hold or any merged hold has an active colour tile, all of them are
            // drawn. Example: a hyper hold without a tile and two merged holds, one of them tiled,
            // draws all three.
            bool drawingTile = hyperJewel.basehold.IsActiveColorTile;
            for (int i = 0; i < jewelsToMerge.Count; i++)
                drawingTile |= jewelsToMerge[i].basehold.IsActiveColorTile;

            hyperJewel.basehold.CheckedColorTile = drawingTile;

            if(hyperJewel.basehold.CheckedColorTile)
            {
                hyperJewel.basehold.DrawingColorTile();
                hyperJewel.basehold.CheckedColorTile = false;
            }

            for (int i = 0; i < jewelsToMerge.Count; i++)
            {
                if (drawingTile)
                {
                    jewelsToMerge[i].basehold.DrawingColorTile();
                    jewelsToMerge[i].basehold.CheckedColorTile = false;
                }

                // Each merge tween ends with the jewel hidden at the hyper's position.
                TweenMove(jewelsToMerge[i], hyperJewel.transform.position, _timeToMerge, (j) => j.Hide(true));
            }

            // The wait equals the tween length, so the hyper animation starts as the merge ends.
            DelegationWorker.DriveCoroutineWaitForSeconds(_timeToMerge, () => 
            {
                hyperJewel.UpdateFrame();
                PlayMakeHyper(hyperJewel, () => 
                {
                    ChangeHyperJewelShape(hyperJewel, jewelsToMerge, jewelsToMergePositions);
                });
            });
        }

        public override bool HoldStageUpdate()
        {
            return true;
        }

        /// <summary>
        /// Calls onComplete in both branches: at once when the animation is skipped, otherwise when
        /// the Block_MakeSpecialBlock animation ends. ChangeHyperJewelShape therefore always
        /// follows.
        /// </summary>
        private void PlayMakeHyper(Jewel hyperJewel, Action onComplete)
        {
            // case : 조각 맞으면 결과 안 보여줌
            if (hyperJewel.isAlreadyBang)
            {
                hyperJewel.Hide(true);

                if (null != onComplete)
                    onComplete();
            }
            else
            {
                hyperJewel.PlayMomoEffect(PrefabNames.Effect.eff_block_makespecilblock, null);

                hyperJewel.Animator.StopAndPlay(JewelAnimator.eAniType.Block_MakeSpecialBlock, onComplete);
            }
        }
    }
}
