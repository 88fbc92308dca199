/*
 * Tooltip whose text reads the unlock level, e.g. 12 gives "LV. 12".
 */
using UnityEngine;

namespace DorroRa.UI
{
	public class UIInGameToolTip : UIToolTip
	{
		public UILabel descText;

		public void SetLabel(int unLockLevel)
		{
			if (this.descText != null)
			{
				this.descText.text = string.Format("LV. {0}", unLockLevel);
			}
		}
	}
}
