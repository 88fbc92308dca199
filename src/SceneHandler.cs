/*
 * Base for per-scene handlers. It fires load and unload callbacks, shows a delayed,
 * reference-counted network loading popup that blocks touch, and routes the Escape key to a quit
 * popup. On pause it freezes time and schedules local push notifications for full hearts and
 * special offers. On resume it restores time, refreshes the Facebook SDK and cancels those
 * notifications. It also stores the last platform login type, and it ends a Facebook session when
 * another login type is used unless logout is disallowed. Subclasses override the virtual hooks,
 * several of which are empty or only log a warning here.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Threading.Tasks;
using UniRx;
using static Momo.ConstantValues;

public abstract class SceneHandler : SceneBase
{
	public delegate void SceneLoadComplete();
	public delegate void SceneUnLoadComplete();
	
	private SceneLoadComplete loadCompleteDeleegateCallBack; 
	private SceneUnLoadComplete unloadCompleteDelegateCallBack;

	// Check if network is loaded.
	// We check timeout so that loading screen doesn't last long.
	private Coroutine networkLoadingPopupCoroutine = null;
	private NetworkLoadingController networkLoadingPopup = null;
	/// <summary>
	/// Counts nested OnStartNetworkLoading calls; the popup and touch block stay until matching
	/// finish calls bring it back to zero.
	/// </summary>
	private int networkLoadingStartCount = 0;

	public bool IsNetworkLoading
	{
		// The coroutine field is not cleared when the coroutine ends, so this stays true from the
		// first start until OnFinishNetworkLoading runs.
		get { return networkLoadingPopupCoroutine != null || networkLoadingPopup != null; }
	}

	[SerializeField]
	string networkLoadingPopupName = "NetworkLoading";

	protected CompositeDisposable ReleaseDisposable = new CompositeDisposable();

	readonly string previousHspLoginTypePreferenceKey = "PREVIOUS_HSP_LOGIN_TYPE";

	/// <summary>
	/// Null means nothing is saved; OnApplicationPause only saves while it is null.
	/// </summary>
	private float? savedTimeScale = null;
	/// <summary>
	/// Toggled by the Backspace key in UpdateData to simulate pause and resume.
	/// </summary>
	private bool pauseStatus = false;

	void Start()
	{
		PreStart();
	}
	public virtual void PreStart() { }

	/// <summary>
	/// Completes once the SDK is initialized and activation is sent. That happens inside FB.Init's
	/// callback on first use, or right away when the SDK is already initialized.
	/// </summary>
	protected async Task<bool> RefreshFBSDK()
	{
		TaskCompletionSource<bool> initTaskCompletion = new TaskCompletionSource<bool>();
		void Initialize()
		{
			Facebook.Unity.FB.ActivateApp();
			initTaskCompletion.SetResult(true);
		}

		if (!Facebook.Unity.FB.IsInitialized)
		{
			Logger.Log("[SceneHandler] Initialize Facebook SDK");
			Facebook.Unity.FB.Init(Initialize);
		}
		else
		{
			Facebook.Unity.FB.ActivateApp();
			initTaskCompletion.SetResult(true);
		}

		return await initTaskCompletion.Task;
	}

	/// <summary>
	/// The load-complete callback fires after the ID and name are stored but before
	/// InitializeSceneHandler runs.
	/// </summary>
	public void SetSceneHandler(int sceneID, string sceneName)
	{
		this.sceneID = sceneID;
		this.sceneName = sceneName;

		if (loadCompleteDeleegateCallBack != null)
			loadCompleteDeleegateCallBack();

		InitializeSceneHandler();
	}

	public void DeleteLoginHistory()
	{
		if (DorroRa.LocalPrefs.Instance.HasKey(previousHspLoginTypePreferenceKey))
		{
			DorroRa.LocalPrefs.Instance.DeleteKey(previousHspLoginTypePreferenceKey);
		}

		Singleton<DorroRa.Network.ObservableNetworkClient>.Instance.DeleteRecordToTakedLobbyInfo();
		if (Facebook.Unity.FB.IsLoggedIn && !DorroRa.Service.MPServiceFacade.DoNotAllowFBLogout)
		{
			Facebook.Unity.FB.LogOut();
		}
	}

	/// <summary>
	/// Initializes the scene handler.
	/// </summary>
	/// <returns><c>true</c>, if scene handler was initialized, <c>false</c> otherwise.</returns>
	public virtual bool InitializeSceneHandler()
	{
		return Initialize();
	}

	/// <summary>
	/// Releases the scene handler.
	/// </summary>
	public virtual void ReleaseSceneHandler()
	{
		// Disposes every subscription added to ReleaseDisposable before telling the listener the
		// scene is unloaded; Clear leaves the container usable again.
		ReleaseDisposable.Clear();

		if (unloadCompleteDelegateCallBack != null)
			unloadCompleteDelegateCallBack();
	}

	/// <summary>
	/// Deactivates the scene handler.
	/// </summary>
	public virtual void DeactivateSceneHandler()
	{
	}

	/// <summary>
	/// Activates the scene handler.
	/// </summary>
	public virtual void ActivateSceneHandler()
	{
	}

	public virtual void OnFinishLoginToHSP(DorroRa.LoginType loginType)
	{
		// The login type is kept in local prefs so DeleteLoginHistory can remove it later.
		DorroRa.LocalPrefs.Instance.SetString(previousHspLoginTypePreferenceKey, loginType.ToString());
		if (loginType != DorroRa.LoginType.Facebook && Facebook.Unity.FB.IsLoggedIn && !DorroRa.Service.MPServiceFacade.DoNotAllowFBLogout)
		{
			Facebook.Unity.FB.LogOut();
		}
	}

	/// <summary>
	/// Called when the login to HSP fails.
	/// </summary>
	/// <param name="loginType">Login type.</param>
	/// <param name="errCode">Error code.</param>
	public virtual void OnFailToLoginHSP(DorroRa.LoginType loginType, int errCode)
	{
	}

	public virtual void OnStartNetworkLoading(string message = null)
	{
		// When loading is suppressed, the count is not raised; the matching finish call is clamped
		// at zero.
		if (HSPController.DontShowLoading) return;

		Logger.LogWarning("[SceneHandler] OnStartNetworkLoading");
		networkLoadingStartCount++;
		// Only the first start blocks touch and starts the delay; later calls just add to the
		// count. The popup appears after Times.NetworkLoadingPopupTime, so short requests never
		// show it.
		if (IsNetworkLoading) return;
		TouchController.Instance.BlockedTouch("NetworkLoading");
		networkLoadingPopupCoroutine = StartCoroutine(NetworkLoadingPopupCoroutine(message));
	}

	protected virtual void OnShowNetworkLoadingScreen(string message)
	{
		if (String.IsNullOrEmpty(networkLoadingPopupName) == false)
		{
			// The message is applied in the open callback, once the popup instance exists.
			networkLoadingPopup = PopupManager.Instance.OpenPopup<NetworkLoadingController>(networkLoadingPopupName, (popup) =>
			{
				if (null != popup)
					popup.SetNetworkLoading(message);
			});
		}

		if (null == networkLoadingPopup)
		{
			Logger.LogError("[SceneHandler/OnShowNetworkLoadingScreen]networkLoadingPopup is null");
		}
	}

	public virtual void OnFinishNetworkLoading(bool forcedFinishLoading = false)
	{
		Logger.LogWarning("[SceneHandler] OnFinishNetworkLoading");
		// Immediate close force option.
		if (forcedFinishLoading)
			networkLoadingStartCount = 0;
		else
			networkLoadingStartCount = Mathf.Max(0, networkLoadingStartCount - 1);

		// For example, two starts and one normal finish leave the count at 1, and everything stays
		// up. A forced finish drops it to 0 at once.
		if (networkLoadingStartCount > 0)
			return;

		// At zero, touch is released and a pending delay coroutine is stopped, so the popup never
		// opens; an already open popup is closed.
		TouchController.Instance.ReleasedTouch("NetworkLoading");

		if (networkLoadingPopupCoroutine != null)
		{
			StopCoroutine(networkLoadingPopupCoroutine);
			networkLoadingPopupCoroutine = null;
		}

		if (networkLoadingPopup != null)
		{
			networkLoadingPopup.OnClosePopup();
			networkLoadingPopup = null;
		}
	}

	public virtual void OnNetworkRestored(Action<bool> onFinish)
	{
	} 

	public virtual void OnLostNetwork()
	{
	} 

	public virtual void OnAppPermissionInfo(Action onConfirmed)
	{
		Logger.LogWarning("[SceneHandler]It needs to overrided");
	} 

	public virtual void OnMoveToOSSettingToChangePermission(Action onConfirmed)
	{
		Logger.LogWarning("[SceneHandler]It needs to overrided");
	} 

	public virtual void OnCollisionByAccountMapping(DorroRa.LoginType mappingType, long prevSno, Action<DorroRa.LoginType> onSuccess, Action<int> onFail)
	{
	} 

	public void SetLoadCompleteDelegateCB( SceneLoadComplete callback)
	{
		loadCompleteDeleegateCallBack = callback;
	}

	public void SetUnLoadCompleteDelegateCB( SceneUnLoadComplete callback)
	{
		unloadCompleteDelegateCallBack = callback;
	}
	
	protected bool CheckedEscape()
	{
		// Escape is ignored while a tutorial popup is active, a movie plays, network loading is
		// under way, MPUIButton.IsReady is true, or a scene load is running.
		if (TutorialPopup.Object != null && TutorialPopup.Object.isActiveAndEnabled)
			return false;
		
		if(Momo.MoviePlayer.IsPlaying())
			return false;

		if (IsNetworkLoading)
			return false;

		if (MPUIButton.IsReady)
			return false;

		if (DorroRa.Scene.SceneController.Loading != null)
			return false;

		return true;
	}

	protected void OpenQuitPopup()
	{
		// 만약 이미 시스템팝업이 있을 경우 QuitPopup을 미리 생성해두는 작업.
		// 대응하지 않을 경우 같은 종료팝업이 2개가 출력될 수 있기때문에 대응이 필요//
		if (PopupManager.Instance.IsOpenedPopup("SystemPopupController"))
		{
			SystemPopupController popup = PopupManager.Instance.GetCurrentPopup<SystemPopupController>();
			if(null != popup) popup.OnXButton();
		}
		else
		{
			PopupManager.Instance.OpenQuitPopup();
		}
	}

	protected virtual void OnEscapeFromScene()
	{
		if (!CheckedEscape()) return;
		OpenQuitPopup();
	}
	
	protected async void registerHeartFullNotification()
	{
		// Nothing is scheduled unless the player agreed to at least common push notifications.
		DorroRa.Service.PushAgreement agreement = await HSPController.Platform.QueryPushAgreements();

		if (agreement >= DorroRa.Service.PushAgreement.CommonPush)
		{
			DorroRa.ItemInventory inventory = DorroRa.Service.GameService.Inventory;
			int itemCount = inventory[DorroRa.ItemId.Heart].Count;
			if (itemCount < CommonDefine.MAX_HEART_COUNT && !DorroRa.Service.GameService.Instance.IsRemainHeartLimitedTime)
			{
				long remainMSec = DorroRa.Service.GameService.Instance.RemainsHeartChargeMSec;
				// The wait is the time left for the next heart plus one full charge period per
				// further missing heart. For example, with a maximum of 5 and 2 hearts, two extra
				// periods are added; with one heart missing, nothing is added.
				remainMSec += Mathf.Max(0, (CommonDefine.MAX_HEART_COUNT - itemCount - 1) * Times.HeartChargeMilliSeconds);

				string[] languageKey = new string[] { "system_push_heartfull_1", "system_push_heartfull_2", "system_push_heartfull_3", "system_push_heartfull_4" };
				// Integer Random.Range excludes 4, so one of the four message keys is picked.
				HSPController.Platform.RegisterNotification(remainMSec, Momo.Localization.Get(languageKey[UnityEngine.Random.Range(0, 4)]), "HEART_FULL_NOTIFICATION");
			}

			var context = DorroRa.GameDataHelper.GetActiveContext();
			if (context != null)
			{
				// -1 marks an offer that has not started, so it cannot win the Max below.
				float offer1Milliseconds = -1.0f;
				float offer2Milliseconds = -1.0f;

				if (context.is_special_offer1_started)
				{
					// The notice is due 24 hours before the start time plus
					// SpecialOfferAvailableHours; moments already passed give negative values.
					DateTime offer1RemainDateTime = context.special_offer1_start_time.AddHours(Times.SpecialOfferAvailableHours - 24);
					TimeSpan offer1RemainTimeSpan = offer1RemainDateTime - DateTime.Now;
					offer1Milliseconds = (float)offer1RemainTimeSpan.TotalMilliseconds;
				}

				if (context.is_special_offer2_started)
				{
					DateTime offer2RemainDateTime = context.special_offer2_start_time.AddHours(Times.SpecialOfferAvailableHours - 24);
					TimeSpan offer2RemainTimeSpan = offer2RemainDateTime - DateTime.Now;
					offer2Milliseconds = (float)offer2RemainTimeSpan.TotalMilliseconds;
				}

				// Takes the later of the two due times and registers it only if it is still in the
				// future.
				long remainingMSec = (long)Mathf.Max(offer1Milliseconds, offer2Milliseconds);
				if (remainingMSec > 0)
				{
					HSPController.Platform.RegisterNotification(remainingMSec, Momo.Localization.Get("system_push_specialoffertimeup"), "SPECIAL_OFFER_NOTIFICATION");
				}
			}
		}
	}
	
	protected override void OnApplicationPause(bool pauseStatus)
	{
		base.OnApplicationPause(pauseStatus);
		if(pauseStatus)
		{
			Singleton<DorroRa.Network.ObservableNetworkClient>.Instance.TraceDeactivation();
			// Saving only on the first pause keeps repeated pause calls from storing 0 as the
			// earlier value.
			if (savedTimeScale == null)
			{
				savedTimeScale = UnityEngine.Time.timeScale;
				UnityEngine.Time.timeScale = 0f;
			}
			registerHeartFullNotification();
		}
		else
		{
			Singleton<DorroRa.Network.ObservableNetworkClient>.Instance.TraceActivation();
			// Restores the saved scale, or 1 if none was saved, and clears it for the next pause.
			UnityEngine.Time.timeScale = savedTimeScale == null ? 1f : (float)savedTimeScale;
			savedTimeScale = null;
			// 백그라운드에서 돌아왔을 때 별다른 조작이 없으면 로그인 에러창이 출력되지 않는 이슈가 있음
			RefreshFBSDK();
			HSPController.Platform.CancelRegisteredNotification();
		}

		Logger.Log($"[SceneHandler] OnApplicationPause: {pauseStatus} ({Time.timeScale})");
	}
	
	/// <summary>
	/// Updates the data.
	/// 각 Scene마다 사용하는 모듈이 다르기 때문에 씬핸들러에서 업데이트 처리
	/// </summary>
	public virtual void UpdateData()
	{
		// Keys are handled only when neither map info tool instance exists.
		if (!LobbyMapInfoTool.Instance && !MapInfoTool.instance)
		{
			if (Input.GetKeyUp(KeyCode.Escape))
			{
				// 인트로 씬에서 로고 이동 후 로딩화면에서의 백 버튼이 무시되는 이슈 대응

				// 인트로씬은 완전 초기에 GameDefine 에셋을 로딩하기 위한 씬전환때문에 공통부분이 낮은 우선순위로 핸들링된다.
				// 하지만 인트로의 백키 제어가 빠짐으로써 문제가 발생하여 이곳에서 예외처리를 한다.
				
				SceneHandler currentHandler = this;
				// The common handler forwards Escape to the Intro handler when one is found, and
				// handles it itself otherwise.
				if (DorroRa.Scene.SceneController.Common == currentHandler)
				{
					currentHandler = DorroRa.Scene.SceneController.Instance.GetSceneHandler("Intro");
				}

				if (null != currentHandler)
				{
					currentHandler.OnEscapeFromScene();
				}
				else
				{
					OnEscapeFromScene();	
				}
			}

			//끄읏은 손대지 않고 서버만 죽은 상태에서 UnitTest용
			if (Input.GetKeyUp(KeyCode.Backspace))
			{
				pauseStatus = !pauseStatus;
				OnApplicationPause(pauseStatus);
			}
		}
	}

	private IEnumerator NetworkLoadingPopupCoroutine(string message)
	{
		// If loading ends during this wait, OnFinishNetworkLoading stops the coroutine and the
		// popup is never shown.
		yield return new WaitForSeconds(Times.NetworkLoadingPopupTime);
		OnShowNetworkLoadingScreen(message);
	}
}
