/*
 * Runs the in-game heads-up UI for a stage. Awake hides the UI, wires the pause button and the
 * three item buttons, and subscribes to NotiCenter events; StartGameUI later shows the UI and
 * binds live item counts. An item click passes a shared gate, then either opens a purchase popup
 * when the count is zero or hands the item to StageControl.UseItem with Ready and Process
 * callbacks that darken the common curtain and switch buttons. Mission progress events update the
 * Scoreboard directly, or first fly a pooled jewel from the block to the mission icon. Combo
 * popups and result popups share _playingPopupAnimation, _isNotifying and _isComboNotifying, so a
 * mission result waits for a running combo to end.
 */
using DorroRa;
using DorroRa.InGame;
using DorroRa.InGame.SteamReceipt;
using DorroRa.Scene;
using DorroRa.Service;
using DorroRa.Service.Contents;
using DorroRa.UI;
using DorroRa.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;


namespace Momo
{
    //게임이 시작된 후 UI에 대한 사전설정
    //게임 중 UI 변경작업(타이머, 파괴 오브젝트 수 처리) 처리
    //상하단 UI 아이템 대한 클릭 이벤트 바인드
    //마지막 처리 화면 출력(다음 진행, 새로하기)
    public class InGameUIController : MonoBehaviour
    {
        /// <summary>
        /// Only SetGradeScores writes to this pack; it receives the bronze, silver and gold
        /// thresholds.
        /// </summary>
        public ScorePack LinkedScorePack;
        public tk2dUIProgressBar ScoreGradeProgressBar;
        /// <summary>
        /// Found once in FindOtherComponents and stays null if the scene has no StageControl. Only
        /// SetStageInputEnabled and ToggleCurtain check for null before reading _stage.
        /// </summary>
        StageControl _stageControl;
        Flyweights _flyweights;
        
        public UIInGameAnimation InGameUIAnimation;
        public Camera InGameCamera;
        public InGameButtons Buttons;
        /// <summary>
        /// Built in BindButtonCallbacks: every child of the pause button's parent in child order,
        /// then the transport gauge touch handler. The enable, disable, save and revert methods all
        /// walk it by index, so savedButtonsState entries line up with these positions.
        /// </summary>
        tk2dUIItem[] _allButtons;
        public CurtainGroup Curtains;
        public SpriteImages Images;
        public tk2dSprite Sprite_SkillTag;
        public MissionGroup Missions;
        //미션 UI 그룹
        [SerializeField]
        InGameUIMissionLayout _missionLayout;
        Mission.Objective[] _objectives;
        //인게임에서 움직일 수 있는 모모 UI 객체
        public Transform momoPosition;
        /// <summary>
        /// Most momo helpers check this for null and do nothing when it is unassigned.
        /// </summary>
        [SerializeField] UIMomoObject uiMomo;
        public PopupGroup Popups;
        /// <summary>
        /// Set to true by WaitingComboFinish once a mission result is being shown. While it is
        /// true, ShowCombo ignores new combos. ShowPopupObject and the OnContinue receiver set it
        /// back to false.
        /// </summary>
        bool _isNotifying;
        /// <summary>
        /// Handle of the running DriveShowComboCoroutine. A non-null value tells StopCombo that a
        /// combo is on screen and must be cut and announced as finished.
        /// </summary>
        Coroutine _showComboCoroutine;
        /// <summary>
        /// The single Animation currently on screen. Combo popups and result popups both store it
        /// here, and HideActivatedPopup and LinkActionToPopupAnimationCompletion read it to decide
        /// whether something is still playing.
        /// </summary>
        Animation _playingPopupAnimation;
        /// <summary>
        /// Holds at most one deferred callback. A later call to
        /// LinkActionToPopupAnimationCompletion replaces an earlier one, and ShowPopupObject runs
        /// it and clears it at its end.
        /// </summary>
        System.Action _actionOnPopupAnimationCompleted;
        /// <summary>
        /// True from ShowCombo until the combo coroutine ends or StopCombo cuts it.
        /// WaitingComboFinish polls it once per frame.
        /// </summary>
        bool _isComboNotifying;
        public InGameTest TestUI;
        public InGameTexts Texts;
        /// <summary>
        /// Set by MarkToLevelClear and reset by StartGameUI. While it is true, SetTurnCount runs
        /// the turn widget's level-clear handling instead of updating the momo.
        /// </summary>
        bool _onLevelClear;
        public Transport Transports;
        /// <summary>
        /// Order matters: BindButtonCallbacks must fill _allButtons before
        /// HideUIObjectsBeforeGameStart, because ToggleUIObjects loops over that array.
        /// FindOtherComponents runs before them so later handlers can reach the stage.
        /// </summary>
        void Awake()
        {
            ShowTestButton(false);
            FindOtherComponents();
            BindButtonCallbacks();
            HideUIObjectsBeforeGameStart();
            BindToNotiCenter();
        }

        /// <summary>
        /// Writes straight to the stage's input flag. It silently does nothing when no StageControl
        /// was found in Awake.
        /// </summary>
        public void SetStageInputEnabled(bool enabled) {
            if(_stageControl != null) {
                _stageControl._stage.inputEnabled = enabled;
            }
        }

        public void InitMissionHelpValue()
        {
        }

        /// <summary>
        /// Sets up per-game state. The tween table is emptied without cancelling anything, the UI
        /// roots and buttons are shown, the level-clear mark is reset, the scoreboard starts its
        /// missions, live item counts are bound for the given map, and the medals are hidden.
        /// </summary>
        public void StartGameUI(int mapindex)
        {
            tweenTable.Clear();
            ToggleUIObjects(true);
            _onLevelClear = false;

            Scoreboard.instance.MissionStart();

            BindItemCountUI(mapindex);
            InitializeTextColors();
            HideScoreStar();
            InitMissionHelpValue();

            // When an in-game item activates, StopCombo cuts any combo popup that is still
            // showing, so the item effect is not covered by it.
            NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnInGameItemActivate, StopCombo);
            if (Sprite_SkillTag != null)
                Sprite_SkillTag.gameObject.SetActive(false);
        }
        void HideUIObjectsBeforeGameStart()
        {
            ToggleUIObjects(false);
        }
        /// <summary>
        /// Shows or hides the text root, the mission root, the grade bar and every entry of
        /// _allButtons together, so _allButtons must already be built.
        /// </summary>
        void ToggleUIObjects(bool flag)
        {
            Texts.RootObject.SetActive(flag);
            Missions.RootObject.SetActive(flag);
            ScoreGradeProgressBar.gameObject.SetActive(flag);
            for (int i = 0; i < _allButtons.Length; ++i)
                _allButtons[i].gameObject.SetActive(flag);
        }

        /// <summary>
        /// Looks up the StageControl in the loaded scene. On a miss it logs an error and returns
        /// early, leaving both _stageControl and _flyweights null.
        /// </summary>
        void FindOtherComponents()
        {
            _stageControl = FindObjectOfType<StageControl>();
            if (null == _stageControl)
            {
                Logger.LogError("[InGameUIController]Not Found Component <StageControl> in Game Scene");
                return;
            }
            _flyweights = _stageControl._stage.flyweights;
        }

        public void OpenConsole() {
            Opencoding.Console.DebugConsole.IsVisible = true;
        }

        public void HideGameRoot()
        {
            HideMomo();

            if (InGameUIAnimation != null)
            {
                InGameUIAnimation.gameObject.SetActive(false);
            }
        }

