/*
 * Reads a map's parsed dictionary: the clearCondition table with its missions and grade scores,
 * and the baseHolds list, from which it sets the static BaseHold counters. MissionTable fetches
 * clearCondition. The other readers log an error and return null or 0 when that table is absent.
 * ExtractMissions accepts three layouts of the table and MissionTableType maps them to their
 * types. MissionTableInfo hands the table to a MissionTable component on the given object and then
 * recounts the base holds.
 */
using System.Collections.Generic;
using System.Linq;
using Momo;
using UnityEngine;

public static class InGameMapDictionaryExtension {
  /// <summary>
  /// Yields one pair per entry of a missions dictionary keyed by type name. Failing that, it yields
  /// one pair for the type named by condition, with the value stored under that same name or null.
  /// Otherwise it yields a single (None, null). The explicit casts throw InvalidCastException when
  /// a value has another type.
  /// </summary>
  public static IEnumerable<System.Tuple<MissionType, System.Collections.ICollection>> ExtractMissions(this Dictionary<string, object> dict) {

    if (dict.ContainsKey("missions")) {

      Dictionary<string, object> missions = (Dictionary<string, object>)dict["missions"];
      foreach (KeyValuePair<string, object> pair in missions) {

        MissionType missionType = EnumHelper.Parse<MissionType>(pair.Key);
        System.Collections.ICollection missionValue = (System.Collections.ICollection)pair.Value;

        yield return new System.Tuple<MissionType, System.Collections.ICollection>(missionType, missionValue);
      }
      yield break;
    }


    if (dict.ContainsKey("condition")) {
      string missionTypeName = (string)dict["condition"];
      MissionType missionType = EnumHelper.Parse<MissionType>(missionTypeName);

      System.Collections.ICollection missionValue = null;

      if (dict.ContainsKey(missionTypeName)) {
        missionValue = (System.Collections.ICollection)dict[missionTypeName];
      }

      yield return new System.Tuple<MissionType, System.Collections.ICollection>(missionType, missionValue);
      yield break;
    }


    yield return new System.Tuple<MissionType, System.Collections.ICollection>(MissionType.None, null);
    yield break;
  }

  public static IEnumerable<MissionType> MissionTableType(this Dictionary<string, object> target) {
    Dictionary<string, object> missionTable = target.MissionTable();

    if (missionTable == null) {
      Logger.LogError("[InGameMapDictionary/GetMissionType]not found clearCondtion key");
      return null;
    }

    return missionTable.ExtractMissions().Select(m => m.Item1);
  }

  public static IEnumerable<MissionTable.MissionInfo> MissionTableInfo(this Dictionary<string, object> target, GameObject tableRoot) {

    Dictionary<string, object> missionTable = target.MissionTable();

    if (missionTable == null) {
      Logger.LogError("[InGameMapDictionary/GetMissionType]not found clearCondtion key");
      return null;
    }


    // get mission component
    MissionTable table = tableRoot.GetComponent<MissionTable>();
    // Reuses a MissionTable already on tableRoot and adds one only when none is there.
    if (table == null) {
      table = tableRoot.AddComponent<MissionTable>();
    }

    // read mission
    table.ReadMission(missionTable);


    // read base hold counts for missions
    target.ReadBaseHoldForMissionCount();

    // The BaseHold counters were just rebuilt from target's baseHolds rather than from
    // clearCondition; the list returned is the one ReadMission filled.
    return table.MissionInfoList;
  }

  public static int GoldGradesScore(this Dictionary<string, object> target) {
    Dictionary<string, object> missionTable = target.MissionTable();

    if (missionTable == null) {
      Logger.LogError("[InGameMapDictionary/GetMissionType]not found clearCondtion key");
      return 0;
    }

    if (missionTable.ContainsKey("scores") == false) {
      Logger.LogError("[InGameMapDictionary/GetMissionType]not found scores key");
      return 0;
    }

    // scores must hold at least three numbers in bronze, silver, gold order; Convert.ToInt32
    // accepts boxed long or double.
    List<object> scores = missionTable["scores"] as List<object>;

    int bronze = System.Convert.ToInt32(scores[0]);
    int silver = System.Convert.ToInt32(scores[1]);
    int gold = System.Convert.ToInt32(scores[2]);

	// The clamping keeps bronze ≤ silver ≤ gold. For example, scores [500, 3000, 2000] give silver
	// 2000 and bronze 500, and 2000 is returned.
	if (silver > gold) {
		silver = gold;
	}

	if (bronze > silver) {
		bronze = silver;
	}

    return gold;
  }

