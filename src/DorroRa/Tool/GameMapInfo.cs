using System.Collections.Generic;

namespace DorroRa.Tool
{
	/// <summary>
	/// One stage map held by the map editor: its place in the list, its nickname, the version (yyMMdd) it
	/// was saved under and its stage data. isChanged marks a map to be written on the next save; a new or
	/// edited map is changed, one read back under the version recorded for it is not.
	/// </summary>
	public class GameMapInfo
	{
		public int mapIndex;
		public string nickName;
		public int version;
		public bool isChanged = true;

		Dictionary<string, object> _mapData;

		public Dictionary<string, object> GetMapData()
		{
			return _mapData;
		}

		public void SetMapData(Dictionary<string, object> mapData)
		{
			_mapData = mapData;
			isChanged = true;
		}

		public void RemoveMapData()
		{
			_mapData = null;
		}
	}
}
