/*
 * Skill that recolors randomly picked blocks to one shared random category. ExistTarget calls
 * ShuffledBlocks and then checks ReservedTargetBlocks, which Execute acts on. Execute plays a ray
 * from the transport UI root to the targets. In the ray callback it sets each jewel's category,
 * appends a Stage.Match and sends OnSkillApplyEnd.
 */
using DorroRa.InGame;
using System;
using UnityEngine;

namespace Momo
{
    public class Skill_ChangeBlockColors : SkillFunction
    {
        public Skill_ChangeBlockColors(Stage stage, int targetCount) : base(stage, targetCount)
        {
        }

        protected override bool ExistTarget()
        {
            // The predicate is true for holds with no jewel, a cupcake jewel, a Honey fixture,
            // Baram equipment or HyperCategory I. The short-circuit reads jewel only when HasJewel
            // is true.
            ShuffledBlocks(baseHold => { return !baseHold.HasJewel() || baseHold.jewel.IsCupCake || baseHold.fixtureCategory == FixtureCategory.Honey || baseHold.jewel.equipment == Equipment.Baram || baseHold.jewel.hyperCategory == HyperCategory.I; });
            return ReservedTargetBlocks.Count > 0;
        }

        protected override void Execute()
        {
            Logger.Log($"[SkillFunction/Skill_ChangeBlockColors]Executed");
            // With no targets the end notification is sent at once, so the skill flow still gets
            // its end signal.
            if (ReservedTargetBlocks.Count <= 0)
            {
                NotiCenter.Instance.Notify(NotiCenter.eNotification.OnSkillApplyEnd);
                return;
            }

            // The int overload of Random.Range leaves out the upper bound, so this gives 0 to 5.
            // It is drawn once, so every target gets the same category.
            Category selectedCategory = (Category)UnityEngine.Random.Range(0, 6);

            LinkedStage.ActivateSkillRay(LinkedStage.InGameUI.Transports.RootObject.transform.position, ReservedTargetBlocks, onAction =>
            {
                ReservedTargetBlocks.ForEach(baseHold =>
                {
                    if (baseHold.HasJewel())
                    {
                        baseHold.jewel.category = selectedCategory;
                        AudioController.Play(AudioNames.InGame.BlockChangeSkillExecuted);
                        LinkedStage.AttachTransportBoosterItemEffect(baseHold, onAction);
                    }
                });

                // Runs after all targets are recolored, appending a match step to the stage.
                LinkedStage.AddLast(new Stage.Match());
                NotiCenter.Instance.Notify(NotiCenter.eNotification.OnSkillApplyEnd);
            });
        }
    }
}
