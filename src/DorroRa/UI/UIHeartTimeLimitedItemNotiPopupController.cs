/*
 * Notifies the player of a time-limited heart item. _Start wires the X button to close and finds
 * the item icon among the children, inactive ones included, and Bind shows the item with its count
 * as "X{0}".
 */
using DorroRa.UI;
using UnityEngine;

namespace DorroRa.UI
{
	public class UIHeartTimeLimitedItemNotiPopupController : PopupController
	{
		public MPUIButton XButton;
		private UIItemIcon itemIcon;

		public override void _Start()
		{
			base._Start();
			this.XButton.Initialized(this.OnClosePopup);
			this.itemIcon = base.gameObject.GetComponentInChildren<UIItemIcon>(true);
		}

		public void Bind(ItemId itemID, int count)
		{
			if (null != this.itemIcon)
            {
				this.itemIcon.SetItem(itemID, count, () => false, "X{0}");
            }
		}
	}
}
