using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using Momo;
using static Momo.ConstantValues;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using DG.Tweening;
using System.Runtime.Serialization.Formatters.Binary;
using System;
using Opencoding.CommandHandlerSystem;
using Random = UnityEngine.Random;

#if UNITY_EDITOR
using UnityEditor;
#endif

public partial class Stage : MonoBehaviour
{
	#region HoneyCheck

	private void HoneyCheck(Action next)
	{
		HoneyCheck_normalBlock.Clear();
		HoneyCheck_hyperBlock.Clear();

		honeyBaseList.Clear();
		honeyPotBaseList.Clear();

		foreach (var row in _baseholds)
		{
			foreach (var col in row)
			{
				if (col.fixtureCategory == FixtureCategory.Honey)
				{
					if (col.momentAgoMakeHoney)
					{
						col.momentAgoMakeHoney = false;
						continue;
					}
					honeyBaseList.Add(col);
				}
				//꿀 단지 수집
				else if (col.fixtureCategory == FixtureCategory.HoneyPot)
				{
					honeyPotBaseList.Add(col);
				}

			}
		}

		foreach (var row in _baseholds)
		{
			foreach (var col in row)
			{
				if (col.fixtureCategory == FixtureCategory.Sponge)
				{
					//너무 느리다. 따로 리스트를 만드는 것이 좋을 듯.
					Logger.LogWarning.Invoke("[StageEvent/Sponge]It needs to restore");
				}
			}
		}

		//honey가 없으면 수행하지 않음.
		if (honeyBaseList.Count <= 0 && honeyPotBaseList.Count <= 0)
		{
			_makeHoneyTurn = true;
			if (next != null)
				next();
			return;
		}

		if (!_makeHoneyTurn)
		{
			_makeHoneyTurn = true;
			next?.Invoke();
			return;
		}

		BaseHold[] neighbors = null;

		for (int i = 0; i < honeyBaseList.Count; ++i)
		{
			neighbors = honeyBaseList[i].CollectNeighbors();
			foreach (BaseHold neighbor in neighbors)
			{
				if (neighbor && neighbor.isMap)
				{
					//꿀 관련 특수타일들은 변경되지 않음.
					if (neighbor.fixtureCategory != FixtureCategory.Chain &&
						neighbor.fixtureCategory != FixtureCategory.NormalPak &&
						neighbor.fixtureCategory != FixtureCategory.SnowFlake &&
						neighbor.fixtureCategory != FixtureCategory.Sponge)
					{
						if (neighbor.HasJewel() && !neighbor.jewel.IsNotEffectedByHoney)
						{
							if (neighbor.jewel.IsHyper)
							{
								HoneyCheck_hyperBlock.Add(neighbor);
							}
							else
							{
								HoneyCheck_normalBlock.Add(neighbor);
							}
						}
					}
				}
			}
		}

		if (HoneyCheck_normalBlock.Count == 0 && HoneyCheck_hyperBlock.Count == 0)
		{
			for (int i = 0; i < honeyPotBaseList.Count; ++i)
			{
				neighbors = honeyPotBaseList[i].CollectNeighbors();
				foreach (BaseHold neighbor in neighbors)
				{
					if (neighbor && neighbor.isMap)
					{
						//꿀 관련 특수타일들은 변경되지 않음.
						if (neighbor.fixtureCategory != FixtureCategory.Chain &&
							neighbor.fixtureCategory != FixtureCategory.NormalPak &&
							neighbor.fixtureCategory != FixtureCategory.SnowFlake &&
							neighbor.fixtureCategory != FixtureCategory.Sponge)
						{
							if (neighbor.HasJewel() && !neighbor.jewel.IsNotEffectedByHoney)
							{
								if (neighbor.jewel.IsHyper)
								{
									HoneyCheck_hyperBlock.Add(neighbor);
								}
								else
								{
									HoneyCheck_normalBlock.Add(neighbor);
								}
							}
						}
					}
				}
			}
		}

		//낮은 우선순위(기본 블럭과 다른 성격의 블럭들) 우선 순위 블럭들만 다시 골라진다.
		Func<BaseHold, int> priorityOrder = (block) =>
		{
			return block.LowPriority ? -1 : 0;
		};

		BaseHold baseHoldTransit = null;
		if (HoneyCheck_normalBlock.Count > 0)
		{
			//같은 가중치(우선 순위의)값에 대해서는 매번 달라야 한다.
			HoneyCheck_normalBlock.Shuffle<BaseHold>();

			//가중치는 그대로 유지
			baseHoldTransit = HoneyCheck_normalBlock.OrderByDescending(priorityOrder).FirstOrDefault();
		}
		else if (HoneyCheck_hyperBlock.Count > 0)
		{
			//같은 가중치(우선 순위의)값에 대해서는 매번 달라야 한다.
			HoneyCheck_hyperBlock.Shuffle<BaseHold>();
			//가중치는 그대로 유지
			baseHoldTransit = HoneyCheck_hyperBlock.OrderByDescending(priorityOrder).FirstOrDefault();
		}

		//변신 가능한(꿀) 블럭 존재
		if (baseHoldTransit)
		{
			baseHoldTransit.IncreaseLava(next);
			_makeHoneyTurn = true;
		}
		else
		{
			//해당 조건이 없다면 다시 True
			_makeHoneyTurn = true;
			if (next != null)
				next();
		}
	}

	#endregion

