/*
 * Tracks a block-clear mission in which each objective names a block category and how many blocks
 * of it remain to clear. Achieve counts objectives down and records a score bonus per counted
 * block. A separate missionCount dictionary, seeded in MissionStart, holds the numbers shown in
 * the in-game UI, and SetMissionCont writes that dictionary and pushes the value to the UI. Read
 * and Write convert objectives to and from lists of threshold/category dictionaries, which the
 * other methods then walk.
 */
using Momo;
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using ScoreInfo = Momo.ConstantValues.InGameScoreDefine;

public class BlockClear : Mission
{
    /// <summary>
    /// Remaining count per category as displayed, kept apart from the objectives so
    /// UpdateUI(int,int) can step the display down independently of Achieve.
    /// </summary>
    Dictionary<int,int> missionCount = new Dictionary<int, int>();

    public override void MissionStart()
    {
        base.MissionStart();
        missionCount.Clear();
        foreach (Objective obj in _objectives)
        {
            // Categories must be distinct: Dictionary.Add throws on a repeated key.
            missionCount.Add(obj.category, obj.count);
            SetMissionCont(obj.category, obj.count);
        }
    }

    /// <summary>
    /// Lowers the shown count for a tracked category by addCount, but not below what GetMissionInfo
    /// returns for it. Example: shown 5, addCount 4, floor 2 gives max(2, 1) = 2. Untracked
    /// categories are ignored, and the result is true either way.
    /// </summary>
    public override bool UpdateUI(int category, int addCount)
    {
           
        if (missionCount.ContainsKey(category))
        {
            missionCount[category]-= addCount;
            missionCount[category] = Mathf.Max(GetMissionInfo(category), missionCount[category]);
            SetMissionCont(category, missionCount[category]);
        }
        return true;
    }

    void SetMissionCont(int category, int count)
    {
        // The dictionary is only updated for a tracked category, yet the UI is told about any
        // category passed in.
        if (missionCount.ContainsKey(category))
        {
            missionCount[category] = count;
        }
        _inGameUI.UpdateClearMission(MissionType.BlockClear, category, count);
    }

    /// <summary>
    /// True when each tracked objective category shows zero or less; categories missing from
    /// missionCount are skipped, and no objectives yields true.
    /// </summary>
    public override bool IsFinishedUpdateUI()
    {
        bool isFin = true;

        foreach (Objective obj in _objectives)
        {

            if (missionCount.ContainsKey(obj.category))
                isFin &= (0 >= missionCount[obj.category]);
        }

        return isFin;
    }

    /// <summary>
    /// The count argument is not used: each call takes one from the first objective with the
    /// category. Example: count 1 becomes 0 and records MissionBonus_BlockClear, while count 0
    /// becomes -1, is reset to 0 and records nothing. A matching category returns true even with
    /// nothing left.
    /// </summary>
    public override bool Achieve(int category, int count)
    {
        if (_objectives == null)
        {
            Logger.LogError($"Objective is null, please check BlockClear mission setting.");
            return false;
        }


        foreach (Objective obj in _objectives)
        {
            if (obj.category == category)
            {
                --obj.count;
                if (obj.count < 0) { obj.count = 0; } else{
                    Scoreboard.instance.Record(ScoreInfo.MissionBonus_BlockClear);
                }
                return true;
            }
        }

        return false;
    }

    public override bool IsAchieved(StageControl control)
    {
        if (!base.IsAchieved(control))
            return false;

        if (_objectives == null)
        {
            Logger.LogError($"Objective is null, please check BlockClear mission setting.");
            return true;
        }
        foreach (Objective obj in _objectives)
            if (obj.count > 0)
                return false;

        return true;
    }

    public override void SetUI()
    {
        base.SetUI();


        if (!_objectives.IsNullOrEmpty() && _inGameUI != null)
        {
            _inGameUI.ActivateBlockClearMission(_objectives.ToArray());
        }
    }

    public override void ShowMissionInfo(Action next)
    {
    }

    /// <summary>
    /// Resyncs the display from the objectives, replacing whatever UpdateUI(int,int) set with the
    /// counts Achieve has kept.
    /// </summary>
    public override void UpdateUI()
    {
        if (_objectives == null)
        {
            Logger.LogError($"Objective is null, please check BlockClear mission setting.");
            return;
        }

        
        foreach (Objective obj in _objectives)
        {
            SetMissionCont(obj.category, obj.count);
        }
    }

    public override void Read(ICollection collection)
    {
        var clearObjective = collection as List<object>;
        if (clearObjective == null)
        {
            Logger.LogError("Objective is null, please check BlockClear mission setting.");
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
            // The threshold arrives boxed as long, and unboxing must use that exact type before
            // narrowing to int.
            int threshold = (int)(long)objInfo["threshold"];
            string category = (string)objInfo["category"];

            objective.count = threshold;
            // The category string is parsed as a Category name and stored as its integer value.
            objective.category = (int)(Category)EnumHelper.Parse(typeof(Category), category);

            _objectives.Add(objective);
        }

        if (_objectives.Count <= 0)
        {
            Logger.LogError($"[BlockClear]Loading Clear Objective failed");
        }
    }

    public override object Write()
    {
        var clearObjective = new List<object>();
        if (_objectives == null)
        {
            Logger.Log($"Objective is null, please check BlockClear mission setting.");
            // With no objectives this returns null rather than an empty list.
            return _objectives;
        }

        foreach (Objective val in _objectives)
        {
            Dictionary<string, object> objInfo = new Dictionary<string, object>();
            objInfo["threshold"] = val.count;
            objInfo["category"] = (Category)val.category;

            clearObjective.Add(objInfo);
        }

        return clearObjective;
    }

    public override bool IsMissionBlock(BaseHold block)
    {
        // A block is a mission block only while its category still has a positive count, so blocks
        // of a finished category return false.
        return _objectives != null && block != null && _objectives.Exists(i => i.category == (int)block.category && i.count > 0);
    }

    public override string GetStringMissionCategory(int category)
    {
        // Shown categories are one-based: category 0 yields "1".
        return $"{category+1}";
    }
}
