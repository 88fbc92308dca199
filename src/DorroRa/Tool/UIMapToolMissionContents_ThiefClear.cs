/*
 * Edits the thief-clear mission's thresholds, with fields 0, 1 and 2 standing for ThiefA, ThiefB
 * and ThiefC. Refresh copies each threshold from the mission's Write output into its field.
 * Submitting parses every field, bounds it, and sends the positive ones to the mission's Read
 * before SetUI redraws it.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DorroRa.Tool
{
    public class UIMapToolMissionContents_ThiefClear : UIMapToolMissionContents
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

            ThiefClear tc = Scoreboard.instance.GetMission<ThiefClear>();
            if (tc == null)
                return;

            // Entries must be dictionaries with a ThiefCategory under "category" and an int under
            // "threshold", or the casts below throw.
            List<object> list = tc.Write() as List<object>;
            if (list == null)
                return;

            // Fields are zeroed first, so a thief type absent from the list shows 0.
            foreach (UIInput input in inputList)
            {
                input.value = "0";
            }
            
            // Categories other than the three thieves fall to the default case and are ignored.
            foreach (object o in list)
            {
                Dictionary<string, object> dic = (Dictionary<string, object>)o;
                ThiefCategory category = (ThiefCategory)dic["category"];
                int threshold = (int)dic["threshold"];
                switch (category)
                {
                    case ThiefCategory.ThiefA:
                        inputList[0].value = threshold.ToString();
                        break;
                    case ThiefCategory.ThiefB:
                        inputList[1].value = threshold.ToString();
                        break;
                    case ThiefCategory.ThiefC:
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

                if (text != string.Empty)
                {
                    // Convert.ToInt32 throws on non-numeric text; negatives then become 0.
                    input = System.Convert.ToInt32(text);
                    input = Mathf.Max(input, 0);
                    // Fields 0 to 5 are each capped at 20, so 35 becomes 20; a field past index 5
                    // gets no upper cap.
                    switch (i)
                    {
                        case 0:
                            input = Mathf.Min(input, 20);
                            break;
                        case 1:
                            input = Mathf.Min(input, 20);
                            break;
                        case 2:
                            input = Mathf.Min(input, 20);
                            break;
                        case 3:
                            input = Mathf.Min(input, 20);
                            break;
                        case 4:
                            input = Mathf.Min(input, 20);
                            break;
                        case 5:
                            input = Mathf.Min(input, 20);
                            break;
                    }
                    // Writing the bounded value back makes the field show exactly what is stored.
                    com.value = input.ToString();
                    if (input > 0)
                    {
                        Dictionary<string, object> dic = new Dictionary<string, object>();
                        dic.Add("threshold", (long)input);
                        // Names are chosen per index rather than from the enum's numbering, so
                        // field 0 always means ThiefA whatever value ThiefA has. Indices past 2
                        // log an error.
                        switch (i)
                        {
                            case 0:
                                dic.Add("category", System.Enum.GetName(typeof(ThiefCategory), ThiefCategory.ThiefA));
                                break;
                            case 1:
                                dic.Add("category", System.Enum.GetName(typeof(ThiefCategory), ThiefCategory.ThiefB));
                                break;
                            case 2:
                                dic.Add("category", System.Enum.GetName(typeof(ThiefCategory), ThiefCategory.ThiefC));
                                break;
                            default:
                                Logger.LogError("ThiefCategory is wrong");
                                break;
                        }
                        list.Add(dic);
                    }
                }

                i++;
            }
            
            // If no field is positive, Read is skipped and the mission keeps its earlier
            // thresholds.
            if (list.Count > 0)
            {
                ThiefClear hc = Scoreboard.instance.GetMission<ThiefClear>();
                if (hc != null)
                {
                    hc.Read(list);
                    hc.SetUI();
                }
            }
        }
    }
}
