/*
 * Keeps constellation data in one dictionary keyed by constellation id, filled from a CSV text
 * asset or from a JSON resource and saved back as JSON. CSV lines are split on commas and passed
 * to the base ParseData. Parse builds an entry from a row's id and texture after skipping the
 * first row as a header. Set, swap and delete edit the shared map in place and keep each entry's
 * id equal to its key. SetMedalType and GetMedalType attach clear grades to the loaded entries.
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

public class ConstellationInfoDataList : CSVParser
{
	/// <summary>
	/// Constellation id to data; every lookup, edit, save and load acts on this map.
	/// </summary>
	private Dictionary<int, ConstellationInfoData> _constellationDataMap = new Dictionary<int, ConstellationInfoData>();
	/// <summary>
	/// Set only at construction, so only the first row this instance ever parses is skipped.
	/// </summary>
	private bool _isHeader = true;

	public ConstellationInfoDataList()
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
                // Zero-based line number, header line included, passed with each row.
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
                        // A failed row is logged and the loop moves on.
                        Logger.LogError("Parsing fail : " + string.Join(",", splitLine));
                    }

                    readerLine = _reader.ReadLine();
                    parseIndex++;
                }

                // cleanup source 
                _sourceFile = null;

                // cleanup reader
                _reader.Dispose();
                // The reader is released once all lines are consumed; the method returns true even
                // when some rows failed.
                _reader = null;

                return true;
            }
        }

        return false;
    }



    /// <summary>
    /// parse input data as Constellation Info Data
    /// </summary>
    /// <param name="inputData">Input data.</param>
    public override void Parse(string[] inputData)
    {
        // skip header
        if (_isHeader)
        {
            _isHeader = false;
            return;
        }

        int index = 0;
        // Built with the parameterless constructor, so texture and positions start at their
        // initializer defaults before the columns are read.
        ConstellationInfoData constellationInfo = new ConstellationInfoData();

        // Only the first two columns, id then texture, are read; any further cells are ignored. An
        // id already in the map makes Add throw.
        constellationInfo._constellationId = Convert.ToInt32(inputData[index++]);
        constellationInfo._constellationTexture = Convert.ToString(inputData[index++]);

        Logger.Log("ConstellationID = " + constellationInfo._constellationId + " Texture = " + constellationInfo._constellationTexture);
        _constellationDataMap.Add(constellationInfo._constellationId, constellationInfo);
    }
	
	public bool GetConstellationInfoData(int constellationID, out ConstellationInfoData constellationData)
	{
		if (_constellationDataMap.TryGetValue (constellationID, out constellationData))
		{
			return true;
		}

		// A miss is logged as a warning, and constellationData comes back null.
		Logger.LogWarning ("[ConstellationInfoDataList/GetConstellationInfoData]constellation ID." + constellationID + " not found.");

		return false;
	}

	public Dictionary<int, ConstellationInfoData> GetConstellationInfoDataList ()
	{
		// Returns the live map rather than a copy.
		return _constellationDataMap;
	}

	// Needs to call when done with parsing
	public override void ClearParseData()
	{
		
		_constellationDataMap.Clear();
	}

    public void ResetConstellationInfoData()
    {
        _constellationDataMap.Clear();
        // The map field is null after this.
        _constellationDataMap = null;
    }

    public void SetConstellationInfoData(ConstellationInfoData constellationInfo)
    {
        // An existing id is replaced by a copy; a new id stores the caller's instance itself.
        if (_constellationDataMap.ContainsKey(constellationInfo._constellationId))
        { 
            _constellationDataMap[constellationInfo._constellationId] = new ConstellationInfoData(constellationInfo); 
        }
        else 
        {
            _constellationDataMap.Add(constellationInfo._constellationId, constellationInfo); 
        }
    }

    public void SwapConstellationInfoData(int index1, int index2)
    {
        // Both keys must exist. Each copy takes the other's id so key and _constellationId stay
        // equal after the exchange.
        ConstellationInfoData constellation1 = new ConstellationInfoData(_constellationDataMap[index1]);
        constellation1._constellationId = index2;
        ConstellationInfoData constellation2 = new ConstellationInfoData(_constellationDataMap[index2]);
        constellation2._constellationId = index1;

        _constellationDataMap[index1] = new ConstellationInfoData(constellation2);
        _constellationDataMap[index2] = new ConstellationInfoData(constellation1);
    }

    /// <summary>
    /// Shifts later entries down one key by successive swaps, then removes the last key. With ids 1
    /// to 4, deleting 1 swaps 1-2, 2-3 and 3-4, then Remove(4) drops the old entry 1.
    /// </summary>
    public void DeleteConstellation(int index)
    {
        if (_constellationDataMap.ContainsKey(index))
        {
            for (int i = index; i < _constellationDataMap.Count; i++)
            {
                if (_constellationDataMap.ContainsKey(i + 1))
                {
                    SwapConstellationInfoData(i, (i + 1));
                }
            }
            // Count is the last key when ids run 1..Count; a missing index leaves the map
            // unchanged.
            _constellationDataMap.Remove(_constellationDataMap.Count);
        }
    }

	public void SetMedalType(Dictionary<int, StageClearGrade> medalList)
	{
		// Entries whose id is not in medalList keep whatever medal they had.
		foreach (KeyValuePair<int, ConstellationInfoData> info in _constellationDataMap) 
		{
			if (medalList.ContainsKey(info.Value._constellationId))
			{
				info.Value._medal = medalList [info.Value._constellationId];
			}
		}
	}

	public StageClearGrade GetMedalType(int constellationId)
	{
		// Matches on the stored id by scanning the map rather than by key lookup.
		foreach (KeyValuePair<int, ConstellationInfoData> info in _constellationDataMap) 
		{
			if (info.Value._constellationId == constellationId)
			{
				return info.Value._medal;
			}
		}

		// An id with no entry reads as not cleared.
		return StageClearGrade.NotCleared;
	}

    /// <summary>
    /// The editor's save: writes every entry, in id order, to the Resources file that Read() loads.
    /// </summary>
    public Dictionary<string, object> Write()
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        List<object> list = new List<object>();
        // Saved in ascending id order.
        foreach (int id in _constellationDataMap.Keys.OrderBy(k => k))
        {
            list.Add(_constellationDataMap[id].WriteConstellation());
        }
        dict["constellations"] = list;

        // The ".txt" suffix is added for the asset path; Read loads the same resource path without
        // it.
        string filePath = PathHelper.AssetPathByResourcePath(ConstantValues.Path.MapDataConstellationPath + ".txt");
        PathHelper.CreateDirectoryIfNotExist(Path.GetDirectoryName(filePath));
        // Overwrites the file with the whole map.
        File.WriteAllText(filePath, Json.Serialize(dict));

        return dict;
    }

    public void Read()
    {
        Dictionary<string, object> dict = null;
        try
        {
            // load MapData from Resource
            TextAsset mapDataFile = Resources.Load(ConstantValues.Path.MapDataConstellationPath) as TextAsset;

            if (mapDataFile != null)
            {
                string jsonString = mapDataFile.text;

                // load MapData from json.
                dict = JSON.FromJson<Dictionary<string, object>>(jsonString);

                object constellationObj;
                if (dict.TryGetValue("constellations", out constellationObj))
                {
                    List<object> constellationList = (List<object>)constellationObj;
                    for (int i = 0; i < constellationList.Count; i++)
                    {
                        ConstellationInfoData stepData = new ConstellationInfoData((Dictionary<string, object>)constellationList[i]);
                        // An id already present keeps its entry; duplicates later in the file are
                        // skipped.
                        if (_constellationDataMap.ContainsKey(stepData._constellationId) == false)
                        {
                            _constellationDataMap.Add(stepData._constellationId, stepData);
                        }
                    }
                }
            }
            else
            {
                // can't read data file.
                Logger.LogError("[MapManager]not found map data, constellationmapdata.txt is not found.");
                // Without the resource, the map stays as it was.
                return;
            }
        }
        catch (IOException e)
        {
            // Only IOException is handled; JSON shape errors propagate.
            Logger.Log(e.Message + "\n Cannot read from file.");
        }
    }
}
