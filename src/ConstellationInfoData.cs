/*
 * Models one constellation: its id, texture name, the positions of its ruby, medal and title, its
 * medal grade and an ordered list of stars. It can be built empty, with defaults for an id, as a
 * copy of another, or from a JSON dictionary; WriteConstellation turns it back into a dictionary.
 * Stars are converted through StarInfoData for both reading and writing, and the medal is set from
 * outside rather than read from or written to JSON.
 */
using System;
using Momo;
using DorroRa;
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;
using DorroRa.Util;

public class ConstellationInfoData
{
	//======================================================================================
	// Initialize
	//======================================================================================
	public ConstellationInfoData ()
	{
		_starDataList.Clear ();
	}

	public ConstellationInfoData (int constellationId)
	{
		_constellationId = constellationId;
		// Same defaults as the field initializers, set again here for this constructor.
		_constellationTexture = "0001_Flower";
		_rubyPosition = Vector3.zero;
		medalPosition = Vector3.zero;
		titlePosition = Vector3.zero;

		_starDataList.Clear ();
	}

	/// copy constructor
	public ConstellationInfoData (ConstellationInfoData constellationData)
	{
		if (constellationData == null)
		{
			// A null source leaves every field at its initializer default.
			return;
		}

		_constellationId		= constellationData._constellationId;
		_constellationTexture	= constellationData._constellationTexture;
		_rubyPosition			= constellationData._rubyPosition;
		medalPosition			= constellationData.medalPosition;
		titlePosition			= constellationData.titlePosition;

		_starDataList.Clear ();
		// Each star gets its own StarInfoData copy, so editing the copy's stars does not change
		// the source's stars.
		for (int i = 0; i < constellationData._starDataList.Count; ++i)
		{
			StarInfoData starData = new StarInfoData(constellationData._starDataList[i]);
			_starDataList.Add (starData);
		}

		_medal	= constellationData._medal;
	}

	public ConstellationInfoData (Dictionary<string, object> dict)
	{
		// "version" and "constellationId" are required and throw if missing; the other keys are
		// optional and leave their defaults when absent.
		_version			= Convert.ToInt32 (dict ["version"]);
		_constellationId	= Convert.ToInt32 (dict ["constellationId"]);
		object obj;
		if (dict.TryGetValue ("constellationTexture", out obj))
		_constellationTexture = (string)obj;
		if (dict.TryGetValue ("rubyPosition", out obj))
		_rubyPosition = ((string)obj).Vector3FromString ();
		if (dict.TryGetValue ("medalPosition", out obj))
		medalPosition = ((string)obj).Vector3FromString ();
		if (dict.TryGetValue ("titlePosition", out obj))
		titlePosition = ((string)obj).Vector3FromString ();

		// Stars are appended in file order, and that order is the order WriteConstellation writes
		// them back.
		if (dict.TryGetValue ("stars", out obj))
		{
			List<object> starList = (List<object>)obj;
			for (int i = 0; i < starList.Count; i++)
			{
				Dictionary<string, object> starDict = (Dictionary<string, object>)starList[i];
				StarInfoData starData = new StarInfoData (starDict);
				_starDataList.Add (starData);
			}
		}
	}

	public void Initialze ()
	{
		_starDataList.Clear ();
	}

	/// <summary>
	/// Write this instance to JSON.
	/// </summary>
	/// <returns>The Constellation.</returns>
	public object WriteConstellation ()
	{
		Dictionary<string, object> sDict = new Dictionary<string, object> ();
		// Stamps the current data version rather than the one that was read.
		sDict ["version"]				= ConstantValues.Version.ChapterDataVersion;
		sDict ["constellationId"]		= _constellationId;
		sDict ["constellationTexture"]	= _constellationTexture;

		// Positions are stored as Vector3 values here, unlike StarInfoData, which writes them as
		// strings.
		sDict ["rubyPosition"]	= _rubyPosition;
		sDict ["medalPosition"]	= medalPosition;
		sDict ["titlePosition"]	= titlePosition;


		List<object> starList = new List<object> ();
		for (int i = 0; i < _starDataList.Count; i++) {
			starList.Add (_starDataList [i].WriteStar ());
		}

		sDict ["stars"] = starList;

		string JsonString = Json.Serialize (sDict);

		// Serializing and parsing back leaves the returned dictionary holding what the JSON parser
		// produced, not the original Vector3 and list objects.
		sDict = JSON.FromJson<Dictionary<string, object>> (JsonString);

		return sDict;
	}


	//======================================================================================
	// data members
	//======================================================================================
	public int _version;					// constellation data save version
	/// <summary>
	/// Also used as the key in ConstellationInfoDataList.
	/// </summary>
	public int _constellationId;
	public string _constellationTexture		= "0001_Flower";
	public Vector3 _rubyPosition			= Vector3.zero;
	public Vector3 medalPosition			= Vector3.zero;
	public Vector3 titlePosition			= Vector3.zero;
	/// <summary>
	/// Not part of the JSON; ConstellationInfoDataList.SetMedalType fills it.
	/// </summary>
	public StageClearGrade _medal;
	public List<StarInfoData> _starDataList = new List<StarInfoData> ();
}
