/*
 * Skill that always applies and needs no board target. It equips a TurnPlus boost built from
 * TargetCount through the stage controls and sends OnSkillApplyEnd. It then adds the stage's clear
 * check.
 */
using DorroRa.InGame;
using UnityEngine;

namespace Momo
{
    public class Skill_TurnPlus : SkillFunction
    {
        public Skill_TurnPlus(Stage stage, int targetCount) : base(stage, targetCount)
        {
        }

        protected override bool ExistTarget()
        {
            // Always true, so no board state holds this skill back.
            return true;
        }

        protected override void Execute()
        {
            Logger.Log($"[SkillFunction/Skill_TurnPlus]Executed");
            BoostInfo boostInfo = new BoostInfo(eBoostCategory.TurnPlus, eBoostType.TurnPlus, TargetCount, true);
            LinkedStage.controls.EquipBoost(LinkedStage, boostInfo);

            NotiCenter.Instance.Notify(NotiCenter.eNotification.OnSkillApplyEnd);

            LinkedStage.AddEvent_CheckClear();
        }
    }
}
