/*
 * Plays a story cutscene in a popup as a list of cut animations, which advance on screen touches
 * or on their own. The static OpenStoryCutscene chains several stories through a static index and
 * opens the next story from each popup's close callback. Within one popup, SetStoryPopup resets
 * the state and OnOpenAnimationFinished starts cut 0. From there reservedTouchAnimationIndex
 * steers OnTouch, PlayCutScene and PlayAllCuts through the remaining cuts, the end text and the
 * close, while isBlockTouch ignores touches until each stage is ready.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DorroRa;
using UnityEngine;

public class StoryPopupController : PopupController
{
    public bool isBlockTouch { get; set; } = true;
    public bool CloseEnabled { get; set; } = true;
    public bool IsLookingStory;

    public List<Animation> TouchAnimations;

    private System.Action blinkCanceller;
    public bool IsIntro;

    [SerializeField]
    private UITexture touch;

    [SerializeField]
    private UILabel zoneNoLabel;

    [SerializeField]
    private UILabel toonNameLabel;

    [SerializeField]
    private GameObject endTextObj;

    [SerializeField]
    private UILabel endText;

    [SerializeField]
    private GameObject frameObject;

    [SerializeField]
    private Animation contentAnimation;

    /// <summary>
    /// Shared by every instance. It holds the position in the id list of the running sequence and
    /// goes back to 0 when the sequence ends, so only one sequence can be tracked at a time.
    /// </summary>
    private static int currIdx = 0;

    public bool isFinishedShowAll = false;

    private bool alreadyOpenStory = false;

    private Action onClosedEvent;

    private bool isLastStory;

    private int currZoneNo;
    private int currStoryId;

    /// <summary>
    /// Index of the next cut a touch will play, starting at 1 because OnOpenAnimationFinished plays
    /// cut 0. A value equal to the cut count means the end text comes next; a higher value means
    /// the next touch closes the popup.
    /// </summary>
    private int reservedTouchAnimationIndex = 1;

    /// <summary>
    /// ids must hold at least one entry, because ids[currIdx] is read before any check. With ids
    /// {5, 7}, story 5 opens with isLast false; its close raises currIdx to 1 and opens story 7
    /// with isLast true; that close resets currIdx to 0 and calls onClose.
    /// </summary>
    public static void OpenStoryCutscene(int zoneNo, List<int> ids, bool skipTouchWaiting, Action onClose = null)
    {
        CreatePopup(zoneNo, ids[currIdx], currIdx == ids.Count - 1, skipTouchWaiting, () =>
        {
            currIdx++;
        
            if (currIdx < ids.Count)
            {
                OpenStoryCutscene(zoneNo, ids, skipTouchWaiting, onClose);
                return;
            }
        
            currIdx = 0;
            onClose?.Invoke();
        });
    }

    private static void CreatePopup(int zoneNo, int storyId, bool isLast, bool skipTouchWaiting, Action onClosed)
    {
        // A non-positive id, or a popup that fails to open, still calls onClosed at once, so a
        // chain started by OpenStoryCutscene moves on instead of stalling.
        if (0 < storyId)
        {
            var url = Name.StoryPrefabName(storyId);
            
            var openedPopup = PopupManager.Instance.OpenPopup<StoryPopupController>(url, (popup) =>
            {
                popup.isBlockTouch = true;
                popup.isFinishedShowAll = false;
                popup.SetStoryPopup(zoneNo, storyId, isLast, skipTouchWaiting, onClosed);
            }, path:Momo.ConstantValues.Path.StoryToonPath);

            if (openedPopup == null)
            {
                onClosed();
            }
        }
        else
        {
            onClosed?.Invoke();
        }
    }

    /// <summary>
    /// The close callback runs after the blink has stopped, so a chained sequence opens its next
    /// story from inside this close.
    /// </summary>
    protected override void OnClose()
    {
        if(this.blinkCanceller != null)
        {
            blinkCanceller();
            this.blinkCanceller = null;
        }
        this.onClosedEvent?.Invoke();
        base.OnClose();
    }

    public void SetStoryPopup(int zoneNo, int storyId, bool isLast = true, bool skipTouchWaiting = false, Action onClosed = null)
    {
        if (null != frameObject)
        {
            frameObject.SetActive(true);
        }
        this.currZoneNo = zoneNo;
        this.currStoryId = storyId;
        this.onClosedEvent = onClosed;
        this.isLastStory = isLast;
        
        IsLookingStory = true;
        AudioController.Play(AudioNames.Popup.StoryCut_Open);

        if (null != zoneNoLabel)
        {
            zoneNoLabel.text = zoneNo.ToString();
        }

        if (null != toonNameLabel)
        {
            toonNameLabel.text = Momo.Localization.Get($"story_zone_{zoneNo:D3}");
        }

        reservedTouchAnimationIndex = 1;

        // 연출컷 초기화
        for (int i = 0; i < TouchAnimations.Count; i++)
        {
            TouchAnimations[i].gameObject.SetActive(false);
        }

        if (1 == reservedTouchAnimationIndex)
        {
            if (null != endTextObj)
            {
                endTextObj.SetActive(false);
            }
            BlinkTouchIcon();
        }

        // 스킵 가능하다면 연출만 보여줌
        if (skipTouchWaiting)
        {
            // When skipping, IsLookingStory stays true until PlayAllCuts has played every cut.
            // Otherwise it is cleared at once.
            PlayAllCuts();
        }
        else
        {
            IsLookingStory = false;
        }
    }

    protected override void OnOpenAnimationFinished(string stateName)
    {
        base.OnOpenAnimationFinished(stateName);
        // Adds up the clip lengths of the open state's templates that are not flagged
        // _isClipLength, taking the first animation of each. With clips of 0.3 s and 0.5 s, cut 0
        // starts 0.8 s later.
        float openAinmationTime = 0f;

        var state = GetState(stateName);
        if (state != null)
        {
            for (int i = 0; i < state.TemplateCount; i++)
            {
                var template = state.GetTemplate(i);
                if (template._isClipLength)
                {
                    continue;
                }

                if (template._animationList != null && template._animationList.Length > 0)
                {
                    var ani = template._animationList[0];
                    if (null != ani)
                    {
                        var aniClip = template._animationList[0].GetClip(template.clipName);
                        if (null != aniClip)
                        {
                            openAinmationTime += aniClip.length;
                        }
                    }
                }
            }
        }

        if (TouchAnimations.Count > 0)
        {
            StartCoroutine(PlayCutScene(0, openAinmationTime));
        }
        else
        {
            // With no cuts, nothing else would release the touch block, so it is released here.
            this.isBlockTouch = false;
        }
    }

    public void SetStoryPopupInToonView()
    {
        AudioController.Play(AudioNames.Popup.StoryCut_Open);
        frameObject.SetActive(false);

        var alphaController = this.gameObject.GetComponent<AnimatedAlpha>();
        // Alpha is forced to 1 on AnimatedAlpha when it exists and is below 1. The Panel alpha is
        // raised only otherwise.
        if(alphaController != null && alphaController.alpha < 1f)
        {
            alphaController.alpha = 1f;
        }
        else if(this.Panel.alpha < 1f)
        {
            this.Panel.alpha = 1f;
        }

        contentAnimation.gameObject.SetActive(true);
        contentAnimation.Play("Anim_Story_Diary_Cut_Open");

        HideTouchIcon();
        IsLookingStory = false;
        alreadyOpenStory = true;
    }

    private void PlayAllCuts()
    {
        if (reservedTouchAnimationIndex >= TouchAnimations.Count)
        {
            // 이미 다 본 스토리 입니다.
            this.OnClosePopup();
            return;
        }
        HideTouchIcon();

        // stopper is declared before it is assigned so the periodic job can cancel itself from its
        // own body.
        System.Action stopper = null;
        // Every 0.125 s the next cut is shown and played. With 4 cuts and index 1, cuts 1, 2 and 3
        // play; cut 3 also shows the end text without blocking touches; the next tick finds index
        // 4 and stops the job.
        stopper = DelegationWorker.CreateJobOnPeriod(0.125f, float.MaxValue, () =>
        {
            if (reservedTouchAnimationIndex >= TouchAnimations.Count)
            {
                IsLookingStory = false;
                stopper();
                return;
            }
            if (TouchAnimations.Count - 1 == reservedTouchAnimationIndex) // 마지막 연출일 때
            {
                StartCoroutine(ShowCloseButton(false));
            }

            AudioController.Play(AudioNames.Popup.StoryCut_Open);
            this.TouchAnimations[reservedTouchAnimationIndex].gameObject.SetActive(true);
            this.TouchAnimations[reservedTouchAnimationIndex].Play();
            reservedTouchAnimationIndex++;
        });
    }

    void OnTouch()
    {
        if(isBlockTouch)
        {
            return;
        }

        // This is the close stage: the end text has already been passed, or, for intro stories,
        // the last cut has been reached, which skips the end text. The popup does not close while
        // CloseEnabled is false or an out-game tutorial is running.
        if ((IsIntro && reservedTouchAnimationIndex == TouchAnimations.Count) || reservedTouchAnimationIndex > TouchAnimations.Count)
        {
            if (CloseEnabled && !OutGameTutorialController.IsProcessing)
            {                
                OnClosePopup();
            }
            return;
        }

        if (1 == reservedTouchAnimationIndex)
        {
            HideTouchIcon();
        }

        if(reservedTouchAnimationIndex < TouchAnimations.Count)
        {
            AudioController.Play(AudioNames.Popup.StoryCut_Open);
            StartCoroutine(PlayCutScene(reservedTouchAnimationIndex));
            reservedTouchAnimationIndex++;
        }
        else if(TouchAnimations.Count == reservedTouchAnimationIndex)
        {
            // With 3 cuts, touches move the index 1→2→3 while playing cuts 1 and 2. Here it moves
            // 3→4 and shows the end text, and the next touch closes the popup.
            reservedTouchAnimationIndex++;
            StartCoroutine(ShowCloseButton(true));
        }
    }

    IEnumerator PlayCutScene(int index, float delay = 0f)
    {
        yield return new WaitForSeconds(delay);

        isBlockTouch = false;

        Animation ani = TouchAnimations[index];
        ani.gameObject.SetActive(true);
        AnimationClip clip = ani.clip;

        if (null != clip)
        {
            ani.Play();
            yield return new WaitForSeconds(clip.length);

            if(index == TouchAnimations.Count - 1)
            {
                isFinishedShowAll = true;
            }

            // The next cut starts on its own only if no touch has moved the index since this cut
            // began, so cuts chain after each clip. For intros the chain stops after the last cut;
            // otherwise it continues into the end text. A cut with no clip neither waits nor
            // advances by itself.
            if (index + 1 == reservedTouchAnimationIndex)
            {
                if((IsIntro && index + 1 < TouchAnimations.Count) || (!IsIntro && index < TouchAnimations.Count))
                {
                    OnTouch();
                }
            }
        }
    }

    void BlinkTouchIcon()
    {
        if (null == touch)
        {
            return;
        }

        // The returned canceller is kept so HideTouchIcon or OnClose can stop the scaling.
        this.blinkCanceller = NGUIExtension.Scale(touch.gameObject, 0.5f, 1f, 1.05f);
    }

    void HideTouchIcon()
    {
        if (null == touch)
        {
            return;
        }

        if(this.blinkCanceller != null)
        {
            blinkCanceller();
            this.blinkCanceller = null;
        }

        touch.SetAlpha(0);
    }


    IEnumerator ShowCloseButton(bool isCheckFinished)
    {
        if (null != endText)
        {
            if (ZoneDataHelper.IsLastStory(currZoneNo, currStoryId))
            {
                endText.text = Momo.Localization.Get("story_end");
            }
            else
            {
                endText.text = Momo.Localization.Get("story_tobecontinue");
            }

            if (null != endTextObj)
            {
                endTextObj.SetActive(true);
                Animation endAni = endTextObj.GetComponent<Animation>();

                if (null != endAni && null != endAni.clip)
                {
                    endAni.Play();
                    // Only the touch-triggered path waits here. Touches stay blocked for the end
                    // clip's length and then until the last cut's clip has finished, so the
                    // closing touch cannot come too early. Without endText or an end clip, nothing
                    // is blocked.
                    if (isCheckFinished)
                    {
                        isBlockTouch = true; // 다 표시해주기 전까지는 화면 터치 막음
                        yield return new WaitForSeconds(endAni.clip.length);
                        while (isFinishedShowAll == false)
                        {
                            yield return null;
                        }
                        isBlockTouch = false;
                    }
                }
            }
        }
    }

    private void Update()
    {
        if (alreadyOpenStory)
            return;

        if(Input.GetMouseButtonDown(0))
        {
            OnTouch();
        }
    }
}
