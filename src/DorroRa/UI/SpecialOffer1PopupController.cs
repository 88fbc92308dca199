namespace DorroRa.UI
{
	/// <summary>The first timed special offer's popup (its own prefab, the offer popup's behaviour).</summary>
	public class SpecialOffer1PopupController : SpecialOfferPopupController
	{
	}
}
