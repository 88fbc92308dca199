/*
 * Drives one selectable booster item in the game-start popup. Initialize must run first: it sets
 * the icon, binds the count label to the inventory stream, creates the remaining free-use time and
 * starts a one-second countdown. SetGameStartPopupItem then applies per-stage lock, tutorial and
 * selection state. The label text is the count that SetItemCount parses, and SetLockBtn and
 * SetSelectBtn keep the background, check mark, plus button and lock icon in step.
 */
using System;
using Momo;
using DorroRa;
using static DorroRa.Scene.SceneController;
using UniRx;
using DorroRa.Service;
using DorroRa.UI;
using UnityEngine;

public class GameStartPopupItem : MonoBehaviour
{
    [SerializeField]
    MPUIButton selectButton;
    [SerializeField]
    UISprite _spBackground;
    [SerializeField]
    UITexture itemIcon;
    //buy btn
    [SerializeField]
    GameObject plusButton;
    [SerializeField]
    UILabel _lbCount;
    [SerializeField]
    GameObject _spCount;
    //CheckBtn
    [SerializeField]
    GameObject checkButton;
    [SerializeField]
    GameObject lockIconObject;
    //boost
    [SerializeField]
    GameObject timeBoost;
    [SerializeField]
    UILabel timeBoostSec;
    [SerializeField]
    private UILabel lockUntil;

    [SerializeField]
    private int desiredIconWidth;

    [SerializeField]
    private UIToolTip unlockTooltip;

    ItemId itemId;
    //아이템 개수
    int itemCount;
    //아이템 선택 여부
    bool isSelected;
    //무료 선택 여부
    bool useFreeItem;
    //아이템 잠금 여부
    bool isItemLock;

    private StageMode stageMode;

    public ItemId ItemId
    {
        get
        {
            return itemId;
        }

    }

    public bool IsSelected
    {
        get
        {
            return isSelected;
        }
    }

    public bool UseFreeItem
    {
        get
        {
            return useFreeItem;
        }
    }

    /// <summary>
    /// Remaining free-use time in milliseconds. SetRemainBoosterTime(false) replaces it, and
    /// SetRemainBoosterTime(true) updates it in place.
    /// </summary>
    SecReactiveProperty<long> remainTime;
    int stageNo;
    private bool needTutorial;

    public bool NeedTutorial
    {
        get
        {
            return needTutorial;
        }
    }

    public void Initialize(ItemId index)
    {
        itemId = index;
        string bgImageName = SpriteNames.Item.Get(itemId);
        Texture resTexture = Resources.Load<Texture2D>(ConstantValues.Path.ItemPath + bgImageName);
        if (null != resTexture)
        {
            itemIcon.mainTexture = resTexture;

            if (desiredIconWidth > 0)
            {
                itemIcon.SetDimensionsWidth(desiredIconWidth);
            }
        }

        var updateStream = GameService.Inventory.ObserveItemCount(index);

        // SetItemCount is handed to the binding and reads the label text back, so the label must
        // hold a plain integer.
        _lbCount.BindNGUILabelToProperty(updateStream, SetItemCount);

        //boost
        SetRemainBoosterTime();
        // remainTime must exist before this binding, which is why SetRemainBoosterTime runs just
        // above. The second argument hides the boost object.
        timeBoostSec.LinkSecurityReactiveForNGUI_Time(
            remainTime.Select(v => v.Value),
            () =>
            {
                timeBoost.SetActive(false);
            });
        SubscribeRemainBoosterTime();

        // 버튼 리스너.
        selectButton.Initialized(OnSelectBtn);
    }

    /// <summary>
    /// 라임드 아이템 시간 체크.
    /// </summary>
    private void SubscribeRemainBoosterTime()
    {
        float timeSpan = 1f;

        var beforeDateTime = System.DateTime.Now;

        // Each tick subtracts the real time elapsed since the last decrement, not a fixed second,
        // so a tick 1.02 s later removes 1020 ms. At zero, free use ends, the boost display hides
        // and SetSelectBtn resets the background. AddTo ties the subscription to this GameObject.
        Observable.Interval(System.TimeSpan.FromSeconds(timeSpan))
            .Subscribe(
                s =>
                {
                    if (useFreeItem)
                    {
                        if (remainTime.Value > 0)
                        {
                            var currentTimeSpan = System.DateTime.Now.Subtract(beforeDateTime);
                            remainTime.Value -= (long)currentTimeSpan.TotalMilliseconds;
                            beforeDateTime = System.DateTime.Now;
                        }
                        else
                        {
                            useFreeItem = false;
                            timeBoost.SetActive(false);
                            SetSelectBtn();
                        }
                    }
                })
            .AddTo(gameObject);
    }

    public void SetRemainBoosterTime(bool isSetValue = false)
    {
        double leftMilliSeconds = 0.0;

        // When the limit is in the future, the remaining time is the limit minus now. For example,
        // a limit 90 s ahead gives 90000 ms. A missing or past limit leaves 0.
        var limitedTime = ItemDataHelper.GetLimitedItemTime(itemId);
        if (limitedTime.HasValue && limitedTime.Value > System.DateTime.Now)
        {
            // 제한 있습니다!
            var spanRemainTime = (limitedTime - System.DateTime.Now);

            // 잔여시간 구합니다.
            if (spanRemainTime.HasValue)
            {
                leftMilliSeconds = spanRemainTime.Value.TotalMilliseconds;
            }
        }

        // Passing true keeps the existing property, and with it the label binding made in
        // Initialize. Passing false creates a new one, which Initialize needs before it binds.
        if (isSetValue)
        {
            remainTime.Value = (long)leftMilliSeconds;
        }
        else
        {
            remainTime = new SecReactiveProperty<long>((long)leftMilliSeconds);
        }

        timeBoost.SetActive(leftMilliSeconds > 0.0);
    }

