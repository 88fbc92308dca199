/*
 * Wraps one decoded server reply, a header with an error code and message plus the decoded body,
 * and turns error codes into popups. HasError is the general check: a missing header or any
 * nonzero code counts as failure, and codes in the critical band get no ordinary popup.
 * HasGoToIntroError handles that band instead. It clears every open popup and shows a system popup
 * whose button and X both lead back to the intro scene.
 */
using System;
using DorroRa.Scene;
using System.Text;
using System.Diagnostics;

namespace DorroRa.Network
{
    public sealed class Response
    {
        /// <summary>
        /// Holds errCode and errMsg. When it is null, HasError reports an error and OpenErrorPopup
        /// prints a zero code.
        /// </summary>
        public STAR_RES_Header header;
        /// <summary>
        /// The decoded body, read back typed through GetMessage.
        /// </summary>
        public XDR.IMessage message;

        public Response() { }

        /// <summary>
        /// Logs the message before showing it, so the text also reaches the log when a popup is
        /// already up.
        /// </summary>
        public void OpenErrorPopup(Action okAction = null, Action onClose = null)
        {
            // The code is printed as eight uppercase hex digits, so 0x0C010005 shows as 0C010005.
            // With no header it prints 00000000.
            string errorMessage = string.Format("{0}\n({1:X8})", Momo.Localization.Get("intro_server_error"), header != null ? header.errCode : 0);
            Logger.LogError(errorMessage);

            // onClose takes priority as the close action. When only okAction is given, it serves
            // both the OK button and closing. With neither given, both are null.
            Action closeAction = null;
            if (onClose != null)
            {
                closeAction = onClose;
            }
            else if (okAction != null)
            {
                closeAction = okAction;
            }

            PopupManager.Instance.OpenSystemPopup(errorMessage, okAction, closeAction);
        }

        public bool HasError(bool showPopup = true, Action okAction = null, Action onClose = null)
        {
            // A null header counts as an error, so a caller that gets false may rely on header
            // being set.
            bool hasError = (header == null || header.errCode != 0);
            if (hasError)
            {
                // Critical codes still make this return true but open no popup here.
                if (showPopup && !HasCriticalError())
                {
                    OpenErrorPopup(okAction, onClose);
                }
            }

            return hasError;
        }

        /// <summary>
        /// Casts the raw code to the enum, so a value with no named member is still returned as
        /// that number.
        /// </summary>
        public STAR_ErrCode ErrorCode()
        {
            return (STAR_ErrCode)header.errCode;
        }

        public string ErrorMessage()
        {
            return header.errMsg;
        }

        /// <summary>
        /// `as` yields null when the body is absent or of another message type, so callers must
        /// check the result.
        /// </summary>
        public T GetMessage<T>() where T : XDR.IMessage
        {
            return message as T;
        }

        /// <summary>
        /// Both bounds are inclusive, so 0x0C020000 itself is critical. A null header gives false
        /// here, even though HasError treats it as an error.
        /// </summary>
        public bool HasCriticalError()
        {
            // 0x0C010000 - 0x0C020000
            return header != null && 0x0C010000 <= header.errCode && header.errCode <= 0x0C020000;
        }

        public bool HasGoToIntroError()
        {
            if (!HasCriticalError())
            {
                return false;
            }

            string message = string.Empty;
            // Two codes get their own localized text. Any other critical code shows the generic
            // text with the code in hex.
            if (header.errCode == 0x0C010005)
            {
                message = Momo.Localization.Get("invalid_session_error");
            }
            else if (header.errCode == 0x0C010004)
            {
                message = Momo.Localization.Get("cm_popup_goto_title");
            }
            else
            {
                message = string.Format("{0}\n( {1:X8} )", Momo.Localization.Get("critical_server_error"), header.errCode);
            }

            Logger.LogError(message);
            // CloseAllPopup is repeated until no popup reports itself active, so the system popup
            // opens on an empty stack.
            while (PopupManager.Instance.ActivatedPopup)
            {
                PopupManager.Instance.CloseAllPopup();
            }

            PopupManager.Instance.OpenPopup<SystemPopupController>("SystemPopupController", (systemPopup) =>
            {
                // One handler serves both the button and the X. It locks the popup's message
                // before asking the scene controller to return to intro.
                Action onclick = () =>
                {
                    Logger.LogError("[Response]Move to intro by critical network error");
                    systemPopup.LockMessage();
                    SceneController.Instance.BackToIntroByNetworkError();
                };

                systemPopup.SetSystemPopupController(message, onclick, false);
                systemPopup.SetActionOnX(onclick);

                if (SceneController.Common != null)
                {
                    SceneController.Common.ShowPopupOnLoading();
                }
            }, null, null, "Prefabs/UI/Popup/");

            // For this code alone, the current call stack's method names are joined, each followed
            // by '>', after the hex code. The result is sent to the toast logger's error channel.
            if (header.errCode == 0x0C010006)
            {
                var trace = new System.Diagnostics.StackTrace();
                var frames = trace.GetFrames();
                var stack = new System.Text.StringBuilder(128);
                stack.Append(string.Format("{0:X8}", header.errCode));
                foreach (var item in frames)
                {
                    stack.Append(item.GetMethod().Name);
                    stack.Append(">");
                }
                stack.Append("|");
                Toast.Logger.ToastLogger.Error(stack.ToString(), null);
            }

            // Only critical codes reach here, so the result is always true once the popup has been
            // requested.
            return true;
        }
    }
}
