using System;
using System.Collections.Generic;

namespace Momo
{
	public class NotiCenter
	{
		// Singleton
		private static NotiCenter s_instance;

		public static NotiCenter Instance
		{
			get
			{
				if (s_instance == null)
				{
					s_instance = new NotiCenter();
				}

				return s_instance;
			}
		}

		/// <summary>
		/// 메시지명, m_observer List
		/// </summary>
		private Dictionary<eNotification, List<Action<eNotification, object[]>>> _receiverTable = new Dictionary<eNotification, List<Action<eNotification, object[]>>>();

		/// <summary>
		/// 메시지명, 노티센터 메소드를 직접 호출하지 않고 Notification.Invoke() 만으로도 노티센터를 참조하는 모든 Action이 받도록 하기.
		/// </summary>
		private Dictionary<eNotification, Action<object[]>> _micTable = new Dictionary<eNotification, Action<object[]>>();

		private NotiCenter()
		{
			// One dispatcher is built per enum value up front, so every defined eNotification has
			// an entry in _micTable before anyone registers. Each lambda keeps its own eParameter
			// because foreach gives a fresh variable per iteration.
			foreach (eNotification eParameter in Enum.GetValues(typeof(eNotification)))
			{
				Action<object[]> NotifyEvent = (object[] arguments) =>
				{
					var tList = GetReceiverList(eParameter);
					// A missing list and an empty list both come back as null, so no copy is made
					// when nobody listens.
					if (tList == null) return;

					// foreach를 돌면서 List를 수정하면 안되니까 foreach를 돌면서는 List 사본을 만든다.
					var tListClone = new List<Action<eNotification, object[]>>(tList);

					// Because this loops over a copy, receivers removed during the dispatch are
					// still called this time, and receivers added during it wait for the next
					// Notify.
					for (int i = 0; i < tListClone.Count; i++)
					{
						tListClone[i](eParameter, arguments);
					}
				};

				_micTable.Add(eParameter, NotifyEvent);
			}
		}

		/// <summary>
		/// 등록된 Receiver들에게 notiType 메시지를 전달한다.
		/// </summary>
		public void Notify(eNotification notiType, params object[] arguments)
		{
			// Only values outside the enum, such as cast integers, reach this branch, since the
			// constructor filled in every defined value.
			if (_micTable.ContainsKey(notiType) == false)
			{
				Logger.LogError("[NotiCenter/Notify]not registered notification - " + notiType);
				return;
			}

			_micTable[notiType](arguments);
		}

		/// <summary>
		/// 실행 시에 Facebook 로그인 <-> 로그오프 <-> 로그인 으로 전환하는 경우 문제가 발생할 수 있으므로 Reset을 통해 초기화.
		/// </summary>
		public void Reset()
		{
			foreach (List<Action<eNotification, object[]>> receiverList in _receiverTable.Values)
			{
				receiverList.Clear();
			}

			// The lists are emptied before the table is dropped, so removal actions handed out
			// earlier work on emptied, detached lists. Later registrations get fresh lists.
			_receiverTable.Clear();
		}

		/// <summary>
		/// Notification에 등록된 모든 Receiver를 초기화한다.
		/// </summary>
		/// <param name="notification">Notification.</param>
		public void Reset(eNotification notification)
		{
			if (_receiverTable.ContainsKey(notification) == true)
			{
				// The list stays in the table, so existing removal actions and new registrations
				// still share it.
				_receiverTable[notification].Clear();
			}
		}

		/// <summary>
		/// 메시지명이 notiName이고 파라미터 없는 receiver를 등록한다.
		/// </summary>
		/// <returns>등록 해제용 Action</returns>
		public Action RegisterReceiver(eNotification notiName, Action receiver)
		{
			// Each call wraps receiver in a new lambda, so only the returned action can remove
			// this registration.
			return this.RegisterReceiver(notiName, (eNotification notifiedName, object[] dataArray) => {
				receiver();
			});
		}

