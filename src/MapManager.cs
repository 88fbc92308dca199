/*
 * Loads stage definitions from resource files for four game modes and checks them against version
 * tables. Level numbers are sorted into modes by range, with the event range tested first, then
 * bonus, then normal. Each mode's version list is read from a binary info file the first time
 * GetStage needs it. The event loader also reads the first event level from a JSON file and works
 * out the last one from the entry count. GetStage decrypts the mode's map file, checks the index
 * stored in it against the requested one, and rejects files older than the listed version.
 * GetMission and GetTutorialIndex take single fields from that result, and StartGameInfo holds the
 * setup for the next game.
 */
using DorroRa.Util;
using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// 맵 골격 핸들러
/// </summary>
public class MapManager {
    /// <summary>
    /// Normal levels run from 1 to MAX_LEVEL and bonus levels from 10001 to 20000.
    /// </summary>
    public const int MAX_LEVEL = 10000;
    public const int BONUS_MIN_LEVEL = 10001;
    public const int BONUS_MAX_LEVEL = 20000;

    /// <summary>
    /// Overwritten by LoadEventInfo when the event map info file has a start key.
    /// </summary>
    private static int _eventMinLevel = 20023;                                          // 이벤트 스테이지 시작 인덱스(스테이지정보에서 읽어옴)
    public static int EVENT_MIN_LEVEL { get { return _eventMinLevel; } }

    /// <summary>
    /// Recomputed by LoadEventInfo as the start level plus the entry count minus one.
    /// </summary>
    private static int _eventMaxLevel = 20029;											// 이벤트 스테이지 끝 인덱스
    public static int EVENT_MAX_LEVEL { get { return _eventMaxLevel; } }

    /// <summary>
    /// Decrypts map file text in GetStage.
    /// </summary>
    EncryptHelper encryptor = new EncryptHelper();

    #region Level, Bonus, Event
    /// <summary>
    /// Examples of the mapping: 20025 gives Event, 15000 gives Bonus, 20010 gives None (past bonus,
    /// before the event range), and 0 gives None.
    /// </summary>
    public static GameMode GetGameModeByLevel(int index) {
        var mode = GameMode.None;
        if (index >= EVENT_MIN_LEVEL && index <= EVENT_MAX_LEVEL) {
            mode = GameMode.Event;
        }
        else if (index >= BONUS_MIN_LEVEL && index <= BONUS_MAX_LEVEL) {
            mode = GameMode.Bonus;
        }
        else if (index > 0 && index <= MAX_LEVEL) {
            mode = GameMode.Normal;
        }
        return mode;
    }
    #endregion

    #region Version List
    /// <summary>
    /// One version per stage, indexed by 0-based stage index. Each list is empty until its loader
    /// runs, and GetStage treats an empty list as a sign it still needs loading.
    /// </summary>
    public List<int> _lstVersions = new List<int>();
    public List<int> _lstBonusVersions = new List<int>();
    public List<int> _lstEventVersions = new List<int>();
    public List<int> _lstTutorialVersions = new List<int>();

    public int mapCount { get { return _lstVersions.Count; } }
    public int bonusMapCount { get { return _lstBonusVersions.Count; } }
    public int eventMapCount { get { return _lstEventVersions.Count; } }
    public int tutorialMapCount { get { return _lstTutorialVersions.Count; } }
    #endregion

    #region StartGameInfo
    StartGameInfo _startGameInfo = new StartGameInfo();
    public StartGameInfo startGameInfo { get { return _startGameInfo; } set { _startGameInfo = value; } }
    /// <summary>
    /// Clears the map, turn and equipped items but leaves nTxId unchanged.
    /// </summary>
    public void ResetStartGameInfo() {
        startGameInfo.mapID = 0;
        startGameInfo.turn = 0;
        startGameInfo._lstEquipItems.Clear();
    }

	public GameMode GetGameMode() {
		return GetGameModeByLevel(startGameInfo.mapID);
	}
	#endregion

    #region Loading and Reading
    /// <summary>
    /// 스테이지정보 파일을 읽는다.
    /// </summary>
    /// <param name="path"></param>
    public void LoadStageInfo(ref List<int> versions, string path) {

        // Cleared first, so the list holds only what this file provides.
        versions.Clear();

        BinaryReader br;
        System.IO.Stream stream = null;
        try {
            // File layout is an Int32 count followed by that many Int32 versions.
            stream = new MemoryStream(path.LoadBytes(".bytes"));
            br = new BinaryReader(stream);

            int maxCount = br.ReadInt32();
            for (int i = 0; i < maxCount; ++i) {
                int version = br.ReadInt32();
                versions.Add(version);
            }
        }
        catch (IOException e) {
            Logger.Log(e.Message + "\n Cannot open file.");
            return;
        }

        br.Close();
        stream.Close();
    }

