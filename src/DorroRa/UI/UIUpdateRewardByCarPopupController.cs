/*
 * Shows one reward, either as the coin object or as an item icon, with an "X<count>" label and a
 * localized notice that can name a chapter, then closes when OK is pressed. The parameterless Bind
 * closes the popup without showing anything.
 */
namespace DorroRa.UI
{
	using UnityEngine;
	using System;

	public class UIUpdateRewardByCarPopupController : PopupController
	{
		[SerializeField]
		private MPUIButton okButton;

		public GameObject RewardCoinItem;
		public UIItemIcon RewardItem;
		public UILabel Label_ItemCount;
		public UILabel Label_Notice;
		private bool isRewardCoin = false;

		private bool initAwake = false;
		private string noticeFormat;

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

		public void Bind()
		{
			OnClosePopup();
		}

		public void Bind(ItemId itemID, int itemCount, string chapterName)
		{
			Logger.Log("UIUpdateRewardByCarPopupController:Bind " + itemID + ":" + itemCount + ":" + chapterName);

			InitAwake();
			isRewardCoin = (itemID == ItemId.Coin);
			if (RewardCoinItem != null)
			{
				RewardCoinItem.SetActive(isRewardCoin);
			}
			if (RewardItem != null)
			{
				// The icon is hidden only when the reward is a coin and the coin object exists, so
				// a coin still shows through the icon if RewardCoinItem is not assigned.
				RewardItem.SetActive(!(RewardCoinItem != null && isRewardCoin));
				RewardItem.SetItem(itemID, 0, 1);
			}
			if (Label_ItemCount != null)
			{
				// For example, itemCount 3 gives "X3".
				Label_ItemCount.text = string.Format("X{0}", itemCount.ToString());
			}
			if (Label_Notice != null)
			{
				// The localization key is the label's object name; chapterName replaces "{0}" only
				// when the text has it, otherwise the text is shown as is.
				noticeFormat = Momo.Localization.Get(Label_Notice.name);
				if (noticeFormat.Contains("{0}"))
				{
					Label_Notice.text = string.Format(noticeFormat, chapterName);
				}
				else
				{
					Label_Notice.text = noticeFormat;
				}
			}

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
			OnClosePopup();
		}
	}
}
