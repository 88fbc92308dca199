/*
 * Stage code for hint effects, skill calls, in-game sound and the turn and time-scale properties.
 * A hint's cleanup is tied to the jewel's hint ending, to a 1.5-second timer, and to the next swap
 * or item activation. Skill calls forward to the skill object, and ray skills are added as
 * passives. LinkSoundEvent subscribes the sound handlers to NotiCenter notifications. The turn
 * setter counts used turns and announces each remaining-turn change, and those announcements drive
 * the switch in background music.
 */
using Momo;
using static Momo.ConstantValues;
using DorroRa;
using DorroRa.InGame;
using DorroRa.Network;
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class Stage : MonoBehaviour
{
	/// <summary>
	/// Current step of the end-of-turn sequence; static, so it is shared by all Stage instances and
	/// set by the TurnEnd and MoveEnd constructors.
	/// </summary>
	[SerializeField]
	private static TurnEndState _turnEndProcess = TurnEndState.NONE;

	/// <summary>
	/// Returns null when the hold has no jewel. Otherwise it asks the hold for an overlay on the
	/// jewel sprite's transform and copies the jewel's sprite into it. If the jewel is animating,
	/// it also syncs the overlay's animator to the jewel's.
	/// </summary>
	private tk2dSprite GetOverrayColoredBlock(BaseHold baseHold)
	{
		tk2dSprite overlay = null;
		if (!(baseHold.jewel != null))
		{
			return overlay;
		}
		overlay = baseHold.GetOverrayColoredBlock(baseHold.jewel.sprite.transform);
		if (overlay != null)
		{
			overlay.SetSpriteFromJewel(baseHold.jewel);
		}
		if (overlay != null && baseHold.jewel.spriteAnimator.Playing)
		{
			tk2dSpriteAnimator animator = overlay.gameObject.GetComponent<tk2dSpriteAnimator>();
			animator.PlaySync(baseHold.jewel.spriteAnimator);
		}
		return overlay;
	}

	/// <summary>
	/// Marks baseHold, or, when swapHold is given, animates swapHold's jewel toward baseHold.
	/// onStopHint undoes the markers, sort order, hint and overlay for both holds. It is handed to
	/// PlayHint, or to a 1.5-second timer when there is no jewel, and also to the OnBlockSwap and
	/// OnInGameItemActivate receivers.
	/// </summary>
	public void AttachHintEffect(BaseHold baseHold, BaseHold swapHold = null)
	{
		tk2dSprite overlay = null;
		// Captured by onStopHint and assigned further down before any hint plays; the closure
		// reads the value current when it runs, and it stays 0 when no jewel was present.
		int originalSortingOrder = 0;
		// Filled only at the end of the method; onStopHint sees the later assignment because the
		// variable itself is captured.
		System.Action cancelObserving = null;
		System.Action onStopHint = delegate
		{
			if (swapHold != null)
			{
				swapHold.HideBaseHoldMark(0.25f);
				if (swapHold.jewel != null)
				{
					swapHold.jewel.SetSpriteOrder(originalSortingOrder);
					swapHold.jewel.StopHint();
				}
				swapHold.RemoveOverrayColoredBlock();
			}
			if (baseHold != null)
			{
				baseHold.HideBaseHoldMark(0.25f);
				if (baseHold.jewel != null)
				{
					baseHold.jewel.SetSpriteOrder(originalSortingOrder);
					baseHold.jewel.StopHint();
				}
				baseHold.RemoveOverrayColoredBlock();
			}
			if (cancelObserving != null)
			{
				// Nulling it means a second call to onStopHint does not run the cancel actions
				// again.
				cancelObserving();
				cancelObserving = null;
			}
		};
		System.Action<NotiCenter.eNotification, object[]> stopHintOnNotify = delegate(NotiCenter.eNotification noti, object[] dataArray)
		{
			onStopHint();
		};
		baseHold.ShowBaseHoldMarker();
		if (swapHold != null)
		{
			if (swapHold.jewel != null)
			{
				overlay = GetOverrayColoredBlock(swapHold);
				originalSortingOrder = swapHold.jewel.sprite.SortingOrder;
				// Only the swap case raises the jewel to the Block.Effect order; the overlay is
				// then set one order above the jewel.
				swapHold.jewel.SetSpriteOrder(SpriteSortingOrder.Block.Effect);
				swapHold.jewel.PlayHint(baseHold.transform.position, overlay, onStopHint);
				if (overlay != null)
				{
					overlay.SortingOrder = swapHold.jewel.sprite.SortingOrder + 1;
				}
			}
			else
			{
				// No jewel means nothing calls onStopHint from PlayHint, so the marker is cleared
				// after 1.5 seconds, or sooner on a swap or item notification.
				DelegationWorker.DriveCoroutineWaitForSeconds(1.5f, onStopHint);
			}
		}
		else if (baseHold.jewel != null)
		{
			overlay = GetOverrayColoredBlock(baseHold);
			originalSortingOrder = baseHold.jewel.sprite.SortingOrder;
			baseHold.jewel.PlayHint(baseHold.jewel.Pivot.position, overlay, onStopHint);
			if (overlay != null)
			{
				overlay.SortingOrder = baseHold.jewel.sprite.SortingOrder + 1;
			}
		}
		else
		{
			DelegationWorker.DriveCoroutineWaitForSeconds(1.5f, onStopHint);
		}
		// Each RegisterReceiver result is chained into cancelObserving, so onStopHint can call
		// both together.
		System.Action action = NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnBlockSwap, stopHintOnNotify);
		cancelObserving += action;
		action = NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnInGameItemActivate, stopHintOnNotify);
		cancelObserving += action;
	}

	public void ActivateSkillRay(Vector3 startPoint, List<BaseHold> targetBlocks, System.Action<System.Action> onComplete)
	{
		// The SkillRay is placed in _passiveListToAddImmediately rather than run here.
		_passiveListToAddImmediately.Add(new SkillRay(this, startPoint, targetBlocks, onComplete));
	}

	public int SkillMaxGauge
	{
		get
		{
			return skill.MaxGauge;
		}
	}

	public Category CategoryToFillSkillGauge
	{
		get
		{
			return skill.CategoryToFillGauge;
		}
	}

	/// <summary>
	/// With an active skill, ActiveSkillClear is queued at the back and _onFinished then
	/// EnableStage run when it completes; otherwise both run at once. _onFinished may be null.
	/// </summary>
	public void AddEvent_ActiveSkill(System.Action _onFinished)
	{
		if (skill.IsActiveSkill())
		{
			AddLast(new ActiveSkillClear(delegate
			{
				if (_onFinished != null)
				{
					_onFinished();
				}
				EnableStage();
			}));
		}
		else
		{
			if (_onFinished != null)
			{
				_onFinished();
			}
			EnableStage();
		}
	}

	public void RegisterSkillGaugeObserver(Action<int> observer)
	{
		skill.RegisterGaugeObserver(observer);
	}

	public void ActivateRandomBlockSkill(int targetCount)
	{
		skill.ActivateRandomBlockRemove(this, targetCount);
	}

	public void ActivateRandomBlockSkill(int targetCount, FixtureCategory fixture)
	{
		skill.ActivateRandomBlockRemove(this, targetCount, fixture);
	}

	public void ActivateRandomBlockSkill(int targetCount, Equipment equip)
	{
		skill.ActivateRandomBlockRemove(this, targetCount, equip);
	}

	public void ActivateBlockColorChangerSkill(int targetCount)
	{
		skill.ActivateBlockColorChanger(this, targetCount);
	}

	public void ActivateTurnPlusSkill(int targetCount)
	{
		skill.ActivateTurnPlus(this, targetCount);
	}

	public void ActivateRocketSkill(int targetCount)
	{
		skill.ActivateRocket(this, targetCount);
	}

	public void ActivateTrianlgeSkill(int targetCount)
	{
		skill.ActivateTriangle(this, targetCount);
	}

	private void OnPlayComboSound(NotiCenter.eNotification notiType, object[] arguments)
	{
		// The combo count in arguments[0] must be a boxed int; it is capped at
		// maxComboSoundProgress before being formatted into the sound name, so a combo of 12 with
		// a cap of 8 picks the variant for 8.
		string name = string.Format(AudioNames.InGame.BurstDefaultBlock, Mathf.Min((int)arguments[0], maxComboSoundProgress));
		AudioController.Play(name);
	}

	/// <summary>
	/// Only Chameleon, Bomb and BombTurn jewels play a sound here, one per such block; null holds
	/// and holds without a jewel are skipped.
	/// </summary>
	public void PlayRemoveBlockSound(BaseHold[] blocksToRemove)
	{
		for (int i = 0; i < blocksToRemove.Length; i++)
		{
			BaseHold baseHold = blocksToRemove[i];
			if (!(null == baseHold) && !(null == baseHold.jewel))
			{
				switch (baseHold.jewel.equipment)
				{
				case Equipment.Chameleon:
					AudioController.Play(AudioNames.InGame.BreakStar);
					break;
				case Equipment.Bomb:
				case Equipment.BombTurn:
					AudioController.Play(AudioNames.InGame.BreakBomb);
					break;
				}
			}
		}
	}

	private void PlayStageBGM()
	{
		CommonSceneHandler.PlayBgm(AudioNames.BGM.InGame);
	}

	// The handlers LinkSoundEvent registers, made once.
	private System.Action<NotiCenter.eNotification, object[]> noMatchHandler, refreshBlocksSound, swapRollBackSound;

	/// <summary>
	/// The three lambda handlers are created on the first call and reused afterwards, so later
	/// calls pass the same delegate instances; the method-group handlers become new delegate
	/// objects on every call.
	/// </summary>
	private void LinkSoundEvent()
	{
		NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnComboCount, OnPlayComboSound);
		NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnStartFall, OnFall);
		NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnCombo, OnCombo);
		NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnMergedToHyper, OnMergedHyperBlock);
		NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnHyperCombination, OnHyperCombination);
		NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnBlockSwap, OnBlockSwap);
		NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnMissionFail, OnMissionFail);
		NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnClosePopup, OnClosePopupSound);
		NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnTakedBell, OnTakedBellSound);
		NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnChangedRemainTurn, OnChangedRemainTurn);
		NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnNoMatch, (noMatchHandler != null) ? noMatchHandler : (noMatchHandler = delegate
		{
		}));
		NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnRefreshBlocks, (refreshBlocksSound != null) ? refreshBlocksSound : (refreshBlocksSound = delegate
		{
			AudioController.Play(AudioNames.InGame.ShuffleAfterNoMatch);
		}));
		NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnBlockSwapRollBack, (swapRollBackSound != null) ? swapRollBackSound : (swapRollBackSound = delegate
		{
			AudioController.Play(AudioNames.InGame.Return);
		}));
	}

	private void OnFall(NotiCenter.eNotification notiType, object[] arguments)
	{
	}

	private void OnCombo(NotiCenter.eNotification notiType, object[] arguments)
	{
		// Excellent reuses the Awesome sound; Combo values without a case play nothing.
		switch ((Combo)arguments[0])
		{
		case Combo.Awesome:
			AudioController.Play(AudioNames.InGame.Awesome);
			break;
		case Combo.Excellent:
			AudioController.Play(AudioNames.InGame.Awesome);
			break;
		case Combo.Great:
			AudioController.Play(AudioNames.InGame.Great);
			break;
		case Combo.Good:
			AudioController.Play(AudioNames.InGame.Good);
			break;
		}
	}

	private void OnMergedHyperBlock(NotiCenter.eNotification notiType, object[] arguments)
	{
		HyperCategory hyperCategory = ((Jewel)arguments[0]).hyperCategory;
		if (hyperCategory == HyperCategory.I)
		{
			AudioController.Play(AudioNames.InGame.CreateRainbow);
		}
		else
		{
			AudioController.Play(AudioNames.InGame.CreateHyper);
		}
	}

	private void OnHyperCombination(NotiCenter.eNotification notiType, object[] arguments)
	{
		string soundName = string.Empty;
		HyperCategory hyper = (HyperCategory)arguments[0];
		// While a RainbowBurst passive is in progress, only Four, I, BoomBall and TargetBall have
		// rainbow variants. Otherwise each single and combined category has its own sound, and
		// CombII also plays a Momo animation.
		if (IsProgressPassive(typeof(RainbowBurst)))
		{
			switch (hyper)
			{
			case HyperCategory.Four:
				soundName = AudioNames.InGame.RainbowStripe;
				break;
			case HyperCategory.I:
				soundName = AudioNames.InGame.RainbowBreak;
				break;
			case HyperCategory.BoomBall:
				soundName = AudioNames.InGame.RainbowTriangle;
				break;
			case HyperCategory.TargetBall:
				soundName = AudioNames.InGame.SFX_Block_Hyper_Rainbow_Target;
				break;
			default:
				soundName = null;
				break;
			}
		}
		else
		{
			switch (hyper)
			{
			case HyperCategory.CombBB:
				soundName = AudioNames.InGame.TriangleTriangle;
				break;
			case HyperCategory.CombBT:
				soundName = AudioNames.InGame.SFX_Block_Hyper_Triangles_Target;
				break;
			case HyperCategory.CombFT:
				soundName = AudioNames.InGame.SFX_Block_Hyper_Stripe_Target;
				break;
			case HyperCategory.CombFF:
				soundName = AudioNames.InGame.StripeStripe;
				break;
			case HyperCategory.CombFB:
				soundName = AudioNames.InGame.StripeTriangle;
				break;
			case HyperCategory.CombTT:
				soundName = AudioNames.InGame.SFX_Block_Hyper_Target_Target;
				break;
			case HyperCategory.TargetBall:
				soundName = AudioNames.InGame.SFX_Block_Target;
				break;
			case HyperCategory.Four:
				soundName = AudioNames.InGame.Stripe;
				break;
			case HyperCategory.BoomBall:
				soundName = AudioNames.InGame.Triangle;
				break;
			case HyperCategory.I:
				soundName = AudioNames.InGame.Rainbow;
				break;
			case HyperCategory.CombII:
				InGameUI.PlayMomo(MomoAnimationType.InGame_Rainbowball);
				soundName = AudioNames.InGame.RainbowRainbow;
				break;
			default:
				soundName = null;
				break;
			}
		}
		// Any category without a case leaves soundName null, so it is logged as an error and
		// nothing plays.
		if (string.IsNullOrEmpty(soundName))
		{
			global::Logger.LogError("[StageSound/OnHyperBang]Unknown hyper block type - " + hyper);
		}
		else
		{
			AudioController.Play(soundName);
		}
	}

	private void OnBlockSwap(NotiCenter.eNotification notiType, object[] arguments)
	{
	}

	private void OnChangedRemainTurn(NotiCenter.eNotification notiType, object[] arguments)
	{
		// Expects arguments[0] as the remaining turns and arguments[1] as whether turns were
		// added, matching NotifyChangedRemainTurn; shorter arrays do nothing.
		if (arguments.Length > 1)
		{
			if (!isFinished)
			{
				int remainTurn = (int)arguments[0];
				// More than 5 turns left restores the normal background music if it is not already
				// playing; 5 or fewer switches to the low-turns music, but only outside zone 1.
				if (remainTurn > 5)
				{
					if (!AudioController.IsPlaying(AudioNames.BGM.InGame))
					{
						CommonSceneHandler.PlayBgm(AudioNames.BGM.InGame);
					}
				}
				else
				{
					// For example, 4 turns left in zone 2 starts InGameOnNoManyTurns unless it is
					// already playing, while 4 turns left in zone 1 leaves the music as it is.
					int zoneNoOf = GameDataHelper.GetZoneNoOf(mapIndex);
					if (zoneNoOf > 1 && !AudioController.IsPlaying(AudioNames.BGM.InGameOnNoManyTurns))
					{
						CommonSceneHandler.PlayBgm(AudioNames.BGM.InGameOnNoManyTurns);
					}
				}
			}
			// The added-turn sound plays even after the stage has finished.
			bool isTurnAdded = (bool)arguments[1];
			if (isTurnAdded)
			{
				AudioController.Play(AudioNames.InGame.PlusTurn);
			}
		}
	}

	private void OnMissionClear(NotiCenter.eNotification notiType, object[] arguments)
	{
	}

	private void OnMissionFail(NotiCenter.eNotification notiType, object[] arguments)
	{
	}

	private void OnClosePopupSound(NotiCenter.eNotification notiType, object[] arguments)
	{
		switch ((eInGamePopupType)arguments[0])
		{
		case eInGamePopupType.Continue:
			CommonSceneHandler.PlayBgm(AudioNames.BGM.InGame);
			break;
		case eInGamePopupType.MissionFail:
			CommonSceneHandler.PlayBgm(AudioNames.BGM.Fail);
			break;
		}
	}

	private void OnTakedBellSound()
	{
		AudioController.Play(AudioNames.InGame.FindBell);
	}

	public int mapIndex
	{
		get
		{
			return _mapIndex;
		}
		set
		{
			_mapIndex = value;
			// Mode is recomputed from the level on every assignment through this property.
			Mode = MapManager.GetGameModeByLevel(_mapIndex);
		}
	}

	public int usedTurn
	{
		get
		{
			// Assigning an int goes through _usedTurn's conversion, and reading returns its Value.
			return _usedTurn.Value;
		}
		set
		{
			_usedTurn = value;
		}
	}

	public int turn
	{
		get
		{
			return _turn;
		}
		set
		{
			// A decrease of any size counts one used turn unless the stage is finished. Any other
			// change counts as an increase, including setting the same value, except when the
			// previous value is -1. For example, 10 to 9 adds a used turn and notifies (9, false),
			// while 9 to 12 notifies (12, true).
			bool isIncreased = false;
			if ((int)_turn > value)
			{
				if (!isFinished)
				{
					usedTurn++;
				}
			}
			else if ((int)_turn != -1)
			{
				isIncreased = true;
			}
			_turn = value;
			// Notifications stay off until ResetTurns enables them.
			if (enableNoti_turn)
			{
				NotifyChangedRemainTurn(_turn, isIncreased);
			}
		}
	}

	public InGameStageData Data
	{
		get
		{
			return stageData;
		}
	}

	public bool IsBombReady
	{
		get
		{
			return Data.IsBombReady;
		}
	}

	public bool IsBaramReady
	{
		get
		{
			return Data.IsBaramReady;
		}
	}

	public bool IsMisteryReady
	{
		get
		{
			// Mystery blocks are never ready during party time.
			if (isPartyTime)
			{
				return false;
			}
			return Data.IsMisteryReady;
		}
	}

	public bool IsChameleonReady
	{
		get
		{
			return Data.IsChameleonReady;
		}
	}

	public bool IsCupCakeReady
	{
		get
		{
			// Cupcakes need a CakeMove mission, and only then does readiness depend on the
			// remaining turns.
			if (!Scoreboard.instance.HasMission(MissionType.CakeMove))
			{
				return false;
			}
			return Data.IsCupCakeReady(turn);
		}
	}

	public bool IsBombTurnJewelReady
	{
		get
		{
			// Unlike cupcakes, this uses the turns already spent, not the turns remaining.
			return Data.IsBombTurnJewelReady(usedTurn);
		}
	}

	public bool isBombed
	{
		get
		{
			return _isBombed;
		}
		set
		{
			_isBombed = value;
		}
	}

	public float TimeScaleRate
	{
		get
		{
			return timeScaleRate;
		}
		set
		{
			timeScaleRate = value;
			// Each setter writes the product of timeScale and timeScaleRate to Time.timeScale; for
			// example, a scale of 2 with a rate of 0.5 gives 1.
			Time.timeScale = timeScale * timeScaleRate;
		}
	}

	public float TimeScale
	{
		get
		{
			return timeScale;
		}
		set
		{
			timeScale = value;
			Time.timeScale = timeScale * timeScaleRate;
		}
	}

	public void ResetTurns()
	{
		usedTurn = 0;
		// Writes _turn directly, bypassing the setter, so no used turn is counted; it then enables
		// notifications and announces the starting count as not increased.
		_turn = Data.turnInitializer;
		enableNoti_turn = true;
		NotifyChangedRemainTurn(_turn, false);
	}

	public void RetryPlayChargeTurn()
	{
		if (turn % 3 == 0)
		{
		}
	}

	private static bool IsPassiveOfType<T>(IPassive p) where T : IPassive
	{
		// True when p is a T or derives from it; false for null.
		return typeof(T).IsInstanceOfType(p);
	}

	private void AttachBoosterItemEffectOn(BaseHold basehold)
	{
		AttachBoosterItemEffect(basehold);
	}

	private void OnStageFailConfirmed()
	{
		HandleStageFailResponse();
	}

	private void OnStageFailClosed()
	{
		HandleStageFailResponse();
	}
}
