/*
 * Holds one stage's level, move limit and medal score thresholds; the dictionary form carries only
 * version and level.
 */
using System;
using System.Collections.Generic;
using static Momo.ConstantValues;

public class StageData
{
    /// <summary>
    /// 스테이지 버전입니다.
    /// 스테이지가 업데이트 될 경우 버전을 올려주세요.
    /// </summary>
    public int Version;
    public int Level;

    public int MoveCount;
	public int GoldScore;
	public int SilverScore;
	public int BronzeScore;

    public StageData( Dictionary<string, object> dict )
    {
        Version = System.Convert.ToInt32(dict["version"]);
        Level = System.Convert.ToInt32(dict["level"]);
    }

    public StageData() {
    }

    public object WriteStage()
    {
        var data = new Dictionary<string, object>(); 
        // The written version comes from ConstantValues, not from the Version field.
        data["version"] = Momo.ConstantValues.Version.ChapterStageDataVersion;
        data["level"] = Level;
        return data;
    }
}
