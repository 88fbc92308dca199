/*
 * Holds a stage's score, combo, transport score bonus and the three grade thresholds, and acts as
 * a front end to a MissionTable of Mission objects. Callers query missions through it for
 * achievement checks, UI updates and whether a block counts toward a mission. It also reads and
 * writes the mission and threshold data to plain dictionaries. It recomputes the static BaseHold
 * counters by walking the Stage. Awake publishes the component as the static instance and creates
 * its values, and OnDestroy clears them. Setting Score passes the new value on to ScorePack and
 * every mission.
 */
using Momo;
using static Momo.ConstantValues;
using DorroRa;
using DorroRa.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Unity also runs Awake and OnDestroy in edit mode, so the static instance is set in the editor
/// too.
/// </summary>
[ExecuteInEditMode]
public class Scoreboard : MonoBehaviour {
    public MissionTable missionTable;
    /// <summary>
    /// When false, Record(int) adds no points. Reset turns it back on.
    /// </summary>
    public bool isApplyScore = true;

    public IEnumerable<MissionTable.MissionInfo> MissionInfoList { get { return missionTable.MissionInfoList; } }

    /// <summary>
    /// For each hold, the predicates are tried in table order. Any stops at the first true one, so
    /// the captured type names the mission that matched. If no predicate matches, the callback
    /// receives None. The query is lazy, so GetIsMissionBlockFunc runs again for every hold.
    /// </summary>
    public void EvaluateIsMissionBlock(IEnumerable<BaseHold> baseholds, System.Action<BaseHold, MissionType> evaluate, bool enableDrawing = false) {
        var predicates = MissionInfoList
            .Where(m => m.MissionObject != null)
            .Select(m => Tuple.Create(m.MissionType, m.MissionObject.GetIsMissionBlockFunc()));

        MissionType type = MissionType.None;
        foreach (var bh in baseholds) {
            bool result = predicates.Any(t => {
                type = t.Item1;
                // DrawingClear counts only when enableDrawing is set.
                if (t.Item1 == MissionType.DrawingClear && !enableDrawing)
                    return false;
                return t.Item2(bh);
            });

            if (evaluate != null)
                evaluate(bh, result == false ? MissionType.None : type);
        }
    }

    public bool IsMissionBlock(BaseHold bh, bool enableDrawing = false) {
        return MissionInfoList.Where(m => m.MissionObject != null)
            .Any(m => m.MissionType != MissionType.DrawingClear || enableDrawing ? m.MissionObject.IsMissionBlock(bh) : false);
    }

    /// <summary>
    /// Collects the category of each objective of the first mission of that type that has a mission
    /// object, in objective order.
    /// </summary>
    public List<int> GetMissionBlockCategoryList(MissionType type) {
        var missionTarget = MissionInfoList
            .Where(m => m.MissionObject != null && m.MissionType == type)
            .FirstOrDefault();

        var list = new List<int>();
        foreach (var it in missionTarget.MissionObject.objectives) {
            list.Add(it.category);
        }

        return list;
    }

    /// <summary>
    /// Returns the type with the lowest enum value among the table's missions, or None when the
    /// table is empty.
    /// </summary>
    public MissionType RepresentiveMissionType {
        get {
            if (missionTable.GetMissionInfoListCount() > 0) {
                return MissionInfoList.Select(m => m.MissionType).OrderBy(m => (int)m).First();
            }

            return MissionType.None;
        }
    }

    public Mission GetMission(MissionType missionType) {
        return MissionInfoList
            .FirstOrDefault(m => m.MissionType == missionType)
            .MissionObject;
    }

    /// <summary>
    /// Returns the first mission object that is a T, or null.
    /// </summary>
    public T GetMission<T>() where T : Mission {
        foreach (var it in MissionInfoList) {
            if (it.MissionObject != null && it.MissionObject is T) {
                return (it.MissionObject as T);
            }
        }

        return null;
    }

    public bool HasMission(MissionType missionType) {
        return MissionInfoList.Any(m => m.MissionType == missionType);
    }

