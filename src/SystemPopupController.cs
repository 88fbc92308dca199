/*
 * Shows a system popup with one message, an OK button and an optional X button, or, after
 * ActivateYesOrNo, a separate yes/no button group. SetSystemPopupController fills in the text and
 * callbacks unless LockMessage has frozen the current message. Closing unlocks the message and
 * restores OK/X mode, and the OK and X handlers close the popup first and then run their actions.
 */
using System;
using UnityEngine;

public class SystemPopupController : PopupController
{
    [SerializeField]
    private UILabel lbDesc;

    public MPUIButton OKButton;
    public MPUIButton XButton;
    public GameObject YesOrNoButtonsRoot;

    private Action okAction;
    private Action xAction;

    private bool lockPopupMessage = false;

    /// <summary>
    /// Touch is blocked under the key "OfflinePopup" for 0.25 s and released just before the popup
    /// opens. The X action is cleared for this plain message.
    /// </summary>
    public static void ShowSimpleMessage(string message)
    {
        Singleton<TouchController>.Instance.BlockedTouch("OfflinePopup");
        DelegationWorker.CreateReservedJob(0.25f, () =>
        {
            Singleton<TouchController>.Instance.ReleasedTouch("OfflinePopup");
            PopupManager.Instance.OpenPopup<SystemPopupController>("SystemPopupController", (commonPopup) =>
            {
                if (commonPopup != null)
                {
                    commonPopup.SetSystemPopupController(message);
                    commonPopup.SetActionOnX(null);
                }
            });
        });
    }

    public void LockMessage()
    {
        lockPopupMessage = true;
    }

    public void ActivateYesOrNo()
    {
        this.HideButtons();
        this.YesOrNoButtonsRoot.SetActive(true);
    }

    public override void _Start()
    {
        base._Start();
        // _Start and AnimationFinished hide OK and X again while the yes/no group is active, so
        // only that mode's buttons show.
        if(this.YesOrNoButtonsRoot.activeSelf)
        {
            this.HideButtons();
        }
    }

    public override void OnClosePopup()
    {
        // Restores the default OK/X layout so a reopened popup does not stay in yes/no mode.
        if(this.YesOrNoButtonsRoot.activeSelf)
        {
            this.OKButton.gameObject.SetActive(true);
            this.XButton.gameObject.SetActive(true);
            this.YesOrNoButtonsRoot.SetActive(false);
        }

        this.lockPopupMessage = false;

        base.OnClosePopup();
    }

    public void SetSystemPopupController(string msg, Action okAction = null, bool showXButton = false)
    {
        if(this.lockPopupMessage)
        {
            Logger.LogWarning("[SystemPopupController]not allowed message by lock state - " + msg);
            return;
        }

        // The message gets an "[i]" prefix, and the label is set back to 400 by 246, undoing any
        // shrink from SetInsideTexture.
        lbDesc.text = string.Format("[i]{0}", msg);
        this.okAction = okAction;
        OKButton.Initialized(OnOKButton);
        XButton.Initialized(OnXButton);
        XButton.gameObject.SetActive(showXButton);
        lbDesc.SetDimensions(400, 246);
    }

    public void SetInsideTexture(string textureName)
    {
        UnityEngine.Texture texture = Resources.Load<Texture>("Textures/PopupImages/" + textureName);
        if (null == texture)
        {
            Logger.LogError("[SystemPopupController]image not found for upper texture : " + textureName);
            return;
        }

        // When the texture is found, the label moves down to y -76.4 and its height is halved to
        // 123. A missing texture leaves the layout unchanged.
        lbDesc.transform.localPosition = new Vector3(0, -76.4f, 0);
        lbDesc.SetDimensions(400, 123);
    }

    public void SetUpperTexture(string textureName)
    {       
        UnityEngine.Texture texture = Resources.Load<Texture>($"Textures/PopupImages/" + textureName);
        if (null == texture)
        {
            Logger.LogError("[SystemPopupController]image not found for upper texture : " + textureName);
            return;
        }
    }

    public void SetActionOnX(System.Action action)
    {
        this.xAction = action;
    }

    public void OnOKButton()
    {
        OnClosePopup();

        if (null != okAction)
        {
            okAction();
        }
    }

    public void OnXButton()
    {
        OnClosePopup();
        if (null != xAction)
        {
            xAction();
        }
    }

    public void HideButtons()
    {
        this.OKButton.gameObject.SetActive(false);
        this.XButton.gameObject.SetActive(false);
    }

    public override void AnimationFinished(string stateName, GameObject target, bool isAllFinished)
    {
        base.AnimationFinished(stateName, target, isAllFinished);
        if (this.YesOrNoButtonsRoot.activeSelf)
        {
            HideButtons();
        }
    }
}
