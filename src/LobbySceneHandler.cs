/*
 * Runs the lobby scene of a stage-based game. When the scene is prepared it wires notifications,
 * reactive subscriptions, tutorial arrows and touch handling. The lobby is then entered in two
 * steps: GetLobbyMainInfo syncs data with the server and loads a chapter, and CheckedLobby plays
 * the entrance and button animations, any stage-clear animation and a chain of follow-up popups,
 * and may auto-open the next stage's start popup. RefreshLobby runs both steps again with
 * IsRefreshedLobby set, which closes every popup first and skips the one-time prompts. Touch is
 * blocked under named keys while these sequences run. Shared flow state such as ActivatedStage,
 * AutoStart and ActivedPlayButton lives on SceneController.Common.
 */
using DorroRa;
using static DorroRa.Config;
using DorroRa.Data;
using DorroRa.Network;
using static DorroRa.Repository;
using DorroRa.Scene;
using DorroRa.Service;
using DorroRa.Service.Contents;
using DorroRa.UI;
using Momo;
using MiniJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using System.Threading.Tasks;

public class LobbySceneHandler : SceneHandler
{
    /// <summary>
    /// Assigned in the scene. Its LobbyTouchHandler becomes the active touch handler, and its
    /// ScrollViewRoot is shown or hidden by SetActiveChapterList.
    /// </summary>
    [SerializeField]
    ChapterListView _chapterListView;
    public ChapterListView chapterListView { get { return _chapterListView; } }

    /// <summary>
    /// Looked up lazily from the chapter list's scroll root in InitializeSceneHandler. Its
    /// scrolling value drives both the button root's alpha and the chapter list's drag handling.
    /// </summary>
    UIChapterScrollView uiChapterScrollView;

    [SerializeField]
    Camera _cam;
    public Camera cam { get { return _cam; } }

    /// <summary>
    /// Set only by LoadMapData, from the level index passed to it.
    /// </summary>
    GameMode _mode;
    public GameMode mode { get { return _mode; } }

    /// <summary>
    /// Becomes true when OnCheckedLobby reports back to CheckedLobby. Until then, a back press with
    /// no popup open does nothing.
    /// </summary>
    bool isStarted = false;
    public bool IsStarted { get { return isStarted; } }

    /// <summary>
    /// Set true while dismissed sessions are restored in OnNetworkRestored, and cleared in that
    /// callback whatever the result.
    /// </summary>
    bool lockToRefreshHeart = false;
    public bool LockToRefreshHeart
    {
        get { return lockToRefreshHeart; }
        set { lockToRefreshHeart = value; }
    }

    /// <summary>
    /// Restarted together every 2.5 seconds by _newBadgeSync, so all NEW badges pulse in step.
    /// </summary>
    [SerializeField]
    Animation[] _newBadgeAnimations;

    /// <summary>
    /// Holds the closing callback returned by TransitionScene in OpenDiaryPopup.
    /// DisappearTransionScene invokes it once and then clears it.
    /// </summary>
    Action<Action> onDisappearTransitionScene;

    ReactiveProperty<bool> isNewSoundTrack = new ReactiveProperty<bool>();
    public bool IsNewSoundTrack
    {
        get { return isNewSoundTrack.Value; }
        private set { isNewSoundTrack.Value = value; }
    }

    // NEW배지 EventType의 Event캘린더 Object
    [SerializeField]
    GameObject newBottomEvent;

#pragma warning restore 0649

    /// <summary>
    /// Stage map data filled by LoadMapData and passed to LoadIngameFromLobby when the first stage
    /// starts.
    /// </summary>
    Dictionary<string, object> inGameMapTable = new Dictionary<string, object>();
    /// <summary>
    /// -1 means no Space-key replay is in progress. UpdateData sets it to the chapter's first stage
    /// on the first press and advances it by one on each press.
    /// </summary>
    int currTestLevel = -1;

    /// <summary> Account mapping용 ButtonSection 제거에 따른 값 수정 </summary>
    public GameObject ButtonSection { get { return buttonSectionAnimation.gameObject; } }
    public Dictionary<string, object> InGameMapTable { get { return inGameMapTable; } }
    public bool IsDailybonusEventEnabled { get; set; }
    public bool PlayMusicPlayerTutorial { get; set; }

    [SerializeField]
    MPUIButton facebookButton;

    [SerializeField, Space(10.0f)]
    MPUIButton constellationButton;

    [SerializeField, Space(10.0f)]
    Animation buttonSectionAnimation; //버튼 관련 게임 오브젝트

    [SerializeField]
    private UILobbyButton LobbyBtn_garage;

    [SerializeField]
    private UILobbyButton LobbyBtn_constellation;

    [SerializeField]
    public GameObject garageNewObject;

    [SerializeField]
    public GameObject _mailBoxNewBadge;

    [SerializeField]
    GameObject diaryNewBadge;

    /// <summary>
    /// Repositioned after every change to event button visibility, so the grid layout follows the
    /// set of buttons now shown.
    /// </summary>
    [SerializeField, Space(10.0f)]
    UIGrid eventButtonGrid;

    [SerializeField]
    UIDailybonusEventButton dailybonusEventButton;

    [SerializeField]
    SpecialOfferLobbyButton specialOfferButton1;

    [SerializeField]
    SpecialOfferLobbyButton specialOfferButton2;

    [SerializeField, Space(10.0f)]
    TutorialCutoutUIInfo tutorialCutoutInfo;
    public TutorialCutoutUIInfo TutorialCutoutInfo { get { return tutorialCutoutInfo; } }

    /// <summary>
    /// The clear-star animation flies to the constellation button's world position.
    /// </summary>
    public Vector3 ChapterClearStarAnimationEndPoint { get { return constellationButton.transform.position; } }

    [SerializeField]
    Animation lobbyEntranceAnimation;

    /// <summary>
    /// ActivateSceneHandler and DeactivateSceneHandler play the button section in or out animation
    /// only when no outgame tutorial is running, this flag is false and IsNeedButtonsAnimation is
    /// true.
    /// </summary>
    public bool IsPlayingMovePlanet;
    /// <summary>
    /// OnCheckedLobby clears this while it waits on the transport reward popup and sets it again
    /// afterwards. Activate and deactivate calls during that wait therefore skip the button
    /// animation.
    /// </summary>
    public bool IsNeedButtonsAnimation;
    /// <summary>
    /// True while RefreshLobby rebuilds the lobby. OnCheckedLobby then closes all popups first, and
    /// it skips the transport reward popup, the tutorial check and the Facebook or review prompts.
    /// It stays true until InitializeSceneHandler resets it.
    /// </summary>
    public bool IsRefreshedLobby { get; set; }
    public UIStarBoxButton uiStarBox;
    public UIWidget AlphaControlButtonRoot;
#pragma warning restore 0649

    /// <summary>
    /// Cached on first use by SetActiveLobbyButtons. It includes inactive children, so buttons
    /// hidden at that moment are still toggled later.
    /// </summary>
    MPUIButton[] lobbyButtons;
    /// <summary>
    /// Set from the stage-clear callback when the deco animation reports that it opened something.
    /// It adds a wait of fDelayTimeAutoStart (0.5 s) before the start popup is auto-opened.
    /// </summary>
    bool isDelayTime = false;
    float fDelayTimeAutoStart = 0.5f;
    /// <summary>
    /// Re-entry guard for SynchronizeOfflinePlay. It is set before RefreshLobby starts and cleared
    /// in its callback, on success or failure.
    /// </summary>
    bool synchronizingOfflinePlay = false;

    /// <summary>
    /// Loads chapter and constellation data and enters the lobby before the base PreStart. Each
    /// NotiCenter receiver is notified right after registering, so the garage and diary badges show
    /// the current state without waiting for a change.
    /// </summary>
    public override void PreStart()
    {
        ChapterManager.Instance.ReadChapterData();
        ChapterManager.Instance.ReadConstellationData();
        UserManager.Instance.EnterLobby();
        PopupManager.Instance.Initialize();
        // The transport reward popup controller is fetched and deactivated at once, so it stays
        // hidden until ShowTransportRewardPopupIfNeeded shows it.
        PopupManager.Instance.GetController<TransportRewardPopupController>("UITransportRewardPopupController", (controller) => { controller.gameObject.SetActive(false); });

        NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnUpdateNewTransportMark, SetGarageNewMark);
        NotiCenter.Instance.Notify(NotiCenter.eNotification.OnUpdateNewTransportMark);

        NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnUpdateNewDiaryMark, SetDiaryNewMark);
        NotiCenter.Instance.Notify(NotiCenter.eNotification.OnUpdateNewDiaryMark);

        NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnUITouched, () => { indicator_off(); });

        // Every mail count change toggles the mailbox badge and re-evaluates the event NEW badge
        // through UpdateMailCount. AddTo(this) ends the subscription when this component is
        // destroyed.
        GameService.MailBox.MailCountAsObservable()
            .Subscribe(c => { _mailBoxNewBadge.SetActive(c > 0); UpdateMailCount(); }).AddTo(this);

        GameService.Instance.UpdateAllAchievement();
        GameService.Instance.UpdateMountTransportInfo();
        UserManager.Instance.userData.ReserveOpenUserReviewRequest();
        StartCoroutine(_newBadgeSync());

        if (SceneController.Common != null)
        {
            // Stage numbers of zero or below are ignored, so the garage and diary button states
            // update only for a real active stage.
            SceneController.Common.ActivatedStageObservable.Subscribe(activeStage =>
            {
                if (activeStage > 0)
                {
                    UpdateButtonStatus(activeStage);
                }
            }).AddTo(this);
        }

        base.PreStart();
    }

    IEnumerator _newBadgeSync()
    {
        // The loop never exits on its own. It ends only when Unity stops the coroutine, for
        // example when this object is disabled or destroyed.
        while (true)
        {
            yield return new WaitForSeconds(2.5f);

            for (int i = 0; i < _newBadgeAnimations.Length; ++i)
            {
                var c = _newBadgeAnimations[i];
                // Stop before Play rewinds each clip. Without it, Play on a clip that is still
                // running would not restart it, and the badges would drift out of step.
                c.Stop();
                c.Play();
            }
        }
    }

    /// <summary>
    /// Resets the touch and button state left from the previous scene. It links this handler to
    /// HSPController (only when logged in) and to the network client, and ReleaseSceneHandler
    /// undoes both links by name. Registers tutorial arrows, hides the offer buttons until the
    /// server confirms them, and subscribes to chapter scrolling.
    /// </summary>
    public override bool InitializeSceneHandler()
    {
        CommonSceneHandler.PlayBgm(AudioNames.BGM.Lobby);

        ChapterManager.Instance.Initialize();

        TouchController.Instance.Reset();
        MPUIButton.Reset();

        if (HSPController.IsLoggedIn)
        {
            HSPController.Instance.LinkSceneHandler(this);
        }

        ObservableNetworkClient.Instance.LinkSceneHandler(this);
        TouchController.Instance.SetTouchHandler(chapterListView.LobbyTouchHandler);
        chapterListView.LobbyTouchHandler.Reset();

        if (SceneController.Common != null)
        {
            SceneController.Common.ResetCameraState();
            // The daily bonus and constellation buttons carry the TutorialArrow components that
            // the DailyBonus and MusicPlayer outgame tutorials point at.
            SceneController.Common.TutorialResister(OutGameTutorial.DailyBonus, dailybonusEventButton.gameObject.GetComponent<TutorialArrow>());
            SceneController.Common.TutorialResister(OutGameTutorial.MusicPlayer, constellationButton.gameObject.GetComponent<TutorialArrow>());
        }

        Input.multiTouchEnabled = true;

        if (dailybonusEventButton != null)
        {
            dailybonusEventButton.InitAwake();
        }

        // Both offer buttons start hidden. UpdateSpecialOfferEventButton shows one only after the
        // server's product list and the local purchase and time state allow it.
        if (specialOfferButton1 != null) { specialOfferButton1.gameObject.SetActive(false); }
        if (specialOfferButton2 != null) { specialOfferButton2.gameObject.SetActive(false); }

        SetActiveFacebookButton(false);

        if (uiChapterScrollView == null)
        {
            uiChapterScrollView = chapterListView.ScrollViewRoot.GetComponent<UIChapterScrollView>();
        }
        if (uiChapterScrollView != null)
        {
            // A scroll value of 0.4, for example, sets the button root alpha to 0.4 and passes 0.4
            // to the chapter list's drag handler, so the buttons fade as the chapters scroll.
            uiChapterScrollView.uniRxChapterScrollingValue.Subscribe((value) =>
            {
                if (AlphaControlButtonRoot != null)
                {
                    AlphaControlButtonRoot.alpha = (float)value;
                }
                if (chapterListView != null)
                {
                    chapterListView.OnDragScrollView((float)value);
                }
            }).AddTo(this);
        }

        // Called once directly for the current state, then again each time the collection reward
        // flag emits. This subscription is tied to ReleaseDisposable rather than to the component.
        SetGarageNewMark();
        UserManager.Instance.userData.HasTransportCollectionReward.Subscribe(_ => SetGarageNewMark()).AddTo(ReleaseDisposable);

        IsRefreshedLobby = false;

        if (SceneController.Common != null)
        {
            OutGameTutorialController.Reset();
        }

        return base.InitializeSceneHandler();
    }

    /// <summary>
    /// Unlinks by this GameObject's name, matching the links made in InitializeSceneHandler.
    /// </summary>
    public override void ReleaseSceneHandler()
    {
        if (HSPController.IsLoggedIn)
        {
            HSPController.Instance.UnlinkSceneHandler(name);
        }

        ObservableNetworkClient.Instance.UnlinkSceneHandler(name);

        base.ReleaseSceneHandler();
    }

    /// <summary>
    /// Anchor transforms that _moveIndicator reparents the indicator pivot onto.
    /// _indicatorOffTarget is where indicator_off parks it.
    /// </summary>
    [SerializeField]
    Transform _constellationTarget;
    [SerializeField]
    Transform _spaceshipTarget;
    [SerializeField]
    Transform _dailyBonusTarget;
    [SerializeField]
    Transform _coinShopTarget;
    [SerializeField]
    Transform _indicatorOffTarget;
    [SerializeField]
    GameObject _indicatorPivot;

    /// <summary>
    /// Restores what DeactivateSceneHandler took away: the chapter list, the button section
    /// in-animation, the lobby touch handler and the enabled lobby buttons. It then shows the
    /// transport reward popup if one is due.
    /// </summary>
    public override void ActivateSceneHandler()
    {
        SetActiveChapterList(true);

        if (!OutGameTutorialController.IsProcessing && !IsPlayingMovePlanet && IsNeedButtonsAnimation)
        {
            PlayButtonSectionAnimation(true);
        }

        TouchController.Instance.SetTouchHandler(chapterListView.LobbyTouchHandler);
        chapterListView.LobbyTouchHandler.Reset();
        TouchController.Enabled = true;

        SetActiveLobbyButtons(true);

        SceneController.Common.ShowTransportRewardPopupIfNeeded();

        base.ActivateSceneHandler();
    }

    /// <summary>
    /// Acts only when a popup is current. A full-screen popup hides the chapter list behind it, and
    /// the lobby touch handler is removed unless the popup reports IsNeedTouchHandler.
    /// </summary>
    public override void DeactivateSceneHandler()
    {
        var currPopup = PopupManager.Instance.GetCurrentPopup<PopupController>();

        if (currPopup != null)
        {
            if (currPopup.IsFullScreen)
            {
                SetActiveChapterList(false);
            }

            if (!OutGameTutorialController.IsProcessing && !IsPlayingMovePlanet && IsNeedButtonsAnimation)
            {
                PlayButtonSectionAnimation(false);
            }

            if (!currPopup.IsNeedTouchHandler)
            {
                TouchController.Instance.SetTouchHandler(null);
            }
        }

        base.DeactivateSceneHandler();
    }

    public void SetActiveChapterList(bool isActive)
    {
        // Compares first, so SetActive runs only when the state actually changes.
        if (chapterListView.ScrollViewRoot.activeSelf != isActive)
        {
            chapterListView.ScrollViewRoot.SetActive(isActive);
        }
    }

#region `HSPController`에 대한 핸들러
    public override void OnFinishLoginToHSP(LoginType loginType)
    {
        if (ObservableNetworkClient.IsReviewState)
            SetActiveFacebookButton(false);
        else
            SetActiveFacebookButton(!HSPController.Platform.IsLoggedIn(LoginType.Facebook));

        // Logs the login and passes it to the base handler. Afterwards only a log line is added,
        // when the user's HspNumberChanged flag is false.
        Logger.Log("[LobbySceneHandler]OnFinishLoginToHSP - " + loginType);
        base.OnFinishLoginToHSP(loginType);

        // 로그인 성공에 대해 추가로 처리할 것
        var user = UserManager.Instance.userData;
        if (!user.HspNumberChanged)
        {
            Logger.Log("[LobbySceneHandler]OnFinishLoginToHSP, REJECTED by unchanged sno - " + HSPController.Platform.UserID);
            return;
        }
    }

    public override void OnFailToLoginHSP(LoginType loginType, int errCode)
    {
        if (ObservableNetworkClient.IsReviewState)
            SetActiveFacebookButton(false);
        else
            SetActiveFacebookButton(true);

        Logger.LogError(string.Format("[LobbySceneHandler] Login failed: {0}", errCode));
        Logger.LogError("[LobbySceneHandler/OnFailToLoginHSP]" + loginType);

        // 로그인 실패에 대해 추가로 처리할 것
        if (errCode == 3001)
        {
            PopupManager.Instance.OpenPopup<SystemPopupController>(nameof(SystemPopupController), (p) => {
                p.SetSystemPopupController(Localization.Get("system_error_loginfail"));
                p.HideButtons();
            });
        }
    }

    public override void OnCollisionByAccountMapping(LoginType mappingType, long prevSno, Action<LoginType> onSuccess, Action<int> onFail)
    {
        // An open bottom menu is closed before the base class handles the account mapping
        // collision.
        OnCloseBottomMenu();
        base.OnCollisionByAccountMapping(mappingType, prevSno, onSuccess, onFail);
    }