    /// <summary>
    /// Uses only the first entry of that type, and logs and returns 0 when that entry has no
    /// mission object.
    /// </summary>
    public int GetMissionCount(MissionType missionType) {
        var mission = MissionInfoList
            .FirstOrDefault(m => m.MissionType == missionType)
            .MissionObject;

        if (mission != null) {
            return mission.TotalObjectiveCount;
        } else {
            Logger.LogError("[MissionFailPopup]Unknown mission type - " + missionType);
            return 0;
        }
    }

    public void UpdateStoneCount() {
        // Flags every hold whose fixtureCategory is not Stone as skipped.
        BaseHold.StoneCount = GetBaseHoldCount((bh) => bh.fixtureCategory != FixtureCategory.Stone);
    }

    /// <summary>
    /// Sums durability rather than counting jellies. For example, jellies with durability 2 and 1
    /// give 3.
    /// </summary>
    public void UpdateJellyCount() {
        BaseHold.jellyCount = 0;
        _stage.ForeachBaseHold(bh => {
            var cube = bh.ExistObject<Jelly>(PrefabNames.Jelly);
            if (cube != null) {
                BaseHold.jellyCount += cube.durability;
            }
        }, (bh) => !bh.isMap);
    }

    public void UpdateIceBaseHoldCount() {
        BaseHold.IceCount = GetBaseHoldCount((bh) => bh.fixtureCategory != FixtureCategory.NormalPak);
    }

    /// <summary>
    /// The predicate passed to CollectBaseHold returns true for null holds and for holds the skip
    /// function flags. A null list counts as 0.
    /// </summary>
    private int GetBaseHoldCount(System.Func<BaseHold, bool> skipFunction = null) {
        var list = _stage.CollectBaseHold(baseHold => {
            if (baseHold == null)
                return true;
            if (skipFunction != null && skipFunction(baseHold))
                return true;
            return false;
        });
        return list == null ? 0 : list.Count;
    }

    public void UpdateColoringPossibleBaseHoldCount() {
        BaseHold.ColorTileCount = GetColoringPossibleBaseHoldCount();
    }

    /// <summary>
    /// Flags null holds, holds whose state is neither Default nor Fixture, and holds containing a
    /// Volcano or a color tile object.
    /// </summary>
    private int GetColoringPossibleBaseHoldCount() {
        var list = _stage.CollectBaseHold(baseHold => {
            if (baseHold == null)
                return true;
            if (baseHold.baseState != BaseHoldState.Default && baseHold.baseState != BaseHoldState.Fixture) {
                return true;
            }
            if (baseHold.ContainObject(PrefabNames.Volcano))
                return true;
            if (baseHold.ContainObject(PrefabNames.Block_ColorTile))
                return true;
            return false;
        });

        return list == null ? 0 : list.Count;
    }

    //Clear Condition, Grade Point, Score
    [SerializeField]
    Stage _stage;
    /// <summary>
    /// Grade thresholds: One is bronze, Two is silver and Three is gold, as assigned by
    /// SetGradePoint.
    /// </summary>
    SecInt _gradePointOne;
    SecInt _gradePointTwo;
    SecInt _gradePointThree;
    int _clearTurn;

    SecInt score;
    SecInt transportBonusScore;
    /// <summary>
    /// Fraction of each scored point that is added as a transport bonus. 0 means no bonus.
    /// </summary>
    SecValue<float> transportBonusRatio;
    /// <summary>
    /// Multiplier that Record(Sequence) applies to each match's points.
    /// </summary>
    SecInt _combo;

    public int gradePointOne { set { _gradePointOne = value; Logger.Log("gradePointOne = " + gradePointOne); } get { return _gradePointOne; } }
    public int gradePointTwo { set { _gradePointTwo = value; }  get { return _gradePointTwo; }  }
    public int gradePointThree { set { _gradePointThree = value; } get { return _gradePointThree; } }
    public int clearTurn { set { _clearTurn = value; } get { return _clearTurn; } }

    void OnDestroy() {
        instance = null;
        _gradePointOne = null;
        _gradePointTwo = null;
        _gradePointThree = null;
        score = null;
        _combo = null;
        _stage = null;
    }

