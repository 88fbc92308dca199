/*
 * Holds named key-to-text tables parsed from text resources, plus a current table name that
 * single-key lookups use. Tables load lazily: Get and IsExist with a table name call
 * LoadStringTable on a miss, which reads folder/name with a .txt extension and parses key=value
 * lines. Loading also makes that table the current one, so a lookup that loads another table
 * changes what later single-key calls read. Unloading keeps the current name, so the next lookup
 * loads the table again.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// インゲーム表示用文字列定義テーブルを管理するクラス
/// </summary>
public class StringTable
{
	private string _usingTableName = string.Empty;

	private Dictionary<string, Dictionary<string, string>> _stringTables = new Dictionary<string, Dictionary<string, string>>();

	/// <summary>
	/// 文字列テーブルを呼び出す
	/// </summary>
	/// <param name="tableName"></param>
	public void SetUsingTable(string tableName)
	{
		_usingTableName = tableName;
	}

	/// <summary>
	/// 使用中の文字列テーブルの呼び出し
	/// </summary>
	/// <param name="key"></param>
	/// <param name="fromAllTables"></param>
	/// <returns>無かった場合はKeyそのままを返す</returns>
	public string Get(string key, bool fromAllTables = false)
	{
		// Without a current table the key itself is returned, the same result as a missing key.
		if (_usingTableName.Length == 0) {
			Logger.LogWarning("[StringTable]set using table name at first");
			return key;
		}

		// 全テーブル検索（使用するのは混乱することが確定しているときのみ）
		if (fromAllTables) {
			// Only tables already loaded are searched, in dictionary enumeration order. When none
			// has the key, the lookup falls through to the current table, which is loaded if
			// needed and returns the key on a miss.
			foreach (var itemDic in _stringTables.Values) {
				if (itemDic.ContainsKey(key)) {
					return itemDic[key];
				}
			}
		}

		return Get(_usingTableName, key);
	}

	/// <summary>
	/// 使用中の文字列テーブルにKey存在チェック
	/// </summary>
	/// <param name="key"></param>
	/// <param name="fromAllTables"></param>
	/// <returns>存在しない場合はfalse</returns>
	public bool IsExist(string key, bool fromAllTables = false)
	{
		if (_usingTableName.Length == 0) {
			Logger.LogWarning("[StringTable]set using table name at first");
			return false;
		}

		// 全テーブル検索（処理負荷的に注意）
		if (fromAllTables) {
			foreach (var itemDic in _stringTables.Values) {
				if (itemDic.ContainsKey(key)) {
					return true;
				}
			}

			// Unlike Get, a miss across all tables does not fall back to the current table.
			return false;
		}

		return IsExist(_usingTableName, key);
	}

	/// <summary>
	/// 指定の文字列テーブルを呼び出す
	/// </summary>
	/// <param name="tableName"></param>
	/// <param name="key"></param>
	/// <returns>無かった場合はKeyそのままを返す</returns>
	public string Get(string tableName, string key)
	{
		Dictionary<string, string> stringTableDic = null;
		// ContainsKey is checked first because LoadStringTable refuses a name that is already
		// loaded. A missing table yields an empty string, while a missing key yields the key, e.g.
		// Get("menu", "OK") returns "OK" when menu lacks it.
		if (_stringTables.ContainsKey(tableName)) {

			stringTableDic = _stringTables[tableName];

		} else if (LoadStringTable(tableName)) {
			
			stringTableDic = _stringTables[tableName];
		} else {
			Logger.LogError("[StringTable]not exist table - " + tableName);
			return string.Empty;
		}

		if (stringTableDic.ContainsKey(key)) {
			return stringTableDic[key];
		} else {
			Logger.LogError(string.Format("[StringTable]not exist key - {0} in {1}", key, tableName));
			return key;
		}
	}

	/// <summary>
	/// Searches loaded tables only, never loading the current one, and returns an empty string when
	/// no table has the key.
	/// </summary>
	public string GetFromTheAll(string key)
	{
		foreach (var itemDic in _stringTables.Values) {
			if (itemDic.ContainsKey(key)) {
				return itemDic[key];
			}
		}

		return string.Empty;
	}
	
	/// <summary>
	/// 指定の文字列テーブルにKey存在チェック
	/// </summary>
	/// <param name="tableName"></param>
	/// <param name="key"></param>
	/// <returns>存在しない場合はfalse</returns>
	public bool IsExist(string tableName, string key)
	{
		Dictionary<string, string> stringTableDic;
		if (_stringTables.ContainsKey(tableName)) {

			stringTableDic = _stringTables[tableName];

		} else if (LoadStringTable(tableName)) {

			stringTableDic = _stringTables[tableName];
		} else {
			Logger.LogError("[StringTable]not exist table - " + tableName);
			return false;
		}

		return stringTableDic.ContainsKey(key);
	}

	/// <summary>
	/// リソースディレクトリから文字列テーブルをロードする。
	/// </summary>
	/// <param name="tableName"></param>
	public bool LoadStringTable(string tableName)
	{
		// Reads from the Strings folder, so tableName menu loads Strings/menu.
		return LoadStringTable("Strings", tableName);
	}

	public bool LoadStringTable(string folder, string tableName)
	{
		// 多重ロードチェック
		if (_stringTables.ContainsKey(tableName)) {
			Logger.LogError("[StringTable]already loaded - " + tableName);
			return false;
		}

		string loadAsset = UnityExtension.LoadString(folder + "/" + tableName, ".txt");
		if( loadAsset != null ){
			loadStringTable (loadAsset, tableName);
		}
		else {
			Logger.LogError ("[StringTable/LoadStringTable]file '" + tableName + "' does not exist.");
			return false;
		}
		return true;
	}


	/// <summary>
	/// テーブルをアンロードする
	/// </summary>
	/// <param name="tableName"></param>
	public void UnloadStringTable(string tableName)
	{
		if (_stringTables.ContainsKey(tableName)) {
			_stringTables.Remove(tableName);
		} else {
			Logger.LogError("[StringTable/Remove]not exist table - " + tableName);
		}
	}

	/// <summary>
	/// 全テーブルをアンロード
	/// </summary>
	public void UnloadAll()
	{
		// Clearing each inner dictionary touches only the values, so the Keys collection being
		// enumerated is not modified.
		foreach (var key in _stringTables.Keys) {
			_stringTables[key].Clear();
		}

		_stringTables.Clear();
	}



	/// <summary>
	/// Parses the TextAsset's text with the same rules as the string overload below.
	/// </summary>
	private void loadStringTable(TextAsset stringAsset, string tableName)
	{
		Dictionary<string, string> stringTableDic = new Dictionary<string, string>();
		string[] lines = stringAsset.text.Split('\n');
		foreach (string line in lines) {

			string trimLine = line.Trim();

			// データ無しの場合
			if (trimLine.Length == 0) continue;

			// コメントの場合
			if (trimLine[0] == '#') continue;

			string[] keyValueStr = trimLine.Split('=');
			if (keyValueStr.Length != 2) {
				Logger.LogError("[StringTable]string parsing error - " + line);
				continue;
			}

			string key = keyValueStr[0].Trim();
			if (string.IsNullOrEmpty(key)) {
				continue;
			}

			if (stringTableDic.ContainsKey(key)) {
				Logger.LogError("[StringTable/LoadStringTable]already exist key - " + key);
				continue;
			}

			string value = keyValueStr[1].TrimStart().Replace(@"\n", System.Environment.NewLine);
			stringTableDic.Add(key, value);
		}

		_stringTables.Add(tableName, stringTableDic);
		_usingTableName = tableName;
	}

	private void loadStringTable(string stringAsset, string tableName)
	{
		Dictionary<string, string> stringTableDic = new Dictionary<string, string>();
		// Splitting on newline leaves any carriage return at the end of each line, and Trim
		// removes it along with other surrounding whitespace.
		string[] lines = stringAsset.Split('\n');
		foreach (string line in lines) {

			string trimLine = line.Trim();

			// データ無しの場合
			if (trimLine.Length == 0) continue;

			// コメントの場合
			if (trimLine[0] == '#') continue;

			// A line must contain exactly one '=', so a value with its own '=' such as a=b=c
			// yields three parts and the line is rejected.
			string[] keyValueStr = trimLine.Split('=');
			if (keyValueStr.Length != 2) {
				Logger.LogError("[StringTable]string parsing error - " + line);
				continue;
			}

			string key = keyValueStr[0].Trim();
			if (string.IsNullOrEmpty(key)) {
				continue;
			}

			// For duplicate keys the first occurrence is kept, and later ones are logged and
			// dropped.
			if (stringTableDic.ContainsKey(key)) {
				Logger.LogError("[StringTable/LoadStringTable]already exist key - " + key);
				continue;
			}

			// Trailing spaces were already removed by the line Trim. The two-character backslash-n
			// sequence becomes a real line break, so title = Hello backslash-n World stores Hello,
			// a newline, then World.
			string value = keyValueStr[1].TrimStart().Replace(@"\n", System.Environment.NewLine);
			stringTableDic.Add(key, value);
		}

		_stringTables.Add(tableName, stringTableDic);
		_usingTableName = tableName;
	}
}
