/*
 * Runs platform login, logout and account connection through MPServiceFacade, shows localized
 * result popups, and then tells every linked SceneHandler whether login succeeded. SceneHandlers
 * join through LinkSceneHandler and share one list, which also receives the network-loading start
 * and finish events. Handlers must be linked before a login or loading call, or they miss its
 * callbacks. Achievement and leaderboard calls go to Google Play Games behind one availability
 * gate. Web pages open through the Gamebase webview on devices only.
 */
using System;
using System.Threading.Tasks;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using Newtonsoft.Json;
using UnityEngine.UI;
using DorroRa;
using Toast.Gamebase;
using DorroRa.Service;
using DorroRa.Service.Contents;

public class HSPController : Singleton<HSPController>
{
	
    /// <summary>
    /// Plain data record for one product: its identifier, its price as a display string and as a
    /// number, its currency, and a flag.
    /// </summary>
    public class PurchaseItemInfo
    {
        public string ProductID;
        public string PriceString;
        public string Currency;
        public float Price;
        public bool IsExpensive;
    }

    #region private variables
    private Action onShow;
    private Action onHide;
    private Action onClose;
    #endregion

    #region public field
		/// <summary>
		/// Auto-property that starts as false.
		/// </summary>
		public static bool DontShowLoading
		{
			get;
			set;
		}

    /// <summary>
    /// True only when a platform exists and reports at least one login type.
    /// </summary>
    public static bool IsLoggedIn
    {
      get
      {
				// A null Platform gives a null count, so the check returns false. A count of 0
				// also gives false, and a count of 2 gives true.
				int? count = HSPController.Platform?.LoginTypeCount;
				return count != null && count > 0;
			}
    }

		/// <summary>
		/// Reads the facade again on every access, so it always reflects the facade's current
		/// platform.
		/// </summary>
		public static IPlatformService Platform => MPServiceFacade.Platform;
		#endregion

		/// <summary>
		/// Receivers of loading and login events, notified in the order they were added. Add does
		/// not check for duplicates.
		/// </summary>
		private List<SceneHandler> linkedSceneHandlerList = new List<SceneHandler>();
		/// <summary>
		/// Keyed by achievement id. LoadAchievements rebuilds it and AchivementPercentCompleted
		/// reads it.
		/// </summary>
		private Dictionary<string, IAchievement> achivementTable = new Dictionary<string, IAchievement>();

		public override void Awake()
		{
			base.Awake();
		}

		/// <summary>
		/// Returns the platform's raw error code. Unlike login, it does not notify linked handlers.
		/// </summary>
		public async Task<int> Logout()
		{
			PlatformRequestResult res = await MPServiceFacade.Platform.Logout(true);
			return res.ErrorCode;
		}

		private void OnApplicationPause(bool isPaused)
		{
			// The null-conditional skips the call while no platform is set.
			MPServiceFacade.Platform?.OnApplicationPause(isPaused);
		}

		public void StartLoading()
		{
			this.linkedSceneHandlerList.ForEach((h) => {h.OnStartNetworkLoading();});
		}

		public void FinishLoading( bool forcedFinishLoading )
		{
			this.linkedSceneHandlerList.ForEach((h) => {h.OnFinishNetworkLoading(forcedFinishLoading);});
		}

    #region Terms
    /// <summary>
    /// Shows nothing itself. It returns early when skipDialog is false and the TOAST_TERMS_CHECKED
    /// preference is unset (default false); otherwise it logs that terms were accepted.
    /// </summary>
    private async Task alertToastTerms(bool skipDialog)
    {
      Logger.Log("[HSPService] Show ToastTerms aggreement dialog...");

			if( !skipDialog && !LocalPrefs.Instance.GetBool( LocalPrefsKeys.TOAST_TERMS_CHECKED, false))
			{
				return;
			}

			Logger.Log("[HSPService] User already accepted terms...");
		}
		#endregion

