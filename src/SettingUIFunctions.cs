using System;
using System.Threading.Tasks;
using UniRx;
using UnityEngine;
using UnityEngine.Networking;

using Momo;
using DorroRa;
using DorroRa.UI;
using DorroRa.Network;
using static DorroRa.Repository;
using DorroRa.Scene;
using DorroRa.Service;
using DorroRa.Service.Contents;

#region UI

public static partial class SettingUIFunctions
{
	[Serializable]
	public class UIObjects
	{
		#region MONOBEHAVIOURS

		public UISprite SoundButtonIcon;
		public UISprite BgmButtonIcon;
		public UISprite NotiButtonIcon;
		public UISprite DevicePlatformButtonIcon;

		public UILabel Label_UserID;
		public UILabel Label_CurrentVersion;
		public MPUIButton Button_UserIDCopy;

		public UILabel ButtonLabel_Facebook;
		public UILabel ButtonLabel_DevicePlatform;

		public GameObject FacebookRewardIconObject;

		#endregion

		#region WINDOWS

		private Action cancellerObservingFacebookReward;

		#endregion

		#region VARIABLES

		public MPUIButton Button_PRIVACY_POLICY;
		public MPUIButton Button_TERMS_OF_USE;

		private IDisposable userIdDisposable;
		private IDisposable loginTypesDisposable;

		#endregion

		#region METHODS

		public void Initialize(GameObject gameObject)
		{
			if (null == userIdDisposable)
			{
				userIdDisposable = MPServiceFacade.Platform.UserIDAsObservable
					.Subscribe(userId =>
					{
						UpdateUserId();
					})
					.AddTo(gameObject);
			}
			if (null == loginTypesDisposable)
			{
				loginTypesDisposable = MPServiceFacade.Platform.LoginChangedAsObservable
					.Subscribe(loginTypes =>
					{
						SetFacebookButtonLabel(ButtonLabel_Facebook);
						SetDevicePlatformButtonLabel(ButtonLabel_DevicePlatform);
						SetDevicePlatformButtonIcon(DevicePlatformButtonIcon);
					})
					.AddTo(gameObject);
			}

			// Disable UserID copy button on Offline.
			if (ObservableNetworkClient.IsNetworkOffline)
			{
				Button_UserIDCopy.GetComponentInChildren<UILabel>().alpha = 0.5f;
				Button_UserIDCopy.GetComponentInChildren<UISprite>().spriteName = "btn_setting_copy_dis";
				Button_UserIDCopy.tweenTarget = null;
				Button_UserIDCopy.isEnabled = false;
			}
			else
			{
				Button_UserIDCopy.GetComponentInChildren<UILabel>().alpha = 1.0f;
				Button_UserIDCopy.GetComponentInChildren<UISprite>().spriteName = "btn_setting_copy";
				Button_UserIDCopy.tweenTarget = null;
				Button_UserIDCopy.isEnabled = true;
			}

			SetVersion(Label_CurrentVersion);
			RefreshFacebookRewardIcon();

			SetBgmButtonIcon(BgmButtonIcon);
			SetNotiButtonIcon(NotiButtonIcon);
			SetSoundButtonIcon(SoundButtonIcon);

			SetFacebookButtonLabel(ButtonLabel_Facebook);
			SetDevicePlatformButtonLabel(ButtonLabel_DevicePlatform);
			SetDevicePlatformButtonIcon(DevicePlatformButtonIcon);

			bool isKorean = Localization.GetSelectedLanguage() == SystemLanguage.Korean;
			if(Button_PRIVACY_POLICY != null)
			{
				Button_PRIVACY_POLICY.gameObject.SetActive(isKorean);
				Button_PRIVACY_POLICY.Initialized(OpenWebView_PRIVACY_POLICY);
			}
			if(Button_TERMS_OF_USE != null)
			{
				Button_TERMS_OF_USE.gameObject.SetActive(isKorean);
				Button_TERMS_OF_USE.Initialized(OpenWebView_TERMS_OF_USE);
			}

			if (ObservableNetworkClient.IsReviewState)
			{
				FacebookRewardIconObject.SetActive(false);
			}
		}