    public void SetGameStartPopupItem(StageMode mode, int stageLevel)
    {
        stageMode = mode;

        bool bLock = Singleton<UserManager>.Instance.userData.IsItemLock(itemId, stageLevel);

        stageNo = stageLevel;

        needTutorial = false;

        if (!bLock)
        {
            // An item that is unlocked by data is still shown locked when three things hold: the
            // stage is ahead of the player's current stage, it is exactly the item's unlock level,
            // and a lobby tutorial for the item is pending. For example, with current stage 9,
            // stageLevel 10 and unlock level 10, needTutorial becomes true and the slot shows
            // LV.10 until OpenItem unlocks it.
            if ((Singleton<UserManager>.Instance.userData.CurrentStageNo < stageLevel) && (Singleton<UserManager>.Instance.userData.GetItemUnLockLevel(itemId) == stageLevel))
            {
                needTutorial = Common.TutorialController.IsTutorial(itemId, TutorialType.ClearStage_InLobby, null, null);
                if (needTutorial)
                {
                    bLock = true;
                }
            }
        }

        if (bLock)
        {
            LockItem(Singleton<UserManager>.Instance.userData.GetItemUnLockLevel(itemId));
        }
        else
        {
            SetLockBtn(bLock);
        }

        isSelected = false;
        useFreeItem = ItemDataHelper.HasLimitedTimeItem(itemId);
        SetSelectBtn();

        SetItemCount();
    }

    //잠금 아이템 설정
    private void SetLockBtn(bool isItemLock)
    {
        this.isItemLock = isItemLock;

        if (this.isItemLock)
        {
            //plus, check 버튼 비활성화
            itemIcon.alpha = 0.6f;
            plusButton.gameObject.SetActive(false);
            checkButton.gameObject.SetActive(false);
            lockIconObject.SetActive(true);
        }
        else
        {
            //lock 버튼 비활성화, 설정된 갯수의 값에 따라 버튼 타입 세팅
            itemIcon.alpha = 1;
            SetItemCount();
            lockIconObject.SetActive(false);
        }
    }

    /// <summary>
    /// 설정된 갯수의 값에 따라 버튼 타입 세팅.
    /// </summary>
    public void SetItemCount()
    {
        // Convert.ToInt32 throws if the label text is not a whole number.
        itemCount = System.Convert.ToInt32(_lbCount.text);

        // There are three layouts. A positive count while unlocked shows the plus button and the
        // number. A locked item hides the plus button. Zero while unlocked shows the plus button
        // with the empty-count sprite in place of the number.
        if (itemCount > 0 && !this.isItemLock)
        {
            plusButton.gameObject.SetActive(true);
            _lbCount.gameObject.SetActive(true);
            _spCount.SetActive(false);
        }
        else
        {
            if (isItemLock)
            {
                plusButton.gameObject.SetActive(false);
            }
            else
            {
                //+ 버튼 활성화, count 라벨 비활성화
                plusButton.gameObject.SetActive(true);
                _lbCount.gameObject.SetActive(false);
                _spCount.SetActive(true);
            }
        }
    }

    public void OnSelectBtn()
    {
        // lock item이면 툴팁만 처리.
        if (isItemLock)
        {
            unlockTooltip.OnToggle();
            return;
        }

        // With stock, a press toggles selection. With none, the booster shop opens, and its
        // completion callback marks the item selected.
        if (itemCount > 0)
        {
            isSelected = !isSelected;
            SetSelectBtn();
        }
        else if (!isItemLock)
        {
            PopupManager.Instance.OpenPopup<BoosterShopPopupController>("BoosterShopPopupController", (popup) =>
            {
                if (null == popup)
                {
                    return;
                }

                popup.SetBoosterShopPopupController(itemId, stageNo, () =>
                {
                    this.isSelected = true;
                    SetSelectBtn();
                });
            }, null, null, "Prefabs/UI/Popup/");
        }
    }

    //체크 버튼 활성화 및 아이템 sprite가 될 변수
    void SetSelectBtn()
    {
        // A locked item only hides the boost display and keeps its current background and check
        // state.
        if (isItemLock)
        {
            timeBoost.gameObject.SetActive(false);
            return;
        }
        // The background is this prefix plus "select" when the item is selected or freely usable,
        // and plus "on" otherwise.
        string name = "mission_itemBG_";
        if (isSelected || useFreeItem)
        {
            _spBackground.spriteName = name + "select";
        }
        else
        {
            _spBackground.spriteName = name + "on";
        }
        checkButton.gameObject.SetActive(isSelected || useFreeItem);
        timeBoost.gameObject.SetActive(useFreeItem);
    }

    public void OpenItem(float delayTime)
    {
        // After delayTime the item's animation plays. 0.3 s later the lock is lifted and the
        // visuals refresh, and SetLockBtn(false) also re-runs SetItemCount.
        DelegationWorker.CreateReservedJob(delayTime, () =>
        {
            Animation itemAnim = gameObject.GetComponent<Animation>();
            if (null != itemAnim)
            {
                itemAnim.Play();
            }
            DelegationWorker.CreateReservedJob(0.3f, () =>
            {
                SetLockBtn(false);
                SetSelectBtn();
            });
        });
    }

    public void LockItem(int unlockLevel)
    {
        // For example, unlockLevel 15 shows "LV.15" before the slot is locked.
        lockUntil.text = string.Format("LV.{0}", unlockLevel);
        SetLockBtn(true);
    }
}
