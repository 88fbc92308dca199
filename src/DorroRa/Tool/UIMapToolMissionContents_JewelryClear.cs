/*
 * Edits the jewelry-clear mission's single total in field 0. Refresh copies the mission's "total"
 * into that field. Submitting parses it, raises negatives to 0, writes it back and hands it to the
 * mission's Read before SetUI.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DorroRa.Tool
{
    public class UIMapToolMissionContents_JewelryClear : UIMapToolMissionContents
    {
        public override void InitAwake(StageControl controls)
        {
            base.InitAwake(controls);
            // MT is set after the base call and replaces any inspector value, so the toggle in
            // Refresh always checks for JewelryClear.
            MT = MissionType.JewelryClear;
        }

        public override void Init()
        {
            base.Init();
        }

        public override void Refresh()
        {
            base.Refresh();

            JewelryClear jc = Scoreboard.instance.GetMission<JewelryClear>();
            if (jc == null)
            {
                return;
            }

            Dictionary<string, object> dic = jc.Write() as Dictionary<string, object>;
            if (dic == null)
                return;

            foreach (UIInput input in inputList)
            {
                input.value = "0";
            }
            
            {
                // The mission's Write output must hold an int under "total", or this cast throws.
                int total = (int)dic["total"];
                inputList[0].value = total.ToString();
            }
        }

        protected override void OnSubmitMission()
        {
            base.OnSubmitMission();

            int input = 0;
            string text = string.Empty;

            text = inputList[0].value;
            // An empty field counts as 0; otherwise the field must contain a number or Convert.ToInt32
            // throws.
            if (string.IsNullOrEmpty(text))
                text = "0";
            input = System.Convert.ToInt32(text);
            input = Mathf.Max(input, 0);
            inputList[0].value = input.ToString();

            Dictionary<string, object> dic = new Dictionary<string, object>();
            // The total goes in as an int, and Read runs even when it is 0. There is no upper
            // bound, so 500 stays 500.
            dic.Add("total", input);

            JewelryClear jc = Scoreboard.instance.GetMission<JewelryClear>();
            if (jc != null)
            {
                jc.Read(dic);
                jc.SetUI();
            }
        }
    }
}
