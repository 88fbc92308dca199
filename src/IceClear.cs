/*
 * Runs a clear-all-ice mission whose remaining amount is the static BaseHold.IceCount rather than
 * an objective list. SetUI, UpdateUI() and Achieve ask Scoreboard to refresh that count, and
 * IsAchieved passes once it reaches zero. Read and Write carry no data.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class IceClear : Mission
{
    public override int TotalObjectiveCount { get { return BaseHold.IceCount; } }
    
    public override void MissionStart()
    {
        base.MissionStart();
        UpdateUI();
    }
    
    public override bool UpdateUI(int category, int addCount)
    {
        // Ignores both arguments and shows the ice count as it currently stands.
        SetMissionCont(TotalObjectiveCount);
        return true;
    }

    void SetMissionCont(int count)
    {
        _inGameUI.UpdateClearMission(MissionType.IceClear, count);
    }
    
    public override bool Achieve(int category, int count)
    {
        // Refreshes the count and returns true.
        Scoreboard.instance.UpdateIceBaseHoldCount();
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
        Scoreboard.instance.UpdateIceBaseHoldCount();
        _inGameUI.ActivateIceClearMission(TotalObjectiveCount);
    }

    public override void ShowMissionInfo(Action next)
    {

    }

    public override void UpdateUI()
    {
        Scoreboard.instance.UpdateIceBaseHoldCount();
        this.SetMissionCont(this.TotalObjectiveCount);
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
        // Only NormalPak fixtures count, and only while some ice remains.
        return block != null && block.fixtureCategory == FixtureCategory.NormalPak && TotalObjectiveCount > 0;
    }
}
