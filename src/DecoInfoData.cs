/*
 * Describes one decoration sprite placed on a stage: its position, z rotation, uniform scale,
 * atlas and sprite, draw depth, animation settings, colour, alpha and layer type. It can be
 * created empty, copied from another instance, or read from a JSON dictionary, and WriteObject
 * produces the dictionary that the dictionary constructor reads back. Only the z rotation and the
 * x scale are saved, so reading gives a scale of (s, s, 1) and zero x and y rotation.
 */
using UnityEngine;
using System;
using MiniJSON;
using System.Collections.Generic;
using DorroRa.GameSettings;
using DorroRa.Util;
using Momo;

public class DecoInfoData
{
	public int Version;
	
	public int StagePos;
	public Vector3 Position = Vector3.zero;
	public Vector3 Rotation = Vector3.zero;
	public Vector3 Scale = Vector3.one;

	public string AtlasName = string.Empty;
	public string SpriteName = string.Empty;
	
	/// <summary>
	/// Default draw depth when none is set.
	/// </summary>
	public int Depth = 100;

	public bool UsingAnimFile = false;
	/// <summary>
	/// The pivot is kept as its integer enum value so it serializes as a number.
	/// </summary>
	public int AnimPivot = Convert.ToInt32(UIWidget.Pivot.Center);
	public string AnimFileName = string.Empty;
	public bool UsingSpriteAnimation = false;
	public int SpriteAnimationFrameIndex = 0;
	public int SpriteAnimationFramerate = 30;
	public string SpriteAnimationNamePrefix = string.Empty;
	public bool SpriteAnimationLoop = true;

	/// <summary>
	/// Hex colour text; "ffffff" with alpha 1 leaves the sprite untinted and opaque.
	/// </summary>
	public string Color = "ffffff";
	public float Alpha = 1f;

	/// <summary>
	/// An instance whose JSON has no "type" keeps the enum's zero value, eNormal.
	/// </summary>
	public eDecoType DecoType;

	public enum eDecoType
	{
		eUnknown = -1,
		eNormal = 0,
		eBackground,
		eCenterground,
		eForeground
	}

	
	public DecoInfoData() {}
	
	public DecoInfoData(DecoInfoData objectInfo)
	{
		// Version is not copied and stays at its default.
		StagePos = objectInfo.StagePos;
		Position = objectInfo.Position;
		Rotation = objectInfo.Rotation;
		Scale = objectInfo.Scale;

		AtlasName = objectInfo.AtlasName;
		SpriteName = objectInfo.SpriteName;
		
		Depth = objectInfo.Depth;

		UsingAnimFile = objectInfo.UsingAnimFile;
		AnimPivot = objectInfo.AnimPivot;
		AnimFileName = objectInfo.AnimFileName;
		UsingSpriteAnimation = objectInfo.UsingSpriteAnimation;
		SpriteAnimationFrameIndex = objectInfo.SpriteAnimationFrameIndex;
		SpriteAnimationFramerate = objectInfo.SpriteAnimationFramerate;
		SpriteAnimationNamePrefix = objectInfo.SpriteAnimationNamePrefix;
		SpriteAnimationLoop = objectInfo.SpriteAnimationLoop;

		Color = objectInfo.Color;
		Alpha = objectInfo.Alpha;

		DecoType = objectInfo.DecoType;
	}
	
	public DecoInfoData(Dictionary<string, object> dict)
	{
		// Besides "version", position, rotation, scale, atlas, sprite, depth and every animation
		// key are required and throw if missing; stagePos, color, alpha and type are optional.
		Version = Convert.ToInt32 (dict["version"]);

		object obj;
		if (dict.TryGetValue("stagePos", out obj))
			StagePos = Convert.ToInt32(obj);

		// Position is stored as text, as WriteObject writes it with the "R" format.
		Position = ((string)dict["position"]).Vector3FromString();

		Rotation = new Vector3 (0, 0, Convert.ToSingle (dict["rotation"]));

		float scale = Convert.ToSingle (dict ["scale"]);
		// Z stays 1, so a saved scale of 2 reads back as (2, 2, 1).
		Scale = new Vector3 (scale, scale, 1f);

		AtlasName = (string)dict["atlasName"];
		SpriteName = (string)dict["spriteName"];
		
		Depth = Convert.ToInt32(dict["depth"]);
		// Direct casts need real booleans in the dictionary; a number or string here throws.
		UsingAnimFile = (bool)dict ["usingAnimFile"];
		AnimPivot = Convert.ToInt32(dict ["animPivot"]);
		AnimFileName = (string)dict ["animFileName"];
		UsingSpriteAnimation = (bool)dict["usingSpriteAnimation"];
		SpriteAnimationFrameIndex = Convert.ToInt32(dict ["spriteAnimationFrameIndex"]);
		SpriteAnimationFramerate = Convert.ToInt32(dict ["spriteAnimationFramerate"]);
		SpriteAnimationNamePrefix = (string)dict["spriteAnimationNamePrefix"];
		SpriteAnimationLoop = (bool)dict["spriteAnimationLoop"];
		if (dict.TryGetValue ("color", out obj))
			Color = (string)obj;
		if (dict.TryGetValue ("alpha", out obj))
			Alpha = Convert.ToSingle (obj);

		if (dict.TryGetValue ("type", out obj))
			DecoType = (eDecoType)Convert.ToInt32 (obj);
	}
	
	public object WriteObject()
	{
		Dictionary<string, object> sDict = new Dictionary<string, object>();
		sDict["version"] = ConstantValues.Version.ChapterObjectDataVersion;
		sDict["stagePos"] = StagePos;
		// The "R" format writes each component in round-trip form, so the value reads back without
		// loss.
		sDict["position"] = Position.ToString("R");
		// Only the z angle is kept; x and y rotation are dropped.
		sDict["rotation"] = Rotation.z;
		// Only x is saved, so a non-uniform scale is not preserved.
		sDict["scale"] = Scale.x;
		
		sDict["atlasName"] = AtlasName;
		sDict["spriteName"] = SpriteName;
		
		sDict["depth"] = Depth;
		sDict["usingAnimFile"] = UsingAnimFile;
		sDict["animPivot"] = AnimPivot;
		sDict["animFileName"] = AnimFileName;
		sDict["usingSpriteAnimation"] = UsingSpriteAnimation;
		sDict["spriteAnimationFrameIndex"] = SpriteAnimationFrameIndex;
		sDict["spriteAnimationFramerate"] = SpriteAnimationFramerate;
		sDict["spriteAnimationNamePrefix"] = SpriteAnimationNamePrefix;
		sDict["spriteAnimationLoop"] = SpriteAnimationLoop;
		sDict["color"] = Color;
		sDict ["alpha"] = Alpha;

		// Stored as the enum's integer value, read back by casting in the dictionary constructor.
		sDict ["type"] = Convert.ToInt32 (DecoType);

		return sDict;
	}
}
