/*
 * Shows a simple reward message with an optional item icon and count. It also runs caller-supplied
 * actions when the OK or X button is pressed.
 */
using System;
using DorroRa.UI;
using UnityEngine;

public class ItemRewardPopupController : PopupController
{
	[SerializeField]
	private UILabel _description;

	[SerializeField]
	private UITexture _itemImage;

	[SerializeField]
	private UILabel _itemCount;

	#region Button Actions

	private Action _okAction;
	private Action _xAction;

	#endregion

	public void SetPopupController(string desc, Texture itemTex = null, int? itemCount = null)
	{
		this._description.text = desc;

		if (itemTex != null)
		{
			this._itemImage.gameObject.SetActive(true);
			this._itemImage.mainTexture = itemTex;
			this._itemImage.SetDimensionsHeight(70);

			// The count is only shown alongside a texture. For example, itemCount 5 displays "X5",
			// and without a texture the count stays hidden.
			if (itemCount != null)
			{
				this._itemCount.gameObject.SetActive(true);
				this._itemCount.text = string.Format("X{0}", itemCount);
			}
			else
			{
				this._itemCount.gameObject.SetActive(false);
			}
		}
		else
		{
			this._itemImage.gameObject.SetActive(false);
			this._itemCount.gameObject.SetActive(false);
		}
	}

	public void SetButtonActions(Action okAction = null, Action xAction = null)
	{
		this._okAction = okAction;
		this._xAction = xAction;
	}

	/// <summary>
	/// The popup closes first, then the action runs once and is cleared, so a second click does not
	/// run it again.
	/// </summary>
	public void OnOkButtonClicked()
	{
		this.OnClosePopup();

		if (this._okAction != null)
		{
			this._okAction();
			this._okAction = null;
		}
	}

	public void OnXButtonClicked()
	{
		this.OnClosePopup();

		if (this._xAction != null)
		{
			this._xAction();
			this._xAction = null;
		}
	}
}
