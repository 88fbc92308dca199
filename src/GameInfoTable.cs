/*
 * Loads game data tables from JSON TextAssets and gives typed access to their columns. The factory
 * loads a table and can cache it. Parse reads the column definitions once and hands the same field
 * map to every record, and each record keeps its raw JSON values. GetFieldData converts a value on
 * every read according to its column's declared type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Builds the game info tables from the TextAssets under Resources/GameData/GameInfo/&lt;name&gt;.
/// A table is a list of typed columns (GameInfoTableField) and records keyed by ID:
/// {"fields":[{"DataID":0,"DataType":"Text","Name":"AudioName"},...],"records":[{"ID":150001,"Name":"...","AudioName":"..."},...]}
/// </summary>
public class GameInfoTableFactory
{
	public static readonly GameInfoTableFactory Instance = new GameInfoTableFactory();

	/// <summary>
	/// Only successful loads are cached, so a missing asset is looked up again on the next call.
	/// </summary>
	private readonly Dictionary<string, GameInfoTable> cache = new Dictionary<string, GameInfoTable>();

	// Returns null when the table has no data file. With useCache the parsed table is kept and handed out again.
	public GameInfoTable CreateGameInfoTable(string tableName, bool useCache)
	{
		GameInfoTable table;
		if (useCache && cache.TryGetValue(tableName, out table))
			return table;

		var asset = Resources.Load<TextAsset>("GameData/GameInfo/" + tableName);
		if (asset == null)
			return null;

		table = GameInfoTable.Parse(tableName, asset.text);
		// Without useCache every call reparses the asset and returns a new table.
		if (useCache)
			cache[tableName] = table;
		return table;
	}
}

public class GameInfoTable
{
	public string Name { get; private set; }

	private readonly Dictionary<int, GameInfoRecord> records = new Dictionary<int, GameInfoRecord>();
	private List<GameInfoRecord> sortedRecordList;

	public List<GameInfoRecord> SortedRecordList
	{
		get
		{
			// Built on first use and then kept; records never change after Parse, so the list
			// stays valid.
			if (sortedRecordList == null)
			{
				sortedRecordList = new List<GameInfoRecord>(records.Values);
				sortedRecordList.Sort(new GameInfoRecordComparer());
			}
			return sortedRecordList;
		}
	}

	public int RecordCount()
	{
		return records.Count;
	}

	public GameInfoRecord GetRecord(int id)
	{
		GameInfoRecord record;
		return records.TryGetValue(id, out record) ? record : null;
	}

	internal static GameInfoTable Parse(string name, string json)
	{
		var table = new GameInfoTable { Name = name };
		var doc = JObject.Parse(json);
		var fields = new Dictionary<string, GameInfoTableField>();
		// A missing fields array or records array counts as empty.
		foreach (var f in (JArray)doc["fields"] ?? new JArray())
		{
			var field = f.ToObject<GameInfoTableField>();
			fields[field.Name] = field;
		}
		foreach (JObject r in (JArray)doc["records"] ?? new JArray())
		{
			// ID must be present and numeric, and a missing Name becomes an empty string.
			var record = new GameInfoRecord((int)r["ID"], (string)r["Name"] ?? string.Empty, fields);
			foreach (var p in r.Properties())
				if (p.Name != "ID" && p.Name != "Name")
					record.values[p.Name] = p.Value;
			// A repeated ID replaces the earlier record.
			table.records[record.ID] = record;
		}
		return table;
	}
}

public class GameInfoRecord
{
	public int ID { get; private set; }
	public string Name { get; private set; }

	internal readonly Dictionary<string, JToken> values = new Dictionary<string, JToken>();
	private readonly Dictionary<string, GameInfoTableField> fields;

	internal GameInfoRecord(int id, string name, Dictionary<string, GameInfoTableField> fields)
	{
		ID = id;
		Name = name;
		this.fields = fields;
	}

	// The value of a column, converted as its declared data type says; default(T) when the record leaves it out.
	public T GetFieldData<T>(string fieldName)
	{
		JToken value;
		if (!values.TryGetValue(fieldName, out value) || value.Type == JTokenType.Null)
			return default(T);

		GameInfoTableField field;
		// A column without a definition is treated as Text and goes through the general conversion
		// at the end.
		var dataType = fields.TryGetValue(fieldName, out field) ? field.DataType : eGameDataType.Text;
		switch (dataType)
		{
			case eGameDataType.Color:
				return (T)(object)ToColor(value);
			case eGameDataType.Vector2:
				var v2 = ToFloats(value);
				return (T)(object)new Vector2(v2[0], v2[1]);
			case eGameDataType.Vector3:
				var v3 = ToFloats(value);
				return (T)(object)new Vector3(v3[0], v3[1], v3[2]);
			case eGameDataType.UnityObject:
				// The value is a Resources path, loaded as type T.
				return (T)(object)Resources.Load((string)value, typeof(T));
			case eGameDataType.Enum:
			case eGameDataType.EnumFlag:
				// A T that is not an enum falls through to ChangeType.
				if (typeof(T).IsEnum)
					return ParseEnum<T>(value);
				break;
		}
		// The conversion uses the invariant culture, whatever the device locale.
		return (T)Convert.ChangeType(value.ToObject<object>(), typeof(T), CultureInfo.InvariantCulture);
	}

	public T GetEnumData<T>(string fieldName)
	{
		JToken value;
		if (!values.TryGetValue(fieldName, out value) || value.Type == JTokenType.Null)
			return default(T);
		return ParseEnum<T>(value);
	}

	private static T ParseEnum<T>(JToken value)
	{
		// Integers are taken as the enum's underlying value, and strings are names matched without
		// regard to case.
		if (value.Type == JTokenType.Integer)
			return (T)Enum.ToObject(typeof(T), (int)value);
		return (T)Enum.Parse(typeof(T), (string)value, true);
	}

	private static float[] ToFloats(JToken value)
	{
		if (value.Type == JTokenType.Array)
			return value.ToObject<float[]>();
		// Example: "(1.5, 2)" is trimmed to "1.5, 2" and gives [1.5, 2].
		var parts = ((string)value).Trim('(', ')', ' ').Split(',');
		return Array.ConvertAll(parts, p => float.Parse(p.Trim(), CultureInfo.InvariantCulture));
	}

	// A colour is [r,g,b(,a)] in 0..1 or an "#RRGGBB(AA)" string.
	private static Color ToColor(JToken value)
	{
		if (value.Type == JTokenType.String && ((string)value).StartsWith("#"))
		{
			var hex = ((string)value).Substring(1);
			// Example: "#FF8000" gives r 1, g 128/255, b 0 and alpha 1, while eight hex digits
			// supply the alpha as well.
			Func<int, float> part = i => int.Parse(hex.Substring(i, 2), NumberStyles.HexNumber) / 255f;
			return new Color(part(0), part(2), part(4), hex.Length >= 8 ? part(6) : 1f);
		}
		var f = ToFloats(value);
		return new Color(f[0], f[1], f[2], f.Length > 3 ? f[3] : 1f);
	}
}
