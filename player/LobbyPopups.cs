// The lobby popups' prefab parts that their controllers look up or bind and that no serialized field names (see
// Scenes.cs for the wiring helpers and the table that registers them): shop slots, mailbox and friends rows, and
// the buttons of the sign-in and account popups, each wired to the controller's own handler as the prefab had it.
using DorroRa.UI;
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		// The heart shop's pool of goods slots in its grid (HeartShopPopupController hides the slots past the goods).
		static void HeartShopPopup(GameObject go)
		{
			var grid = (UIGrid)Get(go.GetComponent<HeartShopPopupController>(), "gridHeartItem");
			for (int i = 1; i <= 3; i++)
				Build<HeartShopItem>("HeartItem" + i, grid.transform, 1);
		}

		// The mailbox's rows in the wrap content of its scroll view, each with its reward button.
		static void MailBoxPopup(GameObject go)
		{
			var mailbox = go.GetComponent<MailboxController>();
			var wrap = WrapContent(Get(mailbox, "mailboxScrollView"), (UIWrapContent)Get(mailbox, "mailboxWrapcontent"));
			for (int i = 0; i < 4; i++)
			{
				// The row's friend slot gets its own face and icon parts.
				var row = Build<MailboxItem>("MailboxItem" + i, wrap.transform, 2);
				var button = Child(row.transform, "RewardButton");
				((Component)Get(row, "lbRewardBtn")).transform.SetParent(button.transform, false);
				PrefabButton(button, row.OnButton);
			}
		}

		// A list's wrap content inside its scroll view, whose panel clips it.
		static UIWrapContent WrapContent(object scrollView, UIWrapContent wrap)
		{
			var scroll = scrollView as Component ?? ((GameObject)scrollView).transform;
			if (scroll.GetComponent<UIPanel>() == null)
				scroll.gameObject.AddComponent<UIPanel>();
			wrap.transform.SetParent(scroll.transform, false);
			return wrap;
		}

		// The same, the scroll view moving along the rows, which stand itemSize apart.
		static UIWrapContent WrapContent(UIScrollView scroll, UIWrapContent wrap, UIScrollView.Movement movement, int itemSize)
		{
			scroll.movement = movement;
			wrap.itemSize = itemSize;
			return WrapContent(scroll, wrap);
		}

		// The Facebook sign-in popup's connect button.
		static void FacebookLoginPopup(GameObject go)
			=> PrefabButton(Child(go.transform, "ConnectButton"), go.GetComponent<FacebookLoginPopupController>().OnConnect);

		// The review request popup's three answers: rate the game, ask the support (its web view), later.
		static void GoodReviewPopup(GameObject go)
		{
			var popup = go.GetComponent<GoodReviewPopupController>();
			PrefabButton(Child(go.transform, "GoodButton"), popup.OnGood);
			PrefabButton(Child(go.transform, "BadButton"), popup.OnBad);
			PrefabButton(Child(go.transform, "NextButton"), popup.OnNext);
		}

		// The account selection popup: each data's box checks it, OK confirms the checked one, X closes.
		static void AccountMappingPopup(GameObject go)
		{
			var popup = go.GetComponent<AccountSelectionPopupController>();
			PrefabButton(popup.UI.SavedDataInfoBox.gameObject, popup.OnCheckToTheSaved);
			PrefabButton(popup.UI.CurrentDataInfoBox.gameObject, popup.OnCheckToTheCurrent);
			PrefabButton(Child(go.transform, "OKButton"), popup.OnOK);
			PrefabButton(Child(go.transform, "XButton"), popup.OnX);
		}

		// The friends request popup's rows (two friends a row, ItemChild_0 and ItemChild_1, each with its face, name
		// and check toggle on the popup's handler) in the wrap content of its scroll object, and the select-all
		// toggle on its handler (which checks the friends to send to).
		static void FBRequestPopupParts(GameObject go)
		{
			var popup = go.GetComponent<FBRequestPopupController>();
			popup.Toggle_SelectAll.onChange.Add(new EventDelegate(
				() => UIToggle.current.GetComponentInParent<FBRequestPopupController>().OnCheckAllItem(UIToggle.current.value)));
			var wrap = WrapContent(popup.ScrollObj, (UIWrapContent)Get(popup, "wrapcontent"));
			for (int i = 0; i < 3; i++)
			{
				var row = Child(wrap.transform, "Row" + i);
				for (int j = 0; j < 2; j++)
				{
					var item = Build<FBRequestItem>("ItemChild_" + j, row.transform, 1);
					item.m_goFace.AddComponent<UITexture>();
					item.m_goFace.AddComponent<WebImageLoader>();
					item.m_ToggleCheck.onChange.Add(new EventDelegate(
						() => UIToggle.current.GetComponentInParent<FBRequestPopupController>().OnCheckItem(UIToggle.current)));
				}
			}
		}

		// A Facebook friend's slot loads the face through the loader on its face texture.
		static void FacebookFriendSlotParts(GameObject go)
		{
			go.GetComponent<FacebookFriendSlot>().MomoFriendFace.gameObject.AddComponent<WebImageLoader>();
		}

		// A package holds its buy button; the template of its items besides coins (copied for each) stays hidden.
		static void PackageParts(Component package)
		{
			Child(package.transform, "BuyButton").AddComponent<MPUIButton>();
			((Component)Get(package, "subItemSrc")).gameObject.SetActive(false);
		}

		// The friend's profile popup: its heart button, holding the icon that shows whether a heart went today.
		static void ProfilePopup(GameObject go)
		{
			var popup = go.GetComponent<ProfilePopupController>();
			var heart = Child(go.transform, "SendingHeartButton");
			popup.UIObject.SendingHeartButtonIcon.transform.SetParent(heart.transform, false);
			PrefabButton(heart, popup.OnSendingHeart);
		}
	}
}
