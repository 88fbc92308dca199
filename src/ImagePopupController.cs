/*
 * Image popup with a picture, title, description and OK/close buttons, plus static helpers for
 * Facebook connect success, connect failure and a not-logged-in notice. Each helper waits 250 ms,
 * opens the "ImagePopup" prefab through PopupManager and calls Bind with callbacks that complete a
 * TaskCompletionSource. It then sets which buttons are visible and awaits that task, so callers
 * resume only after the popup is dismissed. Bind stores the OK and close callbacks, and OnOK and
 * OnX each invoke theirs once, clear it, and close the popup.
 */
using System;
using System.Threading.Tasks;
using static Momo.ConstantValues;
using DorroRa;
using DorroRa.Service;
using UnityEngine;

public class ImagePopupController : PopupController
{
	/// <summary>
	/// Serializable so the inspector can assign the popup's widgets as one group.
	/// </summary>
	[Serializable]
	public class UIObjects
	{
		public UITexture	Image;
		public UILabel		Title;
		public UILabel		Description;
		public GameObject	OkButtonObject;
		public GameObject	CloseButtonObject;
	}
	public UIObjects UI;

	public static async Task ShowConnectedPopup(
		string popupMessage = "",
		Action onOK          = null
	)
	{
		await Task.Delay(250);

		// Either button's callback completes this source, which ends the await at the bottom of
		// the method.
		var popupClose = new TaskCompletionSource<bool>();

		PopupManager.Instance.OpenPopup<ImagePopupController>("ImagePopup", popup => {
			popup.Bind(
				Resources.Load<Texture>("Textures/PopupImages/img_fb_o")
			,	Momo.Localization.Get("popup_connect_success_title")
			,	popupMessage
			,	true
			,	onOK    : () => { onOK?.Invoke(); popupClose.SetResult (true); }
			,	onClose : () => { popupClose.SetResult(true); }
			);
			popup.HideCloseButton();
		}, null, null, "Prefabs/UI/Popup/");

		await popupClose.Task;
	}
	public static async Task ShowDisconnectedPopup(
		string popupMessage      = ""
	,	int    hspErrorCode      = 0
	,	Action onOK              = null
	,	Action onX               = null
	,	bool   showCloseButton   = true
	)
	{
		var connectTexture = Resources.Load<Texture>("Textures/PopupImages/img_fb_x");
		// If the texture is missing, no popup opens and the returned task finishes at once.
		if (null == connectTexture)
		{
			Logger.LogError("[ImagePopupController/ShowDisconnectedPopup]not found texture");
			return;
		}

		var finalPopupMessage = popupMessage;
		// An empty message falls back to the localized "system_error" text; with hspErrorCode 401
		// it becomes that text plus " Code : 401", and a code of 0 or less adds nothing.
		if (String.IsNullOrEmpty(finalPopupMessage))
		{
			string errorTitle = Momo.Localization.Get("system_error");
			if (hspErrorCode > 0)
			{
				errorTitle += " Code : " + hspErrorCode;
			}
			finalPopupMessage = errorTitle;
		}

		await Task.Delay(250);

		var popupClose = new TaskCompletionSource<bool>();
		PopupManager.Instance.OpenPopup<ImagePopupController>("ImagePopup", popup =>
		{
			popup.Bind(
				Resources.Load<Texture>("Textures/PopupImages/img_fb_x")
				,	Momo.Localization.Get("popup_connect_fail_title")
				,   finalPopupMessage
				,	true
				,	onOK    : () => { onOK?.Invoke(); popupClose.SetResult(true); }
				,   onClose : () => { onX?.Invoke(); popupClose.SetResult(true); }
			);

			// showCloseButton chooses between showing OK and close together or OK alone.
			if( showCloseButton ) {
				popup.ShowOKAndClose();
			}
			else {
				popup.ShowOkOnly();
			}
		}, null, null, "Prefabs/UI/Popup/");

		await popupClose.Task;
	}

	/// <summary>
	/// Returns false without showing anything when Facebook login is active, and returns true after
	/// the player dismisses the notice.
	/// </summary>
	public static async Task<bool> ShowNotAvailableFacebookPopup()
	{
		if( MPServiceFacade.Platform.IsLoggedIn(LoginType.Facebook) == true ) {
			return false;
		}

		await Task.Delay(250);
		
		var popupClose = new TaskCompletionSource<bool>();
		PopupManager.Instance.OpenPopup<ImagePopupController>("ImagePopup", popup => {
			popup.Bind(
				Resources.Load<Texture>("Textures/PopupImages/img_fb_x")
				,	Momo.Localization.Get("popup_connect_fail_title")
				,	Momo.Localization.Get("system_error")
				,	true
				,	onOK    : () => { popupClose.SetResult(true); }
				,	onClose : () => { popupClose.SetResult(true); }
			);
			popup.HideCloseButton();
		}, null, null, "Prefabs/UI/Popup/");

		await popupClose.Task;

		return true;
	}

	private Action onOK;

	private Action onClose;

	/// <summary>
	/// The OK button label is set from the "button_ok" localization key on every call, and the
	/// callbacks replace any that are already stored.
	/// </summary>
	public void Bind(Texture image, string title, string desc, bool bOkText, Action onOK = null, Action onClose = null)
	{
		UI.Image.mainTexture = image;
		UI.Image.MakePixelPerfect();

		UI.Title.text		 = title;
		UI.Description.text  = desc;
		var ok				 = UI.OkButtonObject.GetComponentInChildren<UILabel>();
		ok.text				 = Momo.Localization.Get("button_ok");

		this.onOK            = onOK;
		this.onClose         = onClose;
	}
	public void ShowOKAndClose()
	{
		UI.OkButtonObject.SetActive		(true);
		UI.CloseButtonObject.SetActive	(true);
	}
	public void HideCloseButton()
	{
		UI.CloseButtonObject.SetActive	(false);
	}
	public void ShowOkOnly()
	{
		UI.OkButtonObject.SetActive	(true);
		UI.CloseButtonObject.SetActive	(false);
	}
	public void OnOK()
	{
		onOK?.Invoke();
		// Clearing after the call means a second OK press during closing does not run the callback
		// again.
		onOK = null;
		OnClosePopup();
	}
	public void OnX()
	{
		onClose?.Invoke();
		onClose = null;
		OnClosePopup();
	}
}
