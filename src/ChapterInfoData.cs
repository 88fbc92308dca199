/*
 * Holds the display settings of one chapter and converts them to and from a string-keyed
 * dictionary. These are colors, title position, texture names, decoration entries, constellation
 * and minimap textures, and a particle prefab name. An instance comes from defaults for a chapter
 * id, from a copy of another instance, or from a dictionary. WriteChapter produces the dictionary
 * form under the same keys the dictionary constructor reads, so its output can be loaded back.
 * Color fields hold hex text such as "ffffff".
 */
using UnityEngine;
using System.Collections.Generic;

using MiniJSON;
using LitJson;
using System;

public class ChapterInfoData
{
	/// <summary>
	/// Only the dictionary constructor sets this, recording the version read from the data.
	/// WriteChapter writes the current constant instead, and the copy constructor leaves it at 0.
	/// </summary>
	public int	Version				= 0;
	
	public int ChapterId			= 0;
	public string ChapterIdColor	= "ffffff";
	public string ChapterTitle		= string.Empty;
	public string ChapterTitleColor	= "ffffff";
	public Vector3 ChapterTitlePosition = Vector3.zero;
	
	public string MaxStageColor		= "ffffff";
	
	public string BackgroundTexture	= string.Empty;
	public string PlanetTexture		= string.Empty;
	public string CraterTexture		= string.Empty;
	public string TranportTexture	= string.Empty;
	
	public string InGame_LevelFontColor	= string.Empty;
	public string InGame_FontColor1		= string.Empty;
	public string InGame_FontColor2		= string.Empty;
	public string InGame_FontColor3		= string.Empty;
	public string InGame_FontColor4		= string.Empty;

	public List<DecoInfoData> DecoDataList	= new List<DecoInfoData>();
	
	public int ConstellationId				= 0;
	public string NavimapDecoTexture		= string.Empty;
	public string NavimapPlanetTexture		= string.Empty;

	public string ParticlePrefabName		= string.Empty;

	/// <summary>
	/// Keeps every field initializer, so the title position stays Vector3.zero and all InGame font
	/// colors stay empty.
	/// </summary>
	public ChapterInfoData()
	{
		DecoDataList.Clear();
	}
	
	/// <summary>
	/// Sets white colors, the desert background and planet, an Arabian crater layer, and a
	/// transport icon name formatted from TransportIconFormat with 140000. Fields not assigned
	/// here, such as the title position and InGame font colors, keep their initializer values.
	/// </summary>
	public ChapterInfoData(int chapterId)
	{
		this.ChapterId		= chapterId;
		this.ChapterIdColor	= "ffffff";
		this.ChapterTitle	= string.Empty;
		this.ChapterTitleColor	= "ffffff";
		this.MaxStageColor	= "ffffff";
		
		this.BackgroundTexture	= "bg_Desert";
		this.PlanetTexture		= "img_pla_Desert";
		this.TranportTexture	= string.Format(Momo.SpriteNames.Transport.TransportIconFormat, 140000);
		this.CraterTexture		= "img_layer1_Arabian01";
		
		this.DecoDataList.Clear();

		ConstellationId				= 0;
		NavimapDecoTexture			= string.Empty;
		NavimapPlanetTexture		= string.Empty;

		ParticlePrefabName			= string.Empty;
	}
	