		public void UpdateUserId()
		{
			string userId = MPServiceFacade.Platform.UserID;

			if (ObservableNetworkClient.IsNetworkOffline || string.IsNullOrEmpty(userId))
			{
				Label_UserID.text = Localization.Get("popup_copy_offline");
			}
			else
			{
				Label_UserID.text = $"{Localization.Get("popup_setting_id")} : {userId}";
			}
		}

		public void RefreshFacebookRewardIcon()
		{
			if (ObservableNetworkClient.IsReviewState)
			{
				FacebookRewardIconObject.SetActive(false);
				return;
			}

			PlayerContext playerContext = DorroRa.GameDataHelper.GetActiveContext();

			if (FacebookRewardIconObject != null)
			{
				FacebookRewardIconObject.SetActive(
					playerContext.facebook_interlock_reward_received == 0 &&
					false == MPServiceFacade.Platform.IsLoggedIn(LoginType.Facebook));
			}
		}

		public void RefreshPlatformLabels()
		{
			SetFacebookButtonLabel(ButtonLabel_Facebook);
			SetDevicePlatformButtonLabel(ButtonLabel_DevicePlatform);
		}

		/// <summary>
		/// Set observing facebook reward connect notification.
		/// Receives the connected signal and refreshes the facebook icon.
		/// </summary>
		public void ObserveToFacebookReward()
		{
			if(null == cancellerObservingFacebookReward)
			{
				cancellerObservingFacebookReward =
					NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnConnectedToFacebook, RefreshFacebookRewardIcon);
			}
		}

		public void CancelObservingToFacebookReward()
		{
			if(null != cancellerObservingFacebookReward)
			{
				cancellerObservingFacebookReward();
				cancellerObservingFacebookReward = null;
			}
		}

		#endregion
	}
}

#endregion

#region FUNCTIONS

public static partial class SettingUIFunctions
{
	public static void SetVersion(this UILabel target)
	{
		string version = $"Unity Editor Version";
		TextAsset versionAsset = Resources.Load("Version") as TextAsset;
		if (versionAsset != null)
		{
			version = string.Format("Version : {0}", versionAsset.text);
		}
		target.text = version;
	}

	public static void SetSoundButtonIcon(this UISprite target)
	{
		if (Settings.SoundMute)
		{
			target.spriteName = SpriteNames.Setting.SoundIconNameOff;
		}
		else
		{
			target.spriteName = SpriteNames.Setting.SoundIconNameOn;
		}
	}

	public static void SetBgmButtonIcon(this UISprite target)
	{
		if (Settings.BgmMute)
		{
			target.spriteName = SpriteNames.Setting.BgmIconNameOff;
		}
		else
		{
			target.spriteName = SpriteNames.Setting.BgmIconNameOn;
		}
	}

	public static async void SetNotiButtonIcon(this UISprite target)
	{
		PushAgreement pushAgreement = await HSPController.Platform.QueryPushAgreements(true);
		if (pushAgreement > PushAgreement.None)
		{
			target.spriteName = SpriteNames.Setting.NotiIconNameOn;
		}
		else
		{
			target.spriteName = SpriteNames.Setting.NotiIconNameOff;
		}
	}

	public static void SetFacebookButtonLabel(this UILabel target)
	{
		if (false == HSPController.IsLoggedIn || ObservableNetworkClient.IsNetworkOffline)
		{
			target.transform.parent.gameObject.SetActive(false);
			return;
		}

		if (null == target)
		{
			return;
		}

		target.transform.parent.gameObject.SetActive(true);

		if (HSPController.Platform.IsLoggedIn(LoginType.Facebook))
		{
			target.text = Localization.Get("button_logout");
		}
		else
		{
			target.text = Localization.Get("button_login");
		}
	}

