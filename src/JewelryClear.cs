/*
 * Runs a mission of collecting a set number of jewelry pieces, tracked by one goal count rather
 * than by category objectives. Achieve lowers GoalCount by one per call, and IsAchieved passes
 * once the count is zero or below. missionCount is the number shown in the UI. MissionStart seeds
 * it from GoalCount, UpdateUI(category, addCount) steps it down without letting it fall under
 * GoalCount, and IsFinishedUpdateUI reports when it reaches zero.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

using static Momo.PrefabNames;

public class JewelryClear : Mission
{
    DorroRa.SecInt goalCount;
    public int GoalCount
    {
        get
        {
            return goalCount;
        }
        set
        {
            goalCount = value;
        }
    }

    int missionCount; // JewelryClear 진행도

    public override int TotalObjectiveCount { get { return GoalCount; } }

    private void Awake()
    {
        // The goal defaults to 10 until Read sets it from the total key.
        goalCount = new DorroRa.SecInt(10);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        goalCount = null;
    }

    public override void MissionStart()
    {
        base.MissionStart();

        missionCount = GoalCount;
        SetMissionCont(missionCount);
    }
    
    public override bool UpdateUI(int category, int addCount)
    {
        missionCount -= addCount;
        // The shown count never falls below the remaining goal. For example, shown 6, addCount 3
        // and a goal of 4 give Max(4, 3) = 4.
        missionCount = Mathf.Max(TotalObjectiveCount, missionCount);

        SetMissionCont(missionCount);
        return true;
    }

    void SetMissionCont(int count)
    {
        missionCount = count;
        _inGameUI.UpdateClearMission(MissionType.JewelryClear, count);
    }
    
    public override bool IsFinishedUpdateUI()
    {
        return missionCount <= 0;
    }
    
    public override bool Achieve(int category, int count)
    {
        // GoalCount is not clamped and can go below zero; the method returns false either way.
        GoalCount--;
        return false;
    }

    public override bool IsAchieved(StageControl control)
    {
        if (!base.IsAchieved(control))
        {
            return false;
        }

        if (GoalCount > 0)
        {
            return false;
        }
        return true;
    }

    public override void SetUI()
    {
        base.SetUI();
        _inGameUI.ActivateJewelryClearMission(TotalObjectiveCount);
    }

    public override void ShowMissionInfo(Action next)
    {

    }

    public override void UpdateUI()
    {
        SetMissionCont(GoalCount);
    }

    public override void Read(ICollection collection)
    {
        Dictionary<string, object> data = collection as Dictionary<string, object>;

        if (data != null && data.ContainsKey("total"))
        {
            // Convert.ToInt32 accepts any convertible numeric value here.
            GoalCount = Convert.ToInt32(data["total"]);
        }
    }

    public override object Write()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data["total"] = GoalCount;
        return data;
    }

    public override bool IsMissionBlock(BaseHold block)
    {
        return block != null && block.ContainObject(Momo.PrefabNames.Jewelry) && TotalObjectiveCount > 0;
    }
}
