/*
 * Adds to a popup an IsReceivingGift flag that subclasses set around a reward reveal and that is
 * cleared whenever the popup opens or closes.
 */
using UnityEngine;

namespace DorroRa.UI
{
	public class UIEventPopupController : PopupController
	{
		[HideInInspector]
		public bool IsReceivingGift = false;
		protected override void OnClose()
		{
			IsReceivingGift = false;
			base.OnClose();
		}

		public override void OnOpen()
		{
			IsReceivingGift = false;
			base.OnOpen();
		}
		protected void OnStartReceivingGigt()
		{
			IsReceivingGift = true;
		}
		protected void OnEndReceivingGigt()
		{
			IsReceivingGift = false;
		}
	}
}
