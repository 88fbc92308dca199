/*
 * Defines skill behaviours that run on a Stage. SkillFunction.Play first calls ExistTarget, which
 * in the removal skills fills ReservedTargetBlocks through ShuffledBlocks. Play then calls
 * Execute: immediately when MapInfoTool.instance exists, otherwise when the skill effect popup
 * reports its end. If a combo notification is showing, Play first waits for the combo-finished
 * notice. The removal subclasses differ only in how they filter and rank candidate blocks, and all
 * of them share Skill_RemoveBlocks' timed effect sequence. The score bonus skill applies its rate
 * when it is constructed, and its Execute only plays feedback and re-enables the stage.
 */
using DorroRa.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Momo
{
    public class SkillFunction
    {

        /// <summary>
        /// Maximum number of blocks ShuffledBlocks reserves. The score bonus skill passes 0.
        /// </summary>
        public int TargetCount { get; private set; }

        /// <summary>
        /// 예약된 스킬 적용 블럭
        /// </summary>
        public List<BaseHold> ReservedTargetBlocks { get; private set; }

        protected Stage LinkedStage { get; private set; }

        /// <summary>
        /// Holds the unregister action returned by RegisterReceiver, so the combo-finish receiver
        /// can remove itself after its first run.
        /// </summary>
        private Action _notiActionCancler = null;
        
        public SkillFunction(Stage stage, int targetCount)
        {
            this.LinkedStage = stage;
            this.TargetCount = targetCount;
        }

        
        /// <summary>
        /// 스킬 발동
        /// </summary>
        /// <returns>스킬 발동 성공 여부</returns>
        public bool Play()
        {
            // The return value is ignored. Play goes on and returns true even when no target was
            // found, and each Execute decides what to do with an empty reservation.
            ExistTarget();// 처음 blocks 선정을 먼저함 (export용으로 필요함)
            this.LinkedStage.InGameUI.HideDeactivationIcon();

            Action SkillEffectAction = () =>
            {
                if (MapInfoTool.instance)
                {
                    Execute();
                    return;
                }

                //////////////////////////////스킬 이펙트/////////////////////////////////////////
                var popup = SkillEffectPopup.Show(this.LinkedStage.InGameUI);
                // If Show returned a popup that was already open, this replaces whatever
                // OnEndEffect it held.
                popup.OnEndEffect = this.Execute;
                //////////////////////////////////////////////////////////////////////////////////
            };

            //콤보 진행중이면 거기서 끝날 때까지 기다리기
            if (LinkedStage.InGameUI.IsComboNotifying) 
            {
                // Without the cancel call inside the handler, the receiver would stay registered
                // and fire the skill again on later combo finishes.
                _notiActionCancler = NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnComboFinishNotify, () =>
                {
                    SkillEffectAction();

                    if (this._notiActionCancler != null)
                    {
                        this._notiActionCancler();
                        this._notiActionCancler = null;
                    }
                });
            }
            else
            {
                SkillEffectAction();
            }

            return true;
        }
        
        /// <summary>
        /// 스킬 적용대상 검증.
        /// </summary>
        /// <returns></returns>
        protected virtual bool ExistTarget()
        {
            return false;
        }

        /// <summary>
        /// 스킬 실행
        /// </summary>
        protected virtual void Execute()
        {
            Logger.Log("[SkillFunction]Executed");
        }

        // 선정된 블럭 가장 위의 블럭부터 적용하도록 셔플
        protected List<BaseHold> ShuffledBlocks(Func<BaseHold, bool> skipFunction, Func<BaseHold, int> GetPriority = null)
        {
            // The list is created lazily and cleared on every call, so targets from an earlier
            // selection never carry over.
            if (this.ReservedTargetBlocks == null)
            {
                this.ReservedTargetBlocks = new List<BaseHold>();
            }

            this.ReservedTargetBlocks.Clear();
            List<BaseHold> blocks = this.LinkedStage.CollectBaseHold(skipFunction);
            if (blocks.IsNullOrEmpty())
                return ReservedTargetBlocks;

            // Shuffling before the ordering randomizes the pick among blocks of equal priority,
            // because LINQ's OrderByDescending is a stable sort.
            blocks.Shuffle();

            if (GetPriority != null)
            {
                // Example: 10 candidates, 3 with priority 1, TargetCount 5. The result is those 3
                // plus 2 random priority-0 blocks. With TargetCount 2, the result is 2 of the 3
                // priority-1 blocks.
                this.ReservedTargetBlocks.AddRange(blocks.OrderByDescending(GetPriority).Take(this.TargetCount));
            }
            else
            {
                this.ReservedTargetBlocks.AddRange(blocks.Take(this.TargetCount));
            }

            return this.ReservedTargetBlocks;
        }
    }


    public class Skill_RemoveBlocks : SkillFunction
    {
        /// <summary>
        /// Cached delegate passed to InvokeActionToAttachments, so that attachments lose
        /// DamageProof just before their block is banged.
        /// </summary>
        System.Action<StageObjectAttachment> disableAttachmentDamageProof = AttachmentDamageProofActiveFalse;

        private static void AttachmentDamageProofActiveFalse(StageObjectAttachment attachment)
        {
            attachment.DamageProof = false;
        }

        /// <summary>
        /// Targets waiting for their effect, and the effects started so far. Execute clears both
        /// before each run.
        /// </summary>
        Queue<BaseHold> targetBlockQueue = new Queue<BaseHold>();
        List<MomoEffectBase> targetEffectList = new List<MomoEffectBase>();

        public Skill_RemoveBlocks(Stage stage, int targetCount) : base(stage, targetCount)
        {
        }
        protected override bool ExistTarget()
        {
            // Unbreakable blocks go to skipFunction. Blocks carrying Stone, Chain, Honey or
            // NormalPak fixtures, or with IsBaram, get priority 1 so they are taken ahead of plain
            // blocks.
            ShuffledBlocks(delegate (BaseHold baseHold)
            {
                return !baseHold.isBreakable;
            }, delegate (BaseHold baseHold)
            {
                // Fixtrue, Equipment
                if (baseHold.fixtureCategory == FixtureCategory.Stone
                    || baseHold.fixtureCategory == FixtureCategory.Chain
                    || baseHold.fixtureCategory == FixtureCategory.Honey
                    || baseHold.fixtureCategory == FixtureCategory.NormalPak
                    || baseHold.IsBaram
                    )
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            });

            return this.ReservedTargetBlocks.Count > 0;
        }

        /// <summary>
        /// Works through the queue one block at a time by recursing from a 0.3 s timer. Example: 3
        /// targets take about 0.9 s before onComplete. Null entries are skipped at once, with no
        /// sound and no delay.
        /// </summary>
        void AttachedEffectTargetBlocks(System.Action onComplete)
        {
            if (targetBlockQueue.IsNullOrEmpty())
            {
                if (onComplete != null)
                {
                    onComplete();
                }
                return;
            }

            BaseHold tBase = targetBlockQueue.Dequeue();
            if (tBase != null)
            {
                AudioController.Play("SFX_Skill_Remove");
                targetEffectList.Add(tBase.PlayMomoEffect(PrefabNames.Effect.eff_skill_blockbreak));
                DelegationWorker.DriveCoroutineWaitForSeconds(0.3f, () =>
                {
                    AttachedEffectTargetBlocks(onComplete);
                });
            }
            else
            {
                AttachedEffectTargetBlocks(onComplete);
            }
        }

        protected override void Execute()
        {
            targetBlockQueue.Clear();
            targetEffectList.Clear();
            
            // With nothing reserved, only the end notification is sent: the stage's makeHoneyTurn
            // is left unchanged and no effects play.
            if(ReservedTargetBlocks.Count <= 0)
            {
                NotiCenter.Instance.Notify(NotiCenter.eNotification.OnSkillApplyEnd);
                return;
            }

            this.LinkedStage.makeHoneyTurn = false;

            ReservedTargetBlocks.ForEach((bh)=> {
                targetBlockQueue.Enqueue(bh);
            });
            AttachedEffectTargetBlocks(() => {
                // After every per-block effect has started, the code waits another 0.5 s, then
                // stops all effects, bangs the reserved blocks, shows the burst and sends the end
                // notice, in that order.
                DelegationWorker.DriveCoroutineWaitForSeconds(0.5f, () => {
                    targetEffectList.ForEach((fx)=> {
                        fx.Stop();
                    });

                    ReservedTargetBlocks.ForEach((baseHold) =>
                    {
                        if (baseHold.HasAttachment)
                        {
                            baseHold.InvokeActionToAttachments(disableAttachmentDamageProof);
                        }
                        baseHold.Bang(true, false, false);
                    });

                    this.LinkedStage.ShowMatchedBlockBurst(ReservedTargetBlocks.ToArray(), false, false, false, true, true, false);

                    NotiCenter.Instance.Notify(NotiCenter.eNotification.OnSkillApplyEnd);
                });
            });
        }
    }
     
    public class Skill_RemoveFixtureCategoryBlocks : Skill_RemoveBlocks
    {
        private FixtureCategory fixtureCategory;

        public Skill_RemoveFixtureCategoryBlocks(Stage stage, int targetCount, FixtureCategory category) : base(stage, targetCount)
        {
            this.fixtureCategory = category;
        }
        protected override bool ExistTarget()
        {
            // The only candidates are breakable blocks whose fixtureCategory equals the configured
            // one. Since no priority function is passed, the pick among them is purely random.
            ShuffledBlocks(delegate (BaseHold baseHold)
            {
                return baseHold.isBreakable ? baseHold.fixtureCategory != this.fixtureCategory : true ;
            });

            return this.ReservedTargetBlocks.Count > 0;
        }

        protected override void Execute()
        {
            Logger.Log("[SkillFunction/Skill_RemoveFixtureCategoryBlocks]Executed");
            base.Execute();
        }
    }

    public class Skill_RemoveSpecialEquipmentBlocks : Skill_RemoveBlocks
    {
        private Equipment equipment;

        public Skill_RemoveSpecialEquipmentBlocks(Stage stage, int targetCount, Equipment equip) : base(stage, targetCount)
        {
            this.equipment = equip;
        }
        protected override bool ExistTarget()
        {
            // The only candidates are breakable blocks that have a jewel whose equipment equals
            // the configured one.
            ShuffledBlocks(delegate (BaseHold baseHold)
            {
                return baseHold.isBreakable ? (baseHold.HasJewel() ? baseHold.jewel.equipment != this.equipment : true ) : true;
            });

            return this.ReservedTargetBlocks.Count > 0;
        }

        protected override void Execute()
        {
            Logger.Log("[SkillFunction/Skill_RemoveSpecialEquipmentBlocks]Executed");
            base.Execute();
        }
    }


    public class Skill_BONUS_SCORE_RATE : SkillFunction
    {
        /// <summary>
        /// The bonus rate is pushed to the UI here, when the skill object is built, not when Play
        /// or Execute runs.
        /// </summary>
        public Skill_BONUS_SCORE_RATE(Stage stage, double bonusRate) : base(stage, 0)
        {
            this.LinkedStage.InGameUI.SetTransportScoreBonus(bonusRate);
        }
        /// <summary>
        /// Returns false without calling ShuffledBlocks, so ReservedTargetBlocks stays null for
        /// this skill.
        /// </summary>
        protected override bool ExistTarget()
        {
            return false;
        }

        protected override void Execute()
        {
            Logger.Log("[SkillFunction/Skill_BONUS_SCORE_RATE]Executed");
            
            AudioController.Play("SFX_Skill_Score");

            this.LinkedStage.InGameUI.SetSkillTag(DorroRa.BuffId.ScoreUp);

            NotiCenter.Instance.Notify(NotiCenter.eNotification.OnSkillApplyEnd);
            // Unlike the removal skills, this Execute calls EnableStage itself after the end
            // notification.
            this.LinkedStage.EnableStage();

        }
    }
}