    /// <summary>
    /// Clamps so that bronze ≤ silver ≤ gold, and gold is never changed. Silver is clamped first,
    /// so bronze is compared with the clamped value. For example, (7000, 6000, 5000) becomes 5000
    /// for all three.
    /// </summary>
    public void SetGradePoint(int bronze, int silver, int gold) {
        string gradePointText = string.Format("[ClearCondition]GOLD : {0}, SILVER : {1}, BRONZE : {2}", gold, silver, bronze);
        Logger.Log(gradePointText);

        if (silver > gold) {
            silver = gold;
        }
        if (bronze > silver) {
            bronze = silver;
        }

        gradePointOne = bronze;
        gradePointTwo = silver;
        gradePointThree = gold;
    }

    /// <summary>
    /// Awake starts all three thresholds at 0, so this stays true until a SetGradePoint call.
    /// </summary>
    public bool IsNotSetGradePoint() {
        return gradePointOne == 0 && gradePointTwo == 0 && 0 == gradePointThree;
    }

    /// <summary>
    /// Applies the same clamp as the other overload and also writes the clamped values back through
    /// the refs.
    /// </summary>
    public void SetGradePoint(ref int one, ref int two, ref int three) {
        if (two > three) {
            two = three;
        }

        if (one > two) {
            one = two;
        }

        gradePointOne = one;
        gradePointTwo = two;
        gradePointThree = three;
    }

    /// <summary>
    /// Returns null when the table fails to write. The scores are stored in bronze, silver, gold
    /// order, which ReadMission reads back by index. Missions are keyed by type name.
    /// </summary>
    public object WriteMission() {
        Dictionary<string, object> data = new Dictionary<string, object>();
        if (!missionTable.WriteMission(ref data)) {
            return null;
        }

        List<object> scores = new List<object>();
        scores.Add(gradePointOne);
        scores.Add(gradePointTwo);
        scores.Add(gradePointThree);
        data["scores"] = scores;

        Dictionary<string, object> missions = new Dictionary<string, object>();
        foreach (var missionInfo in MissionInfoList) {
            missions.Add(missionInfo.MissionType.ToString(), missionInfo.MissionObject.Write());
        }

        data["missions"] = missions;

        return data;
    }

    public void Initialize() {
        SetGradePoint(5000, 5000, 5000);
        _clearTurn = 0;
        InitMissionCount();
    }

    /// <summary>
    /// Resets the static counters that missions read, such as ColorTileCount for DrawingClear.
    /// </summary>
    public void InitMissionCount() {
        BaseHold.ColorTileCount = 0;
        BaseHold.IceCount = 0;
        BaseHold.StoneCount = 0;
        BaseHold.jellyCount = 0;
    }

    public void RemoveMission() {
        missionTable.RemoveMission();
        // InGameUI is null when no stage is assigned.
        if (InGameUI != null)
            InGameUI.DeactivateAllMissionUI();
    }

    public void RemoveMission(MissionType type) {
        missionTable.RemoveMission(type);
        InGameUI.DeactivateMissionUI(type);
    }

    public Mission AddMission(MissionType type) {
        return missionTable.AddMission(type);
    }

    public void SetMission(MissionType missionType, ICollection dict) {
        var mission = missionTable.ReadMission(missionType, dict);
        if (mission != null) {
            mission.SetUI();
        }
    }

    /// <summary>
    /// Loads only the entries of the given type and leaves the other missions and the thresholds
    /// untouched.
    /// </summary>
    public void ReadMission(MissionType type, Dictionary<string, object> dict) {
        var list = dict.ExtractMissions();
        foreach (var pair in list) {
            if (pair.Item1 != type)
                continue;

            var mission = AddMission(pair.Item1);
            if (mission) {
                SetMission(pair.Item1, pair.Item2);
            } else {
                Logger.LogWarning("[ClearCondition]Bypassed setting grade point");
            }
        }
    }

