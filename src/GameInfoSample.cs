/*
 * Logs every record of the table named SampleTable in sorted order, then fetches and logs the
 * record requested with key 3. Each record is printed as its ID, its name, three int fields, a
 * bool field and an enum field.
 */
using UnityEngine;
public class GameInfoSample : MonoBehaviour
{
	void Start()
	{
		GameInfoTable gameInfoTable = GameInfoTableFactory.Instance.CreateGameInfoTable("SampleTable", true);

		// Get Value By Index
		System.Collections.Generic.List<GameInfoRecord> recordList = gameInfoTable.SortedRecordList;
		foreach (GameInfoRecord record in recordList)
		{
			Log(record);
		}
        

		// Get Value By ID
		{
			GameInfoRecord record = gameInfoTable.GetRecord(3);
			Log(record);
		}
	}

	void Log(GameInfoRecord record)
	{
		Logger.Log("[GameInfoSample]ID : " + record.ID);
		Logger.Log("[GameInfoSample]Name : " + record.Name);
		Logger.Log("[GameInfoSample]Field1 : " + record.GetFieldData<int>("Field1"));
		Logger.Log("[GameInfoSample]Field2 : " + record.GetFieldData<int>("Field2"));
		Logger.Log("[GameInfoSample]Field3 : " + record.GetFieldData<int>("Field3"));
		Logger.Log("[GameInfoSample]Field4 : " + record.GetFieldData<bool>("Field4"));
		Logger.Log("[GameInfoSample]Status : " + record.GetEnumData<eConnectStatus>("EnumTest"));
	}

}
