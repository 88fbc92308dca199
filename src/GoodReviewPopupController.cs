/*
 * Review prompt with three choices; each handler logs its choice, runs the matching callback if
 * one is set, and then closes the popup.
 */
using System;
using UnityEngine;

public class GoodReviewPopupController : PopupController
{
    public Action OnGoodAction;
    public Action OnBadAction;
    public Action OnNextAction;

    /// <summary>
    /// The callback runs before the popup closes.
    /// </summary>
    public void OnGood()
    {
        Logger.Log("[GoodReviewPopupController]OnGood");
        if (OnGoodAction != null)
            OnGoodAction();

        OnClosePopup();
    }

    public void OnBad()
    {
        Logger.Log("[GoodReviewPopupController]OnBad");
        if (OnBadAction != null)
            OnBadAction();

        OnClosePopup();
    }

    public void OnNext()
    {
        Logger.Log("[GoodReviewPopupController]OnNext");
        if (OnNextAction != null)
            OnNextAction();

        OnClosePopup();
    }
}
