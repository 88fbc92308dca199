/*
 * Extends the postcard popup with paged text typed out by a typewriter effect. After Bind copies
 * the postcard's texts, OnAnimationFinished shows the first page. Each later touch either
 * completes the page being typed or loads the next page and restarts typing. A touch after the
 * last page makes OnFinishedTypewriter hide the next button, show the OK button's parent and set
 * isLast so input stops.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using Momo;
using static DorroRa.Config.Game;

public class PostcardTextTypePopupController : PostcardPopupController
{
    [SerializeField]
    private UILabel lbDesc;
    [SerializeField]
    private TypewriterEffect typewriter;
    [SerializeField]
    private GameObject nextButton;

    private int maxTextCount = 0;
    private int currentTextIndex = 0;
    private List<string> texts = new List<string>();

    /// <summary>
    /// Set by OnTouch so that OnFinishedTypewriter acts only on typing the user pushed forward, not
    /// on typing that ends by itself.
    /// </summary>
    private bool isTouchedNext = false;

    public override void _Start()
    {
        base._Start();
    }

    public override void Bind(PostcardTable.Postcard postcard, Action onClosed)
    {
        base.Bind(postcard, onClosed);

        // A handler is added on each Bind, and OnClosePopup clears the list.
        typewriter.onFinished.Add(new EventDelegate(OnFinishedTypewriter));

        isTouchedNext = false;
        texts.Clear();
        // The postcard's own list is copied rather than referenced. It is cleared before
        // reassignment, which clears only the previous copy.
        texts = new List<string>(postcard.texts);


        if (lbDesc.gameObject.activeSelf)
            lbDesc.gameObject.SetActive(false);

        maxTextCount = texts.Count;
        currentTextIndex = 0;
    }

    public override void OnAnimationFinished()
    {
        lbDesc.text = texts[currentTextIndex].Get();
        lbDesc.gameObject.SetActive(true);
        // Page 0 is placed here directly, so the index moves to the next page.
        currentTextIndex = 1;
    }

    private void OnFinishedTypewriter()
    {
        if (!isTouchedNext)
            return;

        isTouchedNext = false;

        if (currentTextIndex >= maxTextCount)
        {
            isLast = true;
            nextButton.gameObject.SetActive(false);
            okButton.transform.parent.gameObject.SetActive(true);
        }
    }

    protected override void OnTouch()
    {
        isTouchedNext = true;

        if (typewriter.isActive)
        {
            typewriter.Finish();
        }
        else
        {
            // With three pages, the touch that follows page 2 finds index 3 equal to maxTextCount
            // and finishes the popup instead of loading.
            if (currentTextIndex >= maxTextCount)
            {
                OnFinishedTypewriter();
                return;
            }

            lbDesc.text = texts[currentTextIndex].Get();
            currentTextIndex++;

            typewriter.ResetToBeginning(false);
        }
    }

    public override void OnClosePopup()
    {
        lbDesc.gameObject.SetActive(false);
        maxTextCount = 0;
        currentTextIndex = 0;
        typewriter.onFinished.Clear();

        base.OnClosePopup();
    }
}
