using System;
using DorroRa;
using DorroRa.Network;
using DorroRa.Scene;
using UnityEngine;

/// <summary>
/// The title scene: sets up the user, logs in through the platform (as the last login type, else as
/// a guest; with Facebook for a guest whose Facebook sign-in the SDK kept), loads Common beside itself
/// and hands over to SceneController.LoadLobbyFromIntro. It is loaded alone from CorpLogo, and
/// additively when the lobby or a network error goes back to it.
/// </summary>
public class IntroSceneHandler : SceneHandler
{
	// The key SceneHandler.OnFinishLoginToHSP stores the login type under.
	const string PreviousLoginTypeKey = "PREVIOUS_HSP_LOGIN_TYPE";

	[SerializeField]
	UILabel statusText;

	public IntroStatus Status { get; private set; }

	public override void PreStart()
	{
		CommonSceneHandler.PlayBgm(AudioNames.BGM.Intro);
		base.PreStart();
	}

	public override bool InitializeSceneHandler()
	{
		bool result = base.InitializeSceneHandler();
		HSPController.Instance.LinkSceneHandler(this);
		ObservableNetworkClient.Instance.LinkSceneHandler(this);
		Login();
		return result;
	}

	public override void ReleaseSceneHandler()
	{
		HSPController.Instance.UnlinkSceneHandler(name);
		ObservableNetworkClient.Instance.UnlinkSceneHandler(name);
		base.ReleaseSceneHandler();
	}

	void SetStatus(IntroStatus status)
	{
		Status = status;
		statusText.text = status.ToString();
		Logger.Log("[IntroSceneHandler] " + status);
	}

	async void Login()
	{
		SetStatus(IntroStatus.Verifying);
		// The login's InitUserData and the heart timer fill the user data: it must exist first.
		Singleton<UserManager>.Instance.InitializeUserManager();
		LoginType loginType = LoginType.Guest;
		if (LocalPrefs.Instance.HasKey(PreviousLoginTypeKey))
		{
			Enum.TryParse(LocalPrefs.Instance.GetString(PreviousLoginTypeKey, null), out loginType);
		}
		// A guest who connected Facebook in the settings: the SDK kept that sign-in on the device.
		if (loginType == LoginType.Guest && Facebook.Unity.FB.IsLoggedIn)
		{
			loginType = LoginType.Facebook;
		}

		var result = await HSPController.Instance.Login(loginType, false, true);
		if (!result.IsSuccess)
		{
			// The failure popup has been closed: start over as a guest.
			DeleteLoginHistory();
			Login();
			return;
		}

		onLoggedIn();
	}

	/// <summary>
	/// After a login: loads Common beside Intro and goes on to the lobby (or, for a new player, to
	/// stage 1). Also called by the settings popup after a login it made.
	/// </summary>
	public void onLoggedIn()
	{
		if (Status == IntroStatus.ConnectingGameServer)
		{
			return;
		}

		SetStatus(IntroStatus.ConnectingGameServer);
		SceneController.Instance.SceneLoadAdditive("Common", delegate
		{
			SceneController.Instance.LoadLobbyFromIntro();
		});
	}
}
