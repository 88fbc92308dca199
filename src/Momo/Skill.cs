/*
 * Wraps one RandomBlockSkillGauge charger and at most one SkillFunction for a stage.
 * ActivateByMountedTransport reads the first buff of the user's mounted transport and maps its id
 * to one of the Activate* builders, which store a new SkillFunction.
 * PlayActivateByMountedTransport then runs that function's Play. Every builder replaces the
 * previously linked function, so only the most recent one is kept. Gauge queries are forwarded to
 * the charger.
 */
using System;
using System.Linq;
using DorroRa;
using DorroRa.Data;
using UnityEngine;

namespace Momo
{
    public class Skill
    {
        public int MaxGauge
        {
            get { return gaugeCharger.MaxGuageValue; }
        }

        public bool GaugeFulled
        {
            get { return this.gaugeCharger.SkillGaugeFulled; }
        }

        private SkillFunction linkedSkillFunction = null;

        /// <summary>
        /// Every Skill uses a RandomBlockSkillGauge; it is created with the Skill.
        /// </summary>
        private SkillGaugeCharger gaugeCharger = new RandomBlockSkillGauge();

        public Category CategoryToFillGauge
        {
            get { return this.gaugeCharger.SelectedBlockColor; }
        }

        public void EmptyGauge()
        {
            this.gaugeCharger.EmptyGauge();
        }

        public bool IsActiveSkill()
        {
            return this.linkedSkillFunction != null;
        }

        /// <summary>
        /// Returns false when no skill has been built yet. Otherwise it passes on Play's result.
        /// </summary>
        public bool PlayActivateByMountedTransport()
        {
            if(linkedSkillFunction != null)
            {
                return linkedSkillFunction.Play();
            }

            return false;
        }

        /// <summary>
        /// 장착한 탈것 스킬 빌드/정의. 서버 데이터 기준의 탈것 스킬 빌드
        /// </summary>
        /// <param name="stage"></param>
        public void ActivateByMountedTransport(Stage stage)
        {
            // Leaves any earlier linked skill in place when user data or a buff is missing, or
            // when the buff id matches no case.
            if (UserManager.IsAvailableUserData == false)
                return;

            var myTransporter = Singleton<UserManager>.Instance.GetMountTransportData().ToTransportInfo();
            var buff = myTransporter?.buffInfos.FirstOrDefault();
            if(buff == null)
            {
                return;
            }

            // 레어도 / 등급는 스킬의 발동 조건을 결정할 뿐,
            // 스킬 어빌리티(능력치/효과)는 전부 buffinfo에 의존한다
            switch ((BuffId)buff.id)
            {
                case BuffId.ScoreUp:
                    ActivateBonusScoreRate(stage, buff.ability);
                    break;
                case BuffId.MoveUp:
                    ActivateTurnPlus(stage, buff.GetBuffAbilityToInt());
                    break;
                case BuffId.RemoveBlock:
                    ActivateRandomBlockRemove(stage, buff.GetBuffAbilityToInt());
                    break;
                case BuffId.RemoveStone:
                    ActivateRandomBlockRemove(stage, buff.GetBuffAbilityToInt(), FixtureCategory.Stone);
                    break;
                case BuffId.RemoveIce:
                    ActivateRandomBlockRemove(stage, buff.GetBuffAbilityToInt(), FixtureCategory.NormalPak);
                    break;
                case BuffId.RemoveCage:
                    ActivateRandomBlockRemove(stage, buff.GetBuffAbilityToInt(), FixtureCategory.Chain);
                    break;
                case BuffId.RemoveLava:
                    ActivateRandomBlockRemove(stage, buff.GetBuffAbilityToInt(), FixtureCategory.Honey);
                    break;
                case BuffId.RemoveFidget:
                    // RemoveFidget goes to the equipment overload with Equipment.Baram, so it
                    // selects blocks by jewel equipment rather than by fixture category.
                    ActivateRandomBlockRemove(stage, buff.GetBuffAbilityToInt(), Equipment.Baram);
                    break;
                default:
                    break;
            }
        }

        public void RegisterGaugeObserver(Action<int> observer)
        {

        }

        public void ActivateRandomBlockRemove(Stage stage, int targetCount)
        {
            linkedSkillFunction = new Skill_RemoveRandomBlocks(stage, targetCount);
        }

        public void ActivateRandomBlockRemove(Stage stage, int targetCount, FixtureCategory fixture)
        {
            linkedSkillFunction = new Skill_RemoveFixtureCategoryBlocks(stage, targetCount, fixture);
        }

        public void ActivateRandomBlockRemove(Stage stage, int targetCount, Equipment equipment)
        {
            linkedSkillFunction = new Skill_RemoveSpecialEquipmentBlocks(stage, targetCount, equipment);
        }

        public void ActivateBlockColorChanger(Stage stage, int targetCount)
        {
            linkedSkillFunction = new Skill_ChangeBlockColors(stage, targetCount);
        }

        public void ActivateBonusScoreRate(Stage stage, double bonusRate)
        {
            linkedSkillFunction = new Skill_BONUS_SCORE_RATE(stage, bonusRate);
        }

        public void ActivateTurnPlus(Stage stage, int targetCount)
        {
             linkedSkillFunction = new Skill_TurnPlus(stage, targetCount);
        }

        public void ActivateRocket(Stage stage, int targetCount)
        {
            linkedSkillFunction = new Skill_Rocket(stage, targetCount);
        }

        public void ActivateTriangle(Stage stage, int targetCount)
        {
            linkedSkillFunction = new Skill_Triangle(stage, targetCount);
        }

        /// <summary>
        /// 맵툴에서 빌드하는 스킬. (추가 스킬 개발 및 확인을 위해 사용됨)
        /// </summary>
        /// <param name="stage"></param>
        public void ActivateByMapToolTransportData(Stage stage)
        {
            if (!MapInfoTool.instance)
                return;
        }
    }
}
