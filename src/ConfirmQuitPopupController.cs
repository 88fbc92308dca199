/*
 * Asks whether to keep playing or to quit the current stage. Bind stores the stage, picks the
 * message from the heart event state, and installs the play and quit actions, falling back to the
 * default ones when none are passed. _Start wires the buttons to read those actions only at press
 * time, so Bind may run before or after _Start. The default quit closes this popup and an open
 * pause popup, stops the tutorial in that case, and tells the stage the player gave up.
 */
using DorroRa.RateManager;
using DorroRa.Service.Log;
using DorroRa.TimeDeadline;
using UnityEngine;

public class ConfirmQuitPopupController : PopupController
{
    [SerializeField]
    private ConfirmPopupObjects confirmPopup;

    private Stage stage;
    private System.Action onPlayButtonClicked;
    private System.Action onQuitButtonClicked;

    #region Init / End

    public override void _Start()
    {
        // The field is read when the button is pressed, and a press before Bind does nothing
        // because of the null check.
        this.confirmPopup.PlayButton.Initialized(() =>
        {
            // Stay this game
            if(null == onPlayButtonClicked)
            {
                return;
            }
            onPlayButtonClicked();
        });

        this.confirmPopup.ExitButton.Initialized(() => 
        {
            // Quit this game
            if(null == onQuitButtonClicked)
            {
                return;
            }
            onQuitButtonClicked();
        });

        base._Start();
    }

    void OnDestroy()
    {
        this.confirmPopup.PlayButton.onPress.Clear();
        this.confirmPopup.ExitButton.onPress.Clear();
    }

    #endregion
    #region EventHandler

    /// <summary>
    /// Closes this popup, then the pause popup too if it is still open.
    /// </summary>
    private void onDefaultPlayAction()
    {
        // Stay this game
        OnClosePopup();

        if(null != PopupManager.Instance && PopupManager.Instance.IsOpenedPopup("InGamePausePopupController"))
        {
            PopupManager.Instance.CloseCurrentPopup();
        }
    }

    private void onDefaultQuitAction()
    {
        // Quit this game
        OnClosePopup();

        if (null != PopupManager.Instance && PopupManager.Instance.IsOpenedPopup("InGamePausePopupController"))
        {
            PopupManager.Instance.CloseCurrentPopup();

            // The tutorial is stopped only on the path where the pause popup was open.
            if (StageControl.instance.TutorialController != null)
            {
                StageControl.instance.TutorialController.Stop();
            }
            
        }
        // Runs in every case and uses the stage stored by Bind, so Bind must have been called
        // first.
        this.stage.NotifyGiveUp();
    } 

    #endregion
    #region Interface Func

    public void Bind(Stage stage, System.Action onPlay = null, System.Action onQuit = null)
    {
        this.stage = stage;
        var languageCode = string.Empty;
        var messageString = string.Empty;
        var isHeartEventState = Singleton<UserManager>.Instance.userData.IsHeartEventState;
        if (isHeartEventState)
        {
            languageCode = "popup_fail_des_3";
        }
        else
        {
            languageCode = "popup_gameexit_des_2";
        }
        
        // A key with no localized text is shown as the key itself.
        messageString = Momo.Localization.Get(languageCode);
        if (string.IsNullOrEmpty(messageString))
        {
            messageString = languageCode;
        }
        this.confirmPopup.DescLabel.text = messageString;
        {
            // An action passed as null is replaced by the matching default handler.
            this.onPlayButtonClicked = onPlay ?? onDefaultPlayAction;
            this.onQuitButtonClicked = onQuit ?? onDefaultQuitAction;
        }
	}
    #endregion
    [System.Serializable]
    public class ConfirmPopupObjects
    {
        public MPUIButton ExitButton;
        public MPUIButton PlayButton;
        public UILabel DescLabel;
    }
}
