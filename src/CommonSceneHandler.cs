/*
 * Runs the lobby's shared top bar (coin, heart and ruby counters and shop buttons), along with the
 * scene-wide helpers that sit beside it: the coin fly-in effect, the two-part transition cover,
 * background music, new-transport marks and the popup sequences after entering the lobby.
 * InitializeSceneHandler has to run first, because it subscribes the inventory and heart-timer
 * streams that keep the labels current for the life of the component. Stage-selection state such
 * as nextChapter, nextStage, autoStart and gameMode is set from outside and consumed or cleared by
 * ResetCommonSceneData. TransitionScene and StartMoveCoin each start an animation and return a
 * closure that the caller must invoke later to finish or undo it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Momo;
using static Momo.ConstantValues;
using DorroRa;
using DorroRa.Data;
using DorroRa.Network;
using static DorroRa.Repository;
using DorroRa.Scene;
using DorroRa.Service;
using DorroRa.Service.Contents;
using UniRx;
using UnityEngine;

public partial class CommonSceneHandler : SceneHandler
{
	/// <summary>
	/// Serialized group of top-bar widgets assigned in the inspector; every display method in this
	/// class writes through the single topObject instance.
	/// </summary>
	[Serializable]
	public class TopObject
	{
		public UIPanel TopPanel;

		public Animation TopAnimation;

		//코인
		public UIPanel CoinPanel;

		public GameObject CoinBackground;
		public MPUIButton CoinButton;
		public UISprite CoinImage;
		public UILabel CoinText;
		/// <summary>
		/// Hidden while coins fly in and shown again by the action StartMoveCoin returns.
		/// </summary>
		public GameObject CoinPlus;

		//하트
		public UIPanel HeartPanel;

		public MPUIButton HeartButton;
		public UILabel HeartText;
		/// <summary>
		/// HeartInfinity and HeartEvent are visible only during a limited-time heart period; see
		/// ResetHeartRemainLimitedTime.
		/// </summary>
		public GameObject HeartInfinity;
		public GameObject HeartEvent;
		public GameObject HeartPlus;
		/// <summary>
		/// Shows either "FULL" or the formatted time until the next heart.
		/// </summary>
		public UILabel HeartChargeTime;

		//루비
		public UIPanel RubyPanel;

		public MPUIButton RubyButton;
		public UILabel RubyText;
	}

	/// <summary>
	/// Its depth is recorded in PreStart, raised above the loading camera by ShowPopupOnLoading and
	/// put back by ResetCameraState.
	/// </summary>
	public Camera LinkedCamera;
	[SerializeField]
	private TopObject topObject;

	[SerializeField]
	private GameObject transitionScene;
	/// <summary>
	/// True from a TransitionScene call until the delayed job in its returned closure hides the
	/// cover.
	/// </summary>
	public bool IsTransitionScene;

	/// <summary>
	/// PreStart overwrites this with LinkedCamera's depth, so 11 is only used if ResetCameraState
	/// runs before PreStart.
	/// </summary>
	private float cameraDepthOnAwake = 11.0f;
	
	private bool autoStart;
	private GameMode gameMode;
	private MapManager _mapManager = new MapManager();
	
	// 코인 연출
	private float shootDelayTime = 0.09f;
	private float sineCurvePower = 0.5f;
	private float shootTime = 0.75f;
	private float angleZOfSineCurve = 150f;
	private Vector3 shootEndScale = Vector3.one;
	private Vector3 completeCoinRootScale = new Vector3(1.3f, 1.3f, 1.0f);
	private Vector3 completeScale = new Vector3(1.4f, 1.4f, 1.0f);
	private float completeTime = 0.15f;

	/// <summary>
	/// -1 means no pending target; SetAutoStart fills these and ResetCommonSceneData clears them.
	/// </summary>
	private int nextChapter = -1;
	private int nextStage = -1;

	/// <summary>
	/// UniRx ReactiveProperty only notifies when the value changes and gives its current value to
	/// new subscribers, so the *Observable getters below hand out the current state first and then
	/// later changes.
	/// </summary>
	private ReactiveProperty<int> _activatedStage = new ReactiveProperty<int>(-1);
	private ReactiveProperty<int> _activatedChapter = new ReactiveProperty<int>(-1);
	private ReactiveProperty<bool> _nextPlanetAvailable = new ReactiveProperty<bool>(false);
	private ReactiveProperty<bool> _activedPlayButton = new ReactiveProperty<bool>(false);
	private ReactiveProperty<bool> _showActivedNextStageStage = new ReactiveProperty<bool>(true);

	private OutGameTutorialController tutorialController;
	/// <summary>
	/// Static, so it outlives scene reloads; the first PreStart clears it.
	/// </summary>
	private static bool firstLoad = true;
	/// <summary>
	/// Holds the finishing closure from TransitionScene for OpenGaragePopup; DisappearTransionScene
	/// calls it at most once.
	/// </summary>
	private Action<Action> onDisappearTransitionScene;

	private int selectChapter = -1;
	/// <summary>
	/// True while the chapter's bonus stage is still NotCleared, i.e. its reward has not been
	/// earned.
	/// </summary>
	public bool HasChapterBonusReward(int chapterId) { return ZoneDataHelper.GetBonusStageClearGrade (chapterId) == StageClearGrade.NotCleared; }
#region Getter / Setter

	public UIPanel Gold { get { return topObject.CoinPanel; } }
	public UIPanel Heart { get { return topObject.HeartPanel; } }
	public UIPanel Ruby { get { return topObject.RubyPanel; } }

	public MapManager MapManager { get { return _mapManager; } }

	public int NextChapter { get { return nextChapter; } }
	public int NextStage { get { return nextStage; } }

	public int ActivatedStage { get { return _activatedStage.Value; } set { _activatedStage.Value = value; } }

	public IObservable<int> ActivatedStageObservable { get { return _activatedStage; } }

	public int ActivatedChapter { get { return _activatedChapter.Value; } set { _activatedChapter.Value = value; } }

	public IObservable<int> ActivatedChapterObservable { get { return _activatedChapter; } }

	public bool NextPlanetAvailable { get { return _nextPlanetAvailable.Value; } set { _nextPlanetAvailable.Value = value; } }

	public IObservable<bool> NextPlanetAvailableObservable { get { return _nextPlanetAvailable; } }

	public bool ActivedPlayButton { get { return _activedPlayButton.Value; } set { _activedPlayButton.Value = value; } }

	public IObservable<bool> ActivedPlayButtonObservable { get { return _activedPlayButton; } }

	/// <summary>
	/// Wraps _showActivedNextStageStage, which starts as true.
	/// </summary>
	public bool ShowActivedStageStage { get { return _showActivedNextStageStage.Value; } set { _showActivedNextStageStage.Value = value; } }

	public IObservable<bool> ShowActivedStageStageObservable { get { return _showActivedNextStageStage; } }

	public bool AutoStart { get { return autoStart; } set { autoStart = value; } }
	public GameMode GameMode { get { return gameMode; } set { gameMode = value; } }

	public int SelectChapter { get { return selectChapter; } set { selectChapter = value; } }
	public int SelectedStageNo { get; set; }

	public bool IsOpenDiaryPopupController { get; set; }

	/// <summary>
	/// Remembers the last requested key, so PlayBgm can skip a repeat and PlayLinkedBgm can restart
	/// it.
	/// </summary>
	public static string PlayingBgm {get; private set;}

	private List<FacebookStageUI.FriendStageInfo> friendInfoList = new List<FacebookStageUI.FriendStageInfo> ();
	public List<FacebookStageUI.FriendStageInfo> FriendInfoList { get { return friendInfoList; } }

	/// <summary>
	/// Created on first access, so TutorialSkip always has an instance to stop.
	/// </summary>
	public OutGameTutorialController TutorialController
	{
		get
		{
			if (this.tutorialController == null)
			{
				this.tutorialController = new OutGameTutorialController();
			}
			return this.tutorialController;
		}
	}


#endregion

	
	/// <summary>
	/// Raises the top and coin panels to depth + 10 so the flying coins draw over the caller's
	/// popup, and disables the coin button's collider for the duration. The returned action
	/// re-enables the collider and the plus sign and stops the coroutine; onComplete alone does not
	/// restore them, and panel depth stays raised until ResetTopPanelDepth.
	/// </summary>
	public Action StartMoveCoin(int depth, GameObject sTarget, int shootCount, System.Action onComplete)
	{
		AudioController.Play(AudioNames.Popup.GameResult_ClearCoin);

		Vector3 endPoint = topObject.CoinImage.transform.position;
		topObject.TopPanel.depth = depth + 10;
		Gold.depth = depth + 10;
		
		topObject.CoinPlus.SetActive (false);
		topObject.CoinButton.GetComponent<BoxCollider> ().enabled = false;

		// onComplete fires only after every coin has landed; it never fires if the returned action
		// stops the coroutine first.
		Coroutine coinCoroutine = StartCoroutine (OnMoveCoin(sTarget, shootCount, endPoint, () =>
		{
			onComplete();
		}));

		Action func = () =>
		{
			topObject.CoinPlus.SetActive (true);
			topObject.CoinButton.GetComponent<BoxCollider> ().enabled = true;
			if ( coinCoroutine != null )
			{
				StopCoroutine (coinCoroutine);
				coinCoroutine = null;
			}
		};
		return func;
	}
	
	private IEnumerator OnMoveCoin(GameObject sTarget, int shootCount, Vector3 endPoint, System.Action onComplete)
	{
		// A temporary UIPanel with sortingOrder 4 on the target's parent makes the coin clones
		// draw above surrounding panels; it is destroyed once all coins have arrived.
		var panel = sTarget.transform.parent.gameObject.AddComponent<UIPanel>();
		if (null != panel)
		{
			panel.useSortingOrder = true;
			panel.sortingOrder = 4;
		}

		// Each coin's callback increments completeCount. Coins launch one every shootDelayTime, so
		// 5 coins take 0.45 s to launch; with a shootCount of 0 the method finishes at once.
		int completeCount = 0;
		for (int i = 0; i < shootCount; ++i)
		{
			Action completeAction = () =>
			{
				completeCount++;
			};
			MoveCoin(sTarget, i, endPoint, completeAction);
			yield return new WaitForSeconds(shootDelayTime);
		}

		while (completeCount != shootCount)
		{
			// Yielding a non-instruction value waits one frame, so this polls every frame until
			// the last coin lands.
			yield return true;
		}

		if ( null != panel )
		{
			DestroyImmediate(panel);
		}
		onComplete ();
	}

	private void MoveCoin(GameObject copyTarget, int index, Vector3 endPoint, System.Action onComplete = null)
	{
		// The clone gets a zero local pose under copyTarget and is then reparented, keeping its
		// world pose, so it starts exactly on the target as that target's sibling.
		var go = Instantiate(copyTarget.gameObject, copyTarget.transform) as GameObject;
		if (null != go)
		{
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
			go.transform.localScale = Vector3.one;
			go.transform.parent = copyTarget.transform.parent.transform;

			var uiTexture = go.GetComponent<UITexture>();
			if (null != uiTexture)
			{
				// Depth rises with index so later coins draw over earlier ones, all above
				// CoinImage: with CoinImage at 20, the coin with index 2 gets 23.
				uiTexture.depth = topObject.CoinImage.depth + 1 + index;
			}

			LeanTween.scale(go, shootEndScale, shootTime);
			// On arrival the coin background pulses, and the coin grows to completeScale over
			// completeTime before it is destroyed and counted.
			go.MoveWithDrawingCurve(endPoint, sineCurvePower, sineCurvePower, shootTime, LeanTweenType.easeInOutQuad, angleZOfSineCurve, () =>
			{
				LeanTween.scale(topObject.CoinBackground, completeCoinRootScale, shootDelayTime * 0.5f).setOnComplete(() =>
				{
					LeanTween.scale(topObject.CoinBackground, Vector3.one, shootDelayTime * 0.5f);
				});
				
				LeanTween.scale(go, completeScale, completeTime).setOnComplete(() =>
				{
					DestroyImmediate(go);

					if (onComplete != null)
					{
						onComplete();
					}
				});
			});
		}
	}

	/// <summary>
	/// Maps each stage's order within the zone to the first friend found there; later friends on
	/// the same stage only increment that entry's FoldedSlotCount and set IsEqualPosFriend. Three
	/// friends on stage order 4 give one entry with a count of 3. The result is empty when not
	/// logged in to Facebook. The shared FriendStageInfo objects are modified in place.
	/// </summary>
	public Dictionary<int, FacebookStageUI.FriendStageInfo> GetFriendInfoListOf(int zoneNo){
		var infoList = new Dictionary<int, FacebookStageUI.FriendStageInfo> ();

		// [100684] 친구 정보 출력부 수정
		// 각 스테이지 마다 1명의 친구만 보이도록 수정
		if (MPServiceFacade.Platform.IsLoggedIn (LoginType.Facebook)) {
			foreach (var item in this.friendInfoList){
				var chapterNo = StageDataHelper.GetZoneNo (item.ClearStageId);

				if (chapterNo != zoneNo)
					continue;

				var stageOrder = ZoneDataHelper.GetStageOrder (item.ClearStageId, chapterNo);
				if (!infoList.ContainsKey (stageOrder)) {
					// Resetting these on first sight keeps counts from piling up across repeated
					// calls.
					item.IsEqualPosFriend = false;
					item.FoldedSlotCount = 1;
					infoList.Add (stageOrder, item);
				}
				else {
					infoList [stageOrder].IsEqualPosFriend = true;
					infoList [stageOrder].FoldedSlotCount++;
				}                    
			}
		}

		return infoList;
	}

	/// <summary>
	/// Does nothing for the key already playing or while a MapInfoTool instance exists; otherwise
	/// fades the current music over 0.2 s and starts the new key.
	/// </summary>
	public static void PlayBgm(string bgmKey)
	{
		if (PlayingBgm == bgmKey || MapInfoTool.instance) {
			return;
		}
		PlayingBgm = bgmKey;
		
		AudioController.StopMusic(0.2f);
		AudioController.PlayMusic(PlayingBgm);
	}
	/// <summary>
	/// Restarts the remembered key, for example after other music replaced it; logs a warning if
	/// nothing was ever played.
	/// </summary>
	public static void PlayLinkedBgm()
	{
		if (PlayingBgm.IsNullOrEmpty () || MapInfoTool.instance) {
			Logger.LogWarning("[CommonSceneHandler/PlayLinkedBgm]no linked BGM");
			return;
		}
		AudioController.StopMusic(0.2f);
		AudioController.PlayMusic(PlayingBgm);
	}

    public override void PreStart ()
	{
		if (firstLoad) {
			firstLoad = false;
		}

		// Captured before base.PreStart so ResetCameraState can return to the inspector depth.
		cameraDepthOnAwake = LinkedCamera.depth;

		base.PreStart ();
	}
	public override bool InitializeSceneHandler()
	{
		// AddTo(this) ties each subscription to this component, so the label updates stop when it
		// is destroyed.
		GameService.Inventory.ObserveItemCount (ItemId.Heart)
				   .Subscribe (OnUpdateHeartCount)
			.AddTo(this);

		GameService.Inventory.ObserveItemCount(ItemId.Coin)
			.Subscribe(OnUpdateCoinCount)
			.AddTo(this);

		Singleton<GameService>.Instance.RemainsHeartChargeObservable
				   .Subscribe(ResetHeartRemain)
				   .AddTo(this);

		Singleton<GameService>.Instance.RemainsHeartLimitedTimeObservable
				   .Subscribe(ResetHeartRemainLimitedTime)
				   .AddTo(this);

		this.topObject.CoinButton.Initialized(this.OnBuyCoinBtn);
		this.topObject.HeartButton.Initialized(this.OnBuyHeartBtn);
		this.topObject.RubyButton.Initialized(this.OnBuyRubyBtn);

		transitionScene.SetActive (false);

        return base.InitializeSceneHandler();
	}

	/// <summary>
	/// Sets "FULL" at the maximum but never clears it; the charge-timer handlers rewrite the label
	/// below the maximum.
	/// </summary>
	private void OnUpdateHeartCount(int count)
	{
		topObject.HeartText.text = count.ToString();
		if (count >= CommonDefine.MAX_HEART_COUNT)
		{
			topObject.HeartChargeTime.text = "FULL";
		}
	}

	private void OnUpdateCoinCount(int count)
	{
		topObject.CoinText.text = count.ToString();
	}

	/// <summary>
	/// Ignored during a limited-time heart period so it does not overwrite the infinity display. A
	/// negative remaining time is shown as 0.
	/// </summary>
	private void ResetHeartRemain(long remains)
	{
		if (Singleton<GameService>.Instance.IsRemainHeartLimitedTime)
			return;

		topObject.HeartEvent.SetActive(false);
		topObject.HeartInfinity.SetActive(false);
		topObject.HeartText.gameObject.SetActive(true);
		if (GameService.Inventory[ItemId.Heart].Count >= CommonDefine.MAX_HEART_COUNT)
		{
			topObject.HeartPlus.SetActive(false);
			topObject.HeartChargeTime.text = "FULL";
		}
		else
		{
			topObject.HeartPlus.SetActive(true);
			topObject.HeartChargeTime.text = StringHelper.ChargeTimeStringByMinute(remains <= 0 ? 0 : remains);
		}
	}

	/// <summary>
	/// During the limited period the count and plus sign are hidden, the infinity icon shows and
	/// the label shows the period's remaining time; HeartEvent is shown only when the user's
	/// OnFreeEvent flag is set.
	/// </summary>
	private void ResetHeartRemainLimitedTime(long remains)
	{
		if (Singleton<GameService>.Instance.IsRemainHeartLimitedTime)
		{
			topObject.HeartEvent.SetActive(Singleton<UserManager>.Instance.userData.OnFreeEvent);
			topObject.HeartInfinity.SetActive(true);
			topObject.HeartText.gameObject.SetActive(false);
			topObject.HeartPlus.SetActive(false);
			topObject.HeartChargeTime.text = StringHelper.ChargeTimeString(remains);
		}
		else
		{
			topObject.HeartEvent.SetActive(false);
			topObject.HeartInfinity.SetActive(false);
			topObject.HeartText.gameObject.SetActive(true);
			if (GameService.Inventory[ItemId.Heart].Count >= CommonDefine.MAX_HEART_COUNT)
			{
				topObject.HeartChargeTime.text = "FULL";
			}
		}
	}
	
	public override void OnFinishLoginToHSP(LoginType loginType)
	{
		Logger.Log(string.Format("[CommonSceneHandler] Login Finished: {0}", loginType));

		switch (loginType)
		{
			case LoginType.Facebook:
				UserData userData = Singleton<UserManager>.Instance.userData;
				// The callback is empty, so the refresh result is not used here.
				userData.RefreshFacebookConnection((s) =>
				{
				});

				// [BM] 페이스북 계정에 연결한 기록. 로컬 시간 기준으로 가입 후 24시간 내일 경우
				if(GameDataHelper.GetElapsedDaysFromFirstLogin() < 1){
					Singleton<ObservableNetworkClient>.Instance.SendFBAppEvent ("COHORT_Connected User to Facebook within 1Day");
				}

				//Singular
				Singleton<ObservableNetworkClient>.Instance.SendEventToSingular ("Facebook Login");
				break;
		}
	}
	
	public override void OnFailToLoginHSP(LoginType loginType, int errCode)
	{
		
	}

	/// <summary>
	/// autoStart is consumed once: when it is set, gameMode survives this reset and the flag is
	/// cleared; otherwise gameMode goes back to None.
	/// </summary>
	public void ResetCommonSceneData()
	{
		this.selectChapter = -1;
		this.SelectedStageNo = -1;

		this.nextChapter = -1;
		this.nextStage = -1;
		
		if (autoStart == false)
			gameMode = GameMode.None;
		else
		{
			autoStart = false;
		}

		this.IsOpenDiaryPopupController = false;
	}

	public void ResetTopPanelDepth(int startDepth)
	{
		// All four panels share startDepth - 10 (100 gives 90), and sorting order is turned off,
		// undoing StartMoveCoin's raised depth.
		var depth = startDepth - 10;
		this.topObject.TopPanel.depth = depth;
		
		this.Gold.depth = depth;
		this.Heart.depth = depth;
		this.Ruby.depth = depth;
		
		Gold.useSortingOrder = false;
		Heart.useSortingOrder = false;
		Ruby.useSortingOrder = false;
    }

	/// <summary>
	/// Child buttons change only when enabling; disabling hides the whole panel and leaves their
	/// states as they were.
	/// </summary>
	public void SetActiveTopPanel(bool enable, bool coinEnable = true, bool heartEnable = true, bool rubyEnable = true)
	{
		topObject.TopPanel.gameObject.SetActive(enable);
		if (enable)
		{
			topObject.CoinButton.gameObject.SetActive(coinEnable);
            topObject.HeartButton.gameObject.SetActive(heartEnable);
            topObject.RubyButton.gameObject.SetActive(rubyEnable);
		}
	}

	/// <summary>
	/// Only Coin maps to an action; for other ids nothing opens after the popup. With alerting on,
	/// the action runs from the system popup; with alerting off, it runs straight away.
	/// </summary>
	public void OpenShop(ItemId itemId, bool alertNotEnoughItemPopup = true)
	{
		Action OnResultPopupAction = null;
		switch (itemId)
		{
			case ItemId.Coin:
				OnResultPopupAction = OpenCoinShop;
				break;
		}

		if (alertNotEnoughItemPopup)
		{
			var message = string.Empty;
			switch (itemId)
			{
				case ItemId.Coin:
					message = Momo.Localization.Get("system_error_notenoughcoin");
					break;
			}

			PopupManager.Instance.OpenSystemPopup(Momo.Localization.Get("system_error_notenoughcoin"), OnResultPopupAction);
		}
		else
		{
			OnResultPopupAction?.Invoke();
		}
	}

	public void OnBuyCoinBtn()
	{
		this.OpenCoinShop ();
	}
	/// <summary>
	/// async void: offline shows the unavailable popup and stops. Otherwise it awaits the coin shop
	/// item query and opens the shop bound to its contents, or shows an error popup if the query
	/// fails.
	/// </summary>
	public async void OpenCoinShop()
	{
		if (ObservableNetworkClient.ShowNotAvailablePopupOnOffline()) {
			return;
		}
		var queryResult = await Singleton<MPServiceFacade>.Instance.Request("queryCoinShopItemList");
		if (queryResult.IsSuccess) {
			PopupManager.Instance.OpenPopup<GoldShopPopupController> ("GoldShopPopupController", (popup) => {
				if (popup == null) {
					return;
				}
				popup.IsExpandGoods = false;
				popup.Bind (queryResult.GetContents<CoinShop>());
				// Reported only within the first day since first login.
				if(GameDataHelper.GetElapsedDaysFromFirstLogin() < 1){
					Singleton<ObservableNetworkClient>.Instance.SendFBAppEvent ("BM Visit Shop within 1 day_Times");
				}
			});
		} else {
			PopupManager.Instance.OpenSystemPopup(Momo.Localization.Get("system_error_C042002"));
		}
	}

	public void OnBuyHeartBtn()
	{
		this.OpenHeartShop ();
	}

	public void OpenHeartShop()
	{
		// Unlike the coin shop, this opens without an offline check.
		PopupManager.Instance.OpenPopup<HeartShopPopupController>(nameof(HeartShopPopupController), (popup) =>
		{
			if (popup == null)
				return;
            
            popup.SetHeartShopPopupController();
		});
	}
	
	public void OnBuyRubyBtn()
	{
		OpenRubyShop (false);
	}
	
	public void OpenRubyShop(bool showFullList = false)
	{
		if (ObservableNetworkClient.ShowNotAvailablePopupOnOffline())
			return;
	}

	/// <summary>
	/// Stores the stage to start next; ResetCommonSceneData clears all three values.
	/// </summary>
	public void SetAutoStart(int nextChapter, int nextStage, bool autoStart){
		this.nextChapter = nextChapter;
		this.nextStage = nextStage;
		this.autoStart = autoStart;
	}

	protected override void OnEscapeFromScene ()
	{

	}

	// 페이스북 친구 정보 목록. 보조석에 들어감
	public void UpdateFacebookFriendList(List<FriendInfo> networkInfoList){

		// Cleared first, so null input or a missing Facebook login leaves the list empty.
		this.friendInfoList.Clear ();
		
		if (networkInfoList != null && MPServiceFacade.Platform.IsLoggedIn (LoginType.Facebook)) {
			foreach (var info in networkInfoList) {
				this.friendInfoList.Add (new FacebookStageUI.FriendStageInfo (info));
			}
		}			
	}

	/// <summary>
	/// Invokes the callback with null instead of requesting notices; a null callback does nothing.
	/// </summary>
	public void RequestGetNoticeList(System.Action<GetNoticeList> onEntered){
		//공지사항 팝업 제거 (출시2 버전과 AMT시각 정책상 사용 불가 엣지케이스)
		if (onEntered == null)
		{

		}else
			onEntered.Invoke(null);
	}

	/// <summary>
	/// Plays "TransitionScene_0" + index (1 gives "TransitionScene_01"). The coroutine freezes the
	/// clip after 0.53 s so the screen stays covered. The returned closure resumes the clip and
	/// hides the cover once it ends. Touch is blocked under a separate key for each phase.
	/// </summary>
	public Action<System.Action> TransitionScene(int animationIndex, System.Action onComplete = null)
	{
		IsTransitionScene = true;
		transitionScene.SetActive (true);
		StartCoroutine(OnTransitionScene ("TransitionScene_0" + animationIndex, onComplete));
		
		Action<System.Action> func = (onRealRealComplete) =>
		{
			var anim = transitionScene.GetComponentInChildren<Animation> ();
			foreach (AnimationState item in anim) {
				item.speed = 1f;
			}

			Singleton<TouchController>.Instance.BlockedTouch ("TransitionSceneFinished");
			// The delay is the default clip's length minus the 0.53 s already played before the
			// freeze.
			DelegationWorker.CreateReservedJob (anim.clip.length - 0.53f, () => {
				Singleton<TouchController>.Instance.ReleasedTouch ("TransitionSceneFinished");
				transitionScene.SetActive (false);
				IsTransitionScene = false;
	
				if (onRealRealComplete != null)
				{
					onRealRealComplete();
				}
			});
		};
		return func;
	}

	public void ShowPopupOnLoading()
	{
		if (null == SceneController.Loading)
		{
			return;
		}
		SceneController.Loading.ShowPopupLayer();
		// One above the loading camera puts this scene's UI in front of the loading screen;
		// ResetCameraState undoes it.
		LinkedCamera.depth = SceneController.Loading.LinkedCamera.depth + 1;
	}
	
	public void ResetCameraState()
	{
		LinkedCamera.depth = this.cameraDepthOnAwake;
	}
	
	private IEnumerator OnTransitionScene(string animationName, System.Action onComplete)
	{
		Singleton<TouchController>.Instance.BlockedTouch ("TransitionScene");
		Animation anim = transitionScene.GetComponentInChildren<Animation> ();
		// A clip already playing is left alone rather than restarted.
		if (!anim.isPlaying) {
			anim[animationName].time = 0f;
			anim[animationName].speed = 1f;
			anim.Stop ();
			anim.Play(animationName);
		}
		yield return new WaitForSeconds (0.53f);

		// Speed 0 freezes the cover in place until the TransitionScene closure sets it back to 1.
		foreach (AnimationState item in anim) {
			item.speed = 0f;
		}

		// Waiting until the end of the frame lets the frozen pose render before touch is released
		// and onComplete runs.
		yield return new WaitForEndOfFrame ();

		Singleton<TouchController>.Instance.ReleasedTouch ("TransitionScene");
		if (onComplete != null)
		{
			onComplete ();
		}
	}

	public void TutorialResister(OutGameTutorial index, TutorialArrow target, int targetIndex = 0)
	{
	}

	public void TutorialSkip()
	{
		// Stops the controller, creating it first if needed through the lazy getter.
		this.TutorialController.Stop();
	}

	private IEnumerator OnTutorialEnd(OutGameTutorial index, System.Action onFinished = null)
	{
		// Waits one frame before logging and running onFinished.
		yield return true;

		Logger.Log ("Tutorial Ended Checked.");
		if (onFinished != null)
		{
			onFinished();
		}
	}

	public bool IsNewTransport(int transportId)
	{
		// New-transport marks are stored per user ID as a comma-separated id list. With "3, 7" and
		// id 7, the trimmed "7" matches and the result is whether transport 7 is owned.
		var transportMark = Momo.MomoPrefs.GetString(string.Format("NewTransportMark{0}", Singleton<UserManager>.Instance.userData.UserID), string.Empty);
		var transportLabel = transportMark.Split(',');
		foreach (var id in transportLabel.Select(s => s.Trim()))
		{
			if (string.Equals(id, transportId.ToString()))
			{
				return GameDataHelper.HasTransport(transportId);
			}
		}

		return false;
	}
	public bool HasNewTransport
	{
		get
		{
			var transportMark = Momo.MomoPrefs.GetString(string.Format("NewTransportMark{0}", Singleton<UserManager>.Instance.userData.UserID), string.Empty);
			var transportLabels = transportMark.Split(',');
			// Blank and non-numeric entries are skipped; true if any listed id is owned.
			return transportLabels.Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s)).Any(s =>
			{
				var id = 0;
				return Int32.TryParse(s, out id) && GameDataHelper.HasTransport(id);
			});
		}
	}

	/// <summary>
	/// Rewrites the list without transportId, dropping blanks and non-numeric entries: "3, 7,x"
	/// with 7 popped becomes "3". Listeners are then notified through NotiCenter.
	/// </summary>
	public void PopNewTransportMark(int transportId)
	{
		var key = string.Format("NewTransportMark{0}", Singleton<UserManager>.Instance.userData.UserID);
		var stringBuilder = new StringBuilder(128);
		var transportMark = Momo.MomoPrefs.GetString(key, string.Empty);
		var transportLabels = transportMark.Split(',');
		foreach (var s in transportLabels.Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s)))
		{
			var id = 0;
			if (Int32.TryParse(s, out id) && transportId != id)
			{
				if (stringBuilder.Length == 0)
				{
					stringBuilder.Append(s);
				}
				else
				{
					stringBuilder.AppendFormat(",{0}", s);
				}
			}
		}
		Momo.MomoPrefs.SetString(key, stringBuilder.ToString());
		Momo.NotiCenter.Instance.Notify(Momo.NotiCenter.eNotification.OnUpdateNewTransportMark);
	}

#region Etc
	public void OpenGaragePopup(System.Action onFinishedLoad = null)
	{
		AudioController.Play(AudioNames.Lobby.SceneSwitch);

		if (null != SceneController.Common)
		{
			// The cover closes first; the garage opens behind it and the stored closure reveals it
			// once the popup is bound.
			onDisappearTransitionScene = SceneController.Common.TransitionScene (1, () =>
			{
				PopupManager.Instance.OpenPopup<GaragePopupController> ("GaragePopupController", (popup) => {
					if (popup != null) {
						popup.Bind (false);
						DisappearTransionScene (null);

						if (onFinishedLoad != null) {
							onFinishedLoad ();
						}
					}        
				});
			});
		}
	}
	
	private void DisappearTransionScene(System.Action onComplete = null)
	{
		// Cleared after the call so a second call does nothing.
		if (onDisappearTransitionScene != null)
		{
			onDisappearTransitionScene(onComplete);
			onDisappearTransitionScene = null;
		}
	}


	protected override void OnApplicationPause (bool pauseStatus)
	{
	}

	private void OnApplicationQuit() {
		// Quits without scheduling when user data is not loaded or hearts are time-limited.
		if (Singleton<UserManager>.Instance == null || Singleton<UserManager>.Instance.userData == null) {
			return;
		}

		if (Singleton<UserManager>.Instance.userData.IsTimeLimitedHeart)
			return;

		registerHeartFullNotification ();
	}

	private void cancelRegisteredHeartFullNotification () {
		HSPController.Platform.CancelRegisteredNotification ("HEART_FULL_NOTIFICATION");
	}

	#endregion

	/// <summary>
	/// async void: onBegin runs before the request and onFinished after it completes; the returned
	/// LobbyInfo is not used here.
	/// </summary>
	public async void GetLobbyMainInfo(Action onBegin = null, Action onFinished = null)
    {
		onBegin?.Invoke();

		var result = await MPServiceFacade.Network.Request<LobbyInfo>("GetLobbyInfo");

		onFinished?.Invoke();
    }
    
#region Popup
    /// <summary>
    /// Starts offer timers at stage 10 and stage 29 if they are not yet started. When online and
    /// the purchasable list updates, each unshown offer still inside
    /// Times.SpecialOfferAvailableHours opens in turn, each awaited until closed. Data is saved and
    /// synced whether or not popups showed, then onClosed runs.
    /// </summary>
    public async Task ShowSpecialOfferPopupIfNeeded(Action onClosed = null)
    {
		var playerContext = GameDataHelper.GetActiveContext ();
		int stageNo = Singleton<UserManager>.Instance.userData.CurrentStageNo;

		var shouldStartToCountSpecialOffer1InGameTime = (stageNo >= 10);
		var shouldStartToCountSpecialOffer2InGameTime = (stageNo >= 29);

		if (shouldStartToCountSpecialOffer1InGameTime && !playerContext.is_special_offer1_started)
			playerContext.special_offer1_start_time = DateTime.Now;
		if (shouldStartToCountSpecialOffer2InGameTime && !playerContext.is_special_offer2_started)
			playerContext.special_offer2_start_time = DateTime.Now;
		
		var isNetworkOffline = ObservableNetworkClient.IsNetworkOffline;
		if (!isNetworkOffline) {
			var updateResult = await MPServiceFacade.Platform.UpdatePurchasableItemList ();
			if (updateResult.Result.IsSuccess) {
				if (!playerContext.is_special_offer1_shown) {
					// Elapsed hours since the offer started: a start 5 hours ago gives 5, compared
					// against Times.SpecialOfferAvailableHours.
					var passedTime1 = DateTime.Now - playerContext.special_offer1_start_time;
					var passedHours1 = passedTime1.TotalHours;
					if (passedHours1 < Times.SpecialOfferAvailableHours) {
						var tcs1 = new TaskCompletionSource<bool> ();
						var lobbyScene = SceneController.Lobby;
						lobbyScene?.OpenSpecialOffer1Popup (updateResult, () =>
						{
							tcs1.SetResult (true);
						});
						// Waits for the popup's close callback, so offer 2 cannot open over offer
						// 1.
						await tcs1.Task;
					}
				}

				if (!playerContext.is_special_offer2_shown) {
					var passedTime2 = DateTime.Now - playerContext.special_offer2_start_time;
					var passedHours2 = passedTime2.TotalHours;
					if (passedHours2 < Times.SpecialOfferAvailableHours) {
						var tcs2 = new TaskCompletionSource<bool> ();
						var lobbyScene = SceneController.Lobby;
						lobbyScene?.OpenSpecialOffer2Popup (updateResult, () =>
						{
							tcs2.SetResult (true);
						});
						await tcs2.Task;
					}
				}

				{
					var lobbyScene = SceneController.Lobby;
					lobbyScene?.UpdateSpecialOfferEventButton ();
				}
			}
		}

		DorroRa.Repository.Data.save();
		await MPServiceFacade.Network.Request<DataSync> ("SyncGameData", new DataSync{ForceToServer = false});
		onClosed?.Invoke();
    }
    
    public void ShowTransportRewardPopupIfNeeded(Action onClosed = null)
    {
        // Touch stays blocked through the one-frame wait until the popup binds or no reward is
        // found.
        Singleton<TouchController>.Instance.BlockedTouch("ShowTransportRewardPopupIfNeeded");
        UniRx.Observable.NextFrame(FrameCountType.Update)
            .Subscribe(_ =>
            {
                if (Singleton<UserManager>.Instance.HasReceivedAchievementReward())
                {
                    PopupManager.Instance.OpenPopup<TransportRewardPopupController>("UITransportRewardPopupController", bindingPopup =>
                    {
                        Singleton<TouchController>.Instance.ReleasedTouch("ShowTransportRewardPopupIfNeeded");
                        bindingPopup.BindNextReward();
                    }, null, () =>
                    {
                        // With a reward, onClosed runs when the popup closes rather than when it
                        // opens.
                        onClosed?.Invoke();
                    });
                }
                else
                {
                    Singleton<TouchController>.Instance.ReleasedTouch("ShowTransportRewardPopupIfNeeded");
                    onClosed?.Invoke();
                }
            });
    }

    #region UpdateNotice

    public UpdateNoticeReward UpdateReward { get; set; }

    public void ShowUpdateNoticePopupIfNeeded(Action next = null)
    {
        // Calls next straight away without showing anything.
        next?.Invoke();
    }

    #endregion
#endregion

    #region TopMenu Methods
    /// <summary>
    /// Returns the clip length so callers can wait for the menu to finish animating; returns 0 if
    /// the clip is missing.
    /// </summary>
    public float PlayTopAnimation(bool isIn)
    {
	    var animationString = isIn ? "Anim_Lobby_TopMenu_In" : "Anim_Lobby_TopMenu_Out";
	    var animationClip = topObject.TopAnimation.GetClip(animationString);
	    if (null != animationClip)
	    {
		    topObject.TopAnimation.clip = animationClip;
		    topObject.TopAnimation.Play();
		    return animationClip.length;
	    }

	    return 0.0f;
    }

    public void SetActiveTopButtons(bool isActive)
    {
        // Only coin and heart are toggled; the ruby button keeps its state.
        topObject.CoinButton.isEnabled = isActive;
        topObject.HeartButton.isEnabled = isActive;
    }
#endregion
}
