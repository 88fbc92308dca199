/*
 * Keeps chapter display data in one dictionary keyed by chapter id, filled from a CSV text asset
 * or from a JSON resource, and saved back as JSON. LoadFileTextAsset splits each text line on
 * commas and hands it to the base ParseData. Parse turns a split row into a ChapterInfoData,
 * skipping the first row it sees as a header. Read fills the same map from the resource that Write
 * produces. Set, swap and delete edit that shared map in place, keeping each entry's ChapterId
 * equal to its key.
 */
using System;
using Momo;
using DorroRa;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using MiniJSON;
using DorroRa.Util;

public class ChapterInfoDataList : CSVParser
{
	/// <summary>
	/// Chapter id to data; lookups, edits and both save and load go through this one map.
	/// </summary>
	private Dictionary<int, ChapterInfoData> _chapterDataMap = new Dictionary<int, ChapterInfoData>();
	/// <summary>
	/// Set only at construction, so only the first row this instance ever parses is dropped as a
	/// header, even across several loads.
	/// </summary>
	private bool _isHeader = true;

	public ChapterInfoDataList()
	{
	}

    /// <summary>
    /// Verifies the key
    /// </summary>
    /// <returns><c>true</c>, if key was varified, <c>false</c> otherwise.</returns>
    /// <param name="keyValue">Key value.</param>
    public override bool VarifyKey(string keyValue)
	{
		// Accepts every key.
		return true;
	}

    /// <summary>
    /// Loads the file of source file passed from 
    /// </summary>
    /// <param name="textasset">Textasset.</param>
    public bool LoadFileTextAsset(TextAsset textasset)
    {
        // A null asset returns false without touching the reader.
        if (textasset != null)
        {
            _reader = new StringReader(textasset.text);

            if (_reader == null)
            {
                Logger.LogError("File not found or not readable ");
            }

            if (_reader == null)
            {
                return false;
            }
            else
            {
                // Zero-based line number passed to ParseData alongside the row, counting the
                // header line too.
                int parseIndex = 0;

                // while reader have next string
                string readerLine = _reader.ReadLine();

                while (readerLine != null)
                {
                    // write line for debug only
                    Logger.Log("Parsing : " + readerLine);

                    // split line by comma
                    string[] splitLine = readerLine.Split(new char[] { ',' });

                    // need at least one here
                    if (splitLine.Length == 0)
                    {
                        continue;
                    }

                    // parse lin with csv parser
                    else if (ParseData(splitLine, parseIndex) == false)
                    {
                        // A row that fails is logged and reading goes on with the next line, so
                        // one bad row does not stop the load.
                        Logger.LogError("Parsing fail : " + string.Join(",", splitLine));
                    }

                    readerLine = _reader.ReadLine();
                    parseIndex++;
                }

                // cleanup source 
                _sourceFile = null;

                // cleanup reader
                _reader.Dispose();
                // Cleared so the base parser holds no reader after the load; the method still
                // returns true even if rows failed.
                _reader = null;

                return true;
            }
        }

        return false;
    }

   

    /// <summary>
    /// parse input data as Chapter Info Data
    /// </summary>
    /// <param name="inputData">Input data.</param>
    public override void Parse(string[] inputData)
    {
        // skip header
        if (_isHeader)
        {
            // The header row adds nothing to the map.
            _isHeader = false;
            return;
        }
		
		int index = 0;
		// Columns are read strictly in this order: id, id colour, title, title colour, max stage
		// colour, background, planet, transport and crater textures; a row with fewer than nine
		// cells throws on indexing.
		ChapterInfoData chapterInfo = new ChapterInfoData();
		
		// Convert.ToInt32 throws on a non-numeric id cell.
		chapterInfo.ChapterId = Convert.ToInt32(inputData[index++]);
		chapterInfo.ChapterIdColor = Convert.ToString(inputData[index++]);
		chapterInfo.ChapterTitle = Convert.ToString(inputData[index++]);
		chapterInfo.ChapterTitleColor = Convert.ToString(inputData[index++]);
		chapterInfo.MaxStageColor = Convert.ToString(inputData[index++]);
		chapterInfo.BackgroundTexture = Convert.ToString(inputData[index++]);
		chapterInfo.PlanetTexture = Convert.ToString(inputData[index++]);
		chapterInfo.TranportTexture = Convert.ToString(inputData[index++]);
		chapterInfo.CraterTexture = Convert.ToString(inputData[index++]);
		
		Logger.Log("ChapterID = " + chapterInfo.ChapterId + " Desc = " + chapterInfo.ChapterTitle);
        // Add throws if the id is already in the map, so duplicate ids in the CSV are not merged.
        _chapterDataMap.Add(chapterInfo.ChapterId, chapterInfo);
    }
	
	/// <summary>
	/// On a miss, chapterData is set to null by TryGetValue and false is returned.
	/// </summary>
	public bool GetChapterInfoData(int chapterID, out ChapterInfoData chapterData)
	{
		if (_chapterDataMap.TryGetValue(chapterID, out chapterData))
		{
			return true;
		}
		
		return false;
	}
	