	#region Event append callback system
	/// <summary>
	/// Add-Start-Action
	/// 보드칸에서 이벤트 발생 전에 (터치로 스왑 블럭 선택 한 번) 액션 받아들이기.
	/// Callback되기 전 현재까지 남아 있는 큐 안에 보류 중이던 취합된 이벤트들이 모두 처리하고 호출한다.
	/// </summary>
	/// <param name="action">On-Event</param>
	public void AddStartAction(Action action)
	{
		this._turnStartAction += action;
	}

	/// <summary>
	/// Remove-Start-Action
	/// 보드칸에서 이벤트 발생 전에 (터치로 스왑 블럭 선택 한 번) 액션 더 이상 받아들이지 않음.
	/// </summary>
	/// <param name="action">On-Event</param>
	public void RemoveStartAction(Action action)
	{
		this._turnStartAction -= action;
	}

	/// <summary>
	/// Add-End-Action
	/// 보드칸에서 이벤트 발생 후에 (낙하, 파괴, 없어짐, 나타남, 차기, 충전 전부 종료 후에) 액션 받아들이기.
	/// </summary>
	/// <param name="action">On-Event</param>
	public void AddEndAction(Action action)
	{
		this._turnEndAction += action;
	}

	/// <summary>
	/// Remove-End-Action
	/// 보드칸에서 턴 이벤트 발생 후에 (낙하, 파괴, 없어짐, 나타남, 차기, 충전 전부 종료 후에) 액션 더 이상 받아들이지 않음.
	/// </summary>
	/// <param name="action">On-Event</param>
	public void RemoveEndAction(Action action)
	{
		this._turnEndAction -= action;
	}

	/// <summary>
	/// Add-Bomb-Start-Action
	/// 폭탄 발생 전에 (폭발-낙하-차기 이벤트) 다른 액션을 받아들이기.
	/// </summary>
	/// <param name="action">On-Event</param>
	public void AddBombStartAction(Action action)
	{
		this._bombStartAction += action;
	}

	/// <summary>
	/// Remove-Bomb-Start-Action
	/// 폭탄 발생 전에 (폭발-낙하-차기 이벤트) 다른 액션을 더 이상 받아들이지 않음.
	/// </summary>
	/// <param name="action">On-Event</param>
	public void RemoveBombStartAction(Action action)
	{
		this._bombStartAction -= action;
	}

	/// <summary>
	/// Add-Bomb-End-Action
	/// 폭탄 발생 후에 (폭발-낙하-차기 이벤트가 모두 종료 상태에서) 다른 액션을 받아들이기.
	/// </summary>
	/// <param name="action">On-Event</param>
	public void AddBombEndAction(Action action)
	{
		this._bombEndAction += action;
	}

	/// <summary>
	/// Remove-Bomb-End-Action
	/// 폭탄 발생 후에 (폭발-낙하-차기 이벤트가 모두 종료 상태에서) 액션을 더 이상 받아들이지 않음.
	/// </summary>
	/// <param name="action">On-Event</param>
	public void RemoveBombEndAction(Action action)
	{
		this._bombEndAction -= action;
	}

	/// <summary>
	/// Add-Conveyor-Action
	/// 컨베이어 사용할 때 하고 싶은 액션을 미리 등록해 둔다.
	/// </summary>
	/// <param name="action">On-Event</param>
	public void AddConveyorAction(Action action)
	{
		this._conveyorAction += action;
	}

	/// <summary>
	/// Remove-Conveyor-Action
	/// 컨베이어 사용할 때 콜백이 필요한 작업을 뗀다.
	/// </summary>
	/// <param name="action">On-Event</param>
	public void RemoveConveyorAction(Action action)
	{
		this._conveyorAction -= action;
	}

	/// <summary>
	/// Add-FreezeSnowFlake
	/// 눈 보스 잠결 스킬 
	/// </summary>
	/// <param name="action">On-Event</param>
	public void AddFreezeSnowFlake(Action action)
	{
		this._freezeSnowFlakeAction += action;
	}

	/// <summary>
	/// Remove-Freeze-Snow-Flake
	/// 눈 보스 잠결 스킬 제거
	/// </summary>
	/// <param name="action">On-Event</param>
	public void RemoveFreezeSnowFlake(Action action)
	{
		this._freezeSnowFlakeAction -= action;
	}

	public void AddMultiplySnowFlake(Action action)
	{
		this._multiplySnowFlakeAction += action;
	}

	public void RemoveMultiplySnowFlake(Action action)
	{
		this._multiplySnowFlakeAction -= action;
	}

	public void AddResetMagicPot(Action action)
	{
		this._resetMagicPotAction += action;
	}

	public void RemoveResetMagicPot(Action action)
	{
		this._resetMagicPotAction -= action;
	}

	public void AddEquipFireflyLight(Action action)
	{
		this._equipFireflyLightAction += action;
	}

	public void RemoveEquipFireflyLight(Action action)
	{
		this._equipFireflyLightAction -= action;
	}
	#endregion

