/*
 * Builds a level-keyed table of StageData from CSV rows. Each row passes through Parse; lookups
 * then go through GetStageData or the whole map.
 */
using UnityEngine;
using System.Collections.Generic;

// CSV 파일을 파싱해서 데이터 정리한다.
public class StageDataList : CSVParser {

	Dictionary<int, StageData> _stageDataMap = new Dictionary<int, StageData>();

	/// <summary>
	/// Every key is accepted.
	/// </summary>
	public override bool VarifyKey(string keyValue){
		return true;
	}

	public override void Parse(string[] inputData){
		int index = 0;
		StageData stageData = new StageData();
		// Columns are read in the order level, move count, bronze, silver, gold.
		stageData.Level = System.Convert.ToInt32(inputData[index++]);
		stageData.MoveCount = System.Convert.ToInt32(inputData[index++]);
		stageData.BronzeScore = System.Convert.ToInt32(inputData[index++]);
		stageData.SilverScore = System.Convert.ToInt32(inputData[index++]);
		stageData.GoldScore = System.Convert.ToInt32(inputData[index++]);

		Logger.Log.Invoke("level = "+ stageData.Level+" moveCount = "+ stageData.MoveCount+ " gold = "+stageData.GoldScore+" silver = "+stageData.SilverScore
		                  + " bronze = "+stageData.BronzeScore );

		// Dictionary.Add throws if two rows share a level.
		_stageDataMap.Add(stageData.Level, stageData);
	}

	public bool GetStageData( int stageUID, out StageData stageData )
	{
		// On a miss stageData is null and the caller gets false.
		if( !_stageDataMap.TryGetValue(stageUID, out stageData) ) 
		{
			Debug.LogWarning("스테이지 정보 없음" + stageUID);
			return false;
		}
		
		return true;
	}

	public Dictionary<int, StageData> GetStageDataList(){
		// Returns the live map, so changes by the caller affect later lookups.
		return _stageDataMap;
	}

	public override void ClearParseData(){
		_stageDataMap.Clear();
	}

}
