/*
 * Edits the block-clear mission's per-colour thresholds, one field per colour in the order Yellow,
 * Brown, Green, Blue, White, Pink, Red. Refresh copies the mission's current thresholds into the
 * fields. Submitting parses the fields, clamps them and passes the positive ones back to the
 * mission through Read, then redraws it with SetUI.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DorroRa.Tool
{
    public class UIMapToolMissionContents_BlockClear : UIMapToolMissionContents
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

            BlockClear bc = Scoreboard.instance.GetMission<BlockClear>();
            if (bc == null)
                return;

            // Write must return a list of dictionaries holding a Category under "category" and an
            // int under "threshold"; any other shape returns early or fails the casts below.
            List<object> list = bc.Write() as List<object>;
            if (list == null)
                return;

            // Zeroing first means colours missing from the list show 0 rather than a value left
            // over from an earlier stage.
            foreach (UIInput input in inputList)
            {
                input.value = "0";
            }
            
            foreach (object o in list)
            {
                Dictionary<string, object> dic = (Dictionary<string, object>)o;
                Category category = (Category)dic["category"];
                int threshold = (int)dic["threshold"];
                switch (category)
                {
                    case Category.Yellow:
                        inputList[0].value = threshold.ToString();
                        break;
                    case Category.Brown:
                        inputList[1].value = threshold.ToString();
                        break;
                    case Category.Green:
                        inputList[2].value = threshold.ToString();
                        break;
                    case Category.Blue:
                        inputList[3].value = threshold.ToString();
                        break;
                    case Category.White:
                        inputList[4].value = threshold.ToString();
                        break;
                    case Category.Pink:
                        inputList[5].value = threshold.ToString();
                        break;
                    case Category.Red:
                        inputList[6].value = threshold.ToString();
                        break;
                    default:
                        break;
                }
            }
        }

        protected override void OnSubmitMission()
        {
            base.OnSubmitMission();

            int input;
            string text;
            List<object> list = new List<object>();
            int i = 0;

            foreach (UIInput com in inputList)
            {
                text = com.value;

                if (text != string.Empty)
                {
                    // Non-numeric text makes Convert.ToInt32 throw. The value is then held to
                    // 0..maxBlockCount and written back, so -3 shows as 0 and is dropped.
                    input = System.Convert.ToInt32(text);
                    input = Mathf.Max(input, 0);
                    input = Mathf.Min(input, MapInfoTool.instance.maxBlockCount);
                    com.value = input.ToString();
                    if (input > 0)
                    {
                        Dictionary<string, object> dic = new Dictionary<string, object>();
                        dic.Add("threshold", (long)input);
                        // Enum.GetName turns index i into the name of the Category member with
                        // that value, so field order must match the enum's numbering for the
                        // colours to line up with Refresh.
                        dic.Add("category", System.Enum.GetName(typeof(Category), i));
                        list.Add(dic);
                    }
                }

                i++;
            }
            
            // With every field 0 or empty nothing is read, so the mission keeps its earlier
            // thresholds.
            if (list.Count > 0)
            {
                BlockClear bc = Scoreboard.instance.GetMission<BlockClear>();
                if (bc != null)
                {
                    bc.Read(list);
                    bc.SetUI();
                }
            }
        }
    }
}
