/*
 * Book-style diary popup with two pages, a star map and a story comic, switched by tab toggles.
 * The first page shown after opening appears at once. Later tab changes block touch, run the
 * AutoFlip page turn and animate both views. The book's OnFlip event then releases touch and hides
 * the page left behind. Closing resets the first-open state and closes the base popup when the
 * scene transition calls back.
 */
using DorroRa.Service.Contents.Diary;
using DorroRa.UI.Diary;
using UnityEngine;

public class DiaryPopupController : PopupController
{
    public enum ePageType
    {
        None,
        Star,
        Toon
    }
    
    [SerializeField] MPUIButton closeButton;
    
    [Header("별자리(Star)")]
    [SerializeField] MPUIButton starPageButton;
    [SerializeField] DiaryStarViewController starViewController;

    [Header("스토리(Toon)")]
    [SerializeField] MPUIButton toonPageButton;
    [SerializeField] Transform toonViewControllerRoot;
    [SerializeField] DiaryToonViewController toonViewControllerPrefab;
    DiaryToonViewController toonViewControllerInst;

    [Header("연출")] [SerializeField] AutoFlip autoFlip;
    
    int selectedChapterId;
    ePageType currentPageType = ePageType.None;
    bool isFirstOpen = true;

    /// <summary>
    /// Built under toonViewControllerRoot on first use and cached. HideController and OnClosePopup
    /// also read it, so the story view is created even if only the star page was opened.
    /// </summary>
    public DiaryToonViewController toonViewController
    {
        get
        {
            if (toonViewControllerInst == null)
            {
                toonViewControllerInst = Instantiate(toonViewControllerPrefab, toonViewControllerRoot);
                toonViewControllerInst.transform.localPosition = Vector3.zero;
                toonViewControllerInst.Initialize();
            }

            return toonViewControllerInst;
        }
    }

    public DiaryStarViewController StarViewController => starViewController;
    
    public override void _Start()
    {
        closeButton.Initialized(OnClosePopup);
        starPageButton.Initialized(() => OnClickTabButton(ePageType.Star));
        toonPageButton.Initialized(() => OnClickTabButton(ePageType.Toon));

        // OnFlip marks the end of each animated page turn, and HideController releases the touch
        // block taken when the turn started.
        autoFlip.ControledBook.OnFlip.AddListener(HideController);
    }

    /// <summary>
    /// chapterId reaches only the star view's SetData. The toggle is set first so the highlighted
    /// tab matches the page being opened.
    /// </summary>
    public void Bind(ePageType pageType, int chapterId = -1)
    {
        selectedChapterId = chapterId;

        // 탭 스위칭
        if (pageType == ePageType.Toon)
            toonPageButton.GetComponent<UIToggle>().value = true;
        else
            starPageButton.GetComponent<UIToggle>().value = true;
        
        OnClickTabButton(pageType);
    }

    void OnClickTabButton(ePageType pageType)
    {
        // A click on the tab that is already shown does nothing.
        if (pageType == currentPageType)
            return;

        // While a page is still turning, the click is refused and the toggle is pushed back to the
        // current tab, since the toggle has already changed.
        if (autoFlip.IsFlipping)
        {
            // 토글 스위칭
            if (currentPageType == ePageType.Toon)
                toonPageButton.GetComponent<UIToggle>().value = true;
            else
                starPageButton.GetComponent<UIToggle>().value = true;
            return;
        }

        currentPageType = pageType;
        
        switch (pageType)
        {
            case ePageType.Toon:
            {
                // Right after opening there is no page to flip from, so the views are shown and
                // hidden directly.
                if (isFirstOpen)
                {
                    toonViewController.Show();
                    starViewController.Hide();
                    isFirstOpen = false;
                }
                else
                {
                    // This key must match the one released in HideController, or touch stays
                    // blocked.
                    Singleton<TouchController>.Instance.BlockedTouch("DiaryFlipPage");

                    autoFlip.onUpdate = toonViewController.UpdateFlipAnimation;
                    // The story page turns right and the star page turns left. onUpdate passes
                    // each frame to the incoming view.
                    autoFlip.FlipRightPage();
                    toonViewController.Show();
                    toonViewController.OnStartFlipAnimation(true, autoFlip.AnimationFramesCount);
                    starViewController.OnStartFlipAnimation(false, autoFlip.AnimationFramesCount);
                }
                
                break;
            }
            case ePageType.Star:
            {
                if (isFirstOpen)
                {
                    starViewController.Show();
                    starViewController.SetData(selectedChapterId);
                    toonViewController.Hide();
                    isFirstOpen = false;
                }
                else
                {
                    Singleton<TouchController>.Instance.BlockedTouch("DiaryFlipPage");
                    
                    autoFlip.onUpdate = starViewController.UpdateFlipAnimation;
                    autoFlip.FlipLeftPage();
                    starViewController.Show();
                    toonViewController.OnStartFlipAnimation(false, autoFlip.AnimationFramesCount);
                    starViewController.OnStartFlipAnimation(true, autoFlip.AnimationFramesCount);
                    starViewController.SetData(selectedChapterId);
                }
                break;
            }
        }
    }
    
    void HideController()
    {
        Singleton<TouchController>.Instance.ReleasedTouch("DiaryFlipPage");
        
        switch (currentPageType)
        {
            case ePageType.Toon:
                starViewController.Hide();
                break;
            case ePageType.Star:
                toonViewController.Hide();
                break;
        }
        
        starViewController.OnFinishedFlipAnimation();
        toonViewController.OnFinishedFlipAnimation();
    }
    
    public override void OnClosePopup()
    {
        // Resetting these makes the next Bind show its page without a flip.
        isFirstOpen = true;
        currentPageType = ePageType.None;
        
        autoFlip.ControledBook.InitObjectToStart();

        starViewController.OnClose();
        toonViewController.OnClose();

        AudioController.Play(AudioNames.Lobby.XButton_SceneSwitch);

        // The transition callback closes the base popup. A job reserved for 1.1 s later invokes
        // finisher, if the transition returned one.
        var finisher = DorroRa.Scene.SceneController.Common.TransitionScene(1, () => base.OnClosePopup());
        
        DelegationWorker.CreateReservedJob(1.1f, () =>
        {
            finisher?.Invoke(null);
        });
    }

    public void OnBackButton()
    {
        // On the star page, the popup stays open when NeedPlayModeClosed returns true.
        if (currentPageType == ePageType.Star)
        {
            // 만약 플레이모드 상황에서는 일기화면으로 처음으로
            if (starViewController.NeedPlayModeClosed())
                return;
        }

        OnClosePopup();
    }
}