		/// <summary>
		/// 메시지명 notiName과 callback param인 receiver를 Dictionary 방식의 receiver 목록에 추가한다.
		/// </summary>
		/// <returns>등록 해제용 Action</returns>
		public Action RegisterReceiver(eNotification notiName, Action<eNotification, object[]> receiver)
		{
			List<Action<eNotification, object[]>> receiverList = null;

			if (_receiverTable.ContainsKey(notiName) == true)
			{
				receiverList = _receiverTable[notiName];
			}
			else
			{
				receiverList = new List<Action<eNotification, object[]>>();
				_receiverTable.Add(notiName, receiverList);
			}

			receiverList.Add(receiver);

			// 注) return되는 Action은 초기화 동작이 아니라 Notification 등록 해제를 위해 사용한다.
			Action RemoveReceiver = () => {
				// Remove drops the first equal entry. If the same delegate is registered twice,
				// each removal action takes out one copy, and once none remains it does nothing.
				receiverList.Remove(receiver);
			};

			return RemoveReceiver;
		}

		/// <summary>
		/// 메시지명 notification에 대한 receiver 목록을 얻어낸다.
		/// </summary>
		/// <returns>The target observer list.</returns>
		private List<Action<eNotification, object[]>> GetReceiverList(eNotification notification)
		{
			if (_receiverTable.ContainsKey(notification) == false)
			{
				return null;
			}

			var tList = _receiverTable[notification];
			if (tList.Count == 0)
			{
				return null;
			}

			return tList;
		}

		public enum eNotification
		{
			Unknown,
			OnLobbyRefreshed,
			OnConnectedToFacebook,
			OnUpdateNewTransportMark,
			OnUpdateNewDiaryMark,

			// InGame - 사실은 Scene에 따라 enum 을 구분 짓고 싶었는데 Logic 처리가 쉽지 않아 공통으로 사용
			OnEndedFlyingStar,
			OnUITouched,
			OnGameReady,
			OnGameStart,
			OnTurnEnd,

			OnClosePopup,

			OnMissionClear,
			OnMissionFail,

            OnCombo,
            OnComboFinishNotify,
            
            OnUseItem,
            OnHyperBang,
            OnBlockSwap,
            OnBlockSwapRollBack,

            OnGameOver,
            OnGiveUp,
			OnStageClear,
            OnChangedRemainTurn,
			OnContinue,

			OnStartFall,

			OnHint,
			OnRefreshBlocks,

			OnMergedToHyper,	// With Combine StarHyperFactor
			OnBlockBreaked,		// With BlockStack
			OnBlockScored,		// With BlockStack

			OnHyperCombination, // With Tornado

			OnTutorialSkip,

			// Touch
			OnJellyClear,

			OnTakedBell,

			OnSkillEffectEnd,
			OnSkillApplyEnd,

			OnHyperClear,

			OnEggClear_FindMoonosJewel,

			OnJewelryClear,

			OnPlusStar,

			// INFO - InGameField에서 분리된 기능수행 클래스들
			OnDrawingClear,

			OnStoneClear,

			OnTornadoClear,

			OnIceClear,

			OnChainClear,
			OnLavaClear,
			OnComboCount,
			OnTurnEnd_Simulation,
            
            
            // InGame Item
            OnInGameItemActivate,
            OnClickBlockByInGameItem,
            OnFinishItemEffect,

            // TutorialField+
            OnBlockSwapComplete,
			OnNoMatch,
		}
	}

	public static class NotiCenterExtensions
	{
		public static Action RegisterAction(this NotiCenter.eNotification notiType, Action onAction)
		{
			return NotiCenter.Instance.RegisterReceiver(notiType, onAction);
		}

		public static Action RegisterAction(this NotiCenter.eNotification notiType, Action<NotiCenter.eNotification, object[]> onAction)
		{
			return NotiCenter.Instance.RegisterReceiver(notiType, onAction);
		}
	}
}
