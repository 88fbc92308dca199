/*
 * Drives the vehicle storage screen, which combines a recycled list of vehicles three per row, a
 * detail panel for the chosen vehicle and buttons that mount or unmount it through a server
 * request. Show works out the row count from the car table and shows the mounted vehicle. After
 * one fixed-update wait, it scrolls toward a newly acquired vehicle or the mounted one. Row items
 * call OnSelectedTransport to select and InstTransport to borrow pooled models. A successful mount
 * change rebuilds the panel and refreshes the lobby chapter and any open game-start popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using DorroRa;
using DorroRa.Service;
using DorroRa.Network;
using DorroRa.Service.Contents;
using DorroRa.UI;
using DorroRa.Scene;
using Momo;

/// <summary>
/// 보관소 뷰 컨트롤러
/// </summary>
public class GarageViewController : MonoBehaviour
{
    #region Category. 탈것 리스트

    /// <summary>
    /// Start calls Init on the GarageItemGroup of each direct child of this container, so every
    /// child is expected to carry one.
    /// </summary>
    [Header("탈것 리스트")]
    [SerializeField]
    private UIWrapContent wrapContent;

    [SerializeField]
    private UIScrollView scrollView;

    /// <summary>
    /// Holding parent for pooled list models that are not on screen; InstTransport and
    /// ClearUsedTransport move models here and deactivate them.
    /// </summary>
    [SerializeField]
    private Transform cachedTransportParent;

    #endregion

    #region Category. 선택한 탈것 정보

    /// <summary>
    /// Parent of the large model for the selected vehicle, which SetSelectedTransportInfo destroys
    /// and recreates on each refresh.
    /// </summary>
    [Header("선택한 탈것 정보")]
    [SerializeField]
    private Transform transportParent;

    [SerializeField]
    private UIWidgetColorGrouping uiColorGrouping;

    /// <summary>
    /// Shown in place of selectedInfoObject when the default vehicle is selected or when its detail
    /// model can't be created.
    /// </summary>
    [SerializeField]
    private GameObject guideDescObject;

    [SerializeField]
    private GameObject selectedInfoObject;

    [SerializeField]
    private UILabel lbName;

    [SerializeField]
    private UIEmojiLabel lbSkillDesc;

    [SerializeField]
    private UIEmojiLabel lbAchievementDesc;

    [SerializeField]
    private GameObject achievementCompletedObject;

    [SerializeField]
    private UISlider achievementProgressBar;

    [SerializeField]
    private UILabel lbAchievementProgressValue;

    [SerializeField]
    private MPUIButton getOnButton;

    [SerializeField]
    private MPUIButton removeButton;

    [SerializeField]
    private UISprite spGetOnButton;

    [SerializeField]
    private UISprite spRemoveButton;

    /// <summary>
    /// Indexed by vehicle id minus VehicleDefault minus one, as worked out in GetTransportIndex.
    /// </summary>
    [SerializeField]
    private TransportController[] transportPrefabs;

    #endregion

    /// <summary>
    /// -1 means no selection; Show overwrites it with the mounted vehicle id and OnClose resets it.
    /// </summary>
    private int selectedTransportID = -1;
    /// <summary>
    /// Detail-panel model only, kept apart from the pooled list models in cachedTransports.
    /// </summary>
    private TransportController transportController;
    /// <summary>
    /// Pool of list models keyed by vehicle id, filled on first request by InstTransport; entries
    /// are reparented and deactivated but never removed here.
    /// </summary>
    private Dictionary<int, TransportController> cachedTransports = new Dictionary<int, TransportController>();
    /// <summary>
    /// Ids whose pooled model has been handed to a row, which Hide uses to send those models back
    /// to the holding parent.
    /// </summary>
    private List<int> usedTransports = new List<int>();
    private UIWrapContentHelper wrapContentHelper;

    private int lineCount; // 보유 탈것 리스트가 몇 줄인지.

    #region  Initialize

    /// <summary>
    /// Each pre-built row gets the selection and model-instantiation callbacks once, and these
    /// serve every later render of that row.
    /// </summary>
    private void Start()
    {
        getOnButton.Initialized(OnClickGetOnButton);
        removeButton.Initialized(OnClickRemoveButton);

        for (int i = 0; i < wrapContent.transform.childCount; ++i)
        {
            GarageItemGroup item = wrapContent.transform.GetChild(i).GetComponent<GarageItemGroup>();
            item.Init(OnSelectedTransport, InstTransport);
        }
    }

    #endregion

    #region Interface. Actions

    public void Show()
    {
        if (!(gameObject.activeSelf))
            gameObject.SetActive(true);

        var numItems = DorroRa.Config.Game.CarTable.count;
        // Rows of three rounded up: 10 vehicles give 10 / 3 = 3, and the remainder 1 adds a row,
        // so lineCount is 4.
        lineCount = (numItems / 3);
        // 만약 3의 배수가 아니면
        if (numItems % 3 > 0)
            lineCount++;

        // Created on the first Show and kept for later calls; rows are drawn through
        // OnRenderWrapContentItem.
        if (wrapContentHelper == null)
        {
            wrapContentHelper = UIWrapContentHelper.Create(wrapContent);
            wrapContentHelper.OnRenderEvent = OnRenderWrapContentItem;
        }

        selectedTransportID = Singleton<UserManager>.Instance.userData.MountTransportId;
        // Opening always starts from the mounted vehicle; false skips
        // wrapContentHelper.RefreshRender at this point.
        SetSelectedTransportInfo(false);

        // UI 컴포넌트들의 초기 위치 설정을 위해,
        // FixedUpdate가 호출될 때 까지 기다립니다.
        StartCoroutine(RepositionList());
    }

    /// <summary>
    /// 리스트를 다시 재조정합니다.
    /// </summary>
    private IEnumerator RepositionList()
    {
        yield return new WaitForFixedUpdate();

        var firstNewId = GetFristNewTransportID();
        // 처음 획득한 착용 가능한 탈것이 없다면 획게 있는 현재 탈것 기준
        var id = (firstNewId > 0) ? firstNewId : Singleton<UserManager>.Instance.userData.MountTransportId;
        // Turns the id into its position in the vehicle ordering so the row can be derived from
        // it.
        var targetId = DorroRa.Util.DateUtil.GetTransportIndexByID(id);

        // Picks a top row that leaves the target one or two rows below it: index 7 gives row 2
        // with remainder 1, so currLine becomes 1; index 9 gives row 3 with remainder 0, so
        // currLine also becomes 1. Rows 0 and 1 stay as they are.
        var currLine = targetId / 3;
        if (currLine > 1)
            currLine -= (targetId % 3) != 0 ? 1 : 2;

        // Caps the top row so the last two rows fill the view, so with 4 rows currLine is at most
        // 2.
        if (currLine > lineCount - 2)
            currLine = lineCount - 2;

        // Stops the scroll view's spring motion, then has the helper lay out lineCount rows
        // starting from currLine.
        scrollView.DisableSpring();
        wrapContentHelper.BeforeShowTween(lineCount, false, currLine);
    }

    /// <summary>
    /// 처음 획득한 착용 가능한 탈것 조회
    /// </summary>
    private int GetFristNewTransportID()
    {
        // Reads a comma-separated id list stored per user under NewTransportMark plus the user id
        // and returns the smallest parsed id the user owns, or -1 when none qualifies. For example
        // " 5, x, 3," yields 3 when both 3 and 5 are owned, because "x" fails to parse and the
        // trailing empty entry is dropped.
        var id = -1;
        var lastId = Momo.MomoPrefs.GetString("NewTransportMark" + HSPController.Platform.UserID, string.Empty);

        var ids = lastId.Split(',').Select((s) => { return s.Trim(); }).Where((s) => { return !string.IsNullOrEmpty(s); });
        foreach (var transport in ids)
        {
            int n;
            if (int.TryParse(transport, out n))
            {
                if (GameDataHelper.HasTransport(n))
                {
                    if (id < 0 || id > n)
                        id = n;
                }
            }
        }

        return id;
    }

    public void Hide()
    {
        // Moves every model currently lent to a row back under cachedTransportParent and
        // deactivates it.
        ClearUsedTransport();

        gameObject.SetActive(false);
    }

    public void OnClose()
    {
        Hide();

        // The same-id guard in OnSelectedTransport applies only to positive ids, so after this
        // reset any id is accepted.
        selectedTransportID = -1;
    }

    #endregion

    #region Function. 탈것 정보 처리

    private void OnSelectedTransport(int _transportID)
    {
        // Reselecting the current positive id is ignored, which avoids rebuilding the detail
        // model.
        if (selectedTransportID > 0 && selectedTransportID == _transportID)
            return;

        selectedTransportID = _transportID;
        SetSelectedTransportInfo();
    }

    private void SetSelectedTransportInfo(bool isRefreshList = true, bool isShowRideAni = false)
    {
        // 기존 생성된 탈것 오브젝트는 전부 삭제.
        if (transportController != null)
        {
            Destroy(transportController.gameObject);
            transportController = null;
        }

        // Both flags are read later by the model-creation callback. They stay false for the
        // default vehicle and for an id with no table info, which leaves that model still.
        var isMount = false;
        var isCollected = false;
        // 가이드를 보여준다.
        if (selectedTransportID == (int)ItemId.VehicleDefault)
        {
            // For the default vehicle only the guide text is shown, and both buttons are hidden.
            guideDescObject.SetActive(true);
            selectedInfoObject.SetActive(false);

            getOnButton.gameObject.SetActive(false);
            removeButton.gameObject.SetActive(false);
        }
        // 탈것 정보를 보여준다
        else
        {
            guideDescObject.SetActive(false);
            selectedInfoObject.SetActive(true);

            // Redraws the rows, which receive selectedTransportID through OnRenderWrapContentItem;
            // Show passes false.
            if (isRefreshList)
                wrapContentHelper.RefreshRender();

            lbName.text = $"[i]{Name.TransportName(selectedTransportID)}";
            var info = GameDataHelper.ToTransportInfo(DorroRa.Config.Game.CarTable.find(selectedTransportID));
            if (info != null)
            {
                isMount = (selectedTransportID.Equals(Singleton<UserManager>.Instance.userData.MountTransportId));
                achievementProgressBar.gameObject.SetActive(!info.isCollected);
                achievementCompletedObject.SetActive(info.isCollected);

                // Buttons appear only for collected vehicles. The colliders make Get On respond
                // only when the vehicle isn't mounted and Remove only when it is, so exactly one
                // of them responds.
                getOnButton.gameObject.SetActive(info.isCollected);
                removeButton.gameObject.SetActive(info.isCollected);
                spGetOnButton.spriteName = isMount ? "btn_garage_geton_on" : "btn_garage_geton";
                if (getOnButton.gameObject.activeSelf)
                    getOnButton.GetComponent<BoxCollider>().enabled = !isMount;
                if (removeButton.gameObject.activeSelf)
                    removeButton.GetComponent<BoxCollider>().enabled = isMount;

                // Uses the first achievement that rewards this vehicle. Progress is shown only
                // while the vehicle is uncollected, and a missing achievement only logs a warning,
                // leaving the previous label and bar values.
                var achievementId = AchievementDataHelper.GetAchievementRewardFor((ItemId)selectedTransportID).FirstOrDefault();
                var ach = AchievementDataHelper.GetAchievementReward(achievementId);
                isCollected = info.isCollected;
                if (!info.isCollected)
                {
                    if (ach != null)
                    {
                        lbAchievementProgressValue.text = $"[i]{CSharpExtension.CommaString(ach.current)}/{CSharpExtension.CommaString(ach.goal)}";
                        achievementProgressBar.value = (float)ach.progress;
                    }
                    else
                    {
                        Logger.WarningFormat("[{0}] Achievement not found. Transport id : {1}", "GarageViewController", selectedTransportID);
                    }
                }

                // Skill text uses the first buff only, and its integer ability value fills the
                // placeholder of the localized description.
                var buff = info.buffInfos.FirstOrDefault();
                lbSkillDesc.Text = string.Format(Name.TransprotSkillDescWithIcon((BuffId)buff.id), GameDataHelper.GetBuffAbilityToInt(buff));
                lbAchievementDesc.Text = Name.TransportOpenConditionDesc(selectedTransportID);
            }
        }

        // The detail model arrives through this callback, parented under transportParent; a null
        // result switches the panel back to the guide view and logs an error.
        MomoExtension.CreateTransport(selectedTransportID, (tr) =>
        {
            transportController = tr;

            if (transportController == null)
            {
                guideDescObject.SetActive(true);
                selectedInfoObject.SetActive(false);

                if (isRefreshList)
                    wrapContentHelper.RefreshRender();

                Logger.LogError($"[{nameof(GarageViewController)}/SetCurrentMountedTransportInfo] Can't find transport data. id : {selectedTransportID}");
                return;
            }

            if (selectedTransportID == (int)ItemId.VehicleDefault)
            {
                transportController.StartGarageAnimation();
            }
            else
            {
                // Uncollected vehicles are grayed, uiColorGrouping is recoloured and no animation
                // is started.
                if (isCollected == false)
                {
                    transportController.SetGrayTexture();
                    uiColorGrouping.ChangedColor();
                }

                transportController.SetMount(isMount, false);

                // 장착하고 있던 탈것이라면 라이딩 시작, 보유하고 있다면 Idle 모션 시작, 아직 획득하지 못했다면 정지 상태로 둡니다.
                if (isMount)
                {
                    // isShowRideAni is true only when called from RefreshMountTransportInfos after
                    // a mount change, so the ride animation plays once before the garage loop
                    // starts.
                    if (isShowRideAni)
                    {
                        transportController.StartLobbyRideAnimation(() =>
                        {
                            transportController.StartGarageAnimation();
                        });
                    }
                    else
                    {
                        transportController.StartGarageAnimation();
                    }
                }
                else if (isCollected)
                {
                    transportController.StartGarageAnimation();
                }
            }

        }, transportParent);
    }

    /// <summary>
    /// Objects without a GarageItemGroup are hidden. The others are named after their row index and
    /// given the selection so they can reflect it.
    /// </summary>
    private void OnRenderWrapContentItem(GameObject go, int index)
    {
        var item = go.GetComponent<GarageItemGroup>();
        if (item != null)
        {
            go.SetActive(true);
            go.name = index.ToString();
            item.UpdateData(index, selectedTransportID);
        }
        else
        {
            go.SetActive(false);
        }
    }

    /// <summary>
    /// 탈것 프리팹을 생성 후 전달합니다.
    /// </summary>
    /// <param name="_transportId">전달받을 탈것의 아이디</param>
    /// <param name="onComplete">생성된 탈것이 넘겨질 콜백</param>
    /// <param name="_parent">부모 트랜스폼</param>
    private void InstTransport(int _transportId, Action<TransportController> onComplete,
          int _prevTransportId, Transform _parent)
    {
        // A row slot swaps models: its previous model goes back to the pool and leaves
        // usedTransports, then the requested model is taken from the pool or instantiated. The
        // model is reset to the slot origin with its animation stopped and recorded as used, and
        // onComplete receives it on either path. A _prevTransportId of zero or below means the
        // slot held no model.
        TransportController prevTransport;
        if (_prevTransportId > 0 && cachedTransports.TryGetValue(_prevTransportId, out prevTransport))
        {
            prevTransport.transform.parent = cachedTransportParent;
            prevTransport.gameObject.SetActive(false);
            if (usedTransports.Contains(_prevTransportId))
                usedTransports.Remove(_prevTransportId);
        }

        TransportController inst;
        if (cachedTransports.TryGetValue(_transportId, out inst))
        {
            var trans = inst.transform;
            trans.parent = _parent;
            trans.localPosition = Vector3.zero;
            inst.StopAnimation();
            inst.gameObject.SetActive(true);
            if (onComplete != null)
                onComplete(inst);
        }
        else
        {
            // New instances are stored under the requested id, so two ids that map to the same
            // prefab each get their own instance.
            var index = GetTransportIndex(_transportId);
            var obj = Instantiate(transportPrefabs[index], _parent);
            if (obj == null)
            {
                Logger.Log("[GarageViewController] Instantiating a prefab is failed. : " + _transportId);
                if (onComplete != null)
                    onComplete(null);
            }
            obj.name = transportPrefabs[index].name;
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = Vector3.one;
            obj.StopAnimation();
            cachedTransports.Add(_transportId, obj);

            if (onComplete != null)
                onComplete(obj);
        }

        // Each id is listed at most once.
        if (usedTransports.Contains(_transportId) == false)
            usedTransports.Add(_transportId);
    }

    private int GetTransportIndex(int transportId)
    {
        // Example: VehicleDefault + 1 maps to 0 and VehicleDefault + 3 to 2; VehicleDefault itself
        // gives -1 and falls back to 0, while ids past the array log a message and use the last
        // prefab.
        int index = transportId - (int)ItemId.VehicleDefault - 1;
        if (index < 0) // 마법양탄자에 대한 오브젝트가 없기 때문에 비어 있다면 0을 반환하게 한다.
        {
            index = 0;
        }
        else if (index > transportPrefabs.Length - 1)
        {
            Logger.Log("[GarageViewController] Can't find linked transport prefab. id : " + transportId);
            index = transportPrefabs.Length - 1;
        }
        return index;
    }

    private void ClearUsedTransport()
    {
        // Indexes cachedTransports directly, so every id in usedTransports is expected to have a
        // pool entry; InstTransport adds the entry before recording the id.
        for (int i = 0; i < usedTransports.Count; ++i)
        {
            var key = usedTransports[i];
            if (cachedTransports[key] != null)
            {
                cachedTransports[key].transform.parent = cachedTransportParent;
                cachedTransports[key].gameObject.SetActive(false);
            }
        }
    }

    private void RefreshMountTransportInfos()
    {
        // Runs after a successful server change. It rebuilds the panel with the ride animation,
        // refreshes the chapter for the current zone when the lobby exists and asks an open
        // game-start popup to update its vehicle.
        SetSelectedTransportInfo(true, true);

        if (null != SceneController.Lobby)
        {
            ChapterController chapterController = Singleton<ChapterManager>.Instance.GetChapterListView.GetChapterController(Singleton<UserManager>.Instance.userData.CurrentZoneNo);
            if (null != chapterController)
                chapterController.SetMomoData(false);
        }

        if (PopupManager.Instance.IsOpenedPopup("GameStartPopupController"))
        {
            PopupManager.Instance.GetController<GameStartPopupController>(
                "GameStartPopupController",
                (controller) =>
                {
                    controller.SetTransportInfo();
                },
                "Prefabs/UI/Popup/"
                );
        }
    }

    #endregion

    #region Function. 호출 함수

    private void OnClickGetOnButton()
    {
        AudioController.Play("SFX_UI_Boarding");

        // All UI refresh happens inside RequestChangeTransport when the request succeeds.
        RequestChangeTransport(selectedTransportID, (responseID) =>
        {
        });
    }

    private void OnClickRemoveButton()
    {
        // Unmounting is done by mounting the default vehicle, and only the vehicle currently
        // mounted can be unmounted.
        if (selectedTransportID != Singleton<UserManager>.Instance.userData.MountTransportId)
        {
            Logger.LogError($"[{nameof(GarageViewController)}/{nameof(OnClickRemoveButton)}] Not Mounted Transport. id : {selectedTransportID}");
            return;
        }

        // 기본 탈것으로 교체합니다.
        RequestChangeTransport((int)ItemId.VehicleDefault, null);
    }

    private async void RequestChangeTransport(int _transportID, Action<int> _onResponse = null)
    {
        // Sends changeTransport. Only on success does it refresh the UI, then pass the id returned
        // by the server to _onResponse and send two analytics events with the stage number and the
        // requested id. A failed result changes nothing.
        var res = await Singleton<MPServiceFacade>.Instance.Request(
            "changeTransport", new ChangeRepoTransport() { transportId = _transportID }
        );

        if (res.IsSuccess)
        {
            var contents = res.GetContents<ChangeRepoTransport>();
            RefreshMountTransportInfos();

            if (_onResponse != null)
            {
                _onResponse(contents.transportId);
            }

            Singleton<ObservableNetworkClient>.Instance.SendFBAppEvent(
                "UX Vehicle 1st Change_Lv",
                "ChangeVehicle",
                null,
                AppEventParam.New("StageNo", Singleton<UserManager>.Instance.userData.CurrentStageNo),
                AppEventParam.New("DataId", _transportID));

            Singleton<ObservableNetworkClient>.Instance.SendFBAppEvent(
                "UX Vehicle Change_Times",
                null,
                null,
                AppEventParam.New("StageNo", Singleton<UserManager>.Instance.userData.CurrentStageNo),
                AppEventParam.New("DataId", _transportID));
        }
    }

    #endregion
}
