/*
 * Runs a reach-a-target-score mission. The current score and the target are held in SecInt fields
 * and convert implicitly to and from int. UpdateScore copies the latest score in and refreshes the
 * UI, and IsAchieved passes once the score reaches the target. Read and Write carry only the
 * target, under the key score.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using System.Collections;

public class GoalScore : Mission
{
    private DorroRa.SecInt _score;
    private DorroRa.SecInt _dest;

    public int score
    {
        get
        {
            return _score;
        }
        set
        {
            _score = value;
        }
    }

    public int dest
    {
        get
        {
            return _dest;
        }
        set
        {
            _dest = value;
        }
    }

    public override int TotalObjectiveCount
    {
        get
        {
            // Goes negative once the score passes the target: 5200 against 5000 gives -200.
            return dest - score;
        }
    }

    private void Awake()
    {
        _score = new DorroRa.SecInt(0);
        // The target defaults to 5000 until Read or SetGoalScoreByMapTool replaces it.
        _dest = new DorroRa.SecInt(5000);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        _score = null;
        _dest = null;
    }

    public override bool Achieve(int category, int count)
    {
        return false;
    }

    public override bool IsAchieved(StageControl control)
    {
        return score >= dest;
    }

    public override void SetUI()
    {
        base.SetUI();
        _inGameUI.ActivateGoalScoreMission(dest);
    }

    public override void ShowMissionInfo(Action next)
    {

    }

    public override void UpdateScore(int curScore)
    {
        base.UpdateScore(curScore);
        score = curScore;
        UpdateUI();
    }

    public override void UpdateUI()
    {
        if (_inGameUI != null)
        {
            _inGameUI.UpdateGoalScore(score, dest);
        }
    }

    public override void Read(ICollection collection)
    {
        Dictionary<string, object> data = collection as Dictionary<string, object>;

        if (data != null && data.ContainsKey("score"))
        {
            // The value must be a boxed long, or the unboxing cast throws.
            dest = (int)(long)data["score"];
        }
    }

    public override object Write()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data["score"] = dest;
        return data;
    }

    public void SetGoalScoreByMapTool(int goalScore)
    {
        dest = goalScore;
        // SetUI is run again so the UI shows the new target.
        SetUI();
    }
}
