using DorroRa.Service.Contents;

public partial class RubyShopItem
{
    // The buy button buys this product from the shop that the popup entered
    // (NetworkHandler.RequestEnterJewelShop); it stays disabled until the answer arrives.
    void OnBuyBtn()
    {
        buyButton.isEnabled = false;
        NetworkHandler.Instance.RequestBuyJewel(productId, (BuyDiamond? result) =>
        {
            if (result != null)
            {
                AudioController.Play(AudioNames.Popup.Buy_Success);
            }
            buyButton.isEnabled = true;
        });
    }
}
