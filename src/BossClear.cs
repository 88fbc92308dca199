/*
 * Tracks a boss mission that counts progress upward: each objective has a target initCount taken
 * from the threshold setting and a count that starts at zero. Achieve adds progress for a matching
 * boss category and clamps it at the target, GetAchivedRatio reports count over target, and
 * IsAchieved passes once every objective reaches its target. Read and Write convert objectives to
 * and from threshold/category dictionaries using BossCategory names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Momo;

public class BossClear : Mission
{
    public override bool Achieve(int category, int count)
    {
        if (_objectives == null)
        {
            Logger.LogError($"Objective is null, please check BossClear mission setting.");
            return false;
        }


        foreach (Objective obj in _objectives)
        {
            if (obj.category == category)
            {
                // A non-positive count still adds one. Example: initCount 3, count 2, Achieve(cat,
                // 5) gives 7, clamped to 3.
                obj.count += count <= 0 ? 1 : count;
                if (obj.count >= obj.initCount)
                {
                    obj.count = obj.initCount;
                }

                UpdateUI();
                return true;
            }
        }

        return false;
    }

    public override float GetAchivedRatio(int category)
    {
        if (_objectives == null)
        {
            Logger.LogError($"Objective is null, please check BossClear mission setting.");
            return 0;
        }

        foreach (Objective obj in _objectives)
        {
            if (obj.category == category)
            {
                // Float division, so count 1 of 4 gives 0.25; with initCount and count both 0 it
                // yields NaN instead of throwing.
                return (float)obj.count / (float)obj.initCount;
            }
        }

        Logger.Log("GetAchivedRatio return 0");
        return 0;
    }

    public override bool IsAchieved(StageControl control)
    {
        if (!base.IsAchieved(control))
            return false;

        if (_objectives == null)
        {
            Logger.LogError($"Objective is null, please check BossClear mission setting.");
            return true;
        }

        // An objective with threshold 0 is met from the start, since 0 is not below 0.
        foreach (Objective obj in _objectives)
            if (obj.count < obj.initCount)
                return false;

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
            Logger.LogError($"Objective is null, please check BossClear mission setting.");
            return;
        }

        foreach (Objective obj in _objectives)
        {
            if (obj.initCount != 0) return;
        }

    }

    public override void Read(ICollection collection)
    {
        var clearObjective = collection as List<object>;
        if (clearObjective == null)
        {
            Logger.LogError($"Objective is null, please check BossClear mission setting.");
            return;
        }

        if (_objectives != null)
        {
            _objectives.Clear();
            _objectives = null;
        }

        _objectives = new List<Objective>();
        foreach (Dictionary<string, object> objInfo in clearObjective)
        {
            var objective = new Objective();
            // The threshold, boxed as long, becomes the target; count starts at zero so progress
            // begins empty.
            objective.initCount = (int)(long)objInfo["threshold"];

            objective.count = 0;
            objective.category = (int)(BossCategory)EnumHelper.Parse(typeof(BossCategory), (string)objInfo["category"]);
            _objectives.Add(objective);

            Logger.Log("Set Boss Category : " + objective.category);
        }

    }

    public override object Write()
    {
        var clearObjective = new List<object>();
        if (_objectives == null)
        {
            Logger.LogError($"Objective is null, please check BossClear mission setting.");
            // Returns null when there are no objectives.
            return _objectives;
        }

        foreach (Objective obj in _objectives)
        {
            Dictionary<string, object> objInfo = new Dictionary<string, object>();
            objInfo["threshold"] = obj.initCount;
            objInfo["category"] = (BossCategory)obj.category;

            clearObjective.Add(objInfo);
        }

        return clearObjective;
    }
}
