/*
 * Drives one chapter (planet) view in the lobby, filling its labels, planet texture, momo,
 * constellation stars, stages and decorations from a ChapterInfoData and the user's zone status.
 * SetChapterData or RefreshChapterData starts OnChapterData, which picks a locked look (cloud
 * animation and tinted color groupings) or an unlocked look (clear statue, pivot turned to the
 * current stage, flag and play buttons). Reset reverses that state so the same controller can show
 * another chapter, and SetComingSoon swaps the planet for a placeholder instead. The
 * clear-animation methods chain medal changes, flying stars and the constellation clip through
 * callbacks and a NotiCenter notification. The play buttons are instantiated once in Start, and
 * their visibility goes through SetActivePlayButtonAnchor, which also needs chapter data and a
 * status other than Locked.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Momo;
using static Momo.ConstantValues;
using DorroRa;
using DorroRa.Data;
using DorroRa.Scene;
using DorroRa.UI;
using UniRx;
using UnityEngine;
using Object = UnityEngine.Object;

#endregion

public class ChapterController : MonoBehaviour {
    #region Variable

    private const int maxSpeechCount = 5;
    /// <summary>
    /// Default tween duration for RotateAtBaseTerrain, used whenever it is called with a delay of
    /// exactly 0.
    /// </summary>
    [SerializeField] private float fClearAniTime = 2.2f;
    /// <summary>
    /// Target x/y scale of the star-count label pulse in StageInfoAnimation; each leg of the pulse
    /// lasts fScaleStageInfoTimer seconds.
    /// </summary>
    [SerializeField] private float fScaleStageInfo = 1.5f;
    [SerializeField] private float fScaleStageInfoTimer = 0.2f;

    /// <summary>
    /// Holds the texture that SetPlanetData loaded. When it is non-null, Reset also clears
    /// planetTexture.mainTexture.
    /// </summary>
    private Texture texturePlanet;

    /// <summary>
    /// Turned so the current stage sits at a fixed spot. OnChapterData sets its local z angle and
    /// RotateAtBaseTerrain tweens it one stage step at a time.
    /// </summary>
    [SerializeField] private Transform rotationPivot = null;

    [SerializeField] private Transform chapterTitleRoot;

    [SerializeField] private GameObject _planetInfoRoot;

    [SerializeField] private UILabel indexText = null;
    [SerializeField] private UILabel nameText = null;
    [SerializeField] private UILabel stageIndexText;

    [SerializeField] private UITexture planetTexture;

    [SerializeField] private FacebookStageUI facebookRankingController;

    [SerializeField] private StageController stageController = null;
    [SerializeField] private DecoController decoController = null;
    [SerializeField] private Animation constellationAnimation;
    [SerializeField] private StarController starController;

    [SerializeField] private GameObject _flagRoot;

    [SerializeField] private UIMomoObject momoObjects;

    [SerializeField] private GameObject planet;
    [SerializeField] private GameObject baseTerrain;

    /// <summary>
    /// The three layer rotations are enabled by the deco callback in Start only when every
    /// activated deco of that layer is active, and they are switched off when LobbyMapInfoTool
    /// exists.
    /// </summary>
    [SerializeField] private TweenRotation parentBackground;
    [SerializeField] private TweenRotation parentCenterground;
    [SerializeField] private TweenRotation parentForeground;
    /// <summary>
    /// Parent of the moving planet. Reset treats a child here as the moving planet being placed on
    /// this chapter, and while it is active the flag stays hidden for Completed chapters.
    /// </summary>
    [SerializeField] private Transform parentMovePlanet;

    [SerializeField] private ClearStatueObjects clearStatueObject;
    [SerializeField] private LockObjects lockObjects;

    /// <summary>
    /// Set by SetChapterData or SetComingSoon and cleared by Reset. ChapterStatus and most data
    /// methods dereference it, so they must only run after one of those setters.
    /// </summary>
    private ChapterInfoData chapterInfoData;

    /// <summary>
    /// Tinted with ChangedColor while the chapter is locked and restored with ReversedColor on
    /// unlock, on Reset or when HideCloud runs.
    /// </summary>
    [SerializeField] private List<UIWidgetColorGrouping> colorGroupings;

    [SerializeField] private Transform comingSoonParent;

    [SerializeField] private PlayButtons _playButtonsPrefab;

    [SerializeField] private Transform _playButtonsAnchor;
    /// <summary>
    /// The one PlayButtons instance, created in Start under _playButtonsAnchor; the anchor, not
    /// this object, is what gets shown or hidden.
    /// </summary>
    private PlayButtons _centralButtonGroupRoot;

    private float clearStatusDelayTime = 0.8f;
    private float clearStatusDelayTime2 = 0.5f;
    private float clearStatusDelayTime3 = 1.2f;

    /// <summary>
    /// Statue shown only when the chapter status is Cleared (see SetClearStatus).
    /// </summary>
    [Serializable]
    private class ClearStatueObjects {
        public GameObject ClearStatueObject;
        public UISprite StatueImage;
        public UISprite FlagImage;
        public UISpriteAnimation FlagSpriteAnim;
    }

    /// <summary>
    /// Cloud panel and animation that cover a locked chapter; its clips are picked by name in
    /// OnStartedLockedAnimation, ResetCloud and OnChapterData.
    /// </summary>
    [Serializable]
    public class LockObjects {
        public UIPanel RootObject;
        public Animation RootAnimation;
    }

    #endregion

    #region properties

    public Vector3 ChapterTitlePos {
        set { chapterTitleRoot.transform.localPosition = value; }
    }

    public StageController GetStageController {
        get { return stageController; }
    }

    public DecoController GetDecoController {
        get { return decoController; }
    }

    public StarController GetStarController {
        get { return starController; }
    }

    /// <summary>
    /// Returns null when no momo objects are assigned, unlike the pass-through properties below,
    /// which dereference momoObjects directly.
    /// </summary>
    public TransportController GetTransportController {
        get { return momoObjects != null ? momoObjects.GetTransportController : null; }
    }

    public bool IsHideForced {
        get { return momoObjects.isForcedHide; }
        set { momoObjects.isForcedHide = value; }
    }

    public bool IsAllHide {
        get { return momoObjects.isAllHide; }
        set { momoObjects.isAllHide = value; }
    }

    public int MomoObjDepth {
        get { return momoObjects.PanelDepth; }
    }

    public GameObject Planet {
        get { return planet; }
    }

    public TweenRotation ParentBackground {
        get { return parentBackground; }
    }

    public TweenRotation ParentCenterground {
        get { return parentCenterground; }
    }

    public TweenRotation ParentForeground {
        get { return parentForeground; }
    }

    public Transform ParentMovePlanet {
        get { return parentMovePlanet; }
    }

    public ChapterInfoData GetChapterInfoData {
        get { return chapterInfoData; }
    }

    /// <summary>
    /// Read live from UserManager on every access, so one method can see it change between reads.
    /// It throws if chapterInfoData is null.
    /// </summary>
    public ZoneStatus ChapterStatus {
        get {
            return Singleton<UserManager>.Instance.GetZoneStatus(chapterInfoData.ChapterId);
        }
    }

    public PlayButtons PlayButtons => _centralButtonGroupRoot;

    #endregion

    #region SceneTransitions

    private void Start() {
        // 버튼은 한 번만 생성.
        if (_centralButtonGroupRoot == null) {
            // Guarded by the null check so the buttons are created only once for this component,
            // even if Start logic is reached again.
            _centralButtonGroupRoot = Instantiate(_playButtonsPrefab);
            _centralButtonGroupRoot.transform.parent = _playButtonsAnchor;
            _centralButtonGroupRoot.transform.localPosition = Vector3.zero;
            _centralButtonGroupRoot.transform.localScale = Vector3.one;
            _centralButtonGroupRoot.transform.localRotation = Quaternion.identity;
        }

        if (null != LobbyMapInfoTool.Instance) {
            // In the map-info tool the layer rotations stay off, and the deco callback below
            // leaves them alone there.
            parentBackground.enabled = false;
            parentCenterground.enabled = false;
            parentForeground.enabled = false;
        }

        _centralButtonGroupRoot.OnNextChapterButtonClicked = OnNextChapterButtonClicked;
        _centralButtonGroupRoot.OnPlayButtonClicked = OnPlayButtonClicked;
        _centralButtonGroupRoot.OnCommingSoonButtonClicked = OnCommingSoonButtonClicked;
        if (decoController != null) {
            // Recomputes each layer's rotation whenever a deco changes state. All() is true on an
            // empty set, so a layer with no activated deco of that type keeps rotating. A layer
            // with two activated background decos, one of them inactive, stops.
            decoController.OnDecoObjectStateChanged = _ => {
                if (!LobbyMapInfoTool.Instance) {
                    var isAllActived = decoController.objects.Where(obj =>
                        obj.IsActivated &&
                        obj.GetObjectInfoData.DecoType == DecoInfoData.eDecoType.eBackground
                    ).All(obj => obj.gameObject.activeSelf);
                    parentBackground.enabled = isAllActived;
                    isAllActived = decoController.objects.Where(obj =>
                        obj.IsActivated &&
                        obj.GetObjectInfoData.DecoType == DecoInfoData.eDecoType.eCenterground
                    ).All(obj => obj.gameObject.activeSelf);
                    parentCenterground.enabled = isAllActived;
                    isAllActived = decoController.objects.Where(obj =>
                        obj.IsActivated &&
                        obj.GetObjectInfoData.DecoType == DecoInfoData.eDecoType.eForeground
                    ).All(obj => obj.gameObject.activeSelf);
                    parentForeground.enabled = isAllActived;
                }
            };
        }

        if (SceneController.Common != null) {
            // Refreshes the button states whenever either the active stage or the active chapter
            // changes. AddTo(this) ties the subscription's lifetime to this component's
            // GameObject.
            Observable.Merge(
                    SceneController.Common.ActivatedStageObservable,
                    SceneController.Common.ActivatedChapterObservable
                ).Subscribe(_ => { _centralButtonGroupRoot.UpdateButtonStatus(); })
                .AddTo(this);
            // Only a true value reopens the buttons; false is ignored here and closing is left to
            // other callers.
            SceneController.Common.ActivedPlayButtonObservable.Subscribe(v => {
                if (v) {
                    SetActivePlayButtonAnchor(true);
                }
            }).AddTo(this);
        }
    }

    private void OnEnable() {
        // Restarts the lock cloud's idle animation each time the object is enabled; the empty name
        // means keep the clip currently assigned.
        StartCoroutine(OnStartedLockedAnimation(string.Empty));

        if (null != momoObjects) {
            momoObjects.CheckIdleAnimation();
        }
    }

    private IEnumerator OnStartedLockedAnimation(string animationName) {
        // Waits one fixed update before checking whether the cloud is active, so that state set in
        // the same frame is seen.
        yield return new WaitForFixedUpdate();
        if (lockObjects != null && null != lockObjects.RootAnimation
                                && lockObjects.RootAnimation.gameObject.activeSelf) {
            if (string.Empty == animationName) {
                animationName = lockObjects.RootAnimation.clip.name;
            }
            // The removal clip is never replayed from here, so re-enabling a cloud that is
            // mid-removal does not restart the removal.
            if (!animationName.Equals("LobbyLockedCloud_remove")) {
                var aniObject = lockObjects.RootAnimation.GetClip(animationName);
                if (null != aniObject) {
                    lockObjects.RootAnimation.clip = aniObject;
                    lockObjects.RootAnimation.Play();
                }
            }
        }
    }

    /// <summary>
    /// Clears all per-chapter state so the controller can be filled again. chapterInfoData becomes
    /// null, which makes SetActivePlayButtonAnchor keep the buttons hidden until new data arrives.
    /// </summary>
    public void Reset() {
        if (facebookRankingController != null)
            facebookRankingController.Reset();
        stageController.Reset();
        decoController.Reset();
        starController.Reset();
        chapterInfoData = null;
        if (null != momoObjects) {
            momoObjects.Reset();
        }

        // The statue, the cloud and the tint are all set back to the neutral look, whatever the
        // previous status was.
        clearStatueObject.ClearStatueObject.SetActive(false);
        if (lockObjects != null && null != lockObjects.RootObject) {
            lockObjects.RootObject.gameObject.SetActive(false);
        }

        if (colorGroupings != null) {
            for (var i = 0; i < colorGroupings.Count; i++) {
                if (colorGroupings[i].IsChangedColor) {
                    colorGroupings[i].ReversedColor();
                }
            }
        }

        if (null != texturePlanet) {
            planetTexture.mainTexture = null;
            texturePlanet = null;
        }

        // A child under parentMovePlanet means the moving planet was placed here. The shared
        // move-planet controller is sent back and marked closed before this parent is hidden.
        if (null != parentMovePlanet && 0 < parentMovePlanet.childCount) {
            Singleton<ChapterManager>.Instance.GetChapterListView.movePlanetController.ResetPosition();
            Singleton<ChapterManager>.Instance.GetChapterListView.SetOpenedPlanet(false);

            parentMovePlanet.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the cloud posed at time 0 of the removal clip without running it. The state is
    /// enabled, sampled and disabled again, so the pose is applied but the clip does not advance.
    /// </summary>
    public void ResetCloud() {
        if (lockObjects != null) {
            if (null != lockObjects.RootObject) {
                lockObjects.RootObject.gameObject.SetActive(true);
            }

            if (null != lockObjects.RootAnimation) {
                const string aniName = "LobbyLockedCloud_remove";
                var aniObject = lockObjects.RootAnimation.GetClip(aniName);
                if (null != aniObject) {
                    lockObjects.RootAnimation.clip = aniObject;
                    lockObjects.RootAnimation.Play();
                    lockObjects.RootAnimation[aniName].time = 0f;
                    lockObjects.RootAnimation[aniName].enabled = true;
                    lockObjects.RootAnimation.Sample();
                    lockObjects.RootAnimation[aniName].enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Hides the play buttons and every stage button while keeping the stage container active,
    /// which is the starting state _startShowingStages expects.
    /// </summary>
    public void HideButtons() {
        SetActivePlayButtonAnchor(false);
        SetStageButtonsVisible(true);
        var stages = stageController.GetStageUIObjects();
        foreach (var stage in stages) {
            stage.gameObject.SetActive(false);
        }
    }

    private void SetStageButtonsVisible(bool isActive) {
        if (stageController.gameObject.activeSelf != isActive) {
            stageController.gameObject.SetActive(isActive);
        }
    }

    public void StartShowingButtons(Action onFinished) {
        AudioController.Play(AudioNames.Lobby.Planet_Open_Star);
        StartCoroutine(_startShowingStages(onFinished));
    }

    /// <summary>
    /// Pops the stage buttons in one at a time, each from scale 0 to 1 over 0.2 s with an overshoot
    /// ease. About 0.1 s of frame time passes between stages, so 5 stages take roughly 0.5 s before
    /// the play buttons appear and onFinished runs.
    /// </summary>
    private IEnumerator _startShowingStages(Action onFinished) {
        var stageUiObjs = stageController.GetStageUIObjects();
        foreach (var obj in stageUiObjs) {
            obj.gameObject.SetActive(true);
            obj.transform.localScale = Vector3.zero;
            LeanTween.scale(obj.gameObject, Vector3.one, 0.2f).setEaseOutBack();
            // Counts down real frame deltas instead of a WaitForSeconds, so the stagger follows
            // the frame time.
            for (var t = 0.1f; t > 0; t -= Time.deltaTime) {
                yield return null;
            }
        }

        yield return null;
        SetActivePlayButtonAnchor(true);

        if (onFinished != null) {
            onFinished();
        }
    }

    #endregion

    #region Set Data

    /// <summary>
    /// Plays the cloud's current clip and uses that clip's length as the duration of the tint
    /// reversal, so the tint and the cloud finish together.
    /// </summary>
    public void HideCloud() {
        var aniLength = 0f;
        if (lockObjects != null) {
            if (null != lockObjects.RootObject) {
                lockObjects.RootObject.gameObject.SetActive(true);
            }

            if (null != lockObjects.RootAnimation) {
                aniLength = lockObjects.RootAnimation.clip.length;
                lockObjects.RootAnimation.Play();
            }
        }

        // Only groupings with IsChangedColor get a callback, but the target is the full list
        // Count. If any grouping was untinted, the callbacks never hide the root and the coroutine
        // below does it instead.
        var reversedCount = 0;
        if (colorGroupings != null) {
            for (var i = 0; i < colorGroupings.Count; i++) {
                if (colorGroupings[i].IsChangedColor) {
                    colorGroupings[i].ReversedColor(aniLength, () => {
                        ++reversedCount;
                        if (colorGroupings.Count == reversedCount) {
                            if (lockObjects != null && null != lockObjects.RootObject) {
                                lockObjects.RootObject.gameObject.SetActive(false);
                            }
                        }
                    });
                }
            }
        }

        // If not every grouping has reported back by this point, the root is hidden after
        // aniLength seconds anyway.
        if (reversedCount != colorGroupings.Count) {
            StartCoroutine(OnFinishedHideAnimation(aniLength));
        }
    }

    /// <summary>
    /// Dereferences lockObjects and its RootObject directly, so it relies on HideCloud having them
    /// assigned.
    /// </summary>
    private IEnumerator OnFinishedHideAnimation(float delay) {
        yield return new WaitForSeconds(delay);
        lockObjects.RootObject.gameObject.SetActive(false);
    }

    public void SetChapterData(ChapterInfoData chapterInfo) {
        planet.SetActive(true);
        comingSoonParent.gameObject.SetActive(false);
        chapterInfoData = chapterInfo;
        // The two out-game tutorials are registered only for chapter 1 and only in the lobby
        // scene. This needs the play buttons created in Start to already exist.
        if (null != SceneController.Lobby
            && chapterInfo.ChapterId == 1) {
            SceneController.Common.TutorialResister(
                OutGameTutorial.EnterBonusLevel_all_gold_medal,
                constellationAnimation.GetComponent<TutorialArrow>(),
                0);
            SceneController.Common.TutorialResister(
                OutGameTutorial.EnterNormalLevel,
                _centralButtonGroupRoot.PlayButtonFinger,
                0);
        }
        // OnChapterData's code before its single yield runs immediately inside StartCoroutine, so
        // the view is filled before this call returns.
        StartCoroutine(OnChapterData());
    }

    /// <summary>
    /// Resets the star controller first so SetStarController rebuilds the constellation from
    /// scratch for the same chapter data.
    /// </summary>
    public void RefreshChapterData() {
        starController.Reset();
        StartCoroutine(OnChapterData());
    }

    /// <summary>
    /// Order matters here. SetMomoData may activate the moving planet, and the flag rule below
    /// reads that planet's active state, so momo must be set before the status branch.
    /// </summary>
    private IEnumerator OnChapterData() {
        ChapterTitlePos = chapterInfoData.ChapterTitlePosition;
        // NGUI markup: [i] italicises the chapter number, giving for example "#3" in italics.
        indexText.text = string.Format("#[i]{0}[/i]", chapterInfoData.ChapterId);
        SetChapterText(chapterInfoData.ChapterIdColor
            , chapterInfoData.ChapterTitle
            , chapterInfoData.ChapterTitleColor
            , chapterInfoData.MaxStageColor);
        SetPlanetData();
        SetMomoData();
        // A chapter with no constellation entry has its star controller hidden, not left showing
        // the previous chapter's stars.
        var constellationInfo = ChapterDataManager.Instance.GetConstellationInfo(chapterInfoData.ConstellationId);
        if (constellationInfo != null) {
            starController.gameObject.SetActive(true);
            starController.SetStarController(constellationInfo, chapterInfoData.ChapterId);
        }
        else {
            starController.gameObject.SetActive(false);
        }

        SetStageData();
        SetObjectData();

        if (facebookRankingController != null)
            facebookRankingController.UpdateFacebookFriendsRanking(chapterInfoData.ChapterId);

        var eulerAngles = Vector3.zero;

        // Locked branch: cloud on, tint on, flag and play buttons off.
        if (ChapterStatus == ZoneStatus.Locked) {
            if (lockObjects != null) {
                if (null != lockObjects.RootObject) {
                    lockObjects.RootObject.gameObject.SetActive(true);
                }

                if (null != lockObjects.RootAnimation) {
                    lockObjects.RootAnimation.gameObject.SetActive(true);
                }

                // Random.Range with int bounds excludes 4, so the clip is one of the three names
                // ending 01, 02 or 03. The string overload of StartCoroutine is used to pass that
                // name.
                StartCoroutine("OnStartedLockedAnimation", "LobbyLockedCloud_0" + UnityEngine.Random.Range(1, 4));
            }


            if (colorGroupings != null) {
                for (var i = 0; i < colorGroupings.Count; i++) {
                    if (!colorGroupings[i].IsChangedColor) {
                        colorGroupings[i].ChangedColor();
                    }
                }
            }

            SetFlagVisible(false);
            SetActivePlayButtonAnchor(false);
        }
        else {
            // Unlocked branch: the statue follows the status, the cloud and tint are removed, and
            // the pivot is turned to the current stage.
            SetClearStatus();

            if (lockObjects != null && null != lockObjects.RootObject) {
                lockObjects.RootObject.gameObject.SetActive(false);
            }

            if (colorGroupings != null) {
                for (var i = 0; i < colorGroupings.Count; i++) {
                    if (colorGroupings[i].IsChangedColor) {
                        colorGroupings[i].ReversedColor();
                    }
                }
            }

            var stageCount = Singleton<UserManager>.Instance.GetStageCount(chapterInfoData.ChapterId);
            // Integer division: 8 stages give 45 degrees per stage, and 7 give 51, so the
            // truncation accumulates around the ring.
            var eachStageSize = 360 / stageCount;
            switch (ChapterStatus) {
                case ZoneStatus.Cleared:
                case ZoneStatus.Completed:
                    // Cleared and Completed chapters sit one step back, for example -45 degrees
                    // with 8 stages. Statuses that match no case, such as Opened, keep the zero
                    // angle.
                    eulerAngles = new Vector3(0, 0, -1 * eachStageSize);
                    break;
                case ZoneStatus.InProgress:
                    var stageOrder = ZoneDataHelper.GetStageOrder(
                        Singleton<UserManager>.Instance.userData.NextStageNo,
                        Singleton<UserManager>.Instance.userData.CurrentZoneNo
                    );
                    // In progress, the pivot turns by the next stage's order within the current
                    // zone, for example order 3 with 8 stages gives 135 degrees.
                    eulerAngles = new Vector3(0, 0, stageOrder * eachStageSize);
                    break;
            }
            rotationPivot.localEulerAngles = eulerAngles;

            SetActivePlayButtonAnchor(true);
            // The flag shows while the chapter is in progress, or when it is completed and the
            // moving planet is not shown on it.
            SetFlagVisible(ChapterStatus == ZoneStatus.InProgress ||
                           (ChapterStatus == ZoneStatus.Completed && !parentMovePlanet.gameObject.activeSelf));
        }

        // Stage buttons stay hidden for both Locked and Opened chapters and are shown for every
        // other status.
        SetStageButtonsVisible(ChapterStatus != ZoneStatus.Locked && ChapterStatus != ZoneStatus.Opened);
        yield return null;
    }

    /// <summary>
    /// Returns true when the moving planet is shown for this chapter. In that case momo is removed,
    /// and SetMomoData uses the result to skip placing momo.
    /// </summary>
    public bool SetAciveMovePlanetAnimation() {
        if (IsPossibleMovePlanet()) {
            RemoveMomo();
            ParentMovePlanet.gameObject.SetActive(true);

            // The moving planet is placed only if the parent has no child yet, so repeated calls
            // do not reset an already placed planet.
            if (ParentMovePlanet.childCount == 0) {
                Singleton<ChapterManager>.Instance.GetChapterListView.movePlanetController.ResetState();
                Singleton<ChapterManager>.Instance.GetChapterListView.movePlanetController.SetPosition(
                    ParentMovePlanet, true);
            }

            return true;
        }

        ParentMovePlanet.gameObject.SetActive(false);
        return false;
    }

    /// <summary>
    /// Right after the selected current stage is cleared, the move is blocked. Otherwise it is
    /// allowed only when the next zone (ChapterId + 1) can be unlocked.
    /// </summary>
    private bool IsPossibleMovePlanet() {
        if (Singleton<UserManager>.Instance.userData.IsClearStageLevel &&
            SceneController.Common.SelectedStageNo ==
            Singleton<UserManager>.Instance.userData.CurrentStageNo) {
            return false;
        }

        if (Singleton<UserManager>.Instance.IsNextZoneUnlockable(chapterInfoData.ChapterId + 1)) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Shows a placeholder instead of the planet. The caller owns comingSoon; it is reparented here
    /// with an identity local transform. OnChapterData does not run, so only chapterInfoData is
    /// updated.
    /// </summary>
    public void SetComingSoon(Transform comingSoon, ChapterInfoData chapterInfoData) {
        this.chapterInfoData = chapterInfoData;
        planet.SetActive(false);

        comingSoonParent.gameObject.SetActive(true);

        comingSoon.gameObject.SetActive(true);
        comingSoon.parent = comingSoonParent.transform;
        comingSoon.localPosition = Vector3.zero;
        comingSoon.localRotation = Quaternion.identity;
        comingSoon.localScale = Vector3.one;
    }

    /// <summary>
    /// Only a Cleared status shows the statue and removes momo; Completed and the others hide the
    /// statue. onComplete runs synchronously before returning.
    /// </summary>
    public void SetClearStatus(Action onComplete = null) {
        switch (ChapterStatus) {
            case ZoneStatus.Cleared:
                RemoveMomo();
                clearStatueObject.ClearStatueObject.SetActive(true);
                break;
            default:
                clearStatueObject.ClearStatueObject.SetActive(false);
                break;
        }

        if (onComplete != null) {
            onComplete();
        }
    }

    private void UpdateCurrentStageLevel(int chapterLevel, string maxStageColor = "") {
        if (maxStageColor == string.Empty) {
            maxStageColor = chapterInfoData.MaxStageColor;
        }

        // NGUI colour codes: the received star count is shown in yellow and the maximum in white
        // after a slash, for example 12/24.
        stageIndexText.text = string.Format("[ffea00ff]{0}[ffffffff]/{1}",
            ZoneDataHelper.GetReceivedStarCount(chapterInfoData.ChapterId),
            ZoneDataHelper.GetMaxStarCount(chapterInfoData.ChapterId));
    }

    /// <summary>
    /// Pulses the star label up and back, each leg fScaleStageInfoTimer long, then refreshes its
    /// text. The return value is timer * 0.5 * 4, which is 0.4 s with the 0.2 s default and equals
    /// the two legs together, for callers to wait on.
    /// </summary>
    public float StageInfoAnimation(int chapterLevel) {
        LeanTween.scale(stageIndexText.gameObject
                , new Vector3(fScaleStageInfo, fScaleStageInfo, 1)
                , fScaleStageInfoTimer)
            .setOnComplete(delegate {
                LeanTween.scale(stageIndexText.gameObject
                        , Vector3.one
                        , fScaleStageInfoTimer)
                    .setOnComplete(() => {
                        UpdateCurrentStageLevel(chapterLevel);
                    });
            });

        // 적당한 딜레이로...
        return fScaleStageInfoTimer * .5f * 4;
    }

    public void SetChapterText(string indexColor,
        string title,
        string titleColor,
        string maxStageColor) {
        if (chapterInfoData != null) {
            // The TextLocalizer must sit on this same GameObject. The localized name is then
            // wrapped in italic markup, and the star label is refreshed.
            var textLocalizer = gameObject.GetComponent<TextLocalizer>();
            textLocalizer.LocalizeToTextObject(nameText.gameObject,
                Name.ChapterNameKey(chapterInfoData.ChapterId));
            nameText.text = string.Format("[i]{0}[/i]", nameText.text);

            UpdateCurrentStageLevel(chapterInfoData.ChapterId, maxStageColor);
        }
    }

    /// <summary>
    /// An empty name falls back to the chapter's own planet texture. The name is appended to the
    /// planet texture folder under Resources.
    /// </summary>
    public void SetPlanetData(string textureName = "") {
        if (textureName == string.Empty) {
            textureName = chapterInfoData.PlanetTexture;
        }

        texturePlanet =
            Resources.Load<Texture2D>(ConstantValues.Path.TexturePlanetFolderPath + textureName);
        // When the load returns null, planetTexture keeps whatever it showed before, but
        // texturePlanet is now null, so Reset will not clear it.
        if (texturePlanet != null) {
            planetTexture.mainTexture = texturePlanet;
            planetTexture.MakePixelPerfect();
        }
    }

    public void RemoveMomo() {
        if (momoObjects != null)
            momoObjects.RemoveMomo();
    }

    public void SetMomoData(bool isForced = false) {
        // 이동 행성이 Active 상태면 Momo를 표시하면 안된다.
        if (SetAciveMovePlanetAnimation()) return;

        // Momo appears only on the chapter matching the user's current zone, and only when the
        // moving planet did not take its place.
        if (chapterInfoData.ChapterId == Singleton<UserManager>.Instance.userData.CurrentZoneNo) {
            momoObjects.SetMomoData();
        }
    }

    private void SetMomoSpeech() {
    }

    private void SetStageData() {
        stageController.SetStageData(chapterInfoData.ChapterId);
    }

    private void SetObjectData() {
        decoController.SetObjectData(chapterInfoData);
        // Toggling off and on re-runs the OnDisable and OnEnable of the deco controller and its
        // children after the new data is set.
        decoController.gameObject.SetActive(false);
        decoController.gameObject.SetActive(true);
    }

    public void CreateObject(Vector3 position) {
        decoController.CreateObject(position);
    }

    public void DeleteObject(UIObject uiObj) {
        decoController.DeleteObject(uiObj);
    }

    /// <summary>
    /// Reset runs first, so chapterInfoData is already null when the deco and star objects are
    /// deleted.
    /// </summary>
    public void DeleteAllObject() {
        Reset();
        decoController.DeleteAllObject();
        starController.DeleteAllObject();
    }

    public List<DecoInfoData> GetDecoInfoDataList() {
        return decoController.GetObjectInfoDataList();
    }

    #endregion

    #region set Data b

    public void DecoAnimation(int stageLevel, Action<bool> onComplete = null) {
        decoController.ClearAnimation(stageLevel, onComplete);
    }

    #endregion

    #region set Data c

    /// <summary>
    /// Flies the stage's star from its stage button to the matching large constellation star, then
    /// blinks that star and shows the reward. If the node is missing, onComplete still runs so the
    /// callback chain does not stall.
    /// </summary>
    private void FlyingStarAnimation(int stageNo, float delayTime = 0f, Action onComplete = null) {
        var starNodeId = ZoneDataHelper.GetStageStarNodeId(stageNo);
        var nodeObject = starController.LargerStarObjects.Find(starNodeId);
        if (null == nodeObject) {
            Logger.LogError("[ChapterController/FlyingStarAnimation]larger star object not found.");
            if (onComplete != null) onComplete();
            return;
        }

        stageController.FlyingStar(stageNo, nodeObject.transform.position, delayTime, () => {
            nodeObject.Blink();
            starController.ShowReward(onComplete);
        });
    }

    /// <summary>
    /// Same lookup as above, but the constellation star itself flies to endPoint. A missing node
    /// again completes at once, which keeps AllLevelClearAnimation's arrival count consistent.
    /// </summary>
    private void FlyingStarAnimationFromConstellation(int stageNo, Vector3 endPoint, float delayTime,
        Action onComplete) {
        var starNodeId = ZoneDataHelper.GetStageStarNodeId(stageNo);
        var nodeObject = starController.LargerStarObjects.Find(starNodeId);
        if (null == nodeObject) {
            Logger.LogError("[ChapterController/FlyingStarAnimation]larger star object not found.");
            if (onComplete != null) onComplete();
            return;
        }

        StartCoroutine(nodeObject.FlyingStar(endPoint, delayTime, onComplete));
    }

    public void LevelOpenAnimation(int stageLevel, StageClearGrade medal, Action onComplete = null) {
        // A newly opened stage always starts from NotCleared before moving to the given medal.
        stageController.ChangeMedal(stageLevel, StageClearGrade.NotCleared, medal, () => {
            if (onComplete != null)
                onComplete();
        });
    }


    public async void LevelClearAnimation(bool isChangedStage, int stageLevel, StageClearGrade prevMedal,
        StageClearGrade currMedal, Action onComplete = null) {
        stageController.ChangeMedal(stageLevel, prevMedal, currMedal, () => {
            // A star flies only on a first clear (previous medal NotCleared). A better medal on an
            // already cleared stage only swaps the medal and completes.
            if (prevMedal == StageClearGrade.NotCleared) {
                AudioController.Play(AudioNames.Lobby.StageClear_AttachStar);
                FlyingStarAnimation(stageLevel, 0, () => {
                    starController.OnBlink(isChangedStage, stageLevel, currMedal);
                    onComplete?.Invoke();
                });
            }
            else {
                onComplete?.Invoke();
            }
        });
    }

    /// <summary>
    /// Runs the chapter-complete sequence, but only when the chapter has a constellation and all
    /// normal stages are cleared; otherwise onComplete runs at once.
    /// </summary>
    public void AllLevelClearAnimation(int stageLevel, StageClearGrade medal, Action onComplete = null) {
        if (chapterInfoData.ConstellationId == 0) {
            if (onComplete != null) onComplete();
            return;
        }

        if (ZoneDataHelper.IsAllNormalStageCleared(chapterInfoData.ChapterId) == false) {
            if (onComplete != null) onComplete();
            return;
        }

        var isFlyingFromConstellation = true;
        var stageCount = Singleton<UserManager>.Instance.GetStageCount(chapterInfoData.ChapterId);
        var flyingCount = 0;
        Action canceller = null;
        // The receiver is registered before any star flies, so every OnEndedFlyingStar
        // notification is counted. canceller unregisters it once the sequence finishes.
        canceller = NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnEndedFlyingStar, () => {
            if (isFlyingFromConstellation) {
                flyingCount++;
                // The first arrival starts the constellation clear animation while the other stars
                // are still flying.
                if (flyingCount == 1) {
                    StartCoroutine(OnClearConstellation(() => starController.SetConstellationTouchMark()));
                }
                else if (flyingCount >= stageCount) {
                    if (onComplete != null) onComplete();
                    canceller();
                }
            }
            else {
                // Chapter 1 path: one notification, then the constellation animation plays and
                // completion follows it.
                StartCoroutine(OnClearConstellation(() => {
                    starController.SetConstellationTouchMark();
                    if (onComplete != null) onComplete();
                    canceller();
                }));
            }
        });

        stageController.Bright();
        AudioController.Play(AudioNames.Lobby.Chapter_Clear_All);

        // From chapter 2 on, every stage's star flies from the constellation to the lobby end
        // point.
        if (chapterInfoData.ChapterId >= 2) {
            var targetPos = SceneController.Lobby.ChapterClearStarAnimationEndPoint;
            var firstStageNo = ZoneDataHelper.GetFirstStageNo(chapterInfoData.ChapterId);
            float delayTime = 0;
            SceneController.Lobby.PlayConstellationClearEffect();
            // The stage numbers are consecutive from the chapter's first stage and are shuffled,
            // so the stars leave in random order.
            foreach (var stageNo in Enumerable.Range(firstStageNo, stageCount).ToList().Shuffle()) {
                FlyingStarAnimationFromConstellation(stageNo, targetPos, delayTime,
                    () => NotiCenter.Instance.Notify(NotiCenter.eNotification.OnEndedFlyingStar));
                // The flights start 0.2 s apart: with 8 stages the last one starts 1.4 s after the
                // first.
                delayTime += 0.2f;
            }
        }
        else {
            // Set to false before the notification so the receiver takes the single-shot branch.
            isFlyingFromConstellation = false;
            NotiCenter.Instance.Notify(NotiCenter.eNotification.OnEndedFlyingStar);
        }
    }

    public IEnumerator OnClearConstellation(Action onComplete = null) {
        AudioController.Play(AudioNames.Lobby.Chapter_Clear);
        constellationAnimation.PlayAnimationClip("Lobby_Starsign_Clear");
        var aniState = constellationAnimation["Lobby_Starsign_Clear"];
        // Chapter 1 plays the clip at triple speed. The wait is the Animation's current clip
        // length divided by speed, so a 3 s clip waits 1 s there and 3 s from chapter 2 on.
        var speed = chapterInfoData.ChapterId >= 2 ? 1 : 3;
        aniState.speed = speed;
        yield return new WaitForSeconds(constellationAnimation.clip.length / speed);

        if (onComplete != null)
            onComplete();
    }

    #endregion

    #region set Data d

    [Serializable]
    public struct MakeRocketAnimationInfo {
        public Vector3 momoObjectPosition;
        public Vector3 momoObjectAngle;
        public float momoObjectSize;
    }

    [SerializeField] private MakeRocketAnimationInfo makeRocketAnimationInfo;

    public void RotateAtBaseTerrain(int direction, float delayTime = 0f, Action onCompleted = null) {
        // An explicit 0 cannot be passed as a real duration; it means use fClearAniTime.
        if (delayTime == 0f) {
            delayTime = fClearAniTime;
        }

        var rotate = rotationPivot.rotation.eulerAngles;
        var stageCount = Singleton<UserManager>.Instance.GetStageCount(chapterInfoData.ChapterId);
        // Adds one stage step in the given direction. The division is float, so 8 stages with
        // direction -1 give -45 degrees, unlike the integer step in OnChapterData.
        rotate.z = rotate.z + direction * 360f / stageCount;

        LeanTween.rotate(rotationPivot.gameObject, rotate, delayTime).setEase(LeanTweenType.linear)
            .setOnComplete(() => {
                if (onCompleted != null)
                    onCompleted();
            });
        // The stage and ranking controllers get the same duration so they turn in step with the
        // pivot.
        stageController.RotateAtBaseTerrain(delayTime);
        if (facebookRankingController != null)
            facebookRankingController.RotateAtBaseTerrain(delayTime);
    }

    /// <summary>
    /// Runs the callback immediately; there is no animation in between.
    /// </summary>
    public void CarAnimation(Action onComplete = null) {
        if (onComplete != null) onComplete();
    }

    #endregion

    #region button

    /// <summary>
    /// Locked chapters ignore the click. The popup opens for the user's current zone and next
    /// stage, not for this controller's chapter.
    /// </summary>
    public void OnPlayButtonClicked() {
        if (ChapterStatus == ZoneStatus.Locked) return;
        LobbySceneHandler lobbyScene = SceneController.Lobby;
        if (lobbyScene != null) {
            lobbyScene.OpenStartPopup(Singleton<UserManager>.Instance.userData.CurrentZoneNo,
                Singleton<UserManager>.Instance.userData.NextStageNo);
        }
    }

    /// <summary>
    /// Locked chapters ignore the click; otherwise the chapter list view plays its next-planet
    /// opening.
    /// </summary>
    public void OnNextChapterButtonClicked() {
        if (ChapterStatus == ZoneStatus.Locked) return;
        var chapterListView = Singleton<ChapterManager>.Instance.GetChapterListView;
        if (chapterListView != null)
            chapterListView.PlayOpenNextPlanet();
    }

    /// <summary>
    /// Locked chapters ignore the click; otherwise the chapter list view is navigated with
    /// int.MaxValue as the chapter.
    /// </summary>
    public void OnCommingSoonButtonClicked() {
        if (ChapterStatus == ZoneStatus.Locked) return;
        var chapterListView = Singleton<ChapterManager>.Instance.GetChapterListView;
        if (chapterListView != null)
            chapterListView.SetNaviChapter(int.MaxValue);
    }

    public void SetFlagVisible(bool visible) {
        _flagRoot.SetActive(visible);
    }

    /// <summary>
    /// Toggles the planet info root and only the decos whose StagePos is 0, addressed by their
    /// index in decoController.objects.
    /// </summary>
    public void SetLayer1Visible(bool visible) {
        _planetInfoRoot.SetActive(visible);
        for (var i = 0; i < decoController.objects.Count; ++i) {
            if (decoController.objects[i].GetObjectInfoData.StagePos == 0) {
                decoController.SetDecoEnabled(i, visible);
            }
        }
    }

    /// <summary>
    /// Returns the duration reported by momoObjects for callers to wait on; momoObjects must be
    /// assigned.
    /// </summary>
    public float PlayMovePlanetTransportAnimation(bool isTransportIn) {
        return momoObjects.PlayMovePlanetTransportAnimation(isTransportIn);
    }

    // 스테이지 진행 버튼이 보여지고, 참여하기 버튼이 보여지는 등의 인터렉션 처리.
    public void StartChapterShowAnimation() {
        if (SceneController.Common != null) {
            // Tells the common scene controller to stop showing the active-stage state while the
            // chapter intro runs.
            SceneController.Common.ShowActivedStageStage = false;
        }

        SetActivePlayButtonAnchor(false);
    }

    /// <summary>
    /// Restores the active-stage display and reopens the play buttons, unless the user has just
    /// cleared a stage level.
    /// </summary>
    public void EndChapterShowAnimation() {
        if (SceneController.Common != null) {
            SceneController.Common.ShowActivedStageStage = true;
        }

        if (!Singleton<UserManager>.Instance.userData.IsClearStageLevel) {
            SetActivePlayButtonAnchor(true);
        }
    }

    /// <summary>
    /// Buttons appear only when asked for, chapter data is set and the chapter is not Locked.
    /// Because of this gate, callers can pass true without checking the status themselves.
    /// </summary>
    public void SetActivePlayButtonAnchor(bool isActive) {
        _playButtonsAnchor.gameObject.SetActive(
            chapterInfoData != null &&
            ChapterStatus != ZoneStatus.Locked && isActive
        );
    }

    #endregion
}
