/*
 * Popup shown before an in-game item is used. Bind fills in the item sprite and texts, leaves
 * confirm disabled and wires the close button. ActiveConfirmButton later enables confirm with a
 * click handler. Closing plays the close animation only while time is running. endAnimAction holds
 * the pending end callback, so SetClosedAction can finish a close at once when time is stopped.
 */
using System;
using System.Collections;
using DickyPickDefine;
using Momo;
using UnityEngine;

public class InGameItemUsePopup : PopupController
{
	public UISprite Sprite_Item;

	public UILabel Label_ItemName;

	public UILabel Label_ItemDesc;

	public Animation popupAnimation;

	public string closePopupAnimClipName;

	public MPUIButton confirmButton;

	public MPUIButton closedButton;

	public UISprite confirmButtonBG;

	public UILabel confirmButtonLabel;

	public string confirmButtonBG_Normal;

	public string confirmButtonBG_Disable;

	private Action endAnimAction;

	public GameObject tutorialFinger;

	private void OnDestroy()
	{
		StopAllCoroutines();
		endAnimAction = null;
		closedButton.onPress.Clear();
		confirmButton.onPress.Clear();
	}

	public void SetClosedAction(Action closed)
	{
		closedAction = closed;
		// It acts at once only when time is stopped. It cuts the close coroutine short and runs
		// the pending end callback, or the closed action if no close is in progress.
		if (!(Time.timeScale <= 0f))
		{
			return;
		}
		StopAllCoroutines();
		if (endAnimAction != null)
		{
			endAnimAction();
			endAnimAction = null;
		}
		else if (closedAction != null)
		{
			closedAction();
		}
	}

	public override void OnOpen()
	{
		AudioController.Play("SFX_Item_Start");
		// The close button is hidden while a tutorial popup is active and enabled.
		closedButton.gameObject.SetActive(!TutorialPopup.Object || !TutorialPopup.Object.isActiveAndEnabled);
	}

	public void Bind(string itemSpriteName, string itemName, string itemDesc, string shootButtonName, Action onClickClosedButton = null)
	{
		tutorialFinger.SetActive(value: false);
		endAnimAction = null;
		// Confirm starts disabled with no handler until the caller enables it through
		// ActiveConfirmButton.
		ActiveConfirmButton(active: false, null);
		closedButton.Initialized(delegate
		{
			if (onClickClosedButton != null)
			{
				onClickClosedButton();
			}
			OnClosePopup();
		});
		if (Sprite_Item != null)
		{
			Sprite_Item.SetSprite(itemSpriteName);
			Sprite_Item.MakePixelPerfect();
		}
		if (Label_ItemName != null)
		{
			Label_ItemName.text = itemName;
		}
		if (Label_ItemDesc != null)
		{
			Label_ItemDesc.text = itemDesc;
		}
		if (confirmButtonLabel != null)
		{
			confirmButtonLabel.text = Localization.Get(shootButtonName);
		}
	}

	protected override IEnumerator OnCloseAnim(Action endAnim)
	{
		// Kept so SetClosedAction can still run it if the coroutine is stopped early; cleared once
		// it has run here.
		endAnimAction = endAnim;
		if (popupAnimation != null && Time.timeScale > 0f)
		{
			AudioController.Play("SFX_Item_Cancel");
			popupAnimation.Play(closePopupAnimClipName);
			yield return StartCoroutine(popupAnimation.WaitForAnimation());
		}
		// Resets the position and scale the close animation may have changed before the end
		// callback runs.
		base.transform.localPosition = Vector3.zero;
		base.transform.localScale = Vector3.one;
		if (endAnim != null)
		{
			endAnim();
		}
		endAnimAction = null;
	}

	public void ActiveConfirmButton(bool active, Action onclick)
	{
		confirmButton.isEnabled = active;
		if (active)
		{
			if ((bool)TutorialPopup.Object && TutorialPopup.Object.isActiveAndEnabled)
			{
				tutorialFinger.SetActive(value: true);
			}
			if (confirmButtonBG != null)
			{
				confirmButtonBG.spriteName = confirmButtonBG_Normal;
				confirmButtonBG.MakePixelPerfect();
			}
			// The click hides the tutorial finger, runs onclick, then disables the button again.
			confirmButton.Initialized(delegate
			{
				tutorialFinger.SetActive(value: false);
				if (onclick != null)
				{
					onclick();
				}
				confirmButton.isEnabled = false;
			});
		}
		else
		{
			if (confirmButtonBG != null)
			{
				confirmButtonBG.spriteName = confirmButtonBG_Disable;
				confirmButtonBG.MakePixelPerfect();
			}
			// Clearing onPress drops the handler from an earlier activation, so a disabled button
			// has no handler left.
			confirmButton.onPress.Clear();
		}
	}
}
