using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorroRa.Network;
using DorroRa.Service.Contents;
using UnityEngine;

#pragma warning disable CS1998
namespace DorroRa.Service
{
	public partial class MPServiceFacade
	{
		/// <summary>
		/// What the facade knows of the server copy: whether the last full sync went through.
		/// </summary>
		public static class Packet
		{
			public static bool HasValidatedSync { get; internal set; }
		}
	}

	/// <summary>
	/// The facade-level services that the lobby and login code send through MPServiceFacade. Each
	/// chains the platform (Gamebase), the network (game server) and the game (local data) layers.
	/// </summary>
	public class MPServiceFacadeHandler
	{
		private static IPlatformService Platform => MPServiceFacade.Platform;
		private static IMPService Network => MPServiceFacade.Network;
		private static GameService Game => MPServiceFacade.Game;

		private static MPServiceResult platformFailure(MPServiceResultCode code, PlatformRequestResult result)
		{
			return MPServiceResult.Fail(code, result.ErrorCode);
		}

		private static STAR_LanguageType language()
		{
			switch (Application.systemLanguage)
			{
				case SystemLanguage.Korean: return STAR_LanguageType.LANG_KO;
				case SystemLanguage.French: return STAR_LanguageType.LANG_FR;
				case SystemLanguage.Spanish: return STAR_LanguageType.LANG_ES;
				case SystemLanguage.Portuguese: return STAR_LanguageType.LANG_PT;
				case SystemLanguage.Thai: return STAR_LanguageType.LANG_TH;
				case SystemLanguage.Indonesian: return STAR_LanguageType.LANG_ID;
				default: return STAR_LanguageType.LANG_EN;
			}
		}

		private static async Task<MPServiceResult> syncAll()
		{
			var result = await Network.Request("SyncAll", new DataSync { ForceToServer = false });
			MPServiceFacade.Packet.HasValidatedSync = result.IsSuccess;
			// The inventory shows the items the sync brought (another device's, or the member signed in as).
			if (result.IsSuccess)
			{
				GameService.Inventory.SyncItemInfos();
			}
			return result;
		}

		/// <summary>
		/// Gamebase login, then the game server's session, the local player, the server's config
		/// and a full sync. The local data stays the player's own copy: a server that can't be
		/// reached leaves the login local.
		/// </summary>
		[ServiceHandler("login", 0, true)]
		public async Task<MPServiceResult> Login(string json)
		{
			var request = JsonUtility.FromJson<Login>(json);
			var platformResult = await Platform.Login(request.LoginType);
			if (!platformResult.IsSuccess)
			{
				return platformFailure(MPServiceResultCode.GameServerLoginFailed, platformResult);
			}

			var login = new Login
			{
				Token = Platform.Token,
				IsGuest = request.LoginType == LoginType.Guest,
				Version = Contents.Version.FromString(Application.version),
				OSType = MPServiceFacade.OSType,
				LoginType = request.LoginType,
				Language = language(),
				OSName = SystemInfo.operatingSystem,
				friendsList = new List<string>(),
				UserID = Platform.UserID,
			};

			var client = Singleton<ObservableNetworkClient>.Instance;
			client.Initialize();
			client.InitCommonURL(null);
			client.SetUserNo(login.UserID);

			var networkLogin = await Network.Request("Login", login);
			if (networkLogin.IsSuccess)
			{
				login = networkLogin.GetContents<Login>();
			}

			var initResult = await Game.Request("InitUserData", login);
			if (!initResult.IsSuccess)
			{
				return initResult;
			}

			if (networkLogin.IsSuccess)
			{
				var config = await Network.Request("LoadGameConfig");
				if (config.IsSuccess && !string.IsNullOrEmpty(config.Contents))
				{
					Config.load(config.Contents);
				}

				await syncAll();
			}

			return MPServiceResult.Success(login);
		}