	public static void SetDevicePlatformButtonIcon(this UISprite target)
	{
		if (false == HSPController.IsLoggedIn || ObservableNetworkClient.IsNetworkOffline)
		{
			target.transform.parent.gameObject.SetActive(false);
			return;
		}

		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			target.transform.parent.gameObject.SetActive(true);

			target.spriteName = SpriteNames.Setting.GameCenterButtonIcon;
			target.MakePixelPerfect();
		}
		else if (Application.platform == RuntimePlatform.Android)
		{
			target.transform.parent.gameObject.SetActive(true);

			target.spriteName = SpriteNames.Setting.GpgsButtonIcon;
			target.MakePixelPerfect();
		}
		else
		{
			target.transform.parent.gameObject.SetActive(false);
		}
	}

	public static void SetDevicePlatformButtonLabel(this UILabel target)
	{
		if ((Application.platform == RuntimePlatform.Android &&
			HSPController.Platform.IsLoggedIn(LoginType.Google)) ||
			(Application.platform == RuntimePlatform.IPhonePlayer &&
			HSPController.Platform.IsLoggedIn(LoginType.GameCenter)))
		{
			target.text = Localization.Get("button_logout");
		}
		else
		{
			target.text = Localization.Get("button_login");
		}
	}

	public static void ToggleSoundButton(this UISprite target)
	{
		Settings.SoundMute = !Settings.SoundMute;
		target.SetSoundButtonIcon();
	}

	public static void ToggleBgmButton(this UISprite target)
	{
		Settings.BgmMute = !Settings.BgmMute;
		target.SetBgmButtonIcon();
	}

	public static async void ToggleNotiButton(this UISprite target, Action onComplete)
	{
		PushAgreement pushAgreement = await HSPController.Platform.QueryPushAgreements(false);
		var platformRequestResult = await HSPController.Platform.RegisterPushAgreements(pushAgreement > PushAgreement.None ? PushAgreement.None : PushAgreement.On);
		if (platformRequestResult.IsSuccess)
		{
			Logger.Log("[SettingUIFunctions] Push agreement changed successfully...");
			target.SetNotiButtonIcon();
		}
		else
		{
			Logger.LogWarning("[SettingUIFunctions] Push agreement change failed...");
		}
		onComplete?.Invoke();
	}

	public static void OnHowToPlay()
    {
        PopupManager.Instance.OpenPopup<HowToPlayPopupController>("HowToPlayPopupController", (howToPlayPopup) =>
            {
                if (null != howToPlayPopup)
                {
                    howToPlayPopup.Bind();
                }
            }
        );
    }

	public static async void OnFacebook(UIObjects target, Action<bool> onFinish = null)
	{
		var operationResult = await loginOrLogout(LoginType.Facebook);
		onFinish?.Invoke(operationResult.IsSuccess);

		if (false == operationResult.IsSuccess)
		{
			return;
		}

		target?.RefreshPlatformLabels();
		SceneController.Intro?.onLoggedIn();

		TaskCompletionSource<bool> updateCompleted = new TaskCompletionSource<bool>();
		SceneController.Lobby?.RefreshLobby(updateCompleted.SetResult, true);
		await updateCompleted.Task;
	}

	public static async void OnPlatformDevice(UIObjects target, Action<LoginType> onFinish = null)
	{
		LoginType loginType = LoginType.Unknown;
#if UNITY_IOS
		loginType = LoginType.GameCenter;
#elif UNITY_ANDROID
		loginType = LoginType.Google;
#endif

		if (LoginType.Unknown != loginType)
		{
			var operationResult = await loginOrLogout(loginType);

			if (operationResult.IsSuccess)
			{
				target?.RefreshPlatformLabels();
			}

			onFinish?.Invoke(operationResult.IsSuccess ? loginType : LoginType.Unknown);

			SceneController.Intro?.onLoggedIn();

			// As after a Facebook sign-in: the account signed in may be another member's, whose progress the
			// lobby then shows.
			if (operationResult.IsSuccess)
				SceneController.Lobby?.RefreshLobby();
		}
		else
		{
			onFinish?.Invoke(LoginType.Unknown);
		}
	}

	private static async Task<MPServiceResult> loginOrLogout(LoginType loginType)
	{
		if (MPServiceFacade.Platform.IsLoggedIn(loginType))
		{
			return await logout(loginType);
		}

		return await login(loginType);
	}

	private static async Task<MPServiceResult> logout(LoginType loginType)
	{
		Logger.Log($"[SettingUIFunctions] Logout: {loginType}");

		return await MPServiceFacade.Instance.Request("disconnectFB", new Logout { LoginType = loginType });
	}

	private static async Task<MPServiceResult> login(LoginType loginType)
	{
		Logger.Log($"[SettingUIFunctions] Login: {loginType}");

		var operationResult = await MPServiceFacade.Instance.Request("connectFB", new Login { LoginType = loginType });

		NotiCenter.Instance.Notify(NotiCenter.eNotification.OnConnectedToFacebook);

		if (operationResult.IsSuccess)
		{
			string successPopupMessage = null;
			switch (loginType)
			{
				case LoginType.Facebook:
					{
						successPopupMessage = Localization.Get("popup_connect_success_facebook");
					}
					break;
				case LoginType.Google:
					{
						successPopupMessage = Localization.Get("popup_connect_success_google");
					}
					break;
				case LoginType.GameCenter:
					{
						successPopupMessage = Localization.Get("popup_connect_success_gamecenter");
					}
					break;
			}

			if (false == string.IsNullOrEmpty(successPopupMessage))
			{
				await ImagePopupController.ShowConnectedPopup(successPopupMessage, null);
			}
		}
		else if (3001 == operationResult.GamebaseErrorCode)
		{
			TaskCompletionSource<bool> closePopup = new TaskCompletionSource<bool>();
			PopupManager.Instance.OpenPopup<SystemPopupController>("SystemPopupController",
				(popup) =>
				{
					popup.SetSystemPopupController(Localization.Get("system_error_loginfail"), null, false);
				},
				null,
				()=>
				{
					closePopup.SetResult(true);
				});
			await closePopup.Task;
		}
		else
		{
			await ImagePopupController.ShowDisconnectedPopup(Localization.Get("system_error_loginfail"), 3201, null, null, false);
		}
		return operationResult;
	}

	private static void ShowConnectionSuccessPopup(UIObjects target, LoginType loginType, string successPopupMessage)
	{
		target.RefreshPlatformLabels();
		ImagePopupController.ShowConnectedPopup(successPopupMessage, null);
	}

	private static async void LoginAsGuestFromPlatformButton(UIObjects target, Action<LoginType> onFinish = null)
	{
		var operationResult = await Singleton<HSPController>.Instance.Login(LoginType.Guest, true, true, true);
		if (operationResult.IsSuccess)
		{
			target?.RefreshPlatformLabels();
			onFinish?.Invoke(LoginType.Guest);
		}
	}

	public static void OnHelp()
	{
		var subject = UnityWebRequest.EscapeURL("[Star Chasers] I have a request");
		subject = subject.Replace("+", "%20");

		var body = UnityWebRequest.EscapeURL(Momo.ConstantValues.CommonDefine.CSEmailBody);
		body = body.Replace("+", "%20");

		var mailTo = $"mailto:{"support@game-help.example"}?subject={subject}&body={body}";
		Logger.Log($"[SettingUIFunctions] Open EMail Client: {mailTo}");
		Application.OpenURL(mailTo);
	}

	public static void OnCopyUserID()
	{
		UniClipboard.SetText(Singleton<UserManager>.Instance.GetUserNumberString());
		SystemPopupController.ShowSimpleMessage(Localization.Get("popup_copy_success"));
	}

	public static void OpenWebView_PRIVACY_POLICY()
	{
		var url = $"file://{Application.persistentDataPath}/privacy.html";
		ShowWebView(url);
	}

	public static void OpenWebView_TERMS_OF_USE()
	{
		string url = $"file://{Application.persistentDataPath}/agreement.html";
		ShowWebView(url);
	}

	public static void ShowWebView(string url)
	{
		if(ObservableNetworkClient.ShowNotAvailablePopupOnOffline())
		{
			return;
		}

		Logger.Log($"Show webview: {url}");
		if(string.IsNullOrEmpty(url) == false)
		{
			Toast.Gamebase.GamebaseAsync.Webview.OpenWebview(url, null);
		}
		else
		{
			PopupManager.Instance.OpenSystemPopup(Localization.Get("system_error_networkerror_retry"));
		}
	}
}

#endregion
