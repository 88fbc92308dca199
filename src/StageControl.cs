/*
 * Runs one in-game stage scene. Start prepares the Stage, loads map data (the cached dictionary or
 * the one for mapIndex), sets up background and UI, then waits for one game-start notification
 * before play begins. Map data comes in through LoadMapData, then Initialize, then ReadStage into
 * Stage and Scoreboard, and goes out through Write for map-tool saves and snapshots. Item use and
 * boosters are handed to Stage; boosters and the mission intro run as queued Stage events that
 * remove themselves when done. Several methods branch on whether a map tool instance exists and
 * whether the user status is NONE, meaning the scene was started directly.
 */
using Momo;
using static Momo.ConstantValues;
using DorroRa;
using DorroRa.Util;
using MiniJSON;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StageControl : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake and set back to null in OnDestroy, so it refers to the control of the
	/// scene that is currently loaded.
	/// </summary>
	public static StageControl instance
	{
		get;
		private set;
	}

	/// <summary>
	/// Forwards to the Stage's UI controller, so _stage must be assigned before any UI call in this
	/// class.
	/// </summary>
	public Momo.InGameUIController InGameUI
	{
		get
		{
			return _stage.InGameUI;
		}
	}

	/// <summary>
	/// One-based stage number: _OnActivated loads LoadMapData(mapIndex - 1), and LoadMapData(int)
	/// asks for the mode of level index + 1. For example, mapIndex 5 loads map index 4 with the
	/// mode of level 5. A value of 0 or less is logged as invalid.
	/// </summary>
	[SerializeField]
	public int mapIndex
	{
		get { return _stage.mapIndex; }
		set { _stage.mapIndex = value; }
	}

	/// <summary>
	/// Write-only; the value is logged and stored in the stage data, and nothing here reads it
	/// back.
	/// </summary>
	public int turnInitializer { set { Logger.Log("[StageControl]TURN INITIALIZE : " + value); _stage.Data.turnInitializer = value; } }
	public Stage _stage;

	public bool IsUsingItem { get {return _stage.isUsingItem;}}

	/// <summary>
	/// Set to true only at the very end of _OnActivated, whichever branch ran, including the
	/// invalid-stage branch that only logs an error.
	/// </summary>
	public bool _isLoaded = false;

	public float notifierPositionX;
	public float notifierPositionY;
	public float notifierScaleX;
	public float notifierScaleY;

	/// <summary>
	/// When true, the game-start handler plays the UI intro and enables input directly. The
	/// IntroduceMission chain (mission popup, tutorial, boosters, active skill) is then not queued.
	/// </summary>
	public bool SkipMissionPopup = false;

	/// <summary>
	/// Starts as the background controller's default name. It is replaced by
	/// SetInGameBgThemesFromChapterInfo or the BgImageName setter, and Write saves it under
	/// "backgroundPath".
	/// </summary>
	string bgImageName = InGameBgController.DefaultImageName;
	string levelFontColorString = string.Empty;
	string fontColorString1 = string.Empty;
	string fontColorString2 = string.Empty;
	string fontColorString3 = string.Empty;
	string fontColorString4 = string.Empty;


	/// <summary>
	/// One inspector entry per mission type; CharacterSettingByCurrentMission picks the entry whose
	/// Mission matches the scoreboard's representative mission.
	/// </summary>
	[Serializable]
	public class CharacterSettingInfo
	{
		public MissionType Mission;
		public Vector3 Position;
		public GameObject CharacterObject;
	}

    [HideInInspector]
	public int TotalChapterCount = 10;

	public List<CharacterSettingInfo> CharacterSettingList = new List<CharacterSettingInfo>();

	public bool TakeSnapshop;

	/// <summary>
	/// Created only by LoadTutorial. StartTutorial dereferences it without a null check, so
	/// LoadTutorial must run first; IsEnableTutorial does handle null.
	/// </summary>
	TutorialController _tutorialController;

    void Awake()
    {
        instance = this;

        // The scene started on its own (no player came in through the lobby) brings its own popup
        // manager and audio.
        if (eUserStatus.eUserStatus_NONE == Singleton<UserManager>.Instance.UserStatus)
        {
            // Created before any popup is opened, because IntroduceMission and the booster failure
            // paths go through PopupManager.Instance.
            var popupManagerObject = new GameObject("PopupManager");
            var popupManager = popupManagerObject.AddComponent<PopupManager>();
            popupManager.Initialize();

            GameObject prefapre = Resources.Load("Sounds/01_Prefabs/AudioController") as GameObject;
            GameObject audioObj = Instantiate(prefapre) as GameObject;
            // The instantiated audio controller also carries the AudioListener in this standalone
            // case.
            audioObj.AddComponent<AudioListener>();
        }
    }

	/// <summary>
	/// Runs after Awake, so instance is already set when the activation coroutine starts.
	/// </summary>
	void Start()
    {
		OnActivated();
    }

	void OnDestroy ()
	{
		instance = null;
		_stage = null;
	}

	void Update()
	{
	}

	/// <summary>
	/// Acts only when the requested state differs from the current one, because preView == play
	/// means "not in that state yet". For example, with preView true, PlayGame(true) sets preView
	/// false, lifts the curtain and enables input; a second PlayGame(true) then does nothing.
	/// </summary>
	public void PlayGame(bool play)
	{
		if (_stage.preView == play)
		{
			_stage.preView = !play;

			_stage.InGameUI.ToggleCurtain(eCurtainType.ForCommon, !play);
			if (!play)
				_stage.inputEnabled = false;
			else
				_stage.inputEnabled = true;
		}
	}

	public void OnActivated()
	{
		StartCoroutine(_OnActivated());
	}

	IEnumerator _OnActivated()
	{
		// The stage stays in preview with input off until the game-start path or the map tool
		// turns it back on.
		_stage.preView = true;
		_stage.inputEnabled = false;

		InGameUI.SetCurtainsLayer(ConstantValues.SpriteSortingOrder.Curtain);

		// Waits for the stage's own preparation before any map data is read or UI is built.
		yield return _stage.OnPrepare();

		if (MapInfoTool.instance == null) // 맵툴 실행하지 않았을 때
		{
			if (mapIndex > 0)
			{
				// A map dictionary already cached in the stage data takes priority; only without
				// one is the map loaded by index.
				if (_stage.Data.InGameMapData != null)
				{
					LoadMapData(_stage.Data.InGameMapData);
				}
				else
				{
					LoadMapData(mapIndex - 1);
				}

				// Only these three modes show the level number; every other mode hides the label.
				if(_stage.Mode == GameMode.Normal || _stage.Mode == GameMode.TimeAttack || _stage.Mode == GameMode.Bonus) // 최소한 문구가 표시되기 전까지는 처리가 필요하기 때문에 임시 방편으로 if문 처리
                    InGameUI.SetLevelCount(mapIndex);
				else
				{
                    InGameUI.Texts.Level.gameObject.SetActive(false);
				}

				//배경 설정
				SetBackground();

				// The Momo data must finish loading before StartGameUI, so the coroutine waits on
				// it.
				yield return InGameUI.SetMomoData();
                
                //스테이지 실행
                InGameUI.StartGameUI(mapIndex);

                //스코어 팝업 초기화
                ScorePopup.Initialize(_stage.flyweights);
                
				InGameUI.InGameUIAnimation.Ready();
				// 모모 좌우 왕복 애니메이션 시작
				this.InGameUI.ReadyMomo();

                // Declared before it is assigned so the handler can call it to unregister itself;
                // this makes the OnGameStart handler run once per activation.
                Action canceller = null;
                canceller = NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnGameStart, (notiName, notiData) =>
                {
                    _stage.Begin();
                    
                    if (SkipMissionPopup)
                    {
                        InGameUI.InGameUIAnimation.In(() =>
                        {
                            InGameUI.InGameUIAnimation.MomoIn();
                            _stage.inputEnabled = true;
                        });
                    }
                    else
                    {                        
                        InGameUI.InGameUIAnimation.In();
                        // AddFirst places the mission intro ahead of any events already queued on
                        // the stage.
                        _stage.AddFirst(new IntroduceMission(this, _stage));
                    }

                    canceller();
                });

                // Sent only after the OnGameStart receiver is registered, so a start notification
                // raised in response is not missed.
                _stage.NotifyGameReady();
			}
			else
				Logger.LogError("[StageControl]Invalid stageNo :  " + mapIndex);
		}
		else
		{
            //스코어 팝업 초기화
            ScorePopup.Initialize(_stage.flyweights);

            //스테이지 실행
			InGameUI.StartGameUI(mapIndex);

            //보드 상태 초기화
			_stage.InitBaseHoldState();
			// Map-tool branch: no map is loaded here, and only the board state is rebuilt from
			// what the tool already placed.
			_stage.UpdateBaseHoldInfo();
		}

        _isLoaded = true;
	}

	/// <summary>
	/// Map-tool entry: it leaves preview immediately without going through the OnGameStart
	/// notification.
	/// </summary>
	public void StartGameUI_Maptool()
	{
		_stage.makeHoneyTurn = true;
		_stage.InitStageObjects();
		SetBackground();

		InGameUI.StartGameUI(10000);
		_stage.preView = false;
	}

	public void ResetTurns()
	{
		_stage.ResetTurns();
	}

	/// <summary>
	/// index is zero-based. The loaded dictionary is cached in InGameMapData before it is applied,
	/// which makes _OnActivated prefer it on a later activation.
	/// </summary>
	public void LoadMapData(int index)
	{
		Logger.Log("[StageControl]mapid = " + index);
		_stage.Mode = MapManager.GetGameModeByLevel(index + 1);
		MapManager mgr = new MapManager();
		var dict = mgr.GetStage(index);

		//스테이지 정보(수정 중에 스테이지를 선택을 하면 UI를 갱신해야하기 때문에 세이브해 둠)
		_stage.Data.InGameMapData = dict;

		LoadMapData(dict);
	}

	/// <summary>
	/// Order matters. The scoreboard and stage are reset first, then onInit can inspect or change
	/// the dictionary before ReadStage applies it. A null dict skips ReadStage but still refreshes
	/// hold info and resets turns. The map tool then gets MaptoolBegin with input on; the game gets
	/// InitStageObjects.
	/// </summary>
	public void LoadMapData(Dictionary<string, object> dict, Action<Dictionary<string, object>> onInit = null)
	{
		Scoreboard.instance.Reset();
		Initialize();
		if(onInit != null)
			onInit(dict);
		if (dict != null)
		{
			ReadStage(dict);
		}
		_stage.UpdateBaseHoldInfo();
		ResetTurns();
		if(MapInfoTool.instance == null)
			_stage.InitStageObjects();
		else
		{
			_stage.MaptoolBegin();
			_stage.inputEnabled = true;
		}
	}

	/// <summary>
	/// Resets the stage, releases all pooled flyweight objects, and then resets the stage values,
	/// in that order.
	/// </summary>
	public void Initialize()
	{
		Logger.Log("StageControl.Initialize()");
		_stage.Initialize();
		_stage.flyweights.ReleaseAll();
		_stage.InitValue();
	}

	public Dictionary<string, object> Write(bool includeNonFixedBlock)	// 스테이지 데이터 쓰기(맵툴에서 저장할 때 호출됨)
	{
		var dict = new Dictionary<string, object>();
		_stage.Data.Write(ref dict);
		dict["backgroundPath"] = bgImageName;

		var missions = Scoreboard.instance.WriteMission();
		// The key is left out when there are no missions, and ReadStage then falls back to
		// Scoreboard.Initialize instead of ReadMission.
		if (missions != null)
			dict["clearCondition"] = missions;

		// With includeNonFixedBlock true, as WriteSnapShot passes, the hold data also covers
		// non-fixed blocks.
		dict["baseHolds"] = _stage.GetMapData(includeNonFixedBlock);

		var dict2 = Json.Serialize(dict); // list 같은 것들에 붙어있는 type 정보를 없애고 다시 직렬화 하기 위해서 apply & re-serialize
		dict = JSON.FromJson<Dictionary<string, object>>(dict2);
		return dict;
	}

	/// <summary>
	/// InitMissionCount runs before the missions are read. "baseHolds" must hold a
	/// List&lt;object&gt;, otherwise the cast throws InvalidCastException.
	/// </summary>
	public void ReadStage(Dictionary<string, object> dict)
	{
		_stage.Data.ReadStage(dict);
		Scoreboard.instance.InitMissionCount();

		if (dict.TryGetValue("baseHolds", out object val))
		{
			var tmp = (List<object>)val;
			_stage.SetMapData(tmp);
		}
			
		if (dict.TryGetValue("clearCondition", out val))
		{
			Scoreboard.instance.ReadMission((Dictionary<string, object>)val);
		}
		else
			Scoreboard.instance.Initialize();
	}

	/// <summary>
	/// The item is refused while a fall event runs or a rainbow burst is in progress. If an item is
	/// already in use, the call cancels it instead of starting another. onActivated always runs
	/// before the activation notice.
	/// </summary>
	/// <summary>
	/// ignoreCancelFromBusyStage (tutorial and map tool) uses the item even while the board is
	/// falling or a rainbow burst plays, and without asking the server.
	/// </summary>
	public void UseItem(ItemId itemID, System.Action onActivated, System.Action onActivationCallback = null, System.Action onFinalized = null, bool ignoreCancelFromBusyStage = false)
	{
		// The busy-stage checks come before the in-use check. A busy stage therefore ignores the
		// call entirely, even when an item is active, unless ignoreCancelFromBusyStage is set.
		if (!ignoreCancelFromBusyStage && _stage.HasEvent(typeof(Stage.Fall)))
		{
			return;
		}
		if (!ignoreCancelFromBusyStage && _stage.IsProgressPassive(typeof(Stage.RainbowBurst)))
		{
			return;
		}
		if (IsUsingItem)
		{
			_stage.CancelledUsingItem();
			return;
		}

		// onActivated and the activation notice run for every itemID that gets here; an id outside
		// the three cases activates nothing further.
		onActivated();
		_stage.NotifyOnInGameItemActivate(itemID);
		switch (itemID)
		{
			case ItemId.InGameRayGun:
				_stage.ActivateMomoPunch(onActivationCallback, onFinalized, ignoreCancelFromBusyStage);
				break;
			case ItemId.InGameTransporter:
				_stage.ActivateDanmaArms(onActivationCallback, onFinalized, ignoreCancelFromBusyStage);
				break;
			case ItemId.InGameMagicBomb:
				_stage.ActivateSamBomb(onActivationCallback, onFinalized, ignoreCancelFromBusyStage);
				break;
		}
	}

	/** 스테이지 시작시 무작위로 블럭 하나를 선정해서 이벤트 젬을 장착한다.
	*/
	void AddEventJewel()
	{
		if (MapInfoTool.instance == null && Singleton<NetworkHandler>.Instance != null)
		{
			List<BaseHold> selected = new List<BaseHold>();
			for (int j = 0; j < _stage.baseholds.Length; j++)
			{
				for (int i = 0; i < _stage.baseholds[j].Length; i++)
				{
					if (_stage.baseholds[j][i].baseState == BaseHoldState.Normal)
					{
						BaseHold holder = _stage.baseholds[j][i];
						if (holder == null)	continue;
						bool neighborHasJewel = false;
						foreach (BaseHold b in holder.CollectNeighbors())
							if (b == null)	{}

						if (neighborHasJewel)	continue;

						if (holder.HasJewel() && (holder.jewel.equipment == Equipment.None || holder.jewel.equipment == Equipment.Baram || 
                                                  holder.jewel.equipment == Equipment.CupCake1 || holder.jewel.equipment == Equipment.CupCake2 || holder.jewel.equipment == Equipment.CupCake3))
						{
							continue;
						}

						selected.Add(holder);
					}
				}
			}
			
			if (selected.Count > 0)
			{
                //안 겹치는 곳에 이벤트 젬 장착
                int selectedIndex = UnityEngine.Random.Range(0, selected.Count);
                var holder = selected[selectedIndex];
                holder.jewel.EquipEventBlock();
			}
		}
	}

	/** 스테이지 시작시 무작위로 블럭 하나를 선정해서 이벤트 젬을 장착한다.
	*/
	void AddEventContentsJewel()
	{
		if (MapInfoTool.instance == null && Singleton<NetworkHandler>.Instance != null)
		{
			List<BaseHold> selected = new List<BaseHold>();
			for (int j = 0; j < _stage.baseholds.Length; j++)
			{
				for (int i = 0; i < _stage.baseholds[j].Length; i++)
				{
					if (_stage.baseholds[j][i].baseState == BaseHoldState.Normal)
					{
						BaseHold holder = _stage.baseholds[j][i];
						if (holder == null)	continue;

						if (holder.HasJewel() && (holder.jewel.equipment == Equipment.None || holder.jewel.equipment == Equipment.Baram ||
                                                  holder.jewel.equipment == Equipment.CupCake1 || holder.jewel.equipment == Equipment.CupCake2 || holder.jewel.equipment == Equipment.CupCake3))
						{
							continue;
						}
                        
						selected.Add(holder);
					}
				}
			}

			if (selected.Count > 0)
			{
                //안 겹치는 곳에 이벤트 젬 장착
                int selectedIndex = UnityEngine.Random.Range(0, selected.Count);
                var holder = selected[selectedIndex];
                holder.AddJewel();
                holder.jewel.EquipEventContentsBlock();
			}
		}
	}

    /// <summary>
    /// Stays null until SetInGameBgThemesFromChapterInfo runs; SetBackground passes it to the
    /// background controller either way.
    /// </summary>
    public ChapterInfoData LinkedChapterInfo { get; set; }  // 챕터 정보 (맵 데이터 인 게임정보 - 서버데이터 기반으로 셋팅)

	public string BgImageName
	{
		get { return bgImageName; }
		set { bgImageName = value; }
	}

	/// <summary>
	/// Copies the chapter's background texture and font colors and keeps the chapter as
	/// LinkedChapterInfo. The image name is what Write later saves.
	/// </summary>
	public void SetInGameBgThemesFromChapterInfo(ChapterInfoData chapterInfo)
	{
		bgImageName = chapterInfo.BackgroundTexture;
		levelFontColorString = chapterInfo.InGame_LevelFontColor;
		fontColorString1 = chapterInfo.InGame_FontColor1;
		fontColorString2 = chapterInfo.InGame_FontColor2;
		fontColorString3 = chapterInfo.InGame_FontColor3;
		fontColorString4 = chapterInfo.InGame_FontColor4;
		LinkedChapterInfo = chapterInfo;
	}

	public void SetBackground()
	{
        // Chapter themes are read here only when the scene started on its own, outside the map
        // tool; from the lobby, ReadyToInGame has set them. The stored chapter info and image name
        // are then used.
        if (MapInfoTool.instance == null && eUserStatus.eUserStatus_NONE == Singleton<UserManager>.Instance.UserStatus)
        {
            var v = new ChapterInfoDataList();
            v.Read();
            ChapterInfoData chapterInfo = null;
            // When no chapter matches mapIndex, the stored image name (the default unless already
            // set) and LinkedChapterInfo stay as they were.
            if (v.GetChapterInfoDataByStageIndex(mapIndex, out chapterInfo))
            {
                SetInGameBgThemesFromChapterInfo(chapterInfo);
            }
        }

		// The background controller must sit on this same GameObject, because GetComponent only
		// searches here.
		InGameBgController bgController = this.gameObject.GetComponent<InGameBgController>();
        bgController.UpdateBackground(LinkedChapterInfo, BgImageName);
    }

	/// <summary>
	/// Equips the boost.
	/// </summary>
	/// <param name="stage">Stage.</param>
	/// <param name="boostInfo">Which be selected by player.</param>
	public void EquipBoost(Stage stage, BoostInfo boostInfo, Action<BaseHold> onEffect = null)
	{
		stage.AddLast(new EquipBoostItem(_stage, new BoostInfo[] { boostInfo }, onEffect, () =>
		{
			// Enable input.
			stage.inputEnabled = true;
		}));
	}

	public void EquipBoost(Stage stage, BoostInfo[] boostTypeArray, Action<BaseHold> onEffect = null)
	{
		stage.AddLast(new EquipBoostItem(_stage, boostTypeArray, onEffect, () =>
		{
			// Enable input.
			stage.inputEnabled = true;
		}));
	}

	/// <summary>
	/// Turns the user's equipped boosters into special-block boosts: Rainbow gives RainbowBall,
	/// LineStar gives Rocket and TargetBall, BombStar gives TargetBall and BoomBall. For example,
	/// Rainbow plus BombStar yields three inner entries under one SpecialBlock BoostInfo, and
	/// ApplyBoosterAchivement is called twice.
	/// </summary>
	public void ActivateEquippedBoosts(Stage stage, Action onFinished)
	{
		List<BoostInfo> boosts = new List<BoostInfo>();
		if (UserManager.IsAvailableUserData)
		{
			UserData userData = Singleton<UserManager>.Instance.userData;
			List<BoostInfo> specialBlockBoosts = new List<BoostInfo>();
			if (userData.IsEquippedBooster(ItemId.BoosterRainbow))
			{
				stage.ApplyBoosterAchivement();
				specialBlockBoosts.Add(new BoostInfo(eBoostCategory.SpecialBlock, eBoostType.RainbowBall, 1, false));
			}
			if (userData.IsEquippedBooster(ItemId.BoosterLineStar))
			{
				stage.ApplyBoosterAchivement();
				specialBlockBoosts.Add(new BoostInfo(eBoostCategory.SpecialBlock, eBoostType.Rocket, 1, false));
				specialBlockBoosts.Add(new BoostInfo(eBoostCategory.SpecialBlock, eBoostType.TargetBall, 1, false));
			}
			if (userData.IsEquippedBooster(ItemId.BoosterBombStar))
			{
				stage.ApplyBoosterAchivement();
				specialBlockBoosts.Add(new BoostInfo(eBoostCategory.SpecialBlock, eBoostType.TargetBall, 1, false));
				specialBlockBoosts.Add(new BoostInfo(eBoostCategory.SpecialBlock, eBoostType.BoomBall, 1, false));
			}
			if (specialBlockBoosts.Count > 0)
			{
				boosts.Add(new BoostInfo(eBoostCategory.SpecialBlock, specialBlockBoosts, false));
			}
			// Clearing right after reading means each equipped booster is applied by one call
			// only.
			userData.ClearEquippedBoosters();
		}

		if (boosts.Count > 0)
		{
			_stage.AddLast(new EquipBoostItem(_stage, boosts.ToArray(), (baseHold) =>
			{
				_stage.AttachBoosterItemEffect(baseHold);
			}, onFinished));
		}
		else if (onFinished != null)
		{
			onFinished();
		}
	}

	/// <summary>
	/// The "Characters" root is created before the lookup, so it exists even when no setting
	/// matches and nothing is instantiated.
	/// </summary>
	public void CreateCharacterByCurrentMissionType()
	{
		GameObject charactersRoot = new GameObject("Characters");
		charactersRoot.transform.position = Vector3.zero;

		CharacterSettingInfo setting = CharacterSettingByCurrentMission();
		if (setting == null)
			return;

		GameObject character = Instantiate(setting.CharacterObject);
		character.transform.parent = charactersRoot.transform;
		character.transform.localPosition = setting.Position;
	}

	/// <summary>
	/// Returns an entry whose Mission equals the scoreboard's representative mission type, or logs
	/// an error and returns null when no entry matches.
	/// </summary>
	CharacterSettingInfo CharacterSettingByCurrentMission()
	{
		CharacterSettingInfo selectedSetting = null;
		MissionType missionType = Scoreboard.instance.RepresentiveMissionType;
		CharacterSettingList.ForLoop((setting) =>
		{
			if (missionType == setting.Mission)
			{
				selectedSetting = setting;
				return false;
			}
			return true;
		});

		if (selectedSetting == null)
		{
			Logger.LogError("[StageControl+CharacterSelection]not found linked character for this stage mission - " + missionType);
			return null;
		}
		return selectedSetting;
	}

	/// <summary>
	/// The predicate returns false only for non-null, breakable holds in Normal or Fixture state.
	/// The result is shuffled and the first count entries get a plus star. For example, 3
	/// candidates with count 5 equip 3.
	/// </summary>
	public void EquipBlock_PlusStar(Stage stage, int count)
	{
		if (count <= 0)
			return;

		List<BaseHold> candidates = stage.CollectBaseHold((baseHold) =>
		{
			if (baseHold == null)
				return true;
			if (baseHold.baseState != BaseHoldState.Normal && baseHold.baseState != BaseHoldState.Fixture)
				return true;
			if (!baseHold.isBreakable)
				return true;
			return false;
		});

		if (candidates != null)
		{
			candidates.Shuffle();
			count = Mathf.Min(candidates.Count, count);
			for (int i = 0; i < count; i++)
			{
				candidates[i].EquipBlock_PlusStar();
			}
		}
	}

	/// <summary>
	/// Stage event that equips boosts over time. On the first Process call it starts the booster
	/// coroutine and turns input off. It removes itself and runs _onComplete on a Process call
	/// where both the coroutine flag and the turn-bonus flag are true.
	/// </summary>
	private class EquipBoostItem : Stage.IEvent
	{
		private bool _equipItems;
		private bool _completeTurnBonus = true;
		private bool _completeItemBlink = true;
		private BoostInfo[] _boostsToActivate = new BoostInfo[0];
		private Action<BaseHold> _effectOnBoost = null;
		private Action _onComplete = null;
		/// <summary>
		/// Boosts grouped by category in the constructor; the coroutine handles one category at a
		/// time from this map.
		/// </summary>
		private Dictionary<eBoostCategory, List<BoostInfo>> boostsToActivateByCategory = new Dictionary<eBoostCategory, List<BoostInfo>>();

		public EquipBoostItem(Stage stage, BoostInfo[] boostsToActivate, Action<BaseHold> onEffect = null, Action onFinished = null)
		{
			_boostsToActivate = boostsToActivate;
			_effectOnBoost = onEffect;
			_onComplete = onFinished;

			boostsToActivateByCategory.Clear();
			// 카테고리별 딕셔너리에 정보 넣기
			foreach (var item in _boostsToActivate)
			{
				if (!boostsToActivateByCategory.ContainsKey(item.Category))
				{
					boostsToActivateByCategory.Add(item.Category, new List<BoostInfo>());
				}
				boostsToActivateByCategory[item.Category].Add(item);
			}
		}

		public void Process(Stage s)
		{
			if (!_equipItems)
			{
				this.Equip(s);
				_equipItems = true;
				s.inputEnabled = false;
			}

			if (_equipItems && _completeTurnBonus && _completeItemBlink)
			{
                s.Remove(this);
				if (_onComplete != null) _onComplete();
			}
		}

		private void Equip(Stage stage)
		{
			DelegationWorker.DriveCoroutine(BoosterItemList(stage));
		}

		/// <summary>
		/// Sets _completeItemBlink false at its first step and true only after every category has
		/// been handled, which holds Process from finishing.
		/// </summary>
		private IEnumerator BoosterItemList(Stage stage)
		{
			_completeItemBlink = false;

			#region 각 아이템 장착

			foreach (var info in boostsToActivateByCategory)
			{
				switch (info.Key)
				{
					case eBoostCategory.PlusStar:
						// Only the first PlusStar entry's BoostCount is used for the whole
						// category.
						EquipPlusStar(stage, info.Value[0].BoostCount);
						yield return new WaitForSeconds(ConstantValues.Times.BoosterPlusStarDelaySeconds);
						break;
					case eBoostCategory.BombTimeLimitPlus:
						yield return BoosterList_BombTimeLimitPlus(stage, info.Value);
						break;
					case eBoostCategory.SpecialBlock:
						yield return BoosterList_SpecialBlock(stage, info.Value);
						break;
					case eBoostCategory.TurnPlus:
						yield return BoosterList_TurnPlus(stage, info.Value);
						break;
					default:
						break;
				}
			}

			#endregion

			_completeItemBlink = true;
		}

		/// <summary>
		/// Each entry waits SkillItemDelaySeconds multiplied by its count; for example, a count of
		/// 3 waits three delays before the next entry.
		/// </summary>
		private IEnumerator BoosterList_BombTimeLimitPlus(Stage stage, List<BoostInfo> items)
		{
			foreach (var boostInfo in items)
			{
				stage.ActivateAddingBombCount(boostInfo.BoostCount, (bombJewel) =>
				{
				});
				yield return new WaitForSeconds(ConstantValues.Times.SkillItemDelaySeconds * boostInfo.BoostCount);
			}
		}

		/// <summary>
		/// Entries run one after another: each waits, frame by frame, until its turn callback sets
		/// complete, then sends OnSkillApplyEnd. Functional-only entries add turns directly; the
		/// others play the throw first.
		/// </summary>
		private IEnumerator BoosterList_TurnPlus(Stage stage, List<BoostInfo> items)
		{
			bool complete = false;
			foreach (var boostInfo in items)
			{
				complete = false;
				if (boostInfo.OnlyFunctionalEffect)
				{
					AddTurns(stage, boostInfo.BoostCount, () =>
					{
						complete = true;
					});
				}
				else
				{
					EquipTurnPlus(stage, boostInfo.BoostCount, stage.InGameUI.Texts.Turn.GetEffectStartPosition(), () =>
					{
						complete = true;
					});
				}

				while (complete == false)
				{
					yield return null;
				}

				NotiCenter.Instance.Notify(NotiCenter.eNotification.OnSkillApplyEnd);
			}
		}

		/// <summary>
		/// An Unknown boost type carries a nested item list handled together by
		/// EquipBoostItem_SpecialBlock. MixBall repeats once per count with a delay each time,
		/// while RainbowBall makes one call for its whole count.
		/// </summary>
		private IEnumerator BoosterList_SpecialBlock(Stage stage, List<BoostInfo> items)
		{
			Action<BaseHold> onComplete = (basehold) =>
			{
				if (_effectOnBoost != null)
					_effectOnBoost(basehold);
			};

			foreach (var boostInfo in items)
			{
				var boostType = boostInfo.BoostType;
				switch (boostType)
				{
					case eBoostType.Unknown:
						yield return this.EquipBoostItem_SpecialBlock(stage, boostInfo.Items);
						break;
					case eBoostType.MixBall:
						for (int i = 0; i < boostInfo.BoostCount; i++)
						{
							EquipMixBall(stage);
							yield return new WaitForSeconds(ConstantValues.Times.BoosterItemDelaySeconds);
						}
						break;
					case eBoostType.RainbowBall:
						EquipRainbowBall(stage, boostInfo.BoostCount);
						yield return new WaitForSeconds(ConstantValues.Times.BoosterItemDelaySeconds);
						break;
					case eBoostType.BombTimeLimitPlus:
						break;
					case eBoostType.Rocket:
						EquipRocket(stage);
						yield return new WaitForSeconds(ConstantValues.Times.BoosterItemDelaySeconds);
						break;
					case eBoostType.BoomBall:
						EquipSpecialBlock(stage, boostType, HyperCategory.BoomBall);
						yield return new WaitForSeconds(ConstantValues.Times.BoosterItemDelaySeconds);
						break;
					case eBoostType.TargetBall:
						EquipSpecialBlock(stage, boostType, HyperCategory.TargetBall);
						yield return new WaitForSeconds(ConstantValues.Times.BoosterItemDelaySeconds);
						break;
					default:
						break;
				}
			}
		}

		/// <summary>
		/// Clears _completeTurnBonus until the stage reports the turns added. The caller's callback
		/// runs before the flag is set again.
		/// </summary>
		private void AddTurns(Stage stage, int turnCountToAdd, Action onComplete)
		{
			_completeTurnBonus = false;
			stage.AddTurnByItem(turnCountToAdd, () =>
			{
				if (onComplete != null)
					onComplete();
				_completeTurnBonus = true;
			});
		}

		private void EquipTurnPlus(Stage stage, int turnCountToAdd, Vector3 endPoint, Action onComplete)
		{
			stage.TurnPlusThrow(() =>
			{
				AddTurns(stage, turnCountToAdd, onComplete);
			});
		}

		/// <summary>
		/// Picks two normal blocks and pairs them with one randomly chosen rocket direction and a
		/// BoomBall. When no blocks are found it shows a system popup and equips nothing.
		/// </summary>
		private void EquipMixBall(Stage stage)
		{
			var selectedJewels = stage.SelectNormalBlocksRandomly(2);

			if (selectedJewels == null)
			{
				PopupManager.Instance.OpenSystemPopup("Failed to find normal block");
				return;
			}

			List<BaseHold> baseholds = new List<BaseHold>();
			for (var i = 0; i < selectedJewels.Count; i++)
			{
				if (selectedJewels == null)	break;	// 혼합볼 장착한다음 블럭 해제 때문에 selectedJewels가 null이 될수가 있다.
				baseholds.Add(selectedJewels[i].basehold);
			}

			List<HyperCategory> rocketTypeList = new List<HyperCategory>();
			rocketTypeList.Add(HyperCategory.FourAsc);
			rocketTypeList.Add(HyperCategory.FourDsc);
			rocketTypeList.Add(HyperCategory.FourVrt);

			// 셔플한 다음 처음 값을 고르는 방식으로 랜덤하게 뽑기
			rocketTypeList.Shuffle();

			List<HyperCategory> boostTypeList = new List<HyperCategory>();
			boostTypeList.Add(rocketTypeList[0]);
			boostTypeList.Add(HyperCategory.BoomBall);

			stage.BoostItemBurst(eBoostCategory.SpecialBlock, eBoostType.MixBall, baseholds, boostTypeList, (basehold, hyperCategory) =>
			{
				AudioController.Play("SFX_Block_Create_Special");
				basehold.jewel.EquipHyper(hyperCategory);
			});
		}

		/// <summary>
		/// One HyperCategory.I is added per selected block, so the type list is as long as the
		/// block list.
		/// </summary>
		private void EquipRainbowBall(Stage stage, int count = 1)
		{
			var selectedJewels = stage.SelectNormalBlocksRandomly(count);

			if (selectedJewels == null)
			{
				PopupManager.Instance.OpenSystemPopup("Failed to find normal block"); return;
			}

			List<BaseHold> baseholds = new List<BaseHold>();
			List<HyperCategory> boostTypeList = new List<HyperCategory>();
			for (var i = 0; i < selectedJewels.Count; i++)
			{
				if (selectedJewels == null)	break;	// 혼합볼 장착한다음 블럭 해제 때문에 selectedJewels가 null이 될수가 있다.
				baseholds.Add(selectedJewels[i].basehold);
				boostTypeList.Add(HyperCategory.I);
			}

			stage.BoostItemBurst(eBoostCategory.SpecialBlock, eBoostType.RainbowBall, baseholds, boostTypeList, (basehold, hyperCategory) =>
			{
				AudioController.Play("SFX_Block_Create_Rainbow");
				basehold.jewel.EquipHyper(hyperCategory);
			});
		}

		private void EquipRocket(Stage stage, Action<BaseHold> onComplete)
		{
			BaseHold item = null;
			item = stage.EquipRocketBoost();
			if (item != null)
			{
				if (onComplete != null)
					onComplete(item);
			}
		}

		/// <summary>
		/// One normal block gets a rocket whose direction is drawn by shuffling the three
		/// directions and taking the first.
		/// </summary>
		private void EquipRocket(Stage stage)
		{
			var selectedJewels = stage.SelectNormalBlocksRandomly(1);

			if (selectedJewels == null)
			{
				PopupManager.Instance.OpenSystemPopup("Failed to find normal block"); return;
			}

			List<BaseHold> baseholds = new List<BaseHold>();
			for (var i = 0; i < selectedJewels.Count; i++)
			{
				if (selectedJewels == null)	break;	// 혼합볼 장착한다음 블럭 해제 때문에 selectedJewels가 null이 될수가 있다.
				baseholds.Add(selectedJewels[i].basehold);
			}

			List<HyperCategory> rocketTypeList = new List<HyperCategory>();
			rocketTypeList.Add(HyperCategory.FourAsc);
			rocketTypeList.Add(HyperCategory.FourDsc);
			rocketTypeList.Add(HyperCategory.FourVrt);

			// 셔플한 다음 처음 값을 고르는 방식으로 랜덤하게 뽑기
			rocketTypeList.Shuffle();

			List<HyperCategory> boostTypeList = new List<HyperCategory>();
			boostTypeList.Add(rocketTypeList[0]);

			stage.BoostItemBurst(eBoostCategory.SpecialBlock, eBoostType.Rocket, baseholds, boostTypeList, (basehold, hyperCategory) =>
			{
				AudioController.Play("SFX_Block_Create_Special");
				basehold.jewel.EquipHyper(hyperCategory);
			});
		}

		private void EquipSpecialBlock(Stage stage, HyperCategory hyperType, Action<BaseHold> onComplete)
		{
			BaseHold item = null;
			item = stage.EquipSpecialBlockBoost(hyperType);
			if (item != null)
			{
				if (onComplete != null)
					onComplete(item);
			}
		}

		/// <summary>
		/// One normal block gets the given category; the failure case shows the same system popup
		/// as the other equip methods.
		/// </summary>
		private void EquipSpecialBlock(Stage stage, eBoostType boostType, HyperCategory category)
		{
			var selectedJewels = stage.SelectNormalBlocksRandomly(1);

			if (selectedJewels == null)
			{
				PopupManager.Instance.OpenSystemPopup("Failed to find normal block"); return;
			}

			List<BaseHold> baseholds = new List<BaseHold>();
			for (var i = 0; i < selectedJewels.Count; i++)
			{
				if (selectedJewels == null)	break;	// 혼합볼 장착한다음 블럭 해제 때문에 selectedJewels가 null이 될수가 있다.
				baseholds.Add(selectedJewels[i].basehold);
			}

			List<HyperCategory> boostTypeList = new List<HyperCategory>();
			boostTypeList.Add(category);

			stage.BoostItemBurst(eBoostCategory.SpecialBlock, boostType, baseholds, boostTypeList, (basehold, hyperCategory) =>
			{
				AudioController.Play("SFX_Block_Create_Special");
				basehold.jewel.EquipHyper(hyperCategory);
			});
		}

		/// <summary>
		/// The plus stars are equipped only inside the throw callback, through the stage's control
		/// object.
		/// </summary>
		private void EquipPlusStar(Stage stage, int count)
		{
			stage.PlusStarThrow(() =>
			{
				AudioController.Play(AudioNames.InGame.MixBallByBooster);
                stage.controls.EquipBlock_PlusStar(stage, count);
			});
		}

		/// <summary>
		/// Builds one flat list of hyper types and then selects that many normal blocks. MixBall
		/// adds two types per count, and the other types add one each. For example, MixBall×1 plus
		/// RainbowBall×2 gives [rocket, BoomBall, I, I], which selects 4 blocks.
		/// </summary>
		private IEnumerator EquipBoostItem_SpecialBlock(Stage stage, List<BoostInfo> items)
		{
			var selectedJewels = new List<Jewel>();
			var hyperTypeList = new List<HyperCategory>();
			var rocketTypeList = new List<HyperCategory>();
			rocketTypeList.Add(HyperCategory.FourAsc);
			rocketTypeList.Add(HyperCategory.FourDsc);
			rocketTypeList.Add(HyperCategory.FourVrt);

			foreach (var item in items)
			{
				var boostType = item.BoostType;
				switch (boostType)
				{
					case eBoostType.MixBall:
						for (int i = 0; i < item.BoostCount; i++)
						{
							rocketTypeList.Shuffle();
							hyperTypeList.Add(rocketTypeList[0]);
							hyperTypeList.Add(HyperCategory.BoomBall);
						}
						break;
					case eBoostType.RainbowBall:
						for (int i = 0; i < item.BoostCount; i++)
						{
							hyperTypeList.Add(HyperCategory.I);
						}
						break;
					case eBoostType.Rocket:
						for (int i = 0; i < item.BoostCount; i++)
						{
							rocketTypeList.Shuffle();
							hyperTypeList.Add(rocketTypeList[0]);
						}
						break;
					case eBoostType.BoomBall:
						for (int i = 0; i < item.BoostCount; i++)
						{
							hyperTypeList.Add(HyperCategory.BoomBall);
						}
						break;
					case eBoostType.TargetBall:
						for (int i = 0; i < item.BoostCount; i++)
						{
							hyperTypeList.Add(HyperCategory.TargetBall);
						}
						break;
					default:
						break;
				}
			}

			selectedJewels = stage.SelectNormalBlocksRandomly(hyperTypeList.Count);
			// With fewer blocks than types, the popup is shown but the burst still runs on the
			// blocks that were found; only a null result stops the coroutine.
			if (selectedJewels == null || hyperTypeList.Count != selectedJewels.Count)
			{
				PopupManager.Instance.OpenSystemPopup("Failed to find normal block");
				yield return null;
			}
			if (selectedJewels == null)
				yield break;

			List<BaseHold> baseholds = new List<BaseHold>();
			for (var i = 0; i < selectedJewels.Count; i++)
			{
				baseholds.Add(selectedJewels[i].basehold);
			}

			var finished = false;
			var count = 0;

			stage.BoostItemBurst(eBoostCategory.SpecialBlock, eBoostType.BoomBall, baseholds, hyperTypeList, (basehold, hyperCategory) =>
			{
				// Holds that lost their jewel are skipped but still counted, so finished is
				// reached once every selected block has been called back.
				if (basehold != null && basehold.HasJewel())
				{
					AudioController.Play("SFX_Block_Create_Special");
					basehold.jewel.EquipHyper(hyperCategory);
				}
				count++;
				if (selectedJewels.Count <= count)
				{
					finished = true;
				}
			});


			// Waits frame by frame for every callback, then adds the booster delay before the next
			// category.
			while (finished == false)
			{
				yield return null;
			}

			yield return new WaitForSeconds(ConstantValues.Times.BoosterItemDelaySeconds);
		}
	}

	/// <summary>
	/// Stage event whose work all happens in the popup's close callback; Process does nothing. It
	/// stays in the event list from AddFirst until that callback removes it.
	/// </summary>
	private class IntroduceMission : Stage.IEvent
	{
		public IntroduceMission(StageControl stageControl, Stage stage)
		{
			Logger.Log("[IntroduceMission]START");
			PopupManager.Instance.OpenPopup<MissionInfoPopupController>("MissionInfoPopupController", (popup) =>
			{
				popup.BindOnMissionStart(Scoreboard.instance.MissionInfoList);
			},
			null,
			delegate ()
			{
				Logger.Log("[IntroduceMission]END");
				stage.preView = false;

				// Chain order after the popup closes: leave preview, load and run the tutorial,
				// activate equipped boosters, then the active skill. Input is enabled only at the
				// end of that chain.
				stageControl.LoadTutorial (stageControl.mapIndex);
				stageControl.StartTutorial (() =>
				{
					stageControl.ActivateEquippedBoosts(stage, () =>
					{
						stage.AddEvent_ActiveSkill(() =>
						{
							// The mounted transport id picks the entry animation: a non-matching
							// id plays the landing sequence, and a matching id plays the jumping
							// one with a different sound.
							if ( Singleton<UserManager>.Instance.userData.MountTransportId != 140000 )
							{
								// Skill 적용되었을 때 Sound Effect 추가
								AudioController.Play ("SFX_Skill_Start_2");

								stageControl.InGameUI.InGameUIAnimation.MomoIn(() =>
								{
									Logger.Log("MomoIn");
									stageControl.InGameUI.LandingMomo();
								});

							}
							else
							{
								AudioController.Play ("SFX_Skill_Start_2_1");

								Logger.Log("MomoIn");
								stageControl.InGameUI.JumpingMomo();
							}
							Scoreboard.instance.combo = 0;
							stage.makeHoneyTurn = true;
							stage.inputEnabled = true;
						});
					});
				});

				stage.Remove(this);
			},
			"Prefabs/UI/Popup/"
			);
		}

		public void Process(Stage s)
		{
		}
	}

	public TutorialController TutorialController {
		get
		{
			return _tutorialController;
		}
	}

	public bool IsEnableTutorial {
		get
		{
			return (_tutorialController != null ? _tutorialController.IsEnableTutorial : false);
		}
	}

	/// <summary>
	/// When the tutorial is enabled, onFinish and EnableIdleProcess run from the tutorial's finish
	/// callback, and a skip handler stops the tutorial and restores input and drawing order.
	/// Otherwise both run at once. Returns whether the tutorial ran.
	/// </summary>
	public bool StartTutorial(Action onFinish)
	{
		if (_tutorialController.IsEnableTutorial)
		{
            _stage.DefaultBurstOnCurtain = true;

			_tutorialController.LinkFinishCallback (() => {
				onFinish();
				_stage.EnableIdleProcess ();
			});
			_tutorialController.Start ();

			// 튜토리얼 팝업에서 넘어갈 때는 뮤트를 해제하고 인게임 UI를 초기화시켜줘야함
			NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnTutorialSkip, (notiType, arguments) =>
			{
				_tutorialController.Stop ();
				_stage.inputEnabled = true;
				_stage.ClearJewelsFromOnlyMovingState ();
                _stage.SetDefaultDrawingOrderToAllBlocks();
                _stage.InGameUI.ToggleCurtain(eCurtainType.ForCommon, false);// 인 게임 화면을 전체 갈아 엎기 때문에 컬트인/컬트아웃을 제거해준다
			});
		}
		else
		{
			onFinish ();
			_stage.EnableIdleProcess ();
		}

		return _tutorialController.IsEnableTutorial;
	}

	/// <summary>
	/// Creates a new controller on every call, replacing any earlier one.
	/// </summary>
	void LoadTutorial(int mapIndex)
	{
		_tutorialController = new TutorialController (_stage);
		_tutorialController.LoadTutorial (mapIndex);
	}

	/// <summary>
	/// Saves the full board (non-fixed blocks included), the random state, and the used and current
	/// turn counts as JSON. The path is
	/// persistentDataPath/SnapShots/yyyyMMdd/&lt;mapIndex&gt;/HHmmss_&lt;turn&gt;.txt; for example,
	/// mapIndex 12 at turn 7 saved at 14:03:09 ends in "12/140309_7.txt".
	/// </summary>
	public void WriteSnapShot()
	{
		var data = Write(true);

		var _randomState = JSON.ToJson(UnityEngine.Random.state);// Random state 를 세이브해야 스냅샷대로 재현이 가능하다.
		var _getRandomState = JSON.FromJson<Dictionary<string, object>>(_randomState);// 재직렬화 (prametric type 정보 제거)
		data["random_state"] = _getRandomState;

		data["used_turn"] = _stage.usedTurn;
		data["turn"] = _stage.turn;

		var s = JSON.ToJson(data);

		string snapShotPath = UnityEngine.Application.persistentDataPath + "/SnapShots";
		PathHelper.CreateDirectoryIfNotExist(snapShotPath);
		var currentTm = DateTime.Now;
		snapShotPath = snapShotPath + "/" + currentTm.ToString("yyyyMMdd");
		PathHelper.CreateDirectoryIfNotExist(snapShotPath);
		snapShotPath = snapShotPath + "/" + mapIndex.ToString() + "/";
		PathHelper.CreateDirectoryIfNotExist(snapShotPath);

		// 테스트용
		{
			var timeStr = currentTm.ToString("HHmmss") + string.Format("_{0}.txt", _stage.turn);
			snapShotPath += timeStr;
			// WriteAllText overwrites a file with the same name, so two saves in the same second
			// at the same turn keep only the last one.
			System.IO.File.WriteAllText(snapShotPath, s);
		}
	}

	public void LoadSnapShot(string snapShotPath)
	{
	}
}
