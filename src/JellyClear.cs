/*
 * Runs a clear-all-jelly mission whose remaining amount is the static BaseHold.jellyCount. SetUI,
 * UpdateUI() and Achieve ask Scoreboard to refresh that count, and IsAchieved passes once it is
 * zero. Blocks that contain a Jelly object are mission blocks while any jelly remains. Read and
 * Write carry no data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using static Momo.PrefabNames;

public class JellyClear : Mission
{
    public override int TotalObjectiveCount { get { return BaseHold.jellyCount; } }
    
    public override void MissionStart()
    {
        base.MissionStart();
        UpdateUI();
    }

    public override bool UpdateUI(int category, int addCount)
    {
        // Both arguments are ignored; the current jelly count is shown.
        SetMissionCont(TotalObjectiveCount);
        return true;
    }

    void SetMissionCont(int count)
    {
        _inGameUI.UpdateClearMission(MissionType.JellyClear, count);
    }

    public override bool Achieve(int category, int count)
    {
        Scoreboard.instance.UpdateJellyCount();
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
        Scoreboard.instance.UpdateJellyCount();
        _inGameUI.ActivateJellyClearMission(TotalObjectiveCount);
    }

    public override void ShowMissionInfo(Action next)
    {

    }

    public override void UpdateUI()
    {
        Scoreboard.instance.UpdateJellyCount();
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
        // A block counts when it contains a Jelly object and jelly remains.
        return block != null && block.ContainObject(Momo.PrefabNames.Jelly) && TotalObjectiveCount > 0;
    }

    public override Func<BaseHold, bool> GetIsMissionBlockFunc()
    {
        // The count is read once here, so the returned predicate keeps that answer after the jelly
        // count changes. IsMissionBlock, by contrast, rereads the count on every call.
        bool hasJelly = TotalObjectiveCount > 0;
        return bh => bh != null && bh.ContainObject(Momo.PrefabNames.Jelly) && hasJelly;
    }
}
