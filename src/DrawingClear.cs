/*
 * Runs a mission that is cleared when no color tiles remain to be drawn, using the shared static
 * BaseHold.ColorTileCount instead of any per-category data. Each UI update and each Achieve asks
 * Scoreboard to recount that value from the stage, then pushes the fresh total to the in-game UI.
 */
using System.Collections;

public class DrawingClear : Mission {
    /// <summary>
    /// Reads the shared static counter, so the value is only as current as the last recount by
    /// Scoreboard.
    /// </summary>
    public override int TotalObjectiveCount { get { return BaseHold.ColorTileCount; } }

    //start init count
    public override void MissionStart() {
        base.MissionStart();

        UpdateUI();
    }

    public override bool UpdateUI(int category, int addCount)
    {
        // Category and addCount are ignored, and the current total is shown as is.
        SetMissionCont(TotalObjectiveCount);
        return true;
    }

    private void SetMissionCont(int count)
    {
        _inGameUI.UpdateClearMission(MissionType.DrawingClear, count);
    }

    //Count Update
    public override bool Achieve(int category, int count) {
        // Arguments are ignored. Achieving only triggers a recount and always returns true.
        Scoreboard.instance.UpdateColoringPossibleBaseHoldCount();
        return true;
    }

    //is achieved?, called by Scoreboard.IsAchieved.
    public override bool IsAchieved(StageControl control) {
        if (base.IsAchieved(control) == false) {
            return false;
        }

        // Cleared only once the last recount reached zero.
        if (TotalObjectiveCount > 0) {
            return false;
        }

        return true;
    }

    //start UI.
    public override void SetUI() {
        base.SetUI();
        // Recounts before activating the UI so that the widget starts with the current number.
        Scoreboard.instance.UpdateColoringPossibleBaseHoldCount();
        _inGameUI.ActivateDrawingClearMission(TotalObjectiveCount);
    }

    public override void ShowMissionInfo(System.Action next) {
        //do nothing.
    }

    //Mission Cont Update.
    public override void UpdateUI() {
        Scoreboard.instance.UpdateColoringPossibleBaseHoldCount();
        SetMissionCont(TotalObjectiveCount);
    }

    //Use stage data during loading
    public override void Read(ICollection collection) {
    }

    //Use Mission save data during wrting to File
    public override object Write() {
        // Returns null, so WriteMission stores null under this mission's key.
        return null;
    }

    public override bool IsMissionBlock(BaseHold block) {
        return block.IsNeedDrawingColorTile;
    }
}
