/*
 * Edits the hyper-clear mission's thresholds, one field per hyper category, with fields 2, 7 and 8
 * tied to no category. Refresh writes each threshold from the mission into the field for its
 * category. Submitting reads each field, clamps it to 0..maxHyperCount and sends the positive ones
 * to the mission's Read before SetUI redraws it. Both directions name the categories explicitly,
 * so the mapping does not depend on HyperCategory's numeric values.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DorroRa.Tool
{
    public class UIMapToolMissionContents_HyperClear : UIMapToolMissionContents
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

            HyperClear hc = Scoreboard.instance.GetMission<HyperClear>();
            if (hc == null)
                return;

            // Write must yield dictionaries with a HyperCategory under "category" and an int under
            // "threshold"; other shapes return early or throw at the casts.
            List<object> list = hc.Write() as List<object>;
            if (list == null)
                return;

            // Zeroing first leaves 0 in fields whose category is absent, and in fields 2, 7 and 8,
            // which no case below ever fills.
            foreach (UIInput input in inputList)
            {
                input.value = "0";
            }
            
            foreach (object o in list)
            {
                Dictionary<string, object> dic = (Dictionary<string, object>)o;
                HyperCategory category = (HyperCategory)dic["category"];
                int threshold = (int)dic["threshold"];
                // The field indices skip 2, 7 and 8, so inputList needs at least 11 entries once
                // TargetBall or BoomBall appear. For example, a BoomBall threshold of 4 lands in
                // inputList[10] as "4".
                switch (category)
                {
                    case HyperCategory.Four:
                        inputList[0].value = threshold.ToString();
                        break;
                    case HyperCategory.I:
                        inputList[1].value = threshold.ToString();
                        break;
                    case HyperCategory.CombFF:
                        inputList[3].value = threshold.ToString();
                        break;
                    case HyperCategory.CombFI:
                        inputList[4].value = threshold.ToString();
                        break;
                    case HyperCategory.CombFT:
                        inputList[5].value = threshold.ToString();
                        break;
                    case HyperCategory.CombII:
                        inputList[6].value = threshold.ToString();
                        break;
                    case HyperCategory.TargetBall:
                        inputList[9].value = threshold.ToString();
                        break;
                    case HyperCategory.BoomBall:
                        inputList[10].value = threshold.ToString();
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
                    // Convert.ToInt32 throws on non-numeric text. The result is held to
                    // 0..maxHyperCount and written back, so the field shows the value actually
                    // used.
                    input = System.Convert.ToInt32(text);
                    input = Mathf.Max(input, 0);
                    input = Mathf.Min(input, MapInfoTool.instance.maxHyperCount);
                    com.value = input.ToString();
                    // Only positive counts are sent; a 0 field drops that category from the
                    // mission data.
                    if (input > 0)
                    {
                        Dictionary<string, object> dic = new Dictionary<string, object>();
                        dic.Add("threshold", (long)input);
                        // Field index i picks the category name: 0 is Four, 1 is I, 3 to 6 are the
                        // four Comb kinds, 9 is TargetBall and 10 is BoomBall. Indices 2, 7 and 8
                        // add no name, and any index past 10 logs an error.
                        switch (i)
                        {
                            case 0:
                                dic.Add("category", System.Enum.GetName(typeof(HyperCategory), HyperCategory.Four));
                                break;
                            case 1:
                                dic.Add("category", System.Enum.GetName(typeof(HyperCategory), HyperCategory.I));
                                break;
                            case 2:
                                break;
                            case 3:
                                dic.Add("category", System.Enum.GetName(typeof(HyperCategory), HyperCategory.CombFF));
                                break;
                            case 4:
                                dic.Add("category", System.Enum.GetName(typeof(HyperCategory), HyperCategory.CombFI));
                                break;
                            case 5:
                                dic.Add("category", System.Enum.GetName(typeof(HyperCategory), HyperCategory.CombFT));
                                break;
                            case 6:
                                dic.Add("category", System.Enum.GetName(typeof(HyperCategory), HyperCategory.CombII));
                                break;
                            case 7:
                                break;
                            case 8:
                                break;
                            case 9:
                                dic.Add("category", System.Enum.GetName(typeof(HyperCategory), HyperCategory.TargetBall));
                                break;
                            case 10:
                                dic.Add("category", System.Enum.GetName(typeof(HyperCategory), HyperCategory.BoomBall));
                                break;
                            default:
                                Logger.LogError("HyperCategory is wrong");
                                break;
                        }
                        
                        list.Add(dic);
                    }
                }

                i++;
            }
            
            // When no field is positive, Read is skipped and the mission keeps its earlier
            // thresholds.
            if (list.Count > 0)
            {
                HyperClear hc = Scoreboard.instance.GetMission<HyperClear>();
                if (hc != null)
                {
                    hc.Read(list);
                    hc.SetUI();
                }
            }
        }
    }
}
