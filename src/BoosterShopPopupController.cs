/*
 * A popup that sells one pre-game booster for an in-game currency. SetBoosterShopPopupController
 * sets the name, description and icon and hides every buy slot. It then shows only the first slot,
 * priced by the first payment of the first goods entry for that booster in "pregame_shop".
 * Pressing the buy button either opens the shop for a missing currency or sends a BuyItem request.
 * On success the bought callback runs once, a success effect plays and the popup closes.
 */
using System.Linq;
using DorroRa.UI;
using UnityEngine;
using DorroRa.Scene;
using Momo;
using DorroRa;
using DorroRa.Service;
using DorroRa.Service.Contents;

public class BoosterShopPopupController : PopupController {
	/// <summary>
	/// Holds the slot that SetBuyButton last configured. It stays null when no goods entry or
	/// payment was found, and then a purchase closes without the effect.
	/// </summary>
	private BuyObject currentBuyObject = null;
    
	[SerializeField] private BoosterShopObjects boosterShopObjects;
	[SerializeField] private UILabel itemName;
	[SerializeField] private UITexture itemIcon;
	[SerializeField] private UILabel descText;

	/// <summary>
	/// The stage number goes into the purchase log types and the request.
	/// </summary>
	private int stageNo = 0;
	private System.Action onBuyAction;
    
	[System.Serializable]
	public class BuyObject
	{
		public UILabel CountLabel;
		public UITexture IconImage;
		public UIBuyButton BuyButton;
	}

	[System.Serializable]
	private class BoosterShopObjects
	{
		public MPUIButton CloseButton;
		public BuyObject[] BuyObjectList = new BuyObject[3];
	}

	public class ItemProductData
	{
		public long ProductId;
		public ItemId PriceType;
		public int PriceCount;
    }
    
	public override void _Start()
	{
		boosterShopObjects.CloseButton.Initialized(OnClosePopup);

		base._Start();
	}

	void OnDestroy() 
	{
		// Clears button handlers so their closures over this popup are released along with it.
		boosterShopObjects.CloseButton.onPress.Clear();
		
		for(int i = 0; i < boosterShopObjects.BuyObjectList.Length; ++i)
		{
			boosterShopObjects.BuyObjectList[i].BuyButton.ClearButton();
		}
	}
    
	private void SetLabel(string nameKey, string DescKey)
	{
		var name = Momo.Localization.Get(nameKey);
		// Falls back to the raw key when no localized text exists, so a missing entry shows the
		// key itself.
		if( name.IsNullOrEmpty() )
			name = nameKey;
		itemName.text = name;

		var desc = Momo.Localization.Get(DescKey);
		if( desc.IsNullOrEmpty() )
			desc = DescKey;
		// [i] is NGUI's italic markup.
		descText.text = $"[i]{desc}";
	}
    
	public void 
		SetBoosterShopPopupController(ItemId boosterItemId, int stageNo, System.Action onBoughtAction = null)
	{
		currentBuyObject = null;
        
		this.stageNo = stageNo;
		this.onBuyAction = onBoughtAction;

		itemIcon.mainTexture = ConstantValues.LoadItemIconTexture(boosterItemId);		

		// Booster ids other than these three leave the labels as they were last set.
		switch(boosterItemId)
		{
			case ItemId.BoosterRainbow:
				SetLabel("item_122001", "popup_shop_booster_rainbow");
				break;
            case ItemId.BoosterBombStar:
				SetLabel("item_121001", "popup_shop_booster_bombstar");
				break;
            case ItemId.BoosterLineStar:
				SetLabel("item_120001", "popup_shop_booster_linestar");
				break;
		}
		
		itemIcon.SetDimensionsWidth(220);

		for(int i = 0; i < boosterShopObjects.BuyObjectList.Length; ++i)
		{
			boosterShopObjects.BuyObjectList[i].BuyButton.gameObject.SetActive(false);
		}
        
		// Casting to int? makes FirstOrDefault yield null on an empty list instead of 0, which
		// could be a real goods id.
		var goodsId = 
			GoodsDataHelper.GetGoodsIds("pregame_shop", boosterItemId)
				.Select(i => (int?) i).FirstOrDefault();
        
		if( goodsId != null )
		{
			var goods = GoodsDataHelper.GetGoods(goodsId.Value);

			// Only the first payment option is offered, and only in the first slot.
			if( 0 < goods.payments.Count )
			{
				SetBuyButton(goodsId.Value, goods.payments[0], boosterShopObjects.BuyObjectList[0]);				
			}
		}
	}
    
	private void SetBuyButton(int goodsId, DorroRa.Data.GoodsPayment payment, 
		BuyObject ui)
	{
		if( ui == null )
		{
			return;
		}
        
		currentBuyObject = ui;
		ui.BuyButton.gameObject.SetActive(true);
		var itemProductData = new ItemProductData();
		itemProductData.ProductId = goodsId;
		itemProductData.PriceType = payment.Id;
		itemProductData.PriceCount = payment.Count;
        
		ui.IconImage.mainTexture = ConstantValues.LoadItemIconTexture(payment.Id);
		ui.IconImage.SetDimensionsWidth(73);                		
        
		ui.CountLabel.text = itemProductData.PriceCount.ToString();
		// The closure captures this slot's price data, so the handler always buys what the slot
		// shows.
		ui.BuyButton.InitializedButton(() => OnBuyButton(itemProductData));
	}

	public async void OnBuyButton(ItemProductData itemProductData)
	{
		// Example: a price of 9 with 5 owned opens the shop for that currency, and no request is
		// sent.
		if(GameService.Inventory[itemProductData.PriceType].Count < itemProductData.PriceCount)
		{
			if(SceneController.Common != null)
			{
				SceneController.Common.OpenShop(itemProductData.PriceType, true);
			}
			return;			
		}

		var request = new BuyItem()
		{
			GoodsId = (int)itemProductData.ProductId,
			PayItemId = itemProductData.PriceType,
			LogType = LogTypeHelper.LOG_ITEM_INC_BUY_PREGAME_ITEM_SINGE_IN_STAGE(stageNo),
			PayItemLogType = LogTypeHelper.LOG_ITEM_DEC_BUY_PREGAME_ITEM_SINGE_IN_STAGE(stageNo),
			StageNo = stageNo
        };

		var response = await GameService.Instance.Request<BuyItem>("BuyItem", request);
		if(response.IsSuccess)
		{
			// Cleared after invoking so the bought callback runs at most once per setup.
			onBuyAction?.Invoke();
			onBuyAction = null;			
            
			AudioController.Play(AudioNames.Popup.Buy_Success);

			if(currentBuyObject != null)
			{
				// Disabling the button blocks further presses while the effect plays before
				// closing.
				currentBuyObject.BuyButton.enabled = false;

				currentBuyObject.BuyButton.PlaySuccessEffect(() => 
				{
					OnClosePopup();
				});
			}
			else
			{
				OnClosePopup();
			}
		}
		else
		{
			// On failure the popup stays open and only a log entry is written.
			Logger.ErrorFormat("Failed to buy pre-game item {0} - {1}", request.GoodsId, response);
		}
	}
}