		/// <summary>
		/// Adds the request's IdP (Facebook, or the device's Google / Game Center) to the logged-in
		/// member, and links a Facebook account on the game server; without a login, or when the
		/// account is another member's already, it logs in with it (as that member).
		/// </summary>
		[ServiceHandler("connectFB", 0, true)]
		public async Task<MPServiceResult> ConnectFacebook(string json)
		{
			if (!Platform.IsLoggedIn())
			{
				return await Login(json);
			}

			var request = JsonUtility.FromJson<Login>(json);
			var mapping = await Platform.AddMapping(request.LoginType);
			if (mapping.ErrorCode == 3302)
			{
				return await Login(json);
			}

			if (!mapping.IsSuccess)
			{
				return platformFailure(MPServiceResultCode.LinkFacebookFailed, mapping);
			}

			if (request.LoginType != LoginType.Facebook)
			{
				return MPServiceResult.Success();
			}

			var account = new FacebookAccount { FacebookId = Facebook.Unity.AccessToken.CurrentAccessToken?.UserId };
			return await Network.Request("linkFacebook", account);
		}

		[ServiceHandler("disconnectFB", 0, true)]
		public async Task<MPServiceResult> DisconnectFacebook(string json)
		{
			var logout = JsonUtility.FromJson<Logout>(json);
			var account = new FacebookAccount { FacebookId = Facebook.Unity.AccessToken.CurrentAccessToken?.UserId };
			var mapping = await Platform.RemoveMapping(logout.LoginType);
			if (!mapping.IsSuccess)
			{
				return platformFailure(MPServiceResultCode.UnlinkFacebookFailed, mapping);
			}

			if (logout.LoginType != LoginType.Facebook)
			{
				return MPServiceResult.Success();
			}

			// The next start is a guest one: the device forgets the Facebook login and the SDK's sign-in.
			Scene.SceneController.Instance.ActiveSceneHandler?.DeleteLoginHistory();
			return await Network.Request("unlinkFacebook", account);
		}

		/// <summary>
		/// After the network came back: NetworkService logs in again when the session was lost,
		/// and the sync brings both copies together.
		/// </summary>
		[ServiceHandler("restoreConnection")]
		public async Task<MPServiceResult> RestoreConnection(string json)
		{
			return await syncAll();
		}

		/// <summary>
		/// The Facebook friends (while the Facebook SDK is signed in), then their game accounts
		/// from the server (their progress handed to the lobby's friend slots) and the hearts
		/// already sent to or asked of them today.
		/// </summary>
		[ServiceHandler("updateFacebookFriend")]
		public async Task<MPServiceResult> UpdateFacebookFriend(string json)
		{
			var userData = Singleton<UserManager>.Instance.userData;
			var refreshed = new TaskCompletionSource<string>();
			userData.RefreshFacebookConnection(id => refreshed.TrySetResult(id));
			await refreshed.Task;
			var ids = new FacebookFriendsIDMap { FacebookIDList = userData.FriendsFacebookIDs.ToList() };
			var profiles = await Network.Request("GetFriendsIDs", ids);
			if (!profiles.IsSuccess)
			{
				return profiles;
			}

			if (!string.IsNullOrEmpty(profiles.Contents))
			{
				var map = profiles.GetContents<FacebookFriendsIDMap>();
				var friends = new List<Data.FriendInfo>();
				for (var i = 0; i < map.FacebookIDList.Count && i < map.ProfileList.Count; i++)
				{
					var p = map.ProfileList[i];
					userData.SetFacebookFriendsGameUserID(map.FacebookIDList[i], p.UserID, p.LastStageNo, p.TransportID);
					if (!string.IsNullOrEmpty(p.UserID))
						friends.Add(new Data.FriendInfo { userNo = p.UserID, repoCarItemId = (int)p.TransportID, clearStageNo = p.LastStageNo });
				}
				Scene.SceneController.Common?.UpdateFacebookFriendList(friends);
				// The lobby's planets drew their friend slots before the friends came: they draw them again.
				if (Scene.SceneController.Lobby != null)
					foreach (var chapter in Singleton<ChapterManager>.Instance.GetChapterListView.GetComponentsInChildren<ChapterController>())
						if (chapter.GetChapterInfoData != null)
							chapter.GetComponentInChildren<FacebookStageUI>(true)?.UpdateFacebookFriendsRanking(chapter.GetChapterInfoData.ChapterId);
			}

			var sent = await Network.Request("AlreadyHeartSentFriends");
			if (!sent.IsSuccess)
			{
				return sent;
			}

			return await Network.Request("AlreadyHeartRequestedFriends");
		}

