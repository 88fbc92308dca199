/*
 * Runs a mission that asks the player to deliver a set number of jewels for each equipment
 * category, with one Objective holding a category and its remaining count. Achieve decrements the
 * objective's count, which drives IsAchieved, Write and IsMissionBlock. The per-category
 * dictionary is a separate tally that feeds the in-game counters and IsFinishedUpdateUI.
 * MissionStart seeds the tally from the objectives, and the parameterless UpdateUI later copies
 * the objectives' counts back over it. Read loads the objectives from stage data, so it has to run
 * before MissionStart or SetUI.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CakeMove : Mission {
    /// <summary>
    /// Maps each category to the remaining count shown in the UI. Only categories seeded in
    /// MissionStart are kept here.
    /// </summary>
    private Dictionary<int, int> missionCount = new Dictionary<int, int>();

    //start init count
    public override void MissionStart() {
        base.MissionStart();
        missionCount.Clear();
        foreach (Objective it in _objectives) {
            // Dictionary.Add throws if two objectives share a category, so each category may
            // appear only once in the stage data.
            missionCount.Add(it.category, it.count);
            SetMissionCont(it.category, it.count);
        }
    }

    /// <summary>
    /// Lowers the displayed count by addCount and floors it at the base class's GetMissionInfo
    /// value for that category. For example, with a floor of 2, a count of 3 and addCount 2, the
    /// result of 1 is raised to 2. Unknown categories are ignored, and the method still returns
    /// true.
    /// </summary>
    public override bool UpdateUI(int category, int addCount) {
        if (missionCount.ContainsKey(category)) {
            missionCount[category] -= addCount;
            missionCount[category] = Mathf.Max(GetMissionInfo(category), missionCount[category]);
            SetMissionCont(category, missionCount[category]);
        }
        return true;
    }

    /// <summary>
    /// Stores the count only for categories already tracked, but pushes it to the UI for any
    /// category.
    /// </summary>
    private void SetMissionCont(int category, int count) {
        if (missionCount.ContainsKey(category)) {
            missionCount[category] = count;
        }

        _inGameUI.UpdateClearMission(MissionType.CakeMove, category, count);
    }

    //is finish? UI.
    public override bool IsFinishedUpdateUI() {
        bool finished = true;
        foreach (Objective it in _objectives) {
            if (missionCount.ContainsKey(it.category)) {
                finished &= 0 >= missionCount[it.category];
            }
        }
        return finished;
    }

    //Count Update
    public override bool Achieve(int category, int count) {
        // Changes only the first objective with a matching category, and always by one, whatever
        // count is passed.
        if (_objectives == null) {
            Logger.LogError("Objective is null, please check CakeMove mission setting.");
            return false;
        }

        foreach (Objective it in _objectives) {
            if (it.category == category) {
                it.count -= 1;
                // A count that was already 0 drops to -1 and is reset to 0 without a bonus. For
                // example, a count of 1 goes to 0 and scores the bonus, and the next call scores
                // nothing.
                if (it.count < 0) {
                    it.count = 0;
                }
                else {
                    //Score.
                    Scoreboard.instance.Record(Momo.ConstantValues.InGameScoreDefine.MissionBonus_CakeMove);
                }
                return true;
            }
        }
        return false;
    }

    //start UI.
    public override void SetUI() {
        base.SetUI();

        // The objectives are handed to the UI as an array, one entry per objective.
        if (!_objectives.IsNullOrEmpty() ){
            _inGameUI.ActivateTakeBellMission(_objectives.ToArray());
        }
    }

    public override void ShowMissionInfo(System.Action next) {
        //do nothing.
    }

    //Mission Cont Update.
    public override void UpdateUI() {
        if (_objectives == null) {
            Logger.LogError("Objective is null, please check CakeMove mission setting.");
            return;
        }

        foreach (Objective it in _objectives) {
            SetMissionCont(it.category, it.count);
        }
    }

    //is achieved?, called by Scoreboard.IsAchieved.
    public override bool IsAchieved(StageControl control) {
        if (!base.IsAchieved(control)) {
            return false;
        }

        // A missing objective list counts as achieved, after the base check has already passed.
        if (_objectives == null) {
            Logger.LogError("Objective is null, please check CakeMove mission setting.");
            return true;
        }

        foreach (Objective it in _objectives) {
            if (it.count > 0) {
                return false;
            }
        }

        return true;
    }

    //Use stage data during loading
    public override void Read(ICollection collection) {
        List<object> missions = collection as List<object>;
        if (missions == null) {
            Logger.LogError("Objective is null, please check CakeMove mission setting.");
            return;
        }
        if (_objectives != null) {
            _objectives.Clear();
            _objectives = null;
        }

        _objectives = new List<Objective>();
        foreach (var it in missions) {
            var data = (Dictionary<string, object>)it;
            Objective objective = new Objective();
            // The double cast unboxes first, so the threshold must be stored as a boxed long. Any
            // other numeric type throws.
            objective.count = (int)((long)data["threshold"]);
            // The category string must name an Equipment member and is stored as that member's
            // integer value.
            objective.category = (int)(Equipment)EnumHelper.Parse(typeof(Equipment), (string)data["category"]);
            _objectives.Add(objective);
        }
    }

    //Use Mission save data during wrting to File
    public override object Write() {
        List<object> json = new List<object>();

        if (_objectives == null) {
            Logger.Log("Objective is null, please check CakeMove mission setting.");
            return null;
        }

        foreach (Objective it in _objectives) {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data["threshold"] = it.count;
            data["category"] = (Equipment)it.category;
            json.Add(data);
        }

        return json;
    }

    /// <summary>
    /// A block qualifies when it is a Fixture holding a jewel whose equipment matches an objective
    /// that still needs jewels. Failing that, the block to its north qualifies in the same way if
    /// it holds such a jewel and is not a Fixture.
    /// </summary>
    public override bool IsMissionBlock(BaseHold block) {
        bool result = block != null && block.HasJewel() && _objectives.Exists(i => i.category == (int)block.jewel.equipment && i.count > 0) && block.baseState == BaseHoldState.Fixture;
        if (result == false) {
            var neighbor = block.GetDirection(LPDirection.North);
            result = neighbor != null && neighbor.HasJewel() && _objectives.Exists(i => i.category == (int)neighbor.jewel.equipment && i.count > 0) && neighbor.baseState != BaseHoldState.Fixture;
        }
        return result;
    }

    public override string GetStringMissionCategory(int category) {
        // An integer with no matching Equipment member prints as its number.
        return ((Equipment)category).ToString();
    }
}
