/*
 * Base behaviour for popups. It stacks the depth and sorting order of a root UIPanel and its child
 * panels, and plays a configurable sequence of "open" animation templates in coroutines when the
 * popup opens. It tears the popup down again through Reset when it closes. Open sets the toggle
 * flag, activates the object and starts a coroutine that waits until Start has run, then plays the
 * templates and finally calls the open action. OnClosePopup runs OnCloseAnim, pops PopupManager
 * unless in temporary close, calls the closed action, and Close then calls Reset, which hides the
 * object and delivers the result callback. Static helpers show a Facebook login, invite or heart
 * popup at most once per day, tracked in PlayerPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DorroRa;
using UnityEngine;

public class PopupController : MonoBehaviour
{
    public bool showGold;
    public bool showHeart;
    public bool showRuby;

    [SerializeField]
    bool isInputBlocker = true;
    /// <summary>
    /// True from Open until Reset; Open ignores repeat calls while it is set, and Close and
    /// OnClosePopup do nothing while it is clear.
    /// </summary>
    bool toggle = false;
    protected Action closedAction;
    protected Action openAction;
    /// <summary>
    /// Set through SetCallback; Reset invokes it once with result and then clears it.
    /// </summary>
    protected Action<int> callback;
    /// <summary>
    /// Only read here, when Reset hands it to callback; it is protected so derived popups can set
    /// it before closing.
    /// </summary>
    protected int result;
    /// <summary>
    /// Blocks re-entry into OnClosePopup while the close animation runs; only Reset clears it.
    /// </summary>
    bool hideActioning = false;

    /// <summary>
    /// Child panels stacked above Panel. When left empty, FillNullReferences fills it with
    /// GetComponentsInChildren, which in Unity also returns a UIPanel on this object itself.
    /// </summary>
    [SerializeField]
    protected UIPanel[] panels;
    [HideInInspector]
    public UIPanel Panel { get; set; }

    [SerializeField]
    FacebookRankingUI facebookRankingUI;

    [SerializeField]
    bool temporaryCloseMode;

    /// <summary>
    /// When set, OnClosePopup skips PopupManager.PopPopup and OnClose but still runs the closed
    /// action and Reset.
    /// </summary>
    protected bool isTemporaryClose = false;

    /// <summary>
    /// Optional; looked up by FillNullReferences, and its Setting() runs on every Open.
    /// </summary>
    OrientationHandler orientationHandler;

    [SerializeField]
    bool isFullScreen;

    [SerializeField]
    private bool needTouchHandler;

    [SerializeField]
    private TutorialCutoutUIInfo tutorialCutoutInfo;

    /// <summary>
    /// Raised by the Depth setter with the depth of the first child panel slot.
    /// </summary>
    public event Action<int> onDepthChanged;

    public int Depth
    {
        get { return Panel.depth; }
        // Example: value 10 with three entries in panels gives root 10 and children 11, 12 and 13,
        // and onDepthChanged receives 11.
        set
        {
            int standardDepth = value;
            Panel.depth = standardDepth;

            if (panels != null && panels.Length > 0)
            {
                for (int i = 0; i < panels.Length; i++)
                {
                    panels[i].depth = standardDepth + (i + 1);
                }
            }

            if (this.onDepthChanged == null) return;
            this.onDepthChanged(standardDepth + 1);
        }
    }

    /// <summary>
    /// 0일 경우 적용안됨
    /// </summary>
    public int SortingOrder
    {
        get { return Panel.sortingOrder; }
        set
        {
            int standardSortingOrder = value;

            // Zero turns off useSortingOrder on the root and every child and leaves their stored
            // orders untouched. Example: 5 with two child panels gives 5, 6 and 7.
            if (standardSortingOrder == 0)
            {
                Panel.useSortingOrder = false;
                if (panels != null)
                {
                    for (int i = 0; i < panels.Length; i++)
                    {
                        panels[i].useSortingOrder = false;
                    }
                }
            }
            else
            {
                Panel.useSortingOrder = true;
                Panel.sortingOrder = value;

                if (panels != null)
                {
                    for (int i = 0; i < panels.Length; i++)
                    {
                        panels[i].useSortingOrder = true;
                        panels[i].sortingOrder = standardSortingOrder + (i + 1);
                    }
                }
            }
        }
    }


    public bool TemporaryCloseMode
    {
        get { return temporaryCloseMode; }
    }

    /// <summary>
    /// Write-only; OnClosePopup reads the backing field when the close animation ends.
    /// </summary>
    public bool IsTemporaryClose
    {
        set { isTemporaryClose = value; }
    }

    public bool IsInputBlocker
    {
        get { return isInputBlocker; }
    }

    public bool IsFullScreen
    {
        get { return isFullScreen; }
    }

    public bool IsNeedTouchHandler
    {
        get { return needTouchHandler; }
    }

    public TutorialCutoutUIInfo TutorialCutoutInfo
    {
        get
        {
            return this.tutorialCutoutInfo;
        }
    }

    /// <summary>
    /// Hook that OnAnimationStart calls after each template whose prefab is non-null. isAllFinished
    /// is true only for the last index, so if the last template has no prefab, no call ever reports
    /// true.
    /// </summary>
    public virtual void AnimationFinished(string stateName, GameObject target, bool isAllFinished)
    {
    }

    /// <summary>
    /// Set in Start. The open coroutine spins on it so that animations never play before Start has
    /// run. Reset in Awake deactivates the object, so Start waits for the first Open.
    /// </summary>
    private bool isStart;
    /// <summary>
    /// Set by OnOpenAnimationFinished and cleared by Reset.
    /// </summary>
    private bool isFinishedOpenAnimation;

    public bool IsFinishedOpenAnimation
    {
        get { return this.isFinishedOpenAnimation; }
    }    

    /// <summary>
    /// Panel must be assigned first because the Depth and SortingOrder accessors use it. Reset then
    /// hides the popup before the subclass hook _Start runs.
    /// </summary>
    void Awake()
    {
        this.Panel = this.transform.GetComponent<UIPanel>();
        this.FillNullReferences();
        this.Reset();

        this._Start();
    }

    
    protected virtual void Start()
    {
        this.isStart = true;        
    }

    /// <summary>
    /// Subclass hook, called at the very end of Awake with the popup already inactive.
    /// </summary>
    public virtual void _Start()
    {
      
    }

    


    /// <summary>
    /// Named animation states; this class only looks up "open", in Reset and in Open.
    /// </summary>
    [SerializeField]
    private List<AnimationState> _stateList = new List<AnimationState>();

    /// <summary>
    /// Restores each prefab of the "open" state to its template's _isActive flag, except this
    /// object itself. It also turns off playAutomatically so the animations run only when
    /// OnAnimationStart plays them.
    /// </summary>
    protected void Reset(bool initialActiveState = false)
    {
        AnimationState state = this.GetState("open");
        
        if (state != null)
        {
            for (int i = 0; i < state.TemplateCount; ++i)
            {
                if (state.GetTemplate(i)._prefab != null)
                {
                    if (state.GetTemplate(i)._prefab != this.gameObject)
                    {
                        state.GetTemplate(i)._prefab.SetActive(state.GetTemplate(i)._isActive);
                    }
                    
                    for (int j = 0; j < state.GetTemplate(i)._animationList.Length; ++j)
                    {
                        state.GetTemplate(i)._animationList[j].playAutomatically = false;
                    }
                }
            }


            
        }
        // Popups are hidden by default; the opened and closed actions are dropped so they cannot
        // fire on a later open.
        this.gameObject.SetActive(initialActiveState);
        this.toggle = false;
        this.openAction = null;
        this.closedAction = null;

        // Fires before clearing, so each SetCallback is delivered at most once, on the next Reset.
        if (this.callback != null)
        {
            this.callback(this.result);
            this.callback = null;
        }

        this.hideActioning = false;
        this.isFinishedOpenAnimation = false;
    }

    /// <summary>
    /// Already-open popups ignore the call. The OnOpen hook runs before activation.
    /// </summary>
    public void Open(Action openAction = null, Action closeAction = null)
    {
        if (this.toggle)
        {
            return;
        }

        this.OnOpen();

        this.openAction = openAction;
        this.closedAction = closeAction;
        // Activation must come before StartCoroutine, because Unity refuses to start a coroutine
        // on an inactive GameObject.
        this.gameObject.SetActive(true);
        this.toggle = true;
        if (null != this.orientationHandler)
        {
            this.orientationHandler.Setting();
        }

        // The open action is stored in the field and also passed to the coroutine; only the
        // coroutine invokes it, after the animations finish.
        StartCoroutine(this.OnOpen("open", openAction));
    }

    public virtual void OnOpen()
    {
    }

    // 오픈되고 난 이후 호출되는 부분 

    protected IEnumerator OnOpen(string stateName, Action onOpened = null)
    {
        // Yields one frame at a time until Start has set isStart.
        while (!this.isStart)
        {
            yield return true;   
        }

        // Plays the state's templates in turn. When all are done, the caller's action runs before
        // OnOpenAnimationFinished.
        StartCoroutine(this.OnAnimationStart(stateName, () =>
        {
            if (onOpened != null)
            {
                onOpened();
            }

            this.OnOpenAnimationFinished(stateName);
        }));
    }

    /// <summary>
    /// Overrides should call the base method, or IsFinishedOpenAnimation stays false.
    /// </summary>
    protected virtual void OnOpenAnimationFinished(string stateName)
    {        
        this.isFinishedOpenAnimation = true;
    }

    /// <summary>
    /// Private; reached only from the end-of-animation callback in OnClosePopup.
    /// </summary>
    void Close()
    {
        if (!this.toggle)
        {
            return;
        }

        this.Reset();
    }

    protected virtual void OnClose()
    {
    }

    /// <summary>
    /// The default invokes endAnim at once. An override that never calls it leaves the popup open,
    /// with hideActioning stuck true.
    /// </summary>
    protected virtual IEnumerator OnCloseAnim(Action endAnim)
    {
        if (endAnim != null)
        {
            endAnim();
        }
        yield break;
    }

    // 강제로 BackButton 하듯이 내리는 함수
    public virtual void OnClosePopup()
    {
        // Ignored when the popup is not open or a close is already running.
        if (!this.toggle)
        {
            return;
        }
        if (this.hideActioning == true)
        {
            return;
        }
        hideActioning = true;

        // Order inside the callback: pop the manager and run OnClose (skipped in temporary close),
        // then the closed action, then Close, whose Reset delivers the result callback last.
        StartCoroutine(this.OnCloseAnim(() =>
        {
            if (false == this.isTemporaryClose)
            {
                PopupManager.Instance.PopPopup();
                this.OnClose();
            }

            if (null != this.closedAction)
            {
                this.closedAction();
            }
            this.Close();
        }));
    }

    /// <summary>
    /// Fills only what is missing, so panels assigned in the inspector are kept.
    /// </summary>
    protected void FillNullReferences()
    {
        if (this.panels == null || this.panels.Length == 0)
        {
            this.panels = this.GetComponentsInChildren<UIPanel>();
        }

        if (null == this.orientationHandler)
        {
            this.orientationHandler = this.GetComponent<OrientationHandler>();
        }
    }

    /// <summary>
    /// Replaces any earlier callback; only the latest one fires at Reset.
    /// </summary>
    public void SetCallback(Action<int> callback)
    {
        this.callback = callback;
    }

    public void HideRankingUI()
    {
        this.facebookRankingUI.gameObject.SetActive(false);
    }

    /// <summary>
    /// Does nothing unless logged into Facebook. A null or empty list still shows the ranking UI,
    /// with an empty friend array.
    /// </summary>
    public void ActivatedFacebookRankingUI(List<DorroRa.Data.StageScoreRanking> networkInfoList)
    {
        if (false == HSPController.Platform.IsLoggedIn(LoginType.Facebook))
        {
            return;
        }

        List<FacebookRankingUI.FriendScoreInfo> friendList = new List<FacebookRankingUI.FriendScoreInfo>();

        if (networkInfoList.IsNullOrEmpty() == true)
        {
            Logger.Log("[PopupController/ActivatedFacebookRankingUI]No Friends");
        }
        else
        {
            foreach (var friend in networkInfoList)
            {
                var newFriend = new FacebookRankingUI.FriendScoreInfo(friend);
                friendList.Add(newFriend);

                Logger.Log("[PopupController/ActivatedFacebookRankingUI]Name : " + newFriend.Name);
            }            
        }
        this.facebookRankingUI.gameObject.SetActive(true);
        this.facebookRankingUI.SetFacebookFriendsRanking(friendList.ToArray());
    }

    /// <summary>
    /// Runs only when not logged into Facebook and when the ranking UI exists and is already
    /// active, so it refreshes a ranking that is already shown.
    /// </summary>
    public void ActivateFakeRankingUI(int userScore, int goldGradeScore)
    {
        if (HSPController.Platform.IsLoggedIn(LoginType.Facebook))
        {
            return;
        }

        if (null == this.facebookRankingUI ||
            false == this.facebookRankingUI.gameObject.activeSelf)
        {
            return;
        }

        this.facebookRankingUI.gameObject.SetActive(true);

        if (UserManager.IsAvailableUserData)
        {
            // The transport id is set only when user data is available and the conversion returns
            // non-null; otherwise the UI keeps its previous value.
            DorroRa.Data.TransportInfo userTransportData = GameDataHelper.ToTransportInfo(Singleton<UserManager>.Instance.GetMountTransportData());
            if (userTransportData != null)
            {
                this.facebookRankingUI.UserTransportID = userTransportData.itemId;
            }
        }

        this.facebookRankingUI.SetFakeRanking(userScore, goldGradeScore);
    }

    public void LockToFacebookInviteButton()
    {
        this.facebookRankingUI.LockToInviteButton();
    }

    /// <summary>
    /// One step of an animation state: a target object, its Animation components, an optional sound
    /// and how long to wait before the next step.
    /// </summary>
    [Serializable]
    public class AnimationTemplate
    {
        public GameObject _prefab;

        public string clipName = string.Empty;

        public Animation[] _animationList;
        public string audioName = string.Empty;
        public bool _isActive;
        public bool _isClipLength;
        public float _delay;
        public bool _inChildren;

        /// <summary>
        /// Clip length of the indexed animation when _isClipLength is set; otherwise the fixed
        /// _delay.
        /// </summary>
        public float DelaySeconds(int index)
        {
            if (this._isClipLength)
            {
                return this._animationList[index].clip.length;
            }
            else
            {
                return this._delay;
            }
        }

        /// <summary>
        /// Plays nothing when audioName is null or empty.
        /// </summary>
        public void PlayAudio()
        {
            if (this.audioName.IsNullOrEmpty() == false)
            {
                AudioController.Play(this.audioName);
            }
        }
    }

    [Serializable]
    public class AnimationState
    {
        [SerializeField]
        private string _stateName = string.Empty;
        [SerializeField]
        private List<AnimationTemplate> _templates = new List<AnimationTemplate>();
        public string stateName { get { return this._stateName; } set { this._stateName = value; } }
        public int TemplateCount { get { return this._templates.Count; } }
        public AnimationTemplate GetTemplate(int index) { return this._templates[index]; }
        public void RemoveTemplate(int index) { this._templates.RemoveAt(index); }
        /// <summary>
        /// Inserting at TemplateCount places the new template at the end of the list.
        /// </summary>
        public void AddTemplateAtHead()
        {
            this._templates.Insert(this.TemplateCount, new AnimationTemplate());
        }

        /// <summary>
        /// Moves a template one slot toward index 0; the first template stays where it is.
        /// </summary>
        public void UpperTemplate(int index)
        {
            if (index > 0)
            {
                this.SwapTemplate(index, index - 1);
            }
        }

        /// <summary>
        /// Moves a template one slot toward the end; the last template stays where it is.
        /// </summary>
        public void LowerTemplate(int index)
        {
            if (index < this.TemplateCount - 1)
            {
                this.SwapTemplate(index, index + 1);
            }
        }

        /// <summary>
        /// Builds a field-by-field copy of the template at index1, with its own Animation array,
        /// and places the copy at index2 and the original index2 object at index1. Example:
        /// swapping 2 and 1 leaves list[1] as the old list[2] and list[2] as a copy of the old
        /// list[1].
        /// </summary>
        private void SwapTemplate(int index1, int index2)
        {
            AnimationTemplate temp = new AnimationTemplate();

            temp._prefab = this._templates[index1]._prefab;
            if (this._templates[index1]._animationList != null)
            {
                temp._animationList = new Animation[this._templates[index1]._animationList.Length];
                for (int i = 0; i < this._templates[index1]._animationList.Length; ++i)
                {
                    temp._animationList[i] = this._templates[index1]._animationList[i];
                }
            }

            temp._delay = this._templates[index1]._delay;
            temp._inChildren = this._templates[index1]._inChildren;
            temp.clipName = this._templates[index1].clipName;
            temp._isActive = this._templates[index1]._isActive;
            temp._isClipLength = this._templates[index1]._isClipLength;
            temp.audioName = this._templates[index1].audioName;

            this._templates[index1] = this._templates[index2];
            this._templates[index2] = temp;
        }
    }
    
    /// <summary>
    /// Walks the templates in order and skips any with a null prefab. Each step activates its
    /// prefab and waits before the next, so the total open time is the sum of the waits. Example:
    /// delays of 0.2 and 0.3 seconds give 0.5 seconds.
    /// </summary>
    IEnumerator OnAnimationStart(string stateName, Action onFinished = null)
    {
        AnimationState animationState = this.GetState(stateName);

        if (animationState != null)
        {
            for (int i = 0; i < animationState.TemplateCount; ++i)
            {
                AnimationTemplate template = animationState.GetTemplate(i);

                if (null != template?._prefab)
                {
                    template._prefab.SetActive(true);

                    // The _inChildren branch plays every non-null Animation with its default clip,
                    // playing the sound and waiting once for each.
                    if (template._inChildren)
                    {
                        // With no animations, the step is a pure _delay pause.
                        if (template._animationList == null || template._animationList.Length == 0)
                        {
                            yield return new WaitForSeconds(template._delay);
                        }
                        else
                        {
                            for (int a = 0, maxA = template._animationList.Length; a < maxA; ++a)
                            {
                                Animation anim = template._animationList[a];
                                if (null != anim)
                                {
                                    template.PlayAudio();

                                    anim.Play();

                                    if (template._isClipLength == true)
                                    {
                                        yield return new WaitForSeconds(anim.clip.length);
                                    }
                                    else
                                    {
                                        yield return new WaitForSeconds(template._delay);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // The other branch plays only the first Animation, by clipName. When that
                        // clip is missing, it plays no sound and does not wait.
                        if (template._animationList == null || template._animationList.Length == 0)
                        {
                            yield return new WaitForSeconds(template._delay);
                        }
                        else
                        {
                            Animation anim = template._animationList[0];
                            if (null != anim)
                            {
                                AnimationClip clip = anim.GetClip(template.clipName);
                                if (null != clip)
                                {
                                    template.PlayAudio();

                                    // Makes the named clip the default, so anim.clip.length below
                                    // measures that clip.
                                    template._animationList[0].clip = clip;
                                    template._animationList[0].Play(template.clipName);

                                    if (template._isClipLength == true)
                                    {
                                        yield return new WaitForSeconds(anim.clip.length);
                                    }
                                    else
                                    {
                                        yield return new WaitForSeconds(template._delay);
                                    }
                                }
                            }
                        }
                    }

                    // True only when i is the last index.
                    bool isAllFinished = ((((animationState.TemplateCount - 1) == i) ? 1 : 0)) == 1 ? true : false;
                    this.AnimationFinished(stateName, animationState.GetTemplate(i)._prefab, isAllFinished);
                }
            }
        }

        // Also runs when the state is not found, so the popup finishes opening at once.
        if (onFinished != null)
        {
            onFinished();
        }
    }

    public int StateCount { get { return this._stateList.Count; } }
    public AnimationState GetState(int index) { return this._stateList[index]; }
    /// <summary>
    /// Linear search that returns the first state with a matching name, or null.
    /// </summary>
    public AnimationState GetState(string stateName)
    {
        for (int i = 0; i < this.StateCount; ++i)
        {
            if (stateName == this._stateList[i].stateName)
            {
                return this._stateList[i];
            }
        }

        return null;
    }

    public void RemoveState(int index)
    {
        this._stateList.RemoveAt(index);
    }

    /// <summary>
    /// Unlike AddTemplateAtHead, this inserts at index 0.
    /// </summary>
    public void AddStateAtHead(string stateName)
    {
        this._stateList.Insert(0, new AnimationState());
        this._stateList[0].stateName = stateName;
    }



    /// <summary>
    /// False when not logged in or while ObservableNetworkClient reports review state.
    /// </summary>
    protected static bool CheckConnection()
    {
        if (!HSPController.IsLoggedIn)
        {
            return false;
        }

        if (DorroRa.Network.ObservableNetworkClient.IsReviewState == true)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Opens the popup and records today's date when the key is missing or the stored day is
    /// earlier. yyyyMMdd compares as an integer in calendar order. It returns true only when it
    /// opened the popup.
    /// </summary>
    protected static bool SaveFBPopupPrefKey(PopupController.FBPopupType type, Action onCloseAction = null)
    {
        // Indexed by enum value, so arrFBPopupType must follow the FBPopupType order.
        string key = arrFBPopupType[(int)type];
        string currentTime = DateTime.Now.ToString("yyyyMMdd");

        if (PlayerPrefs.HasKey(key) == false)
        {
            OpenFBTypePopup(type, onCloseAction);
            PlayerPrefs.SetString(key, currentTime);

            return true;
        }

        try
        {
            // A stored value that fails to parse is logged and gives false. The key is not
            // rewritten in that case, so every later call fails the same way.
            int lastTime = int.Parse(PlayerPrefs.GetString(key));
            int currentTimeToInt = int.Parse(currentTime);

            if (currentTimeToInt > lastTime)
            {
                OpenFBTypePopup(type, onCloseAction);
                PlayerPrefs.SetString(key, currentTime);

                return true;
            }
        }
        catch (Exception e)
        {
            Logger.LogError("[PopupController/Exception]- " + e.ToString());
        }

        return false;
    }

    /// <summary>
    /// Invite and SendHeart share one controller and differ only in the state passed to Bind.
    /// </summary>
    private static void OpenFBTypePopup(PopupController.FBPopupType type, Action onCloseAction = null)
    {
        switch (type)
        {
            case FBPopupType.Login:
                PopupManager.Instance.OpenPopup<FacebookLoginPopupController>
                        ("FacebookLoginPopup", null, null, onCloseAction);
                break;

            case FBPopupType.Invite:
                PopupManager.Instance.OpenPopup<FBRequestPopupController>
                        ("FBRequestPopupController",
                        FBRequestPopup => FBRequestPopup.Bind(FBRequestPopupController.FBPopupState.REQUEST_FRIEND),
                        null, onCloseAction);
                break;

            case FBPopupType.SendHeart:
                PopupManager.Instance.OpenPopup<FBRequestPopupController>
                        ("FBRequestPopupController",
                        FBRequestPopup => FBRequestPopup.Bind(FBRequestPopupController.FBPopupState.SEND_HEART),
                        null, onCloseAction);
                break;
        }
    }

    /// <summary>
    /// PlayerPrefs keys in FBPopupType order: Login, Invite, SendHeart.
    /// </summary>
    private static string[] arrFBPopupType = new string[]
    {
        "LastTimeOfFacebookLoginPopup",
        "LastTimeOfFacebookInvitePopup",
        "LastTimeOfFacebookHeartPopup"
    };

    public enum FBPopupType
    {
        Login,
        Invite,
        SendHeart
    }
}
