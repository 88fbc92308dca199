/*
 * Tracks a mission of clearing special blocks grouped into hyper categories, with one objective
 * per category. GetCategory folds the four-in-a-row variants into Four and everything except I,
 * TargetBall and BoomBall into Normal. Both Achieve and IsMissionBlock compare objectives against
 * that folded value. Achieve lowers the matching objective and records a score bonus while the
 * count stays non-negative, and IsAchieved passes once every count is zero. missionCount holds the
 * number shown in the UI for each category; MissionStart seeds it and UpdateUI(category, addCount)
 * steps it down.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

using static Momo.ConstantValues;

public class HyperClear : Mission
{
    Dictionary<int, int> missionCount = new Dictionary<int, int>();
    
    public override void MissionStart()
    {
        base.MissionStart();
        missionCount.Clear();
        foreach (var v in _objectives)
        {
            // Add throws if two objectives share a category.
            missionCount.Add(v.category, v.count);
            SetMissionCont(v.category, v.count);
        }
    }
    
    public override bool UpdateUI(int category, int addCount)
    {
        if (missionCount.ContainsKey(category))
        {
            missionCount[category] -= addCount;
            // Floors the shown count at the objective's current count. For example, shown 3,
            // addCount 2 and objective count 2 give Max(2, 1) = 2.
            missionCount[category] = Mathf.Max(GetMissionInfo(category), missionCount[category]);
            SetMissionCont(category, missionCount[category]);
        }
        return true;
    }

    void SetMissionCont(int category, int count)
    {
        // A category that is not in missionCount is still passed to the UI.
        if (missionCount.ContainsKey(category))
        {
            missionCount[category] = count;
        }
        _inGameUI.UpdateClearMission(MissionType.HyperClear, category, count);
    }

    public static HyperCategory GetCategory(HyperCategory category)
    {
        // Any category not listed below, Normal included, maps to Normal. For example, FourVrt
        // returns Four and TargetBall returns TargetBall.
        HyperCategory cate = HyperCategory.Normal;
        switch (category)
        {
            case HyperCategory.I:
            case HyperCategory.TargetBall:
            case HyperCategory.BoomBall:
                cate = category;
                break;
            case HyperCategory.Four:
            case HyperCategory.FourAsc:
            case HyperCategory.FourDsc:
            case HyperCategory.FourDia:
            case HyperCategory.FourVrt:
                cate = HyperCategory.Four;
                break;
            default:
                break;
        }

        return cate;
    }

    public override bool Achieve(int category, int count)
    {
        if (_objectives == null)
        {
            Logger.LogError("Objective is null, please check HyperClear mission setting.");
            return false;
        }

        foreach (var v in _objectives)
        {
            // The incoming category is folded first, so a FourDia clear lowers a Four objective.
            if (v.category == (int)GetCategory((HyperCategory)category))
            {
                v.count--;
                // The bonus is recorded only when the decrement stays at zero or above. A count of
                // 1 becomes 0 and scores; a count of 0 becomes -1, is reset to 0 and scores
                // nothing.
                if (v.count < 0)
                {
                    v.count = 0;
                }
                else
                {
                    Scoreboard.instance.Record(InGameScoreDefine.MissionBonus_HyperClear);
                }
                return true;
            }
        }

        return false;
    }

    public override bool IsAchieved(StageControl control)
    {
        if (!base.IsAchieved(control))
        {
            return false;
        }

        // Null objectives log an error and count as achieved once the base check has passed.
        if (_objectives == null)
        {
            Logger.LogError("Objective is null, please check HyperClear mission setting.");
            return true;
        }

        foreach (var v in _objectives)
        {
            if (v.count > 0)
            {
                return false;
            }
        }
        return true;
    }

    public override void SetUI()
    {
        base.SetUI();
        if (!_objectives.IsNullOrEmpty())
        {
            _inGameUI.ActivateHyperBlockClearMission(_objectives.ToArray());
        }
    }

    public override void ShowMissionInfo(Action next)
    {

    }

    public override void UpdateUI()
    {
        if (_objectives == null)
        {
            Logger.LogError("Objective is null, please check HyperClear mission setting.");
            return;
        }

        foreach (var v in _objectives)
        {
            SetMissionCont(v.category, v.count);
        }
    }

    public override void Read(ICollection collection)
    {
        List<object> data = collection as List<object>;

        // Anything but a list logs an error and keeps the existing objectives.
        if (data == null)
        {
            Logger.LogError("Objective is null, please check HyperClear mission setting.");
            return;
        }

        else if (_objectives != null)
        {
            _objectives.Clear();
            _objectives = null;
        }

        _objectives = new List<Objective>();

        foreach (var objective in data)
        {
            var targetInfo = (Dictionary<string, object>)objective;
            Objective obj = new Objective();
            // threshold must be a boxed long for the unboxing cast to succeed.
            obj.count = (int)((long)(targetInfo["threshold"]));
            obj.category = (int)(HyperCategory)EnumHelper.Parse(typeof(HyperCategory), ((string)targetInfo["category"]));
            _objectives.Add(obj);
        }
    }

    public override object Write()
    {
        List<object> data = new List<object>();

        if (_objectives == null)
        {
            Logger.LogError("Objective is null, please check HyperClear mission setting.");
            return null;
        }

        foreach (var objective in _objectives)
        {
            Dictionary<string, object> targetInfo = new Dictionary<string, object>();
            targetInfo["threshold"] = objective.count;
            // Writes the current count and the category as an enum value.
            targetInfo["category"] = (HyperCategory)objective.category;
            data.Add(targetInfo);
        }

        return data;
    }

    public override bool IsMissionBlock(BaseHold block)
    {
        // Compares the block's folded hyper category, so a block of any Four variant matches a
        // Four objective whose count is above zero.
        return _objectives != null && block != null && _objectives.Exists(i => i.category == (int)GetCategory(block.hyperCategory) && i.count > 0);
    }
    
    public override string GetStringMissionCategory(int category)
    {
        return ((HyperCategory)category).ToString();
    }
}
