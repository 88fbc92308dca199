/*
 * Tracks a mission of clearing jewel boxes held in egg fixtures, with one objective per box
 * category. Read loads the objectives from a list of dictionaries and Write produces the same
 * shape. Achieve lowers an objective's count when a box of its category is cleared, and IsAchieved
 * passes once every count is zero. Separately, missionCount holds the number shown in the UI for
 * each category: MissionStart seeds it from the objectives, UpdateUI(category, addCount) steps it
 * down, and IsFinishedUpdateUI reports when every shown count has reached zero. MissionStart has
 * to run before the per-category UpdateUI, because that method ignores categories missing from
 * missionCount.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class EggClear : Mission
{
    /// <summary>
    /// boxObject and box hold the results of the last IsMissionBlock call that reached an egg
    /// block, and only that method writes them.
    /// </summary>
    GameObject boxObject;
    MoonosJewelBox box = null;
    /// <summary>
    /// Holds the shown remaining count for each category. UpdateUI(category, addCount) steps it
    /// down, while Achieve steps down the objective counts.
    /// </summary>
    Dictionary<int, int> missionCount = new Dictionary<int, int>();
    
    public override void MissionStart()
    {
        base.MissionStart();
        // Clearing first lets a repeated start reseed the counts. Dictionary.Add still throws if
        // two objectives share a category.
        missionCount.Clear();
        foreach (var v in _objectives)
        {
            missionCount.Add(v.category, v.count);
            SetMissionCont(v.category, v.count);
        }
    }
    
    public override bool UpdateUI(int category, int addCount)
    {
        if (missionCount.ContainsKey(category))
        {
            // The shown count never drops below the objective's current count. For example, shown
            // 5, addCount 2 and objective count 4 give Max(4, 3) = 4, so the display stops at what
            // Achieve has recorded.
            missionCount[category] -= addCount;
            missionCount[category] = Mathf.Max(GetMissionInfo(category), missionCount[category]);
            SetMissionCont(category, missionCount[category]);
        }
        return true;
    }

    void SetMissionCont(int category, int count)
    {
        // This repeats the store its callers rely on, so the call from UpdateUI() keeps
        // missionCount equal to the objective counts. A category that is not in missionCount is
        // still sent to the UI.
        if (missionCount.ContainsKey(category))
        {
            missionCount[category] = count;
        }
        _inGameUI.UpdateClearMission(MissionType.EggClear, category, count);
    }
    
    public override bool IsFinishedUpdateUI()
    {
        var retult = true;
        foreach (var v in _objectives)
        {
            if (missionCount.ContainsKey(v.category))
            {
                // Categories not in missionCount are skipped, so with no objectives the result is
                // true.
                retult &= 0 >= missionCount[v.category];
            }
        }
        return retult;
    }
    
    public override bool Achieve(int category, int count)
    {
        if (_objectives == null)
        {
            Logger.LogError("Objective is null, please check EggClear mission setting.");
            return false;
        }

        foreach (var v in _objectives)
        {
            if (v.category == category)
            {
                // Only the first objective with a matching category is lowered, by one whatever
                // count is passed, and it stops at zero. The method returns false when no
                // objective matches.
                v.count--;
                if (v.count < 0)
                {
                    v.count = 0;
                }
                return true;
            }
        }

        return false;
    }

    public override void SetUI()
    {
        base.SetUI();
        if (!_objectives.IsNullOrEmpty())
        {
            _inGameUI.ActivateEggClearMission(_objectives.ToArray());
        }
    }

    public override void ShowMissionInfo(Action next)
    {

    }

    public override void UpdateUI()
    {
        if (_objectives == null)
        {
            Logger.LogError("Objective is null, please check EggClear mission setting.");
            return;
        }

        foreach (var v in _objectives)
        {
            SetMissionCont(v.category, v.count);
        }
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
            Logger.LogError("Objective is null, please check EggClear mission setting.");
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

    public override void Read(ICollection collection)
    {
        // Expects a list of dictionaries; anything else logs and leaves the current objectives
        // untouched.
        List<object> data = collection as List<object>;

        if (data == null)
        {
            Logger.LogError("Objective is null, please check EggClear mission setting.");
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
            // threshold must be a boxed long, because unboxing straight to long throws
            // InvalidCastException for any other boxed type, such as an int. category is a name
            // parsed into a jewel box category and stored as its int value.
            obj.count = (int)((long)targetInfo["threshold"]);
            obj.category = (int)(MoonosJewelBox.CATEGORY)EnumHelper.Parse(typeof(MoonosJewelBox.CATEGORY), ((string)targetInfo["category"]));
            _objectives.Add(obj);
        }
    }

    public override object Write()
    {
        List<object> data = new List<object>();

        if (_objectives == null)
        {
            Logger.LogError("Objective is null, please check EggClear mission setting.");
            return null;
        }

        foreach (var objective in _objectives)
        {
            Dictionary<string, object> targetInfo = new Dictionary<string, object>();
            targetInfo["threshold"] = objective.count;
            // Writes the current count, not the loaded threshold, and the category as an enum
            // value rather than a name string.
            targetInfo["category"] = (MoonosJewelBox.CATEGORY)objective.category;
            data.Add(targetInfo);
        }

        return data;
    }

    public override bool IsMissionBlock(BaseHold block)
    {
        if (block != null && block.fixtureCategory == FixtureCategory.Egg && _objectives != null)
        {
            // Only egg fixtures qualify. Such a block is a mission block when it holds a jewel box
            // whose category has an objective with a count above zero.
            boxObject = block.GetContainObject(Momo.PrefabNames.MoonosJewelBox);
            box = boxObject == null ? null : boxObject.GetComponent<MoonosJewelBox>();

            return box != null && _objectives.Exists(i => i.category == (int)box.category && i.count > 0);
        }
        return false;
    }
    
    public override string GetStringMissionCategory(int category)
    {
        return ((MoonosJewelBox.CATEGORY)category).ToString();
    }
}