	/// <summary>
	/// Copies field by field; a null source returns early and leaves the initializer defaults.
	/// Version is not copied, so a copy reports 0.
	/// </summary>
	public ChapterInfoData(ChapterInfoData chapterInfo)
	{
		if (chapterInfo == null)
			return;
	
		this.ChapterId 			= chapterInfo.ChapterId;
		this.ChapterIdColor		= chapterInfo.ChapterIdColor;
		this.ChapterTitle		= chapterInfo.ChapterTitle;
		this.ChapterTitleColor	= chapterInfo.ChapterTitleColor;
		this.ChapterTitlePosition = chapterInfo.ChapterTitlePosition;
		
		this.MaxStageColor		= chapterInfo.MaxStageColor;
		
		this.BackgroundTexture	= chapterInfo.BackgroundTexture;
		this.PlanetTexture		= chapterInfo.PlanetTexture;
		this.TranportTexture	= chapterInfo.TranportTexture;
		this.CraterTexture		= chapterInfo.CraterTexture;
		
		this.InGame_LevelFontColor	= chapterInfo.InGame_LevelFontColor;
		this.InGame_FontColor1		= chapterInfo.InGame_FontColor1;
		this.InGame_FontColor2		= chapterInfo.InGame_FontColor2;
		this.InGame_FontColor3		= chapterInfo.InGame_FontColor3;
		this.InGame_FontColor4		= chapterInfo.InGame_FontColor4;

		// The deco list is rebuilt entry by entry, so adding or removing entries on one instance's
		// list does not change the other's.
		this.DecoDataList.Clear();
		for (int i = 0; i < chapterInfo.DecoDataList.Count; ++i)
		{
			this.DecoDataList.Add(chapterInfo.DecoDataList[i]);
		}

		ConstellationId				= chapterInfo.ConstellationId;
		NavimapDecoTexture			= chapterInfo.NavimapDecoTexture;
		NavimapPlanetTexture		= chapterInfo.NavimapPlanetTexture;

		ParticlePrefabName			= chapterInfo.ParticlePrefabName;
	}
	
	/// <summary>
	/// The keys version, chapterId, chapterIdColor, chapterTitle, chapterTitleColor, maxStageColor,
	/// backgroundTexture and planetTexture are required. A missing one throws KeyNotFoundException,
	/// and a non-string value in a direct cast throws InvalidCastException. Every other key is
	/// optional and leaves the field's initializer value when absent.
	/// </summary>
	public ChapterInfoData(Dictionary<string, object> dict)
	{		
		// Convert.ToInt32 accepts whichever boxed numeric type the parser produced, such as long
		// or double, not only int.
		this.Version				= Convert.ToInt32(dict["version"]);

		this.ChapterId				= Convert.ToInt32(dict["chapterId"]);
		this.ChapterIdColor			= (string)dict["chapterIdColor"];
		this.ChapterTitle			= (string)dict["chapterTitle"];
		this.ChapterTitleColor		= (string)dict["chapterTitleColor"];
		this.MaxStageColor			= (string)dict["maxStageColor"];
		
		this.BackgroundTexture		= (string)dict["backgroundTexture"];

		// Folds several background names onto a smaller set: "bg_Jungle" and "bg_darkgreen" both
		// become "bg_Green", and "bg_Cowboy" becomes "bg_Desert". Names not listed pass through
		// unchanged.
		switch( this.BackgroundTexture )
		{
		case "bg_Bakery":
			this.BackgroundTexture = "bg_Red";
			break;
		case "bg_Cowboy":
		case "bg_Desert":
			this.BackgroundTexture = "bg_Desert";
			break;
		case "bg_darkgreen":
		case "bg_Jungle":
			this.BackgroundTexture = "bg_Green";
			break;
		case "bg_Ice":
			this.BackgroundTexture = "bg_Blue";
			break;
		case "bg_purple":
			this.BackgroundTexture = "bg_Purple";
			break;
		}
			
		this.PlanetTexture			= (string)dict["planetTexture"];

		object value;
		// The key is spelled "carTextrue" here and in WriteChapter; both must match for a saved
		// chapter to load its transport texture.
		if (dict.TryGetValue("carTextrue", out value))
			this.TranportTexture	= (string)value;

		if (dict.TryGetValue("craterTexture", out value))
			this.CraterTexture		= (string)value;

		// The position is stored as text and turned into a Vector3 by the Vector3FromString
		// extension; without the key it is reset to zero.
		if (dict.ContainsKey("chapterTitlePos"))
			this.ChapterTitlePosition = ((string)dict["chapterTitlePos"]).Vector3FromString();
		else
			this.ChapterTitlePosition = Vector3.zero;

		// These font colors use "as string", so a non-string value yields null instead of
		// throwing.
		if (dict.ContainsKey("InGame_LevelFontColor"))
			this.InGame_LevelFontColor = dict["InGame_LevelFontColor"] as string;
		
		if (dict.ContainsKey("InGame_FontColor1"))
			this.InGame_FontColor1 = dict["InGame_FontColor1"] as string;
		
		if (dict.ContainsKey("InGame_FontColor2"))
			this.InGame_FontColor2 = dict["InGame_FontColor2"] as string;

		if (dict.ContainsKey("InGame_FontColor3"))
			this.InGame_FontColor3 = dict["InGame_FontColor3"] as string;

		if (dict.ContainsKey("InGame_FontColor4"))
			this.InGame_FontColor4 = dict["InGame_FontColor4"] as string;

		// Each element of "objects" must be a string-keyed dictionary. Each becomes one
		// DecoInfoData appended in order, so the list order matches the source array.
		if (dict.TryGetValue("objects", out value))
		{
			List<object> decoInfoObjects = (List<object>)value;
			for (int decoIndex = 0; decoIndex < decoInfoObjects.Count; ++decoIndex)
			{
				Dictionary<string, object> decoInfoObject = (Dictionary<string, object>)decoInfoObjects[decoIndex];

				DecoInfoData decoData = new DecoInfoData(decoInfoObject);
				DecoDataList.Add(decoData);
			}
		}

		if (dict.TryGetValue("constellationIndex", out value))
			this.ConstellationId = Convert.ToInt32(value);

		// The "minimap...Textrue" keys fill the Navimap fields; their spelling must match the keys
		// WriteChapter writes.
		if (dict.TryGetValue("minimapDecoTextrue", out value))
			this.NavimapDecoTexture = dict["minimapDecoTextrue"] as string;

		if (dict.TryGetValue("minimapPlanetTextrue", out value))
			this.NavimapPlanetTexture = dict["minimapPlanetTextrue"] as string;

		if (dict.TryGetValue("particlePrefabName", out value))
			this.ParticlePrefabName = dict["particlePrefabName"] as string;
	}
	