    /// <summary>
    /// 이벤트정보 파일을 읽는다.
    /// </summary>
    public void LoadEventInfo() {
        // startEvent
		string josnData = null;
		// An optional JSON file whose start key gives the first event level number.
		josnData = "MapData/UnifiedEventMapInfo".LoadString(".bytes");

        if (josnData != null) {
            var dic = DorroRa.Util.JSON.FromJson<Dictionary<string, object>>(josnData);
            object startIndex;
            if (dic.TryGetValue("start", out startIndex)) {
                // The JSON parser returns numbers as long, hence the double cast to int.
                _eventMinLevel = (int)(long)startIndex;
            }
        }

        // eventMapCount
        _lstEventVersions.Clear();
        BinaryReader br;
        System.IO.Stream stream = null;
        try {
            stream = new MemoryStream("MapData/EventInfo".LoadBytes(".bytes"));
            br = new BinaryReader(stream);

            int maxCount = br.ReadInt32();
            // For example, a start of 20023 with 7 entries gives a max of 20029.
            _eventMaxLevel = _eventMinLevel + maxCount - 1;
            Logger.Log("EVENT_MIN_LEVEL = " + EVENT_MIN_LEVEL + ", EVENT_MAX_LEVEL = " + EVENT_MAX_LEVEL);
            
            for (int i = 0; i < maxCount; ++i) {
                int version = br.ReadInt32();
                _lstEventVersions.Add(version);
            }
        }
        catch (IOException e) {
            Logger.Log(e.Message + "\n Cannot open file.");
            return;
        }

        br.Close();
        stream.Close();
    }
    #endregion

    #region Functions

    /// <summary>
    /// 원하는 스테이지 데이터를 받아온다.
    /// </summary>
    /// <param name="mode"></param>
    /// <param name="index"></param>
    /// <returns></returns>
    public Dictionary<string, object> GetStage(GameMode mode, int index) {

        Dictionary<string, object> stageInfo = null;
        Dictionary<string, object> dicMapData = null;

        int maxCount = 0;
        switch (mode) {
            case GameMode.Normal:
                // Loading is lazy and depends on the list being empty, so an info file with no
                // entries is read again on every call.
                if (mapCount == 0)
                    LoadStageInfo(ref _lstVersions, "MapData/MapInfo");
                maxCount = mapCount;
                break;

            case GameMode.Bonus:
                if (bonusMapCount == 0)
                    LoadStageInfo(ref _lstBonusVersions, "MapData/BonusInfo");
                maxCount = bonusMapCount;
                break;

            case GameMode.Event:
                if (eventMapCount == 0)
                    LoadEventInfo();
                maxCount = eventMapCount;
                break;

            case GameMode.Tutorial:
                if (tutorialMapCount == 0)
                    LoadStageInfo(ref _lstTutorialVersions, "MapData/TutorialInfo");
                maxCount = tutorialMapCount;
                break;
        }

        // index is 0-based, so it must be below the entry count for its mode.
        if (mode == GameMode.None || maxCount <= index) {
            Logger.LogError("GetStage : Index is out of range. count = " + maxCount + " index = " + index);
            return null;
        }

        int fileVersion = 0;
        int fileIndex = 0;

        try {
            string fullPath = null;

            switch (mode) {
                case GameMode.Normal:
			    	// Files are numbered from 1, so index 0 reads mapdata_1 (or the mode-specific
			    	// name).
			    	fullPath = "MapData/mapdata_" + (index + 1);
			    	break;
			    case GameMode.Bonus:
			    	fullPath = "MapData/mapdata_bonus_" + (index + 1);
				    break;
			    case GameMode.Event:
			    	fullPath = "MapData/mapdata_event_" + (index + 1);
				    break;
			    case GameMode.Tutorial:
			    	fullPath = "MapData/mapdata_tutorial_" + (index + 1);
				    break;
			}

		    string josnData = fullPath.LoadString(".txt");
		    if (josnData != null) {
				// Decrypts with a fixed key taken from Stage. The result is JSON with version,
				// index and stage keys.
				string josnDataDecryption = encryptor.DesDecrypt(josnData, Stage.OpenQuestionBox.QuestionText);
			    dicMapData = DorroRa.Util.JSON.FromJson<Dictionary<string, object>>(josnDataDecryption);
			    object objVersion;
			    if (dicMapData.TryGetValue("version", out objVersion)) {
				    // version is stored as a string, while index is stored as a number.
				    string strVersion = (string)objVersion;
				    fileVersion = Convert.ToInt32(strVersion);
			    }
			    object objIndex;
			    if (dicMapData.TryGetValue("index", out objIndex)) {
				    fileIndex = (int)(long)objIndex;
			    }
			    object objStage;
			    if (dicMapData.TryGetValue("stage", out objStage)) {
				    stageInfo = (Dictionary<string, object>)objStage;
			    }
            } else {
			    Logger.LogError("[MapManager]not found map data, mapdata_" + (index + 1) + ".bytes is not found.");
			    return null;
		    }
        } catch (IOException e) {
            Logger.Log(e.Message + "\n Cannot read from file.");
            return null;
        }

		// 조회한 스테이지와 파일이 맞는지 확인
        if (index != fileIndex) {
            Logger.LogError("GetStage : Index is wrong. ( index = " + index + ", file = " + fileIndex + " )");
            return null;
        }

        // 버전이 맞는지 확인
        int version = 0;
        switch (mode) {
            case GameMode.Normal:
                version = _lstVersions[index];
                break;
            case GameMode.Bonus:
                version = _lstBonusVersions[index];
                break;
            case GameMode.Event:
                version = _lstEventVersions[index];
                break;
            case GameMode.Tutorial:
                version = _lstTutorialVersions[index];
                break;
        }

        // A file older than the listed version is rejected; an equal or newer one passes.
        if (fileVersion < version) {
            Logger.LogError("GetStage : Version is wrong. ( version = " + version + ", file = " + fileVersion + " )");
            return null;
        } 

        return stageInfo;
    }