    /// <summary>
    /// Removes every mission and rebuilds the set from the dictionary. The thresholds in "scores"
    /// are applied only when none are set yet or a MapInfoTool instance exists. Convert.ToInt32
    /// accepts the boxed longs that parsed data may carry.
    /// </summary>
    public void ReadMission(Dictionary<string, object> dict) {
        var grades = (List<object>)dict["scores"];
        
        RemoveMission();
        var list = dict.ExtractMissions();
        foreach (var pair in list) {
            var mission = AddMission(pair.Item1);
            if (mission) {
                SetMission(pair.Item1, pair.Item2);
            } else {
                Logger.LogWarning("[ClearCondition]Bypassed setting grade point");
            }
        }

        if (IsNotSetGradePoint() || MapInfoTool.instance) {
            SetGradePoint(Convert.ToInt32(grades[0]), Convert.ToInt32(grades[1]), Convert.ToInt32(grades[2]));
        }
    }

    /// <summary>
    /// Entries without a mission object are ignored, and an empty table gives true.
    /// </summary>
    public bool FinishedUpdateUI() {
        return MissionInfoList
            .Where(m => m.MissionObject != null)
            .All(m => m.MissionObject.IsFinishedUpdateUI());
    }

    public bool Achieve(MissionType missionType, int category, int count = 0) {
        var mission = GetMission(missionType);
        return mission != null && mission.Achieve(category, count) ? true : false;
    }

    public float GetAchivedRatio(MissionType missionType, int category) {
        var mission = GetMission(missionType);
        return mission.GetAchivedRatio(category);
    }

    //Clear Condition
    public bool IsAchieved() {
        if (missionTable.GetMissionInfoListCount() == 0) {
            return true;
        }
        return MissionInfoList.All(m => m.MissionObject != null && m.MissionObject.IsAchieved(this._stage.controls));
    }

    public bool IsAchieved(MissionType missionType) {
        var mission = GetMission(missionType);
        return mission != null && mission.IsAchieved(this._stage.controls);
    }

    public void SetClearTurn() {
        // Turns spent: for example, 30 starting turns with 12 left gives 18.
        _clearTurn = _stage.Data.turnInitializer - _stage.turn;
    }

    //Mission UI.
    public void UpdateUI(MissionType missionType, int category, int addCount = 1) {
        var mission = GetMission(missionType);
        if (mission != null) {
            mission.UpdateUI(category, addCount);

            // Queues a clear check only when the stage is idle, this mission is achieved and the
            // stage reports itself cleared.
            if (!_stage.isBusy && mission.IsAchieved(_stage.controls) && _stage.cleared) {
                Logger.Log("MissionUI Update:AddEvent_CheckClear");
                _stage.AddEvent_CheckClear();
            }
        }
    }

    public void MissionStart() {
        foreach (var it in MissionInfoList) {
            if (it.MissionObject != null) {
                it.MissionObject.MissionStart();
            }
        }
    }

    public static Scoreboard instance { get; private set; }
    /// <summary>
    /// The static instance points to the most recently awakened Scoreboard.
    /// </summary>
    void Awake() {
        instance = this;
        score = new SecInt(0);
        transportBonusScore = new SecInt(0);
        _combo = new SecInt(0);
        transportBonusRatio = new SecValue<float>(0f);

        _gradePointOne = new SecInt(0);
        _gradePointTwo = new SecInt(0);
        _gradePointThree = new SecInt(0);

        // Adds a MissionTable component when none was assigned in the inspector.
        if (missionTable == null) {
            missionTable = gameObject.AddComponent<MissionTable>();
        }
    }

    void Start() {
    }

    /// <summary>
    /// Unity also calls a MonoBehaviour method named Reset in the editor when the component is
    /// reset.
    /// </summary>
    public void Reset() {
        isApplyScore = true;
        Score = 0;
        ScorePack.instance.Initialize();
        InitMissionCount();
    }

    public int Score {
        get { return score; }
        // Every assignment, including Score += in Record, pushes the value to ScorePack and to
        // each mission's UpdateScore.
        set {
            score = value;
            ScorePack.instance.SetScore(score);
            foreach (var it in MissionInfoList) {
                if (it.MissionObject != null) {
                    it.MissionObject.UpdateScore(score);
                }
            }
        }
    }

    public int Bonus {
        get { return transportBonusScore; }
    }

