/*
 * Shows a Facebook friend list popup in one of three modes: inviting friends, asking friends for
 * hearts or sending hearts. Bind sets the mode and the title, then, if the user is logged in to
 * Facebook, fetches the list for that mode. The fetch callback calls SetFBRequestPopupController,
 * which shows either an empty-state label or the scroll list. The list is drawn two friends per
 * row through a wrap-content helper. Each friend's SendCheck flag, set per item or through select
 * all, decides whether the send button is enabled and whom OnSendButton includes.
 */
using Momo;
using DorroRa;
using DorroRa.Scene;
using DorroRa.Service;
using DorroRa.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FBRequestPopupController : PopupController
{
	public enum FBPopupState
	{
		REQUEST_FRIEND,
		REQUEST_HEART,
		SEND_HEART
	}

	/// <summary>
	/// Set by Bind and read later by the fetch callbacks, rendering, checking and sending.
	/// </summary>
	private FBPopupState eRequestState;

	/// <summary>
	/// Replaced as a whole by each fetch callback. Each entry's SendCheck flag holds that friend's
	/// selection.
	/// </summary>
	private List<UserData.FacebookInfo> m_FacebookInfoList = new List<UserData.FacebookInfo>();

	public UILabel m_LabelTitle;

	public UISprite m_SpriteSend;

	public UISprite m_SpriteSendDisabled;

	public UILabel m_LabelSendText;

	[SerializeField]
	private GameObject labelNoFriends;

	[SerializeField]
	private GameObject labelNoMoreHeartRequest;

	[SerializeField]
	private GameObject labelNoMoreHeartSend;

	public GameObject ScrollObj;

	public GameObject FriendCountZero;

	public GameObject CheckAllBtn;

	[SerializeField]
	private UILabel selectAllText;

	public UISprite m_SpriteCheckAll;

	public MPUIButton OKSendButton;

	public MPUIButton XButton;

	public UIToggle Toggle_SelectAll;

	[SerializeField]
	private GameObject enabledSendButton;

	[SerializeField]
	private GameObject disabledSendButton;

	[SerializeField]
	private UIWrapContent wrapcontent;

	/// <summary>
	/// Captured in _Start. Invite mode keeps its y and z but sets x to 0, because the send sprite
	/// is hidden in that mode.
	/// </summary>
	private Vector3 vBaseSendPosition;

	private Action okSendAction;

	private Action xAction;

	private UIWrapContentHelper wrapcontentHelper;

	/// <summary>
	/// Ensures the wrap-content helper is created only once per popup, even though
	/// SetFBRequestPopupController runs after every fetch.
	/// </summary>
	private bool bCreateWrapcontent;

	private bool isCheckAll;

	private const int maxItemCount = 2;

	/// <summary>
	/// Resets select all and hides the list until a fetch finishes. If the user is not logged in to
	/// Facebook, no fetch runs, so the list stays hidden and the buttons are never wired.
	/// </summary>
	public void Bind(FBPopupState state)
	{
		eRequestState = state;
		isCheckAll = false;
		ScrollObj.SetActive(false);
		Toggle_SelectAll.Set(false);
		UpdatePopupUI(state);
		if (HSPController.Platform.IsLoggedIn(LoginType.Facebook))
		{
			if (state == FBPopupState.REQUEST_FRIEND)
			{
				Singleton<UserManager>.Instance.userData.InvitableFriends(delegate(List<UserData.FacebookInfo> facebookInfoList)
				{
					m_FacebookInfoList.Clear();
					// A null result leaves the list empty, which leads to the no-friends label.
					if (facebookInfoList != null)
					{
						m_FacebookInfoList = facebookInfoList;
					}
					SetFBRequestPopupController();
				});
			}
			else if (state == FBPopupState.REQUEST_HEART)
			{
				Singleton<NetworkHandler>.Instance.RequestAlreadyAskHeart(delegate(List<string> confirmResponse)
				{
					m_FacebookInfoList.Clear();
					// In heart modes, only friends not yet asked are kept, from FacebookFriend
					// given the server's response.
					m_FacebookInfoList = (from f in Singleton<UserManager>.Instance.userData.FacebookFriend(eRequestState, confirmResponse)
						where !f.HeartRequest
						select f).ToList();
					SetFBRequestPopupController();
				});
			}
			else if (state == FBPopupState.SEND_HEART)
			{
				Singleton<NetworkHandler>.Instance.RequestAlreadySendHeart(delegate(List<string> confirmResponse)
				{
					m_FacebookInfoList.Clear();
					m_FacebookInfoList = (from f in Singleton<UserManager>.Instance.userData.FacebookFriend(eRequestState, confirmResponse)
						where !f.HeartSend
						select f).ToList();
					SetFBRequestPopupController();
				});
			}
		}
	}

	private void UpdatePopupUI(FBPopupState state)
	{
		// The heart sprite appears only in the two heart modes.
		m_SpriteSend.gameObject.SetActive(state != FBPopupState.REQUEST_FRIEND);
		if (state == FBPopupState.REQUEST_FRIEND)
		{
			m_LabelTitle.text = Localization.Get("popup_invitefriends_title");
			m_LabelSendText.transform.localPosition = new Vector3(0f, vBaseSendPosition.y, vBaseSendPosition.z);
		}
		else if (state == FBPopupState.REQUEST_HEART)
		{
			m_LabelTitle.text = Localization.Get("popup_heartask_title");
			m_SpriteSend.spriteName = "btn_heart_receive";
			m_SpriteSendDisabled.spriteName = "btn_heart_receive_dis";
			m_LabelSendText.transform.localPosition = vBaseSendPosition;
		}
		else if (state == FBPopupState.SEND_HEART)
		{
			m_LabelTitle.text = Localization.Get("popup_heartsend_title");
			m_SpriteSend.spriteName = "btn_heart_send";
			m_SpriteSendDisabled.spriteName = "btn_heart_send_dis";
			m_LabelSendText.transform.localPosition = vBaseSendPosition;
		}
	}

	public void SetFBRequestPopupController()
	{
		OKSendButton.Initialized(OnSendButton);
		XButton.Initialized(OnXButton);
		if (m_FacebookInfoList.Count == 0)
		{
			FriendCountZero.SetActive(true);
			CheckAllBtn.SetActive(false);
			ScrollObj.SetActive(false);
			// If the user has Facebook friends, an empty list means everyone is already asked or
			// sent, so the label depends on the mode. With no friends at all, the no-friends label
			// shows.
			if (Singleton<UserManager>.Instance.userData.FacebookFriendCount > 0)
			{
				if (eRequestState == FBPopupState.REQUEST_HEART)
				{
					labelNoFriends.SetActive(false);
					labelNoMoreHeartRequest.SetActive(true);
					labelNoMoreHeartSend.SetActive(false);
				}
				else if (eRequestState == FBPopupState.SEND_HEART)
				{
					labelNoFriends.SetActive(false);
					labelNoMoreHeartRequest.SetActive(false);
					labelNoMoreHeartSend.SetActive(true);
				}
				else
				{
					labelNoFriends.SetActive(true);
					labelNoMoreHeartRequest.SetActive(false);
					labelNoMoreHeartSend.SetActive(false);
				}
			}
			else
			{
				labelNoFriends.SetActive(true);
				labelNoMoreHeartRequest.SetActive(false);
				labelNoMoreHeartSend.SetActive(false);
			}
		}
		else
		{
			FriendCountZero.SetActive(false);
			// In NGUI label markup, the [i] prefix makes the text italic.
			selectAllText.text = $"[i]{Localization.Get("button_selectall")}";
			CheckAllBtn.SetActive(true);
			ScrollObj.SetActive(true);
		}
		SetWrapContent();
		Toggle_SelectAll.Set(true, true);
	}

	private void SetWrapContent()
	{
		if (!bCreateWrapcontent)
		{
			wrapcontentHelper = UIWrapContentHelper.Create(wrapcontent);
			wrapcontentHelper.OnRenderEvent = OnRenderFBItemWrapcontent;
			bCreateWrapcontent = true;
		}
	}

	private void OnRenderFBItemWrapcontent(GameObject go, int index)
	{
		// Row index maps to list index as index*2+i, so row 3, child 1 shows entry 7. A missing
		// child or FBRequestItem ends the row early.
		for (int i = 0; i < 2; i++)
		{
			string childName = $"ItemChild_{i}";
			if (string.IsNullOrEmpty(childName))
			{
				break;
			}
			Transform child = go.transform.Find(childName);
			if (child == null)
			{
				break;
			}
			FBRequestItem item = child.GetComponent<FBRequestItem>();
			if (item == null)
			{
				break;
			}
			int listIndex = index * 2 + i;
			if (m_FacebookInfoList.Count > listIndex)
			{
				// Reactivates the child, because an earlier render of this pooled row may have
				// hidden it.
				if (!child.gameObject.activeSelf)
				{
					child.gameObject.SetActive(true);
				}
				item.SetFacebookInfo(eRequestState, m_FacebookInfoList[listIndex]);
				continue;
			}
			// The list ends inside this row. For example, with 5 friends, row 2 shows entry 4 in
			// child 0, then listIndex 5 equals the count and ItemChild_1 is hidden.
			if (m_FacebookInfoList.Count == listIndex)
			{
				childName = $"ItemChild_{1}";
				if (string.IsNullOrEmpty(childName))
				{
					break;
				}
				child = go.transform.Find(childName);
				if (child == null)
				{
					break;
				}
				child.gameObject.SetActive(false);
				break;
			}
			break;
		}
	}

	public override void _Start()
	{
		// UpdatePopupUI places the send label relative to this position.
		vBaseSendPosition = m_LabelSendText.transform.localPosition;
	}

	public override void OnClosePopup()
	{
		base.OnClosePopup();
	}

	/// <summary>
	/// Heart refreshes in the lobby stay locked while the request runs. okAction unlocks them,
	/// closes the popup and then runs okSendAction.
	/// </summary>
	public async void OnSendButton()
	{
		Action<bool> okAction = delegate
		{
			if (SceneController.Lobby != null)
			{
				SceneController.Lobby.LockToRefreshHeart = false;
			}
			OnClosePopup();
			if (okSendAction != null)
			{
				okSendAction();
			}
		};
		if (SceneController.Lobby != null)
		{
			SceneController.Lobby.LockToRefreshHeart = true;
		}
		List<string> requestList = new List<string>();
		// The invite path is also taken in any mode when the user has no Facebook friends.
		if (eRequestState == FBPopupState.REQUEST_FRIEND || Singleton<UserManager>.Instance.userData.FacebookFriendCount == 0)
		{
			GetFriendRequestList(ref requestList);
			Singleton<UserManager>.Instance.userData.RequestFriends(requestList, okAction);
		}
		else if (eRequestState == FBPopupState.REQUEST_HEART)
		{
			GetHeartRequestList(ref requestList);
			// If no eligible friend is checked, okAction is not invoked and the popup stays open.
			if (requestList.Count > 0)
			{
				// Facebook IDs are mapped to user IDs, and IDs with no known friend are dropped.
				await Singleton<NetworkHandler>.Instance.RequestHeartItem((from f in (from s in requestList
						select Singleton<UserManager>.Instance.userData.FacebookFriendByFacebookID(s)).Where((UserData.FacebookInfo f) => f != null)
					select f.UserID).ToList());
				okAction?.Invoke(obj: true);
			}
		}
		else
		{
			if (eRequestState != FBPopupState.SEND_HEART)
			{
				return;
			}
			GetHeartSendList(ref requestList);
			if (requestList.Count > 0)
			{
				await Singleton<NetworkHandler>.Instance.GiveHeartItem((from f in (from s in requestList
						select Singleton<UserManager>.Instance.userData.FacebookFriendByFacebookID(s)).Where((UserData.FacebookInfo f) => f != null)
					select f.UserID).ToList());
				okAction?.Invoke(obj: true);
			}
		}
	}

	/// <summary>
	/// Collects checked Facebook IDs in list order and stops at 50. The heart variants below also
	/// skip friends already asked or already sent to.
	/// </summary>
	public void GetFriendRequestList(ref List<string> requestList)
	{
		for (int i = 0; i < m_FacebookInfoList.Count; i++)
		{
			if (m_FacebookInfoList[i].SendCheck)
			{
				requestList.Add(m_FacebookInfoList[i].FacebookID);
				if (requestList.Count == 50)
				{
					break;
				}
			}
		}
	}

	public void GetHeartRequestList(ref List<string> requestList)
	{
		for (int i = 0; i < m_FacebookInfoList.Count; i++)
		{
			if (m_FacebookInfoList[i].SendCheck && !m_FacebookInfoList[i].HeartRequest)
			{
				requestList.Add(m_FacebookInfoList[i].FacebookID);
				if (requestList.Count == 50)
				{
					break;
				}
			}
		}
	}

	public void GetHeartSendList(ref List<string> requestList)
	{
		for (int i = 0; i < m_FacebookInfoList.Count; i++)
		{
			if (m_FacebookInfoList[i].SendCheck && !m_FacebookInfoList[i].HeartSend)
			{
				requestList.Add(m_FacebookInfoList[i].FacebookID);
				if (requestList.Count == 50)
				{
					break;
				}
			}
		}
	}

	public void OnXButton()
	{
		OnClosePopup();
		if (xAction != null)
		{
			xAction();
		}
	}

	/// <summary>
	/// With zero Facebook friends, the button is always disabled. In invite mode, any non-empty
	/// list enables it whether or not anything is checked. In heart modes, at least one checked
	/// friend not yet asked or sent to is needed.
	/// </summary>
	private void updateSendButtonEnabled()
	{
		bool active = false;
		if (Singleton<UserManager>.Instance.userData.FacebookFriendCount > 0)
		{
			active = m_FacebookInfoList.Any(delegate(UserData.FacebookInfo i)
			{
				switch (eRequestState)
				{
				case FBPopupState.REQUEST_HEART:
					return !i.HeartRequest && i.SendCheck;
				case FBPopupState.SEND_HEART:
					return !i.HeartSend && i.SendCheck;
				case FBPopupState.REQUEST_FRIEND:
					return true;
				default:
					return i.SendCheck;
				}
			});
		}
		enabledSendButton.SetActive(active);
		disabledSendButton.SetActive(!active);
	}

	public void OnCheckItem(UIToggle toggle)
	{
		// The toggle's FBRequestItem is matched to a list entry by FacebookID. If no entry
		// matches, only select all is updated.
		FBRequestItem componentInParent = toggle.transform.GetComponentInParent<FBRequestItem>();
		if (!(componentInParent != null))
		{
			return;
		}
		int index = m_FacebookInfoList.FindIndex((UserData.FacebookInfo x) => x.FacebookID == componentInParent.FacebookID);
		if (index != -1)
		{
			m_FacebookInfoList[index].SendCheck = toggle.value;
			updateSendButtonEnabled();
		}
		// Select all turns on only when every friend is checked. For an empty list, All returns
		// true.
		Toggle_SelectAll.Set(m_FacebookInfoList.All((UserData.FacebookInfo info) => info.SendCheck));
	}

	public void OnCheckAllItem(bool state)
	{
		isCheckAll = state;
		setCheckAllItems();
	}

	private void setCheckAllItems()
	{
		for (int i = 0; i < m_FacebookInfoList.Count; i++)
		{
			m_FacebookInfoList[i].SendCheck = isCheckAll;
		}
		updateSendButtonEnabled();
		int rowCount = 0;
		if (m_FacebookInfoList.Count != 0)
		{
			// rowCount is the count divided by two, rounded up. For example, 5 friends gives 5/2+1
			// = 3, and 4 friends gives 3-1 = 2.
			rowCount = m_FacebookInfoList.Count / 2 + 1;
			if (m_FacebookInfoList.Count % 2 == 0)
			{
				rowCount--;
			}
		}
		if (wrapcontentHelper != null)
		{
			wrapcontentHelper.BeforeShowTween(rowCount);
		}
	}

	public static bool OpenDailyFBPopup(FBPopupType type, Action onFinished, bool isOpenAlways = false)
	{
		// Offline, during the out-game tutorial or when not logged in to Facebook, onFinished runs
		// at once and false is returned.
		if (!CheckConnection() || OutGameTutorialController.IsProcessing)
		{
			onFinished();
			return false;
		}
		if (!HSPController.Platform.IsLoggedIn(LoginType.Facebook))
		{
			onFinished();
			return false;
		}
		// Opens the login, invite or send-heart popup only when no popup is active, passing
		// onFinished to OpenPopup. It returns true even when nothing opens, and onFinished is not
		// called here in that case.
		if (isOpenAlways)
		{
			if (type == FBPopupType.Login)
			{
				if (!PopupManager.Instance.ActivatedPopup)
				{
					PopupManager.Instance.OpenPopup<FacebookLoginPopupController>("FacebookLoginPopup", null, null, onFinished);
				}
			}
			else if (type == FBPopupType.Invite)
			{
				if (!PopupManager.Instance.ActivatedPopup)
				{
					PopupManager.Instance.OpenPopup<FBRequestPopupController>("FBRequestPopupController", delegate(FBRequestPopupController FBRequestPopup)
					{
						FBRequestPopup.Bind(FBPopupState.REQUEST_FRIEND);
					}, null, onFinished);
				}
			}
			else if (type == FBPopupType.SendHeart && !PopupManager.Instance.ActivatedPopup)
			{
				PopupManager.Instance.OpenPopup<FBRequestPopupController>("FBRequestPopupController", delegate(FBRequestPopupController FBRequestPopup)
				{
					FBRequestPopup.Bind(FBPopupState.SEND_HEART);
				}, null, onFinished);
			}
			return true;
		}
		// Without isOpenAlways, SaveFBPopupPrefKey decides what happens and what is returned.
		return SaveFBPopupPrefKey(type, onFinished);
	}
}