        public void ShowGameRoot()
        {
            ShowMomo();

            if ( InGameUIAnimation != null)
            {
                InGameUIAnimation.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Converts the pause button's world position into pixel coordinates of the in-game camera.
        /// </summary>
        public Vector3 GetScreenPositionFromPauseButton()
        {
            return InGameCamera.WorldToScreenPoint(Buttons.PauseButton.transform.position);
        }

        /// <summary>
        /// Snapshot of each button's enabled flag, aligned by index with _allButtons.
        /// SavedAllButtonsState replaces it in full on each call.
        /// </summary>
        List<bool> savedButtonsState = new List<bool>();
        public void SavedAllButtonsState()
        {
            savedButtonsState.Clear();
            for (int i = 0; i < _allButtons.Length; ++i) {
                savedButtonsState.Add(_allButtons[i].enabled);
            }
        }

        public void RevertAllButtonsState()
        {
            for (int i = 0; i < _allButtons.Length; ++i) {
                // A button without a saved entry falls back to the stage's current inputEnabled.
                // For example, with 3 saved entries and 5 buttons, buttons 3 and 4 take
                // inputEnabled; with no save at all, every button does.
                _allButtons[i].enabled = (savedButtonsState.Count <= i) ? _stageControl._stage.inputEnabled : savedButtonsState[i];
            }
        }

        /// <summary>
        /// Also resets the item buttons' sorting orders, so a button raised above the curtain for a
        /// tutorial or a purchase drops back once buttons are re-enabled.
        /// </summary>
        public void EnableAllButtons()
        {
            for (int i = 0; i < _allButtons.Length; ++i)
                _allButtons[i].enabled = true;

            SetAllItemButtonSortingOrdersToDefault();
        }

        public void DisableAllButtons()
        {
            for (int i = 0; i < _allButtons.Length; ++i)
                _allButtons[i].enabled = false;
        }

        public void LockAllItemButtons()
        {
            Buttons.MomoPunch.LockItemButton(true);
            Buttons.SamBomb.LockItemButton(true);
            Buttons.DanmaArms.LockItemButton(true);
        }

        /// <summary>
        /// In the map tool scene, the tool's single IsItemLock flag answers for every item and map,
        /// and both arguments are ignored. Otherwise the user data decides per item and map index.
        /// Without available user data the item counts as unlocked.
        /// </summary>
        public bool IsItemLock(int mapindex, ItemId id)
        {
            if (MapInfoTool.instance != null)
                return MapInfoTool.instance.IsItemLock;

            bool isLock = false;
            if (UserManager.IsAvailableUserData)
            {
                isLock = UserManager.Instance.userData.IsItemLock(id, mapindex);
            }
            return isLock;
        }

        public void BindItemCountUI()
        {
            BindItemCountUI(_stageControl._stage.mapIndex);
        }
        
        /// <summary>
        /// Maps the inventory items to the buttons: InGameRayGun to MomoPunch, InGameMagicBomb to
        /// SamBomb and InGameTransporter to DanmaArms. Each count update also recomputes the lock
        /// state for the captured map index. AddTo ties every subscription to this GameObject, so
        /// UniRx disposes them when it is destroyed.
        /// </summary>
        public void BindItemCountUI(int mapIndex)
        {
            GameService.Inventory.ObserveItemCount(ItemId.InGameRayGun)
                                   .Subscribe((value) =>
                                   {
                                       Buttons.MomoPunch.SetItemCount(value, IsItemLock(mapIndex, ItemId.InGameRayGun));
                                   })
                                   .AddTo(gameObject);

            GameService.Inventory.ObserveItemCount(ItemId.InGameMagicBomb)
                                   .Subscribe((value) =>
                                   {
                                       Buttons.SamBomb.SetItemCount(value, IsItemLock(mapIndex, ItemId.InGameMagicBomb));
                                   })
                                   .AddTo(gameObject);

            GameService.Inventory.ObserveItemCount(ItemId.InGameTransporter)
                                   .Subscribe((value) =>
                                   {
                                       Buttons.DanmaArms.SetItemCount(value, IsItemLock(mapIndex, ItemId.InGameTransporter));
                                   })
                                   .AddTo(gameObject);
        }
        /// <summary>
        /// Pause uses a plain OnClick event. The three item buttons go through SetClickAction, so
        /// their handlers run through UIInGameItem.
        /// </summary>
        void BindButtonCallbacks()
        {
            Buttons.PauseButton.OnClick += Pause;

            Buttons.MomoPunch.SetClickAction(OnMomoPunch);
            Buttons.DanmaArms.SetClickAction(OnDanmaArms);
            Buttons.SamBomb.SetClickAction(OnBombSwitch);

            List<tk2dUIItem> ButtonList = new List<tk2dUIItem>();
            
            //인게임 아이템 버튼들에서 사용
            Transform AllButtons = Buttons.PauseButton.transform.parent;
            // Collects the tk2dUIItem component of each child of the button container, so any
            // button added under that parent joins the enable and disable group automatically.
            for(int i = 0; i < AllButtons.childCount; ++i)
            {
                ButtonList.Add(AllButtons.GetChild(i).GetComponent<tk2dUIItem>());
            }

            ButtonList.Add(Transports.GaugeTouchHandler);

            _allButtons = ButtonList.ToArray();

            // MapInfoTool.instance uses Unity's object truth test here. Only in the map tool scene
            // is the button row moved to local position (0, -20, 0).
            if(MapInfoTool.instance && AllButtons != null)
            {
                AllButtons.localPosition = new Vector3(0.0f, -20.0f, 0.0f);
            }
        }

        /// <summary>
        /// The shared gate plays the click sound and refuses when the stage is busy, another popup
        /// is open or an item is in use. The pause popup opens only when the gate passes.
        /// </summary>
        public void Pause()
        {
            if (!CommonProcessOnInGameItemButton())
                return;
            OpenPausePopup();
        }

        /// <summary>
        /// The popup prefab is loaded by name from Prefabs/UI/Popup/ and bound to the current stage
        /// in the creation callback.
        /// </summary>
        public void OpenPausePopup()
        {
            PopupManager.Instance.OpenPopup<InGamePausePopupController>("InGamePausePopupController", (inGamePausePopup) =>
            {
                inGamePausePopup.Bind(_stageControl._stage);

            }, null, null, "Prefabs/UI/Popup/");
        }

        /// <summary>
        /// Uses the same gate as Pause, so help cannot open over other popups or while an item is
        /// pending.
        /// </summary>
        public void Help()
        {
            if (!CommonProcessOnInGameItemButton())
                return;

            PopupManager.Instance.OpenPopup<InGameHelpPopupController>("InGameHelpPopupController", (inGameHelpPopup) =>
            {
                inGameHelpPopup.Bind(_stageControl._stage);

            }, null, null, "Prefabs/UI/Popup/");
        }

        void OnMissionScore()
        {
            Logger.Log("OnMissionScore");
        }

        /// <summary>
        /// The unlock level defaults to 0 when no user data is available. The tooltip is placed at
        /// the given world position using the in-game camera.
        /// </summary>
        void OpenItemUnLockToolTipPopup(Vector3 position, ItemId id, InGameToolTipPopupController.ToolTipType type)
        {
            AudioController.Play(AudioNames.Popup.CommonButton);
            int unLockLevel = 0;
            if(UserManager.IsAvailableUserData)
                unLockLevel = UserManager.Instance.userData.GetItemUnLockLevel(id);

            PopupManager.Instance.OpenPopup<InGameToolTipPopupController>("InGameToolTipPopupController", (InGameToolTipPopupController popup) =>
            {
                popup.Bind(InGameCamera);
                popup.ShowToolTip(type, position, unLockLevel);

            }, null, null, "Prefabs/UI/Popup/");
        }

        /// <summary>
        /// Checks run in this order. A running tutorial skips every gate and forces UseItem with
        /// ignoreCancelFromBusyStage. Disabled input stops here. A locked item shows the unlock
        /// tooltip. A failed gate still uses the item in the map tool. A zero count opens the
        /// purchase popup. Otherwise the item goes to UseItem. OnDanmaArms and OnBombSwitch follow
        /// the same steps for their own item and button.
        /// </summary>
        void OnMomoPunch()
        {
            if (_stageControl._stage.isTutorialOngoing)
            {
                _stageControl.UseItem(ItemId.InGameRayGun, ReadyToMomoPunch, onActivationCallback: null, onFinalized: null, ignoreCancelFromBusyStage: true);
                return;
            }

            if (!_stageControl._stage.inputEnabled)
                return;

            //잠겨있는 UI는 눌러도 동작을 안하도록 한다
            if(IsItemLock(_stageControl._stage.mapIndex, ItemId.InGameRayGun))
            {
                OpenItemUnLockToolTipPopup(Buttons.MomoPunch.LockBubblePosition.position, ItemId.InGameRayGun, InGameToolTipPopupController.ToolTipType.LockItem_1);
                return;
            }

            // The gate also fails when an item is already in use: it cancels that item and returns
            // false. A second press on any item button therefore cancels the active item instead
            // of starting another.
            if (CommonProcessOnInGameItemButton() == false)
            {
                if(MapInfoTool.instance)
                {
                    _stageControl.UseItem(ItemId.InGameRayGun, ReadyToMomoPunch, onActivationCallback: null, onFinalized: null, ignoreCancelFromBusyStage: true);
                }
                return;
            }

            var count = GameService.Inventory[ItemId.InGameRayGun].Count;
            // The purchase flow darkens the background with the common curtain. When the popup
            // opens, the button is raised to the Curtain sorting order so it stays visible above
            // the curtain; when the popup closes, the curtain is removed and the order goes back
            // to 0.
            if (count == 0)
            {
                // 인게임 아이템 구매창 열때 배경 비치는 곳 어둡게 수정
                ToggleCurtain(eCurtainType.ForCommon, true, 1.0f);
                OpenItemPurchasePopup( ItemId.InGameRayGun, () =>
                {
                    Buttons.MomoPunch.SetSortingOrder( ConstantValues.SpriteSortingOrder.Curtain );
                },
                () => {
                    ToggleCurtain(eCurtainType.ForCommon, false, 1.0f);
                    Buttons.MomoPunch.SetSortingOrder( 0 );
                }, Buttons.MomoPunch);
            }
            else
            {
                // ReadyToMomoPunch is the ready callback and ProcessToMomoPunchRequest takes the
                // onActivationCallback position: ready darkens the screen and disables all
                // buttons, and activation disables only this button.
                _stageControl.UseItem(ItemId.InGameRayGun, ReadyToMomoPunch, ProcessToMomoPunchRequest);
            }
        }

        /// <summary>
        /// Mirrors OnMomoPunch for InGameTransporter, the DanmaArms button and the LockItem_2
        /// tooltip.
        /// </summary>
        void OnDanmaArms()
        {
            if (_stageControl._stage.isTutorialOngoing)
            {
                _stageControl.UseItem(ItemId.InGameTransporter, ReadyToDanmaArms, onActivationCallback: null, onFinalized: null, ignoreCancelFromBusyStage: true);
                return;
            }

            if (!_stageControl._stage.inputEnabled)
                return;

            //잠겨있는 UI는 눌러도 동작을 안하도록 한다
            if (IsItemLock(_stageControl._stage.mapIndex, ItemId.InGameTransporter))
            {
                OpenItemUnLockToolTipPopup(Buttons.DanmaArms.LockBubblePosition.position, ItemId.InGameTransporter, InGameToolTipPopupController.ToolTipType.LockItem_2);
                return;
            }

            if (CommonProcessOnInGameItemButton() == false)
            {
                if (MapInfoTool.instance)
                {
                    _stageControl.UseItem(ItemId.InGameTransporter, ReadyToDanmaArms, onActivationCallback: null, onFinalized: null, ignoreCancelFromBusyStage: true);
                }
                return;
            }

            var count = GameService.Inventory[ItemId.InGameTransporter].Count;

            if (count == 0)
            {
                // 인게임 아이템 구매창 열때 배경 비치는 곳 어둡게 수정
                ToggleCurtain(eCurtainType.ForCommon, true, 1.0f);
                OpenItemPurchasePopup(ItemId.InGameTransporter, () =>
                {
                    Buttons.DanmaArms.SetSortingOrder(ConstantValues.SpriteSortingOrder.Curtain);
                },
                () => {
                    ToggleCurtain(eCurtainType.ForCommon, false, 1.0f);
                    Buttons.DanmaArms.SetSortingOrder(0);
                }, Buttons.DanmaArms);
            }
            else
            {
                _stageControl.UseItem(ItemId.InGameTransporter, ReadyToDanmaArms, ProcessToDanmaArms);
            }
        }

        /// <summary>
        /// Mirrors OnMomoPunch for InGameMagicBomb, the SamBomb button and the LockItem_3 tooltip.
        /// </summary>
        void OnBombSwitch()
        {
            if (_stageControl._stage.isTutorialOngoing)
            {
                _stageControl.UseItem(ItemId.InGameMagicBomb, ReadyToSamBomb, onActivationCallback: null, onFinalized: null, ignoreCancelFromBusyStage: true);
                return;
            }

            if (!_stageControl._stage.inputEnabled)
                return;

            //잠겨있는 UI는 눌러도 동작을 안하도록 한다
            if (IsItemLock(_stageControl._stage.mapIndex, ItemId.InGameMagicBomb))
            {
                OpenItemUnLockToolTipPopup(Buttons.SamBomb.LockBubblePosition.position, ItemId.InGameMagicBomb, InGameToolTipPopupController.ToolTipType.LockItem_3);
                return;
            }

            if (CommonProcessOnInGameItemButton() == false)
            {
                if (MapInfoTool.instance)
                {
                    _stageControl.UseItem(ItemId.InGameMagicBomb, ReadyToSamBomb, onActivationCallback: null, onFinalized: null, ignoreCancelFromBusyStage: true);
                }
                return;
            }

            var count = GameService.Inventory[ItemId.InGameMagicBomb].Count;
            if (count == 0)
            {
                // 인게임 아이템 구매창 열때 배경 비치는 곳 어둡게 수정
                ToggleCurtain(eCurtainType.ForCommon, true, 1.0f);
                OpenItemPurchasePopup(ItemId.InGameMagicBomb, () =>
                {
                    Buttons.SamBomb.SetSortingOrder(ConstantValues.SpriteSortingOrder.Curtain);
                },
                () => {
                    ToggleCurtain(eCurtainType.ForCommon, false, 1.0f);
                    Buttons.SamBomb.SetSortingOrder(0);
                }, Buttons.SamBomb);
            }
            else
            {
                _stageControl.UseItem(ItemId.InGameMagicBomb, ReadyToSamBomb, ProcessToSamBomb);
            }
        }

        /// <summary>
        /// Returns true only if every check passes. The click sound plays first, even when the
        /// result is false. The checks run in order: stage busy, no user data, a popup open other
        /// than the two item-related ones, network loading, and an item already in use.
        /// </summary>
        bool CommonProcessOnInGameItemButton()
        {
            AudioController.Play(AudioNames.Popup.CommonButton);

            if (_stageControl._stage.isBusy)
                return false;

            if (!UserManager.IsAvailableUserData)
            {
                Logger.LogWarning("[InGameUI]Not available on test mode. Check CommandExecuter if you wanna test");
                return false;
            }

            // Only InGameItemUsePopup and InGameToolTipPopupController let a click through; any
            // other open popup blocks item and pause buttons.
            if(PopupManager.Instance.ActivatedPopup == true)
            {
                if(PopupManager.Instance.CurrentPopupName.CompareTo("InGameItemUsePopup") != 0 &&
                    PopupManager.Instance.CurrentPopupName.CompareTo("InGameToolTipPopupController") != 0)
                {
                    Logger.Log("[InGameUI]Not available on other popups.");
                    return false;
                }
            }

            if (SceneController.InGame.IsNetworkLoading)
                return false;

            // This is the one check with a side effect: it cancels the pending item on the stage
            // before refusing.
            if (_stageControl.IsUsingItem)
            {
                _stageControl._stage.CancelledUsingItem();
                return false;
            }

            return true;
        }

        /// <summary>
        /// The popup is bound in its creation callback with isEvent false. onOpenAction and
        /// onClosedAction go to PopupManager as the open and close hooks, which the item handlers
        /// use to raise and then restore the button sorting order.
        /// </summary>
        void OpenItemPurchasePopup(ItemId itemId, Action onOpenAction = null, Action onClosedAction = null, UIInGameItem uiItem = null)
        {
            PopupManager.Instance.OpenPopup<PurchaseInGameItemPopup>("PurchaseInGameItemPopup", (popup) =>
            {
                popup.Bind(_stageControl._stage, isEvent: false, itemId: itemId, uiItem: uiItem);
                
            }, onOpenAction, onClosedAction, "Prefabs/UI/Popup/");
        }

        public void SetAllItemButtonSortingOrdersToDefault()
        {
        }

        public void PutHammerButtonOntoCurtain()
        {
            Buttons.MomoPunch.EnableButton(true);
        }
        public void PutPlusTurnButtonOntoCurtain()
        {
        }
        public void PutMagicGloveButtonOntoCurtain()
        {
            Buttons.DanmaArms.EnableButton(true);
        }
        public void PutBombTriggerButtonOntoCurtain()
        {
            Buttons.SamBomb.EnableButton(true);
        }
        public void PutRefreshButtonOntoCurtain()
        {
        }

        /// <summary>
        /// Puts the eight general curtains on the given sorting order. ForInGameItem is always
        /// pinned to Curtain_Tutorial, whatever layer is passed.
        /// </summary>
        public void SetCurtainsLayer(int layer)
        {
            Curtains.ForCommon.SortingOrder = layer;
            Curtains.ForEffect.SortingOrder = layer;
            Curtains.ForEffectFadeIn.SortingOrder = layer;
            Curtains.ForMagic.SortingOrder = layer;
            Curtains.ForSwap.SortingOrder = layer;
            Curtains.ForBombTrigger.SortingOrder = layer;
            Curtains.ForRefresh.SortingOrder = layer;
            Curtains.ForSponge.SortingOrder = layer;

            Curtains.ForInGameItem.SortingOrder = ConstantValues.SpriteSortingOrder.Curtain_Tutorial;
        }

        /// <summary>
        /// Before the switch, the stage's DefaultBurstOnCurtain copies the flag for any curtain
        /// type, so the most recent toggle of any curtain decides that stage setting.
        /// </summary>
        public void ToggleCurtain(eCurtainType curtainType, bool flag, float time = 1.0f, Action onAction = null)
        {
            if (_stageControl != null && _stageControl._stage != null)
                _stageControl._stage.DefaultBurstOnCurtain = flag;

            switch (curtainType)
            {
                case eCurtainType.ForCommon:
                    Curtains.ForCommon.gameObject.SetActive(flag);
                    break;
                case eCurtainType.ForEffect:
                    Curtains.ForEffect.gameObject.SetActive(flag);
                    break;
                // Showing takes effect at once. Hiding first fades out over time seconds and only
                // then deactivates. For example, ToggleCurtain(ForEffectFadeIn, false, 0.5f, cb)
                // starts a 0.5 s fade and schedules both the deactivation and cb for 0.5 s later.
                case eCurtainType.ForEffectFadeIn:
                    if (flag)
                    {
                        Curtains.ForEffectFadeIn.gameObject.SetActive(flag);
                    }
                    else
                    {
                        Curtains.ForEffectFadeIn.FadeOut(time);

                        DelegationWorker.DriveCoroutineWaitForSeconds(time, () =>
                        {
                            Curtains.ForEffectFadeIn.gameObject.SetActive(flag);
                        });
                    }
                    break;
                case eCurtainType.ForMagic:
                    Curtains.ForMagic.gameObject.SetActive(flag);
                    break;
                case eCurtainType.ForSwap:
                    Curtains.ForSwap.gameObject.SetActive(flag);
                    break;
                case eCurtainType.ForBombTrigger:
                    Curtains.ForBombTrigger.gameObject.SetActive(flag);
                    break;
                case eCurtainType.ForRefresh:
                    Curtains.ForRefresh.gameObject.SetActive(flag);
                    break;
                case eCurtainType.ForSponge:
                    Curtains.ForSponge.gameObject.SetActive(flag);
                    break;

                case eCurtainType.ForInGameItem:
                    Curtains.ForInGameItem.gameObject.SetActive(flag);
                    break;
            }

            // onAction is delayed by time seconds for every curtain type and for both flag values,
            // not only for the fading curtain.
            if(onAction != null)
            {
                DelegationWorker.DriveCoroutineWaitForSeconds(time, onAction);
            }
        }

        /// <summary>
        /// Reverses a Ready* step: removes the common curtain and re-enables every button.
        /// </summary>
        public void ProcessToInGameItemFinish()
        {
            ToggleCurtain(eCurtainType.ForCommon, false, 1.0f);
            EnableAllButtons();
        }

        /// <summary>
        /// Passed to UseItem as the ready step: darkens the board with the common curtain and
        /// disables every button, so nothing else can be pressed while the item waits for a target.
        /// </summary>
        public void ReadyToMomoPunch()
        {
            ToggleCurtain(eCurtainType.ForCommon, true, 1.0f);
            DisableAllButtons();
        }
        /// <summary>
        /// Passed as the activation step: resets item sorting orders and disables only the punch
        /// button.
        /// </summary>
        public void ProcessToMomoPunchRequest()
        {
            SetAllItemButtonSortingOrdersToDefault();
            Buttons.MomoPunch.EnableButton(false);
        }

        /// <summary>
        /// Same ready step as ReadyToMomoPunch, used for the transporter item.
        /// </summary>
        public void ReadyToDanmaArms()
        {
            ToggleCurtain(eCurtainType.ForCommon, true, 1.0f);
            DisableAllButtons();
        }
        public void ProcessToDanmaArms()
        {
            SetAllItemButtonSortingOrdersToDefault();
            Buttons.DanmaArms.EnableButton(false);
        }

        /// <summary>
        /// Same ready step as ReadyToMomoPunch, used for the magic bomb item.
        /// </summary>
        public void ReadyToSamBomb()
        {
            ToggleCurtain(eCurtainType.ForCommon, true, 1.0f);
            DisableAllButtons();
        }
        public void ProcessToSamBomb()
        {
            SetAllItemButtonSortingOrdersToDefault();
            Buttons.SamBomb.EnableButton(false);
        }

        /// <summary>
        /// Bind call back functions if use MapTool scene
        /// </summary>
        public void InitByMapTool()
        {
            // Does nothing outside the map tool scene, where MapInfoTool.instance is null.
            if (MapInfoTool.instance != null)
            {
                BindToNotiCenter();
            }
        }

        /// <summary>
        /// Notice center to bind call back functions
        /// </summary>
        void BindToNotiCenter()
        {
            NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnMissionClear, OnMissionResult);
            NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnMissionFail, OnMissionResult);
            NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnCombo, OnCombo);
            NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnChangedRemainTurn, OnChangedRemainTurnCount);//add turn
            NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnContinue, () =>
            {
                EnableAllButtons();
                _isNotifying = false;
            });

            NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnSkillEffectEnd, DisableTransportActivationEffect);
        }

        /// <summary>
        /// Runs as a coroutine so that a result arriving during a combo popup waits for it to end.
        /// </summary>
        void OnMissionResult(NotiCenter.eNotification eventName, object[] arguments)
        {
            StartCoroutine(MissionResult(eventName, arguments));
        }
        
        /// <summary>
        /// On clear, the momo switches to its clear state and the DorroRa popup plays; the clear
        /// BGM starts after the popup ends, unless it is already playing. On fail, arguments[0]
        /// must be an eStageJudge and arguments[1] an int continue count; other types make the
        /// casts throw.
        /// </summary>
        IEnumerator MissionResult(NotiCenter.eNotification eventName, object[] arguments)
        {
            yield return WaitingComboFinish();

            switch (eventName)
            {
                case NotiCenter.eNotification.OnMissionClear:
                    if (uiMomo != null)
                    {
                        uiMomo.SetMomoState(MomoState.InGame_Clear);
                    }
                    StartCoroutine(ShowPopupObject(eInGamePopupType.FinishByMissionComplete, Popups.DorroRa, () => {
                        if (!AudioController.IsPlaying(AudioNames.BGM.BGM_Clear)) {
                            CommonSceneHandler.PlayBgm(AudioNames.BGM.BGM_Clear);
                        }
                    }));
                    break;
                case NotiCenter.eNotification.OnMissionFail:

                    //Used to stageJudge
                    ShowContinuePopup( ((eStageJudge)arguments[0]).ToStageContinueReason(), (int)arguments[1]);
                    break;
            }
        }

        /// <summary>
        /// Waits one frame at a time while a combo shows. It then marks a result as pending so
        /// ShowCombo refuses new combos, and calls StopCombo, which also hides any popup animation
        /// that is still active.
        /// </summary>
        IEnumerator WaitingComboFinish()
        {
            while (_isComboNotifying == true) //ComboPopup이 활성화 되어있다면 끝날때 까지 대기
                yield return null;

            _isNotifying = true;
            StopCombo();    //ComboPopup 강제종료
        }

        /// <summary>
        /// Stops the three combo voice clips before the continue decision. Without user data, or
        /// when the reason is NoMoreMove, it sends OnClosePopup with MissionFail directly and no
        /// continue is offered.
        /// </summary>
        async void ShowContinuePopup(DorroRa.StageContinueReason continueReason, int continueCount)
        {
            AudioController.Stop(AudioNames.InGame.Awesome);
            AudioController.Stop(AudioNames.InGame.Great);
            AudioController.Stop(AudioNames.InGame.Good);

            if(Singleton<UserManager>.Instance.userData == null)
            {
                NotiCenter.Instance.Notify(NotiCenter.eNotification.OnClosePopup, eInGamePopupType.MissionFail);
                return;
            }

            if (continueReason == StageContinueReason.NoMoreMove)
            {
                Logger.LogError("[StageJudge]It is not available continue because of no more block to move");
                NotiCenter.Instance.Notify(NotiCenter.eNotification.OnClosePopup, eInGamePopupType.MissionFail);
                return;
            }
            
            // The request carries the game sequence, the continue count and the reason. When the
            // server result is not a success, no popup opens here.
            var data = new EnterStageContinue()
            {
                GameSeq = UserManager.Instance.userData.GameSequence,
                ContinueCount = continueCount,
                ContinueReason = continueReason
            };

            //Wait response message for continue limit
            var result = await GameService.Instance.Request("EnterStageContinue", data);

            // While the continue popup is up, stage input is off. Giving up sends OnClosePopup
            // with MissionFail. Continuing waits 0.5 s, re-enables input and sends OnClosePopup
            // with Continue and the chosen productId. IsFreeContinue from the server result is
            // handed to the popup.
            if (result.IsSuccess)
            {
                var contents = result.GetContents<EnterStageContinue>();
                PopupManager.Instance.OpenPopup<ContinuePopupController>("ContinuePopupController",
                    (popup) =>
                    {
                        if (popup == null)
                            return;

                        _stageControl._stage.inputEnabled = false;
                        
                        popup.Bind(_stageControl._stage, 
                                    Scoreboard.instance.MissionInfoList,
                                    contents.ResultData,
                                    (giveUp, productId) =>
                                    {
                                        if (giveUp)
                                        {
                                            NotiCenter.Instance.Notify(NotiCenter.eNotification.OnClosePopup, eInGamePopupType.MissionFail);
                                        }
                                        else
                                        {
                                            StartCoroutine(WaitTime(0.5f, () => {
                                                _stageControl._stage.inputEnabled = true;
                                                NotiCenter.Instance.Notify(NotiCenter.eNotification.OnClosePopup, eInGamePopupType.Continue, productId);
                                            }));
                                        }
                                    }, contents.ResultData.IsFreeContinue);
                    }, () => {
                        // Open hook: switches to the continue BGM and plays the popup-open sound.
                        CommonSceneHandler.PlayBgm(AudioNames.BGM.Continue);
                        AudioController.Play(AudioNames.Popup.ContinuePopup_Open);
                    }, null, "Prefabs/UI/Popup/");
            }
        }

        /// <summary>
        /// Waits the given seconds, then runs onNext if it is not null.
        /// </summary>
        IEnumerator WaitTime(float time, System.Action onNext)
        {
            yield return new WaitForSeconds(time);
            if(onNext != null)
            {
                onNext();
            }
        }

        /// <summary>
        /// Lists every mission type from the scoreboard in the mission info popup. After
        /// MissionClearNotifySeconds it closes the popup and sends OnClosePopup with MissionClear.
        /// </summary>
        void OnStageClear(NotiCenter.eNotification eventName, object[] arguments)
        {
            PopupManager.Instance.OpenPopup<MissionInfoPopupController>("MissionInfoPopupController", (missionInfoPopup) =>
            {
                if (null != missionInfoPopup)
                {
                    missionInfoPopup.BindOnMissionClear(Scoreboard.instance.MissionInfoList.Select((m) => m.MissionType));
                    DelegationWorker.CreateReservedJob(ConstantValues.Times.MissionClearNotifySeconds, () =>
                    {
                        missionInfoPopup.OnClosePopup();
                        NotiCenter.Instance.Notify(NotiCenter.eNotification.OnClosePopup, eInGamePopupType.MissionClear);
                    });
                }
            }, null, null, "Prefabs/UI/Popup/");

           
        }

        /// <summary>
        /// arguments[0] must be a Combo value.
        /// </summary>
        void OnCombo(NotiCenter.eNotification eventName, object[] arguments)
        {
            var comboType = (Combo)arguments[0];
            ShowCombo(comboType);
        }
        /// <summary>
        /// arguments[0] is the remaining turn count as an int and arguments[1] is a bool that is
        /// true when turns were added.
        /// </summary>
        void OnChangedRemainTurnCount(NotiCenter.eNotification eventName, object[] arguments)
        {
            var remainCount = (int)arguments[0];
            bool bPlus = (bool)arguments[1];
            SetTurnCount(remainCount, bPlus);   //뒤집히는 숫자이기에 복잡해져서 인게임 턴을 넣어줘야 합니다.
        }
        
        /// <summary>
        /// Returns early when the medal is already active, so each medal plays its sound, star
        /// effect and momo reward animation only once while it stays shown.
        /// </summary>
        public void AppearMedal(tk2dSprite targetMedalSprite)
        {
            if (targetMedalSprite.gameObject.activeSelf)
            {
                return;
            }

            AudioController.Play(AudioNames.InGame.ChangeMedal);

            targetMedalSprite.gameObject.SetActive(true);
            Images.ScoreStar.PlayEffect(targetMedalSprite.transform);
            //모모 애니메이션
            PlayMomo(MomoAnimationType.InGame_RewardStar);
        }

        public void HideScoreStar()
        {
            // 점수 별 감추기
            Images.ScoreStar.Silver.gameObject.SetActive(false);
            Images.ScoreStar.Gold.gameObject.SetActive(false);
            Images.ScoreStar.Bronze.gameObject.SetActive(false);
        }

        /// <summary>
        /// Hides the tag first on every call; only ScoreUp shows it again with its sprite, so any
        /// other buff id leaves it hidden.
        /// </summary>
        public void SetSkillTag(BuffId id)
        {
            if (Sprite_SkillTag != null)
                Sprite_SkillTag.gameObject.SetActive(false);

            switch (id)
            {
                case BuffId.ScoreUp:
                    if(Sprite_SkillTag != null)
                    {
                        Sprite_SkillTag.SetSprite("img_ingame_score_up");
                        Sprite_SkillTag.gameObject.SetActive(true);
                    }
                    break;
            }
        }

        public void DeactivateMissionUI(MissionType missionType)
        {
            _missionLayout.DeactivateMissionUI(missionType);
        }
        public void DeactivateAllMissionUI()
        {
            _missionLayout.DeactivateAllMissionUIs();
        }

        /// <summary>
        /// true lifts every active mission-board sprite and text above the curtain by adding the
        /// Curtain order to their base orders (ItemButtonIcon for sprites, ScoreText for texts);
        /// false sets the base orders back. GetComponentsInChildren skips inactive children by
        /// default, so they keep their old order.
        /// </summary>
        public void HighlightMissionBoard(bool flag)
        {
            var spriteRenderers = Missions.RootObject.GetComponentsInChildren<tk2dSprite>();
            var textMeshes = Missions.RootObject.GetComponentsInChildren<tk2dTextMesh>();

            int sortingLayerForText = ConstantValues.SpriteSortingOrder.ScoreText;
            int sortingLayerForSprite = ConstantValues.SpriteSortingOrder.ItemButtonIcon;

            if (flag)
            {
                sortingLayerForText += ConstantValues.SpriteSortingOrder.Curtain;
                sortingLayerForSprite += ConstantValues.SpriteSortingOrder.Curtain;
            }

            for (int ti = 0; ti < textMeshes.Length; ++ti)
            {
                textMeshes[ti].SortingOrder = sortingLayerForText;
            }

            for (int si = 0; si < spriteRenderers.Length; ++si)
            {
                spriteRenderers[si].SortingOrder = sortingLayerForSprite;
            }
        }

        public void SetGradeScores(int pointToBronze, int pointToSilver, int pointToGold)
        {
            LinkedScorePack.SetGrade(pointToBronze, pointToSilver, pointToGold);
        }

        /// <summary>
        /// In the map tool, the previous goal-score UI is cleared first. It fills slot 0, shows 0
        /// out of the goal, subscribes to OnBlockScored for the bump animation, and saves the
        /// current-score transform's scale as the rest scale for that animation.
        /// </summary>
        public void ActivateGoalScoreMission(int goalScore)
        {
            _disableCheckMarksOnTool(MissionType.GoalScore);
            var missionUI = _missionLayout.ActivateMissionUI<UIMissionGoalScore>(MissionType.GoalScore, 0);
            UpdateGoalScore(0, goalScore);
            NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnBlockScored, OnProgressedScoreMission);
            originScaleOfMissionBoardObject = missionUI.CurrentScoreTransform.localScale;
        }

        /// <summary>
        /// Every goal-score UI gets the numbers. Its check mark is on once current reaches the
        /// goal: 1000 of 1000 shows it, 999 of 1000 does not.
        /// </summary>
        public void UpdateGoalScore(int current, int goal)
        {
            var missionUIs = _missionLayout.GetMissionUI<UIMissionGoalScore>();
            foreach(var ui in missionUIs)
            {
                ui.UpdateGoalScore(current, goal);
                ui.EnableCheckMark(current >= goal);
            }
        }

        /// <summary>
        /// Objective-based missions use the array overload, which creates one UI per objective, and
        /// subscribe to their progress event through NotiCenterExtensions.RegisterAction.
        /// </summary>
        public void ActivateBlockClearMission(Mission.Objective[] objectives)
        {
            ActivateMission(MissionType.BlockClear, objectives);
            NotiCenterExtensions.RegisterAction(NotiCenter.eNotification.OnBlockBreaked, OnProgressedBlockClearMission);
        }

        public void ActivateHyperBlockClearMission(Mission.Objective[] objectives)
        {
            ActivateMission(MissionType.HyperClear, objectives);
            NotiCenterExtensions.RegisterAction(NotiCenter.eNotification.OnHyperClear, OnProgressedHyperClearMission);
        }

        public void ActivateTakeBellMission(Mission.Objective[] objectives)
        {
            ActivateMission(MissionType.CakeMove, objectives);
            NotiCenterExtensions.RegisterAction(NotiCenter.eNotification.OnTakedBell, OnProgressedBellMission);
        }
        public void ActivateEggClearMission(Mission.Objective[] objectives)
        {
            ActivateMission(MissionType.EggClear, objectives);
            NotiCenterExtensions.RegisterAction(NotiCenter.eNotification.OnEggClear_FindMoonosJewel, OnProgressedFindMoonosJewelMission);
        }

        /// <summary>
        /// Count-based missions use the int overload, which creates a single UI per type with
        /// category 0.
        /// </summary>
        public void ActivateJellyClearMission(int goalCount)
        {
            ActivateMission(MissionType.JellyClear, goalCount);
            NotiCenterExtensions.RegisterAction(NotiCenter.eNotification.OnJellyClear, OnProgressedJellyMission);
        }

        public void ActivateStoneClearMission(int goalCount)
        {
            ActivateMission(MissionType.StoneClear, goalCount);
            NotiCenterExtensions.RegisterAction(NotiCenter.eNotification.OnStoneClear, OnProgressedStoneMission);
        }

        public void ActivateIceClearMission(int goalCount)
        {
            ActivateMission(MissionType.IceClear, goalCount);
            NotiCenterExtensions.RegisterAction(NotiCenter.eNotification.OnIceClear, OnProgressedIceMission);
        }
        
        public void ActivateTornadoClearMission(int goalCount)
        {
            ActivateMission(MissionType.TornadoClear, goalCount);
            NotiCenterExtensions.RegisterAction(NotiCenter.eNotification.OnTornadoClear, OnProgressedTornadoMission);
        }
        
        public void ActivateDrawingClearMission(int goalCount)
        {
            ActivateMission(MissionType.DrawingClear, goalCount);
            NotiCenterExtensions.RegisterAction(NotiCenter.eNotification.OnDrawingClear, OnProgressedDrawingClearMission);
        }

        public void ActivateJewelryClearMission(int goalCount)
        {
            ActivateMission(MissionType.JewelryClear, goalCount);
            NotiCenterExtensions.RegisterAction(NotiCenter.eNotification.OnJewelryClear, OnProgressedJewelryMission);
        }

        /// <summary>
        /// For each objective, the layout returns the UI matching both the mission type and the
        /// objective's category. If no UI is returned, that objective is skipped.
        /// originScaleOfMissionBoardObject ends up holding the scale of the last UI activated,
        /// across every mission set up this way.
        /// </summary>
        void ActivateMission(MissionType missionType, Mission.Objective[] objectives)
        {
            _disableCheckMarksOnTool(missionType);
            foreach(var objective in objectives)
            {
                var missionUI = _missionLayout.ActivateMissionUI< UIMissionBase >(
                    missionType, 
                    objective.category, 
                    m => (m.Objective != null) && (m.Type == missionType && m.Objective.category == objective.category)
                );
                if (missionUI)
                {
                    missionUI.Objective = objective;
                    missionUI.OnInit(missionType, objective.category);   
                    originScaleOfMissionBoardObject = missionUI.transform.localScale;
                    // The starting count is the objective's target count, shown without the
                    // cleared mark.
                    missionUI.SetCount(objective.count, false);
                }
            }
        }

        /// <summary>
        /// Matches by type only, fills category 0, and shows goalCount without the cleared mark.
        /// </summary>
        void ActivateMission(MissionType missionType, int goalCount)
        {
            _disableCheckMarksOnTool(missionType);
            var missionUI = _missionLayout.ActivateMissionUI<UIMissionBase>(
                missionType, 
                0, 
                (ui) => ui.Type == missionType
            );
            if (missionUI)
            {
                missionUI.OnInit(missionType);
                originScaleOfMissionBoardObject = missionUI.transform.localScale; 
                missionUI.SetCount(goalCount, false);
            }
        }

        /// <summary>
        /// Every UI of the type gets the remaining count. The cleared look turns on once it is at
        /// or below zero: 0 or -1 shows cleared, 1 does not.
        /// </summary>
        public void UpdateClearMission(MissionType type, int remainCount)
        {
            var missions = _missionLayout.GetMissionUI<UIMissionBase>().Where( mb => mb.Type == type );
            foreach(var each in missions)
            {
                each.SetCount(remainCount, (remainCount <= 0));
            }
        }

        /// <summary>
        /// Same as the overload above, limited to UIs whose objective category matches.
        /// </summary>
        public void UpdateClearMission(MissionType type, int category, int remainCount)
        {
            var missions = _missionLayout.GetMissionUI<UIMissionBase>().Where(mb => mb.Type == type && mb.Objective.category == category);
            foreach (var each in missions)
            {
                each.SetCount(remainCount, (remainCount <= 0));
            }
        }

        /// <summary>
        /// Clears every mission UI, but only in the map tool scene.
        /// </summary>
        void ResetMissionUI()
        {
            _disableCheckMarksOnTool(MissionType.None);
        }

        /// <summary>
        /// Acts only in the map tool, so mission UIs can be set up again in the same scene without
        /// leftovers. MissionType.None removes every mission UI; any other type removes just that
        /// type.
        /// </summary>
        void _disableCheckMarksOnTool(MissionType missionType)
        {
            if (MapInfoTool.instance)
            {
                if(missionType == MissionType.None)
                {
                    _missionLayout.DeactivateAllMissionUIs();
                }
                else
                {
                    _missionLayout.DeactivateMissionUI(missionType);
                }
            }
        }

        /// <summary>
        /// Ignored once the stage has finished or the scoreboard is not applying score. Only the
        /// first goal-score UI is bumped, using the ScaleCurve and the saved rest scale.
        /// </summary>
        void OnProgressedScoreMission(NotiCenter.eNotification notiType, object[] arguments)
        {
            if (_stageControl._stage.isFinished || !Scoreboard.instance.isApplyScore)
                return;

            var missionIconObject = _missionLayout.GetMissionUI<UIMissionGoalScore>().FirstOrDefault();
            if (missionIconObject == null)
            {
                return;
            }

            //현황판 애니메이션
            ScaleObjectByCurve(missionIconObject.CurrentScoreTransform.gameObject, 
                                Missions.ScaleCurve, 
                                originScaleOfMissionBoardObject);
        }

        /// <summary>
        /// Picks the first UI of the type that is not cleared and passes the optional extra filter;
        /// a default Func is null, so no filter means any UI matches. If every such UI is cleared
        /// or none is active, the scoreboard is left untouched.
        /// </summary>
        void UpdateMissionUI(MissionType missionType, int category = 0, Func<UIMissionBase, bool> andClearCheck = default(Func<UIMissionBase, bool>))
        {
            if (_stageControl._stage.isFinished || !Scoreboard.instance.isApplyScore)
                return;

            var targetMission = _missionLayout.GetMissionUI<UIMissionBase>()
                                              .Where(
                                                  mb => mb.Type == missionType && 
                                                  mb.IsCleared() == false && 
                                                  (andClearCheck == default(Func<UIMissionBase, bool>) || andClearCheck(mb) == true)
                                              ).FirstOrDefault();
            if (targetMission == null)
            {
                return;
            }

            //이전 카운트 업데이트, 지금 미션 업데이트
            Scoreboard.instance.Achieve(missionType, category, 0);
            Scoreboard.instance.UpdateUI(missionType, category);
        }

        /// <summary>
        /// Jelly, stone, ice, tornado, drawing and jewelry progress all go through UpdateMissionUI
        /// with category 0, with no flying effect.
        /// </summary>
        void OnProgressedJellyMission(NotiCenter.eNotification notiType, object[] arguments)
        {
            UpdateMissionUI(MissionType.JellyClear, 0);
        }
        void OnProgressedStoneMission(NotiCenter.eNotification notiType, object[] arguments)
        {
            UpdateMissionUI(MissionType.StoneClear, 0);
        }
        void OnProgressedIceMission(NotiCenter.eNotification notiType, object[] arguments)
        {
            UpdateMissionUI(MissionType.IceClear, 0);
        }
        void OnProgressedTornadoMission(NotiCenter.eNotification notiType, object[] arguments)
        {
            UpdateMissionUI(MissionType.TornadoClear, 0);
        }
        void OnProgressedDrawingClearMission(NotiCenter.eNotification notiType, object[] arguments)
        {
            UpdateMissionUI(MissionType.DrawingClear, 0);
        }
        /// <summary>
        /// arguments[0] is the bell's Equipment and arguments[1] is the block id. The scoreboard
        /// records the achievement before the flight, but its UI updates only when the flight ends.
        /// If the block id is not found, the achievement stays recorded and no flight or UI refresh
        /// happens.
        /// </summary>
        void OnProgressedBellMission(NotiCenter.eNotification notiType, object[] arguments)
        {
            if (_stageControl._stage.isFinished || !Scoreboard.instance.isApplyScore)
                return;

            var blockType = (Equipment)arguments[0];
            var targetMission = _missionLayout.GetMissionUI<UIMissionBase>()
                                                .Where(
                                                    mb => mb.Type == MissionType.CakeMove &&
                                                    mb.Objective.category == (int)blockType &&
                                                    mb.IsCleared() == false
                                                )
                                                .FirstOrDefault();
            if (targetMission == null)
            {
                return;
            }

            Scoreboard.instance.Achieve(MissionType.CakeMove, (int)blockType);

            var stage = _stageControl._stage;
            var blockGuid = (int)arguments[1];
            var blockObj = stage.BaseHoldByID(blockGuid);
            if(null == blockObj)
            { 
                Logger.LogError("[InGameUIController/OnProgressedBellMission]not found block - " + blockGuid);
                return;
            }

            // The flight time shrinks linearly with posY. With posY 0: 1 - 0 = 1, then 0.4 + 0.6 =
            // 1.0 s. With posY 5.5: 0.5, so 0.7 s. With posY 11: 0.4 s. The result is then
            // multiplied by ObjectFlyingTimeRatio.
            float blockPosY = 1.0f - (blockObj.posY / 11.0f);
            float itemDelayTime = 0.4f + 0.6f * blockPosY;
            itemDelayTime *= Missions.ObjectFlyingTimeRatio;
            
            MakesJewelFlyToMissionBoard(
                blockObj.transform.position,
                targetMission.GetIconObject(),
                0.0f,
                itemDelayTime,
                (flyingJewel) =>
                {
                    // The flying jewel shows the bell's equipment. The exit-mark effect on the
                    // block is drawn one sorting order above the jewel.
                    flyingJewel.EquipJewel(blockType, Category.None);
                    var eff = blockObj.PlayMomoEffect(PrefabNames.Effect.eff_scrollexitmark_used, null, null);
                    eff.SetSortingOrder(flyingJewel.sprite.SortingOrder + 1);
                },
                () =>
                {
                    Scoreboard.instance.UpdateUI(MissionType.CakeMove, (int)blockType);
                },
                "Block_Bell_Fly"
            );
        }

        /// <summary>
        /// arguments[0] is the block Category and arguments[1] the block id. Category.None is
        /// ignored. The flow matches the bell mission: record first, fly, then refresh the
        /// scoreboard UI when the flight ends.
        /// </summary>
        void OnProgressedBlockClearMission(NotiCenter.eNotification notiType, object[] arguments)
        {
            if (_stageControl._stage.isFinished || !Scoreboard.instance.isApplyScore)
                return;

            var blockType = (Category)arguments[0];
            if(blockType == Category.None)
            {
                return;
            }
            var targetMission = _missionLayout.GetMissionUI< UIMissionBase >().Where(
                                   mb => mb.Type == MissionType.BlockClear && 
                                   mb.Objective.category == (int)blockType &&
                                   mb.IsCleared() == false
                               ).FirstOrDefault();
            if (targetMission == null)
            {
                return;
            }

            Scoreboard.instance.Achieve(MissionType.BlockClear, (int)blockType);

            var stage = _stageControl._stage;
            var blockGuid = (int)arguments[1];
            var blockObj = stage.BaseHoldByID(blockGuid);
            if(null == blockObj)
            {
                Logger.LogError("[InGameUIController/OnProgressedBlockClearMission]not found block - " + blockGuid);
                return;
            }

            // The block's own jewel is hidden with an argument that is true for every equipment
            // except Mistery, before the flying copy appears.
            if (blockObj.jewel != null)
                blockObj.jewel.Hide(blockObj.jewel.equipment != Equipment.Mistery);

            //비행기 위치에 따라 블럭 당 비행기 이동 시간 딜레이 설정
            float blockPosY = 1.0f - (blockObj.posY / 11.0f);
            float itemDelayTime = 0.4f + 0.6f * blockPosY;
            itemDelayTime *= Missions.ObjectFlyingTimeRatio;
            MakesJewelFlyToMissionBoard(
                blockObj.transform.position,
                targetMission.GetIconObject(),
                0.0f,
                itemDelayTime,
                (flyingJewel) =>
                {
                    flyingJewel.EquipJewel(Equipment.None, blockType);

                },
                () =>
                {
                    if(Scoreboard.instance != null)
                    {
                        Scoreboard.instance.UpdateUI(MissionType.BlockClear, (int)blockType);
                    }
                },
                "Block_MissionMatch"
            );
        }

        /// <summary>
        /// Converts the hyper category into a block category and only counts a mission UI whose
        /// objective has that category.
        /// </summary>
        void OnProgressedHyperClearMission(NotiCenter.eNotification notiType, object[] arguments)
        {
            var blockType = HyperClear.GetCategory((HyperCategory)arguments[0]);
            UpdateMissionUI(MissionType.HyperClear, (int)blockType, (mb) => { return mb.Objective.category == (int)blockType; });
        }

        /// <summary>
        /// The jewel-box category from arguments[0] selects the matching mission objective, like
        /// the hyper clear handler.
        /// </summary>
        void OnProgressedFindMoonosJewelMission(NotiCenter.eNotification notiType, object[] arguments)
        {
            var blockType = (MoonosJewelBox.CATEGORY)arguments[0];
            UpdateMissionUI(MissionType.EggClear, (int)blockType, (mb) => { return mb.Objective.category == (int)blockType; });
        }
        
        void OnProgressedJewelryMission(NotiCenter.eNotification notiType, object[] arguments)
        {
            UpdateMissionUI(MissionType.JewelryClear, 0);
        }


        /// <summary>
        /// One tween per GameObject, keyed by instance id. KeepTween refuses a second tween for the
        /// same object and logs it. DiscardTween cancels the tween only when stop is true, then
        /// forgets it either way.
        /// </summary>
        Dictionary<int, LTDescr> tweenTable = new Dictionary<int, LTDescr>();
        void KeepTween(GameObject targetObject, LTDescr targetTween)
        {
            var instanceID = targetObject.GetInstanceID();
            if(tweenTable.ContainsKey(instanceID) == true)
            {
                Logger.LogError("[InGameUIController+Mission]already exist tween" + targetObject.name);
                return;
            }
            tweenTable.Add(instanceID, targetTween);
        }

        void DiscardTween(GameObject targetObject, bool stop)
        {
            var instanceID = targetObject.GetInstanceID();
            if (tweenTable.ContainsKey(instanceID) == false)
                return;
            if(stop == true)
            {
                LeanTween.cancel(tweenTable[instanceID].id);
            }
            tweenTable.Remove(instanceID);
        }

        /// <summary>
        /// Rest scale used by the goal-score bump; each mission activation overwrites it.
        /// </summary>
        Vector3 originScaleOfMissionBoardObject = Vector3.one;
        /// <summary>
        /// The two-argument Vector3 constructor leaves z at 0. This size is handed to the flight
        /// movement for every jewel.
        /// </summary>
        Vector3 missionBoardIconSize = new Vector3(0.9f, 0.9f);
        /// <summary>
        /// Resets the object to its rest scale, then reuses or adds an UpdateFactorByCurve
        /// component and stops it, so a new bump restarts instead of stacking. Each update
        /// multiplies the rest scale by the curve value: a factor of 1.2 on (1,1,1) gives
        /// (1.2,1.2,1.2). On completion it snaps back to the rest scale. A null target is ignored.
        /// </summary>
        void ScaleObjectByCurve(GameObject targetObject, AnimationCurve scaleCurve, Vector3 originScale)
        {
            if (targetObject == null)
                return;

            targetObject.transform.localScale = originScale;

            var updater = targetObject.GetComponent<UpdateFactorByCurve>();
            if (updater == null)
                updater = targetObject.AddComponent<UpdateFactorByCurve>();

            if (updater != null)
            {
                updater.Stop();
                updater.SetOnUpdate((scaleFactor) =>
                {
                    targetObject.transform.localScale = originScale * scaleFactor;
                });
                updater.SetOnComplete(() =>
                {
                    targetObject.transform.localScale = originScale;
                });
                updater.Play(scaleCurve);
            }
        }

        /// <summary>
        /// Takes a jewel and a trail from the stage's pool, lets the caller dress the jewel, then
        /// plays the casting clip and starts the flight when the clip ends; without a
        /// JewelForMission component the flight starts at once. Three paths can finish the flight:
        /// a timer, the end of the movement, and the end of the trail. Only the trail's completion
        /// returns the two objects to the pool.
        /// </summary>
        void MakesJewelFlyToMissionBoard(Vector3 startPosition, GameObject matchedGuide, float delayTime, float flyingTime, Action<JewelForMission> customJewelAction, Action onComplete = null, string castingAnimationClip = "Block_MissionMatch")
        {
                var stage = _stageControl._stage;

                var flyingBlockObject = (GameObject)stage.flyweights.Acquire(PrefabNames.JewelForMission);
                flyingBlockObject.transform.position = startPosition;
                flyingBlockObject.transform.localScale = Vector3.one;

                var flyingBlockTrail = (GameObject)stage.flyweights.Acquire(PrefabNames.Effect.eff_mission_trail);
                flyingBlockTrail.SetActive(false);

                var flyingJewel = flyingBlockObject.GetComponent<JewelForMission>();
                var missionTrail = flyingBlockTrail.GetComponent<MomoEffectBase>();

                //비행기 연출 전 보여지는 혜택 스프라이트 정보 갱신
                if (customJewelAction != null)
                {
                    customJewelAction(flyingJewel);
                }

                // Resets the scale, hides the jewel, runs the caller's onComplete and plays the
                // count sound. Each path that calls it sets the captured variable to null
                // afterwards, so it runs once whichever path comes first.
                Action onFinished = () =>
                {
                    //정리
                    flyingBlockObject.transform.localScale = Vector3.one;
                    flyingJewel.Hide(true);

                    if (onComplete != null)
                        onComplete();

                    AudioController.Play("SFX_Block_Count_2");
                };
                Action doFlying = () =>
                {
                    // Backup timer at flyingTime + delayTime, so onComplete still runs if the
                    // movement callback does not arrive.
                    DelegationWorker.DriveCoroutineWaitForSeconds(flyingTime + delayTime, () =>
                    {
                        if (onFinished != null)
                            onFinished();
                        onFinished = null;
                    });

                    // Moves from the start to the mission icon's position along a randomly angled
                    // curve, using the mission group's speed curve. The second callback attaches
                    // the trail, activates it and plays it for flyingTime.
                    MPUtilities.PlayMovementWithCurveRandomAngle(flyingBlockObject, missionBoardIconSize, startPosition, matchedGuide.transform.position, flyingTime, delayTime,
                                                    () =>
                                                    {
                                                        if (onFinished != null)
                                                            onFinished();

                                                        onFinished = null;
                                                    },
                                                    () => //궤적 추가
                                                    {
                                                        AudioController.Play("SFX_Block_Count_1");

                                                        missionTrail.SetParent(flyingBlockObject.transform);
                                                        flyingBlockTrail.SetActive(true);
                                                        missionTrail.Play(flyingTime, () =>
                                                        {
                                                            if (onFinished != null)
                                                                onFinished();

                                                            onFinished = null;

                                                            //MissionBlockFlying조각 정리
                                                            stage.flyweights.Release(flyingBlockObject);
                                                            stage.flyweights.Release(flyingBlockTrail);
                                                        });
                                                    }, Missions.speedCurve);
                };

                if (flyingJewel != null)
                {
                    flyingJewel.StopAndPlay(castingAnimationClip, doFlying);
                }
                else
                {
                    doFlying();
                }
        }

        //인게임 모모 UI 을 위한 코드
        public void HideMomo()
        {
            if(uiMomo != null)
                uiMomo.gameObject.SetActive(false);
        }
        public void ShowMomo()
        {
            if (uiMomo != null)
                uiMomo.gameObject.SetActive(true);
        }
        
        /// <summary>
        /// Coroutine: waits until the momo data is created, then places the momo at the screen
        /// point of momoPosition as seen by the in-game camera. It yields nothing when uiMomo is
        /// unassigned.
        /// </summary>
        public IEnumerator SetMomoData()
        {
            if (uiMomo != null)
            {
                yield return uiMomo.CreateMomoData(true);
                uiMomo.SetMomoParentPosition(InGameCamera.WorldToScreenPoint(momoPosition.position));
            }
        }

        public void ReadyMomo()
        {
            if (uiMomo != null)
            {
                uiMomo.ReadyMomoInGame();
            }
        }

        public void LandingMomo()
        {
            if (uiMomo != null)
            {
                uiMomo.Landing();
            }
        }
        
        public void JumpingMomo()
        {
            if(uiMomo != null)
            {
                uiMomo.JumpingMomo();
            }
        }

        public void PlayMomo(MomoAnimationType type, MomoAnimationType addMotion = MomoAnimationType.Unknown)
        {
            if (uiMomo != null)
            {
                uiMomo.PlayAnimationInGame(type, addMotion);
            }
        }

        public bool IsComboNotifying { get { return _isComboNotifying; } set { _isComboNotifying = value; } }

        /// <summary>
        /// Plays the no-match sound and momo animation, then shows the NoMatch popup through the
        /// same path as the result popups, so OnClosePopup with NoMatch is sent when it ends.
        /// </summary>
        public void ShowNoMatch()
        {
            AudioController.Play(AudioNames.InGame.NoMatch);
            //모모 애니메이션
            PlayMomo(MomoAnimationType.InGame_NotMatch);

            StartCoroutine(ShowPopupObject(eInGamePopupType.NoMatch, Popups.NoMatch));
        }
        public void ShowFailText()
        {
            StartCoroutine(ShowPopupObject(eInGamePopupType.FailText, Popups.Fail));
        }

        /// <summary>
        /// Stops, hides and forgets the current popup animation. A ShowPopupObject still waiting on
        /// it then finds the field null after its wait and logs an error.
        /// </summary>
        public void HideActivatedPopup()
        {
            if (_playingPopupAnimation != null)
            {
                _playingPopupAnimation.Stop();
                _playingPopupAnimation.gameObject.SetActive(false);
                _playingPopupAnimation = null;
            }
        }
        /// <summary>
        /// While a popup animation is playing, the callback is stored and runs at the end of
        /// ShowPopupObject; otherwise it runs immediately.
        /// </summary>
        public void LinkActionToPopupAnimationCompletion(Action callback)
        {
            if(_playingPopupAnimation != null)
            {
                Logger.Log("LinkActionToPopupAnimationCompletion DELAYED");
                _actionOnPopupAnimationCompleted = callback;
            }
            else
            {
                Logger.Log("LinkActionToPopupAnimationCompletion CALLED");
                callback();
            }
        }

        /// <summary>
        /// Refused while a mission result is pending. Any running combo is stopped first, so at
        /// most one combo coroutine runs at a time.
        /// </summary>
        private void ShowCombo(Combo comboType)
        {
            if (_isNotifying == true)
                return;
            StopCombo();
            IsComboNotifying = true;
            _showComboCoroutine = StartCoroutine(DriveShowComboCoroutine(comboType));
        }

        /// <summary>
        /// When a combo coroutine is running, it is stopped and OnComboFinishNotify is sent here,
        /// because the coroutine's own notification is skipped. HideActivatedPopup then runs in
        /// every case, so a result popup on screen is hidden too.
        /// </summary>
        private void StopCombo()
        {
            if (_showComboCoroutine != null)
            {
                StopCoroutine(_showComboCoroutine);
                _showComboCoroutine = null;
                NotiCenter.Instance.Notify(NotiCenter.eNotification.OnComboFinishNotify);
                IsComboNotifying = false;
            }
            HideActivatedPopup();
        }

        /// <summary>
        /// Optionally waits for a running combo. In the map tool, HideEvent can suppress the popup,
        /// leaving a one-frame wait; otherwise the animation is shown and the coroutine waits for
        /// its clip length. Afterwards it sends OnClosePopup with the popup type, hides the popup,
        /// clears _isNotifying, then runs onComplete before any deferred callback.
        /// </summary>
        IEnumerator ShowPopupObject(eInGamePopupType popupType, Animation targetAnimation, Action onComplete = null, bool waitingComboFinish = false)
        {
            if(waitingComboFinish == true)
                yield return WaitingComboFinish();

            if (MapInfoTool.instance != null && MapInfoTool.instance.HideEvent(popupType))
            {
                yield return null;
            }
            else
            {
                _playingPopupAnimation = targetAnimation;
                _playingPopupAnimation.gameObject.SetActive(true);

                if (popupType == eInGamePopupType.FinishByMissionComplete)
                {
                    AudioController.Play(AudioNames.InGame.DorroRa);
                }

                _playingPopupAnimation.Play();
                // Waits for the length of the Animation's default clip; the animation is not
                // polled for an early stop.
                yield return new WaitForSeconds(_playingPopupAnimation.clip.length);
            }

            NotiCenter.Instance.Notify(NotiCenter.eNotification.OnClosePopup, popupType);

            if (_playingPopupAnimation != null)
            {
                _playingPopupAnimation.gameObject.SetActive(false);
                _playingPopupAnimation = null;
            }
            else
            {
                Logger.LogError("[InGameUiController/ShowPopup]Disappeared popup animation");
            }

            _isNotifying = false;

            if (onComplete != null)
                onComplete();

            if(_actionOnPopupAnimationCompleted != null)
            {
                _actionOnPopupAnimationCompleted();
                _actionOnPopupAnimationCompleted = null;
            }
        }
        /// <summary>
        /// Chooses the popup and momo animation for the combo; Excellent and Awesome share the
        /// Awesome popup. Once the clip length has passed, it sends OnComboFinishNotify, hides the
        /// popup and clears the combo state it set.
        /// </summary>
        IEnumerator DriveShowComboCoroutine(Combo comboType)
        {
            MomoAnimationType momoAniType = MomoAnimationType.Idle;

            switch (comboType)
            {
                case Combo.Good:
                    _playingPopupAnimation = Popups.Good;
                    momoAniType = MomoAnimationType.InGame_Good;
                    break;
                case Combo.Great:
                    _playingPopupAnimation = Popups.Great;
                    momoAniType = MomoAnimationType.InGame_Great;
                    break;
                case Combo.Excellent:
                    _playingPopupAnimation = Popups.Awesome;
                    momoAniType = MomoAnimationType.InGame_Awesome;
                    break;
                case Combo.Awesome:
                    _playingPopupAnimation = Popups.Awesome;
                    momoAniType = MomoAnimationType.InGame_Awesome;
                    break;
                default:
                    Logger.LogError("[InGameUI+Popup]Not support to combo - " + comboType);
                    _playingPopupAnimation.gameObject.SetActive(false);
                    yield break;
            }

           _playingPopupAnimation.gameObject.SetActive(true);
            _playingPopupAnimation.Play();
            // The int overload of Random.Range excludes 100, so values 0 to 49 choose the win
            // dance and 50 to 99 the lose dance: an even split.
            PlayMomo(momoAniType, UnityEngine.Random.Range(0, 100) < 50 ? MomoAnimationType.Dance_Pop_Win : MomoAnimationType.Dance_Pop_Lose);

            yield return new WaitForSeconds(_playingPopupAnimation.clip.length);

            NotiCenter.Instance.Notify(NotiCenter.eNotification.OnComboFinishNotify);

            _playingPopupAnimation.gameObject.SetActive(false);
            _playingPopupAnimation = null;
            _showComboCoroutine = null;

            IsComboNotifying = false;
        }

        /// <summary>
        /// Does nothing when no test root is assigned.
        /// </summary>
        public void ShowTestButton(bool show)
        {
            if (TestUI.testUIRoot != null)
                TestUI.testUIRoot.SetActive(show);
        }

        /// <summary>
        /// Test path for the hyper block version of the transporter item. It refuses while the
        /// stage has a Fall event or a RainbowBurst passive, cancels any item already in use, and
        /// checks input and the shared gate. It then reports an activation with ItemId.INVALID,
        /// darkens the board and triggers the effect directly.
        /// </summary>
        void OnButton_InGameItemDanmaArmsForHyperBlockTest()
        {
            if (_stageControl._stage.HasEvent(typeof(Stage.Fall)))
                return;

            if (_stageControl._stage.IsProgressPassive(typeof(Stage.RainbowBurst)))
                return;

            if (_stageControl.IsUsingItem)
            {
                _stageControl._stage.CancelledUsingItem();
                return;
            }

            if (!_stageControl._stage.inputEnabled)
                return;

            if (!CommonProcessOnInGameItemButton())
                return;

            _stageControl._stage.NotifyOnInGameItemActivate(ItemId.INVALID);
            ReadyToDanmaArms();
            _stageControl._stage.ActivateDanmaArmsForHyperBlockTest();
        }

        /// <summary>
        /// Returns null when the Texts group is not assigned.
        /// </summary>
        public InGameTurn GetTurnUI()
        {
            if (Texts != null)
                return Texts.Turn;
            return null;
        }

        /// <summary>
        /// The Serializable nested groups below only hold inspector-assigned references, which
        /// Unity shows grouped under this controller.
        /// </summary>
        [Serializable]
        public class InGameButtons
        {
            public tk2dUIItem PauseButton;
            //새로운 인게임 아이템 UI에 버전 넘어갈 때 처리
            public UIInGameItem MomoPunch;
            public UIInGameItem DanmaArms;
            public UIInGameItem SamBomb;
        }
        
        [Serializable]
        public class CurtainGroup
        {
            public tk2dSprite ForCommon;
            public tk2dSprite ForEffect;
            public tk2dSprite ForEffectFadeIn;
            public tk2dSprite ForMagic;
            public tk2dSprite ForSwap;
            public tk2dSprite ForBombTrigger;
            public tk2dSprite ForRefresh;
            public tk2dSprite ForSponge;

            public tk2dSprite ForInGameItem;
        }

        /// <summary>
        /// Keeps a small pool of star effects. GetEffect returns the first inactive effect,
        /// otherwise instantiates the prefab under parent and pools it if it has a MomoEffectBase.
        /// It returns null when there is no prefab or the component is missing.
        /// </summary>
        [Serializable]
        public class ScoreStars
        {
            public tk2dSprite Gold;
            public tk2dSprite Silver;
            public tk2dSprite Bronze;

            public GameObject getStarEffectPrefab;

            List<MomoEffectBase> getStarEffects = new List<MomoEffectBase>();

            MomoEffectBase GetEffect(Transform parent)
            {
                foreach (var e in getStarEffects)
                {
                    if (!e.isActiveAndEnabled)
                    {
                        return e;
                    }
                }

                MomoEffectBase newEffect = null;
                if (getStarEffectPrefab != null)
                {
                    var newEffectObject = GameObject.Instantiate(getStarEffectPrefab, parent);
                    newEffect = newEffectObject.GetComponent<MomoEffectBase>();

                    if (newEffect != null)
                    {
                        getStarEffects.Add(newEffect);
                    }
                }

                return newEffect;
            }

            /// <summary>
            /// Activates the effect, parents it to the medal and plays it. Deactivating it on
            /// completion returns it to the pool for the next medal.
            /// </summary>
            public void PlayEffect(Transform parent)
            {
                var getStarEffect = GetEffect(parent);

                if (getStarEffect != null)
                {
                    getStarEffect.gameObject.SetActive(true);
                    getStarEffect.SetParent(parent);
                    getStarEffect.Play(() =>
                    {
                        getStarEffect.gameObject.SetActive(false);
                    });
                }
            }
        }

        [Serializable]
        public class SpriteImages
        {
            public ScoreStars ScoreStar;
        }

        [Serializable]
        public class MissionGroup
        {
            public GameObject RootObject;

            [Header("미션 현황판 스케일 효과")]
            public AnimationCurve ScaleCurve;
            [Header("오브젝트 비행 속도 커브")]
            public AnimationCurve speedCurve;
            /// <summary>
            /// Scales every flight time: with 0.5, a 1.0 s flight becomes 0.5 s.
            /// </summary>
            [Header("오브젝트 비행 시간 배율")]
            public float ObjectFlyingTimeRatio = 1.0f;
        }

        [Serializable]
        public class PopupGroup
        {
            public Animation Good;
            public Animation Great;
            public Animation Awesome;
            public Animation DorroRa;
            public Animation NoMatch;
            public Animation Fail;
        }

        [Serializable]
        public class InGameTest
        {
            public GameObject testUIRoot;
        }

        [Serializable]
        public class InGameTexts
        {
            public GameObject RootObject;
            public InGameTurn Turn;
            //인게임 스테이지 레벨 텍스트 세팅
            public UIInGameStageLevel Level;
            public tk2dTextMesh Score;
        }

        [Serializable]
        public class Transport
        {
            public GameObject RootObject;
            public GameObject ScoreBonusRoot;
            public Animation TransportAnimation;
            public tk2dSprite TargetIcon;
            public tk2dTextMesh ScoreBonusLabel;
            public tk2dTextMesh SkillGaugeLabel;
            public CircleMaskPlane CircularGauge;
            public ParticleSystem Particle;
            public tk2dUIItem GaugeTouchHandler;

            [Header("스킬 게이지 스케일")]
            public GameObject SkillGaugeScaleTarget;
            public AnimationCurve SkillGaugeScaleCurve;

            [Header("오오라")]
            public GameObject AuraObject;
            public Animation AuraAnimation;
            public ParticleSystem AuraParticle;

            [Header("글로우")]
            public GameObject GlowObject;
            public Animation GlowAnimation;

            [Header("스킬발동취소")]
            public tk2dSprite Deactivation;
        }

        /// <summary>
        /// Current fill tween of the skill gauge, cancelled before a new one starts so two tweens
        /// never fight over FillRatio.
        /// </summary>
        LTDescr skillGaugeTweener;
        /// <summary>
        /// Stops the deactivation icon's blinking; a non-null value means the icon is blinking.
        /// </summary>
        System.Action deactivationBlinkCanceller;
        //튜토리얼, 시뮬레이션 인게임 텍스트 표시
        public Transform Tutorial;
        /// <summary>
        /// Filled on the first TutorialCutout call with every UITutorialCutout under Tutorial,
        /// inactive ones included.
        /// </summary>
        UITutorialCutout[] tutorialCutouts;
        public UISimulationPreview uiTutorialSimulation;

        #region <튜토리얼 - 시뮬레이션을 보여준다.
        /// <summary>
        /// True while the simulation preview object is active.
        /// </summary>
        public bool isTutorialSimulationPlaying
        {
            get
            {
                return (uiTutorialSimulation.gameObject.activeSelf == true);
            }
        }
        

        /// <summary>
        /// Activates the cutout whose GameObject name equals activeNum as text, so 3 selects the
        /// object named "3", and passes false to every other cutout. The finish position is
        /// converted from world to screen coordinates with the in-game camera.
        /// </summary>
        public void TutorialCutout(int activeNum, int index = 0, Action<Vector3> onFinished = null)
        {
            if(tutorialCutouts == null)
            {
                tutorialCutouts = Tutorial.GetComponentsInChildren<UITutorialCutout>(true);
            }

            foreach(var cutout in tutorialCutouts)
            {
                cutout.Show(
                    cutout.name.Equals(activeNum.ToString()),
                    index,
                    (pos) =>
                    {
                        if(onFinished != null)
                            onFinished(InGameCamera.WorldToScreenPoint(pos));
                    }
                );
            }
        }

        /// <summary>
        /// Uses cutout "3". When it finishes, the item button at index is enabled before the
        /// caller's callback runs.
        /// </summary>
        public void TutorialCutoutInGameItemButton(int index = 0, Action<Vector3> onFinished = null)
        {
            TutorialCutout(3, index, (pos) =>
            {
                EnableInGameItemButton(index);
                if (onFinished != null)
                    onFinished(pos);

            });
        }

        /// <summary>
        /// Hides every cutout. It does nothing if TutorialCutout has never run.
        /// </summary>
        public void HideTutorialCutout()
        {
            if (tutorialCutouts == null)
                return;

            foreach (var cutout in tutorialCutouts)
            {
                cutout.Show(false, 0);
            }
        }
        /// <summary>
        /// StopAllCoroutines stops every coroutine on this component, combo and popup coroutines
        /// included, not just the simulation loading. The stage is then rebuilt through
        /// StageObject.NewStage and enabled again.
        /// </summary>
        public void StopTutorialSimulation()
        {
            StopAllCoroutines();
            uiTutorialSimulation.Stop();
            uiTutorialSimulation.gameObject.SetActive(false);
            StageObject.NewStage(StageControl.instance._stage);
            StageObject.NewStage(StageControl.instance._stage);
            StageControl.instance._stage.enabled = true;
        }
        /// <summary>
        /// Turns off the stage and its honey turn before showing the preview, then loads the
        /// preview data as a coroutine on this component.
        /// </summary>
        public void LoadTutorialSimulation(int index)
        {
            StageControl.instance._stage.enabled = false;
            StageControl.instance._stage.makeHoneyTurn = false;
            uiTutorialSimulation.gameObject.SetActive(true);
            StartCoroutine(uiTutorialSimulation.LoadData(index));
        }
        public void PlayTutorialSimulation(int index, Action<int> onUpdateFrame, Action onOnceComplete, Action onStopAction = null)
        {
            uiTutorialSimulation.Play(onUpdateFrame, onOnceComplete, onStopAction);
        }

        /// <summary>
        /// Index 0 is MomoPunch, 1 is SamBomb and 2 is DanmaArms; any other index does nothing.
        /// </summary>
        public void EnableInGameItemButton(int itemIndex)
        {
            switch(itemIndex)
            {
            case 0:
                Buttons.MomoPunch.EnableButton(true);
                break;
            case 1:
                Buttons.SamBomb.EnableButton(true);
                break;
            case 2:
                Buttons.DanmaArms.EnableButton(true);
                break;
            }
        }
        #endregion
        #region <메인 로비에서 보유하고 있는 텍스트 컬러 설정, 툴팁 미션 도움말 팝업에서 말풍선 텍스트에 사용
        public void InitializeTextColors()
        {
        }
        #endregion

        #region <코인, 턴 관련>

        #region 턴 하이라이트 제어
        public void HighlightText_Turn(bool enable)
        {
            if (Texts.Turn != null)
                Texts.Turn.HighlightText_Turn(enable);
        }
        public void HighlightTurnBallon(bool enable)
        {
            if (Texts.Turn != null)
                Texts.Turn.HighlightTurnBallon(enable);
        }
        #endregion

        #region 기타
        public void MarkToLevelClear()
        {
            _onLevelClear = true;
        }

        /// <summary>
        /// The "n0" format adds group separators of the current culture and no decimals: 1234567
        /// becomes "1,234,567" under en-US.
        /// </summary>
        public void SetCurrentScore(int score)
        {
            Texts.Score.text = string.Format("{0}", score.ToString("n0"));
        }

        public void SetLevelCount(int level)
        {
            Texts.Level.SetLevelCount(level, _stageControl._stage.Mode);
        }

        /// <summary>
        /// Does nothing without a turn widget. After MarkToLevelClear, only the widget's
        /// level-clear handling runs. Otherwise the momo state follows the remaining turns and the
        /// widget checks its state with bPlus.
        /// </summary>
        void SetTurnCount(int turn, bool bPlus)
        {
            //턴 수에 따라 모모 상태 변경
            if (Texts.Turn == null)
                return;
            
            Texts.Turn.SetTurnCount(turn);

            if (_onLevelClear)
            {
                Texts.Turn.OnLevelClear();
            }
            else
            {
                //모모 애니메이션 턴수에 맞는 캐릭터 노출
                uiMomo.UpdateMomoStateByRemainTurnCount(turn);
                
                Texts.Turn.OnCheckState(bPlus, turn);
            }
        }
        #endregion

        #endregion

        #region <스킬, 교통수단 관련>

        public Vector3 GetTransportPosition()
        {
            return Transports.RootObject.transform.position;
        }

        public void ToggleTransportSection(bool flag)
        {
            Transports.RootObject.SetActive(flag);
        }

        /// <summary>
        /// Swaps the skill gauge display for the score bonus label. "{0:N0}" drops the decimals and
        /// groups thousands: 1234.0 becomes "1,234" under en-US.
        /// </summary>
        public void SetTransportScoreBonus(double scoreBonusRate)
        {
            Transports.CircularGauge.gameObject.SetActive(false);
            Transports.TargetIcon.gameObject.SetActive(false);
            Transports.SkillGaugeLabel.gameObject.SetActive(false);

            Transports.ScoreBonusRoot.SetActive(true);
            Transports.ScoreBonusLabel.text = string.Format("{0:N0}", scoreBonusRate);
        }

        /// <summary>
        /// The label shows current/max. A positive gauge tweens the fill from its present ratio to
        /// current/max over 0.25 s with easeOutQuad (3/4 tweens to 0.75) and bumps the gauge scale.
        /// Reaching a ratio of 1 or more plays the activation effect when the tween ends. Zero or
        /// less sets the fill to 0 at once, with no bump.
        /// </summary>
        public void SetSkillGauge(int currentGauge, int maxGauge)
        {
            Transports.SkillGaugeLabel.text = string.Format("{0}/{1}", currentGauge, maxGauge);
            if(skillGaugeTweener != null)
            {
                LeanTween.cancel(skillGaugeTweener.id);
                skillGaugeTweener = null;
            }

            float targetRatio = (float)currentGauge / (float)maxGauge;
            if (currentGauge > 0)
            {
                float beginValue = Transports.CircularGauge.FillRatio;
                skillGaugeTweener = LeanTween.value(gameObject, (float newValue) =>
                {
                    Transports.CircularGauge.FillRatio = newValue;
                }, beginValue, targetRatio, 0.25f);
                skillGaugeTweener.setEase(LeanTweenType.easeOutQuad);
                if (targetRatio >= 1.0f)
                {
                    skillGaugeTweener.setOnComplete(PlayTransportActivationEffect);
                }
                ScaleObjectByCurve(Transports.SkillGaugeScaleTarget, Transports.SkillGaugeScaleCurve, Vector3.one);
            }
            else
            {
                Transports.CircularGauge.FillRatio = 0.0f;
            }
        }

        /// <summary>
        /// Adds one to the category value, caps it at 7 and pads it to two digits: value 2 gives
        /// "skill_block_03", and value 9 gives "skill_block_07".
        /// </summary>
        public void SetBlockIconOfSkillGauge(Category category)
        {
            var revisedCategoryValue = (int)category + 1;
            if (revisedCategoryValue > 7) revisedCategoryValue = 7;
            Transports.TargetIcon.SetSprite(string.Format("skill_block_{0:00}", revisedCategoryValue));
        }

        /// <summary>
        /// The skill clip starts immediately, and the idle clip is queued to start once the other
        /// clips have completed.
        /// </summary>
        public void TransportSkillAnimation()
        {
            Transports.TransportAnimation.PlayQueued("MyCar_skill", QueueMode.PlayNow);
            Transports.TransportAnimation.PlayQueued("MyCar_idle", QueueMode.CompleteOthers);
        }
        public void TransportSkillParticle()
        {
            Transports.Particle.Play();
        }

        /// <summary>
        /// Returns early when the icon is already visible, so the blink is never started twice.
        /// </summary>
        public void ShowDeactivateIcon()
        {
            if (Transports.Deactivation.gameObject.activeSelf)
                return ;

            Transports.Deactivation.gameObject.SetActive(true);
            deactivationBlinkCanceller = tk2dExtension.BlinkSprite(Transports.Deactivation, 0.4f, 0, 1);
        }

        /// <summary>
        /// Acts only when a blink canceller exists: it stops the blink, forgets it and hides the
        /// icon.
        /// </summary>
        public void HideDeactivationIcon()
        {
            if (deactivationBlinkCanceller != null)
            {
                deactivationBlinkCanceller();
                deactivationBlinkCanceller = null;

                Transports.Deactivation.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Returns early while the aura is active, so repeated full-gauge completions do not
        /// restart the sound and animations.
        /// </summary>
        void PlayTransportActivationEffect()
        {
            if (Transports.AuraObject.activeSelf)
                return;
            AudioController.Play(AudioNames.InGame.SkillStart);
            Transports.AuraObject.SetActive(true);
            Transports.AuraAnimation.Play();
            Transports.AuraParticle.Play();

            Transports.GlowObject.SetActive(true);
            Transports.GlowAnimation.Play();
        }

        /// <summary>
        /// Runs on OnSkillEffectEnd: stops the aura particle and the aura and glow animations, then
        /// hides both objects so the next full gauge can play the effect again.
        /// </summary>
        void DisableTransportActivationEffect()
        {
            Transports.AuraParticle.Stop();
            Transports.AuraAnimation.Stop();
            Transports.GlowAnimation.Stop();
            Transports.AuraObject.SetActive(false);
            Transports.GlowObject.SetActive(false);
        }
        #endregion
    }
}
