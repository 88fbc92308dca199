/*
 * Drives the popup shown before a stage starts. It builds the booster item slots and shows the
 * stage title, medals, mounted transport and mission info. On play it sends a PlayStage request
 * and loads the in-game scene. Info arrives through SetGameStartPopupController from the lobby or
 * SetGameStartPopupControllerOnInGame from in-game, and both funnel into SetLevelInfo, which
 * disables the play buttons. AnimationFinished enables them again once the "open" animation ends.
 * OnPlayBtn checks hearts, awaits the server and hands the reply to GamePlay, which picks the
 * lobby or in-game load path and re-enables the buttons on any failure it handles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Momo;
using DorroRa;
using DorroRa.Data;
using DorroRa.Network;
using DorroRa.Scene;
using DorroRa.Service;
using DorroRa.Service.Contents;
using DorroRa.UI;
using UniRx;
using UnityEngine;

public class GameStartPopupController : PopupController
{
	#region PopupObject

	/// <summary>
	/// Inspector-assigned references for the popup's widgets; gameStartItemList may be replaced at
	/// runtime by _Start when its size does not match boosterItems.
	/// </summary>
	[System.Serializable]
	private class PopupObject
	{
		public UILabel lbTitle;
		public UISprite spTitleBG;
		public UISprite spPlayButtonBG;
		public MPUIButton playButton;
		public UISprite[] medalImages;
		public GameStartPopupItem boosterItemPrefab;
		public UIGrid boosterItemGrid;
		public GameStartPopupItem[] gameStartItemList;
		public MPUIButton closeButton;
		public GameObject BonusRewardImage;
		public MPUIButton BonusRewardButton;
	}
	[SerializeField]
	private PopupObject popupObject;

	#endregion
	/// <summary>
	/// Inspector-assigned references for the transport preview, the garage button with its "new"
	/// badge and the buff description label.
	/// </summary>
	[System.Serializable]
	private class TransportInfoObject
	{
		public Transform transportParent;
		public UILobbyButton LobbyBtn_Garage;
		public GameObject garageNewObject;
		public UnityEngine.Animation newAnimation;
		public UIEmojiLabel buffDesc;

	}
	[SerializeField]
	private TransportInfoObject transportInfoObject;

	[SerializeField]
	private UIMissionInfoBoard missionInfoBoard = null;

	/// <summary>
	/// NOTE: It has value when only this game start popup controller is opened by InGame's CurtainController.
	/// </summary>
	private ChapterInfoData linkedChapterInfo = null;

	/// <summary>
	/// NOTE: It has value when only this game start popup controller is opened by InGame's CurtainController.
	/// </summary>
	private Dictionary<string, object> linkedMapData = null;

	/// <summary>
	/// The transport instance currently shown under transportParent; SetTransportInfo destroys it
	/// before creating a replacement so only one is kept.
	/// </summary>
	private TransportController transportController = null;

	/// <summary>
	/// Slot order follows this array: index i of gameStartItemList is initialized with
	/// boosterItems[i], and its length fixes the size of that list.
	/// </summary>
	private ItemId[] boosterItems = new ItemId[] { ItemId.BoosterLineStar, ItemId.BoosterBombStar, ItemId.BoosterRainbow };

	private GameMode mode;
	private int chapterLevel;
	private int stageLevel;

	/// <summary>
	/// Set in OnOpen and read by SetTransportInfo to choose the locked description text.
	/// </summary>
	private bool IsLockTransportInfo;

	/// <summary>
	/// Reconciles the item list with boosterItems. A null list gets a fresh array. A list of the
	/// wrong size has its objects destroyed and is recreated. For example, two inspector items
	/// against three boosters are both destroyed, and three new ones are instantiated from the
	/// prefab under the grid. Every slot is then initialized with its booster id.
	/// </summary>
	public override void _Start()
	{
		if (Singleton<UserManager>.Instance != null)
		{
			if (popupObject.gameStartItemList == null)
			{
				popupObject.gameStartItemList = new GameStartPopupItem[boosterItems.Length];
			}
			if (popupObject.gameStartItemList.Length != boosterItems.Length)
			{
				foreach (var item in popupObject.gameStartItemList)
				{
					if (item?.gameObject != null)
					{
						UnityEngine.GameObject.Destroy(item.gameObject);
					}
				}
				popupObject.gameStartItemList = new GameStartPopupItem[boosterItems.Length];
			}

			for (var i = 0; i < boosterItems.Length; i++)
			{
				if (popupObject.gameStartItemList[i] == null)
				{
					popupObject.gameStartItemList[i] = Instantiate<GameStartPopupItem>(popupObject.boosterItemPrefab, popupObject.boosterItemGrid.transform);
				}
				popupObject.gameStartItemList[i].Initialize(boosterItems[i]);
			}

			popupObject.boosterItemGrid?.Reposition();
		}


		// Closing also sends the player back to the lobby when the popup sits on top of the
		// in-game scene.
		popupObject.closeButton.Initialized(() =>
		{
			OnClosePopup();
			if (DorroRa.Scene.SceneController.InGame != null)
			{
				Singleton<DorroRa.Scene.SceneController>.Instance.LoadLobbyFromIngame();
			}
		});

		// Play stays disabled until AnimationFinished sees the "open" state end.
		EnablePlayButton(false);

		// Badge updates are wired only when a badge object exists; AddTo(this) ends the
		// subscription together with this component.
		if (transportInfoObject.garageNewObject != null)
		{
			NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnUpdateNewTransportMark, SetGarageButtonNewMark);
			Singleton<UserManager>.Instance.userData.HasTransportCollectionReward.Subscribe(_ =>
			{
				SetGarageButtonNewMark();
			}).AddTo(this);
		}

		base._Start();
	}

	public override void OnOpen()
	{
		// The garage counts as locked while the next stage number is at or below the unlock level,
		// so with an unlock level of 10 a player whose next stage is 10 is still locked.
		IsLockTransportInfo = Singleton<UserManager>.Instance.userData.NextStageNo <= ConstantValues.CommonDefine.GarageButtonUnlockLevel;
		if (transportInfoObject != null && transportInfoObject.LobbyBtn_Garage != null)
		{
			transportInfoObject.LobbyBtn_Garage.UpdateStatus(IsLockTransportInfo);
		}
	}
	/// <summary>
	/// A non-null lockObject means the garage button is in its locked state, so only a tooltip is
	/// shown; otherwise an analytics event is sent and the garage popup opens.
	/// </summary>
	public void OnClickGarageButton(GameObject lockObject)
	{
		if (lockObject != null)
		{
			if (transportInfoObject != null && transportInfoObject.LobbyBtn_Garage != null)
			{
				transportInfoObject.LobbyBtn_Garage.ShowToolTip(9);
			}
		}
		else
		{
			if (SceneController.Common != null)
			{
				Singleton<ObservableNetworkClient>.Instance.SendFBAppEvent("UX Vehicle Icon Ready PopUp_Times");

				SceneController.Common.OpenGaragePopup();
			}
		}
	}


	/// <summary>
	/// The tutorial check runs on every finished animation, whatever the state; only the "open"
	/// state enables play and starts the coroutine returned by OnOpen("idle", null).
	/// </summary>
	public override void AnimationFinished(string stateName, GameObject target, bool isAllFinished)
	{
		// Play normal tutorial
		this.PlayTutorial(() =>
		{
			// Play after tutorial
			this.OpenUpdateReward();
		});

		switch (stateName)
		{
		case "open":
			EnablePlayButton(true);
			this.StartCoroutine(OnOpen("idle", null));
			break;
		}
	}


	/// <summary>
	/// Both the play button and the bonus reward button route to OnPlayBtn; disabling clears their
	/// onPress handlers rather than greying them out.
	/// </summary>
	private void EnablePlayButton(bool enable)
	{
		if (enable)
		{
			popupObject.playButton.Initialized(OnPlayBtn);
			popupObject.BonusRewardButton.Initialized(OnPlayBtn);
		}
		else
		{
			popupObject.playButton.onPress.Clear();
			popupObject.BonusRewardButton.onPress.Clear();
		}
	}

	/// <summary>
	/// Invokes onFinished when one is given and otherwise returns at once.
	/// </summary>
	private void OpenUpdateReward(Action onFinished = null)
	{
		if (onFinished == null)
		{
			return;
		}
		onFinished();
	}

	/// <summary>
	/// Only the first item that needs a tutorial is handled: it is opened with zero delay and its
	/// raised panel is removed right after. The callback then runs synchronously.
	/// </summary>
	private void PlayTutorial(Action onFinished = null)
	{
		for (int index = 0; index < popupObject.gameStartItemList.Length; index++)
		{
			if (popupObject.gameStartItemList[index].NeedTutorial == true)
			{
				this.BoosterItemOpen(index, 0.0f);
				this.BoosterItemClose(index);
				break;
			}
		}

		if (onFinished != null)
		{
			onFinished();
		}
	}

	#region set information

	/// <summary>
	/// Lobby entry point. The bonus reward image depends on the chapterLevel field, so it must run
	/// after SetLevelInfo stores it. Map data for the stage is loaded before the mission table is
	/// read from it.
	/// </summary>
	public void SetGameStartPopupController(GameMode _mode, int _chapterLevel, int _stageLevel, int _alreadyMedalType, int _userScore = 0)
	{
		this.SetLevelInfo(_mode, _chapterLevel, _stageLevel, _alreadyMedalType);

		popupObject.BonusRewardImage?.SetActive(_mode == GameMode.Bonus && SceneController.Common.HasChapterBonusReward(chapterLevel));

		LobbySceneHandler lobbyScene = SceneController.Lobby;
		if (lobbyScene != null)
		{
			lobbyScene.LoadMapData(_stageLevel);
			if(missionInfoBoard != null)
		    {
				missionInfoBoard.SetMissionInfo(lobbyScene.InGameMapTable.MissionTableInfo(missionInfoBoard.gameObject));
		    }
		}
	}

	/// <summary>
	/// This function could be called when IN-GAME only.
	/// </summary>
	public void SetGameStartPopupControllerOnInGame(
		GameMode _mode,
		IEnumerable<MissionType> _missionType,
		int _stageLevel,
		int _goldGradeScore,
		int _userScore,
		ChapterInfoData _chapterInfo,
		Dictionary<string, object> _inGameMapTable,
		int _alreadyMedalType)
	{
		// The chapter number comes from the chapter info's id, and the chapter info and map table
		// are kept for GamePlay's in-game path.
		this.SetLevelInfo(_mode, _chapterInfo.ChapterId, _stageLevel, _alreadyMedalType);

		popupObject.BonusRewardImage?.SetActive(_mode == GameMode.Bonus && SceneController.Common.HasChapterBonusReward(chapterLevel));

		this.linkedChapterInfo = _chapterInfo;
		this.linkedMapData = _inGameMapTable;


		if (missionInfoBoard != null)
		{
			missionInfoBoard.SetMissionInfo(linkedMapData.MissionTableInfo(missionInfoBoard.gameObject));
		}
	}

	/// <summary>
	/// Builds the title from localized text, falling back to the key or "LEVEL". A normal stage 12
	/// reads "LEVEL 12", while a bonus title carries no number. An analytics event named
	/// "StageReady_12" is also sent; the bonus event carries ZoneNo and the normal one StageNo.
	/// </summary>
	private void SetLevel(UILabel label, int zoneNo, int level, bool bonusLevel = false)
	{
		String level_name = null;
		if (bonusLevel == true)
		{
			level_name = Momo.Localization.Get("word_bonuslevel");
			if(level_name.IsNullOrEmpty())
				level_name = "word_bonuslevel";
		}
		else
		{
			level_name = Momo.Localization.Get("word_level");
			if(level_name.IsNullOrEmpty())
				level_name = "LEVEL";

			level_name = string.Format("{0} {1}", level_name, level);
		}

		if (label != null)
		{
			label.text = level_name;
		}

		if(bonusLevel == true)
		{
			Singleton<DorroRa.Network.ObservableNetworkClient>.Instance.SendFBAppEvent("Funnel BonusLevel Ready_Ch",
				string.Format("StageReady_{0}", level),
				null,
				new DorroRa.Network.AppEventParam[] { DorroRa.Network.AppEventParam.New("ZoneNo", zoneNo) });
		}
		else
		{
			Singleton<DorroRa.Network.ObservableNetworkClient>.Instance.SendFBAppEvent("Funnel Level Ready_Lv",
				String.Format("StageReady_{0}", level),
				null,
				new DorroRa.Network.AppEventParam[] { DorroRa.Network.AppEventParam.New("StageNo", level) });
		}
	}

	/// <summary>
	/// Shared setup for both entry points. It plays the open sound, disables play and stores mode
	/// and levels before refreshing title, booster timers, item states, medals and transport.
	/// </summary>
	private void SetLevelInfo(GameMode _mode, int _chapterLevel, int _stageLevel, int _alreadyMedalType)
	{
		AudioController.Play(AudioNames.Popup.GameStart_Open);

		EnablePlayButton(false);

		mode = _mode;
		stageLevel = _stageLevel;
		chapterLevel = _chapterLevel;

		SetLevel(popupObject.lbTitle, _chapterLevel, stageLevel, mode == GameMode.Bonus /*bonus level*/);

		this.RefreshBoosterTime();

		// 아이템
		for (int i = 0; i < popupObject.gameStartItemList.Length; i++)
		{
			var itemId = popupObject.gameStartItemList[i].ItemId;
			
			popupObject.gameStartItemList[i].SetGameStartPopupItem((StageMode)mode, stageLevel);
		}

		// Medal UI
		for (int i = 0; i < popupObject.medalImages.Length; i++)
		{
			// Medals fill from the left: with _alreadyMedalType 2 and three images, the first two
			// are enabled and the third is hidden.
			popupObject.medalImages[i].enabled = i < _alreadyMedalType;
		}

		SetTitleBG("mission_title_bg");

		// Uses IsLockTransportInfo as last computed by OnOpen.
		SetTransportInfo();
	}

	private void SetPlayButtnImage(bool bPlayable_)
	{
		if (bPlayable_)
		{
			popupObject.spPlayButtonBG.spriteName = "btn_popup_green01";
		}
		else
		{
			popupObject.spPlayButtonBG.spriteName = "btn_popup_gray01";
		}
	}

	private void SetTitleBG(string spriteName)
	{
		popupObject.spTitleBG.SetSprite(spriteName);
	}

	/// <summary>
	/// Returns early when there is no preview parent. The description shows the unlock text while
	/// locked. For a mounted id other than 140000 it formats the first buff's description with its
	/// ability value, and otherwise it shows the no-vehicle text. The preview model is then
	/// recreated for the mounted id.
	/// </summary>
	public void SetTransportInfo()
	{
		if (transportInfoObject.transportParent == null)
			return;

		if (transportController != null)
		{
			UnityEngine.GameObject.Destroy(transportController.gameObject);
			transportController = null;
		}

		int id = Singleton<UserManager>.Instance.userData.MountTransportId;

        if (IsLockTransportInfo)
        {
			transportInfoObject.buffDesc.Text = Momo.Localization.Get("vehicle_unlock");
        }
		else if (Singleton<UserManager>.Instance.userData.MountTransportId != 140000)
		{
			var info = DorroRa.GameDataHelper.ToTransportInfo(DorroRa.Config.Game.CarTable.find(id));
			if (info != null)
			{
				var skill = info.buffInfos.FirstOrDefault();
				transportInfoObject.buffDesc.Text = string.Format(DorroRa.Name.TransportSkillDesc((BuffId)skill.id), DorroRa.GameDataHelper.GetBuffAbilityToInt(skill));
			}
		}
		else {
			transportInfoObject.buffDesc.Text = Momo.Localization.Get("vehicle_novehicle");
		}

		// The created controller is stored from the callback so the next call can destroy it.
		Momo.MomoExtension.CreateTransport(id, tr =>
		{
			transportController = tr;
			if (transportController != null)
			{
				transportController.CheckAnimationState();
			}
		}, transportInfoObject.transportParent, "GamePopup");
		SetGarageButtonNewMark();
	}

	/// <summary>
	/// The badge mirrors Common's HasNewTransport. Any running badge coroutine is stopped first so
	/// only one loops, and a new one starts only while the object is active in the hierarchy, since
	/// Unity cannot start coroutines on an inactive object.
	/// </summary>
	private void SetGarageButtonNewMark()
	{
		if (transportInfoObject.garageNewObject != null)
		{
			isNewTransport = SceneController.Common.HasNewTransport;
			transportInfoObject.garageNewObject.SetActive(isNewTransport);
			if (gameObject.activeInHierarchy)
			{
				if(newAniCoroutine != null)
				{
					StopCoroutine(newAniCoroutine);
					newAniCoroutine = null;
				}
				newAniCoroutine = StartCoroutine(PlayNwBadgeAnimation());
			}

		}
	}


	bool isNewTransport = false;
	Coroutine newAniCoroutine;
	/// <summary>
	/// Restarts the badge animation every 2.5 seconds while a new transport is flagged, then clears
	/// its handle so SetGarageButtonNewMark sees nothing to stop.
	/// </summary>
	IEnumerator PlayNwBadgeAnimation()
	{
		while(isNewTransport)
		{
			yield return new UnityEngine.WaitForSeconds(2.5f);
			transportInfoObject.newAnimation.Stop();
			transportInfoObject.newAnimation.Play();

		}
		newAniCoroutine = null;
	}
	#endregion

	#region Event Handling

	/// <summary>
	/// The handler returns early during the out-game tutorial. It also stops when no limited-time
	/// heart effect is active and the heart count is zero, offering the heart shop.
	/// </summary>
	public async void OnPlayBtn()
	{
		Logger.Log("GameStartPopup::OnPlayBtn");

		// Check first
		if (OutGameTutorialController.IsProcessing)
			return;

		if (!Singleton<GameService>.Instance.IsRemainHeartLimitedTime && GameService.Inventory[ItemId.Heart].Count == 0)
		{
			PopupManager.Instance.OpenSystemPopup(Momo.Localization.Get("popup_shop_heart_notenough"), () =>
			{
				if (SceneController.Common != null)
				{
					SceneController.Common.OpenHeartShop();
				}
			});
			return;
		}


		// Disable play button in the first.
		EnablePlayButton(false);

		if (mode == GameMode.Normal)
		{
			// Boosters sent are those not locked at stageLevel that are either selected or offered
			// free.
			var req = new PlayStage()
			{
				StageNo = stageLevel,
				UsingBoosterItemIds = popupObject.gameStartItemList.Where(i => !Singleton<UserManager>.Instance.userData.IsItemLock(i.ItemId, stageLevel)).Where(i => i.IsSelected || i.UseFreeItem).Select(i => i.ItemId).ToList(),
			};

			var result = await Singleton<GameService>.Instance.Request("PlayStage", req);
			if (result.IsSuccess)
			{
				var recv = result.GetContents<PlayStage>();
				if (Singleton<UserManager>.Instance != null)
				{
					// The play sequence and equipped boosters are taken from the server reply
					// rather than from the local selection.
					Singleton<UserManager>.Instance.userData.GameSequence = recv.ResultData.PlaySeq;
					Singleton<UserManager>.Instance.userData.EquipBoosters(recv.UsingBoosterItemIds);
				}

				if (null != SceneController.Common)
					SceneController.Common.IsOpenDiaryPopupController = false;

				if (OutGameTutorialController.IsProcessing)
					SceneController.Common.TutorialSkip();

				GamePlay(recv);
				return;
			}

			// A heart shortage offers the heart shop. Any other failure shows the server error
			// text with the result formatted as eight hex digits. Play is then re-enabled for
			// another try.
			switch (result.Code)
			{
				case MPServiceResultCode.NotEnoughHeartItem:
					PopupManager.Instance.OpenSystemPopup(Momo.Localization.Get("popup_shop_heart_notenough"), () =>
					{
						CommonSceneHandler handler = Singleton<SceneController>.Instance.GetSceneHandler<CommonSceneHandler>("Common");
						if (handler != null)
							handler.OpenHeartShop();
					});
					break;
				default:
					PopupManager.Instance.OpenSystemPopup($"{Momo.Localization.Get("intro_server_error")}\n({result:X8})");
					break;
			}
			EnablePlayButton(true);
			Logger.LogError("[NetworkHandler/RequestPlayStage]FAILED");
			return;
		}

		if (mode == GameMode.Bonus)
		{
			if (ZoneDataHelper.IsBonusStageUnlock(chapterLevel) == true)
			{
				// The bonus stage number is resolved from the chapter's zone entry in the zone
				// table, while booster locks are still checked against stageLevel.
				var req = new PlayStage()
				{
					StageNo = StageDataHelper.StageIdToStageNo(DorroRa.Config.Game.ZoneTable.find(ZoneDataHelper.ZoneNoToZoneId(chapterLevel)).bunus_stage_descriptor().type),
					UsingBoosterItemIds = popupObject.gameStartItemList.Where(i => !Singleton<UserManager>.Instance.userData.IsItemLock(i.ItemId, stageLevel)).Where(i => i.IsSelected || i.UseFreeItem).Select(i => i.ItemId).ToList(),
				};

				var result = await Singleton<GameService>.Instance.Request("PlayStage", req);
				if (result.IsSuccess)
				{
					var recv = result.GetContents<PlayStage>();
					if (Singleton<UserManager>.Instance != null)
					{
						Singleton<UserManager>.Instance.userData.GameSequence = recv.ResultData.PlaySeq;
						Singleton<UserManager>.Instance.userData.EquipBoosters(recv.UsingBoosterItemIds);
					}

					// The flag is only raised, never cleared, here: it records whether the diary
					// popup is open when it was previously false.
					if (null != SceneController.Common
						&& SceneController.Common.IsOpenDiaryPopupController == false)
						SceneController.Common.IsOpenDiaryPopupController = PopupManager.Instance.IsOpenedPopup("DiaryPopupController");

					if (OutGameTutorialController.IsProcessing)
						SceneController.Common.TutorialSkip();

					GamePlay(recv);
				}
				else
				{
					switch (result.Code)
					{
						case MPServiceResultCode.NotEnoughHeartItem:
							PopupManager.Instance.OpenSystemPopup(Momo.Localization.Get("popup_shop_heart_notenough"), () =>
							{
								CommonSceneHandler handler = Singleton<SceneController>.Instance.GetSceneHandler<CommonSceneHandler>("Common");
								if (handler != null)
									handler.OpenHeartShop();
							});
							break;
						default:
							PopupManager.Instance.OpenSystemPopup($"{Momo.Localization.Get("intro_server_error")}\n({result:X8})");
							break;
					}

					// Enable play button in the locked state
					EnablePlayButton(true);
				}
			}
			else
			{
				// A locked bonus stage shows an alert naming the chapter as "#" plus its number
				// and name, then re-enables play.
				SystemPopupController.ShowSimpleMessage(string.Format(Momo.Localization.Get("lb_constellation_touch_alert"), "#" + chapterLevel + " " + Name.Chapter(chapterLevel)));
				// Enable play button in the locked state
				EnablePlayButton(true);
			}
			return;
		}
	}

	/// <summary>
	/// Stores the selected mode, chapter and stage on Common. From the lobby it loads in-game with
	/// the lobby's map table, stopping with an error popup if the chapter info is missing. Without
	/// a lobby it needs the chapter and map data saved by SetGameStartPopupControllerOnInGame,
	/// loads the next stage from inside the game and closes this popup.
	/// </summary>
	private void GamePlay(PlayStage stageInfo)
	{
		if (SceneController.Common != null)
		{
			SceneController.Common.GameMode = mode;
			SceneController.Common.SelectChapter = chapterLevel;
			SceneController.Common.SelectedStageNo = stageLevel;
		}

		LobbySceneHandler lobbyScene = SceneController.Lobby;

		if (lobbyScene != null)
		{
			var chapterInfo = ChapterDataManager.Instance.GetChapterInfo(chapterLevel);
			if (chapterInfo == null)
			{
				var msg = string.Format("SYSTEM ERROR\nNot found chapter info\n( {0} )", chapterLevel);
				SystemPopupController.ShowSimpleMessage(msg);
				EnablePlayButton(true);
				return;
			}

			Singleton<SceneController>.Instance.LoadIngameFromLobby(stageLevel, chapterInfo, lobbyScene.InGameMapTable, stageInfo);
		}
		else
		{
			/* Open the game by pressing the Play button at the second level in Game. */
			
			if (this.linkedChapterInfo == null || this.linkedMapData == null)
			{
				Logger.LogError("[GameStartPopupController/GamePlay]Not ready needed infoes");

				EnablePlayButton(true);
				return;
			}

			Singleton<SceneController>.Instance.LoadAnotherInGameByInGame(stageLevel, linkedChapterInfo, linkedMapData, stageInfo);
			
			OnClosePopup();
		}
	}
	#endregion
	#region BoosterAnimation
	/// <summary>
	/// Raises an item by adding its own UIPanel with sorting order 3. The existing panel acts as
	/// the guard, so a second call does nothing, and the sound and OpenItem run only when the panel
	/// is added.
	/// </summary>
	public void BoosterItemOpen(int index, float timeToOpen)
	{
		var goSets = popupObject.gameStartItemList[index].gameObject;
		if (null != goSets)
		{
			var uipanel = goSets.GetComponent<UIPanel>();
			if (null == uipanel)
			{
				AudioController.Play(AudioNames.Popup.GameStart_OpenBooster);
				uipanel = goSets.AddComponent<UIPanel>();
				uipanel.useSortingOrder = true;
				uipanel.sortingOrder = 3;
				goSets.SetActive(false);
				goSets.SetActive(true);
				popupObject.gameStartItemList[index].OpenItem(timeToOpen);
			}
		}
	}

	/// <summary>
	/// Destroying the panel immediately lets a later BoosterItemOpen pass its null check again in
	/// the same frame.
	/// </summary>
	public void BoosterItemClose(int index)
	{
		var uipanel = popupObject.gameStartItemList[index].gameObject.GetComponent<UIPanel>();
		if (null != uipanel)
		{
			UnityEngine.Object.DestroyImmediate(uipanel);
		}
	}

	public void BoosterItemLock()
	{
		foreach (var item in popupObject.gameStartItemList)
		{
			// Each item is locked with one above its unlock level, so an unlock level of 5 passes
			// 6.
			item.LockItem(Singleton<UserManager>.Instance.userData.GetItemUnLockLevel(item.ItemId) + 1);
		}
	}
	/// <summary>
	/// 남은 부스터 시각을 UI에 갱신한다
	/// </summary>
	public void RefreshBoosterTime()
	{

		// Runs on every SetLevelInfo call and passes true to every item.
		for (int index = 0; index < popupObject.gameStartItemList.Length; index++)
		{
			popupObject.gameStartItemList[index].SetRemainBoosterTime(true);
		}
	}
	#endregion
}
