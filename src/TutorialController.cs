/*
 * Loads a stage's tutorial Momo script from Resources by stage index, runs its startup events, and
 * starts or stops it for that stage.
 */
using System;
using System.Collections.Generic;
using DorroRa;
using UnityEngine;

public class TutorialController
{
	private static readonly string scriptPath = "Tutorial/MomoScripts/";
	private Momo.Script tutorialScript = new Momo.Script();

	public bool IsEnableTutorial
	{
		get { return tutorialScript.Loaded; }
	}

	private Stage stage;

	public TutorialController(Stage parentStage)
	{
		this.stage = parentStage;
		tutorialScript.LinkStage(parentStage);
	}

	public bool LoadTutorial(int stageIndex)
	{
		// The path is the folder plus the index, so stage 12 reads Tutorial/MomoScripts/12. A
		// missing asset returns false without logging.
		TextAsset txtAsset = Resources.Load<TextAsset>(scriptPath + stageIndex);

		if (null == txtAsset)
			return false;

		string errorMessage = tutorialScript.LoadCommands(txtAsset.text);
		if (!String.IsNullOrEmpty(errorMessage))
		{
			Logger.LogError("[TutorialController]script parsing error - " + errorMessage);
			return false;
		}

		tutorialScript.ExecuteAllEventCommands();
		return true;
	}

	public void LinkFinishCallback(Action onFinish)
	{
		tutorialScript.OnEnd = onFinish;
	}

	public void Start()
	{
		if (!tutorialScript.Loaded)
			return;

		tutorialScript.ExecuteCommandsOnEvent("OnStart", string.Empty, string.Empty, false);
	}

	public void Stop()
	{
		if (!tutorialScript.Loaded)
			return;

		// Stopping turns off the cutout on every hold of the stage, then stops the script and
		// closes the popup.
		List<BaseHold> blocks = stage.CollectBaseHold();
		blocks.ForEach((block) =>
		{
			block.BlocksCutout(false);
		});

		tutorialScript.Stop();

		TutorialPopup.Close();
	}
}