		#region Connect/Login
		/// <summary>
		/// Same flow as Login for Facebook, but it sends the "connectFB" request and always uses
		/// the Facebook success message.
		/// </summary>
		public async Task<MPServiceResult> ConnectFacebook(bool showLoginSuccessMessage, bool showLoginFailMessage, bool showToastTerm = true, Action<bool> loginFinished = null)
		{
			MPServiceResult result = await MPServiceFacade.Instance.Request<Login>("connectFB", new Login{ LoginType = LoginType.Facebook });
			// Fires before any popup, whereas linked handlers hear the result only after any popup
			// below has been dismissed.
			loginFinished?.Invoke(result.IsSuccess);

			if ( result.IsSuccess )
			{
				if( showLoginSuccessMessage )
				{
					string message = Momo.Localization.Get("popup_connect_success_facebook");
					if(!string.IsNullOrEmpty(message))
					{
						await ImagePopupController.ShowConnectedPopup( message );
					}
				}
			}
			else
			{
				if(showLoginFailMessage == true)
				{
					// Error code 3001 opens a system popup and waits on a TaskCompletionSource
					// that the popup's close callback completes. Any other failure code shows the
					// disconnected popup instead.
					if(result.GamebaseErrorCode == 3001)
					{
						var closePopup = new TaskCompletionSource<bool>();
						PopupManager.Instance.OpenPopup<SystemPopupController>("SystemPopupController", delegate(SystemPopupController popup)
						{
							popup.SetSystemPopupController(Momo.Localization.Get("system_error_loginfail"),null,false);
						},null,()=> {closePopup.SetResult(true);},"Prefabs/UI/Popup/");

						await closePopup.Task;
					}
					else
					{
						string message = Momo.Localization.Get("system_error_loginfail");
						// 3201 is passed to the disconnected popup whatever the actual failure
						// code was.
						await ImagePopupController.ShowDisconnectedPopup(message, 3201);
					}
				}
			}

			if(result.IsSuccess)
			{
				// Logs the requested type beside the provider Gamebase reports as last logged in.
				Logger.Log(string.Format("[HSPController] Login Success : {0}, {1}", LoginType.Facebook, GamebaseAsync.GetLastLoggedInProvider().GetLoginTypeFromAuthProviderName()));
				this.linkedSceneHandlerList.ForEach( (h) => {h.OnFinishLoginToHSP(LoginType.Facebook);} );
				return result;
			}
			else
			{
				// Handlers receive the Gamebase error code so they can react per failure.
				this.linkedSceneHandlerList.ForEach((h) => {h.OnFailToLoginHSP(LoginType.Facebook, result.GamebaseErrorCode);});
				return result;
			}
		}


    #region Login (v3.0)

    /// <summary>
    /// Sends the "login" request for the given type, then follows the same ordering as
    /// ConnectFacebook: callback, optional popup, handler notification.
    /// </summary>
    public async Task<MPServiceResult> Login(LoginType loginType, bool showLoginSuccessMessage, bool showLoginFailMessage, bool showToastTerm = true, Action<bool> loginFinished = null)
		{
			MPServiceResult result = await MPServiceFacade.Instance.Request<Login>("login", new Login{ LoginType = loginType });
			loginFinished?.Invoke(result.IsSuccess);

			if ( result.IsSuccess )
			{
				if( showLoginSuccessMessage )
				{
					string message = null;
          // Types other than these three leave message null, so no success popup appears even when
          // showLoginSuccessMessage is true.
          switch(loginType)
          {
            case LoginType.Facebook:
							message = Momo.Localization.Get("popup_connect_success_facebook");
							break;

            case LoginType.Google:
							message = Momo.Localization.Get("popup_connect_success_google");
							break;

            case LoginType.GameCenter:
							message = Momo.Localization.Get("popup_connect_success_gamecenter");
							break;
          }

					if(!string.IsNullOrEmpty(message))
					{
						await ImagePopupController.ShowConnectedPopup( message );
					}
				}
			}
			else
			{
				if(showLoginFailMessage == true)
				{
					if(result.GamebaseErrorCode == 3001)
					{
						var closePopup = new TaskCompletionSource<bool>();
						PopupManager.Instance.OpenPopup<SystemPopupController>("SystemPopupController", delegate(SystemPopupController popup)
						{
							popup.SetSystemPopupController(Momo.Localization.Get("system_error_loginfail"),null,false);
						},null,()=> {closePopup.SetResult(true);},"Prefabs/UI/Popup/");

						await closePopup.Task;
					}
					else
					{
						string message = Momo.Localization.Get("system_error_loginfail");
						await ImagePopupController.ShowDisconnectedPopup(message, 3201);
					}
				}
			}

			if(result.IsSuccess)
			{
				Logger.Log(string.Format("[HSPController] Login Success : {0}, {1}", loginType, GamebaseAsync.GetLastLoggedInProvider().GetLoginTypeFromAuthProviderName()));
				this.linkedSceneHandlerList.ForEach( (h) => {h.OnFinishLoginToHSP(loginType);} );
				return result;
			}
			else
			{
				this.linkedSceneHandlerList.ForEach((h) => {h.OnFailToLoginHSP(loginType, result.GamebaseErrorCode);});
				return result;
			}
		}
		#endregion
		#endregion
		#region oper

		/// <summary>
		/// Linking the same handler twice makes it receive every event twice.
		/// </summary>
		public void LinkSceneHandler(SceneHandler sceneHandler)
    {
        Logger.Log("[HSPController]LinkSceneHandler - " + sceneHandler.name);
        this.linkedSceneHandlerList.Add(sceneHandler);
    }

    public void UnlinkSceneHandler(string sceneHandlerName)
    {
      // Matches by Unity object name, not by reference.
      this.linkedSceneHandlerList.RemoveByUnityObjectName(sceneHandlerName);
    }

    public void UnlinkAllSceneHandler()
    {
      this.linkedSceneHandlerList.Clear();
    }

    #region application permission
    IEnumerator ProcessAppPermission()
    {
			yield break;
    }
    #endregion
    #endregion

    #region SNS features
    /// <summary>
    /// Returns the constant false, so every SNS method below exits at its first check.
    /// LoadAchievements still calls onFinish when it exits.
    /// </summary>
    static public bool IsAvailableSocialPlatform()
    {
			return (
				false
			);
    }