    /// <summary>
    /// Checks from the highest threshold down. With thresholds 1000, 2000 and 3000, a score of 2500
    /// is Silver and 900 is NotCleared.
    /// </summary>
    public StageClearGrade Grade {
        get {
            if (Score >= gradePointThree)
                return StageClearGrade.Gold;
            if (Score >= gradePointTwo)
                return StageClearGrade.Silver;
            if (Score >= gradePointOne)
                return StageClearGrade.Bronze;
            return StageClearGrade.NotCleared;
        }
    }

    public int combo {
        set { _combo = value; }
        get { return _combo; }
    }

    public void Match() {
        // Increments the combo before notifying the stage, so the first match of a chain reports 1
        // when starting from 0.
        combo++;
        _stage.NotifyComboCount(combo);
    }

    public InGameUIController InGameUI {
        get { return _stage == null ? null : _stage.InGameUI; }
    }

    /// <summary>
    /// Multiplies a per-block value chosen by sequence length by that length. Sequences shorter
    /// than 3 score 0. A 4-block match gives BlockMatch_4 × 4.
    /// </summary>
    int SeedPoint(Sequence seq) {
        int CalcPoint = 0;
        if (seq.Count == 3)
            CalcPoint = InGameScoreDefine.BlockMatch_3;
        else if (seq.Count == 4)
            CalcPoint = InGameScoreDefine.BlockMatch_4;
        else if (seq.Count >= 5)
            CalcPoint = InGameScoreDefine.BlockMatch_5;

        return CalcPoint * seq.Count;
    }

    int GetTransportBonusPoint(int point) {
        // Mathf.RoundToInt rounds halves to even. For example, 150 points at a ratio of 0.1 give
        // 15.
        return transportBonusRatio > 0 ? Mathf.RoundToInt(point * transportBonusRatio) : 0;
    }

    /// <summary>
    /// The seed points times the combo are passed to Record(int), which adds the transport bonus. A
    /// 3-block match at combo 2 records BlockMatch_3 × 3 × 2.
    /// </summary>
    public void Record(Sequence seq) {
        int point = SeedPoint(seq);
        point *= combo;

        int bonus = point + GetTransportBonusPoint(point);       

        Record(point);
    }

    public void Record(int point, Vector3 position, Color textColor, Color outlineColor) {
        int bonus = point + GetTransportBonusPoint(point);       

        Record(point);
    }

    /// <summary>
    /// With a ratio of 0.2, 100 points add 120 to Score and 20 to the bonus total. Only positive
    /// totals are broadcast.
    /// </summary>
    public void Record(int point) {
        if (!isApplyScore)
            return;

        int bonus = GetTransportBonusPoint(point);
        point += bonus;

        transportBonusScore = transportBonusScore + bonus;

        Score += point;

        if(point > 0)
            NotiCenter.Instance.Notify(NotiCenter.eNotification.OnBlockScored, new object[]{ point, _stage.isPartyTime});
    }

    public int GetMissionInfo(MissionType missionType, int category) {
        var mission = GetMission(missionType);
        return mission != null ? mission.GetMissionInfo(category) : 0;
    }

    /// <summary>
    /// Calls SetUI before UpdateUI so that freshly activated widgets show the current counts at
    /// once.
    /// </summary>
    public void SetUI() {
        foreach (var it in MissionInfoList) {
            if (it.MissionObject != null) {
                it.MissionObject.SetUI();
                it.MissionObject.UpdateUI();
            }
        }
    }

    public void UpdateUI() {
        foreach (var it in MissionInfoList) {
            if (it.MissionObject != null) {
                it.MissionObject.UpdateUI();
            }
        }
    }

    public void SetBonusRate() {
        // Only the first buff of the mounted transport is checked. The ratio changes only when
        // that buff is ScoreUp, otherwise it keeps its previous value.
        if(UserManager.IsAvailableUserData) {
            TransportInfo transport = Singleton<UserManager>.Instance.GetMountTransportData().ToTransportInfo();
            if(transport != null) {
                BuffInfo buff = transport.buffInfos.FirstOrDefault();
                if(buff != null && buff.id == (int)BuffId.ScoreUp) {
                    transportBonusRatio = buff.ability;
                }
            }
        }
    }

    public float GetProgressValue() {
        // Returns 0 when no ScorePack exists.
        if(ScorePack.instance)
            return ScorePack.instance.GetProgressValue();

        return 0;
    }
}