#endregion

    protected override void OnEscapeFromScene()
    {
        // Back presses are ignored while CheckedEscape fails, while a scene transition runs and
        // while an outgame tutorial runs.
        if (!CheckedEscape()) { return; }
        if (null != SceneController.Common && SceneController.Common.IsTransitionScene) { return; }
        if (OutGameTutorialController.IsProcessing) { return; }

        // With a popup open, the type of the open popup decides what happens. Diary and system
        // popups run their own back or X handler. A bottom menu may handle the press itself. The
        // update notice presses its get button. The star box reward popup ignores the press while
        // it opens. Any other popup closes, unless a story is being viewed or an event gift is
        // being received.
        if (PopupManager.Instance.ActivatedPopup)
        {
            if (PopupManager.Instance.IsOpenedPopup(nameof(DiaryPopupController)))
            {
                var popup = PopupManager.Instance.GetCurrentPopup<DiaryPopupController>();
                if (null != popup) { popup.OnBackButton(); }
                else { PopupManager.Instance.CloseCurrentPopup(); }
                return;
            }
            else if (PopupManager.Instance.IsOpenedPopup(nameof(SystemPopupController)))
            {
                var popup = PopupManager.Instance.GetCurrentPopup<SystemPopupController>();
                if (null != popup) { popup.OnXButton(); }
                else { PopupManager.Instance.CloseCurrentPopup(); }
                return;
            }
            else if (PopupManager.Instance.IsOpenedPopup(nameof(BottomMenuController)))
            {
                var popup = PopupManager.Instance.GetCurrentPopup<BottomMenuController>();
                // When ExternalBackBtn returns true, the menu keeps the press and stays open.
                // Otherwise the current popup is closed.
                if (null != popup && popup.ExternalBackBtn()) { return; }
                else { PopupManager.Instance.CloseCurrentPopup(); }
                return;
            }
            else if (PopupManager.Instance.IsOpenedPopup(nameof(UIUpdateNoticePopupController)))
            {
                var popup = PopupManager.Instance.GetCurrentPopup<UIUpdateNoticePopupController>();
                if (null != popup)
                {
                    // Back presses do nothing while IsReceivingItem is true, so the get action
                    // runs only when no item is in flight.
                    if (false == popup.IsReceivingItem)
                        popup.OnClickGetButton();
                }
                else PopupManager.Instance.CloseCurrentPopup();
                return;
            }
            else if (PopupManager.Instance.IsOpenedPopup("UIStarBoxRewardPopupController"))
            {
                // This popup is opened under the name UIStarBoxRewardPopupController but is
                // fetched by the UIRewardPopupController type. While IsOpening is true, the back
                // press is ignored.
                var popup = PopupManager.Instance.GetCurrentPopup<UIRewardPopupController>();
                if (null != popup
                    && popup.IsOpening)
                {
                    return;
                }
                else PopupManager.Instance.CloseCurrentPopup();
            }
            else
            {
                {
                    // Each inner block guards one popup type. A match returns without closing, and
                    // only when neither guard matches does the current popup close.
                    var popup = PopupManager.Instance.GetCurrentPopup<StoryPopupController>();
                    if (null != popup && popup.IsLookingStory)
                    {
                        return;
                    }
                }
                {
                    var popup = PopupManager.Instance.GetCurrentPopup<UIEventPopupController>();
                    if (null != popup
                        && popup.IsReceivingGift)
                        return;
                }

                PopupManager.Instance.CloseCurrentPopup();
            }
        }
        else
        {
            // With no popup open, the quit popup is offered only after CheckedLobby has finished
            // starting the lobby.
            if (isStarted)
            {
                OpenQuitPopup();
            }
        }
    }

    protected override void OnApplicationPause(bool pauseStatus)
    {
        base.OnApplicationPause(pauseStatus);
    }

    /// <summary>
    /// Each Space press replays the clear animation of the next stage in the current chapter, from
    /// NotCleared to Gold. For example, if the chapter spans stages 1 to 15, presses play stages 1
    /// through 15. After stage 15 the counter returns to -1, so the next press starts again from
    /// stage 1 and refreshes the chapter data.
    /// </summary>
    public override void UpdateData()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            var chapterCtrl = ChapterManager.Instance.GetChapterController;

            if(currTestLevel < 0)
            {
                currTestLevel = ZoneDataHelper.GetFirstStageNo(chapterCtrl.GetChapterInfoData.ChapterId);
                chapterCtrl.RefreshChapterData();
            }

            chapterCtrl.LevelClearAnimation(true, currTestLevel, StageClearGrade.NotCleared, StageClearGrade.Gold, ()=> { });
            currTestLevel++;

			int EndStageNo = ZoneDataHelper.GetLastStageNo(chapterCtrl.GetChapterInfoData.ChapterId);
			if(currTestLevel > EndStageNo)
            {
                currTestLevel = -1;
            }
        }

        base.UpdateData();
    }

