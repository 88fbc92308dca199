/*
 * Decides whether a lobby or in-game tutorial should play for a cleared level or a booster item,
 * then loads its Momo script from Resources and runs it. Played IDs live in a static list shared
 * by every instance; they are saved to PlayerPrefs as comma-separated enum names and reloaded by
 * each constructor. Callers go through IsTutorial, which maps the input to a TutorialID and
 * rejects None, already played or wrong-type IDs. It then runs Load followed by Start, optionally
 * after an onBeforPlay hook.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class OutGameTutorialController
{
	/// <summary>
	/// Static, so the played set, currentTutorialID and IsProcessing are shared by all instances.
	/// </summary>
	private static List<TutorialID> clearIds = new List<TutorialID>();
	private static TutorialID currentTutorialID = TutorialID.None;
	private static string playerPrefsKey = "outgametutorial";
	private static string playerPrefsKey_version = "outgametutorial_version";
	private const int version = 1;

	private Momo.Script tutorialScript = new Momo.Script();

	/// <summary>
	/// Each new instance clears the processing flag and replaces the in-memory played list with
	/// what PlayerPrefs holds.
	/// </summary>
	public OutGameTutorialController()
	{
		IsProcessing = false;
		ReadClearIds();
	}

	public static bool IsProcessing { get; private set; }

	public static void Reset()
	{
		IsProcessing = false;
	}

	private static string GetScriptPath(string id)
	{
		return string.Format("Tutorial/MomoScripts/Tutorial_{0}", id);
	}

	public static void WriteClearIds()
	{
		var data = new StringBuilder();
		foreach (TutorialID id in clearIds)
		{
			data.Append(id);
			data.Append(",");
		}
		// Each ID is followed by a comma, so Garage and Diary are stored as "Garage,Diary,";
		// ReadClearIds skips the empty piece after the last comma.
		PlayerPrefs.SetString(playerPrefsKey, data.ToString());
		PlayerPrefs.SetString(playerPrefsKey_version, version.ToString());
	}

	public static void ReadClearIds()
	{
		clearIds.Clear();

		if (!PlayerPrefs.HasKey(playerPrefsKey))
			return;

		string data = PlayerPrefs.GetString(playerPrefsKey);
		string[] splitData = data.Split(',');
		for (int i = 0; i < splitData.Length; i++)
		{
			if (!String.IsNullOrEmpty(splitData[i]))
			{
				// Enum.Parse throws if a stored piece is not a TutorialID name.
				var id = (TutorialID) Enum.Parse(typeof (TutorialID), splitData[i]);
				AddClearId(id);
			}
		}
	}

	public static void RemoveCleardData()
	{
		if (PlayerPrefs.HasKey(playerPrefsKey))
		{
			PlayerPrefs.DeleteKey(playerPrefsKey);
		}
	}

	private static void AddClearId(TutorialID id)
	{
		if (clearIds.Contains(id))
			return;

		clearIds.Add(id);
	}

	public bool IsTutorial(DorroRa.ItemId itemId, TutorialType type, Action onFinished,
		Action<TutorialID, Action> onBeforPlay = null)
	{
		TutorialID tutorialId = GetTutorialIdByItemID(itemId);
		return IsTutorial(tutorialId, type, onFinished, onBeforPlay);
	}

	public bool IsTutorial(int clearLevel, TutorialType type, Action onFinished = null,
		Action<TutorialID, Action> onBeforPlay = null)
	{
		TutorialID tutorialId = GetTutorialIdByClearLevel(clearLevel, type);
		return IsTutorial(tutorialId, type, onFinished, onBeforPlay);
	}

	public bool IsTutorial(TutorialID tutorialID, TutorialType type, Action onFinished = null,
		Action<TutorialID, Action> onBeforPlay = null)
	{
		// Returns false after calling onFinished when there is no tutorial, it was already played,
		// or its type differs from the request. For example, Garage_Ingame asked for with
		// ClearStage_InLobby is rejected.
		bool isBehaviourCleared = clearIds.Contains(tutorialID);
		TutorialType behaviourCheckType = GetTutorialType(tutorialID);
		if (tutorialID == TutorialID.None || isBehaviourCleared ||
			behaviourCheckType != type)
		{
			if (null != onFinished)
				onFinished();
			return false;
		}

		// The hook gets the ID and a continuation, and loading waits until the hook calls it. If
		// loading fails, onFinished is called directly.
		if (null != onBeforPlay)
		{
			onBeforPlay(tutorialID, () =>
			{
				if (Load(tutorialID, onFinished))
					Start();
				else if (null != onFinished)
					onFinished();
			});
		}
		else
		{
			if (Load(tutorialID, onFinished))
				Start();
			else if (null != onFinished)
				onFinished();
		}

		// True means the tutorial was accepted, even if its script later fails to load or the hook
		// never continues.
		return true;
	}

	private TutorialType GetTutorialType(TutorialID id)
	{
		switch (id)
		{
			case TutorialID.Garage_Ingame:
			case TutorialID.OpenStarChest:
				return TutorialType.ClearStage_InGame;
		}

		return TutorialType.ClearStage_InLobby;
	}

	/// <summary>
	/// Level 9 gives Garage_Ingame for the in-game type and Garage otherwise. Levels 15 and 60
	/// ignore the type, and any other level gives None.
	/// </summary>
	public TutorialID GetTutorialIdByClearLevel(int clearLevel, TutorialType type)
	{
		switch (clearLevel)
		{
			case 9:
				return type != TutorialType.ClearStage_InGame ? TutorialID.Garage : TutorialID.Garage_Ingame;
			case 15:
				return TutorialID.BonusLevel;
			case 60:
				return TutorialID.Diary;
		}

		return TutorialID.None;
	}

	public static TutorialID GetTutorialIdByItemID(DorroRa.ItemId itemId)
	{
		switch (itemId)
		{
			case DorroRa.ItemId.BoosterLineStar:
				return TutorialID.BoosterLineStar;
			case DorroRa.ItemId.BoosterBombStar:
				return TutorialID.BoosterBombStar;
			case DorroRa.ItemId.BoosterRainbow:
				return TutorialID.BoosterRainbow;
		}

		return TutorialID.None;
	}

	public bool Load(TutorialID id, Action onFinished)
	{
		currentTutorialID = id;

		tutorialScript.LinkTutorialID(id);

		// When the script ends, onFinished runs first, then the shared flag and current ID are
		// reset.
		tutorialScript.OnEnd = () =>
		{
			if (null != onFinished)
				onFinished();

			IsProcessing = false;
			currentTutorialID = TutorialID.None;
		};
		TextAsset txtAsset = Resources.Load<TextAsset>(GetScriptPath(id.ToString()));

		if (null == txtAsset)
		{
			Logger.LogError("[OutGameTutorialController/Load] Load failed. tutorial ID : " + id);
			return false;
		}

		string errorMessage = tutorialScript.ChangeScript(txtAsset.text);
		if (!String.IsNullOrEmpty(errorMessage))
		{
			Logger.LogError("[LobbyTutorialController/LoadTutorial]script parsing error - " + errorMessage);
			return false;
		}
		Logger.Log("[OutGameTutorialController/Load] Load sccessed. tutorial ID : " + id);

		tutorialScript.ExecuteAllEventCommands();

		return true;
	}

	private bool Start()
	{
		if (!tutorialScript.Loaded)
			return false;

		if (IsProcessing)
			return false;

		IsProcessing = true;

		tutorialScript.ExecuteCommandsOnEvent("OnStart", string.Empty, string.Empty, false);

		// The ID is marked played and saved as soon as the tutorial starts, so an interrupted one
		// is not shown again.
		if (!clearIds.Contains(currentTutorialID))
		{
			clearIds.Add(currentTutorialID);
		}

		WriteClearIds();

		return true;
	}

	public void Stop()
	{
		if (!IsProcessing)
			return;

		if (!tutorialScript.Loaded)
			return;

		// Stopping only proceeds when the tutorial popup reports it was skipped.
		if (!TutorialPopup.Object.IsSkiped)
			return;

		TutorialPopup.Close();
		IsProcessing = false;
		WriteClearIds();

		tutorialScript.Stop();
	}
}
