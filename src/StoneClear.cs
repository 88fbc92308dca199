/*
 * Runs a clear-all-stone mission whose remaining amount is the static BaseHold.StoneCount. SetUI,
 * UpdateUI() and Achieve ask Scoreboard to refresh that count, and IsAchieved passes once it is
 * zero. Stone fixtures are mission blocks while any stone remains. Read and Write carry no data.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class StoneClear : Mission
{
    public override int TotalObjectiveCount { get { return BaseHold.StoneCount; } }
    
    public override void MissionStart()
    {
        base.MissionStart();
        UpdateUI();
    }

    public override bool UpdateUI(int category, int addCount)
    {
        // Both arguments are ignored; the current stone count is shown.
        SetMissionCont(TotalObjectiveCount);
        return true;
    }

    void SetMissionCont(int count)
    {
        _inGameUI.UpdateClearMission(MissionType.StoneClear, count);
    }

    public override bool Achieve(int category, int count)
    {
        // Refreshes the count and returns true.
        Scoreboard.instance.UpdateStoneCount();
        return true;
    }

    public override bool IsAchieved(StageControl control)
    {
        if (!base.IsAchieved(control))
        {
            return false;
        }

        if (TotalObjectiveCount > 0)
        {
            return false;
        }
        
        return true;
    }

    public override void SetUI()
    {
        base.SetUI();
        Scoreboard.instance.UpdateStoneCount();
        _inGameUI.ActivateStoneClearMission(TotalObjectiveCount);
    }

    public override void ShowMissionInfo(Action next)
    {

    }

    public override void UpdateUI()
    {
        Scoreboard.instance.UpdateStoneCount();
        SetMissionCont(TotalObjectiveCount);
    }

    public override void Read(ICollection collection)
    {
        
    }

    public override object Write()
    {
        return null;
    }

    public override bool IsMissionBlock(BaseHold block)
    {
        // Only Stone fixtures qualify, and only while the count is above zero.
        return block != null && block.fixtureCategory == FixtureCategory.Stone && TotalObjectiveCount > 0;
    }
}
