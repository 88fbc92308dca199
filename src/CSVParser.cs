using System.IO;
using UnityEngine;

/// <summary>
/// Base of the CSV tables: reads a CSV text asset line by line, splits each line at commas and
/// hands the cells to Parse. Subclasses hold the rows they parse.
/// </summary>
public abstract class CSVParser
{
	protected TextAsset _sourceFile;
	protected StringReader _reader;

	public abstract bool VarifyKey(string keyValue);

	public abstract void Parse(string[] inputData);

	/// <summary>
	/// Drops the parsed rows.
	/// </summary>
	public abstract void ClearParseData();

	/// <summary>
	/// Loads the CSV text asset of that name from Resources ("stage_map.csv" is read as the asset
	/// "stage_map") and parses every line. False when the asset is missing.
	/// </summary>
	public bool LoadFile(string fileName)
	{
		string assetName = Path.ChangeExtension(fileName, null);
		_sourceFile = Resources.Load<TextAsset>(assetName);
		if (_sourceFile == null)
		{
			Logger.LogError("File not found or not readable : " + fileName);
			return false;
		}

		_reader = new StringReader(_sourceFile.text);
		int parseIndex = 0;
		string readerLine = _reader.ReadLine();
		while (readerLine != null)
		{
			if (readerLine.Length > 0 && ParseData(readerLine.Split(','), parseIndex) == false)
			{
				Logger.LogError("Parsing fail : " + readerLine);
			}
			readerLine = _reader.ReadLine();
			parseIndex++;
		}

		_sourceFile = null;
		_reader.Dispose();
		_reader = null;
		return true;
	}

	/// <summary>
	/// Parses one row whose first cell passes VarifyKey. index is the row's line number (0-based).
	/// </summary>
	protected bool ParseData(string[] data, int index)
	{
		if (data == null || data.Length == 0 || VarifyKey(data[0]) == false)
			return false;

		Parse(data);
		return true;
	}
}
