/*
 * Skill that turns randomly picked blocks into BoomBall special blocks. ExistTarget calls
 * ShuffledBlocks with a predicate that is true where isEnableChangeToBoostItem is false, then
 * checks for reserved targets. Execute sends a ray from the transport UI root. In the callback it
 * equips BoomBall on each jewel, appends a Stage.Match and sends OnSkillApplyEnd.
 */
using DorroRa.InGame;
using System;
using UnityEngine;

namespace Momo
{
    public class Skill_Triangle : SkillFunction
    {
        public Skill_Triangle(Stage stage, int targetCount) : base(stage, targetCount)
        {
        }

        protected override bool ExistTarget()
        {
            ShuffledBlocks(baseHold => { return !baseHold.isEnableChangeToBoostItem; });
            return ReservedTargetBlocks.Count > 0;
        }

        protected override void Execute()
        {
            Logger.Log($"[SkillFunction/Skill_Triangle]Executed");
            // An empty target list ends the skill at once with the same notification.
            if (ReservedTargetBlocks.Count <= 0)
            {
                NotiCenter.Instance.Notify(NotiCenter.eNotification.OnSkillApplyEnd);
                return;
            }

            LinkedStage.ActivateSkillRay(LinkedStage.InGameUI.Transports.RootObject.transform.position, ReservedTargetBlocks, onAction =>
            {
                ReservedTargetBlocks.ForEach(baseHold =>
                {
                    // Holds that have no jewel when the ray lands are skipped.
                    if (baseHold.HasJewel())
                    {
                        AudioController.Play(AudioNames.InGame.BlockChangeSkillExecuted);
                        LinkedStage.EquipSpecialBlockBoost(HyperCategory.BoomBall, baseHold.jewel);
                        LinkedStage.AttachTransportBoosterItemEffect(baseHold, onAction);
                    }
                });

                LinkedStage.AddLast(new Stage.Match());
                NotiCenter.Instance.Notify(NotiCenter.eNotification.OnSkillApplyEnd);
            });
        }
    }
}
