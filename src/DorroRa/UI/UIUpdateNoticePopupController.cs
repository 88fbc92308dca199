namespace DorroRa.UI
{
	using UnityEngine;
	using System;
	using System.Collections;

	using DorroRa.Service;
	using DorroRa.Service.Contents;

	/// <summary>
	/// Popup that shows one update reward and, on press, claims it from the game server before
	/// playing the reward animation and closing.
	/// </summary>
	public class UIUpdateNoticePopupController : PopupController
	{
		[SerializeField]
		private MPUIButton okButton;

		private UIRecieveItemAnimation ReceivedItemAnimation;

		// when: 2018.02.07
		// what: GP원 받는 연출
		public GameObject RewardCoinItem;
		public UIItemIcon RewardItem;
		public UILabel Label_ItemCount;
		private bool isRewardCoin = false;

		// when: 2019.07.10
		// what: 팝업에 아이템이 많을 시에 손보기 어려움
		// where: 리워드 이펙트 보안
		// how: 스크롤뷰 넣기
		private UIScrollView scrollview;
		// when: 2017.06.21
		// what: 인앱결재로 한꺼번에 여러대의 자동차 구매 시 Die To Awake 에러 발생해 급하게 처리
		[HideInInspector]
		public bool IsReceivingItem = false;
		// when: 2017.06.21
		// what: test코드
		public bool test = false;

		private bool initAwake = false;
		private bool isRequestSent = false;

		/// <summary>
		/// Runs once per instance; both lookups include inactive children so they succeed even when
		/// those objects start hidden.
		/// </summary>
		private void InitAwake()
		{
			if (initAwake == false)
			{
				initAwake = true;
				if (scrollview == null)
				{
					scrollview = this.gameObject.GetComponentInChildren<UIScrollView>(true);
				}
				if (ReceivedItemAnimation == null)
				{
					ReceivedItemAnimation = this.gameObject.GetComponentInChildren<UIRecieveItemAnimation>(true);
				}
			}
		}

		void OnEnable()
		{
			InitAwake();

			// Reset on every enable so a reused popup does not keep a stale receiving state.
			IsReceivingItem = false;
			if (ReceivedItemAnimation != null)
			{
				ReceivedItemAnimation.SetActive(false);
			}
		}

		public void Bind(ItemId itemID, int itemCount)
		{
			Logger.Log("UIUpdateNoticePopupController:Bind " + itemID + ":" + itemCount);

			InitAwake();
			// when: 2018.02.07
			// what: GP원 받는 연출
			isRewardCoin = (itemID == ItemId.Coin);
			if (RewardCoinItem != null)
			{
				RewardCoinItem.SetActive(isRewardCoin);
			}
			if (RewardItem != null)
			{
				// The generic icon is hidden only when a coin is rewarded and a coin object exists
				// to stand in for it.
				RewardItem.SetActive(!(RewardCoinItem != null && isRewardCoin));
				RewardItem.SetItem(itemID, 0, 0);
			}
			if (Label_ItemCount != null)
			{
				Label_ItemCount.text = string.Format("X{0}", itemCount.ToString());
			}

			// when: 2017.06.21
			// what: 인앱결재로 한꺼번에 여러대의 자동차 구매 시 Die To Awake 에러 발생해 급하게 처리
			IsReceivingItem = false;
			if (ReceivedItemAnimation != null)
			{
				ReceivedItemAnimation.Bind(itemID, itemCount);
			}

			EnableGetButton(true);
			// Cleared before re-registering so repeated Bind calls leave exactly one press
			// handler.
			okButton.onPress.Clear();
			okButton.Initialized(OnClickGetButton);

			if (scrollview != null)
			{
				scrollview.enabled = true;
				scrollview.ResetPosition();
			}
		}

		void EnableGetButton(bool enable)
		{
			if (okButton != null)
			{
				okButton.isEnabled = enable;
			}
		}

		public override void OnOpen()
		{
			// when: 2017.06.21
			// what: 인앱결재로 한꺼번에 여러대의 자동차 구매 시 Die To Awake 에러 발생해 급하게 처리
			IsReceivingItem = false;
		}

		private void OnDestroy()
		{
			okButton.onPress.Clear();
		}

		// when: 2017.06.21
		// what: 인앱결재로 한꺼번에 여러대의 자동차 구매 시 Die To Awake 에러 발생해 급하게 처리
		// where: IsReceivingItem코드 추가
		public void OnClickGetButton()
		{
			EnableGetButton(false);

			// when: 2017.06.21
			// what: 인앱결재로 한꺼번에 여러대의 자동차 구매 시 Die To Awake 에러 발생해 급하게 처리
			if (!IsReceivingItem)
			{
				// The popup closes half a second after the animation reports completion, and only
				// if the request succeeded.
				ReqAcceptReward(() =>
				{
					StartCoroutine(CheckTime(0.5f, OnClosePopup));
				});
			}
		}

		private async void ReqAcceptReward(Action onComplete)
		{
			// Guards against a second request from repeated presses; it is reset only when a
			// request fails, so a failed claim can be retried.
			if (isRequestSent)
			{
				return;
			}
			isRequestSent = true;
			var res = await Singleton<GameService>.Instance.Request<AcceptUpdateReward>("AcceptUpdateReward", new AcceptUpdateReward { });
			// On failure the button is enabled again so the claim can be retried; the popup stays open.
			if (!res.IsSuccess)
			{
				isRequestSent = false;
				EnableGetButton(true);
				return;
			}
			OnRewardAnimation(onComplete);
		}

		private void OnRewardAnimation(Action onComplete = null)
		{
			AudioController.Play("SFX_UI_Reward");

			// Without the animation component onComplete is never called, so the popup does not
			// close itself.
			if (ReceivedItemAnimation != null)
			{
				ReceivedItemAnimation.StartAnimation(onComplete);
			}
		}

		private IEnumerator CheckTime(float time, Action onFinished)
		{
			yield return new WaitForSeconds(time);
			if (onFinished != null)
			{
				onFinished();
			}
		}
	}
}
