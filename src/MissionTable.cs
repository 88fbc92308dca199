/*
 * A component that keeps a list of mission-type and mission-component pairs for its GameObject;
 * AddMission adds at most one pair per type. ReadMission(dict) destroys the current missions, then
 * for each clear condition taken from the dictionary adds the matching Mission subclass as a
 * component and lets it read its own settings. The typed overload only adds or re-reads one type
 * and keeps the rest. WriteMission refills an empty list from Mission components already on the
 * object, parsing each component's class name as its mission type.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Linq;
using System.Collections;

public class MissionTable : MonoBehaviour {
    #region MissionInfo

    /// <summary>
    /// Serializable so Unity saves both the type and the component reference with the table.
    /// </summary>
    [Serializable]
    public struct MissionInfo {
        [SerializeField]
        private MissionType _missionType;
        [SerializeField]
        private Mission _missionObject;

        public MissionInfo(MissionType type) {
            _missionType = type;
            _missionObject = null;
        }
        public MissionType MissionType {
            get {
                return _missionType;
            }
            private set {
                _missionType = value;
            }
        }
        public Mission MissionObject {
            get {
                return _missionObject;
            }
            set {
                _missionObject = value;
            }
        }
    }
    #endregion

    #region Variable

    [SerializeField]
    public List<MissionInfo> _missionInfoList = new List<MissionInfo>();
    #endregion
    #region Properties

    public IEnumerable<MissionInfo> MissionInfoList {
        get {
            return _missionInfoList;
        }
    }
    #endregion

    #region Public Function
    public int GetMissionInfoListCount() {
        return _missionInfoList.Count;
    }
    /// <summary>
    /// Destroys every listed component and empties the list. Unity's Destroy takes effect at the
    /// end of the frame.
    /// </summary>
    public void RemoveMission() {
        foreach (var mi in _missionInfoList) {
            Destroy(mi.MissionObject);
        }
        _missionInfoList.Clear();
    }
    public void RemoveMission(MissionType type) {
        // Loops backward so that indices stay valid while RemoveAt shifts later entries down.
        for (var i = _missionInfoList.Count - 1; i >= 0; i--) {
            var mi = _missionInfoList[i];
            if (mi.MissionType == type) {
                if (mi.MissionObject != null) {                    
                    Destroy(mi.MissionObject);
                }
                _missionInfoList.RemoveAt(i);
            }
        }
    }

    public Mission GetMission(MissionType missionType) {
        // When nothing matches, FirstOrDefault returns a default MissionInfo whose MissionObject
        // is null, so the result is null instead of an exception.
        return _missionInfoList.FirstOrDefault(m => m.MissionType == missionType).MissionObject;
    }

    public Mission AddMission(MissionType type) {
        // If a mission of this type already exists it is returned as is, and no second component
        // is added.
        var mission = GetMission(type);
        if (mission == null) {
            Type conditionType = null;
            switch (type) {
                case MissionType.GoalScore: conditionType = typeof(GoalScore); break;
                case MissionType.BlockClear: conditionType = typeof(BlockClear); break;
                case MissionType.JellyClear: conditionType = typeof(JellyClear); break;
                case MissionType.CakeMove: conditionType = typeof(CakeMove); break;
                case MissionType.EggClear: conditionType = typeof(EggClear); break;
                case MissionType.HyperClear: conditionType = typeof(HyperClear); break;
                case MissionType.JewelryClear: conditionType = typeof(JewelryClear); break;
                case MissionType.ThiefClear: conditionType = typeof(ThiefClear); break;
                case MissionType.BossClear: conditionType = typeof(BossClear); break;
                case MissionType.DrawingClear: conditionType = typeof(DrawingClear); break;
                case MissionType.StoneClear: conditionType = typeof(StoneClear); break;
                case MissionType.IceClear: conditionType = typeof(IceClear); break;
                case MissionType.TornadoClear: conditionType = typeof(TornadoClear); break;
            }
            if (conditionType == null) {
                Logger.LogError("Condition is wrong : " + type);
                return null;
            }
            // The as-cast gives null if the added component is not a Mission, which leads to the
            // error below.
            mission = gameObject.AddComponent(conditionType) as Mission;
            if (mission == null) {
                Logger.LogError("AddComponent is Failed  : " + conditionType);
                return null;
            }
            this._missionInfoList.Add(new MissionInfo(type) { MissionObject = mission });
        }

        return mission;

    }
    /// <summary>
    /// Returns null when no mission of the type exists. Otherwise the data is read into the
    /// existing component.
    /// </summary>
    public Mission ReadMission(MissionType missionType, ICollection dict) {
        var mission = GetMission(missionType);
        if (mission != null)
            mission.Read(dict);
        return mission;
    }

    /// <summary>
    /// Unlike the overload below, this keeps existing missions and only adds or re-reads entries of
    /// the given type.
    /// </summary>
    public void ReadMission(MissionType type, Dictionary<string, object> dict) {
        foreach (var clearCondition in dict.ExtractMissions()) {
            if (clearCondition.Item1 == type) {
                // Uses Unity's object truth test, so a null or destroyed component falls through
                // to the warning.
                if (AddMission(clearCondition.Item1))
                    ReadMission(clearCondition.Item1, clearCondition.Item2);
                else
                    Logger.LogWarning("[ClearCondition]Bypassed setting grade point");
            }
        }
    }

    public void ReadMission(Dictionary<string, object> dict) {
        // Clearing first makes the dictionary the full set of missions after the read.
        RemoveMission();
        foreach (var clearCondition in dict.ExtractMissions()) {
            if (AddMission(clearCondition.Item1))
                ReadMission(clearCondition.Item1, clearCondition.Item2);
            else
                Logger.LogWarning("[ClearCondition]Bypassed setting grade point");
        }
    }

    public bool WriteMission(ref Dictionary<string, object> dict) {
        if (_missionInfoList.Count == 0) {
            var missions = gameObject.GetComponents<Mission>()
                .Select(m => new MissionInfo(EnumHelper.Parse<MissionType>(m.GetType().Name)) { MissionObject = m });
            foreach (var mission in missions)
                _missionInfoList.Add(mission);
        }
        // Returns false and logs an error when neither the list nor the object's components
        // contain a mission.
        if (_missionInfoList.Count == 0) {
            Logger.LogError("empty condition");
            return false;
        }

        return true;
    }
    #endregion


}
