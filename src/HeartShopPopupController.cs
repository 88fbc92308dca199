/*
 * Heart shop popup that fills a grid of prebuilt item slots from the "heart_shop" goods list and
 * shows a live countdown to the next heart charge. The two buttons open a Facebook request popup
 * to ask for or send hearts, and a Facebook login popup comes first when the player is not logged
 * in. _Start caches the slots, wires the buttons and subscribes to the charge timer before calling
 * base._Start. SetHeartShopPopupController reads the cached slot array, so it depends on _Start
 * having run first.
 */
using System;
using System.Linq;
using Momo;
using static Momo.ConstantValues;
using DorroRa.UI;
using DorroRa;
using DorroRa.Network;
using DorroRa.Service;
using UniRx;
using UnityEngine;

public class HeartShopPopupController : PopupController {
	[SerializeField]	private UILabel			lbTitle;
	[SerializeField]	private UILabel			heartChargeTime;

	[SerializeField]	private UIGrid			gridHeartItem;
						private HeartShopItem[]	heartShopItemList;
	[SerializeField] private MPUIButton     askFriendsButton;
	[SerializeField] private MPUIButton     sendHeartButton;

	public override void _Start() {
		if(heartShopItemList == null) {
			// Passing true includes inactive slots, which matters because slots are deactivated
			// below and must still be found on later refills.
			heartShopItemList			= gridHeartItem.GetComponentsInChildren<HeartShopItem>(true);
		}

		askFriendsButton.Initialized(OnAskBtn);
		sendHeartButton.Initialized (OnSendBtn);

		// The label shows FULL once the heart count reaches MAX_HEART_COUNT; otherwise negative
		// remaining time is clamped to 0 before formatting.
		GameService.Instance.RemainsHeartChargeObservable.Subscribe(remains => { heartChargeTime.text = GameService.Inventory[ItemId.Heart].Count >= CommonDefine.MAX_HEART_COUNT ? "[i]FULL" : string.Format("[i]{0}", StringHelper.ChargeTimeStringByMinute(remains <= 0 ? 0 : remains)); }).AddTo(this);

		base._Start();
	}
	public void SetHeartShopPopupController() {
		var resultGoods = GoodsDataHelper.GetGoodsIds("heart_shop", ItemId.Heart)
										.Select(GoodsDataHelper.GetGoods)
										.ToList();

		// With 5 slots and 3 goods, slots 0–2 are shown and filled, and slots 3–4 are hidden; a
		// slot whose UpdateData returns false is hidden too.
		for(int i = 0; i < heartShopItemList.Length; i++) {
			if(i < resultGoods.Count) {
				heartShopItemList[i].gameObject.SetActive(true);

				if(!heartShopItemList[i].UpdateData(resultGoods[i]))
					heartShopItemList[i].gameObject.SetActive(false);
			}
			else {
				heartShopItemList[i].gameObject.SetActive(false);
			}
		}

		// The grid is told to lay out again because slot active states may have changed.
		gridHeartItem.repositionNow	= true;
	}

	/// <summary>
	/// When already logged in, the offline check may show its own popup and stop here; otherwise
	/// the method waits for the login popup and opens the request only if login succeeded.
	/// </summary>
	public async void OnAskBtn() {

		if(MPServiceFacade.Platform.IsLoggedIn(LoginType.Facebook)) {
			if(ObservableNetworkClient.ShowNotAvailablePopupOnOffline())
				return;

			Singleton<UserManager>.Instance.userData.OpenFBRequestPopup(
				FBRequestPopupController.FBPopupState.REQUEST_HEART, (isSuccess) => { });
		}
		else {
			var isFBLogin = await FacebookLoginPopupController.OpenFBLoginPopup(true, true);

			if(isFBLogin) {
				Singleton<UserManager>.Instance.userData.OpenFBRequestPopup(
					FBRequestPopupController.FBPopupState.REQUEST_HEART, (isSuccess) => { });
			}
		}
	}

	/// <summary>
	/// Follows the same login and offline flow as OnAskBtn, but opens the request popup in
	/// SEND_HEART mode.
	/// </summary>
	public async void OnSendBtn() {

		if(MPServiceFacade.Platform.IsLoggedIn(LoginType.Facebook)) {
			if(ObservableNetworkClient.ShowNotAvailablePopupOnOffline())
				return;

			Singleton<UserManager>.Instance.userData.OpenFBRequestPopup(
				FBRequestPopupController.FBPopupState.SEND_HEART, (isSuccess) => { });
		}
		else {
			var isFBLogin = await FacebookLoginPopupController.OpenFBLoginPopup(true, true);

			if(isFBLogin) {
				Singleton<UserManager>.Instance.userData.OpenFBRequestPopup(
					FBRequestPopupController.FBPopupState.SEND_HEART, (isSuccess) => { });
			}
		}

	}
}
