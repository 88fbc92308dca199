/*
 * Shows up to two pairs of booster and reward item icons taken from an Info record and closes when
 * OK is pressed. Bind(Info) fills each icon that is assigned, casting the stored int ids to
 * ItemId, and wires the OK button to OnClickGetButton. The parameterless Bind closes the popup at
 * once without showing anything.
 */
namespace DorroRa.UI
{
	using UnityEngine;

	public class UIUpdateRewardByBoosterItemPopupController : PopupController
	{
		[SerializeField]
		private MPUIButton okButton;

		public UIItemIcon UIBoosterItem_1;
		public UIItemIcon UIRewardItem_1;
		public UIItemIcon UIBoosterItem_2;
		public UIItemIcon UIRewardItem_2;

		private bool initAwake = false;

		private void InitAwake()
		{
			if (initAwake == false)
			{
				initAwake = true;
			}
		}

		void OnEnable()
		{
			InitAwake();
		}

		/// <summary>
		/// Closes immediately; no icons are filled and no button handler is set.
		/// </summary>
		public void Bind()
		{
			OnClosePopup();
		}

		public void Bind(Info info)
		{
			InitAwake();

			if (UIBoosterItem_1 != null)
			{
				UIBoosterItem_1.SetItem((ItemId)info.boosterItemID_1, info.boosterItemCount_1, 0);
			}
			if (UIRewardItem_1 != null)
			{
				UIRewardItem_1.SetItem((ItemId)info.rewardItemID_1, info.rewardItemCount_1, 0);
			}
			if (UIBoosterItem_2 != null)
			{
				UIBoosterItem_2.SetItem((ItemId)info.boosterItemID_2, info.boosterItemCount_2, 0);
			}
			if (UIRewardItem_2 != null)
			{
				UIRewardItem_2.SetItem((ItemId)info.rewardItemID_2, info.rewardItemCount_2, 0);
			}

			// Clears press handlers left from an earlier Bind before registering the click handler
			// again.
			okButton.onPress.Clear();
			okButton.Initialized(OnClickGetButton);
		}

		public override void OnOpen()
		{
		}

		private void OnDestroy()
		{
			okButton.onPress.Clear();
		}

		public void OnClickGetButton()
		{
			// Clears handlers before closing, so another press before the popup goes away does not
			// run this again.
			okButton.onPress.Clear();

			OnClosePopup();
		}

		public class Info
		{
			public int boosterItemID_1;
			public int boosterItemCount_1;
			public int boosterItemID_2;
			public int boosterItemCount_2;

			public int rewardItemID_1;
			public int rewardItemCount_1;
			public int rewardItemID_2;
			public int rewardItemCount_2;

			/// <summary>
			/// Every slot defaults to item id 0 with count 0, so unset slots still pass 0 values to
			/// SetItem.
			/// </summary>
			public Info()
			{
				boosterItemID_1 = 0;
				boosterItemCount_1 = 0;
				boosterItemID_2 = 0;
				boosterItemCount_2 = 0;

				rewardItemID_1 = 0;
				rewardItemCount_1 = 0;
				rewardItemID_2 = 0;
				rewardItemCount_2 = 0;
			}
		}
	}
}
