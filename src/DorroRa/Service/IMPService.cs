using System;
using System.Threading.Tasks;

namespace DorroRa.Service
{
	/// <summary>
	/// A service reached by name with a JSON payload: the game, network, log and facade layers.
	/// </summary>
	public interface IMPService
	{
		Task<MPServiceResult> Request(string serviceName, string contentsJson);
		IObservable<MPServiceResult> ObserveRequest(string serviceName);

		// A request for T's contents sent with no payload. A member rather than an extension, so that callers
		// outside DorroRa.Service (SpecialOfferPopupController) reach it through MPServiceFacade.Network.
		Task<MPServiceResult> Request<T>(string serviceName) => Request(serviceName, "{}");
	}

	public enum MPServiceResultCode
	{
		Success = 0,
		// linkFacebook reports its success under this name.
		NoError = Success,

		ServiceUnavailable,
		InvalidUserSession,
		NoHandler,
		ServicePrerequisiteFailed,

		GameServerLoginFailed,
		EnterLobbyFailed,
		WithdrawFailed,
		LoadConfigFailed,
		ConfigNotRevisioned,
		LobbyInfoFailed,

		CoinShopFailed,
		PurchaseCoinFailed,
		PurchaseConsumeFailed,
		LinkFacebookFailed,
		UnlinkFacebookFailed,

		SendHeartGiftFailed,
		SendHeartRequestFailed,
		AcceptMailFailed,
		MailListFailed,
		GetFacebookFriendsIDFailed,
		GetHeartRequestedFailed,
		GetHeartSentFailed,

		ItemSyncFailed,
		ZoneStageSyncFailed,
		AchievementSyncFailed,
		ConstellationCollectionSyncFailed,
		GameDataSyncFailed,
		InvalidPlayerContext,

		InvalidStageNo,
		InvalidZoneNo,
		NotEnoughHeartItem,
		NotEnoughPreGameItem,
		NotEnoughIngameItem,
		NotEnoughItem,
		InvalidItemId,
		InvalidProductId,
		InvalidBuyItemId,

		InvalidStageSessionState,
		InvalidStageSessionSequence,
		InvalidStageContinueSequence,
		AlreadyOpenedZone,
		ZoneNotCompleted,

		InvalidAchievementType,
		NotAchieved,
		AlreadyReceivedReward,
		InvalidTransportId,
		InvalidMailId,
		MailExpired,
		InvalidZoneCollectionType,
		AlreadyReceivedZoneCollectionReward,
		InvalidEventId,
	}
}
