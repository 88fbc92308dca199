/*
 * Drives a diary page that shows constellation collections in a wrapping, centring scroll list,
 * with a reward bar for the centred page, neighbour arrows, swipe paging, a soundtrack-themed
 * background and a fade into a separate play mode. SetData runs once per opening, because it is
 * guarded by currentPageIndex, which OnClose resets to -1. It loads the selected soundtrack record
 * and, after a fixed-update tick, jumps the list to the chapter's page. Every page change, whether
 * from buttons, swipes or centring, ends in SetRewardInfo and SetPageMoveButton, which share
 * currentPageIndex and rewardState. The flip-animation overrides fade the content in over the last
 * fifth of the frames.
 */
using Momo;
using DorroRa;
using static DorroRa.Config.Game;
using DorroRa.Network;
using DorroRa.Scene;
using DorroRa.Service;
using DorroRa.Service.Contents;
using DorroRa.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DiaryStarViewController : DiaryViewControllerBase
{
    /// <summary>
    /// Multiplied by maxPageIndex in OnClickPlayButton to give the total count handed to play mode;
    /// for example, 8 pages give 40.
    /// </summary>
    public const int itemGroupCount = 5;

    /// <summary>
    /// Written by SetSoundTrackData from the selected record; being static, the last written value
    /// is shared by every instance and by any other class reading it.
    /// </summary>
    public static Color ConstellationIndexText;
    public static Color ConstellationTextureColor;

    [SerializeField] TouchHandler touchHandler = default;
    [SerializeField] UITexture backgroundImg = default;
    [SerializeField] GameObject baseModeObj = default;
    [SerializeField] SoundTrackPlayModeController playModeController = default;
    [SerializeField] UIPanel fadeInOutPanel = default;

    [Header("Reward")]
    [SerializeField] MPUIButton rewardButton = default;
    [SerializeField] UISlider rewardProgress = default;
    [SerializeField] UILabel lbRewardProgressValue = default;
    [SerializeField] UISprite spCompleted = default;
    [SerializeField] GameObject rewardedObj = default;
    [SerializeField] UIWidgetColorGrouping colorGrouping = default;
    [SerializeField] Animation rewardAnimation = default;
    [SerializeField] UIPanel rewardButtonPanel = default;
    [SerializeField] GameObject rewardEffect = default;

    [Header("Play Info")]
    [SerializeField] MPUIButton playButton = default;
    [SerializeField] MPUIButton listButton = default;
    [SerializeField] UILabel lbPlayName = default;
    [SerializeField] UISprite spPlayIcon = default;
    [SerializeField] UIWidget wgNameBgFake = default;
    [SerializeField] UISprite spNameBg = default;

    [Header("Constellation")]
    [SerializeField] UIScrollView scrollView = default;
    [SerializeField] UIWrapContent wrapContent = default;
    [SerializeField] UICenterOnChild centerOnChild = default;
    [SerializeField] MPUIButton leftPageButton = default;
    [SerializeField] MPUIButton rightPageButton = default;
    [SerializeField] UIPanel nextButtonPanel = default;

    [Header("Flip Animation")]
    [SerializeField] UIWidget fadeInOutParentWidget = default;
    [SerializeField] UIPanel fadeInOutScrollPanel = default;
    private UIWrapContentHelper wrapContentHelper = null;

    /// <summary>
    /// Loaded lazily by SetSoundTrackData and shared across instances; if the factory returns null
    /// it stays null and loading is retried on the next call.
    /// </summary>
    public static GameInfoTable soundTrackTable = null;
    private GameInfoRecord soundTrackRecord = null;

    /// <summary>
    /// A currentPageIndex of -1 means no page has been shown since the view was last opened.
    /// maxPageIndex is the page count, taken from ZoneCollectionTable.count.
    /// </summary>
    private int currentPageIndex = -1, maxPageIndex = 0;
    private bool isPlayMode = false;

    private int selectedSoundTrackId;

    /// <summary>
    /// The reward state of the page at currentPageIndex, cached so SetRewardInfo can skip redundant
    /// refreshes and OnClickRewardButton can gate the request.
    /// </summary>
    private ItemRewardState rewardState;
    public ItemRewardState RewardState { get { return rewardState; } }

    private bool isShowAnimation = false;

    public Action tutorialEvent;

    private float fSpeed = 20f;

    /// <summary>
    /// checkDragStarIndex holds the page on which a scroll-view drag began, and is cleared to -1
    /// once a swipe is handled. checkCurrCheckedIndex is the page that OnCenter last moved to. When
    /// a drag has already centred a new page, the swipe that follows it is ignored instead of
    /// moving a second page.
    /// </summary>
    private int checkDragStarIndex = -1, checkCurrCheckedIndex = -1;

    private void Start()
    {
        rewardButton.Initialized(OnClickRewardButton);
        listButton.Initialized(OnClickListButton);
        playButton.Initialized(OnClickPlayButton);
        leftPageButton.Initialized(OnClickLeftPageButton);
        rightPageButton.Initialized(OnClickRightPageButton);

        // The Checked gate lets the touch handler accept gestures only while this GameObject is
        // active.
        if (touchHandler != null)
        {
            touchHandler.SubscribeSwipe(TouchHandler.eSwipeJesture.Swipe_LeftToRight, OnLeftToRight);
            touchHandler.SubscribeSwipe(TouchHandler.eSwipeJesture.Swipe_RightToLeft, OnRightToLeft);

            touchHandler.Checked = CheckTouchHandler;
        }

        scrollView.onDragStarted += OnDragStarted;
    }

    private bool CheckTouchHandler()
    {
        if (gameObject.activeSelf)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Each time the view is shown, its handler is registered again with the shared TouchController
    /// and then reset.
    /// </summary>
    public override void Show()
    {
        base.Show();

        if (touchHandler != null)
        {
            TouchController.Instance.SetTouchHandler(touchHandler);
            touchHandler.Reset();
        }
    }

    public void SetData(int chapterID)
    {
        // Later calls are ignored until OnClose sets the index back to -1, so reopening is needed
        // to reposition the list.
        if (currentPageIndex > -1)
        {
            return;
        }

        if (!baseModeObj.activeSelf)
        {
            baseModeObj.SetActive(true);
        }

        if (playModeController.gameObject.activeSelf)
        {
            playModeController.gameObject.SetActive(false);
        }

        isPlayMode = false;

        // The helper is created only once, so the render callback is not subscribed twice across
        // openings.
        if (wrapContentHelper == null)
        {
            wrapContentHelper = UIWrapContentHelper.Create(wrapContent);
            wrapContentHelper.OnRenderEvent = OnRenderWrapContentItem;
        }

        centerOnChild.onCenter = OnCenter;
        // This must be set before RepositionList runs, because SetWrapContent and
        // SetPageMoveButton bound page indices by it.
        maxPageIndex = ZoneCollectionTable.count;

        SetSoundTrackData();

        int zoneCollectionID = ZoneDataHelper.GetCollectionIdByChapterId(chapterID);

        // A chapter without a collection id (<= 0) opens page 0. Otherwise the id is mapped to a
        // page; for example, 310003 gives index 3, minus 1 is page 2, and GetZoneCollectionID(2)
        // returns 310003 again.
        StartCoroutine(RepositionList(zoneCollectionID <= 0 ? 0 : GetZoneCollectionIndex(zoneCollectionID) - 1));
    }

    /// <summary>
    /// Positions the list one fixed-update tick after SetData instead of in the same call.
    /// </summary>
    private IEnumerator RepositionList(int nextIndex)
    {
        yield return new WaitForFixedUpdate();
        SetWrapContent(nextIndex);
    }

    private void SetSoundTrackData()
    {
        if (soundTrackTable == null)
        {
            soundTrackTable = GameInfoTableFactory.Instance.CreateGameInfoTable("SoundTrack", true);
            if (soundTrackTable == null)
            {
                Logger.LogError("[SountTrackPopupController]not found sound track table");
                return;
            }
        }

        // Falls back to 150001 when no preference has been stored.
        selectedSoundTrackId = LocalPrefs.Instance.GetInt("SoundTrackPreferenceKey", 150001);
        soundTrackRecord = soundTrackTable.GetRecord(selectedSoundTrackId);

        var texturePath = soundTrackRecord.GetFieldData<string>("Background");
        Texture2D texture = Resources.Load<Texture2D>(texturePath);
        // The background is replaced only when the texture loads; otherwise the previous texture
        // stays.
        if (null != texture)
        {
            backgroundImg.mainTexture = texture;
        }
        lbPlayName.text = Momo.Localization.Get(soundTrackRecord.GetFieldData<string>("LocalizationKey"));
        spNameBg.color = soundTrackRecord.GetFieldData<Color>("TitleColor");
        // Started after the name label text is set, so the width read a frame later follows the
        // new title.
        StartCoroutine(OnSetNext());

        string iconName = soundTrackRecord.GetFieldData<string>("AlbumArt");
        if (!string.IsNullOrEmpty(iconName))
        {
            spPlayIcon.spriteName = iconName;
        }

        ConstellationIndexText = soundTrackRecord.GetFieldData<Color>("IndexColor");
        ConstellationTextureColor = soundTrackRecord.GetFieldData<Color>("ConstellationColor");
    }

    /// <summary>
    /// Turns the background off for one frame and back on, then sizes the name background to the
    /// fake widget's width with a floor of 142; for example, 120 becomes 142 and 200 stays 200.
    /// </summary>
    private IEnumerator OnSetNext()
    {
        backgroundImg.gameObject.SetActive(false);
        yield return null;
        backgroundImg.gameObject.SetActive(true);

        spNameBg.width = wgNameBgFake.width <= 142 ? 142 : wgNameBgFake.width;
    }

    private void SetRewardInfo(int pageIndex)
    {
        int zoneCollectionID = GetZoneCollectionID(pageIndex);
        var rewordState = ZoneDataHelper.CompletedZoneCollectionRewardState(zoneCollectionID);

        // Returns only when both the page and its state are unchanged. After a claim on the same
        // page, the changed state still forces a refresh.
        if (currentPageIndex == pageIndex && rewordState == RewardState)
        {
            return;
        }

        currentPageIndex = pageIndex;
        rewardState = rewordState;

        switch (rewardState)
        {
            case ItemRewardState.Disable:
                var info = ZoneCollectionTable.find(zoneCollectionID);
                if (info == null)
                {
                    Logger.ErrorFormat("[DiaryStarViewController] {0} is invalid zone collection id.", zoneCollectionID);
                    return;
                }
                int collectionCount = ZoneDataHelper.GetZoneCollectionCurrentCount(info);

                // For example, 3 of 5 zones gives a bar value of 0.6 and the label "3/[F4FD00]5",
                // where the bracket code is NGUI colour markup applied to the total.
                rewardProgress.value = (float)collectionCount / (float)info.zones.Count;
                lbRewardProgressValue.text = string.Format("{0}/[F4FD00]{1}", collectionCount, info.zones.Count);

                spCompleted.alpha = 0f;
                rewardButton.isEnabled = false;
                rewardedObj.SetActive(false);
                SetRewardEffect(false);
                // The colour grouping is switched only if it is not already changed; the Reward
                // branch reverses it instead.
                if (!colorGrouping.IsChangedColor)
                {
                    colorGrouping.ChangedColor();
                }
                break;
            case ItemRewardState.Reward:
                rewardProgress.value = 1f;
                lbRewardProgressValue.text = string.Empty;
                rewardButton.isEnabled = true;
                spCompleted.alpha = 1f;
                rewardedObj.SetActive(false);
                SetRewardEffect(true);
                colorGrouping.ReversedColor();
                break;
            case ItemRewardState.Completed:
                rewardProgress.value = 1f;
                lbRewardProgressValue.text = string.Empty;
                rewardButton.isEnabled = false;
                spCompleted.alpha = 1f;
                rewardedObj.SetActive(true);
                SetRewardEffect(false);
                if (!colorGrouping.IsChangedColor)
                {
                    colorGrouping.ChangedColor();
                }
                break;
        }
    }

    /// <summary>
    /// Callers pass false before popups, play mode or a hiding flip, and true afterwards. The
    /// rewardState check keeps the effect off on pages with nothing to claim, and the else branch
    /// only tears down an effect that is actually active.
    /// </summary>
    private void SetRewardEffect(bool isPlay)
    {
        // A panel sitting below the popup depth range is lifted to one above this view's parent
        // panel.
        if (rewardButtonPanel.depth < PopupManager.Instance.StartDepth)
        {
            rewardButtonPanel.depth = GetComponentInParent<UIPanel>().depth + 1;
        }

        if (isPlay && rewardState == ItemRewardState.Reward)
        {
            rewardEffect.SetActive(true);
            // The panel uses sorting order 1 only while the effect plays. Turning it off later
            // requires rebuilding the draw calls so normal depth ordering returns.
            rewardButtonPanel.useSortingOrder = true;
            rewardButtonPanel.sortingOrder = 1;
            rewardAnimation.Play("Diary_Reward_Max");
            rewardButtonPanel.enabled = true;
        }
        else if (rewardEffect.activeSelf)
        {
            rewardEffect.SetActive(false);
            rewardAnimation.Stop("Diary_Reward_Max");
            rewardButtonPanel.useSortingOrder = false;
            rewardButtonPanel.RebuildAllDrawCalls();
        }
    }

    private void SetPageMoveButton()
    {
        // For example, with 6 pages, page 0 shows only the right arrow and page 5 only the left.
        bool existBefore = currentPageIndex != 0;
        bool existNext = currentPageIndex < maxPageIndex - 1;

        leftPageButton.gameObject.SetActive(existBefore);
        rightPageButton.gameObject.SetActive(existNext);

        // Neighbour ids are this page's id plus or minus 1, because GetZoneCollectionID maps
        // consecutive pages to consecutive ids.
        int zoneCollectionID = GetZoneCollectionID(currentPageIndex);
        if (existBefore)
        {
            int id = zoneCollectionID - 1;
            SetButtonSprite(leftPageButton, id);
        }
        if (existNext)
        {
            int id = zoneCollectionID + 1;
            SetButtonSprite(rightPageButton, id);
        }
    }

    private void SetButtonSprite(MPUIButton button, int collectionId)
    {
        var rewardState = ZoneDataHelper.CompletedZoneCollectionRewardState(collectionId);
        var sprite = button.GetComponent<UISprite>();

        // The arrow is highlighted and animated when the neighbouring page has a reward waiting to
        // be claimed.
        if (rewardState == ItemRewardState.Reward)
        {
            sprite.spriteName = "diary_star_next_arrow_on";
            button.PlayAnimation("Diary_Reward_Arrow");
        }
        else
        {
            sprite.spriteName = "diary_star_next_arrow";
            button.StopAnimation("Diary_Reward_Arrow");
        }
        sprite.MakePixelPerfect();
    }

    /// <summary>
    /// Called by the wrap helper for each item it renders. Items carrying ConstellationItemControl
    /// are named by index and given callbacks that hide and restore this view's reward effect; any
    /// other object is hidden.
    /// </summary>
    private void OnRenderWrapContentItem(GameObject go, int index)
    {
        var item = go.GetComponent<ConstellationItemControl>();

        if (null != item)
        {
            go.SetActive(true);
            item.gameObject.name = index.ToString();
            item.UpdateData(index, () => { SetRewardEffect(false); }, () => { SetRewardEffect(true); });
        }
        else
        {
            go.SetActive(false);
        }
    }

    private void OnCenter(GameObject ob)
    {
        if (ob != null)
        {
            var cic = ob.GetComponent<ConstellationItemControl>();

            // A recentre on the page already shown does nothing, which also covers pages just set
            // by SetWrapContent.
            if (currentPageIndex == cic.pageIndex)
            {
                return;
            }

            SetRewardInfo(cic.pageIndex);
            SetPageMoveButton();

            // Records the centred page so the swipe guard can tell that a drag has already changed
            // pages.
            checkCurrCheckedIndex = cic.pageIndex;
        }
    }

    public void OnClickRewardButton()
    {
        if (rewardState != ItemRewardState.Reward)
        {
            return;
        }

        RequestReward();
    }

    /// <summary>
    /// On success, the diary mark is refreshed, the effect is hidden and the reward popup opens
    /// with the returned rewards. Closing the popup reruns SetRewardInfo so the page shows its
    /// post-claim state. During the tutorial, tutorialEvent fires after the popup closes, or
    /// immediately on failure.
    /// </summary>
    private async void RequestReward()
    {
        var result = await Singleton<GameService>.Instance.Request<ZoneCollectionReward>("ZoneCollectionReward", new ZoneCollectionReward
        {
            collectionID = GetZoneCollectionID(currentPageIndex)
        });

        if (result.IsSuccess)
        {
            NotiCenter.Instance.Notify(NotiCenter.eNotification.OnUpdateNewDiaryMark);

            SetRewardEffect(false);

            PopupManager.Instance.OpenPopup<ZoneCollectionRewardPopupController>("ZoneCollectionRewardPopupController", (popup) =>
            {
                if (popup != null)
                {
                    var content = result.GetContents<ZoneCollectionReward>();
                    popup.SetPopupController(content.Rewards, () => 
                    {
                        SetRewardInfo(currentPageIndex);
                        if (OutGameTutorialController.IsProcessing && tutorialEvent != null)
                        {
                            tutorialEvent();
                        }
                    });
                }
            }, null, null, "Prefabs/UI/Popup/");
        }
        else if (OutGameTutorialController.IsProcessing && tutorialEvent != null)
        {
            tutorialEvent();
        }
    }

    private void OnClickListButton()
    {
        // The soundtrack list cannot be opened while the tutorial is running.
        if (OutGameTutorialController.IsProcessing)
        {
            return;
        }

        PopupManager.Instance.OpenPopup<SoundTrackPopupController>("SoundTrackPopupController", (popup) =>
        {
            if (null != popup)
            {
                SetRewardEffect(false);
                // SetSoundTrackData is the popup's callback, so the view reapplies the chosen
                // soundtrack's background, title and colours.
                popup.Bind((SoundTrackId)selectedSoundTrackId, () => { SetSoundTrackData(); });
            }
        },
        null,
        () => 
        {
            // The fourth OpenPopup argument restores the reward effect that the open callback hid.
            SetRewardEffect(true);
        },
        "Prefabs/UI/Popup/");
    }

    private void OnClickPlayButton()
    {
        // The flag lets NeedPlayModeClosed know that play mode is active before the fade finishes.
        isPlayMode = true;

        SetRewardEffect(false);

        FadeInOutViewMode(() => 
        {
            // Runs while the screen is fully covered: the base view is hidden, play mode receives
            // the current page and total item count, and an analytics event is sent. Playback
            // starts only after the fade-in.
            baseModeObj.SetActive(false);
            playModeController.SetController(soundTrackRecord, currentPageIndex, itemGroupCount * maxPageIndex, OnClosedPlayMode);

            Singleton<ObservableNetworkClient>.Instance.SendFBAppEvent("UX Music Play_Times", null, null,
                                AppEventParam.New("DataId", soundTrackRecord.ID));
        }, 
        () =>
        {
            playModeController.Play(false);
        });
    }

    private void OnClosedPlayMode()
    {
        // Mirrors OnClickPlayButton: the base view and reward effect return while covered, and
        // play mode is hidden.
        isPlayMode = false;
        FadeInOutViewMode(() =>
        {
            baseModeObj.SetActive(true);
            playModeController.gameObject.SetActive(false);
            SetRewardEffect(true);

            SceneController.Common.ShowTransportRewardPopupIfNeeded(null);
        }, () =>
        {
            SceneController.Common.ShowTransportRewardPopupIfNeeded(null);
        });
    }

    /// <summary>
    /// Runs two 0.5-second tweens, fading the panel from 0 to 1, calling onFadeOut, then fading
    /// from 1 to 0 and calling onFadeIn. Touch stays blocked under the "MusicModePlay" key from the
    /// first start until the second completes, so the block and release must keep the same key.
    /// </summary>
    private void FadeInOutViewMode(Action onFadeOut = null, Action onFadeIn = null)
    {
        LeanTween.value(0f, 1f, 0.5f)
            .setOnStart(() => 
            {
                TouchController.Instance.BlockedTouch("MusicModePlay");
                fadeInOutPanel.alpha = 0f;
                fadeInOutPanel.gameObject.SetActive(true);
            })
            .setOnUpdate((float val) => { fadeInOutPanel.alpha = val; })
            .setOnComplete(() => 
            {
                if (onFadeOut != null)
                {
                    onFadeOut();
                }

                LeanTween.value(1f, 0f, 0.5f)
                    .setOnUpdate((float val) => { fadeInOutPanel.alpha = val; })
                    .setOnComplete(() => 
                    {
                        TouchController.Instance.ReleasedTouch("MusicModePlay");
                        fadeInOutPanel.gameObject.SetActive(false);

                        if (onFadeIn != null)
                        {
                            onFadeIn();
                        }
                    });
            });
    }


    private void OnLeftToRight(Action onJesture, params object[] arguments)
    {
        // Stays put on the first page, or when a drag has already centred the current page.
        // onJesture is still invoked so the handler's completion always fires.
        if (currentPageIndex <= 0 || (checkDragStarIndex != -1 && currentPageIndex == checkCurrCheckedIndex))
        {
            if (onJesture != null)
            {
                onJesture();
            }

            return;
        }

        // Clearing the drag marker makes the guard apply to only one swipe per drag.
        checkDragStarIndex = -1;

        Momo.MomoExtension.OnLeftToRight(scrollView, touchHandler, centerOnChild, currentPageIndex, wrapContent.itemSize, fSpeed, () => 
        {
            if (onJesture != null)
            {
                onJesture();
            }
        });
    }

    private void OnRightToLeft(Action onJesture, params object[] arguments)
    {
        // Mirror of OnLeftToRight, bounded by the last page, maxPageIndex - 1.
        if (currentPageIndex >= maxPageIndex - 1 || (checkDragStarIndex != -1 && currentPageIndex == checkCurrCheckedIndex))
        {
            if (onJesture != null)
            {
                onJesture();
            }

            return;
        }

        checkDragStarIndex = -1;

        Momo.MomoExtension.OnRightToLeft(scrollView, touchHandler, centerOnChild, currentPageIndex, wrapContent.itemSize, fSpeed, () => 
        {
            if (onJesture != null)
            {
                onJesture();
            }
        });
    }

    private void OnDragStarted()
    {
        // Arms the swipe guard. checkCurrCheckedIndex is cleared so the guard only bites after
        // OnCenter reports a new page.
        checkDragStarIndex = currentPageIndex;
        checkCurrCheckedIndex = -1;
    }

    private void OnClickLeftPageButton()
    {
        if (currentPageIndex > 0)
        {
            SetWrapContent(currentPageIndex - 1);
        }
    }

    private void OnClickRightPageButton()
    {
        if (currentPageIndex < maxPageIndex - 1)
        {
            SetWrapContent(currentPageIndex + 1);
        }
    }

    /// <summary>
    /// Stops any running scroll-view spring, lets the helper move to nextPageIndex, then updates
    /// reward info and arrows directly. After this, OnCenter skips the page because it is already
    /// current.
    /// </summary>
    private void SetWrapContent(int nextPageIndex)
    {
        scrollView.DisableSpring();
        wrapContentHelper.BeforeShowTween(maxPageIndex, true, nextPageIndex);
        SetRewardInfo(nextPageIndex);
        SetPageMoveButton();
    }

    private int GetZoneCollectionIndex(int collectionId)
    {
        // For example, 310004 gives 4. SetData subtracts 1 from the result to get a page index.
        return collectionId - 310000;
    }

    private int GetZoneCollectionID(int pageIndex)
    {
        // Inverse of the mapping in SetData: page 3 gives 310004, and -1 stays -1.
        return pageIndex > -1 ? pageIndex + 310000 + 1 : -1;
    }

    public override void OnStartFlipAnimation(bool isShow, int aniFramesCount)
    {
        base.OnStartFlipAnimation(isShow, aniFramesCount);

        isShowAnimation = isShow;

        nextButtonPanel.gameObject.SetActive(false);

        if (isShow)
        {
            fadeInOutParentWidget.alpha = 0f;
            fadeInOutScrollPanel.alpha = 0f;

            alpha = 0f;
            // For example, with 30 frames, acc is 1/6 and alpahStartIdx is 23. Frames 23 to 29
            // then write alpha 0, 0.17 and so on up to 1.0, because UpdateFlipAnimation writes
            // before it increments.
            acc = 1f / (aniFramesCount * 0.2f);
            alpahStartIdx = (int)(aniFramesCount * 0.8f) - 1;
        }
        else
        {
            // A hiding flip removes the reward effect at once, and OnFinishedFlipAnimation does
            // not bring it back.
            SetRewardEffect(false);
        }
    }

    public override void OnFinishedFlipAnimation()
    {
        base.OnFinishedFlipAnimation();

        if (isShowAnimation)
        {
            // Forces full alpha in case the per-frame steps stopped short of 1.
            fadeInOutParentWidget.alpha = 1f;
            fadeInOutScrollPanel.alpha = 1f;
        }

        // The arrow panel fades in over 0.3 seconds after every flip; the reward effect returns
        // only after a showing flip.
        LeanTween.value(0f, 1f, 0.3f)
            .setOnStart(() => 
            {
                nextButtonPanel.alpha = 0f;
            })
            .setOnUpdate((float val) => { nextButtonPanel.alpha = val; })
            .setOnComplete(() =>
            {
                nextButtonPanel.alpha = 1f;
                nextButtonPanel.gameObject.SetActive(true);

                if (isShowAnimation)
                {
                    SetRewardEffect(true);
                }
            });
    }

    private float alpha = 0f, acc = 0f;
    private int alpahStartIdx = 0;

    public override void UpdateFlipAnimation(int frameIndex)
    {
        // Hiding flips leave alpha untouched, and showing flips do nothing until the start frame.
        if (!isShowAnimation)
        {
            return;
        }

        if (frameIndex < alpahStartIdx)
        {
            return;
        }

        fadeInOutParentWidget.alpha = alpha;
        fadeInOutScrollPanel.alpha = alpha;
        alpha += acc;
    }

    public override void OnClose()
    {
        base.OnClose();

        // Resetting the page index lets the next SetData run in full and reposition the list.
        currentPageIndex = -1;
        isShowAnimation = false;
    }

    /// <summary>
    /// Returns true only when play mode was active, after triggering the play controller's stop
    /// action; otherwise it returns false and does nothing.
    /// </summary>
    public bool NeedPlayModeClosed()
    {
        if (isPlayMode)
        {
            playModeController.OnStopButton();
            return true;
        }

        return false;
    }
}