  public static Dictionary<string, object> MissionTable(this Dictionary<string, object> target) {
    if (!target.ContainsKey("clearCondition"))
      return null;
    return target["clearCondition"] as Dictionary<string, object>;
  }

  public static void ReadBaseHoldForMissionCount(this Dictionary<string, object> target) {


    // The counters are zeroed first, so a map without baseHolds leaves all four at 0.
    BaseHold.StoneCount = 0;
    BaseHold.IceCount = 0;
    BaseHold.jellyCount = 0;
    BaseHold.ColorTileCount = 0;

    if (!target.ContainsKey("baseHolds"))
      return;

    object holds;
    if (target.TryGetValue("baseHolds", out holds)) {

      List<object> objlist = (List<object>)holds;

      List<Vector2> colorTileList = new List<Vector2>();
      // Candidate color tile cells are every cell of the base grid except y 0 in even columns, y 0
      // and 1 in odd columns, and row 10.
      for (int x = 0; x < Stage.MAX_BASE_WIDTH; ++x) {
        for (int y = 0; y < Stage.MAX_BASE_HEIGHT; ++y) {
          bool peairNumberColumn = x % 2 == 1;

          if (!peairNumberColumn && y == 0)
            continue;

          if (peairNumberColumn && y <= 1)
            continue;

          if (y == 10)
            continue;

          colorTileList.Add(new Vector2(x, y));
        }
      }


      for (int i = 0; i < objlist.Count; ++i) {
        Dictionary<string, object> hold = (Dictionary<string, object>)objlist[i];
        // Coordinates must be boxed long values, since any other boxed type makes the unboxing
        // throw. Holds beyond the grid width or height are skipped entirely.
        int holdX = ((int)(long)hold["x"]);
        int holdY = ((int)(long)hold["y"]);

        if (holdX >= Stage.MAX_BASE_WIDTH || holdY >= Stage.MAX_BASE_HEIGHT) {
          continue;
        }

        object temp;
        if (hold.TryGetValue("stone", out temp))
          BaseHold.StoneCount++;

        if (hold.TryGetValue("jellyPak", out temp))
          BaseHold.IceCount++;

        // stone and jellyPak each add 1 to their counter, while jelly adds its value, so a hold
        // with jelly 2 adds 2.
        int jellyCount = 0;
        if (hold.TryGetValue("jelly", out temp)) {
          jellyCount = (int)(long)temp;
          BaseHold.jellyCount += jellyCount;
        }

        if (hold.TryGetValue("state", out temp)) {
          BaseHoldState state = (BaseHoldState)EnumHelper.Parse(typeof(BaseHoldState), (string)temp);

          // When no candidate matches, Find returns Vector2 (0,0). That cell is never a candidate,
          // because x 0 is even and y 0 is skipped, so the Remove calls below then change nothing.
          Vector2 colorTileItem = colorTileList.Find(c => c.x == holdX && c.y == holdY);

          // 컬러 타일 수 구하기
          switch (state) {
            // Normal, Fixture and Empty cells stay candidates unless the hold has drawing or a
            // HoneyPot or HoneyBee fixture; any other state removes the cell. The continue
            // statements move on to the next hold.
            case BaseHoldState.Normal:
            case BaseHoldState.Fixture:
            case BaseHoldState.Empty:
            if (hold.ContainsKey("drawing")) {
              colorTileList.Remove(colorTileItem);
              continue;
            }

            if (state == BaseHoldState.Fixture) {
              if (hold.TryGetValue("fixture", out temp)) {
                FixtureCategory fixture = (FixtureCategory)EnumHelper.Parse(typeof(FixtureCategory), (string)temp);

                if (fixture == FixtureCategory.HoneyPot || fixture == FixtureCategory.HoneyBee) {
                  colorTileList.Remove(colorTileItem);
                }
              }
            }
            break;

            default:
            colorTileList.Remove(colorTileItem);
            continue;
          }
        }
      }

      // Cells never listed in baseHolds stay counted along with the kept ones.
      BaseHold.ColorTileCount = colorTileList.Count;

    }


  }

}
