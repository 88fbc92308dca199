/*
 * Drives the lobby's bottom menu popup, which switches between a settings pane, an event banner
 * pane and a social pane. Bind opens it on the settings pane and locks lobby heart refresh and
 * touch, and OnClosePopup releases both, hides the panes and pushes the stored new-event list back
 * to the lobby badge. The event pane fetches the notice list from the server and passes it to
 * EventController, which merges entries by seq, builds its recycled banner list once and fills
 * each EventItem. Tapping a banner opens a web view that blocks touch until the view closes.
 * MailboxController renders the mailbox list through the same wrap-content helper, and its static
 * IsMailAccepted flag lets MailboxItem send only one receive request at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Facebook.Unity;
using MiniJSON;
using UniRx;
using Momo.UI;
using Momo;
using static Momo.ConstantValues;
using DorroRa.Service;
using DorroRa.Scene;
using Objects = Momo.Objects;
using DorroRa.DebugExtensions;
using DorroRa.Network;


public class BottomMenuController : PopupController
{
    [SerializeField] private MPUIButton CloseButton;
    [SerializeField] private GameObject _view;
    [SerializeField] private GameObject _settingView;

    [Space(10)]
    [SerializeField] private GameObject lbNewEventBadge;

    [SerializeField] private EventController eventController;

    [SerializeField] private UIGrid settingButtonsGrid;
    [SerializeField] private GameObject facebookButton;

    [SerializeField] private SnsViewController snsViewController;

    [SerializeField] private SettingUIFunctions.UIObjects SettingUI;
    [SerializeField] private GameObject socialPlatformButtons;
    [SerializeField] private UISprite leaderBoardButtonIcon;
    [SerializeField] private UISprite achivementButtonIcon;
    [SerializeField] private Transform colorPerceptionButton;
    [SerializeField] private Transform languageButton;
    [SerializeField] private Transform helpButton;

    [SerializeField] UIToggle _settingTab;
    [SerializeField] UIToggle _eventBannerTab;
    [SerializeField] UIToggle _socialTab;

    [SerializeField] UITable settingUITable;

    /// <summary>
    /// Records a toggle from the bottom menu group. OnClosePopup overwrites it with whichever
    /// toggle of that group is active when the popup closes.
    /// </summary>
    private UIToggle lastActivateToggle;
    private string colorMode = string.Empty;

    /// <summary>
    /// True while the settings sub-view is shown. OnEventBtn and OnSnsBtn hide it, and OnSettingBtn
    /// and OnBackBtn show it again.
    /// </summary>
    public bool IsSettingView
    {
        get { return _settingView.activeSelf; }
    }

    public void ActivateSettingTab()
    {
        lastActivateToggle = _settingTab;
    }

    public void ActivateEventBannerTab()
    {
        lastActivateToggle = _eventBannerTab;
    }

    public void ActivateSocialTab()
    {
        lastActivateToggle = _socialTab;
    }

    /// <summary>
    /// The close button is wired before base._Start runs. The login subscription is disposed with
    /// this component through AddTo.
    /// </summary>
    public override void _Start()
    {
        CloseButton.Initialized(OnClosePopup);
        base._Start();

        MPServiceFacade.Platform.LoginChangedAsObservable
            .Subscribe(loginTypes =>
            {
                // A login change can make the social platform buttons appear or disappear, so the
                // table is repositioned to close or open the gap.
                bool isPlatformDevice = HSPController.IsAvailableSocialPlatform();
                socialPlatformButtons.SetActive(isPlatformDevice);
                settingUITable.Reposition();

                updateSettingButtons();
            })
            .AddTo(this);
    }

    /// <summary>
    /// Hides the Facebook button once the player is logged in through Facebook. Repositioning the
    /// grid keeps the remaining buttons packed.
    /// </summary>
    private void updateSettingButtons()
    {
        bool isFacebook = MPServiceFacade.Platform.IsLoggedIn(DorroRa.LoginType.Facebook);
        facebookButton.SetActive(!isFacebook);
        settingButtonsGrid.Reposition();
    }

    /// <summary>
    /// Opens the popup on the settings tab. Lobby heart refresh is locked and touch control
    /// disabled until OnClosePopup releases both.
    /// </summary>
    public void Bind(List<int> reservedNewEventSeqList)
    {
        SceneController.Lobby.LockToRefreshHeart = true;

        TouchController.Enabled = false;
        SettingUI.ObserveToFacebookReward();

        // Decides whether the new-event badge shows by comparing these seqs with the ones saved in
        // PlayerPrefs when the event pane was last opened.
        SetNotificationNewBadge(reservedNewEventSeqList);

        bool isPlatformDevice = HSPController.IsAvailableSocialPlatform();
        socialPlatformButtons.SetActive(isPlatformDevice);
        settingUITable.Reposition();

        // Switches the views first and then checks the settings toggle, so the popup always
        // reopens on the settings pane.
        OnSettingBtn();
        _settingTab.Set(true, false);

        updateSettingButtons();

        SettingUI.UpdateUserId();
    }

    public override void OnClosePopup()
    {
        SceneController.Lobby.LockToRefreshHeart = false;

        // Asks the toggle group for its active member instead of trusting the stored field, then
        // unchecks it so the next Bind starts from a clean tab state.
        lastActivateToggle = UIToggle.GetActiveToggle((int)ToggleGroup.BottomMenuButton);
        if (lastActivateToggle != null)
        {
            lastActivateToggle.Set(false, true);
        }

        TouchController.Enabled = true;
        _settingView.gameObject.SetActive(false);
        eventController.gameObject.SetActive(false);
        SettingUI.CancelObservingToFacebookReward();

        // The lobby may be absent, so the badge is refreshed only when it exists. The list comes
        // from user data, not from the list that was passed to Bind.
        if (null != SceneController.Lobby)
        {
            SceneController.Lobby.NewEventBadge(Singleton<UserManager>.Instance.userData.ReservedNewEventSeqList.ToList());
        }

        base.OnClosePopup();
    }

    #region ButtonEvents
    /// <summary>
    /// Hides the event and social panes and shows the settings pane. SettingUI is re-initialized
    /// with this popup's GameObject each time.
    /// </summary>
    public void OnSettingBtn()
    {
        eventController.gameObject.SetActive(false);
        snsViewController.gameObject.SetActive(false);
        _view.SetActive(true);
        _settingView.SetActive(true);

        SettingUI.Initialize(gameObject);
    }


    public void OnEventBtn()
    {

        // Saving the current reserved seqs before the fetch marks every known event as seen, so
        // the badge stays off on the next Bind unless a new seq arrives.
        OffNewEventBadgeAndSaveSeqMap();
        _view.SetActive(true);
        _settingView.SetActive(false);
        eventController.gameObject.SetActive(true);
        snsViewController.gameObject.SetActive(false);

            ObservableNetworkClient.Instance.ReqGetNoticeList()
                .Subscribe(res =>
                {
                    List<DorroRa.Data.NoticeInfo> noticeList = null;
                    // On an error noticeList stays null and Open receives an empty list. Open
                    // keeps earlier entries, so banners from an earlier successful fetch still
                    // show.
                    if (!res.HasError())
                    {
                        STAR_RES_GetNoticeList resJson = res.GetMessage<STAR_RES_GetNoticeList>();
                        // The server's noticeSeq is cast to int to become the seq that
                        // EventController uses as its key for removing duplicates.
                        noticeList = resJson.noticeList.Select(n =>
                            new DorroRa.Data.NoticeInfo()
                            {
                                bannerUrl = n.bannerUrl,
                                linkUrl = n.linkUrl,
                                seq = (int)n.noticeSeq
                            }).ToList();
                    }

                    eventController.Open(noticeList ?? new List<DorroRa.Data.NoticeInfo>());
                });
    }

    public void OnSnsBtn()
    {
        _view.SetActive(true);
        _settingView.SetActive(false);
        eventController.gameObject.SetActive(false);
        snsViewController.gameObject.SetActive(true);
    }


    public void OnSound()
    {
        SettingUIFunctions.ToggleSoundButton(SettingUI.SoundButtonIcon);
    }

    public void OnBgm()
    {
        SettingUIFunctions.ToggleBgmButton(SettingUI.BgmButtonIcon);
    }

    /// <summary>
    /// Shows the network loading state of the active scene until the notification toggle reports
    /// back through the callback.
    /// </summary>
    public void OnNotification()
    {
        var currentScene = SceneController.Instance.ActiveSceneHandler;
        currentScene.OnStartNetworkLoading();

        SettingUIFunctions.ToggleNotiButton(SettingUI.NotiButtonIcon, () =>
        {
            currentScene.OnFinishNetworkLoading();
        });
    }

    public void OnHowToPlay()
    {
        SettingUIFunctions.OnHowToPlay();
    }
    public void OnFacebook()
    {
        SettingUIFunctions.OnFacebook(SettingUI);
    }

    public void OnPlatformDevice()
    {
        SettingUIFunctions.OnPlatformDevice(SettingUI);
    }

    public void OnLeaderboard()
    {
        Logger.Log("[BottomMenuController]OnLeaderboard");
        HSPController.ShowLeaderBoard(Momo.LeaderboardID.LevelProgressBoard);
    }

    public void OnAchievement()
    {
        Logger.Log("[BottomMenuController]OnAchievement");
        HSPController.ShowAchievements();
    }

    public void OnLanguageBtn()
    {
        throw new NotSupportedException("Language cannot be changed...");
    }

    public void OnHelp()
    {
        PopupManager.Instance.OpenPopup<CSPopupController>("CSPopupController",
            popup =>
            {
            });
    }

    public void OnCopyUserID()
    {
        SettingUIFunctions.OnCopyUserID();
    }

    /// <summary>
    /// Handles the hardware back key. It returns true and restores the settings view when the
    /// settings tab is active but its view is hidden. Otherwise it returns false so the caller can
    /// handle the key.
    /// </summary>
    public bool ExternalBackBtn()
    {
        UIToggle lastToggle = UIToggle.GetActiveToggle((int)ToggleGroup.BottomMenuButton);
        if (lastToggle != null &&
            lastToggle.name.Equals("SettingBtn") &&
            !_settingView.activeSelf)
        {
            OnBackBtn();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Shows the settings view again over whatever sub-view hid it and re-initializes SettingUI,
    /// just as OnSettingBtn does.
    /// </summary>
    public void OnBackBtn()
    {
        _settingView.SetActive(true);

        SettingUI.Initialize(gameObject);
    }

    public void OnColorPerception()
    {
        PopupManager.Instance.OpenPopup<DorroRa.UI.ColorPerceptionPopupController>(
            "ColorPerceptionPopupController");
    }
    #endregion // ButtonEvents

    #region Helpers
    /// <summary>
    /// Checks the first toggle in the bottom menu group whose GameObject name matches and stops
    /// there. Names in other groups are ignored.
    /// </summary>
    private void SelectToggle(string name)
    {
        Logger.LogError("SelectToggle: " + name);

        foreach (UIToggle i in UIToggle.list)
        {
            if (i.group == (int)ToggleGroup.BottomMenuButton &&
                i.gameObject.name.Equals(name))
            {
                i.Set(true, true);
                break;
            }
        }
    }
    #endregion // Helpers

    #region New Badge Logic
    /// <summary>
    /// Returns whether the badge was turned on. For example, if the stored list is [3,5] and
    /// seqList is [3,5,7], seq 7 is missing, so the badge shows and the method returns true.
    /// </summary>
    private bool SetNotificationNewBadge(List<int> seqList)
    {
        if (seqList.IsNullOrEmpty())
        {
            lbNewEventBadge.gameObject.SetActive(false);
            return false;
        }

        // If nothing has ever been saved, no event has been seen yet, so any non-empty list counts
        // as new.
        if (false == PlayerPrefs.HasKey("NewEventSeqList"))
        {
            lbNewEventBadge.gameObject.SetActive(true);
            return true;
        }

        // Returns a null or empty stored list the same way, by hiding the badge.
        List<object> stringSeqList = Json.Deserialize(PlayerPrefs.GetString("NewEventSeqList")) as List<object>;
        HashSet<string> stringSeqSet = new HashSet<string>();
        if (stringSeqList.IsNullOrEmpty())
        {
            lbNewEventBadge.gameObject.SetActive(false);
            return false;
        }

        // Both sides are compared as strings, so the numbers read back from JSON match the int
        // seqs whatever numeric type the parser returns.
        foreach (object seq in stringSeqList)
        {
            stringSeqSet.Add(seq.ToString());
        }

        foreach (int seq in seqList)
        {
            string stSeq = seq.ToString();
            if (false == stringSeqSet.Contains(stSeq))
            {
                lbNewEventBadge.gameObject.SetActive(true);
                return true;
            }
        }

        lbNewEventBadge.gameObject.SetActive(false);
        return false;
    }

    /// <summary>
    /// Hides the badge and saves the reserved seq list as JSON under the key that
    /// SetNotificationNewBadge reads.
    /// </summary>
    private void OffNewEventBadgeAndSaveSeqMap()
    {
        lbNewEventBadge.gameObject.SetActive(false);

        var stringSeqList = Json.Serialize(Singleton<UserManager>.Instance.userData.ReservedNewEventSeqList);
        PlayerPrefs.SetString("NewEventSeqList", stringSeqList);
    }

    #endregion // New Badge Logic
}

#region Event Controller
/// <summary>
/// Holds the event banners shown in the bottom menu and feeds them to a recycled wrap-content list.
/// </summary>
public class EventController : MonoBehaviour
{
    public class EventData
    {
        public int eventId;
        public string linkUrl = string.Empty;
        public string imageUrl = string.Empty;
    }

    [SerializeField] private UIScrollView eventScrollView;
    [SerializeField] private UIWrapContent eventWrapcontent;
    private UIWrapContentHelper eventWrapcontentHelper;

    private EventItem[] eventItemList;

    /// <summary>
    /// Entries are only ever added, so the list grows across Open calls and is keyed by eventId.
    /// </summary>
    private List<EventData> eventDataList = new List<EventData>();

    [SerializeField] private GameObject noEvent;

    /// <summary>
    /// A linear search by eventId. It returns the first matching entry or null.
    /// </summary>
    private EventData ContainEventDataByURL(int eventId)
    {
        for (int i = 0; i < eventDataList.Count; ++i)
        {
            if (eventId == eventDataList[i].eventId)
            {
                return eventDataList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Adds notices whose seq is not yet stored. A seq that is already present keeps its first link
    /// and image URLs.
    /// </summary>
    public void Open(List<DorroRa.Data.NoticeInfo> noticeList)
    {
        if (noticeList != null)
        {
            for (int i = 0; i < noticeList.Count; i++)
            {
                var noticeInfo = noticeList[i];

                var eventData = ContainEventDataByURL(noticeInfo.seq);
                if (eventData == null)
                {
                    eventData = new EventData
                    {
                        eventId = noticeList[i].seq,
                        linkUrl = noticeList[i].linkUrl,
                        imageUrl = noticeList[i].bannerUrl
                    };

                    eventDataList.Add(eventData);
                }
            }
        }

        // With no entries, the empty-state object replaces the list and nothing below runs, so the
        // wrap-content helper is not touched.
        if (eventDataList.Count <= 0)
        {
            noEvent.gameObject.SetActive(true);
            eventWrapcontent.gameObject.SetActive(false);
            return;
        }

        noEvent.gameObject.SetActive(false);
        eventWrapcontent.gameObject.SetActive(true);

        // Built only on the first non-empty Open. For example, with three children it looks up
        // "EventItem (1)" through "EventItem (3)" under the wrap content.
        if (eventItemList == null)
        {
            eventItemList = new EventItem[eventWrapcontent.transform.childCount];
            for (int i = 0; i < eventWrapcontent.transform.childCount; ++i)
            {
                eventItemList[i] = eventWrapcontent.transform.Find("EventItem (" + (i + 1) + ")").GetComponent<EventItem>();
            }

            eventWrapcontentHelper = UIWrapContentHelper.Create(eventWrapcontent);
            eventWrapcontentHelper.OnRenderEvent = OnRenderEventItemWrapContent;
        }

        var bannerEventDataCount = eventDataList.Count;
        // Scrolling is turned on only above three banners. With three or fewer, the list stays
        // fixed.
        if (bannerEventDataCount > 3)
        {
            eventScrollView.enabled = true;
        }
        else
        {
            eventScrollView.enabled = false;
        }

        eventScrollView.DisableSpring();
        eventWrapcontentHelper.BeforeShowTween(bannerEventDataCount, false);
    }

    /// <summary>
    /// The helper can call this for slots past the data. Any idx greater than or equal to the entry
    /// count hides that slot.
    /// </summary>
    private void OnRenderEventItemWrapContent(GameObject go, int idx)
    {
        var eventItem = go.GetComponent<EventItem>();
        if (null != eventItem)
        {
            if (eventDataList.Count > idx)
            {
                go.SetActive(true);
                eventItem.name = idx.ToString();
                eventItem.UpdateData(eventDataList[idx]);
            }
            else
            {
                go.SetActive(false);
            }
        }
    }
}

/// <summary>
/// A single recycled banner slot. It keeps the EventData assigned by UpdateData for the tap
/// handler.
/// </summary>
public class EventItem : MonoBehaviour
{
    [SerializeField] private MPUIButton bannerButton;

    private EventController.EventData eventData;

    private void Start()
    {
        bannerButton.Initialized(() => { OnClickedBanner(); });
    }

    public void UpdateData(EventController.EventData eventData)
    {
        this.eventData = eventData;
        LoadFaceImageFromWeb(eventData.imageUrl);
    }

    public void LoadFaceImageFromWeb(string imageURL)
    {
        WebImageLoader imageLoader = gameObject.GetComponent<WebImageLoader>();
        if (null != imageLoader)
        {
            imageLoader.LoadImage(imageURL);
        }
    }

    /// <summary>
    /// Does nothing while offline, where the offline popup is shown instead, or when the banner has
    /// no link.
    /// </summary>
    public void OnClickedBanner()
    {
        if (ObservableNetworkClient.ShowNotAvailablePopupOnOffline())
        {
            return;
        }

        if (eventData.linkUrl.IsNullOrEmpty())
        {
            return;
        }

        HSPController.Platform.OpenWebView(eventData.linkUrl, OnWebViewShow, OnWebViewClose);
    }

    /// <summary>
    /// Touch is blocked under the "EventOnWeb" key and the chapter list stops scrolling while the
    /// web view is up. OnWebViewClose releases the same key and turns scrolling back on.
    /// </summary>
    public void OnWebViewShow()
    {
        Singleton<TouchController>.Instance.BlockedTouch("EventOnWeb");

        Singleton<ChapterManager>.Instance.GetChapterListView.EnabledScrollView = false;
    }

    public void OnWebViewClose()
    {
        Singleton<TouchController>.Instance.ReleasedTouch("EventOnWeb");

        Singleton<ChapterManager>.Instance.GetChapterListView.EnabledScrollView = true;
    }
}
#endregion // Event Controller

/// <summary>
/// The mailbox popup. Its rows are MailboxItem components rendered from GameService.MailBox.List.
/// </summary>
public class MailboxController : PopupController
{
    /// <summary>
    /// Shared with MailboxItem.OnButton. It is set while a receive request is in flight so that
    /// other rows ignore taps.
    /// </summary>
    public static bool IsMailAccepted;

    [SerializeField] private GameObject emptyMailBox;
    [SerializeField] private UIScrollView mailboxScrollView;
    [SerializeField] private UIWrapContent mailboxWrapcontent;
    private UIWrapContentHelper mailboxWrapcontentHelper;


    protected override void Start()
    {
        base.Start();
    }

    public override void OnOpen()
    {
        base.OnOpen();

        IsMailAccepted = false;

        // The helper is created only on the first open. OnMailBoxListChanged needs it, so Bind and
        // RefreshMailList must run after the first OnOpen.
        if (mailboxWrapcontentHelper == null)
        {
            mailboxWrapcontentHelper = UIWrapContentHelper.Create(mailboxWrapcontent);
        }

        OnMailBoxListChanged();

        // Rows bound to an index outside the mail list are hidden. Each visible row is renamed to
        // its mail's sequence number.
        mailboxWrapcontentHelper.OnRenderEvent = (go, idx) =>
        {
            var mailItem = go.GetComponent<MailboxItem>();
            if (null == mailItem)
            {
                return;
            }

            if (GameService.MailBox.List.IsValidIndex(idx))
            {
                var mail = GameService.MailBox.List[idx];
                go.SetActive(true);
                mailItem.name = mail.sequence.ToString();
                mailItem.UpdateData(mail);
            }
            else
            {
                go.SetActive(false);
            }
        };
    }

    public void Bind()
    {
        OnMailBoxListChanged();
    }

    private void _updateFacebookView()
    {
    }

    public void RefreshMailList()
    {
        OnMailBoxListChanged();
        IsMailAccepted = false;
    }

    /// <summary>
    /// Resizes the recycled list to the total mail count and switches between the empty-mailbox
    /// object and the scroll view.
    /// </summary>
    private void OnMailBoxListChanged()
    {
        mailboxScrollView.DisableSpring();
        mailboxWrapcontentHelper.BeforeShowTween(GameService.MailBox.GetTotalMailCount());

        // 메일이 없을 경우 비표시
        bool containMail = GameService.MailBox.GetTotalMailCount() > 0;
        emptyMailBox.SetActive(!containMail);
        mailboxScrollView.gameObject.SetActive(containMail);
    }

    /// <summary>
    /// Does nothing while offline or when the platform login is missing. It invites friends only
    /// for a Facebook login and otherwise shows the Facebook-unavailable popup.
    /// </summary>
    public void OnFacebookButton()
    {
        if (ObservableNetworkClient.ShowNotAvailablePopupOnOffline())
        {
            return;
        }

        if (HSPController.IsLoggedIn == false)
        {
            Logger.LogError("[MailboxController/OnFacebookButton]HSP not logged in");
            return;
        }

        if (HSPController.Platform.IsLoggedIn(DorroRa.LoginType.Facebook))
        {
            Singleton<UserManager>.Instance.userData.InviteFriend(isSuccess =>
            {

            });
        }
        else
        {
            ImagePopupController.ShowNotAvailableFacebookPopup();
        }
    }
}
