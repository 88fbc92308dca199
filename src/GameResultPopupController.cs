/*
 * Base class for stage result popups. It holds the popup type, the retry and lobby callbacks, the
 * stage level, and the needsToGoLobby flag, which decides how closing ends. OnClosePopup either
 * loads the lobby and then closes, or closes directly. OnRetryBtn clears the flag first, so a
 * retry closes the popup without loading the lobby.
 */
using UnityEngine;
using static Momo.ConstantValues;
using System;
using Momo;
using Momo.UidData;
using static Momo.Achievement;
using DorroRa;
using HSPAccountData;
using HSPStageData;
using DorroRa.Scene;
using UserStatus = eUserStatus;

public class GameResultPopupController : PopupController
{
    protected enum ePopupType
    {
        ePopupType_Normal,

        ePopupType_Story,

        ePopupType_Bonus,
    }

    /// <summary>
    /// Set by subclasses while result animations play.
    /// </summary>
    public bool IsLookingResultAnimation = false;

    #region Member
    protected ePopupType popupType;
    protected Action OnRetryButton;
    protected Action OnGoLobby;

    protected int stageLevel = -1;
    /// <summary>
    /// Read in OnClosePopup: true loads the lobby before closing.
    /// </summary>
    protected bool needsToGoLobby = true;
    #endregion

    #region unity methods
    public override void _Start()
    {
        base._Start();
    }
    #endregion

    #region Override

    /// <summary>
    /// Blocked in test status. Bonus popups re-arm the auto start for the selected chapter and
    /// stage before anything else.
    /// </summary>
    public override void OnClosePopup()
    {
        if(UserStatus.TEST == Singleton<UserManager>.Instance.UserStatus)
        {
            Logger.LogWarning("[StageNetwork/OnRetryBtn]Not Available On Test Mode");
            return;
        }

        Action task = delegate
        {
            if (popupType == ePopupType.ePopupType_Bonus)
            {
                if (null != SceneController.Common)
                {
                    var chapterNo = SceneController.Common.SelectChapter;
                    var stageNo = SceneController.Common.SelectedStageNo;

                    SceneController.Common.SetAutoStart(chapterNo, stageNo, true);
                }
            }

            if (needsToGoLobby)
            {
                if (null != OnGoLobby)
                    OnGoLobby();

                // The base close runs only in the lobby-load callback, so the popup stays open
                // until the lobby has loaded.
                Singleton<SceneController>.Instance.LoadLobbyFromIngame(() =>
                {
                    base.OnClosePopup();
                });
            }
            else
            {
                base.OnClosePopup();
            }
        };

        task();
    }
    #endregion

    #region public method
    public void OnRetryBtn()
    {
        if (UserStatus.TEST == Singleton<UserManager>.Instance.UserStatus)
        {
            Logger.LogWarning("[StageNetwork/OnRetryBtn]Not Available On Test Mode");
            return;
        }

        if (UserStatus.TEST == Singleton<UserManager>.Instance.UserStatus)
        {
            Logger.LogWarning("[StageNetwork/OnRetryBtn]Not Available On Test Mode");
            return;
        }

        // Must be cleared before OnClosePopup below, or the close would load the lobby instead of
        // staying for the retry.
        needsToGoLobby = false;

        if (null != OnRetryButton)
            OnRetryButton();

        // 재도전 스테이지 카운트 도전과제
        Singleton<HSPController>.Instance.ProgressAchievement(ID.RetryFailedStage, 1f);

        OnClosePopup();
    }
    #endregion
}
