/*
 * Runs a mission of clearing a set number of blocks, tracked by one goal count. Achieve lowers
 * GoalCount by one per call, and IsAchieved passes once it reaches zero or below. missionCount is
 * the number shown in the UI; MissionStart seeds it from GoalCount and UpdateUI(category,
 * addCount) steps it down. Read and Write carry the goal under the key total.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TornadoClear : Mission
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

    int missionCount; // TornadoClear 진행도
    
    public override int TotalObjectiveCount { get { return GoalCount; } }

    private void Awake()
    {
        // The goal defaults to 10 until Read replaces it.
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
        // Floored at the remaining goal. For example, shown 5, addCount 2 and a goal of 4 give
        // Max(4, 3) = 4.
        missionCount = Mathf.Max(TotalObjectiveCount, missionCount);

        SetMissionCont(missionCount);
        return true;
    }

    void SetMissionCont(int count)
    {
        missionCount = count;
        _inGameUI.UpdateClearMission(MissionType.TornadoClear, count);
    }

    public override bool Achieve(int category, int count)
    {
        // GoalCount is not clamped, so extra clears push it below zero; the method returns false
        // either way.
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
        _inGameUI.ActivateTornadoClearMission(TotalObjectiveCount);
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
            // Convert.ToInt32 accepts any convertible numeric value.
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
        // Blocks whose IsBaram flag is set qualify while the goal is above zero.
        return block != null && block.IsBaram && TotalObjectiveCount > 0;
    }
}
