namespace DorroRa.UI
{
	/// <summary>The second timed special offer's popup (its own prefab, the offer popup's behaviour).</summary>
	public class SpecialOffer2PopupController : SpecialOfferPopupController
	{
	}
}
