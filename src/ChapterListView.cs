/*
 * Unity component that runs the lobby's horizontally scrolling list of chapter planets and the
 * animated move to a newly opened chapter. Initialize must run first: it picks the first
 * wrap-content child as the current chapter, routes swipe gestures to scroll handlers and hooks
 * the centering callback. When a swipe scroll ends, OnCheckedCenter maps the clip offset to an
 * index. CenterOnChild then records the current chapter, crossfades the background, rebuilds the
 * particle effect, updates the opened-planet indicator and fires a one-shot onRecenter callback.
 * PlayOpenNextPlanet asks the server to open the next zone and then runs a coroutine chain: depart
 * animation, scroll to the new zone, arrive animation, level-open animation, postcard popup, then
 * follow-up popups. While a LobbyMapInfoTool instance exists, scrolling and navigation are
 * bypassed and SetChapterData fills only the current chapter.
 */
using System;
using Momo;
using DorroRa;
using DorroRa.Data;
using DorroRa.Network;
using DorroRa.Scene;
using DorroRa.Service;
using DorroRa.Service.Contents;
using DorroRa.Util;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChapterListView : MonoBehaviour
{
    public TouchHandler LobbyTouchHandler { get { return touchHandler; } }

    /// <summary>
    /// Shortcut to the controller inside movePlanetObjects, used by the rocket, depart and arrive
    /// animations.
    /// </summary>
    public MovePlanetController movePlanetController { get { return movePlanetObjects.AnimationController; } }

    public GameObject ScrollViewRoot { get { return scrollObjects.RootObject; } }

    /// <summary>
    /// Groups the travel animation root with its controller. Whether RootObject is active also
    /// serves as the "opened planet" indicator toggled through SetOpenedPlanet.
    /// </summary>
    [Serializable]
    public class MovePlanetObjects
    {
        public GameObject RootObject;
        public MovePlanetController AnimationController;
    }

    /// <summary>
    /// Groups the scroll view parts. The wrap content's itemSize is the per-chapter step used by
    /// the clamping in Update and by the centering math.
    /// </summary>
    [Serializable]
    public class ScrollObjects
    {
        public GameObject RootObject;
        public UIScrollView ChapterScrollView;
        public UIWrapContent ChapterWrapcontent;
        public UIWrapContentHelper ChapterWrapcontentHelper;
        public UICenterOnChild ChapterCenterOnChild;
        public BoxCollider ChapterBoxCollider;
    }

    [SerializeField]
    TouchHandler touchHandler;

    /// <summary>
    /// Duration in seconds of the background crossfade tween in SetBackgroundData.
    /// </summary>
    [SerializeField]
    float fMoveTime = 0.1f;

    // particle
    [SerializeField]
    private Transform particleParent;
    /// <summary>
    /// Live particle instance for the centered chapter. UpdateCommonChapterData calls Reset before
    /// SetParticleData, so the previous instance is destroyed before a new one is made.
    /// </summary>
    private GameObject particleObject;

    [SerializeField]
    MovePlanetObjects movePlanetObjects;

    [SerializeField]
    GameObject _comingSoonPlanet;

    [SerializeField]
    ScrollObjects scrollObjects;

    // Background
    [SerializeField]
    private UITexture[] _planetBgTextures;

    [SerializeField]
    Transform bgPanelTransform;

    /// <summary>
    /// Index (0 or 1) of the _planetBgTextures slot currently shown. SetBackgroundData draws into
    /// the other slot and swaps this value once the fade completes.
    /// </summary>
    int backgroundPos;

    /// <summary>
    /// Chapter data the shared background and particle were last built for. CenterOnChild compares
    /// it by reference to skip redundant rebuilds.
    /// </summary>
    ChapterInfoData currentChapterInfoData;
    public ChapterController CurrentChapter { get; set; }

    /// <summary>
    /// One-shot callback stored by SetNaviChapter. CenterOnChild invokes and clears it, including
    /// when no controller was found.
    /// </summary>
    System.Action onRecenter;
    /// <summary>
    /// Zero-based index of the centered chapter; the chapter id is chapterIndex + 1.
    /// </summary>
    public int chapterIndex = 0;
    /// <summary>
    /// Number of wrap items, set to ZoneCount + 1 by SetNaviChapter.
    /// </summary>
    int maxCount = 0;

    [SerializeField]
    private float fSpeed = 20f;	// Chapter Scroll Duration

    public bool EnabledScrollView { get { return scrollObjects.ChapterScrollView.enabled; } set { scrollObjects.ChapterScrollView.enabled = value; } }

    Camera cam;
    public Camera Cam { set { cam = value; } }

    /// <summary>
    /// Set when a swipe scroll starts, so that OnDragScrollView hides the opened planet only once
    /// per swipe.
    /// </summary>
    bool IsStartScrollView = false;

    /// <summary>
    /// Looks the component up with GetComponent on every access.
    /// </summary>
    public AnimatedAlpha ScrollviewAnimatedAlpha { get { return scrollObjects.ChapterScrollView.GetComponent<AnimatedAlpha>(); } }

    Vector3 planetPosition = Vector3.zero;
    /// <summary>
    /// Default value that Initialize overwrites with the first chapter's planet y.
    /// PlayOpenNextPlanet moves the planet back to this height.
    /// </summary>
    float startPlanetPosition = -86f;

    Action<Action> onDisappearTransitionScene;

    /// <summary>
    /// Initializes the chapter list view.
    /// </summary>
    public void Initialize()
    {
        // Requires the wrap content to have at least one child carrying a ChapterController.
        CurrentChapter = scrollObjects.ChapterWrapcontent.transform.GetChild(0).GetComponent<ChapterController>();
        currentChapterInfoData = null;

        // Captured here, before any travel animation can move the planet.
        startPlanetPosition = CurrentChapter.Planet.transform.localPosition.y;
        onRecenter = null;

        if (_comingSoonPlanet != null)
        {
            _comingSoonPlanet.SetActive(false);
        }

        // The scroll view starts disabled; callers enable it through EnabledScrollView.
        EnabledScrollView = false;

        Reset();

        if(touchHandler != null)
        {
            // Left-to-right swipes scroll toward lower chapter indices and right-to-left swipes
            // toward higher ones, both starting from chapterIndex.
            touchHandler.SubscribeSwipe(TouchHandler.eSwipeJesture.Swipe_LeftToRight, OnLeftToRight);
            touchHandler.SubscribeSwipe(TouchHandler.eSwipeJesture.Swipe_RightToLeft, OnRightToLeft);

            // Gives the touch handler a predicate that reports false while the user has no zones.
            touchHandler.Checked = Checked;
        }

        // When the centering component settles on an item, OnCentered re-centers only if that item
        // differs from CurrentChapter.
        scrollObjects.ChapterCenterOnChild.onCenter = OnCentered;
    }

    bool Checked()
    {
        if (UserManager.Instance.ZoneCount == 0)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Reset chapter view
    /// </summary>
    public void Reset()
    {
        if (null != particleObject)
        {
            Destroy(particleObject);
            particleObject = null;
        }
    }

    /// <summary>
    /// Keeps the scroll clip within one bounce margin past the first and last zone. It is skipped
    /// when the map tool exists or the user has no zones.
    /// </summary>
    void Update()
    {
        if(null != LobbyMapInfoTool.Instance)
        {
            return;
        }

        if(null!= UserManager.Instance && UserManager.Instance.ZoneCount == 0)
        {
            return;
        }

        // Example: itemSize 200 and LastZoneNo 5 allow clip x from -80 to 1080. A clip x of -120
        // is reset to -80, with the view's local x set to 80, because position and clip offset
        // move in opposite directions and must be set together.
        float minClippedX = fScrollBounceSize;
        float maxClippedX = UserManager.Instance.LastZoneNo * scrollObjects.ChapterWrapcontent.itemSize + fScrollBounceSize;

         Vector2 clipOffset = scrollObjects.ChapterScrollView.panel.clipOffset;
        if (clipOffset.x < -1f * minClippedX) //left 끝에 왔을 때
        {
            scrollObjects.ChapterScrollView.transform.localPosition = new Vector3(minClippedX, 0f, 0f);
            scrollObjects.ChapterScrollView.panel.clipOffset = new Vector3(-1f * minClippedX, 0f);
        }
        else if (scrollObjects.ChapterScrollView.panel.clipOffset.x > maxClippedX) //right 끝에 왔을 때
        {
            scrollObjects.ChapterScrollView.transform.localPosition = new Vector3(-1f * maxClippedX, 0f, 0f);
            scrollObjects.ChapterScrollView.panel.clipOffset = new Vector3(maxClippedX, 0f);
        }
    }

    float fScrollBounceSize = 80;

    /// <summary>
    /// Gets the chapter controller matching with args chapterId.
    /// </summary>
    /// <returns>The chapter controller.</returns>
    /// <param name="chapterId">Chapter nummber.</param>
    public ChapterController GetChapterController(int chapterId)
    {
        // GetComponentsInChildren without arguments skips inactive objects, so only rendered items
        // can match. The match is on the bound data's ChapterId, not on the item's name or order;
        // null is returned when nothing matches.
        ChapterController[] chapterControllers = scrollObjects.ChapterWrapcontent.transform.GetComponentsInChildren<ChapterController>();
        foreach (ChapterController chapterController in chapterControllers)
        {
            if(chapterController.GetChapterInfoData != null)
            {
                if(chapterController.GetChapterInfoData.ChapterId == chapterId)
                {
                    return chapterController;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// In map-tool mode it binds the data directly to CurrentChapter. Otherwise it creates the wrap
    /// helper on first use and navigates to the chapter.
    /// </summary>
    public  void SetChapterData(ChapterInfoData chapterInfo)
    {
        if(null != LobbyMapInfoTool.Instance)
        {
            currentChapterInfoData = chapterInfo;
            //현재 챕터 목록은 offScreen에서 On시키지 않으므로, 챕터 정보를 사용하기 전에 강제적으로 Enable한다.
            CurrentChapter.gameObject.SetActive(true);
            UpdateChapterData(CurrentChapter, chapterInfo);
            UpdateCommonChapterData();
        }
        else
        {
            if (scrollObjects.ChapterWrapcontentHelper == null)
            {
                // Created once. Every wrapped item is then filled by OnRenderPlanet using its
                // index.
                scrollObjects.ChapterWrapcontentHelper = UIWrapContentHelper.Create(scrollObjects.ChapterWrapcontent);
                scrollObjects.ChapterWrapcontentHelper.IsAlwaysActiveRenderer = true;
                scrollObjects.ChapterWrapcontentHelper.OnRenderEvent = OnRenderPlanet;
            }

            SetNaviChapter(chapterInfo.ChapterId);
        }

    }

    /// <summary>
    /// Example: chapterLevel 7 with ZoneCount 4 gives maxCount 5 and chapterIndex 4. The lookup
    /// below still uses the unclamped chapterLevel, so when no item carries that id, CenterOnChild
    /// receives null and only fires onComplete.
    /// </summary>
    public void SetNaviChapter(int chapterLevel, Action onComplete = null)
    {
        if(null != LobbyMapInfoTool.Instance)
        {
            return;
        }

        // Replaces any callback still pending from an earlier navigation.
        onRecenter = onComplete;
        maxCount = UserManager.Instance.ZoneCount + 1;
        chapterIndex = Mathf.Min(chapterLevel, maxCount) - 1;

        // The spring is disabled before the helper repositions the items for the target index.
        scrollObjects.ChapterScrollView.DisableSpring();
        scrollObjects.ChapterWrapcontentHelper.BeforeShowTween(maxCount, true, chapterIndex);
        CenterOnChild(GetChapterController(chapterLevel));
    }

    public void SetOpenedPlanet(bool isLastOpend)
    {
        if (movePlanetObjects != null && null != movePlanetObjects.RootObject)
        {
            movePlanetObjects.RootObject.SetActive(isLastOpend);
        }
    }

    /// <summary>
    /// Runs after a swipe scroll finishes. It converts the clip x offset to an item index, using
    /// itemSize and maxCount, and centers that chapter. A -1 result leaves chapterIndex unchanged.
    /// </summary>
    void OnCheckedCenter()
    {
        int index = -1;

        float offset;
        Vector2 clipOffset = scrollObjects.ChapterScrollView.panel.clipOffset;
        offset = clipOffset.x;

        index = MPUtilities.Near(offset, scrollObjects.ChapterWrapcontent.itemSize, maxCount);

        if (-1 != index)
        {
            chapterIndex = index;
        }

        CenterOnChild(GetChapterController(index + 1));
    }

    /// <summary>
    /// Skipping the current chapter avoids rebuilding the background and particle when the same
    /// item re-centers.
    /// </summary>
    void OnCentered(GameObject obj)
    {
        ChapterController chapterController = obj.GetComponent<ChapterController>();
        if (null != chapterController && chapterController != CurrentChapter)
        {
            CenterOnChild(chapterController);
        }
    }

    /// <summary>
    /// Records the chapter as current without moving the view itself. Returning false on null still
    /// fires onRecenter, so code waiting on that callback, such as StartMovePlanet's loop, is
    /// released.
    /// </summary>
    bool CenterOnChild(ChapterController chapterController)
    {
        if (null == chapterController)
        {
            if (null != onRecenter)
            {
                onRecenter();
                onRecenter = null;
            }

            return false;
        }

        CurrentChapter = chapterController;

        if(currentChapterInfoData != CurrentChapter.GetChapterInfoData)
        {
            currentChapterInfoData = CurrentChapter.GetChapterInfoData;

            //챕터 정보가 변경된 경우만 UI를 업데이트 한다.
            UpdateCommonChapterData();
        }

        if (null != onRecenter)
        {
            onRecenter();
            onRecenter = null;
        }

        // Refreshes the opened-planet indicator for the newly centered chapter.
        CheckedLastChapter();

        if(SceneController.Lobby != null && SceneController.Lobby.IsStarted)
        {
            SceneController.Lobby.CheckedTutorial();
        }

        return true;
    }

    public void CheckedLastChapter()
    {
        SetOpenedPlanet(IsLastOpenedChpater());
    }

    private bool IsLastOpenedChpater()
    {
        if (CurrentChapter == null || CurrentChapter.GetChapterInfoData == null)
        {
            return false;
        }
        return IsLastOpenedChpater(CurrentChapter.GetChapterInfoData.ChapterId);
    }

    /// <summary>
    /// Returns false for any of the guard cases below; otherwise it asks whether the zone after
    /// chapterLevel is unlockable (chapterLevel 3 asks about 4).
    /// </summary>
    private bool IsLastOpenedChpater(int chapterLevel)
    {
        // A cleared stage that is still the selected one hides the indicator.
        if (UserManager.Instance.userData.IsClearStageLevel && SceneController.Common.SelectedStageNo == UserManager.Instance.userData.CurrentStageNo)
        {
            return false;
        }
        LobbyMapInfoTool LobbyMapTool = LobbyMapInfoTool.Instance;
        if (null != LobbyMapTool)
        {
            return false;
        }

        if (currentChapterInfoData == null)
        {
            return false;
        }

        if (UserManager.Instance == null)
        {
            return false;
        }

        if (currentChapterInfoData == null)
        {
            return false;
        }

        // The slot just past LastZoneNo is the coming-soon chapter and never shows the indicator.
        if (UserManager.Instance.LastZoneNo + 1 == currentChapterInfoData.ChapterId)
        {
            return false;
        }

        return UserManager.Instance.IsNextZoneUnlockable(chapterLevel + 1);
    }

    /// <summary>
    /// Determines whether this is locked chapter.
    /// </summary>
    /// <returns><c>true</c> if this is locked chapter; otherwise, <c>false</c>.</returns>
    private bool IsLockedChapter()
    {
        return CurrentChapter.ChapterStatus == ZoneStatus.Locked;
    }

    /// <summary>
    /// Destroys the old particle, then picks the background. The chapter at LastZoneNo + 1 gets the
    /// fixed purple texture and tint when no map tool exists; any other chapter gets its own
    /// texture with a white tint. Finally it spawns the chapter's particle.
    /// </summary>
    private void UpdateCommonChapterData()
    {
        Reset();

        if (null == LobbyMapInfoTool.Instance && UserManager.Instance.LastZoneNo + 1 == currentChapterInfoData.ChapterId)
        {
            SetBackgroundData("bg_purple", "36296BFF");
        }
        else
        {
            SetBackgroundData(string.Empty, "FFFFFFFF");
        }

        // Update particle board
        SetParticleData(string.Empty);
    }

    /// <summary>
    /// Called by the wrap helper for each item. Example: LastZoneNo 5 and index 5 give id 6, which
    /// is set up as coming soon; index 2 gives id 3, filled from ChapterDataManager. A null lookup
    /// leaves the item as it was.
    /// </summary>
    void OnRenderPlanet(GameObject go, int index)
    {
        ChapterController chapterController = go.GetComponent<ChapterController>();
        if (chapterController == null)
        {
            return;
        }

        int chapterID = index + 1;

        if (chapterID > UserManager.Instance.LastZoneNo)
        {
            if (_comingSoonPlanet != null)
            {
                SetComingSoon(chapterController, chapterID, _comingSoonPlanet.transform);
            }
            return;
        }

        // Chapter Data Update
        ChapterInfoData chapterInfoData = ChapterDataManager.Instance.GetChapterInfo(chapterID);

        if (chapterInfoData != null)
        {
            UpdateChapterData(chapterController, chapterInfoData);
        }
    }

    public void UpdateChapterData(ChapterController chapterController, ChapterInfoData chapterInfoData)
    {
        // The item is named after the chapter id string before its old state is reset and new data
        // is bound.
        chapterController.name = chapterInfoData.ChapterId.ToString();
        chapterController.Reset();
        chapterController.SetChapterData(chapterInfoData);
    }

    void SetComingSoon(ChapterController chapterController, int chapterID, Transform comingSoon)
    {
        if(null != LobbyMapInfoTool.Instance)
        {
            return;
        }

        // A placeholder carrying only the id lets the coming-soon item still answer ChapterId
        // lookups.
        ChapterInfoData chapterInfoData = new ChapterInfoData(chapterID);

        chapterController.name = chapterID.ToString();
        chapterController.Reset();

        chapterController.SetComingSoon(comingSoon, chapterInfoData);
    }

    /// <summary>
    /// Crossfades between the two background slots. With backgroundPos 0, the new texture goes into
    /// slot 1 at depth -1 behind slot 0, and slot 0 fades from 1 to 0 over fMoveTime. When the fade
    /// completes, slot 0 is hidden and emptied, slot 1 is raised to depth 0, and backgroundPos
    /// becomes 1. An empty name falls back to the current chapter's BackgroundTexture. If the cache
    /// has no texture, nothing changes.
    /// </summary>
    public void SetBackgroundData(string textureName = "", string colorTint = "FFFFFFFF")
    {
        if (textureName == string.Empty && currentChapterInfoData != null)
        {
            textureName = currentChapterInfoData.BackgroundTexture;
        }
        int pos = (backgroundPos == 0) ? 1 : 0;

        Texture2D texture = TextureCache.Instance[ConstantValues.Path.GetPlanetBgTexturePath(textureName)];

        if (texture != null)
        {
            _planetBgTextures[pos].gameObject.SetActive(true);
            _planetBgTextures[pos].color = StringHelper.HexToColor(colorTint);
            _planetBgTextures[pos].alpha = 1f;
            _planetBgTextures[pos].depth = -1;
            _planetBgTextures[pos].mainTexture = texture;
            TweenAlpha(1, 0, fMoveTime, (float newValue) =>
            {
                _planetBgTextures[backgroundPos].alpha = newValue;
            }, () =>
            {
                _planetBgTextures[backgroundPos].gameObject.SetActive(false);
                _planetBgTextures[backgroundPos].mainTexture = null;

                _planetBgTextures[pos].depth = 0;
                backgroundPos = pos;
            });
        }
    }

    /// <summary>
    /// LeanTween value tween tied to this GameObject with linear easing. onUpdate receives each
    /// interpolated value.
    /// </summary>
    private void TweenAlpha(float from, float to, float time, Action<float> onUpdate, Action onComplete = null)
    {
        LeanTween.value(gameObject, from, to, time)
            .setEase(LeanTweenType.linear)
            .setOnUpdate(onUpdate)
            .setOnComplete(onComplete);
    }

    /// <summary>
    /// Moves particleParent under CurrentChapter and resets its local transform, so the effect sits
    /// on the centered planet. An empty name falls back to the chapter's ParticlePrefabName. The
    /// prefab is loaded from Resources under TextureEffectFolderPath; if loading fails, no instance
    /// is created.
    /// </summary>
    public void SetParticleData(string prefabName = "")
    {
        if (string.Empty == prefabName && currentChapterInfoData != null)
        {
            prefabName = currentChapterInfoData.ParticlePrefabName;
        }
        particleParent.parent = CurrentChapter.transform;
        particleParent.localPosition = Vector3.zero;
        particleParent.localRotation = Quaternion.identity;
        particleParent.localScale = Vector3.one;

        if (prefabName != null)
        {
            GameObject prefab = Resources.Load<GameObject>(ConstantValues.Path.TextureEffectFolderPath + prefabName);

            if (null != prefab)
            {
                particleObject = (GameObject)Instantiate(prefab, particleParent);

                if (null != particleObject)
                {
                    particleObject.transform.localPosition = Vector3.zero;
                    particleObject.transform.localRotation = Quaternion.identity;
                    particleObject.transform.localScale = Vector3.one;
                }
            }
        }
    }

    #region Touch Event Handler

    /// <summary>
    /// At index 0 there is nothing further left, but onJesture is still invoked so the touch
    /// handler is told the gesture is done.
    /// </summary>
    private void OnLeftToRight(System.Action onJesture, params object[] arguments)
    {
        if (chapterIndex <= 0)
        {
            if (onJesture != null) onJesture();
            return;
        }

        IsStartScrollView = true;
        // When the helper finishes scrolling, the landed item is resolved and centered before the
        // gesture callback runs.
        MomoExtension.OnLeftToRight(scrollObjects.ChapterScrollView, touchHandler, scrollObjects.ChapterCenterOnChild, chapterIndex, scrollObjects.ChapterWrapcontent.itemSize, fSpeed, () => { OnCheckedCenter(); if (onJesture != null) onJesture(); });
    }

    /// <summary>
    /// Example: LastZoneNo 5 lets the view scroll up to index 5 (id 6, the coming-soon slot); from
    /// index 5 the swipe is refused.
    /// </summary>
    private void OnRightToLeft(System.Action onJesture, params object[] args)
    {
        if(UserManager.Instance.LastZoneNo <= chapterIndex)
        {
            if (onJesture != null) onJesture();
            return;
        }

        _scrollChapter(onJesture);
    }

    private void _scrollChapter(System.Action onJesture)
    {
        if(UserManager.Instance.LastZoneNo <= chapterIndex)
        {
            return;
        }

        IsStartScrollView = true;
        MomoExtension.OnRightToLeft(scrollObjects.ChapterScrollView, touchHandler, scrollObjects.ChapterCenterOnChild, chapterIndex, scrollObjects.ChapterWrapcontent.itemSize, fSpeed, () => { OnCheckedCenter(); if (onJesture != null) onJesture(); });
    }

    private void DisappearTransionScene(System.Action onComplete = null)
    {
        if (onDisappearTransitionScene != null)
        {
            onDisappearTransitionScene(onComplete);
            onDisappearTransitionScene = null;
        }
    }

    /// <summary>
    /// The first drag value below 1 after a swipe began hides the opened planet and clears the
    /// flag.
    /// </summary>
    public void OnDragScrollView(float value)
    {
        if (IsStartScrollView)
        {
            if (value < 1)
            {
                SetOpenedPlanet(false);
                IsStartScrollView = false;
            }
        }
    }

    #endregion

    /// <summary>
    /// Converts the zone number to a zone id and looks up a postcard. A text-type prefab is used
    /// when the postcard has texts. The return value tells callers whether onClosed will ever fire.
    /// </summary>
    private bool ShowPostcardPopup(int zoneNo, Action onClosed)
    {
        int zoneId = ZoneDataHelper.ZoneNoToZoneId(zoneNo);
        var postcard = Config.Game.PostcardTable.find_by_zone(zoneId);
        if (postcard != null)
        {
            string popupName = postcard.texts.Count > 0 ? "PostcardTextTypePopupController" : "PostcardPopupController";
            PopupManager.Instance.OpenPopup<PostcardPopupController>(popupName, (popup) =>
             {
                 popup.Bind(postcard, onClosed);
             }, null, null, "Prefabs/UI/Popup/");
            return true;
        }
        return false;
    }

    /// <summary>
    /// Shows the chapter's move-planet parent, positions the controller on it and turns on the
    /// indicator before the coroutine runs.
    /// </summary>
    public void PlayMountRocketAnimation(Action onFinished)
    {
        CurrentChapter.ParentMovePlanet.gameObject.SetActive(true);
        movePlanetController.SetPosition(CurrentChapter.ParentMovePlanet, false);
        SetOpenedPlanet(true);

        StartCoroutine(OnMountRocketAnimation(onFinished));
    }

    /// <summary>
    /// When MountTransportId differs from 140000, a landing animation plays first and the chapter's
    /// transport animation follows. Otherwise Momo is just hidden. Both paths then hide the flag,
    /// play the rocket animation, remove Momo and return to idle.
    /// </summary>
    private IEnumerator OnMountRocketAnimation(Action onFinished)
    {
        float len = 0;

        if(UserManager.Instance.userData.MountTransportId != 140000)
        {
            if (null != CurrentChapter.GetTransportController)
            {
                CurrentChapter.GetTransportController.HideMomo(false);
            }

            // One above MomoObjDepth so the landing animation draws over the chapter's Momo.
            movePlanetController.ChangePanelDepth(CurrentChapter.MomoObjDepth + 1);
            len = movePlanetController.PlayAnimation(MovePlanetController.eAnimationState.LandingTransport);

            yield return new WaitForSeconds(len);

            CurrentChapter.PlayMovePlanetTransportAnimation(false);
        }
        else
        {
            if (null != CurrentChapter.GetTransportController)
            {
                CurrentChapter.GetTransportController.HideMomo(true);
            }
        }

        CurrentChapter.SetFlagVisible(false);

        len = movePlanetController.PlayAnimation(MovePlanetController.eAnimationState.Rocket);
        yield return new WaitForSeconds(len);

        CurrentChapter.RemoveMomo();

        movePlanetController.PlayAnimation(MovePlanetController.eAnimationState.Idle);

        if (null != onFinished)
        {
            onFinished();
        }
    }

    /// <summary>
    /// Resets camera size and planet height, marks a scene transition and suspends current
    /// zone/stage syncing while the server opens CurrentZoneNo + 1. On success the view is centered
    /// on the current zone, and the travel coroutine starts from the recenter callback using the
    /// zone number the server returned. On failure both flags are restored and a warning is logged.
    /// </summary>
    public async void PlayOpenNextPlanet()
    {
        cam.orthographicSize = DateUtil.CameraOrthographicSize;

        CurrentChapter.Planet.transform.localPosition = new Vector3(0, startPlanetPosition);

        int zoneNo = UserManager.Instance.userData.CurrentZoneNo + 1;

        SceneController.Common.IsTransitionScene = true;

        UserManager.Instance.userData.DontSyncCurrentZoneStage = true;

        var response = await GameService.Instance.Request("OpenZone", new OpenZone
        {
            ZoneNo = zoneNo,
        });
        if (response.IsSuccess)
        {
            var data = response.GetContents<OpenZone>();

            SetNaviChapter(UserManager.Instance.userData.CurrentZoneNo, () =>
            {
                UserManager.Instance.userData.DontSyncCurrentZoneStage = false;
                StartCoroutine(OnOpenNextPlanet(data.ZoneNo));
            });
        }
        else
        {
            UserManager.Instance.userData.DontSyncCurrentZoneStage = false;
            SceneController.Common.IsTransitionScene = false;
            Logger.WarningFormat("OpenNextZone Failed: {0}", response);
        }
    }

    /// <summary>
    /// Blocks touches under the "TravelPlanet" key through the move and the level-open animation.
    /// The block is released before the postcard appears so the popup can be used; each wait polls
    /// once per frame.
    /// </summary>
    private IEnumerator OnOpenNextPlanet(int nextZoneNo)
    {
        SceneController.Lobby.IsPlayingMovePlanet = true;

        Singleton<TouchController>.Instance.BlockedTouch("TravelPlanet");

        yield return StartMovePlanet(nextZoneNo);

        bool isFinishedAni = false;
        Singleton<ChapterManager>.Instance.GetChapterController.LevelOpenAnimation(UserManager.Instance.userData.NextStageNo, StageClearGrade.NotCleared, () =>
        {
            isFinishedAni = true;
        });

        while (!isFinishedAni)
            yield return true;

        if (movePlanetObjects != null && null != movePlanetObjects.RootObject)
        {
            movePlanetObjects.RootObject.SetActive(false);
        }

        Singleton<TouchController>.Instance.ReleasedTouch("TravelPlanet");

        isFinishedAni = false;
        // When no postcard exists, the flag is set at once so the wait below ends immediately.
        if (!ShowPostcardPopup(nextZoneNo, () => isFinishedAni = true))
        {
            isFinishedAni = true;
        }

        while (!isFinishedAni)
            yield return null;

        FinishedNextPlanet(nextZoneNo);

        SceneController.Lobby.IsPlayingMovePlanet = false;

        if (null != SceneController.Common)
            SceneController.Common.IsTransitionScene = false;
    }

    /// <summary>
    /// Departs, scrolls to the new zone, hides everything on the new chapter so the arrival can
    /// reveal it, waits for the scroll callback, syncs the zone/stage data, then plays the arrival.
    /// </summary>
    IEnumerator StartMovePlanet(int nextZoneNo)
    {
        yield return PlayDepartToNextPlanet();

        bool scrollFinished = false;
        SetNaviChapter(nextZoneNo, () =>
        {
            scrollFinished = true;
            CurrentChapter.IsHideForced = true;
            CurrentChapter.IsAllHide = true;
            if (null != CurrentChapter.GetTransportController)
            {
                CurrentChapter.GetTransportController.HideMomo(true);
            }
            CurrentChapter.SetFlagVisible(false);
            CurrentChapter.HideButtons();
        });

        while (!scrollFinished)
            yield return null;

        UserManager.Instance.userData.SyncCurrentZoneStage();

        yield return PlayArriveToNextPlanet(nextZoneNo);
    }

    /// <summary>
    /// Shows the travel root, plays the top and button-section animations with false, raises the
    /// travel panel to depth 10 and waits for the Out animation to end.
    /// </summary>
    IEnumerator PlayDepartToNextPlanet()
    {
        if (!movePlanetObjects.RootObject.activeSelf)
        {
            movePlanetObjects.RootObject.SetActive(true);
        }

        SceneController.Common.PlayTopAnimation(false);
        SceneController.Lobby.PlayButtonSectionAnimation(false);

        movePlanetController.ChangePanelDepth(10);
        float len = movePlanetController.PlayAnimation(MovePlanetController.eAnimationState.Out);
        yield return new WaitForSeconds(len);
    }

    /// <summary>
    /// The waits are timed inside the In animation. Example: with len 6, clouds reset at 3 s, hide
    /// at 4 s, and the last wait of 2 s ends with the animation.
    /// </summary>
    IEnumerator PlayArriveToNextPlanet(int nextZoneNo)
    {
        if (!movePlanetObjects.RootObject.activeSelf)
        {
            movePlanetObjects.RootObject.SetActive(true);
        }

        float len = movePlanetController.PlayAnimation(MovePlanetController.eAnimationState.In);
        yield return new WaitForSeconds(3f);

        CurrentChapter.ResetCloud();

        yield return new WaitForSeconds(1f);

        CurrentChapter.HideCloud();

        yield return new WaitForSeconds(len - 4f);
        CurrentChapter.IsHideForced = false;

        // One below MomoObjDepth so the chapter's Momo draws above the travel animation.
        movePlanetController.ChangePanelDepth(CurrentChapter.MomoObjDepth - 1);

        if (null == CurrentChapter.GetTransportController)
        {
            CurrentChapter.SetMomoData(false); // MoveToNextZoneAction msg에서 currentChapter 재설정 -> SelectedStageNo:::::0이 되는 이유로 재설정 
        }

        // For transports other than 140000, the chapter's arrival transport animation plays. The
        // travel root is then hidden, Momo is activated, and the coroutine waits for the ride
        // animation's callback.
        if (UserManager.Instance.userData.MountTransportId != 140000)
        {
            movePlanetController.ChangePanelDepth(CurrentChapter.MomoObjDepth - 1);
            CurrentChapter.IsHideForced = true;
            CurrentChapter.IsAllHide = false;
            if (null != CurrentChapter.GetTransportController)
            {
                CurrentChapter.GetTransportController.HideMomo(false);
            }

            len = CurrentChapter.PlayMovePlanetTransportAnimation(true);
            yield return new WaitForSeconds(len);

            movePlanetObjects.RootObject.SetActive(false);
            CurrentChapter.SetFlagVisible(true);
            if (null != CurrentChapter.GetTransportController)
            {
                CurrentChapter.GetTransportController.ActiveMomo();
            }

            bool finished = false;
            if (null != CurrentChapter.GetTransportController)
            {
                CurrentChapter.GetTransportController.StartLobbyRideAnimation(() => { finished = true; });
            }

            while (!finished)
            {
                yield return null;
            }
        }
        else
        {
            movePlanetObjects.RootObject.SetActive(false);
            CurrentChapter.SetFlagVisible(true);
            if (null != CurrentChapter.GetTransportController)
            {
                CurrentChapter.GetTransportController.ActiveMomo();
            }
        }

        SceneController.Common.ActivatedChapter = nextZoneNo; // 명시적으로 호출
        bool bFinished = false;
        // Waits for the buttons to finish appearing, then restores the top and button-section
        // animations and clears the indicator after their length.
        CurrentChapter.StartShowingButtons(() => { bFinished = true; });
        while (!bFinished)
            yield return null;

        SceneController.Common.PlayTopAnimation(true);
        len = SceneController.Lobby.PlayButtonSectionAnimation(true);
        yield return new WaitForSeconds(len);

        SetOpenedPlanet(false);

    }

    /// <summary>
    /// Picks the follow-up for the opened chapter. On the daily bonus chapter, the tutorial and
    /// then the Facebook login check run only if the bonus button update returns true. The review
    /// chapters open the review flow first. Other chapters go straight to the login check.
    /// </summary>
    private void FinishedNextPlanet(int chapterID)
    {
        switch (chapterID)
        {
            case ConstantValues.CommonDefine.Tutorial_Dailybonus_Chapter:
                if(SceneController.Lobby != null && SceneController.Lobby.UpdateDailybonusEventButton())
                {
                    SceneController.Common.TutorialController.IsTutorial(TutorialID.DailyBouns, TutorialType.ClearStage_InLobby, () =>
                    {
                        OpenDailyFBLoginIfNeed();
                    });
                }
                
                break;
            case ConstantValues.CommonDefine.Show_GoodReview_Chapter1:
            case ConstantValues.CommonDefine.Show_GoodReview_Chapter2:
            case ConstantValues.CommonDefine.Show_GoodReview_Chapter3:
                UserManager.Instance.userData.OpenUserReviewRequestPopupIfNeeds(false, () =>
                {
                    OpenDailyFBLoginIfNeed();
                });
                break;
            default:
                OpenDailyFBLoginIfNeed();
                break;
        }
    }

    /// <summary>
    /// Opens the daily Facebook login only while online and once NextStageNo exceeds the configured
    /// level.
    /// </summary>
    private void OpenDailyFBLoginIfNeed()
    {
        if(!ObservableNetworkClient.IsNetworkOffline && UserManager.Instance.userData.NextStageNo > ConstantValues.CommonDefine.Show_ConnectToFacebook_level)
        {
            FacebookLoginPopupController.OpenDailyFBLogin(false);
        }
    }
}
