/*
 * Runs the in-game scene's lifecycle and back-button handling. Initialization resets touch and
 * button state, links the scene to the network clients, and registers a one-shot OnGameReady
 * receiver that sets IsStarted. It then sends a funnel event for bonus or normal mode and requests
 * a data sync; release unlinks the same clients. Network loading screens turn stage input off and
 * note it in a flag, so the finish turns it back on only in that case. Escape and
 * application-pause handling wait for IsStarted, then cancel an item in use, run a popup-specific
 * close, or pause the game.
 */
using UnityEngine;
using System.Collections.Generic;
using UniRx;
using UnityEngine.Events;
using ClockStone;
using Opencoding.Console;
using DorroRa;
using DorroRa.Scene;
using DorroRa.UI;
using DorroRa.Network;
using DorroRa.Service;
using DorroRa.Service.Contents;

public class GameSceneHandler : SceneHandler
{
    [SerializeField]
    Stage stage;
    [SerializeField]
    Momo.InGameUIController inGameUI;
    /// <summary>
    /// Set only when a loading screen turned stage input off, so OnFinishNetworkLoading turns input
    /// back on only then and leaves input that was already off alone.
    /// </summary>
    bool enableStageInputOnNetworkFinish = false;
    /// <summary>
    /// Stays false until the OnGameReady notification arrives; escape and application-pause
    /// handling do nothing before then.
    /// </summary>
    bool IsStarted = false;

    /// <summary>
    /// Maps popup names to the escape action used once the stage is finished; two start popups
    /// share code 1, so both return to the lobby. A name absent here, or a null name, falls to
    /// closing the current popup.
    /// </summary>
    static Dictionary<string, int> s_typeCodes = new Dictionary<string, int>(8)
    {
        { "UIGameResultPopup_Success", 0 },
        { "GameStartPopupController", 1 },
        { "BonusGameStartPopupController", 1 },
        { "SystemPopupController", 2 },
        { "ContinuePopupController", 3 },
        { "ConfirmPopupController", 4 },
        { "UIStarBoxRewardPopupController", 5 },
        { "GameRewardPopupController", 6 },
    };

    public override bool InitializeSceneHandler()
    {
        // 시작 시점에 리셋.
        Singleton<TouchController>.Instance.Reset();
        MPUIButton.Reset();

        if (HSPController.IsLoggedIn)
        {
            // The same IsLoggedIn check guards the unlink in ReleaseSceneHandler, keeping link and
            // unlink paired.
            Singleton<HSPController>.Instance.LinkSceneHandler(this);
        }
        Singleton<ObservableNetworkClient>.Instance.LinkSceneHandler(this);
        IsStarted = false;
        Input.multiTouchEnabled = false;

        // canceller is declared before it is assigned so the lambda can capture it and unregister
        // itself after the first OnGameReady, making the receiver fire once.
        System.Action canceller = null;
        canceller = Momo.NotiCenter.Instance.RegisterReceiver(Momo.NotiCenter.eNotification.OnGameReady, (notiName, notiData) =>
        {
            IsStarted = true;
            canceller();
        });

        var common = SceneController.Common;
        // Bonus games send the selected chapter as ZoneNo and normal games send the selected stage
        // as StageNo; any other mode sends no funnel event.
        if (common.GameMode == GameMode.Bonus)
        {
            Singleton<ObservableNetworkClient>.Instance.SendFBAppEvent("Funnel BonusLevel Play_Ch", string.Format("StageEnter_{0}", stage.mapIndex), null,
                new AppEventParam[] { AppEventParam.New("ZoneNo", SceneController.Common.SelectChapter) });
        }
        else if (common.GameMode == GameMode.Normal)
        {
            Singleton<ObservableNetworkClient>.Instance.SendFBAppEvent("Funnel Level Enter_Lv", string.Format("StageEnter_{0}", stage.mapIndex), null,
                new AppEventParam[] { AppEventParam.New("StageNo", SceneController.Common.SelectedStageNo) });
        }
        MPServiceExtensions.Request<DataSync>(MPServiceFacade.Network, "SyncAll", new DataSync{ForceToServer = false});
        return base.InitializeSceneHandler();
    }

    public override void ReleaseSceneHandler()
    {

        // Base release runs first here, before the scene is unlinked by name from the network
        // clients.
        base.ReleaseSceneHandler();
        if (HSPController.IsLoggedIn)
        {
            Singleton<HSPController>.Instance.UnlinkSceneHandler(name);
        }
        Singleton<ObservableNetworkClient>.Instance.UnlinkSceneHandler(name);
    }

    public override void ActivateSceneHandler()
    {
        // The null check skips the top-panel change when SceneController.Common is not set.
        if (null != SceneController.Common)
        {
            SceneController.Common.SetActiveTopPanel(false, true, true, true);
        }
        base.ActivateSceneHandler();
    }

    public override void OnFinishNetworkLoading(bool forcedFinishLoading)
    {
        base.OnFinishNetworkLoading(forcedFinishLoading);
        if (this.enableStageInputOnNetworkFinish)
        {
            // Clearing the flag first means a later finish with no new loading screen leaves input
            // as it is.
            this.enableStageInputOnNetworkFinish = false;
            this.stage.inputEnabled = true;
        }
    }

    protected override void OnShowNetworkLoadingScreen(string message)
    {
        base.OnShowNetworkLoadingScreen(message);

        // If another loading screen shows while input is already off, the flag stays set from the
        // first one, so one finish still restores input.
        if(stage.inputEnabled)
        {
            this.enableStageInputOnNetworkFinish = true;
            this.stage.inputEnabled = false;
        }
    }

