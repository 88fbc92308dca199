/*
 * Base component for stage missions. Awake caches the scoreboard and its in-game UI. SetUI looks
 * either one up if Awake found no scoreboard, then pushes the three grade scores. Most other
 * virtuals have neutral defaults (not achieved, achieved, nothing to read or write, no mission
 * blocks), so subclasses override only what their mission needs. Objectives hold category, count
 * and initial count in SecInt fields, and OnDestroy releases them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DorroRa;
using Momo;

public abstract class Mission : MonoBehaviour
{
    [SerializeField]
    protected List<Objective> _objectives;

    public List<Objective> objectives { get { return _objectives; } }

    public virtual int TotalObjectiveCount
    {
        get
        {
            int totalCount = 0;
            // Sums the objectives' current counts. Missions that have no objective list override
            // this.
            _objectives.ForLoop(obj => { totalCount += obj.count; return true; });
            return totalCount;
        }
    }

    [Serializable]
    public class Objective
    {
        SecInt _category, _count, _initCount;

        public int category
        {
            get
            {
                return _category;
            }
            set
            {
                _category = value;
            }
        }

        public int count
        {
            get
            {
                return _count;
            }
            set
            {
                _count = value;
            }
        }

        public int initCount
        {
            get
            {
                return _initCount;
            }
            set
            {
                _initCount = value;
            }
        }

        public Objective()
        {
            // A new objective starts with category -1 and count zero until a subclass's Read fills
            // it in.
            _category = new SecInt(-1);
            _count = new SecInt(0);
            _initCount = new SecInt(0);
        }

        /// <summary>
        /// Mission.OnDestroy calls this for each objective before it clears the list.
        /// </summary>
        public void Destroy()
        {
            _category = null;
            _count = null;
            _initCount = null;
        }
    }

    protected InGameUIController _inGameUI;
    protected Scoreboard _scoreboard;
    public const float exposeDuration = 1.5f;

    private void Awake()
    {
        if (Scoreboard.instance != null)
        {
            _scoreboard = Scoreboard.instance;
            _inGameUI = _scoreboard.InGameUI;
        }
    }

    public virtual bool IsFinishedUpdateUI()
    {
        return true;
    }

    public virtual void MissionStart()
    {
    }

    public virtual void OnDestroy()
    {
        if (_objectives != null)
        {
            foreach (var o in _objectives)
            {
                o.Destroy();
            }
            _objectives.Clear();
        }

        _scoreboard = null;
    }

    public virtual bool Achieve(int category, int count)
    {
        return false;
    }

    public virtual float GetAchivedRatio(int category)
    {
        return 0f;
    }

    /// <summary>
    /// Returns the count of the first objective with this category, or -1 when there is none or the
    /// list is null. The clear missions use it as the floor for their shown counts.
    /// </summary>
    public int GetMissionInfo(int category)
    {
        if (_objectives == null)
        {
            Logger.Log("This Mission does not have objectives...");
            return -1;
        }

        foreach (var v in _objectives)
        {
            if (v.category == category)
            {
                return v.count;
            }
        }

        return -1;
    }

    public virtual bool IsAchieved(StageControl control)
    {
        return true;
    }

    public virtual void Read(ICollection collection)
    {
    }

    public virtual object Write()
    {
        return null;
    }

    public virtual bool UpdateUI(int category, int addCount)
    {
        return true;
    }

    public virtual void UpdateUI()
    {
    }

    public virtual void UpdateScore(int curScore)
    {
    }

    public virtual void ShowMissionInfo(Action next)
    {
    }

    public void NotifyMission(int mapIndex)
    {
    }

    public void Hide()
    {
    }

    public virtual void SetUI()
    {
        // Awake may have run before a Scoreboard existed, so both references are resolved here
        // when needed.
        if (_scoreboard == null)
        {
            _scoreboard = Scoreboard.instance;
        }

        if (_inGameUI == null)
        {
            _inGameUI = _scoreboard.InGameUI;
        }

        _inGameUI.SetGradeScores(_scoreboard.gradePointOne, _scoreboard.gradePointTwo, _scoreboard.gradePointThree);
    }

    public virtual bool IsMissionBlock(BaseHold block)
    {
        return false;
    }

    public virtual string GetStringMissionCategory(int category)
    {
        return string.Empty;
    }

    public virtual Func<BaseHold, bool> GetIsMissionBlockFunc()
    {
        // The method group is bound to this instance, so every call of the returned delegate runs
        // IsMissionBlock again.
        return IsMissionBlock;
    }
}
