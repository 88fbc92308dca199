namespace DorroRa.UI
{
	/// <summary>The star chest's reward popup (its own prefab, the reward popup's behaviour).</summary>
	public class UIStarBoxRewardPopupController : UIRewardPopupController
	{
	}
}