	/// <summary>
	/// Builds a dictionary under the keys the dictionary constructor reads, serializes it with
	/// MiniJSON, and parses the text back with DorroRa.Util.JSON. It returns that parsed result,
	/// not the dictionary built here, so the caller gets only what the JSON text carries.
	/// </summary>
	public object WriteChapter()
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		// Stamps the current data-version constant rather than the Version field, so saving always
		// marks the data with the current version.
		dict["version"]				= Momo.ConstantValues.Version.ChapterDataVersion;
		
		dict["chapterId"]			= ChapterId;
		dict["chapterIdColor"]		= ChapterIdColor;
		dict["chapterTitle"]		= ChapterTitle;
		dict["chapterTitleColor"]	= ChapterTitleColor;
		dict["maxStageColor"]		= MaxStageColor;
		
		dict["backgroundTexture"]	= BackgroundTexture;
		dict["planetTexture"]		= PlanetTexture;
		dict["carTextrue"]			= TranportTexture;
		dict["craterTexture"]		= CraterTexture;
		dict["chapterTitlePos"]		= ChapterTitlePosition;
		
		dict["InGame_LevelFontColor"] = InGame_LevelFontColor;
		dict["InGame_FontColor1"] = InGame_FontColor1;
		dict["InGame_FontColor2"] = InGame_FontColor2;
		dict["InGame_FontColor3"] = InGame_FontColor3;
		dict["InGame_FontColor4"] = InGame_FontColor4;
		
		// Each deco entry contributes its WriteObject result under "objects", in list order.
		List<object> decoInfoObjects = new List<object>();
		
		for (int i = 0 ; i < DecoDataList.Count ; ++i)
		{
			decoInfoObjects.Add(DecoDataList[i].WriteObject());
		}
		
		dict["objects"] = decoInfoObjects;

		dict["constellationIndex"] = ConstellationId;
		dict["minimapDecoTextrue"] = NavimapDecoTexture;
		dict["minimapPlanetTextrue"] = NavimapPlanetTexture;
		dict["particlePrefabName"] = ParticlePrefabName;

		string jsonString = Json.Serialize(dict);

		Dictionary<string, object> jsonDictionary = DorroRa.Util.JSON.FromJson<Dictionary<string, object>>(jsonString);
		return jsonDictionary;
	}
}