    /// <summary>
    /// 원하는 스테이지 데이터를 받아온다.
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public Dictionary<string, object> GetStage(int index) {

        // index is 0-based, so index + 1 is the level number. Bonus: index 10000 is level 10001,
        // which becomes 0. Event with start 20023: index 20022 becomes 20022 - 20022 = 0. Normal
        // indices pass through unchanged.
        GameMode mode = GetGameModeByLevel(index + 1);

        switch (mode) {
            case GameMode.Bonus:
                index = index - MAX_LEVEL;
                break;
            case GameMode.Event:
                index = index - (EVENT_MIN_LEVEL - 1);
                break;
        }

        return GetStage(mode, index);
    }

    public bool CheckMapFiles() {
        return false;
    }

    public bool CheckBonusFiles() {
        return false;
    }

    public bool CheckEventFiles() {
        return false;
    }

    public bool CheckAllFiles() {
        return CheckMapFiles() && CheckBonusFiles() && CheckEventFiles();
    }

    /// <summary>
    /// 원하는 스테이지의 목표 정보를 받아온다.
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public object GetMission(int index) {

        // index is the absolute 0-based level, which GetStage(int) turns into a per-mode index.
        Dictionary<string, object> stageInfo = GetStage(index);
        if (stageInfo == null) {
            Logger.Log("Map file is wrong : Map index = " + index);
            return null;
        }

        object missions;
        // Returns the raw clearCondition value without converting it.
        if (stageInfo.TryGetValue("clearCondition", out missions)) {
            return missions;
        }
        else {
            Logger.Log("Can't find clear condition file.");
            return null;
        }
    }

    /// <summary>
    /// 원하는 스테이지의 튜토리얼 인덱스를 받아온다.
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public int GetTutorialIndex(int index) {

        // Stays -1 when the stage cannot be loaded or has no tutorialIndex key.
        int tutorialIndex = -1;

        Dictionary<string, object> stageInfo = GetStage(index);
        if (stageInfo == null) {
            Logger.Log("Map Index is wrong : Map index = " + index);
        }
        else {
            object tutorialInfo;
            if (stageInfo.TryGetValue("tutorialIndex", out tutorialInfo)) {
                // The JSON number comes back as long, so it is cast twice.
                tutorialIndex = (int)(long)tutorialInfo;
            }
            else {
                Logger.Log("Can't find tutorialIndex.");
            }
        }

        return tutorialIndex;
    }
    #endregion

    public class StartGameInfo {
        public int mapID;
        public int turn;
        public long nTxId;
        public List<ushort> _lstEquipItems = new List<ushort>();
    }
}