    protected override void OnEscapeFromScene()
    {
        if (!CheckedEscape())
        {
            return;
        }

        // Escape is ignored until the game reports ready.
        if (IsStarted == false)
        {
            return;
        }

        // While an item is in use, escape only cancels it and goes no further.
        if (this.stage.isUsingItem == true)
        {
            this.stage.CancelledUsingItem();
            return;
        }

        // The nested type is looked up by the name "Stage+ClearBonusShow"; while that passive
        // progress runs, escape is ignored.
        if (this.stage.IsProgressPassive(System.Type.GetType("Stage+ClearBonusShow")))
        {
            return;
        }

        // After the stage ends, escape acts on the open popup through s_typeCodes; with no popup
        // open it does nothing.
        if (stage.isFinished == true)
        {
            if (PopupManager.Instance.ActivatedPopup == true)
            {
                var popupName = PopupManager.Instance.CurrentPopupName;

                int tn;
                if (null != popupName && s_typeCodes.TryGetValue(popupName, out tn))
                {
                    // For example, "BonusGameStartPopupController" maps to 1 and leaves for the
                    // lobby, while the success result popup maps to 0 and ignores escape.
                    switch (tn)
                    {
                        case 0:
                            {
                                return;
                            }
                        case 1:
                            {
                                SceneController.Instance.LoadLobbyFromIngame();
                                break;
                            }
                        case 2:
                            {
                                var popup = PopupManager.Instance.GetCurrentPopup<SystemPopupController>();
                                if (null != popup)
                                {
                                    popup.OnXButton();
                                }
                                break;
                            }
                        case 3:
                            {
                                var popup = PopupManager.Instance.GetCurrentPopup<ContinuePopupController>();
                                if (null != popup)
                                {
                                    popup.OnCloseMainPopupButton();
                                }
                                break;
                            }
                        case 4:
                            {
                                var popup = PopupManager.Instance.GetCurrentPopup<ConfirmPopupController>();
                                if (null != popup)
                                {
                                    popup.OnCloseConfirmPopupButton();
                                }
                                break;
                            }
                        case 5:
                            {
                                var popup = PopupManager.Instance.GetCurrentPopup<UIRewardPopupController>();
                                if (null != popup)
                                {
                                    // While the reward popup is still opening, escape is ignored
                                    // so the close does not start part-way through.
                                    if(popup.IsOpening)
                                    { return; }
                                    popup.OnClosePopup();
                                }
                                break;
                            }
                        case 6:
                            {
                                var popup = PopupManager.Instance.GetCurrentPopup<GameRewardPopupController>();
                                if (null != popup)
                                {
                                    if(popup.IsOpening)
                                    { return; }
                                    popup.OnClosePopup();
                                }
                                break;
                            }
                        default:
                        {
                            break;
                        }
                    }
                }
                else
                {
                    PopupManager.Instance.CloseCurrentPopup();
                }
            }
        }
        else
        {
            // During play with no popup open, escape pauses the game.
            if (PopupManager.Instance.ActivatedPopup == false)
            {
                this.inGameUI.Pause();
            }
            else
            {
                var popupName = PopupManager.Instance.CurrentPopupName;
                if (null != popupName)
                {
                    switch (popupName)
                    {
                        // These two popups ignore escape entirely.
                        case "MissionInfoPopupController":
                        case "SkillEffectPopup":
                        {
                            return;
                        }
                        case "SystemPopupController":
                        {
                            // If the lookup returns null, the break leaves the switch without
                            // closing anything.
                            var popup = PopupManager.Instance.GetCurrentPopup<SystemPopupController>();
                            if (null != popup)
                            {
                                popup.OnXButton();
                                return;
                            }
                            break;
                        }
                        case "TutorialPopup":
                        {
                            var popup = PopupManager.Instance.GetCurrentPopup<TutorialPopup>();
                            if (null != popup)
                            {
                                // A busy tutorial ignores escape; a skipped one runs OnSkip;
                                // otherwise the pause popup opens over it.
                                if (popup.IsBusy)
                                {
                                    return;
                                }
                                else if (popup.IsSkiped == true)
                                {
                                    popup.OnSkip();
                                    break;
                                }
                                else
                                {
                                    this.inGameUI.OpenPausePopup();
                                    return;
                                }
                            }
                            else
                            {
                                break;
                            }
                        }
                        default:
                            PopupManager.Instance.CloseCurrentPopup();
                            break;
                    }
                }
                else
                {
                    PopupManager.Instance.CloseCurrentPopup();
                }
            }
        }

    }

    protected override void OnApplicationPause(bool pauseStatus)
    {
        // Base handling runs first, so it still happens before the game is ready or while a
        // tutorial is showing.
        base.OnApplicationPause(pauseStatus);

        if (IsStarted == false)
        {
            return;
        }

        if (TutorialPopup.Object != null && TutorialPopup.Object.isActiveAndEnabled == true)
        {
            return;
        }

        // Going to the background cancels and clears any item in use; coming back calls Pause on
        // the in-game UI instead of dropping straight back into play.
        if (pauseStatus == true)
        {

            if (this.stage.isUsingItem == true)
            {
                this.stage.CancelledUsingItem();
                this.stage.ClearSelectedItem();
            }
        }
        else
        {
            this.inGameUI.Pause();
        }
    }

}