    static public void ShowAchievements()
    {
        if (IsAvailableSocialPlatform() == false) return;

        // Only the Google branch acts; the GameCenter branch does nothing.
        if(HSPController.Platform.IsLoggedIn(LoginType.Google))
            PlayGamesPlatform.Instance.ShowAchievementsUI();
        else if (HSPController.Platform.IsLoggedIn(LoginType.GameCenter))
        {
        }
    }

    static public void ShowLeaderBoard(string boardID)
    {
        if (IsAvailableSocialPlatform() == false) return;

        if (HSPController.Platform.IsLoggedIn(LoginType.Google))
            PlayGamesPlatform.Instance.ShowLeaderboardUI(boardID);
        else if (HSPController.Platform.IsLoggedIn(LoginType.GameCenter))
        {
        }
    }

    static public void UploadScoreToLeaderboard(string idString, long score)
    {
        if(IsAvailableSocialPlatform()==false) return;

        if (HSPController.Platform.IsLoggedIn(LoginType.Google))
            PlayGamesPlatform.Instance.ReportScore(score, idString, null);
        else if (HSPController.Platform.IsLoggedIn(LoginType.GameCenter))
        {
        }
    }

    /// <summary>
    /// onFinish runs on every path. If the loaded array is null or empty, the existing table is
    /// kept unchanged.
    /// </summary>
    public void LoadAchievements(Action onFinish)
    {
        if (IsAvailableSocialPlatform() == false){
        onFinish();
        return;
        }
        PlayGamesPlatform.Instance.LoadAchievements((IAchievement[] achievements) =>
        {
            if (achievements.IsNullOrEmpty())
            {
                onFinish();
                return;
            }
            // Cleared before refilling. Dictionary.Add throws if one batch contains the same id
            // twice.
            this.achivementTable.Clear();
            foreach (IAchievement achieve in achievements)
            {
                Logger.Log("[HSPController]Achivement loaded : " + achieve.id+", "+achieve.percentCompleted);
                this.achivementTable.Add(achieve.id, achieve);
            }
            onFinish();
        });
    }

    /// <summary>
    /// Returns 0 when the gate is closed or the id was never loaded; the unknown-id case is logged
    /// as an error.
    /// </summary>
    public float AchivementPercentCompleted(string idString)
    {
        if (IsAvailableSocialPlatform() == false) return 0.0f;
        if(this.achivementTable.ContainsKey(idString)==false)
        {
            Logger.LogError("[HSPController/AchivementPercentCompleted]undefined achievement : "+idString);
            return 0.0f;
        }
        // percentCompleted is a double, narrowed here to float.
        return (float)this.achivementTable[idString].percentCompleted;
    }

    /// <summary>
    /// progressRate is a 0–1 fraction. For example, 0.456 becomes 45.6 and rounds to 46, and 1.5
    /// becomes 150, which is capped at 100. The incremental path ignores progressRate and sends
    /// incrementalCount only when it is positive.
    /// </summary>
    public void ProgressAchievement(string idString, float progressRate, bool isIncremental=false,int incrementalCount = 1)
    {
        if (IsAvailableSocialPlatform() == false) return;

        //convret 0~1 to 0~100
        progressRate *= 100.0f;
        float limit = progressRate;
        if (limit > 100.0f) limit = 100.0f;
        if (isIncremental)
        {
            if(incrementalCount>0)
                PlayGamesPlatform.Instance.IncrementAchievement(idString, incrementalCount, null);
        }
        else
        {
            PlayGamesPlatform.Instance.ReportProgress(idString, UnityEngine.Mathf.RoundToInt(limit), null);
        }
    }
    #endregion

    #region webview
    public void OpenWebView(bool isFAQ, string url, string title, Action onClose = null)
    {
        // In either editor the method logs and returns without calling onClose.
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
        {
            Logger.LogError("[HSPController/OpenWebView]Device Only - " + url);
            return;
        }

			GamebaseRequest.Webview.GamebaseWebViewConfiguration configuration = new GamebaseRequest.Webview.GamebaseWebViewConfiguration();
        configuration.title = title;

        // The close callback runs onClose without inspecting the result.
        Gamebase.Webview.ShowWebView(url, configuration, (result) =>
        {
            // 웹 뷰가 정상적으로 닫힌 경우 호출됨
            // 뒤로가기, 닫기 버튼과 같이 사용자 액션을 통해 웹뷰가 닫힌 경우를 의미
            onClose?.Invoke();
        }, null, null);
    }

    public void ReadyToWebViewEventHandling()
    {

    }
    #endregion

    #region Loading
    /// <summary>
    /// OnShow, OnHide and OnClose each invoke their stored callback only when one is set; otherwise
    /// the call does nothing.
    /// </summary>
    public void OnShow()
    {
        if (onShow != null)
        {
            onShow();
        }
    }

    public void OnHide()
    {
        if (onHide != null)
        {
            onHide();
        }
    }

    public void OnClose()
    {
        if (onClose != null)
        {
            onClose();
        }
    }
    #endregion
}