	public bool GetChapterInfoDataByStageIndex(int stageIndex, out ChapterInfoData chapterData)
	{
		// The zone number of the stage is used directly as the chapter id key.
		int chapterID = GameDataHelper.GetZoneNoOf(stageIndex);
		if (GetChapterInfoData(chapterID , out chapterData))
		{
			return true;
		}

		return false;
	}

    public Dictionary<int, ChapterInfoData> GetChapterInfoDataList()
    {
        // Returns the live map, so callers that change it change this list.
        return _chapterDataMap;
    }

    // Needs to call when done with parsing
    public override void ClearParseData()
	{
		// Empties the map but leaves the header flag as it is.
		_chapterDataMap.Clear();
	}

    public void ResetChapterInfoData()
    {
        _chapterDataMap.Clear();
        // After this the map field is null and the instance holds no data.
        _chapterDataMap = null;
    }

    public void SetChapterInfoData(ChapterInfoData chapterInfo)
    {
        // An existing id is replaced with a copy of the argument; a new id stores the argument
        // itself, so the caller's later changes to that object show in the map.
        if (_chapterDataMap.ContainsKey(chapterInfo.ChapterId))
        {
            _chapterDataMap[chapterInfo.ChapterId] = new ChapterInfoData(chapterInfo);
        }
        else
        {
            _chapterDataMap.Add(chapterInfo.ChapterId, chapterInfo);
        }
    }

    public void SwapChapterInfoData(int index1, int index2)
    {
        // Both entries must exist or the indexer throws. Each copy is relabelled with the other's
        // id so that, after the exchange, every entry's ChapterId still matches its key.
        ChapterInfoData chapter1 = new ChapterInfoData(_chapterDataMap[index1]);
        chapter1.ChapterId = index2;
        ChapterInfoData chapter2 = new ChapterInfoData(_chapterDataMap[index2]);
        chapter2.ChapterId = index1;

        _chapterDataMap[index1] = new ChapterInfoData(chapter2);
        _chapterDataMap[index2] = new ChapterInfoData(chapter1);
    }

    /// <summary>
    /// Bubbles the deleted entry to the end by swapping neighbours, then drops the last key.
    /// Example with ids 1, 2, 3, deleting 2: swap(2,3) moves old 3 to key 2, the loop stops at i =
    /// 3, and Remove(3) drops old 2.
    /// </summary>
    public void DeleteChapter(int index)
    {
        if (_chapterDataMap.ContainsKey(index))
        {
            for (int i = index; i < _chapterDataMap.Count; i++)
            {
                if (_chapterDataMap.ContainsKey(i + 1))
                {
                    SwapChapterInfoData(i, (i + 1));
                }
            }
            // Removes the key equal to Count, which is the last id when ids run 1..Count; an
            // absent index leaves the map unchanged.
            _chapterDataMap.Remove(_chapterDataMap.Count);
        }
    }

    /// <summary>
    /// The editor's save: writes every entry, in id order, to the Resources file that Read() loads.
    /// </summary>
    public Dictionary<string, object> Write()
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        List<object> list = new List<object>();
        // Ascending id order keeps the saved list stable no matter how the dictionary was filled.
        foreach (int id in _chapterDataMap.Keys.OrderBy(k => k))
        {
            list.Add(_chapterDataMap[id].WriteChapter());
        }
        dict["chapters"] = list;

        // The resource path plus ".txt" is turned into an asset path so Resources.Load can find it
        // without the extension.
        string filePath = PathHelper.AssetPathByResourcePath(ConstantValues.Path.MapDataLobbyPath + ".txt");
        PathHelper.CreateDirectoryIfNotExist(Path.GetDirectoryName(filePath));
        // Overwrites any existing file with the serialized map.
        File.WriteAllText(filePath, Json.Serialize(dict));

        return dict;
    }

    public void Read()
    {
        // Adds to the current map without clearing it first.
        Dictionary<string, object> dict = null;
        try
        {
            // load MapData from Resource
            TextAsset mapDataFile = Resources.Load(ConstantValues.Path.MapDataLobbyPath) as TextAsset;

            if (mapDataFile != null)
            {
                string jsonString = mapDataFile.text;

                // load MapData from json.
                dict = JSON.FromJson<Dictionary<string, object>>(jsonString);

                object chapterObj;
                if (dict.TryGetValue("chapters", out chapterObj))
                {
                    List<object> chapterList = (List<object>)chapterObj;
                    for (int i = 0; i < chapterList.Count; i++)
                    {
                        ChapterInfoData stepData = new ChapterInfoData((Dictionary<string, object>)chapterList[i]);
                        // An id already in the map keeps its current entry; later duplicates in
                        // the file are ignored.
                        if (_chapterDataMap.ContainsKey(stepData.ChapterId) == false)
                        {
                            _chapterDataMap.Add(stepData.ChapterId, stepData);
                        }
                    }
                }
            }
            else
            {
                // can't read data file.
                Logger.LogError("[MapManager]not found map data, lobbymapdata.txt is not found.");
                // A missing resource is logged and leaves the map untouched.
                return;
            }
        }
        catch (IOException e)
        {
            // Only IOException is caught; a bad cast or a missing key in the JSON still throws to
            // the caller.
            Logger.Log(e.Message + "\n Cannot read from file.");
        }
    }
}
