/*
 * Holds one star of a constellation: its node id, position, the ids of the next and previous
 * nodes, and its shape. It is read from and written to JSON dictionaries that
 * ConstellationInfoData nests under its "stars" list. A copy constructor duplicates a star for
 * ConstellationInfoData copies.
 */
using UnityEngine;
using System; 
using System.Collections.Generic;
using DorroRa.GameSettings;
using DorroRa.Util;
using Momo;

public class StarInfoData
{
	public int NodeID;
	public Vector3 Position;						// mark position

	/// <summary>
	/// Next and previous ids link stars into a chain by NodeID; a missing key leaves 0.
	/// </summary>
	public int NextNodeID;
	public int PreviousNodeID;

	public eStarShape Shape;

	public int _version;					// constellation data save version

	public StarInfoData () { }
	/// copy constructor
	public StarInfoData (StarInfoData starData)
	{
		// A null source leaves every field at its default.
		if (starData == null)
		{
			return;
		}

		NodeID 				= starData.NodeID;
		Position 			= starData.Position;

		NextNodeID 			= starData.NextNodeID;
		PreviousNodeID 		= starData.PreviousNodeID;

		Shape 				= starData.Shape;

	}
	
	public StarInfoData (Dictionary<string, object> dict)
	{
		_version 			= Convert.ToInt32 (dict ["version"]);
		// The node id travels under the JSON key "stagePos".
		NodeID 				= Convert.ToInt32 (dict ["stagePos"]);
		Position 			= ((string)dict["position"]).Vector3FromString();

		object obj;
		if (dict.TryGetValue("next", out obj))
			NextNodeID = Convert.ToInt32(obj);
		if (dict.TryGetValue("previous", out obj))
			PreviousNodeID = Convert.ToInt32(obj);
		if (dict.TryGetValue("shape", out obj))
			Shape = (eStarShape)Convert.ToInt32(obj);
	}
	
	/// <summary>
	/// Write this instance to JSON.
	/// </summary>
	/// <returns>The Object.</returns>
	public object WriteStar()
	{
		Dictionary<string, object> sDict = new Dictionary<string, object>();

		// Stamps the current object data version, not the one that was read.
		sDict["version"] = ConstantValues.Version.ChapterObjectDataVersion;
		sDict["stagePos"] = NodeID;
		sDict["position"] = Position.ToString("R");

		sDict["next"] = NextNodeID;
		sDict["previous"] = PreviousNodeID;
		// The shape is written as its integer enum value.
		sDict["shape"] = Convert.ToInt32 (Shape);
		
		return sDict;
	}
}
