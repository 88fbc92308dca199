/*
 * In-game help popup that pages through tips. Titles and descriptions come from localization keys
 * in a JSON "tipsInfo" list, and each page plays a clip named "HelpAnim_N" on a help prefab
 * created under HelpParent. _Start loads the data and the prefab and wires the buttons. Bind
 * attaches a stage, turns off its input, and either jumps to a given tip in tutorial mode with the
 * paging controls hidden or keeps the current page. Closing turns stage input back on unless the
 * stage has finished, then sends a popup-closed notification.
 */
using System;
using System.Collections.Generic;
using Momo;
using static Momo.ConstantValues;

using UnityEngine;
public class InGameHelpPopupController : PopupController
{
	[Serializable]
	public class MainPopupObjects
	{
		public UILabel			TitleLabel;
		public UILabel			DescLabel;
		public UILabel			PageLabel;

		public MPUIButton		CloseButton;
		public MPUIButton		CloseButton_Back;

		public MPUIButton		LeftButton;
		public MPUIButton		RightButton;
		public Transform		HelpParent;
	}

	/// <summary>
	/// Each entry is read as a dictionary that may hold "keyTitle" and "keyDesc" localization keys.
	/// </summary>
	private List<object>			tipsInfo;
	/// <summary>
	/// Zero-based; the page label and clip name both use tipNum + 1.
	/// </summary>
	private int						tipNum;

	private Stage					stage;

	public MainPopupObjects			MainPopup;

	private GameObject				helpPrefab;
	private Animation				helpAnim;

	public Animation closePopupAnim;
	public string closePopupAnimClipName;

	public override void _Start()
	{
		LoadTipJsonData();
		LoadHelpPrefab();

		MainPopup.LeftButton.Initialized	(OnLeftButton);
		MainPopup.RightButton.Initialized	(OnRightButton);
		MainPopup.CloseButton.Initialized	(() => OnClosePopup());
		MainPopup.CloseButton_Back.Initialized	(() => OnClosePopup());

		base._Start();
	}

	void OnEnable () {
		SetHelpPop();
	}
	
	/// <summary>
	/// Paging wraps using the animation clip count, not the tip list size; with 4 clips, going left
	/// from 0 gives 3.
	/// </summary>
	private void OnLeftButton()
	{
		tipNum--;
		if (0 > tipNum)
		{
			tipNum = helpAnim.GetClipCount() - 1;
		}

		SetHelpPop();
	}

	/// <summary>
	/// With 4 clips, going right from 3 wraps to 0.
	/// </summary>
	private void OnRightButton()
	{
		tipNum++;
		if (helpAnim.GetClipCount() <= tipNum)
		{
			tipNum = 0;
		}

		SetHelpPop();
	}

	private void SetHelpPop()
	{
		// When tipNum is past the end of the tip list, the labels and animation are left
		// unchanged; a missing key passes an empty string to localization.
		if (tipsInfo.Count > tipNum)
		{
			string keyTitle = string.Empty;
			string keyDesc = string.Empty;

			var _data = tipsInfo[tipNum] as Dictionary<string, object>;
			if (_data.ContainsKey("keyTitle"))
			{
				keyTitle = _data["keyTitle"].ToString();
			}

			if (_data.ContainsKey("keyDesc"))
			{
				keyDesc = _data["keyDesc"].ToString();
			}

			MainPopup.TitleLabel.text	= Momo.Localization.Get(keyTitle);
			MainPopup.DescLabel.text	= Momo.Localization.Get(keyDesc);
			MainPopup.PageLabel.text	= (tipNum + 1) + "/" + helpAnim.GetClipCount();

			PlayAnimation();
		}
	}

	private void PlayAnimation()
	{
		// Every child under the animation object is turned back on before the next clip plays,
		// since earlier clips may have hidden some of them.
		helpAnim.Stop();
		for (int i = 0; i < helpAnim.transform.childCount; i++)
		{
			Transform child = helpAnim.transform.GetChild(i);
			if (child == null)
			{
				continue;
			}

			child.gameObject.SetActive(true);
		}

		// For example, tipNum 2 plays "HelpAnim_3".
		string clipName = "HelpAnim_" + (tipNum + 1);
		helpAnim.Play(clipName);
	}

	private void LoadTipJsonData()
	{
		TextAsset iTipSettingAsset = Resources.Load<TextAsset>(Path.LoadingTipDataPath);
		if (null == iTipSettingAsset)
		{
			Logger.LogError("[LoadingTip] Not found tip setting json file - " + Path.LoadingTipDataPath);
			return;
		}

		// tipsInfo is left unassigned when the asset or the "tipsInfo" key is missing.
		var _data = DorroRa.Util.JSON.FromJson<Dictionary<string, object>>(iTipSettingAsset.text);
		if (_data.ContainsKey("tipsInfo") == false)
		{
			Logger.LogError("[LoadingTip] Not found tipsInfo");
			return;
		}
		tipsInfo = _data["tipsInfo"] as List<object>;
	}

	private void LoadHelpPrefab()
	{
		// The prefab is created only once; helpAnim is taken from its child named "HelpAnim" when
		// that child exists.
		if (helpPrefab == null)
		{
			GameObject iHelpPrefabs = Resources.Load<GameObject>(Path.HelpPrefabPath);
			if (null == iHelpPrefabs)
			{
				Logger.LogError("[helpPrefab] Not found tip setting json file - " + Path.HelpPrefabPath);
				return;
			}

			helpPrefab = NGUITools.AddChild(MainPopup.HelpParent.gameObject, iHelpPrefabs);
			if (helpPrefab != null)
			{
				Transform _helpAnimTrans = helpPrefab.transform.Find("HelpAnim");
				if (_helpAnimTrans != null)
				{
					helpAnim = _helpAnimTrans.GetComponent<Animation>();
				}
			}
		}
	}
	public void Bind(Stage stage, int iTipNum = -1)
	{
		this.stage = stage;

		// -1 keeps the current page and shows the paging controls; any other value jumps to that
		// tip and hides them for tutorial use.
		if (iTipNum != -1 )
		{
			tipNum = iTipNum;
		}
		this.stage.inputEnabled = false;

		ActiveTutorialGameObj((iTipNum==-1)?false:true);

		SetHelpPop();
	}

	private void ActiveTutorialGameObj(bool bTutorial)
	{
		MainPopup.PageLabel.gameObject.SetActive(!bTutorial);
		MainPopup.LeftButton.gameObject.SetActive(!bTutorial);
		MainPopup.RightButton.gameObject.SetActive(!bTutorial);
	}
	
	protected override void OnClose()
	{
		// Input stays off when the stage has already finished.
		if (!stage.isFinished)
		{
			stage.inputEnabled = true;
		}

		Momo.NotiCenter.Instance.Notify(Momo.NotiCenter.eNotification.OnClosePopup, eInGamePopupType.HelpPopup);
		base.OnClose();
	}

	protected override System.Collections.IEnumerator OnCloseAnim(System.Action endAnim)
	{
		// Plays the close clip if one is assigned and waits for it, then resets position and scale
		// before calling endAnim.
		if (closePopupAnim != null)
		{
			closePopupAnim.Play(closePopupAnimClipName);
			yield return StartCoroutine(closePopupAnim.WaitForAnimation());
		}

		transform.localPosition = Vector3.zero;
		transform.localScale	= Vector3.one;
		if (endAnim != null)
		{
			endAnim();
		}
	}
}