		private static MailType localMailType(STAR_MailType type)
		{
			switch (type)
			{
				case STAR_MailType.MAIL_TP_FRIEND_GIFT: return MailType.FriendGift;
				case STAR_MailType.MAIL_TP_FRIEND_GIFT_REQ: return MailType.FriendGiftReq;
				case STAR_MailType.MAIL_TP_FRIEND_HEART_REQ: return MailType.FriendReqHeart;
				default: return (MailType)(int)type;
			}
		}

		private static STAR_MailType serverMailType(int type)
		{
			switch ((MailType)type)
			{
				case MailType.FriendGift: return STAR_MailType.MAIL_TP_FRIEND_GIFT;
				case MailType.FriendGiftReq: return STAR_MailType.MAIL_TP_FRIEND_GIFT_REQ;
				case MailType.FriendReqHeart: return STAR_MailType.MAIL_TP_FRIEND_HEART_REQ;
				default: return (STAR_MailType)type;
			}
		}

		private static bool isFriendMail(int type)
		{
			return (MailType)type == MailType.FriendGift || (MailType)type == MailType.FriendGiftReq || (MailType)type == MailType.FriendReqHeart;
		}

		/// <summary>
		/// Reports the server's gift mails that this device holds, then stores each mail of the
		/// server that is new here in the local mailbox.
		/// </summary>
		[ServiceHandler("syncMailList")]
		public async Task<MPServiceResult> SyncMailList(string json)
		{
			var player = Repository.Data.player;
			if (player == null)
			{
				return MPServiceResult.Fail(MPServiceResultCode.InvalidPlayerContext);
			}

			var sync = new SyncMail
			{
				Mails = player.received_mails.Where(m => m.sequence > 0 && !isFriendMail(m.mail_type)).Select(m => new Mail
				{
					MailSeq = m.sequence,
					MailType = serverMailType(m.mail_type),
					EndDate = m.expire_date,
					RecvDate = m.recv_date,
					Description = m.msg,
					AttachedItem = new Data.Item((ItemId)m.item_type, m.item_free_count, m.item_charged_count),
					SendUserNo = m.from,
					SendDate = m.sent_date,
					KeepInfinite = m.keep_infinite != 0,
				}).ToList()
			};

			var result = await Network.Request("GetMailList", sync);
			if (!result.IsSuccess)
			{
				return result;
			}

			var mails = result.GetContents<SyncMail>().Result.Mails ?? new List<Mail>();
			foreach (var mail in mails.Where(m => !player.received_mails.Any(r => r.sequence == m.MailSeq)))
			{
				var added = await Game.Request("AddMail", new AddMail
				{
					Sender = mail.SendUserNo,
					Receiver = Platform.UserID,
					MailType = localMailType(mail.MailType),
					Message = mail.Description,
					AttachedItem = mail.AttachedItem,
					SentDate = mail.SendDate,
					ExpireDate = mail.EndDate,
					KeepInfinitely = mail.KeepInfinite,
				});
				if (!added.IsSuccess)
				{
					return added;
				}

				// AddMail keeps no server sequence: tie the new local mail to the server's one.
				player.received_mails.Last().sequence = mail.MailSeq;
			}

			Repository.Data.save();
			GameService.MailBox.SyncMailBox();
			return result;
		}

		/// <summary>
		/// A friend's mail is accepted on the server first; the item is then given locally.
		/// </summary>
		[ServiceHandler("receiveMail", 0, true)]
		public async Task<MPServiceResult> ReceiveMail(string json)
		{
			var request = JsonUtility.FromJson<ReceiveMail>(json);
			var mail = Repository.Data.player?.received_mails.FirstOrDefault(m => m.id == request.Guid);
			if (mail != null && mail.sequence > 0 && isFriendMail(mail.mail_type))
			{
				var accepted = await Network.Request("AcceptMail", new AcceptMail { MailSeq = mail.sequence });
				if (!accepted.IsSuccess)
				{
					return accepted;
				}
			}

			return await Game.Request("ReceiveMail", json);
		}

		[ServiceHandler("sendHeart", 0, true)]
		public async Task<MPServiceResult> SendHeart(string json)
		{
			return await Network.Request("SendHearts", json);
		}

		[ServiceHandler("sendHeartRequest", 0, true)]
		public async Task<MPServiceResult> SendHeartRequest(string json)
		{
			return await Network.Request("SendHeartRequests", json);
		}