#region 조각 처리
    public void GetLobbyMainInfo(Action<bool> onAction = null)
    {
        // The indicator is parked before the lobby data reloads.
        indicator_off();

        // InitializeLobbyScene runs inside the callback. onAction receives true once it completes,
        // or false when any exception is thrown. The exception is logged, not rethrown.
        SceneController.Common.GetLobbyMainInfo(null, async () =>
        {
            try
            {
                await InitializeLobbyScene();

                if (null != onAction)
                {
                    onAction(true);
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e.ToString());
                if (null != onAction)
                {
                    onAction(false);
                }
            }
        });
    }

    /// <summary>
    /// Awaits the SyncAll request with ForceToServer false, then awaits the _initializeLobby
    /// coroutine. The chapter is therefore loaded only after the sync reply arrives.
    /// </summary>
    public async Task InitializeLobbyScene()
    {
        {
            var result = await MPServiceFacade.Network.Request<DataSync>("SyncAll", new DataSync
            {
                ForceToServer = false
            });
        }

        await StartCoroutine(_initializeLobby());
    }

    private IEnumerator _initializeLobby()
    {
        // Yields one frame, so the zone and stage sync and the chapter load start on the next
        // frame.
        yield return null;

        UserManager.Instance.userData.SyncCurrentZoneStage();

        int chapterLevel = UserManager.Instance.userData.CurrentZoneNo;

        // A SelectChapter of -1 means no chapter was chosen, and the user's current zone is
        // loaded. Any other value overrides it.
        if (null != SceneController.Common && SceneController.Common.SelectChapter != -1)
        {
            /* FEATURE: 게임에서 서술하는 챕터의 정보는 해당 챕터의 진입(GameMode.Normal) 이후가 되었을때 갱신 대상이 됨 */
            chapterLevel = SceneController.Common.SelectChapter;
        }

        ChapterManager.Instance.LoadChapter(chapterLevel);

        // An empty list clears the reserved new-event sequences and hides the event NEW badge.
        NewEventBadge(new List<int>());
    }

    public void NewEventBadge(List<int> noticeSeqList)
    {
        // The reserved list is cleared before the new values are added. A caller that passes the
        // reserved list itself would have it emptied first, which is why UpdateMailCount passes a
        // copy.
        UserManager.Instance.userData.ReservedNewEventSeqList.Clear();

        bool isNew = false;
        if (noticeSeqList != null && noticeSeqList.Count > 0)
        {
            UserManager.Instance.userData.ReservedNewEventSeqList.AddRange(noticeSeqList);
            isNew = CheckToggleNewEventBadge(noticeSeqList);   // Player Pref 기준 뉴배지 확인.
        }

        newBottomEvent.SetActive(isNew);
    }

    /// <summary>
    /// Reports whether any sequence in seqList is missing from the JSON array stored under
    /// NewEventSeqList. Both sides are compared as strings, because MiniJSON returns integers as
    /// long while seqList holds int. For example, stored [3,5] and seqList {3,5,7} returns true
    /// because of 7, and seqList {3,5} returns false. A missing key returns true. An empty or
    /// non-array stored value returns false.
    /// </summary>
    public bool CheckToggleNewEventBadge(List<int> seqList)
    {
        if (seqList.IsNullOrEmpty())
        {
            return false;
        }

        if (!PlayerPrefs.HasKey("NewEventSeqList"))
        {
            return true;
        }

        // If the stored string is not a JSON array, the as-cast yields null, and the emptiness
        // check below returns false.
        List<object> prefJson = Json.Deserialize(PlayerPrefs.GetString("NewEventSeqList")) as List<object>;

        var hashPrefSeq = new HashSet<string>();
        if (prefJson.IsNullOrEmpty())
        {
            return false;
        }

        foreach (var item in prefJson)
        {
            hashPrefSeq.Add(item.ToString());
        }

        foreach (var item in seqList)
        {
            string strSeq = item.ToString();

            if (hashPrefSeq.Contains(strSeq) == false)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Reads the selected stage (or -1 without a common controller), refreshes the daily bonus
    /// button, requests a Facebook friend update and disables the lobby buttons before
    /// OnCheckedLobby runs. When that coroutine reports back, the lobby is marked started and
    /// scrolling is enabled. The update notice and special offer popups then run in turn. Only
    /// after both does onChecked fire, and either the start popup opens for the returned zone and
    /// stage, or the buttons are re-enabled directly.
    /// </summary>
    public void CheckedLobby(Action onChecked)
    {
        int chapterLevel = -1;

        if (null != SceneController.Common)
        {
            chapterLevel = SceneController.Common.SelectedStageNo;
        }

        UpdateDailybonusEventButton();

        Singleton<MPServiceFacade>.Instance.Request("updateFacebookFriend", "{}");

        SetActiveLobbyButtons(false);
        StartCoroutine(OnCheckedLobby(chapterLevel, (startPopupInfo) =>
        {
            isStarted = true;
            chapterListView.EnabledScrollView = true;

            if (ObservableNetworkClient.IsReviewState)
                SetActiveFacebookButton(false);
            else
                SetActiveFacebookButton(HSPController.Platform.IsLoggedIn(LoginType.Guest));

            Action openPopups = () =>
            {
                SceneController.Common.ShowUpdateNoticePopupIfNeeded(() =>
                {
                    SceneController.Common.ShowSpecialOfferPopupIfNeeded(() =>
                    {
                        onChecked();
                        if (null != startPopupInfo)
                        {
                            OpenStartPopup(startPopupInfo.Item1, startPopupInfo.Item2, () => SetActiveLobbyButtons(true));
                        }
                        else
                        {
                            SetActiveLobbyButtons(true);
                        }
                    });
                });
            };
            openPopups();
        }));
    }

    /// <summary>
    /// Runs the lobby entry with touch blocked under CheckedLobby. In order, it sets the active
    /// stage, plays the entrance and button animations and any stage-clear animation, then handles
    /// the transport reward, tutorial, Facebook, review and heart prompts. It finishes by deciding
    /// whether to auto-open a start popup (Normal mode) or the diary (Bonus mode). onOpened
    /// receives a (chapter, stage) tuple for a start popup, or null otherwise.
    /// </summary>
    IEnumerator OnCheckedLobby(int stageLevel, Action<Tuple<int, int>> onOpened)
    {
        TouchController.Instance.BlockedTouch("CheckedLobby");

        if (IsRefreshedLobby)
        {
            // 새로고침은 모든 팝업을 닫고 시작한다.
            PopupManager.Instance.CloseAllPopup();
        }

        var lastPlayResult = GameService.Instance.LastStagePlayResult;

        // 클리어한 스테이지가 있다면, 해당 스테이지를 클리어하고 나온 최초의 로비인지를 판별
        {
            // If the user just cleared stageLevel, ActivatedStage is the current stage. Otherwise
            // it is the next stage. A missing last play result counts as not newly cleared,
            // through the ?? false.
            if (UserManager.Instance.userData.IsClearStageLevel == true &&
                (lastPlayResult?.IsNewlyCleared(stageLevel) ?? false) == true)
            {
                SceneController.Common.ActivatedStage = UserManager.Instance.userData.CurrentStageNo;
            }
            else
            {
                SceneController.Common.ActivatedStage = UserManager.Instance.userData.NextStageNo;
            }
        }

        // The play button stays inactive while the sequence runs. Each exit path below, including
        // the diary callback in Bonus mode, sets it active again.
        SceneController.Common.ActivedPlayButton = false;

        // Waits the full entrance clip length (0 when there is no clip) before the top panel and
        // buttons appear, then waits the button in-animation length.
        float entranceLen = PlayLobbyEntranceAnimation();

        yield return new WaitForSeconds(entranceLen);

        AnimatedAlpha animatedAlpha = chapterListView.ScrollviewAnimatedAlpha;
        if (animatedAlpha != null) animatedAlpha.alpha = 1f;

        SceneController.Common.SetActiveTopPanel(true);
        SceneController.Common.PlayTopAnimation(true);
        ButtonSection.SetActive(true);
        float len = PlayButtonSectionAnimation(true);

        yield return new WaitForSeconds(len);

        if(uiStarBox!=null) uiStarBox.EnableAnimator(true);

        isDelayTime = false;

        // 스테이지 레벨업 연출
        if (null != lastPlayResult)
        {
            SceneController.Common.ActivatedStage = UserManager.Instance.userData.NextStageNo;

            if (lastPlayResult.StageMode == GameMode.Normal &&
                lastPlayResult.IsClearGradeUpdated &&
                lastPlayResult.Status == StagePlayStatus.Success)
            {
                bool animFinished = false;
                UpdateStageLevel(lastPlayResult.ZoneNo, lastPlayResult.StageNo, lastPlayResult.PrevClearGrade, lastPlayResult.CurrClearGrade, (isDelay) =>
                {
                    isDelayTime = isDelay;
                    animFinished = true;
                    lastPlayResult.ResultConfirmed = true;
                });
                while (false == animFinished)
                    yield return null;
            }
        }

        // After a short pause, IsClearStageLevel is cleared, so a later lobby entry does not treat
        // the same clear as new.
        yield return new WaitForSeconds(0.25f);
        UserManager.Instance.userData.IsClearStageLevel = false;

        TouchController.Instance.ReleasedTouch("CheckedLobby");

        if (false == ObservableNetworkClient.IsNetworkOffline)
        {
            Logger.Log("[LobbySceneHandler/CheckedLobby]Attendance started.");
        }

        Logger.Log("[LobbySceneHandler/CheckedLobby]Attendance finished.");

        // ShowTransportRewardPopup는 한 번만 실행하면 되니까 IsRefreshedLobby를 체크한다.
        // "IsRefreshedLobby = true"는 이미 체크한 일이므로 생략한다.
        bool isFinishedTransportReward = false;
        IsNeedButtonsAnimation = false;
        if (!IsRefreshedLobby)
        {
            SceneController.Common.ShowTransportRewardPopupIfNeeded(()=> {
                isFinishedTransportReward = true;
            });

            while (isFinishedTransportReward == false) yield return true;
        }

        IsNeedButtonsAnimation = true;

        // A tutorial that starts here turns AutoStart off, so no start popup opens over it.
        if (CheckedTutorial())
        {
            if (null != SceneController.Common)
            {
                SceneController.Common.AutoStart = false;
            }
        }
        else if (!IsRefreshedLobby)
        {
            bool isFacebookFinished = false;
            // The Facebook prompt runs only when the player is online and the next stage equals
            // Show_ConnectToFacebook_level. OpenDailyFBLogin is called only when both hold, thanks
            // to short-circuit evaluation. If it opens, the coroutine waits until its callback
            // fires.
            if (false == ObservableNetworkClient.IsNetworkOffline &&
                UserManager.Instance.userData.NextStageNo == Momo.ConstantValues.CommonDefine.Show_ConnectToFacebook_level &&
                FacebookLoginPopupController.OpenDailyFBLogin(false, () => { isFacebookFinished = true; }))
            {
                SceneController.Common.ActivedPlayButton = true;

                while(isFacebookFinished == false) yield return true;
            }
            else
            {
                // -예(YES) 버튼 누르고 넘어가면 다시 팝업 뜨지 않고
                // -아니오(NO)버튼 누르고 넘어가면 다음에 다시 확인요청 팝업이 자동으로 보여져야 합니다.
                // 17 스테이지 직후는 리뷰요청 팝업을 요청
                if ( UserManager.Instance.userData.NextStageNo == Momo.ConstantValues.CommonDefine.Show_GoodReview_level)
                {
                    // The review request opens only when no popup is already showing. When it
                    // opens, auto start is turned off.
                    if (!PopupManager.Instance.ActivatedPopup && UserManager.Instance.userData.OpenUserReviewRequestPopupIfNeeds(true, null))
                    {
                        if (null != SceneController.Common)
                        {
                            SceneController.Common.AutoStart = false;
                        }
                    }
                }

                // The daily send-heart popup is tried only when no popup is open and the player is
                // online. If it opens, auto start is turned off so the start popup does not stack
                // on it.
                if (!PopupManager.Instance.ActivatedPopup && !ObservableNetworkClient.IsNetworkOffline)
                {
                    bool isOpen = FBRequestPopupController.OpenDailyFBPopup(PopupController.FBPopupType.SendHeart, () =>
                    {
                    }, false);

                    if (isOpen)
                    {
                        SceneController.Common.ActivedPlayButton = true;
                        if (null != SceneController.Common)
                        {
                            SceneController.Common.AutoStart = false;
                        }
                    }
                }
            }
        }

        if (null != SceneController.Common)
        {
            // ActivatedStage is reset to the next stage before the mode-specific ending.
            SceneController.Common.ActivatedStage = UserManager.Instance.userData.NextStageNo;

            switch (SceneController.Common.GameMode)
            {
                
                case GameMode.Normal:
                {
                    // Normal mode auto-opens the start popup only when AutoStart survived the
                    // prompts above and NextStage is within the last stage. Touch is blocked again
                    // during the optional waits. Those are 0.5 s when the clear animation reported
                    // a delay, plus the play button's StartPopupOpenDelay when it is above zero.
                    // This path exits before ResetCommonSceneData.
                    if (true == SceneController.Common.AutoStart &&
                        SceneController.Common.NextStage <= GameDataHelper.LastStageNo())            // 다음스테이지가 153이상이면 자동으로 로비 진입 실행 시키지않음
                    {
                        TouchController.Instance.BlockedTouch("CheckedLobby");

                        if (isDelayTime)
                        {
                            yield return new WaitForSeconds(fDelayTimeAutoStart);
                        }

                        // Add stage button effect delay time(Copper medal)
                        var playButton = (null != chapterListView && null != chapterListView.CurrentChapter) ?
                                         chapterListView.CurrentChapter.PlayButtons : null;

                        if (null != playButton && playButton.StartPopupOpenDelay > float.Epsilon)
                        {
                            yield return new WaitForSeconds(playButton.StartPopupOpenDelay);
                        }

                        TouchController.Instance.ReleasedTouch("CheckedLobby");

                        SceneController.Common.ActivedPlayButton = true;
                        onOpened?.Invoke(Tuple.Create(ChapterManager.Instance.ChapterID, SceneController.Common.NextStage));
                        yield break;
                    }
                    break;
                }
                case GameMode.Bonus:
                {
                    // Bonus mode with the diary flag set opens the diary for NextChapter. The play
                    // button is activated, common data is reset and onOpened receives null only
                    // once the diary popup has opened.
                    if (SceneController.Common.IsOpenDiaryPopupController)
                    {
                        OpenDiaryPopup(SceneController.Common.NextChapter, (popup) =>
                        {
                            SceneController.Common.ActivedPlayButton = true;
                            SceneController.Common.ResetCommonSceneData();
                            onOpened?.Invoke(null);
                        });
                        yield break;
                    }
                    break;
                }
            }
        }

        // Fallthrough for every case that opened nothing: re-enable the play button, reset the
        // common scene data and report null, so CheckedLobby only re-enables the lobby buttons.
        if (!SceneController.Common.ActivedPlayButton)
        {
            SceneController.Common.ActivedPlayButton = true;
        }

        SceneController.Common.ResetCommonSceneData();

        onOpened?.Invoke(null);
    }

    /// <summary>
    /// Disables touch, sets IsRefreshedLobby and reloads the lobby data. On success it re-checks
    /// the HSP number. When isCheckedLobby is true, it also hides the top panel and button section,
    /// replays the entrance animation, turns off AutoStart so a refresh never auto-opens a start
    /// popup, and runs CheckedLobby, which re-enables touch at the end. OnLobbyRefreshed and
    /// onFinish(true) fire without waiting for CheckedLobby. On failure, the system popup sends the
    /// player back to the intro.
    /// </summary>
    public void RefreshLobby(Action<bool> onFinish = null, bool isCheckedLobby = true)
    {
        TouchController.Enabled = false;

        IsRefreshedLobby = true;
        GetLobbyMainInfo(isSuccess =>
        {
            if (isSuccess)
            {
                UserManager.Instance.userData.CheckedHspNumberChanged();

                if(isCheckedLobby)
                {
                    Debug.Log("[LobbySceneHandler] RefreshLobby!");

                    SceneController.Common.SetActiveTopPanel(false, true);
                    ButtonSection.SetActive(false);
                    PlayLobbyEntranceAnimation();
                    SceneController.Common.AutoStart = false;
                    CheckedLobby(() =>
                    {
                        TouchController.Enabled = true;
                    });
                }

                NotiCenter.Instance.Notify(NotiCenter.eNotification.OnLobbyRefreshed);

                if (onFinish != null)
                    onFinish(true);
            }
            else
            {
                onFinish?.Invoke(false);

                PopupManager.Instance.OpenSystemPopup(Localization.Get("lobby_refresh_lobby_failed"), () => Singleton<SceneController>.Instance.BackToIntroFromLobby());
            }
        });
    }

    public void OnCloseBottomMenu()
    {
        // Acts only when a bottom menu is open, so this is harmless to call at any time.
        if (PopupManager.Instance.IsOpenedPopup(nameof(BottomMenuController)))
        {
            PopupManager.Instance.GetCurrentPopup<BottomMenuController>().OnClosePopup();
        }
    }

    public void RefreshMailList()
    {
        // Refreshes the list only while the mailbox popup is open under its registered name.
        if (PopupManager.Instance.IsOpenedPopup("MailBoxPopupController"))
        {
            PopupManager.Instance.GetCurrentPopup<MailboxController>().RefreshMailList();
        }
    }

    public void SetActiveFacebookButton(bool enable)
    {
        if (facebookButton != null)
        {
            facebookButton.gameObject.SetActive(false);
        }
    }

    void UpdateButtonStatus(int activeStage)
    {
        Logger.Log("UpdateButtonStatus " + activeStage);

        // Each button receives true when activeStage is at or below its unlock level. For example,
        // with an unlock level of 10, stage 10 passes true and stage 11 passes false.
        LobbyBtn_garage.UpdateStatus(activeStage <= Momo.ConstantValues.CommonDefine.GarageButtonUnlockLevel);
        LobbyBtn_constellation.UpdateStatus(activeStage <= Momo.ConstantValues.CommonDefine.DiaryButtonUnlockLevel);
    }

    /// <summary>
    /// Both buttons are hidden and the grid repositioned before the server request, so no old offer
    /// stays visible while it runs. An offer is shown only when the server list contains its
    /// product id, it is not yet purchased, and fewer than SpecialOfferAvailableHours hours have
    /// passed since its start time on the local clock. For example, with 24 available hours, a
    /// start 10 hours ago shows the button and 30 hours ago hides it. A failed request leaves both
    /// hidden.
    /// </summary>
    public async void UpdateSpecialOfferEventButton()
    {
        specialOfferButton1.gameObject.SetActive(false);
        specialOfferButton2.gameObject.SetActive(false);
        if (eventButtonGrid != null) { eventButtonGrid.Reposition(); }

        bool isOpen1 = false, isOpen2 = false;
        var res = await MPServiceFacade.Instance.Request<CoinShop>("querySpecialOfferShopItemList", default(CoinShop));

        if(res.IsSuccess)
        {
            var contents = res.GetContents<CoinShop>();
            var ctx = GameDataHelper.GetActiveContext();

            if (contents.ResultData.PackageProduct.Any(i => string.Equals(i.ProductId, Momo.ConstantValues.CommonDefine.SpecialOffer1ProductId)) 
                && ctx.is_special_offer1_purchased == false)
            {
                var hours = (DateTime.Now - ctx.special_offer1_start_time).TotalHours;

                if (hours < Momo.ConstantValues.Times.SpecialOfferAvailableHours)
                {
                    specialOfferButton1.SetOfferStartDate(ctx.special_offer1_start_time,
                        () => specialOfferButton1.gameObject.SetActive(false));
                    isOpen1 = true;
                }
            }

            if (contents.ResultData.PackageProduct.Any(i => string.Equals(i.ProductId, Momo.ConstantValues.CommonDefine.SpecialOffer2ProductId))
                && ctx.is_special_offer2_purchased == false)
            {
                var hours = (DateTime.Now - ctx.special_offer2_start_time).TotalHours;

                if (hours < Momo.ConstantValues.Times.SpecialOfferAvailableHours)
                {
                    specialOfferButton2.SetOfferStartDate(ctx.special_offer2_start_time,
                        () => specialOfferButton2.gameObject.SetActive(false));
                    isOpen2 = true;
                }
            }
        }

        specialOfferButton1.gameObject.SetActive(isOpen1);
        specialOfferButton2.gameObject.SetActive(isOpen2);
        if (eventButtonGrid != null) { eventButtonGrid.Reposition(); }
    }

    /// <summary>
    /// The daily bonus is enabled only when the button exists, the current zone is 3 or higher, and
    /// at least one day has passed since the last reward. For example, zone 3 with 0 elapsed days
    /// gives false, and with 1 day gives true. The grid is repositioned on every call, and the
    /// result is also returned.
    /// </summary>
    public bool UpdateDailybonusEventButton()
    {
        if (dailybonusEventButton != null && UserManager.Instance.userData.CurrentZoneNo >= 3)
        {
            int day = GameDataHelper.GetElapsedDaysFromLastDailybonusRewardReceived();
            if (day > 0)
                IsDailybonusEventEnabled = true;
            else
                IsDailybonusEventEnabled = false;
        }
        else
        {
            IsDailybonusEventEnabled = false;
        }

        if (dailybonusEventButton != null)
        {
            dailybonusEventButton.SetActive(IsDailybonusEventEnabled);
        }

        if (eventButtonGrid != null)
        {
            eventButtonGrid.Reposition();
        }

        return IsDailybonusEventEnabled;
    }

    public void UpdateMailCount()
    {
        if (UserManager.Instance != null)
        {
             // ToList passes a copy, because NewEventBadge clears the reserved list before
             // re-adding the given entries. Passing the list itself would empty it first.
             NewEventBadge(UserManager.Instance.userData.ReservedNewEventSeqList.ToList());    // 메일갯수에 따른 이벤트 뉴배지 처리를 위하여.
        }
    }

    void SetGarageNewMark()
    {
        garageNewObject.gameObject.SetActive(SceneController.Common.HasNewTransport);
    }

    void SetDiaryNewMark()
    {
        diaryNewBadge.SetActive(ZoneDataHelper.HasZoneCollection()); //다이어리의 new !! 표시
    }

    /// <summary>
    /// Acts only when the medal improved, by enum order. A first clear also levels the stage up and
    /// turns off auto start after the last stage. The clear animation then runs, and its completion
    /// clears IsClearStageLevel and forwards the delay flag. With no improvement, onComplete(false)
    /// runs at once.
    /// </summary>
    public void UpdateStageLevel(int zoneNo, int stageNo, StageClearGrade prevMedal, StageClearGrade currMedal, Action<bool> onComplete = null)
    {
        var sceneCtrl = SceneController.Common;

        if (prevMedal < currMedal)
        {
            if (StageClearGrade.NotCleared == prevMedal)
            {
                UserManager.Instance.StageLevelUp();

                if (GameDataHelper.IsLastStage(stageNo))
                {
                    sceneCtrl.AutoStart = false;
                }
            }

            StartCoroutine(OnClearAnimation(zoneNo, stageNo, prevMedal, currMedal, (isDelay) =>
            {
                UserManager.Instance.userData.IsClearStageLevel = false;
                if (onComplete != null)
                    onComplete(isDelay);
            }));
        }
        else
        {
            if (onComplete != null)
                onComplete(false);
        }
    }

    /// <summary>
    /// Plays the clear animations with touch blocked under ClearAnimation, polling a flag each
    /// frame for every step. It returns at once with no delay when no chapter controller exists or
    /// the loaded chapter is a different zone. A first clear plays the level clear and then the
    /// all-level clear. After that, the last stage plays the deco, rocket and zone sync, and any
    /// other stage plays the stage info, zone sync, next-level open and deco. A plain medal upgrade
    /// plays only the level clear.
    /// </summary>
    public IEnumerator OnClearAnimation(int zoneNo, int stageNo, StageClearGrade prevMedal, StageClearGrade currMedal, Action<bool> onComplete = null)
    {
        if (onComplete == null)
        {
            // A null callback becomes a no-op, so the completion calls below need no null check.
            onComplete = (e) => { };
        }

        bool isDelayTime = false;

        if (prevMedal < currMedal)
        {
            var chapterCtrl = ChapterManager.Instance.GetChapterController;
            if (chapterCtrl == null || chapterCtrl.GetChapterInfoData.ChapterId != zoneNo)
            {
                onComplete(isDelayTime);
                yield break;
            }

            TouchController.Instance.BlockedTouch("ClearAnimation");

            bool isFinishedAni = false;
            if (StageClearGrade.NotCleared == prevMedal)
            {
                chapterCtrl.LevelClearAnimation(true, stageNo, prevMedal, currMedal, () =>
                {
                    chapterCtrl.AllLevelClearAnimation(stageNo, currMedal, () => isFinishedAni = true);
                });
                while (false == isFinishedAni)
                    yield return true;

                if (GameDataHelper.IsLastStage(stageNo))
                {
                    isFinishedAni = false;
                    chapterCtrl.DecoAnimation(UserManager.Instance.userData.NextStageNo, (isOpened) =>
                    {
                        isFinishedAni = true;
                    });
                    while (false == isFinishedAni)
                        yield return true;

                    UserManager.Instance.userData.IsClearStageLevel = false;

                    // 챕터 클리어
                    isFinishedAni = false;
                    chapterListView.PlayMountRocketAnimation(() =>
                    {
                        isFinishedAni = true;
                    });

                    while (false == isFinishedAni)
                        yield return true;

                    // On the last stage, the zone and stage sync runs only after the rocket
                    // animation. The other branch syncs before opening NextStageNo's level.
                    UserManager.Instance.userData.SyncCurrentZoneStage();
                }
                else
                {
                    chapterCtrl.StageInfoAnimation(UserManager.Instance.userData.CurrentZoneNo);
                    UserManager.Instance.userData.SyncCurrentZoneStage();

                    isFinishedAni = false;
                    chapterCtrl.LevelOpenAnimation(UserManager.Instance.userData.NextStageNo, StageClearGrade.NotCleared, () =>
                    {
                        isFinishedAni = true;
                    });
                    while (false == isFinishedAni)
                        yield return true;

                    isFinishedAni = false;
                    chapterCtrl.DecoAnimation(stageNo, (isOpened) =>
                    {
                        // Only this deco step sets the delay flag, so a delay can follow only a
                        // first clear of a stage that is not the last.
                        isDelayTime = isOpened;
                        isFinishedAni = true;
                    });
                    while (false == isFinishedAni)
                        yield return true;
                }
            }
            else
            {
                isFinishedAni = false;
                chapterCtrl.LevelClearAnimation(true, stageNo, prevMedal, currMedal, () =>
                {
                    isFinishedAni = true;
                });
                while (false == isFinishedAni)
                    yield return true;
            }

            TouchController.Instance.ReleasedTouch("ClearAnimation");
        }

        if (onComplete != null)
            onComplete(isDelayTime);
    }

    public void LoadMapData(int index)
    {
        // The index is a 1-based level, and GetStage takes it minus one, so LoadMapData(1) reads
        // stage entry 0.
        _mode = MapManager.GetGameModeByLevel(index);
        inGameMapTable = SceneController.Common.MapManager.GetStage(index - 1);
    }

    /// <summary>
    /// Returns false without checking tutorials during a refresh, without a common controller, with
    /// LobbyMapInfoTool present, without a chapter list, while an outgame tutorial runs, when
    /// LastZoneNo equals the chapter list's index, or when the current zone's first stage is above
    /// the current stage. Zone 1 with zone 2 unlockable and stage 10001's story unseen and
    /// uncleared closes all popups, plays that story, marks it checked and asks for the MovePlanet
    /// tutorial. Any other case asks for the current stage's tutorial.
    /// </summary>
    public bool CheckedTutorial()
    {
        if (IsRefreshedLobby) { return false; }
        if (SceneController.Common == null) { return false; }
        if (null != LobbyMapInfoTool.Instance) { return false; }

        if (chapterListView == null) { return false; }

        if (OutGameTutorialController.IsProcessing) { return false; }

        if (UserManager.Instance.LastZoneNo == chapterListView.chapterIndex) { return false; }

        if (ZoneDataHelper.GetFirstStageNo(UserManager.Instance.userData.CurrentZoneNo) > UserManager.Instance.userData.CurrentStageNo)
        {
            return false;
        }

        if (UserManager.Instance.userData.CurrentZoneNo == 1 && UserManager.Instance.IsNextZoneUnlockable(2))
        {
            Repository.Stage stage = GameDataExtensions.GetStageData(Data.player, 10001);

            if (stage.descriptor().has_story()
               && !stage.is_checked_story
               && stage.cleared() == false
            )
            {
                PopupManager.Instance.CloseAllPopup();
                StoryPopupController.OpenStoryCutscene(1, stage.descriptor().story_ids, false);

                /* 최초 입장 스테이지에 대해서 스토리 확인 처리한 것으로 저장 처리 */
                StageDataHelper.UpdateCheckStageStoryState(10001);

                return SceneController.Common.TutorialController.IsTutorial(TutorialID.MovePlanet,
                                                                            TutorialType.ClearStage_InLobby);
            }
        }

        return SceneController.Common.TutorialController.IsTutorial(UserManager.Instance.userData.CurrentStageNo,
                                                                    TutorialType.ClearStage_InLobby, null,(id, action) =>
                                                                    {
                                                                        SetActiveLobbyButtons(true);
                                                                        action?.Invoke();
                                                                    });
    }

    public void DirectionPlay()
    {
        // An empty heart inventory stops the request before it is sent and offers the heart shop
        // instead.
        if (GameService.Inventory[ItemId.Heart].Count == 0)
        {
            PopupManager.Instance.OpenSystemPopup(Localization.Get("popup_shop_heart_notenough"), () =>
            {
                if (null != SceneController.Common)
                {
                    SceneController.Common.OpenHeartShop();
                }
            });
            return;
        }
        RequestPlayStage((stageInfo) =>
        {
            /* HACK: Account mapping으로 인해서 UserManager.Instance 사용이 불가능할때 */
            if (null != UserManager.Instance && stageInfo.HasValue)
            {
                UserManager.Instance.userData.GameSequence = stageInfo.Value.ResultData.PlaySeq;
                UserManager.Instance.userData.EquipBoosters(stageInfo.Value.UsingBoosterItemIds);
            }
            
            PlayFirstStage(stageInfo);
        });
    }

    /// <summary>
    /// Sets Normal mode, chapter 1 and stage 1 on the common controller before any loading, then
    /// loads map level 1. If chapter 1 has no info, a system message shows and the in-game scene is
    /// never loaded.
    /// </summary>
    void PlayFirstStage(PlayStage? stageInfo)
    {
        if (stageInfo.HasValue == false) { return; }
        if (null != SceneController.Common)
        {
            // GetLobbyMainInfo()를 호출전에 다음의 프로퍼티들에 대한 처리를 해야만 완성본을 받을 수 있다.
            // 在调用GetLobbyMainInfo()之前必须先处理好以下的属性.
            SceneController.Common.GameMode = GameMode.Normal;
            SceneController.Common.SelectChapter = 1;
            SceneController.Common.SelectedStageNo = 1;
        }

        LoadMapData(1);

        ChapterInfoData chapterInfo = ChapterDataManager.Instance.GetChapterInfo(1);
        if (chapterInfo == null)
        {
            string msg = string.Format("SYSTEM ERROR\nNot found chapter info\n( {0} )", 1);
            SystemPopupController.ShowSimpleMessage(msg);
            return;
        }
        Singleton<SceneController>.Instance.LoadIngameFromLobby(1, chapterInfo, inGameMapTable, stageInfo);
    }

    public void OnSettingButton()
    {
        PopupManager.Instance.OpenPopup<BottomMenuController>(nameof(BottomMenuController), (popup)=>{
            if (null != popup)
            {
                UserData user = UserManager.Instance.userData;
                popup.Bind(user.ReservedNewEventSeqList);
            }
        });
    }

    public void OnFacebookButton()
    {
        if (HSPController.Platform.IsLoggedIn(LoginType.Guest))
        {
            FacebookLoginPopupController.OpenFBLoginPopup(true, true);
        }
    }

    public void OnNaviMapButton()
    {
        PopupManager.Instance.OpenPopup<MiniMapPopupController>(nameof(MiniMapPopupController), (popup) =>
        {
            popup.Bind();
        });
    }

    /// <summary>
    /// Ignored while LobbyMapInfoTool exists. When a lock icon is passed, the tooltip with the
    /// diary unlock level is shown instead of opening anything. The diary opens only when the
    /// current chapter and its info are present.
    /// </summary>
    public void OnConstellationButton(GameObject lockIcon = null)
    {
        if (null != LobbyMapInfoTool.Instance)
        {
            return;
        }

        if (lockIcon != null)
        {
            LobbyBtn_constellation.ShowToolTip(Momo.ConstantValues.CommonDefine.DiaryButtonUnlockLevel);
        }
        else if (chapterListView.CurrentChapter != null &&
                 chapterListView.CurrentChapter.GetChapterInfoData != null)
        {
            OpenDiaryPopup(chapterListView.CurrentChapter.GetChapterInfoData.ChapterId);
        }
    }

    /// <summary>
    /// Same pattern as the constellation button. A lock icon shows the garage unlock tooltip, and
    /// otherwise an app event is logged and the garage opens.
    /// </summary>
    public void OnSpaceshipButton(GameObject lockIcon = null)
    {
        if (null != LobbyMapInfoTool.Instance)
        {
            return;
        }

        if (lockIcon != null)
        {
            LobbyBtn_garage.ShowToolTip(Momo.ConstantValues.CommonDefine.GarageButtonUnlockLevel);
        }
        else
        {
            if (null != SceneController.Common)
            {
                ObservableNetworkClient.Instance.SendFBAppEvent("UX Vehicle Icon Lobby Touch_Times");
                SceneController.Common.OpenGaragePopup();
            }
        }
    }

    void OpenMailBox()
    {
        PopupManager.Instance.OpenPopup<MailboxController>("MailBoxPopupController", (popup) =>
        {
            popup.Bind();
        });
    }

    /// <summary>
    /// Stops when the offline check returns true. Otherwise the mail list sync is awaited, so the
    /// mailbox binds after the sync reply.
    /// </summary>
    public async void OnMailBoxButton()
    {
        if (ObservableNetworkClient.ShowNotAvailablePopupOnOffline()) { return; }

        await MPServiceFacade.Instance.Request("syncMailList", "{}");

        Logger.Log("[LobbySceneHandler] Opening MailBox");
        OpenMailBox();
    }

    /// <summary>
    /// Plays the switch sound and starts a scene transition. Inside the transition callback, the
    /// diary opens on its Star page for the chapter, the transition is closed through its stored
    /// callback, and onComplete receives the popup. Without a common controller nothing opens and
    /// onComplete never runs.
    /// </summary>
    public void OpenDiaryPopup(int chapterId, Action<DiaryPopupController> onComplete = null)
    {
        //클릭할 때 사운드 재생
        AudioController.Play(AudioNames.Lobby.SceneSwitch);

        if (null != SceneController.Common)
        {
            onDisappearTransitionScene = SceneController.Common.TransitionScene(1, () =>
            {
                PopupManager.Instance.OpenPopup<DiaryPopupController>(nameof(DiaryPopupController), (popup) =>
                {
                    popup.Bind(DiaryPopupController.ePageType.Star, chapterId);

                    DisappearTransionScene();

                    if (onComplete != null)
                    {
                        onComplete(popup);
                    }
                });
            });
        }
    }

    /// <summary>
    /// The callback is cleared after it runs, so a second call does nothing.
    /// </summary>
    void DisappearTransionScene(Action onComplete = null)
    {
        if (null != onDisappearTransitionScene)
        {
            onDisappearTransitionScene(onComplete);
            onDisappearTransitionScene = null;
        }
    }

    /// <summary>
    /// A stage with an unseen story that is not cleared plays the cutscene first, and the start
    /// popup opens when the cutscene ends. The story is marked checked at once, and the story
    /// markers of that chapter's stages are refreshed. Any other stage slides the button section
    /// out and opens the start popup directly.
    /// </summary>
    public void OpenStartPopup(int zoneNo, int stageNo, Action onNext = null)
    {
        Repository.Stage stageData = GameDataExtensions.GetStageData(Data.player, stageNo);
        if (stageData.descriptor().has_story()
            && !stageData.is_checked_story
            && stageData.cleared() == false)
        {
            StoryPopupController.OpenStoryCutscene(zoneNo, stageData.descriptor().story_ids, false,
                   () => OpenGameStartPopup(GameMode.Normal, zoneNo, stageNo,
                                               stageData.clear_medal, stageData.score,
                                               onNext));

            /* 최초 입장 스테이지에 대해서 스토리 확인 처리한 것으로 저장 처리 */
            StageDataHelper.UpdateCheckStageStoryState(stageNo);

            // Story colors are reset to original color when the stage is not cleared after it has been viewed.
            var chapter = this.chapterListView?.GetChapterController(zoneNo);
            var sc = chapter?.GetStageController;

            if (sc != null)
            {
                foreach (var obj in sc.GetStageUIObjects())
                {
                    obj.UpdateStoryMarkerVisibility();
                }
            }
        }
        else
        {
            PlayButtonSectionAnimation(false);
            OpenGameStartPopup(GameMode.Normal, zoneNo, stageNo, stageData.clear_medal, stageData.score, onNext);
        }
    }


    void OpenGameStartPopup(GameMode _mode, int _chapterLevel, int _stageLevel, int _alreadyMedalType, int _userScore = 0, Action onNext = null)
    {
        // onNext is passed as the third callback, and re-enabling the lobby buttons as the fourth.
        PopupManager.Instance.OpenPopup<GameStartPopupController>(nameof(GameStartPopupController), (popup) => {
            popup.SetGameStartPopupController(_mode, _chapterLevel, _stageLevel, _alreadyMedalType, _userScore);
        },
        () => onNext?.Invoke(),
        () => SetActiveLobbyButtons(true));
    }

    public void OpenBonusStage(int chapterLevel, Action onOpen = null, Action onClosed = null)
    {
        UserManager.Instance.IsRetryAfterGameClear = false;

        // Bonus stages follow BONUS_MIN_LEVEL in chapter order, so chapter 1 maps to
        // BONUS_MIN_LEVEL and chapter 3 to BONUS_MIN_LEVEL + 2. Missing stage data logs an error
        // and returns before onOpen runs.
        int stageLevel = MapManager.BONUS_MIN_LEVEL + chapterLevel - 1;
        Repository.Stage stageData = GameDataExtensions.GetStageData(Data.player, stageLevel);
        if (stageData == null) { Logger.LogError("[LobbySceneHandler/OpenBonusStage]FAILED"); return; }

        onOpen?.Invoke();
            PopupManager.Instance.OpenPopup<GameStartPopupController>(nameof(GameStartPopupController), (popup) =>
            {
                popup.SetGameStartPopupController(GameMode.Bonus, chapterLevel, stageLevel, stageData.clear_medal);
            }, null, () => onClosed?.Invoke());
    }

    /// <summary>
    /// Returns the clip length so callers can wait out the animation, or 0 when the clip is
    /// missing. The chosen clip is assigned as the default clip before Play(), because a
    /// parameterless Play() plays the default clip.
    /// </summary>
    public float PlayButtonSectionAnimation(bool isIn)
    {
        string animName = isIn ? "Anim_Lobby_UIButton_In" : "Anim_Lobby_UIButton_Out";

        AnimationClip clip = buttonSectionAnimation.GetClip(animName);

        if (null != clip)
        {
            buttonSectionAnimation.clip = clip;
            buttonSectionAnimation.Play();

            return clip.length;
        }

        return 0f;
    }

    public float PlayLobbyEntranceAnimation()
    {
        // The lobby entrance plays only when a default clip is set, and its length is returned for
        // OnCheckedLobby to wait on.
        if (lobbyEntranceAnimation.clip != null)
        {
            lobbyEntranceAnimation.Play();
            return lobbyEntranceAnimation.clip.length;
        }
        return 0f;
    }

    /// <summary>
    /// The top buttons on the common controller are toggled together with the button section.
    /// </summary>
    private void SetActiveLobbyButtons(bool isActive)
    {
        if (lobbyButtons == null)
        {
            lobbyButtons = ButtonSection.GetComponentsInChildren<MPUIButton>(true);
        }

        for (int i = 0; i < lobbyButtons.Length; ++i)
        {
            lobbyButtons[i].isEnabled = isActive;
        }

        if (null != SceneController.Common)
        {
            SceneController.Common.SetActiveTopButtons(isActive);
        }
    }

#endregion

#region Protocol Request

    /// <summary>
    /// Requests stage 1 with no boosters. Success passes the reply contents on. Failure shows
    /// either the heart shop offer for NotEnoughHeartItem or a generic server error popup that
    /// includes the result. It then logs and passes null, so the caller stops.
    /// </summary>
    public async void RequestPlayStage(Action<PlayStage?> onEntered)
    {

            var req = new PlayStage
            {
                StageNo = 1,
                UsingBoosterItemIds = new System.Collections.Generic.List<ItemId>()
            };

            var result = await Singleton<GameService>.Instance.Request<PlayStage>("PlayStage", req);

            if (result.IsSuccess)
            {
                onEntered?.Invoke(result.GetContents<PlayStage>());
            }
            else
            {
                switch (result.Code)
                {
                    case MPServiceResultCode.NotEnoughHeartItem:
                        {
                            PopupManager.Instance.OpenSystemPopup(Localization.Get("popup_shop_heart_notenough"), () =>
                            {
                                var controller = Singleton<SceneController>.Instance.GetSceneHandler<CommonSceneHandler>("Common");
                                if (null != controller)
                                {
                                    controller.OpenHeartShop();
                                }
                            });
                        }
                        break;
                    default:
                        {
                            PopupManager.Instance.OpenSystemPopup(string.Format("{0}\n({1:X8})", Localization.Get("intro_server_error"), result));
                        }
                        break;
                }

                Logger.LogError("[NetworkHandler/RequestPlayStage]FAILED");
                onEntered?.Invoke(null);
            }

    }
#endregion

    #region Event 이벤트 관련 처리

    public void OnSpecialOffer1Clicked()
    {
        /* NOTE: 네트워크 연결이 없을 경우에 특정 팝업을 발생하는 것을 확인해야 되는 이벤트컨텐츠 항목 */
        if (ObservableNetworkClient.ShowNotAvailablePopupOnOffline()) { return; }

        ObservableNetworkClient.Instance.SendFBAppEvent("BM PopUp Icon Offer1", "Offer1IconClicked");
        OpenSpecialOffer1Popup(null, null, null);
    }

    public void OnSpecialOffer2Clicked()
    {
        /* NOTE: 네트워크 연결이 없을 경우에 특정 팝업을 발생하는 것을 확인해야 되는 이벤트컨텐츠 항목 */
        if (ObservableNetworkClient.ShowNotAvailablePopupOnOffline()) { return; }

        ObservableNetworkClient.Instance.SendFBAppEvent("BM PopUp Icon Offer2", "Offer2IconClicked");
        OpenSpecialOffer2Popup(null, null, null);
    }

    /// <summary>
    /// A null itemList makes the method fetch the purchasable items first and abandon the popup if
    /// that fails. A successful purchase marks offer 1 purchased in the active context and saves.
    /// Either outcome reruns UpdateSpecialOfferEventButton, so a bought offer's button disappears.
    /// Binding marks the offer shown and logs an app event.
    /// </summary>
    public async void OpenSpecialOffer1Popup(PurchasableItemsResult? itemList, Action onClosed, Action onBind = null)
    {
        if (itemList.HasValue == false)
        {
            var items = await MPServiceFacade.Platform.UpdatePurchasableItemList();
            itemList = items;

            if (itemList.Value.Result.IsSuccess == false) { return; }
        }

        var productId = Momo.ConstantValues.CommonDefine.SpecialOffer1ProductId;
        var item = itemList.Value.Find(productId);

        var ctx = GameDataHelper.GetActiveContext();

        await SpecialOfferPopupController.OpenPopup(nameof(SpecialOffer1PopupController), Momo.ConstantValues.CommonDefine.SpecialOffer1ProductId,
            new IAPInfo{ Currency = item.currency, ItemName = item.itemName, ItemSeq = item.itemSeq, Price = item.price }, ctx.special_offer1_start_time,
            (isSuccess) =>
            {
                if (isSuccess)
                {
                    ctx.is_special_offer1_purchased = true;
                    Data.save();
                }

                UpdateSpecialOfferEventButton();
            }, () =>
            {
                ctx.is_special_offer1_shown = true;
                onBind?.Invoke();
                ObservableNetworkClient.Instance.SendFBAppEvent("BM PopUp Offer1", "OpenOffer1Popup");
            }, onClosed);
    }

    /// <summary>
    /// Mirrors the offer 1 popup but reads and writes the offer 2 product id, start time and
    /// purchased and shown flags.
    /// </summary>
    public async void OpenSpecialOffer2Popup(PurchasableItemsResult? itemList, Action onClosed, Action onBind = null)
    {
        if (itemList.HasValue == false)
        {
            var items = await MPServiceFacade.Platform.UpdatePurchasableItemList();
            itemList = items;

            if (itemList.Value.Result.IsSuccess == false) { return; }
        }

        var productId = Momo.ConstantValues.CommonDefine.SpecialOffer2ProductId;
        var item = itemList.Value.Find(productId);

        var ctx = GameDataHelper.GetActiveContext();

        await SpecialOfferPopupController.OpenPopup(nameof(SpecialOffer2PopupController), Momo.ConstantValues.CommonDefine.SpecialOffer2ProductId,
            new IAPInfo { Currency = item.currency, ItemName = item.itemName, ItemSeq = item.itemSeq, Price = item.price }, ctx.special_offer2_start_time,
            (isSuccess) =>
            {
                if (isSuccess)
                {
                    ctx.is_special_offer2_purchased = true;
                    Data.save();
                }

                UpdateSpecialOfferEventButton();
            }, () =>
            {
                ctx.is_special_offer2_shown = true;
                onBind?.Invoke();
                ObservableNetworkClient.Instance.SendFBAppEvent("BM PopUp Offer2", "OpenOffer2Popup");
            }, onClosed);
    }

    public void PlayConstellationClearEffect()
    {
        // Plays the named clip on the Animation component of the constellation button's unlock
        // object, if one exists.
        Animation animation = LobbyBtn_constellation.UnLockObject.GetComponent<Animation>();

        if (null != animation)
        {
            animation.Play("Lobby_PlanetClear_diary");
        }
    }

    #endregion Event 이벤트 관련 처리

    #region Offline Play 구현

    /// <summary>
    /// Shows a saving message and locks heart refresh while dismissed sessions are restored. When
    /// restoring succeeds, it synchronizes through RefreshLobby without rerunning the entry
    /// sequence, then releases the loading message and screen and resets touch and button state.
    /// Otherwise onFinish(false) runs at once.
    /// </summary>
    public override void OnNetworkRestored(Action<bool> onFinish)
    {

        Logger.Log("[LobbySceneHandler]OnNetworkRestored");

        OnStartNetworkLoading(Localization.Get("offline_data_saving"));

        LockToRefreshHeart = true;
        RestoreDismissedSessions(sessionRestored => {

            LockToRefreshHeart = false;

            if (sessionRestored == true)
            {
                SynchronizeOfflinePlay(syncSuccess => {
                    onFinish(syncSuccess);
                    OnFinishNetworkLoading(false);

                    PopupManager.Instance.ReleaseLoadingMessage();
                    Singleton<SceneController>.Instance.ReleaseLoadingScreen();

                    TouchController.Instance.Reset();
                    MPUIButton.Reset();
                }, false);
            }
            else
            {
                onFinish(false);
            }
        });
    }

    public override void OnLostNetwork()
    {
        Logger.Log("[LobbySceneHandler]OnLostNetwork");
    }

    public void SynchronizeOfflinePlay(Action<bool> onFinish, bool isCheckedLobby = true)
    {
        // A call made while a sync is running returns at once, and its onFinish is never invoked.
        if (synchronizingOfflinePlay)
            return;

        synchronizingOfflinePlay = true;

        RefreshLobby(refreshSuccess => {
            synchronizingOfflinePlay = false;
            onFinish?.Invoke(refreshSuccess);
        }, isCheckedLobby);
    }

    public async void RestoreDismissedSessions(Action<bool> onFinish)
    {
        onFinish?.Invoke(false);
    }
    #endregion

    #region `ConsoleCommand System`
    /// <summary>
    /// open_shop and open_coinshop do nothing without a common scene controller.
    /// </summary>
    public void open_shop()
    {
        if (null != SceneController.Common)
        {
            SceneController.Common.OpenRubyShop();
        }
    }

    public void open_coinshop()
    {
        if (null != SceneController.Common)
        {
            SceneController.Common.OpenCoinShop();
        }
    }

    public void open_spaceship_garage()
    {
        if (null != SceneController.Common)
        {
            SceneController.Common.OpenGaragePopup();
        }
    }

    public void open_spaceship_collection()
    {
    }

    public void open_constellation_collection()
    {
        OpenDiaryPopup(chapterListView.CurrentChapter.GetChapterInfoData.ChapterId);
    }

    public void open_constellation_BGMpopup()
    {
    }

    public void open_facebooklogin()
    {
        if (HSPController.Platform.IsLoggedIn(LoginType.Guest))
        {
            FacebookLoginPopupController.OpenDailyFBLogin(true);
        }
    }

    public void open_configuration()
    {
        OpenSettingPopup((popup) =>
        {
            popup.ActivateSettingTab();
        });
    }

    public void open_eventbanner()
    {
        OpenSettingPopup((popup) =>
        {
            popup.ActivateEventBannerTab();
        });
    }

    public void open_chaptermap()
    {
        PopupManager.Instance.OpenPopup<MiniMapPopupController>(nameof(MiniMapPopupController), (popup) =>
        {
            if (null != popup)
            {
                popup.Open();
            }
        });
    }

    public void open_giftbox()
    {
        OpenMailBox();
    }

    public void open_mailbox()
    {
        OpenMailBox();
    }

    public void open_social()
    {
        OpenSettingPopup((popup) =>
        {
            popup.ActivateSocialTab();
        });
    }

    /// <summary>
    /// onPreBind runs before Bind, so a tab chosen there is active when the reserved new-event list
    /// is bound. onOpened runs after binding.
    /// </summary>
    public void OpenSettingPopup(Action<BottomMenuController> onPreBind = null, Action<BottomMenuController> onOpened = null)
    {
        PopupManager.Instance.OpenPopup<BottomMenuController>(nameof(BottomMenuController), (popup =>
        {
            if (null != popup)
            {
                if (null != onPreBind)
                {
                    onPreBind(popup);
                }
                UserData user = UserManager.Instance.userData;
                popup.Bind(user.ReservedNewEventSeqList);
                if (null != onOpened)
                {
                    onOpened(popup);
                }
            }
        }));
    }

    public void give(string actionName)
    {
        Logger.Log("Give action : " + actionName);
    }

    public void indicate_spaceship()
    {
        _moveIndicator(_spaceshipTarget);
    }

    public void indicate_constellation()
    {
        _moveIndicator(_constellationTarget);
    }

    public void indicate_dailybonus()
    {
        // The indicator moves only when the daily bonus button exists and is enabled, so it never
        // points at a hidden button.
        if (dailybonusEventButton != null && IsDailybonusEventEnabled)
        {
            _moveIndicator(_dailyBonusTarget);
        }
    }

    public void indicate_coinshop()
    {
        _moveIndicator(_coinShopTarget);
    }

    public void indicator_off()
    {
        _moveIndicator(_indicatorOffTarget);
    }

    /// <summary>
    /// Setting transform.parent keeps the world position. Zeroing the local rotation and position
    /// afterwards snaps the pivot exactly onto the target.
    /// </summary>
    void _moveIndicator(Transform target)
    {
        if (_indicatorPivot != null)
        {
            _indicatorPivot.transform.parent = target;
            _indicatorPivot.transform.localRotation = Quaternion.identity;
            _indicatorPivot.transform.localPosition = Vector3.zero;
        }
    }

    void sell_special_sale_02_PocoBundle()
    {
        if (null != SceneController.Common)
        {
            SceneController.Common.OpenRubyShop(true);
        }
    }

    public void open_postcard_text()
    {
        // Opens the text-type postcard for zone 5 only when the table has an entry for that zone.
        var zoneId = ZoneDataHelper.ZoneNoToZoneId(5);
        var model = DorroRa.Config.Game.PostcardTable.find_by_zone(zoneId);
        if (model != null)
        {
            PopupManager.Instance.OpenPopup<PostcardPopupController>("PostcardTextTypePopupController", (popup) =>
            {
                popup.Bind(model);
            });
        }
    }

    public void open_postcard_image()
    {
        // Opens the image postcard for zone 15 only when the table has an entry for that zone.
        var zoneId = ZoneDataHelper.ZoneNoToZoneId(15);
        var model = DorroRa.Config.Game.PostcardTable.find_by_zone(zoneId);
        if (model != null)
        {
            PopupManager.Instance.OpenPopup<PostcardPopupController>("PostcardPopupController", (popup) =>
            {
                popup.Bind(model);
            });
        }
    }
#endregion `ConsoleCommand System`
}
