/*
 * Edits the egg-clear mission's per-character thresholds with three fields for SALLY, EDWARD and
 * LEONARD. Refresh fills the fields from the mission's Write output. Submitting parses each field,
 * clamps it to 0..50 and sends the positive ones to the mission's Read, then calls SetUI.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DorroRa.Tool
{
    public class UIMapToolMissionContents_EggClear : UIMapToolMissionContents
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

            EggClear ec = Scoreboard.instance.GetMission<EggClear>();
            if (ec == null)
            {
                Logger.Log("ec is null");
                return;
            }

            // The list entries must be dictionaries with a MoonosJewelBox.CATEGORY under
            // "category" and an int under "threshold", or the casts below throw.
            List<object> list = ec.Write() as List<object>;
            if (list == null)
                return;

            // Every field is zeroed first, so a character absent from the list shows 0.
            foreach (UIInput input in inputList)
            {
                input.value = "0";
            }
            
            foreach (object o in list)
            {
                Dictionary<string, object> dic = (Dictionary<string, object>)o;
                MoonosJewelBox.CATEGORY category = (MoonosJewelBox.CATEGORY)dic["category"];
                int threshold = (int)dic["threshold"];
                Logger.Log("MapToolInfo : RefreshEgg category = " + category + " threshold = " + threshold);
                switch (category)
                {
                    case MoonosJewelBox.CATEGORY.SALLY:
                        inputList[0].value = threshold.ToString();
                        break;
                    case MoonosJewelBox.CATEGORY.EDWARD:
                        inputList[1].value = threshold.ToString();
                        break;
                    case MoonosJewelBox.CATEGORY.LEONARD:
                        inputList[2].value = threshold.ToString();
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

                Logger.Log("text = " + text);
                if (text != string.Empty)
                {
                    // Convert.ToInt32 throws on non-numeric text. Clamp then bounds the count, so
                    // 75 becomes 50, and -2 becomes 0 and is left out of the list.
                    input = System.Convert.ToInt32(text);
                    input = Mathf.Clamp(input, 0, 50);
                    com.value = input.ToString();
                    if (input > 0)
                    {
                        Dictionary<string, object> dic = new Dictionary<string, object>();
                        dic.Add("threshold", (long)input);
                        // Field i is tagged with the name of the CATEGORY member whose value is i,
                        // which matches Refresh only while SALLY, EDWARD and LEONARD are 0, 1 and
                        // 2.
                        dic.Add("category", System.Enum.GetName(typeof(MoonosJewelBox.CATEGORY), i));
                        list.Add(dic);
                    }
                }

                i++;
            }
            
            Logger.Log("Count = " + list.Count);
            // If no field is positive, the mission is not updated and keeps its old thresholds.
            if (list.Count > 0)
            {
                EggClear ec = Scoreboard.instance.GetMission<EggClear>();
                if (ec != null)
                {
                    ec.Read(list);
                    ec.SetUI();
                }
            }
        }
    }
}
