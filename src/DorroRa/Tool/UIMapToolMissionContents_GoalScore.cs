/*
 * Goal-score panel that adds nothing to the base: every override only calls the base, so it resets
 * fields, updates the toggle and logs on submit without changing any mission.
 */
using UnityEngine;
namespace DorroRa.Tool
{
    public class UIMapToolMissionContents_GoalScore : UIMapToolMissionContents
    {
        public override void InitAwake(StageControl controls)
        {
            base.InitAwake(controls);
        }

        public override void Init()
        {
            base.Init();
        }

        public override void Refresh()
        {
            base.Refresh();
        }

        protected override void OnSubmitMission()
        {
            base.OnSubmitMission();
        }
    }
}
