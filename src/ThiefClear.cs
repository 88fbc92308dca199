/*
 * Tracks a mission of catching thieves by category, with one objective per category. Read loads
 * each objective's starting count into both initCount and count. Achieve lowers the matching
 * count, and IsAchieved passes once every count is zero. SetUI is overridden to do nothing, so the
 * base grade-score setup and its UI lookup do not run for this mission.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class ThiefClear : Mission
{
    public override bool Achieve(int category, int count)
    {
        if (_objectives == null)
        {
            Logger.LogError("Objective is null, please check ThiefClear mission setting.");
            return false;
        }

        foreach (var v in _objectives)
        {
            if (v.category == category)
            {
                // A count of zero or less still removes one. For example, count 3 on an objective
                // at 5 leaves 2, and count 0 leaves 4. The result is clamped at zero, and only the
                // first matching objective changes.
                v.count -= ((count <= 0) ? 1 : count);
                if (v.count < 0)
                {
                    v.count = 0;
                }
                UpdateUI();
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
            Logger.LogError("Objective is null, please check ThiefClear mission setting.");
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

    }

    public override void ShowMissionInfo(Action next)
    {

    }

    public override void UpdateUI()
    {
        if (_objectives == null)
        {
            Logger.LogError("Objective is null, please check ThiefClear mission setting.");
            return;
        }
    }

    public override void Read(ICollection collection)
    {
        List<object> data = collection as List<object>;

        // Anything but a list logs an error and keeps the existing objectives.
        if (data == null)
        {
            Logger.LogError("Objective is null, please check ThiefClear mission setting.");
            return;
        }

        else if (_objectives != null)
        {
            _objectives.Clear();
            _objectives = null;
        }

        _objectives = new List<Objective>();

        foreach (object objective in data)
        {
            Dictionary<string, object> targetInfo = (Dictionary<string, object>)objective;
            Objective obj = new Objective();
            // Convert.ToInt32 accepts any convertible number, unlike the unboxing casts used by
            // the egg and hyper missions.
            obj.initCount = Convert.ToInt32(targetInfo["threshold"]);
            obj.count = obj.initCount;
            obj.category = (int)(ThiefCategory)EnumHelper.Parse(typeof(ThiefCategory), ((string)targetInfo["category"]));
            _objectives.Add(obj);
        }
    }

    public override object Write()
    {
        List<object> data = new List<object>();

        if (_objectives == null)
        {
            Logger.Log("Objective is null, please check ThiefClear mission setting.");
            return null;
        }

        foreach (var objective in _objectives)
        {
            Dictionary<string, object> targetInfo = new Dictionary<string, object>();
            // Writes the current count, not initCount, so a Write made during play records the
            // remaining amount.
            targetInfo["threshold"] = objective.count;
            targetInfo["category"] = (ThiefCategory)objective.category;
            data.Add(targetInfo);
        }

        return data;
    }
}
