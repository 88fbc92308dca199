/*
 * Edits the tornado-clear mission's single total in field 0. Refresh shows the mission's "total".
 * Submitting parses the field, raises negatives to 0, writes it back and hands it to the mission's
 * Read, then calls SetUI.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DorroRa.Tool
{
    public class UIMapToolMissionContents_TornadoClear : UIMapToolMissionContents
    {
        public override void InitAwake(StageControl controls)
        {
            base.InitAwake(controls);
            // Assigned after the base call, overriding the inspector value, so the toggle in
            // Refresh tests for TornadoClear.
            MT = MissionType.TornadoClear;
        }

        public override void Init()
        {
            base.Init();
        }

        public override void Refresh()
        {
            base.Refresh();

            TornadoClear tc = Scoreboard.instance.GetMission<TornadoClear>();
            if (tc == null)
                return;

            Dictionary<string, object> dic = tc.Write() as Dictionary<string, object>;

            if (dic == null)
                return;

            foreach (UIInput input in inputList)
            {
                input.value = "0";
            }
            // Write must supply an int under "total", or this cast throws.
            int total = (int)dic["total"];
            inputList[0].value = total.ToString();

        }

        protected override void OnSubmitMission()
        {
            base.OnSubmitMission();

            int input = 0;
            string text = string.Empty;

            text = inputList[0].value;
            // Empty or non-numeric text is read as 0.
            int.TryParse(text, out input);
            input = Mathf.Max(input, 0);
            inputList[0].value = input.ToString();

            Dictionary<string, object> dic = new Dictionary<string, object>();
            // Stored as an int with no upper cap. Read runs even for 0, so "-4" is saved as 0.
            dic.Add("total", input);

            TornadoClear tc = Scoreboard.instance.GetMission<TornadoClear>();
            if (tc != null)
            {
                tc.Read(dic);
                tc.SetUI();
            }
        }
    }
}
