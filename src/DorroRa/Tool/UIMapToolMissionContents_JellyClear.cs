/*
 * Jelly-clear panel with no fields of its own to convert: every override defers to the base, and
 * submitting also asks the scoreboard's JellyClear mission, when present, to redraw through SetUI.
 */
using UnityEngine;
namespace DorroRa.Tool
{
    public class UIMapToolMissionContents_JellyClear : UIMapToolMissionContents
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
            JellyClear jc = Scoreboard.instance.GetMission<JellyClear>();
            if (jc != null)
            {
                jc.SetUI();
            }
        }
    }
}