		private static IAPInfo iapInfo(PurchasableItemsResult catalog, string productId)
		{
			var item = catalog.purchasableItems == null ? null : catalog.Find(productId);
			return item == null ? default(IAPInfo)
				: new IAPInfo { Currency = item.currency, Price = item.price, ItemName = item.itemName, ItemSeq = item.itemSeq };
		}

		/// <summary>
		/// The server's coin shop with each product's store price from the platform's catalog.
		/// </summary>
		[ServiceHandler("queryCoinShopItemList", 0, true)]
		public async Task<MPServiceResult> QueryCoinShopItemList(string json)
		{
			return await queryShop("EnterCoinShop", json);
		}

		[ServiceHandler("querySpecialOfferShopItemList", 0, true)]
		public async Task<MPServiceResult> QuerySpecialOfferShopItemList(string json)
		{
			return await queryShop("EnterSpecialOfferShop", json);
		}

		private static async Task<MPServiceResult> queryShop(string serviceName, string json)
		{
			var catalog = await Platform.UpdatePurchasableItemList();
			if (!catalog.Result.IsSuccess)
			{
				return platformFailure(MPServiceResultCode.CoinShopFailed, catalog.Result);
			}

			var shopResult = await Network.Request(serviceName, string.IsNullOrEmpty(json) ? "{}" : json);
			if (!shopResult.IsSuccess)
			{
				return shopResult;
			}

			var shop = shopResult.GetContents<CoinShop>();
			var coins = shop.ResultData.CoinProduct ?? new List<CoinShopProduct>();
			for (var i = 0; i < coins.Count; i++)
			{
				var p = coins[i];
				p.iapInfo = iapInfo(catalog, p.ProductId);
				coins[i] = p;
			}

			var packages = shop.ResultData.PackageProduct ?? new List<CoinShopPackageProduct>();
			for (var i = 0; i < packages.Count; i++)
			{
				var p = packages[i];
				p.iapInfo = iapInfo(catalog, p.ProductId);
				packages[i] = p;
			}

			shop.ResultData.CoinProduct = coins;
			shop.ResultData.PackageProduct = packages;
			return MPServiceResult.Success(shop);
		}

		/// <summary>
		/// The store's payment first; only a paid purchase reaches the game server, which confirms
		/// it and adds the goods to the items it holds, which the item sync then brings down.
		/// </summary>
		[ServiceHandler("purchaseCoin", 0, true)]
		public async Task<MPServiceResult> PurchaseCoin(string json)
		{
			var purchase = JsonUtility.FromJson<PurchaseCoin>(json);
			var payment = await Platform.RequestPurchase(purchase.MarketItemSeq);
			if (!payment.IsSuccess)
			{
				return platformFailure(MPServiceResultCode.PurchaseCoinFailed, payment);
			}

			var bought = await Network.Request("BuyCoin", json);
			if (!bought.IsSuccess)
			{
				return bought;
			}

			purchase = bought.GetContents<PurchaseCoin>();
			// The server adds the goods to the items it holds: they are brought up to date first, and read back after.
			await Network.Request("SyncItemInven", new DataSync { ForceSyncDirty = true });
			var confirmed = await Network.Request("PostprocessCoinPurchase", new PostprocessPurchase { IncludeIncompletedPurchases = false });
			if (!confirmed.IsSuccess)
			{
				return confirmed;
			}

			purchase.PurchasedProducts = confirmed.GetContents<PostprocessPurchase>().PurchasedProducts;
			var sync = await Network.Request("SyncItemInven", new DataSync { ForceToServer = true });
			if (!sync.IsSuccess)
			{
				return sync;
			}

			GameService.Inventory.SyncItemInfos();
			return MPServiceResult.Success(purchase);
		}

		/// <summary>The game's ChangeRepoTransport, then the game data sync that carries the vehicle.</summary>
		[ServiceHandler("changeTransport", 0, true)]
		public async Task<MPServiceResult> ChangeTransport(string json)
		{
			var result = await Game.Request("ChangeRepoTransport", json);
			if (!result.IsSuccess)
			{
				return result;
			}

			await Network.Request("SyncGameData", new DataSync { ForceToServer = false });
			return result;
		}
	}
}