	private void BindToNotiCenter()
	{
		NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnTurnEnd, OnTurnEnd);
		NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnClosePopup, OnClosePopup);
	}

	#region Notification Callback MESSAGE

	/// <summary>
	/// 스테이지가 Start()를 모두 수행하고 게임 준비 된 상태일 때에 호출해 준다.
	/// UI의 턴 표시 정보 초기화를 위해 필요하다.
	/// </summary>
	public void NotifyGameReady()
	{
		NotiCenter.Instance.Notify(NotiCenter.eNotification.OnGameReady);
	}

	/// <summary>
	/// 스테이지에서 첫 움직임(윈드밀 카트나 블럭 스와핑)이 일어났을 때 한 번 불림.
	/// </summary>
	public void NotifyGameStart()
	{
		NotiCenter.Instance.Notify(NotiCenter.eNotification.OnGameStart);
	}
	
	/// <summary>
	/// 미션 클리어 조건을 달성했을 때 호출
	/// </summary>
	public void NotifyMissionClear()
	{
		NotiCenter.Instance.Notify(NotiCenter.eNotification.OnMissionClear);		
	}
	
	/// <summary>
	/// 미션 클리어 조건을 실패했을 때 호출
	/// </summary>
	/// <param name="finishResult"></param>
	public void NotifyMissionFail(eStageJudge finishResult)
	{
		NotiCenter.Instance.Notify(NotiCenter.eNotification.OnMissionFail, finishResult, ContinueCount);
	}

	public void NotifyStageClear()
	{
		NotiCenter.Instance.Notify(NotiCenter.eNotification.OnStageClear);
	}

	/// <summary>
	/// 스테이지에서 게임 오버 되어 유저에게 결과를 띄운 후 시스템 메시지는 조각마다 보유량 출력
	/// </summary>
	/// <param name="isGiveup"></param>
	public void NotifyGameOver(bool isGiveup)
	{
		NotiCenter.Instance.Notify(NotiCenter.eNotification.OnGameOver, isGiveup);
	}

	/// <summary>
	/// 유저가 Give-up 버튼이나 뒤로가기 누르기, 어플의 유저 백그라운드 종료 후 게임 결과를 강제 시도할 때 Notify (EG. 시체를 묻다.)
	/// </summary>
	public void NotifyGiveUp()
	{
		NotiCenter.Instance.Notify(NotiCenter.eNotification.OnGiveUp);
	}

	/// <summary>
	/// 블럭 스왑이 시작된 후 통지 메시지
	/// </summary>
	public void NotifyBlockSwap(Jewel lhs, Jewel rhs)
	{
		NotiCenter.Instance.Notify(NotiCenter.eNotification.OnBlockSwap, lhs, rhs);
	}

	/// <summary>
	/// 블럭의 스왑이 완료(턴 소진)된 후 통지 메시지
	/// </summary>
	public void NotifyBlockSwapComplete()
	{
		NotiCenter.Instance.Notify(NotiCenter.eNotification.OnBlockSwapComplete);
	}

	/// <summary>
	/// 블럭 스왑을 시도했으면서 블럭 스왑의 결과로 되돌림을 보상한 경우
	/// </summary>
	public void NotifyBlockSwapRollBack()
	{
		NotiCenter.Instance.Notify(NotiCenter.eNotification.OnBlockSwapRollBack);
	}

	/// <summary>
	/// 콤보가 사운드와 연출 기준에 도달함. - 연쇄가 스페셜 2개 낼 경우, 카테고리는 변경되지 않지만 연출은 다르기 때문에 여기서 구분할 수 있다.
	/// </summary>
	/// <param name="comboType">콤보 종류</param>
	public void NotifyCombo(Combo comboType)
	{
		NotiCenter.Instance.Notify(NotiCenter.eNotification.OnCombo, comboType);
	}

	/// <summary>
	/// 콤보 카운트 경신(3 이상부터 0까지 갱신) - 베니의 궁코치트 연출이 콤보를 통계 낸다.
	/// </summary>
	/// <param name="count"></param>
	public void NotifyComboCount(int count)
	{
		NotiCenter.Instance.Notify(NotiCenter.eNotification.OnComboCount, count);
	}

	/// <summary>
	/// 유저가 아이템이 들어있는 슬롯을 눌러서 사용을 요청할 때 Notify
	/// </summary>
	/// <param name="itemType"></param>
	public void NotifyUseItem(DorroRa.ItemId itemType)
	{
		NotiCenter.Instance.Notify(NotiCenter.eNotification.OnUseItem, itemType);
	}

	/// <summary>
	/// 유저가 아이템 사용을 요청해서 스테이지 실행(?) 전에 NOTIFY
	/// </summary>
	/// <param name="itemType"></param>
	public void NotifyOnInGameItemActivate(DorroRa.ItemId itemType)
	{
		NotiCenter.Instance.Notify(NotiCenter.eNotification.OnInGameItemActivate, itemType);
	}

	/// <summary>
	/// 인게임 아이템 연출이 끝나고 난 후 NOTIFY
	/// </summary>
	/// <param name="itemType"></param>
	public void NotifyFinishItemEffect(DorroRa.ItemId itemType)
	{
		NotiCenter.Instance.Notify(NotiCenter.eNotification.OnFinishItemEffect, itemType);
	}

	/// <summary>
	/// 남은 턴수가 변경됨.
	/// - 보너스 턴 Item으로 획득
	/// - 보드의 바인드 철컹
	/// - 블럭 이동으로 턴 소비
	/// - 콘베이어 3개 닿아서 턴 소비
	/// </summary>
	/// <param name="remainTurnCount">남은 턴 수</param>
	/// <param name="bPlus">양수(+)혹은 음수(-)</param>
	public void NotifyChangedRemainTurn(int remainTurnCount, bool bPlus)
	{
		NotiCenter.Instance.Notify(NotiCenter.eNotification.OnChangedRemainTurn, remainTurnCount, bPlus);
	}
	/// <summary>
	/// 보드 판에서 가로, 세로, 무지개, 대각선 블럭이 발동했을 때 호출
	/// </summary>
	/// <param name="hyperType"></param>
	public void NotifyBurstHyperBlock(HyperCategory hyperType)
	{
		NotiCenter.Instance.Notify(NotiCenter.eNotification.OnHyperBang, hyperType);
	}

	/// <summary>
	/// 스테이지가 컨티뉴 후 재개됨.
	/// - 컨티뉴로 스테이지가 재개됨을 알림.
	/// </summary>
	public void NotifyContinue()
	{
		NotiCenter.Instance.Notify(NotiCenter.eNotification.OnContinue);
	}

	/// <summary>
	/// Fall 이벤트가 큐로 등록된 직후 불림 - 병풍, 스킬, Mission 판정 지연을 위해 fall에서 호출됨.
	/// - 블럭 파괴 중 걸려 있는 상황에서 실행
	/// - heater.Clear()를 설일보다 Fall 이벤트에 넣으면서 나중에 발동하도록 밀렸으므로
	/// 걸려있는 상태로 부적합한(CheckOut 이후 낙하시키지 않아야 하는 상황) 낙하가 발생할 수 있으므로 제대로 대응해 준다.
	/// - 2021.07.12 낙하에 스킬 발동, 미션 클리어가 걸리지만 이 시점에서 락 처리하지는 않도록 한다. 턴 IncreaseHeat() 때 처리
	/// </summary>
	public void NotifyStartFall()
	{
		NotiCenter.Instance.Notify(NotiCenter.eNotification.OnStartFall);
	}

	/// <summary>
	/// 블럭 스왑 매지컬 블럭 변형 칩/실 블럭 변형 완료 후 호출
	/// </summary>
	/// <param name="combinationType">콤비네이션 블럭 종류</param>
	/// <param name="lhs">좌측/기본 블럭</param>
	/// <param name="rhs">우측/선택 블럭</param>
	public void NotifyHyperCombination(HyperCategory combinationType, Jewel lhs, Jewel rhs = null)
	{
		var position = lhs.transform.position;
		if (null != rhs)
			position = (position + rhs.transform.position) * 0.5f;
		NotiCenter.Instance.Notify(NotiCenter.eNotification.OnHyperCombination, combinationType, position);
	}

	/// <summary>
	/// 특수 블럭을 터트려서 클리어함.
	/// </summary>
	/// <param name="hyperType"></param>
	/// <param name="holdID"></param>
	public void NotifyHyperClear(HyperCategory hyperType, int holdID)
	{
		NotiCenter.Instance.Notify(NotiCenter.eNotification.OnHyperClear, hyperType, holdID);
	}

	//NOTICE: 2021.09.20 몰입감을 높이기 위해서 블럭 파괴의 Acheive와 사운드 이펙트를 Bang 시점에 주도록 함.
	/// <summary>
	/// 보드판에서 일반 블럭이 하나 파괴됨.
	/// </summary>
	/// <param name="category"></param>
	/// <param name="basehold"></param>
	public void AchieveNormalBlock(Category category, BaseHold basehold)
	{
		NotiCenter.Instance.Notify(NotiCenter.eNotification.OnBlockBreaked, category, basehold.IDbyCoord);
	}

	/// <summary>
	/// 변신 아이템 생성, 로켓 아이템 생성 후 특수 블럭이 터져서 클리어됨.
	/// </summary>
	/// <param name="category">해당 블럭</param>
	/// <param name="hyper">해당 hold</param>
	public void AchieveHyper(HyperCategory category, BaseHold hyper)
	{
		NotifyHyperClear(category, hyper.IDbyCoord);
	}

	#endregion //Notification Callback MESSAGE

	#region NotiCenter Callbacks
	public void OnTurnEnd()
	{

		OnWaitLeanTween();
	}

	public void OnClosePopup(NotiCenter.eNotification eventName, object[] arguments)
	{
		if (eventName != NotiCenter.eNotification.OnClosePopup)
			return;
		var externalAlertType = (eInGamePopupType)arguments[0];
		if (_events.Count > 0)
			_events.RemoveLast();
		switch (externalAlertType)
		{
			//미션 클리어 팝업에서 파티 타임 팝업에서 닫기를 눌렀으면 미션 클리어 판정
			case eInGamePopupType.FinishByMissionComplete:
			{
				if (HasRemain())
				{
					AddFirst(new CheckClear());
					isPartyTime = true;
				}
				else
				{
					AddFirst(new LaunchClear());
				}
			}
			break;
			//미션 미달성 팝업에서 닫기를 눌렀으면 실패 처리
			case eInGamePopupType.MissionFail:
			{
				bool isGiveup = (arguments.Length > 1) && ((bool)arguments[1]);

				AddFirst(new GameOver(isGiveup));
			}
			break;
		}
	}
	#endregion //NotiCenter Callbacks

	/// <summary>
	/// 턴이 종료되어 idle 상태가 된 후 호출되는 콜백함수.
	/// 스왑 대기, 리스폰 대기, 기술 대기 등의 전 과정이 끝남.
	/// </summary>
	/// <param name="onNext"></param>
	private void OnWaitLeanTween(System.Action onNext = null)
	{
		if (tweenResetter != null)
			return;
		tweenResetter = StartCoroutine(ResetLeanTweenOnNoProcessingTween(() => { onNext?.Invoke(); }));
	}

	/// <summary>
	/// 리핏(초당 30)에 한 번씩 진행 중인 트윈 이펙트 검사함. 없으면 LeanTween 리셋 시켜 다음 턴에 끊김 없이 플레이 되게 함.
	/// </summary>
	/// <param name="onComplete">트윈이 없을 때 실행할 액션</param>
	/// <returns></returns>
	private IEnumerator ResetLeanTweenOnNoProcessingTween(Action onComplete)
	{
		while (LeanTween.isTweening())
			yield return checkPeriodToResetTweener;
		LeanTween.reset();
		LeanTween.init(512);
		LeanTween.resetGlobalCount();
		tweenResetter = null;
		onComplete?.Invoke();
	}

	/// <summary>
	/// 특정 카테고리의 파괴 가능한 블럭 수
	/// </summary>
	/// <param name="c"></param>
	/// <returns></returns>
	public int GetBreakableCount(Category c)
	{
		int count = 0;
		for (int i = 0; i < baseholds.Length; i++)
		{
			for (int j = 0; j < baseholds[i].Length; j++)
			{
				Jewel jewel = baseholds[i][j].jewel;
				if (jewel != null && c == jewel.category && false == jewel.isAlreadyBang && false == jewel.IsHide && false == baseholds[i][j].IsSpecialTargeted()) count++;
			}
		}

		return count;
	}

	public Jewel LastSelectedJewel
	{
		get
		{
			return _lastSelectedJewel;
		}
		private set
		{
			_lastSelectedJewel = value;
			LastSelectedJewelTime = Time.time;
		}
	}
	public float LastSelectedJewelTime { get; private set; }

	#region BlockSwap

	#region Propertys

	/// <summary>
	/// 인게임(보드판+기술버튼) 입력 가능 여부. 아예 입력을 스킵시킬 때 false
	/// </summary>
	public bool inputEnabled
	{
		get { return _inputEnabled; }
		set
		{
			_inputEnabled = value;
			if (this.InGameUI != null)
			{
				if (_inputEnabled)

					this.InGameUI.EnableAllButtons();
				else

					this.InGameUI.DisableAllButtons();

			}
		}
	}

	/// <summary>
	/// 블럭 스왑 후보선택 대기 상태인지 체크
	/// </summary>
	public bool IsWaitingBlockSwaping
	{
		get
		{
			if (null != _input && typeof(PickLhs) == _input.GetType())
				return true;

			return false;
		}
	}

	public void MarkJewelToTheOnlyMoving(BaseHold jewel)
	{
		var holdId = jewel.IDbyCoord;
		if (!acceptedBlockIdSet.Contains(holdId))
			acceptedBlockIdSet.Add(jewel.IDbyCoord);
	}
	public void ClearJewelsFromOnlyMovingState()
	{
		acceptedBlockIdSet.Clear();
	}

	public bool IsOnlyMovingBlock(BaseHold bh)
	{
		if (null == bh)
			return false;

		return acceptedBlockIdSet.Contains(bh.IDbyCoord);
	}
	public bool HasOnlyMovingBlock()
	{
		return acceptedBlockIdSet.Count > 0;
	}

	public bool IsOnlyFirstMovingBlock(BaseHold bh)
	{
		if (IsOnlyMovingBlock(bh))
			return true;
		return false;
	}
	#endregion


	/// <summary>
	/// 현재 파라미터로 들어온 좌표(position)를 실제 월드 좌표(ray -> 마우스 클릭 좌표)로 바꾼다. 
	/// 그리고 해당 블록이 클릭이 되는지, 블록의 기능이 활성화되어있는지 등을 체크하여 선택된 블럭을(마우스로 클릭한 블럭) 반환해준다.
	/// 조작 중이면 조작이 끝나야 입력 처리가 재개되므로 null이 반환된다.
	/// </summary>
	public BaseHold SelectBaseHold(Vector3 pos)
	{
		RaycastHit2D ray = Physics2D.Raycast(BaseHoldCamera.ScreenToWorldPoint(pos), Vector2.zero);
		if (ray.collider != null)
		{
			GameObject go = ray.collider.gameObject;
			var bh = go.GetComponent<BaseHold>();

			return bh;
		}
		return null;
	}

	private BaseHold Select(Vector3 pos)
	{
		Jewel jewel = null;
		BaseHold bh = null;
		if (!inputEnabled || Jewel.readyCount > 0)
		{
			jewel = null;
		}
		else
		{
			bh = SelectBaseHold(pos);
			if (bh != null)
			{
				if (bh.isSwapable)
				{
					jewel = bh.jewel;
				}
				else
				{
					bh = null;
					jewel = null;
				}
			}
			else
			{
				jewel = null;
			}
		}

		LastSelectedJewel = jewel;

		return bh;
	}

	/// <summary>
	/// Pick-Clear
	/// 조작을 한 번에 완료하여 상태를 LHS(left-hand side) 선택대기 상태로 되돌린다.
	/// </summary>
	private void PickClear()
	{
		HideBaseHoldSelectionMarker(_lastSelectedBaseHold);
		_lastSelectedBaseHold = null;
		NewInput(new PickLhs());
	}

	//pick -> release 시점에 block이 swap되는 걸로 체크
	//pick -> 일정 거리 잇동 시 block이 swap되면 release와 상관없이 swap되는걸로 체크
	//pick -> 거리만큼 이동하기 전에 release -> swap 안됨, 원위치
	private BaseHold PollMouse()
	{
		if (Input.GetMouseButtonDown(0))
		{
			_touchBegan = Input.mousePosition;
			_holded = true;
			touchDraged = false;
			return Select(_touchBegan);
		}

		if (Input.GetMouseButton(0))
		{
			if (_input is PickRhs)
			{
				if ((Input.mousePosition - _touchBegan).sqrMagnitude > SqrDragThreshold)
				{
					touchDraged = true;
					return Select(Input.mousePosition);
				}
			}
		}
		else if (_holded)
		{
			touchDraged = false;
			_holded = false;
			_touchBegan = Vector3.zero;

			if (_input is PickRhs)
			{
				var bh = Select(Input.mousePosition);
				if (bh == null)
				{
					PickClear();
				}
				return bh;
			}
		}
		return null;
	}

	/// <summary>
	/// 스왑을 시도하여 스왑 선행 조건을 통과하면 스왑을 시도한다. 
	/// 예) 스왑 가능한 블럭인지? 파특인지? 매지컬인지? 전입 출력 한계에 도달하지는 않았는지?
	/// </summary>
	/// <param name="l"></param>
	/// <param name="r"></param>
	/// <returns></returns>
	private bool CheckSwapForInput(BaseHold l, BaseHold r)
	{
		if (touchDraged || !_holded)
		{
			if (HasOnlyMovingBlock())
			{
				if (!inputEnabled)
					return false;

				if (!IsOnlyFirstMovingBlock(l) || !IsOnlyMovingBlock(r))
					return false;
			}

			HideBaseHoldSelectionMarker(l);
			HideBaseHoldSelectionMarker(r);
			SwapBlock(l, r);
			PickClear();
			return true;
		}

		return false;
	}

	private bool TryAdjustSwap(Jewel lhs, ref Jewel rhs, Vector3 begin, Vector3 end)
	{
		lhs.Exchange(rhs);
		lhs.Exchange(rhs);

		return true;
	}

	public float swapDuration { get { return _swapDuration; } }

	/// <summary>
	/// 픽하여 선택한 블럭이 최종 스왑 대상인지 체크하여 매지컬일 경우를 통해서 연출 이벤트 등록
	/// </summary>
	/// <param name="lhs"></param>
	/// <param name="rhs"></param>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void SavePickedJewel(Jewel lhs, Jewel rhs)
	{
		_pickedJewels._lhs = lhs;
		_pickedJewels._rhs = rhs;
	}

	public void SwapBlock(BaseHold bh_l, BaseHold bh_r, bool magicSwap = false)
	{
		Swap ev = new Swap(bh_l, bh_r, magicSwap);
		AddFirst(ev);
	}
	#endregion


	#region Item

	public Stage.ItemTypeInGame selectedItem
	{
		get { return _selectedItem; }
	}

	public bool isUsingItem
	{
		get
		{
			return (_selectedItem != Stage.ItemTypeInGame.None);
		}
	}

	public bool canBombTriggerUse
	{
		get
		{
			for (int i = 0; i < _baseholds.Length; ++i)
				for (int j = 0; j < _baseholds[i].Length; ++j)
				{
					var jewel = _baseholds[i][j].jewel;
					if (null != jewel && jewel.equipment == Equipment.Bomb)
						return true;
				}
			return false;
		}
	}

	public void AddTurnByItem(int countToAdd, Action onComplete = null)
	{
		this.turn += countToAdd;
		onComplete?.Invoke();
	}

	private IEnumerator _addTurnByItem(int countToAdd, Action onComplete)
	{
		var delayToNextAddingTurn = new WaitForSeconds(Momo.ConstantValues.Times.NextTurnBonusDelaySeconds);
		for (int i = 0; i < countToAdd; ++i)
		{
			turn += 1;
			yield return delayToNextAddingTurn;
		}
		onComplete?.Invoke();
	}

	public List<Jewel> SelectNormalBlocksRandomly(int count = 1) // 일반 블록
	{
		var jewels = SelectNormalBlocksRandomly(true, count);
		if (null == jewels || 0 == jewels.Count)
			return null;
		return jewels;
	}

	/// <summary>
	/// 임의의 일반 블럭에서 한 칸에 로켓을 장착시킨다.
	/// </summary>
	/// <returns>로켓을 장착한 BaseHold 리턴 값</returns>
	public BaseHold EquipRocketBoost(Jewel jewelAsTarget = null) // 로켓
	{
		Jewel jewel = null;
		if (jewelAsTarget != null)
		{
			jewel = jewelAsTarget;
		}
		else
		{
			var jewels = SelectNormalBlocksRandomly(true);
			if (null == jewels || 0 == jewels.Count)
				return null;
			jewel = jewels[0];
		}
		List<HyperCategory> list = new List<HyperCategory>();
		list.Add(HyperCategory.FourAsc);
		list.Add(HyperCategory.FourDsc);
		list.Add(HyperCategory.FourVrt);
		list.Shuffle<HyperCategory>();

		jewel.EquipHyper(list[0], false);

		return jewel.basehold;
	}

	/// <summary>
	/// 임의의 일반 블럭에서 한 칸에 특정 특수블럭을 장착시킨다.
	/// </summary>
	/// <returns>특수블럭을 장착한 BaseHold 리턴 값</returns>
	public BaseHold EquipSpecialBlockBoost(HyperCategory hyperType, Jewel jewelAsTarget = null)
	{
		Jewel jewel = null;
		if (jewelAsTarget != null)
		{
			jewel = jewelAsTarget;
		}
		else
		{
			var jewels = SelectNormalBlocksRandomly(true);
			if (null == jewels || 0 == jewels.Count)
				return null;
			jewel = jewels[0];
		}

		jewel.EquipHyper(hyperType, false);

		return jewel.basehold;
	}

	/// <summary>
	/// 임의의 일반 블럭에서 한 칸에 무지개볼 장착시킨다.
	/// </summary>
	/// <returns>무지개볼 BaseHold 리턴 값</returns>
	public BaseHold EquipRainbowBallBoost() // 무지개볼
	{
		var jewels = SelectNormalBlocksRandomly(true);
		if(null == jewels || 0 == jewels.Count)
			return null;
		
		jewels[0].EquipHyper(HyperCategory.I, false);
		return jewels[0].basehold;
	}

	public void SetDefaultDrawingOrderToAllBlocks()
	{
		ApplyActionToAllBlocks((baseHold) =>
		{
			baseHold.RevertDrawingOrderWithAttachment();
		});
	}

	public void SetDrawingOrderOfBreakableObjects(int order)
	{
		ApplyActionToAllBlocks((baseHold) =>
		{
			if (false == baseHold.isItemBreakable)
			{
				return;
			}

			baseHold.SetJewelSpriteDrawingOrderWithAttachments(order, true);
		});
	}

	public void SetDrawingOrder(int order, Func<BaseHold, bool> onSkipCondition = null)
	{
		ApplyActionToAllBlocks((baseHold) =>
		{
			if (onSkipCondition != null && onSkipCondition(baseHold))
			{
				return;
			}

			baseHold.SetJewelSpriteDrawingOrderWithAttachments(order, true);
		});
	}

	public void SetDrawingOrderOfBlocks(List<BaseHold> holds, int order)
	{
		holds.ForEach(baseHold =>
		{
			baseHold.RevertDrawingOrderWithAttachment();
			baseHold.SetJewelSpriteDrawingOrderWithAttachments(order, true);
		});
	}

	public void ClearSelectedItem()
	{
		_selectedItem = ItemTypeInGame.None;
	}

	public void CancelledUsingItem()
	{
		Logger.Log.Invoke("CancelledUsingItem");
		var item = _input as InGameItemBase;
		item?.OnCancel(this);
	}

	public void FinishUsingItem()
	{
		SetDefaultDrawingOrderToAllBlocks();
		_selectedItem = ItemTypeInGame.None;
		if (!isFinished)
			PickClear();
	}

	#region Highlight + MagicStick(user select)

	public void HIghlightForUsingMagicWand()
	{
		++hyperBangCount;
		this.InGameUI.ToggleCurtain(eCurtainType.ForMagic, true, 1f);
		for (int i = 0; i < _baseholds.Length; ++i)
			for (int j = 0; j < _baseholds[i].Length; ++j)
				if (_baseholds[i][j].isChangeable)
					_baseholds[i][j].highlighted = true;
		this.InGameUI.DisableAllButtons();
		this.InGameUI.PutPlusTurnButtonOntoCurtain();
	}

	/// <summary>
	/// 매지컬 스왑 사용 시에 UI 설정
	/// </summary>
	public void HIghlightForUsingMagicSwap()
	{
		++hyperBangCount;
		this.InGameUI.ToggleCurtain(eCurtainType.ForSwap, true, 1f);
		for (int i = 0; i < _baseholds.Length; ++i)
			for (int j = 0; j < _baseholds[i].Length; ++j)
				if (_baseholds[i][j].isMovable)
					_baseholds[i][j].highlighted = true;

		this.InGameUI.DisableAllButtons();
		this.InGameUI.PutMagicGloveButtonOntoCurtain();
	}

	/// <summary>
	/// 폭탄 블럭 발동 이벤트 이펙트 발동에 따른 UI 설정
	/// </summary>
	public void HIghlightForUsingBombTrigger()
	{
		hyperBangCount = 1;
		this.InGameUI.ToggleCurtain(eCurtainType.ForBombTrigger, true, 1f);
		for (int i = 0; i < _baseholds.Length; ++i)
			for (int j = 0; j < _baseholds[i].Length; ++j)
			{
				var jewel = _baseholds[i][j].jewel;
				if (jewel != null && jewel.equipment == Equipment.Bomb)
					_baseholds[i][j].highlighted = true;
			}
		this.InGameUI.DisableAllButtons();
		this.InGameUI.PutBombTriggerButtonOntoCurtain();
	}

	/// <summary>
	/// 블럭 리플레쉬 사용에 따른 UI셋팅
	/// </summary>
	public void HIghlightForUsingRefreshItem()
	{
		this.InGameUI.DisableAllButtons();
		this.InGameUI.PutRefreshButtonOntoCurtain();
	}

	/// <summary>
	/// 접착 폼 사용
	/// </summary>
	public void HIghlightForUsingSpongeItem()
	{
	}

	/// <summary>
	/// 매지컬 스틱(사용 시)
	/// </summary>
	/// <param name="lhs"></param>
	public void UseMagic(BaseHold lhs)
	{
		StartCoroutine(_useMagic(lhs));
	}

	private IEnumerator _useMagic(BaseHold lhs)
	{
		Logger.LogWarning.Invoke("[StageItem/MagicStick]It needs to restore _useMagic");

		yield return new WaitForSeconds(0.4f);
		FinishUsingItem();
	}

	#endregion

	/// <summary>
	/// 폭탄 블럭 폭발 이펙트
	/// </summary>
	public void UseBombTrigger()
	{
		Logger.Log.Invoke($"UseBombTrigger");
		this.FinishUsingItem();
		for (int i = 0; i < _baseholds.Length; ++i)
			for (int j = 0; j < _baseholds[i].Length; ++j)
			{
				var jewel = _baseholds[i][j].jewel;
				if (jewel != null && jewel.equipment == Equipment.Bomb)
				{
					if (_baseholds[i][j].fixtureCategory == FixtureCategory.NormalPak)
					{
						_baseholds[i][j].RemovePak();
					}
					else if (_baseholds[i][j].fixtureCategory == FixtureCategory.Chain)
					{
						_baseholds[i][j].DestroyChain();
					}
					else if (_baseholds[i][j].fixtureCategory == FixtureCategory.SnowFlake)
					{
						_baseholds[i][j].RemoveSnowFlake();
					}
					jewel.sprite.gameObject.SetActive(false);
					jewel.BombExplosion(() =>
					{
						jewel.sprite.gameObject.SetActive(true);
						jewel.Unload();
						if (false == HasEvent(typeof(Fall)))
							AddLast(new Fall(this, false));
					});
					_baseholds[i][j].highlighted = false;
				}
			}
	}

	#region Common Item Using Function - 각종 아이템의 사용 전 공통 셀렉션 함수

	private BaseHold GetSelectedBaseHoldForUsingItem(ItemTypeInGame type)
	{
		if (Input.GetMouseButton(0))
		{
			Vector3 touchPosition = Input.mousePosition;
			return SelectBaseHoldForUsingItem(touchPosition, type);
		}

		return null;
	}

	private BaseHold SelectBaseHoldForUsingItem(Vector3 pos, ItemTypeInGame type)
	{
		BaseHold bh = SelectBaseHold(pos);

		if (bh == null)
			return null;

		//특정 아이템은 이동 불가능해도 사용
		if (type == ItemTypeInGame.MomoPunch)
		{
			if (bh.isBreakable == false)
				return null;
		}
		else if (type == ItemTypeInGame.MagicWand)
		{
			if (bh.isChangeable == false)
				return null;
		}
		else if (type == ItemTypeInGame.DancingArms)
		{
			if (bh.isMovable == false)
				return null;
		}

		Logger.Log.Invoke($"base hold x = {bh.posX}, y = {bh.posY}");

		return bh;
	}
	#endregion

	#region Don't care
	public void ShowTurnTrail(int turn, bool isEquipItem = false)
	{
		Logger.LogWarning.Invoke(($"[StageItem]It needs to restore ShowTurnTrail()"));

		++hyperBangCount;

		this.InGameUI.HighlightText_Turn(true);
	}
	#endregion

	public bool IsExistNormalBlock()
	{
		Func<BaseHold, bool> isNormalBlock = (baseHold) =>
		{
			return baseHold.isMovable && !baseHold.IsHyper && baseHold.jewel.equipment == Equipment.None;
		};
		List<BaseHold> normalBlocks = CollectBaseHold(isNormalBlock);

		if (normalBlocks.Count == 0)
			return false;

		return true;
	}

	private IEnumerator _addTurn( int turn, float time )
	{
		float halfTime = time * 0.5f;
		float delay = 0.1f;
		
		yield return new WaitForSeconds( halfTime );

		yield return new WaitForSeconds( halfTime - delay );
		
		for (int i = 0; i < turn; i++)
		{
			this.turn++;
			yield return new WaitForSeconds( delay );
		}

		this.InGameUI.HighlightText_Turn( false );

		FinishUsingItem();

		--hyperBangCount;
	}

	private IEnumerator _showTurnTrail( GameObject go, float time ) 
	{
		Logger.Log.Invoke("_showTurnTrail Start");
		
		yield return new WaitForSeconds( time );
		flyweights.Release( go );

		Logger.Log.Invoke("_showTurnTrail End");
	}

	private List<Jewel> SelectNormalBlocksRandomly(bool enableEquipBoost = false, int count = 1)
	{
		var collection = CollectJewels();
		if (0 >= collection.Count)
		{
			Logger.LogError.Invoke("[StageItem]Failed to find normal block");
			return null;
		}

		List<Jewel> validSelection = new();
		for (int j = 0; j < collection.Count; j++)
		{
			if (collection[j].basehold.isMovable && false == collection[j].IsHyper)
			{
				if (enableEquipBoost)
				{
					if (collection[j].category != Category.None &&
						collection[j].category != Category.MAX &&
						collection[j].category != Category.Random)
					{
						validSelection.Add(collection[j]);
					}
				}
				else
				{
					if (collection[j].equipment == Equipment.None)
					{
						validSelection.Add(collection[j]);
					}
				}
			}
		}

		if (validSelection.Count == 0)
		{
			Logger.LogError.Invoke("[StageItem]Failed to find normal block");
			return null;
		}

		List<Jewel> selection = new();
		for (int k = 0; k < count; k++)
		{
			if (validSelection.Count == 0)
				break;

			int random = Random.Range(0, validSelection.Count);
			Jewel selectedJewel = validSelection[random];
			if (null != selectedJewel)
			{
				selection.Add(selectedJewel);
				validSelection.Remove(selectedJewel);
			}
		}
		return selection;
	}

	private void ApplyActionToAllBlocks(Action<BaseHold> onAction)
	{
		for (int i = 0; i < _baseholds.Length; ++i)
		{
			for (int j = 0; j < _baseholds[i].Length; ++j)
			{
				onAction(_baseholds[i][j]);
			}
		}
	}
	#endregion //Item
}
