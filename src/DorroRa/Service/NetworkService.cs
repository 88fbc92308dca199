/*
 * Turns named string requests that carry JSON contents into XDR messages for the game server and
 * maps the replies back into MPServiceResult values, often by updating the parsed contents object
 * or the local game-data context. dispatch is the single router: it remembers the most recent
 * Login contents, replays a login when the session has been lost, and makes sure the lobby has
 * been entered before routing to a handler. Every server call goes through networkRequest, which
 * turns an observable reply into an awaited Response and clears IsSessionValid when the server
 * reports a not-logged-in account. The sync handlers share one pattern: read a stored sync date
 * for their category, send locally revisioned records, apply the records the server returns to the
 * active context, store the new sync date and save the repository.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MiniJSON;
using DorroRa.Data;
using DorroRa.Network;
using DorroRa.Service.Contents;
using DorroRa.Util;
using UniRx;
using UnityEngine;
using XDR;

namespace DorroRa.Service
{
	public partial class NetworkService : Singleton<NetworkService>, IMPService
	{
		public NetworkService()
		{
		}

		#region Properties

		/// <summary>
		/// Set to true by login once the server accepts it, and back to false by networkRequest
		/// when any reply carries ERR_NOT_LOGINED_ACCOUNT; dispatch reads it to decide whether to
		/// replay the stored login first.
		/// </summary>
		public bool IsSessionValid { get; private set; }

		/// <summary>
		/// Starts true; loadGameConfig returns success without contacting the server when it is
		/// false.
		/// </summary>
		private bool needToFetchConfig { get; set; } = true;

		/// <summary>
		/// Written by every enterLobby call, success or failure, so a failed lobby entry is retried
		/// by the next dispatched request.
		/// </summary>
		private bool enterLobbySucceeded { get; set; }
		/// <summary>
		/// Only checks that some network is reachable, not that the game server answers; dispatch
		/// refuses every request when this is false.
		/// </summary>
		public bool IsServiceAvailable => Application.internetReachability != NetworkReachability.NotReachable;


		#endregion


		#region Public Methods
		

		/// <summary>
		/// Every request passes through three gates in order: reachability, session restore by
		/// replaying loginContents, and a one-time lobby entry. Only then is the name matched to a
		/// handler. Names are compared with case, so getPlayStatus, linkFacebook and unlinkFacebook
		/// must be sent with a lower-case first letter while the rest start upper-case; an unknown
		/// name yields NoHandler.
		/// </summary>
		private async Task<MPServiceResult> dispatch(string serviceName, string contents)
		{
			if (!IsServiceAvailable)
			{
				// Nothing is queued when offline; the caller receives ServiceUnavailable at once.
				return MPServiceResult.Fail(MPServiceResultCode.ServiceUnavailable, 999);
			}
			
			// Storing the contents before any other step lets later requests rebuild the session
			// and enter the lobby with the same login data.
			if (string.Equals(serviceName, "Login"))
			{
				loginContents = contents;
			}
			
			// If session is not valid and request is not login, then send login(restore session) first.
			if (!IsSessionValid && !string.Equals(serviceName, "Login"))
			{
				// A session cannot be restored before any Login has been dispatched, because there
				// is no stored login data to replay.
				if (string.IsNullOrEmpty(loginContents))
				{
					return MPServiceResult.Fail(MPServiceResultCode.InvalidUserSession, 999);
				}

				// login itself marks the session valid and asks for the lobby, so a successful
				// replay usually leaves enterLobbySucceeded set before the check below.
				var loginResult = await login(loginContents);
				if (!loginResult.IsSuccess)
				{
					// If server can't restore user session, it means server will treat user request as user not logged in.
					// So enterLobby operation can't be succeeded. 
					return MPServiceResult.Fail(MPServiceResultCode.InvalidUserSession, 999);
				}
			}
			
			// Skipped for EnterLobby so that request does not run the lobby entry twice. For a
			// Login request while the session is still valid, this enters the lobby with the
			// previous login data before the new login runs.
			if (IsSessionValid && !enterLobbySucceeded && !string.Equals(serviceName, "EnterLobby"))
			{
				// Uses loginContents rather than this request's contents, because enterLobby
				// parses its argument as Login to read the friends list.
				var res = await enterLobby(loginContents);
				if (!res.IsSuccess) return res;
			}

			switch (serviceName)
			{
				case "Login":
					return await login(contents);
				case "Withdraw":
					return await withdraw(contents);
				case "EnterLobby":
					return await enterLobby(contents);
				case "LoadGameConfig":
					return await loadGameConfig(contents);
				case "EnterCoinShop":
					return await enterCoinShop(contents);
				case "EnterSpecialOfferShop":
					return await enterSpecialOfferShop(contents);
				case "AlreadyHeartRequestedFriends":
					return await alreadyHeartRequestedFriends(contents);
				case "AlreadyHeartSentFriends":
					return await alreadyHeartSentFriends(contents);
				case "GetFriendsIDs":
					return await getFriendsIDs(contents);
				case "SendHearts":
					return await sendHearts(contents);
				case "SendHeartRequests":
					return await sendHeartRequests(contents);
				case "AcceptMail":
					return await acceptMail(contents);
				case "BuyCoin":
					return await buyCoin(contents);
				case "PostprocessCoinPurchase":
					return await postprocessCoinPurchase(contents);
				case "GetLobbyInfo":
					return await getLobbyInfo(contents);
				case "getPlayStatus":
					return await getPlayStatus(contents);
				case "GetMailList":
					return await syncMailList(contents);
				case "SyncAll":
					return await syncAll(contents);
				case "SyncAllUserData":
					return await syncAllUserData(contents);
				case "SyncItemInven":
					return await syncItemInven(contents);
				case "SyncZoneAndStages":
					return await syncZoneAndStages(contents);
				case "SyncAchievement":
					return await syncAchievements(contents);
				case "SyncConstellationCollection":
					return await syncConstellationCollections(contents);
				case "SyncGameData":
					return await syncGameData(contents);
				case "SyncAllLogs":
					return await syncAllLogs(contents);
				case "SyncItemInvenLogs":
					return await syncItemInvenLogs(contents);
				case "SyncStageLogs":
					return await syncStageLogs(contents);
				case "SyncBonusStageLogs":
					return await syncBonusStageLogs(contents);
				case "SyncAchievementLogs":
					return await syncAchievementLogs(contents);
				case "linkFacebook":
					return await linkFacebook(contents);
				case "unlinkFacebook":
					return await unlinkFacebook(contents);
				default:
					return MPServiceResult.Fail(MPServiceResultCode.NoHandler, 999);
			}
			
		}

		#endregion


		#region Private Methods

		/// <summary>
		/// Typed wrapper around one reply: the server error code and message plus the decoded
		/// message of the expected type. Only ErrorCode decides success.
		/// </summary>
		private struct RequestResult<T> where T : XDR.IMessage
		{
			public STAR_ErrCode ErrorCode;
			public string ErrorMessage;
			public T Result;
			public bool IsSuccess => ErrorCode == STAR_ErrCode.ERR_SUCCESS;
		}


		/// <summary>
		/// Sends an arbitrary XDR request through networkRequest and copies the error code, error
		/// message and typed message out of the reply, so callers check IsSuccess instead of
		/// calling HasError.
		/// </summary>
		private async Task<RequestResult<TResult>> request<TResult>(IMessage request) where TResult : XDR.IMessage
		{
			var response =
				await networkRequest(() => Singleton<ObservableNetworkClient>.Instance.SendRequest(request));
			var res = new RequestResult<TResult>
			                        {
				                        ErrorCode = response.ErrorCode(),
				                        ErrorMessage = response.ErrorMessage(),
				                        Result = response.GetMessage<TResult>()
			                        };

			return res;
		}

		/// <summary>
		/// Bridges the observable client to async code with a TaskCompletionSource that is
		/// completed by the first reply or by an error. A stream error becomes a synthetic Response
		/// whose header holds ERR_SERVER_INTERNAL_ERROR, so callers see an ordinary failed response
		/// instead of an exception.
		/// </summary>
		private async Task<Network.Response> networkRequest(Func<IObservable<Network.Response>> reqFunc)
		{
			var reqCompletion = new TaskCompletionSource<Network.Response>();

			reqFunc().Subscribe(r =>
			                    {
				                    reqCompletion.SetResult(r);
			                    },
			                    ex =>
			                    {
				                    reqCompletion.SetResult(new Network.Response
				                                            {
					                                            header = new STAR_RES_Header
					                                                     {
						                                                     errCode = (int) STAR_ErrCode.ERR_SERVER_INTERNAL_ERROR
					                                                     }
				                                            });
			                    });

			var r = await reqCompletion.Task;
			// This is the one place where a lost server session is detected; every handler that
			// calls the server passes through here, so the next dispatch replays the login.
			if (r.HasError() && r.header.errCode == (int) STAR_ErrCode.ERR_NOT_LOGINED_ACCOUNT)
			{
				IsSessionValid = false;
			}

			return r;
		}

		#endregion


		#region IMPService Impl

		/// <summary>
		/// Links the Facebook ID read from contents by sending a one-entry map keyed by the
		/// FACEBOOK link type cast to sbyte. The original contents are returned unchanged; only the
		/// code shows whether the link worked.
		/// </summary>
		private async Task<MPServiceResult> linkFacebook(string contents)
		{
			var fbacc = JsonUtility.FromJson<FacebookAccount>(contents);

			var res = await request<STAR_RES_TX_LinkAccount>(new STAR_REQ_TX_LinkAccount
			                                                 {
				                                                 idPInfoMap = new Dictionary<sbyte, string>
				                                                              {
					                                                              [(sbyte) LinkAccountType.FACEBOOK] = fbacc.FacebookId
				                                                              }
			                                                 });

			return new MPServiceResult
			       {
				       Code = res.IsSuccess ? MPServiceResultCode.NoError : MPServiceResultCode.LinkFacebookFailed,
				       Contents = contents
			       };
		}

		/// <summary>
		/// Mirror of linkFacebook, using the unlink request and UnlinkFacebookFailed; contents are
		/// returned unchanged in both outcomes.
		/// </summary>
		private async Task<MPServiceResult> unlinkFacebook(string contents)
		{
			var fbacc = JsonUtility.FromJson<FacebookAccount>(contents);

			var res = await request<STAR_RES_TX_UnlinkAccount>(new STAR_REQ_TX_UnlinkAccount
			                                                 {
				                                                 idPInfoMap = new Dictionary<sbyte, string>
				                                                              {
					                                                              [(sbyte) LinkAccountType.FACEBOOK] = fbacc.FacebookId
				                                                              }
			                                                 });

			return new MPServiceResult
			       {
				       Code = res.IsSuccess ? MPServiceResultCode.NoError : MPServiceResultCode.UnlinkFacebookFailed,
				       Contents = contents
			       };
		}


		/// <summary>
		/// Picks one of two purchase requests. Special-offer products send only the product ID;
		/// other products also send ProductSeq. On success both paths write the product ID from the
		/// server reply back into the parsed object and return it re-serialized; on failure the
		/// original contents come back with PurchaseCoinFailed.
		/// </summary>
		private async Task<MPServiceResult> buyCoin(string contents)
		{
			var purchaseCoin = JsonUtility.FromJson<PurchaseCoin>(contents);

			if (purchaseCoin.IsSpecialOfferProduct)
			{
				var request = new STAR_REQ_TX_BuySpecialOfferProduct
				{
					productId = purchaseCoin.ProductId,
				};
				var soRes = await this.request<STAR_RES_TX_BuySpecialOfferProduct>(request);
				if(!soRes.IsSuccess)
				{
					return new MPServiceResult
					{
						Code = MPServiceResultCode.PurchaseCoinFailed,
						Contents = contents
					};
				}
				// The server's product ID replaces the requested one before the object is
				// serialized back to JSON.
				purchaseCoin.ProductId = soRes.Result.productId;
				return MPServiceResult.Success(JsonUtility.ToJson(purchaseCoin));
			}

			var res = await request<STAR_RES_TX_BuyCoin>(new STAR_REQ_TX_BuyCoin
			                                             {
				                                             productId = purchaseCoin.ProductId,
				                                             productSeq = purchaseCoin.ProductSeq
			                                             });

			if (!res.IsSuccess)
			{
				return new MPServiceResult
				{
					Code = MPServiceResultCode.PurchaseCoinFailed,
					Contents = contents
				};
			}

			purchaseCoin.ProductId = res.Result.productId;
			

			// Why does this function return modified contents without adding some data??
			return MPServiceResult.Success(JsonUtility.ToJson(purchaseCoin));
		}

		/// <summary>
		/// Asks the server to confirm market purchases, with checkForMissing taken from
		/// IncludeIncompletedPurchases, then replaces PurchasedProducts with one entry per purchase
		/// in the reply, carrying its product ID and canBuyMore flag.
		/// </summary>
		private async Task<MPServiceResult> postprocessCoinPurchase(string contents)
		{
			var postProcessCoinPurchase =
				JsonUtility.FromJson<PostprocessPurchase>(contents);

			var res =
				await request<STAR_RES_TX_ConfirmBuyProductMarketProcess>(new STAR_REQ_TX_ConfirmBuyProductMarketProcess
				                                                          {
					                                                          checkForMissing =
						                                                          postProcessCoinPurchase.
							                                                          IncludeIncompletedPurchases
				                                                          });

			if (!res.IsSuccess)
			{
				return MPServiceResult.Fail(MPServiceResultCode.PurchaseConsumeFailed, 999);
			}

			postProcessCoinPurchase.PurchasedProducts =
				res.Result.purchaseList.Select(p => new ProductList
				                                    {
					                                    ProductId = p.productId,
					                                    CanBuyMore = p.canBuyMore
				                                    }).ToList();
			// Why does this function return modified contents without adding some data??
			return MPServiceResult.Success(JsonUtility.ToJson(postProcessCoinPurchase));
		}

		/// <summary>
		/// Requests the lobby main info and then the event main info, stopping with LobbyInfoFailed
		/// at the first failure. Neither reply's payload is copied into lobbyInfo; the parsed
		/// contents are returned re-serialized as they came in.
		/// </summary>
		private async Task<MPServiceResult> getLobbyInfo(string contents)
		{
			var lobbyInfo =
				JsonUtility.FromJson<LobbyInfo>(contents);
			var res0 = await request<STAR_RES_GetLobbyMainInfo>(new STAR_REQ_GetLobbyMainInfo());
			if (!res0.IsSuccess)
			{
				return MPServiceResult.Fail(MPServiceResultCode.LobbyInfoFailed, 999);
			}

			var res1 = await request<STAR_RES_GetEventMainInfo>(new STAR_REQ_GetEventMainInfo());
			if (!res1.IsSuccess)
			{
				return MPServiceResult.Fail(MPServiceResultCode.LobbyInfoFailed, 999);
			}

			return MPServiceResult.Success(JsonUtility.ToJson(lobbyInfo));
		}

		/// <summary>
		/// Maps the client login type to the server's type, resets the client transaction state,
		/// sends the login, and on success marks the session valid and copies the server's config
		/// version and revision into the returned Login object.
		/// </summary>
		private async Task<MPServiceResult> login(string contents)
		{
			var login =
				JsonUtility.FromJson<Login>(contents);

			// Any login type other than Google, GameCenter or Facebook is sent as GUEST.
			STAR_LoginType serverLoginType = STAR_LoginType.GUEST;
			switch (login.LoginType)
			{
				case LoginType.Google:
					serverLoginType = STAR_LoginType.GOOGLE_PLAY;
					break;
				case LoginType.GameCenter:
					serverLoginType = STAR_LoginType.GAME_CENTER;
					break;
				case LoginType.Facebook:
					serverLoginType = STAR_LoginType.FACEBOOK;
					break;
			}

			// Runs before the login request so the new session does not continue the previous
			// transaction state.
			Singleton<ObservableNetworkClient>.Instance.ResetTransaction();

			var response =
				await networkRequest(() => Singleton<ObservableNetworkClient>.Instance.ReqLogin(
					                                          login.Token,
					                                          login.IsGuest,
					                                          login.Version.Major,
					                                          login.Version.Minor, 
					                                          login.Version.BuildNumber,
					                                          login.OSType,
					                                          serverLoginType,
					                                          login.Language,
					                                          login.OSName));

			if (response.HasError())
			{
				return MPServiceResult.Fail(MPServiceResultCode.GameServerLoginFailed, 999);
			}

			// Set before the lobby request below, so that request passes dispatch's session gate
			// instead of replaying this login.
			IsSessionValid = true;

			var res = response.GetMessage<STAR_RES_Login>();
			login.ConfigVersion = res.configVersion;
			login.ConfigRevision = res.configRevision;

			// Login reports success whatever this lobby request returns; a failed entry leaves
			// enterLobbySucceeded false, so dispatch retries it on the next request.
			await Request("EnterLobby", contents);
			return MPServiceResult.Success(login);
		}

		/// <summary>
		/// Sends the withdraw request; contents are not read, and success carries no payload.
		/// </summary>
		private async Task<MPServiceResult> withdraw(string contents)
		{
			var response =
				await networkRequest(() => Singleton<ObservableNetworkClient>.Instance.ReqTxWithdraw());

			if (response.HasError())
			{
				return MPServiceResult.Fail(MPServiceResultCode.WithdrawFailed, 999);
			}

			return MPServiceResult.Success();
		}

		/// <summary>
		/// Parses contents as Login only to pass its friends list to the server. The outcome is
		/// stored in enterLobbySucceeded before returning, which controls whether dispatch calls
		/// this method again.
		/// </summary>
		private async Task<MPServiceResult> enterLobby(string contents)
		{
			var login = JsonUtility.FromJson<Login>(contents);
			var r = await request<STAR_RES_TX_EnterLobby>(new STAR_REQ_TX_EnterLobby
			                                              {
				                                              friendNoList =
					                                              login.friendsList
			                                              });

			enterLobbySucceeded = r.IsSuccess;

			if (!r.IsSuccess)
			{
				return MPServiceResult.Fail(MPServiceResultCode.EnterLobbyFailed, 999);
			}

			return MPServiceResult.Success();
		}

		/// <summary>
		/// Sends a heart gift to each friend ID in contents and, on success, returns the parsed
		/// object as it came in.
		/// </summary>
		private async Task<MPServiceResult> sendHearts(string contents)
		{
			var data = JsonUtility.FromJson<SendHeartToFriends>(contents);
			var response =
				await
					networkRequest(
						() => Singleton<ObservableNetworkClient>.Instance.ReqTxSendHeartGiftList(data.FriendUserIDs));

			if (response.HasError())
			{
				return MPServiceResult.Fail(MPServiceResultCode.SendHeartGiftFailed, 999);
			}

			return MPServiceResult.Success(data);
		}

		/// <summary>
		/// Same flow as sendHearts but sends heart requests, failing with SendHeartRequestFailed.
		/// </summary>
		private async Task<MPServiceResult> sendHeartRequests(string contents)
		{
			var data = JsonUtility.FromJson<SendHeartToFriends>(contents);
			var response =
				await
					networkRequest(
						() =>
						Singleton<ObservableNetworkClient>.Instance.ReqTxSendHeartRequestList(data.FriendUserIDs));

			if (response.HasError())
			{
				return MPServiceResult.Fail(MPServiceResultCode.SendHeartRequestFailed, 999);
			}
			return MPServiceResult.Success(data);
		}

		/// <summary>
		/// Accepts one friend mail by sequence number and stores the server's copy of that mail in
		/// AcceptedMail of the parsed object.
		/// </summary>
		private async Task<MPServiceResult> acceptMail(string contents)
		{
			var data = JsonUtility.FromJson<AcceptMail>(contents);
			var response =
				await networkRequest(() =>
					Singleton<ObservableNetworkClient>.Instance.SendRequest(new STAR_REQ_TX_AcceptFriendMail
					                                                        {
						                                                        mailSeq = data.MailSeq
					                                                        }));

			if (response.HasError())
			{
				return MPServiceResult.Fail(MPServiceResultCode.AcceptMailFailed, 999);
			}

			var res = response.GetMessage<STAR_RES_TX_AcceptFriendMail>();

			var acceptedMail = res.acceptedMail;

			// A mailRemainMSec of -1 marks a mail with no expiry; the end date is converted from
			// epoch milliseconds.
			data.AcceptedMail = new Mail
			                    {
				                    MailSeq = acceptedMail.mailSeq,
				                    MailType = (STAR_MailType) acceptedMail.mailType,
				                    EndDate = acceptedMail.mailEndDate.FromEpochMilliseconds(),

				                    AttachedItem = new Data.Item((ItemId)acceptedMail.rewardItemId,
				                                                acceptedMail.rewardItemFreeCount,
				                                                acceptedMail.rewardItemChargeCount),

				                    KeepInfinite = acceptedMail.mailRemainMSec == -1,
				                    SendUserNo = acceptedMail.sendUserNo
			                    };
			return MPServiceResult.Success(data);
		}

		/// <summary>
		/// Sends the client's current mail list to get gift mails, then asks for friend mails; both
		/// must succeed. Result.Mails is rebuilt from scratch, gift mails first and friend mails
		/// after.
		/// </summary>
		private async Task<MPServiceResult> syncMailList(string contents)
		{
			var data = JsonUtility.FromJson<SyncMail>(contents);

			// Each local mail is flattened into the wire form: dates become epoch milliseconds,
			// the attached item is split into ID, free count and charged count, and KeepInfinite
			// becomes an sbyte of 1 or 0.
			var gifts = await networkRequest(() =>
				Singleton<ObservableNetworkClient>.Instance.ReqGetGiftMailList(data.Mails.Select(m => new STAR_ST_Mail
				                                                                                      {
					                                                                                      mailSeq = m.MailSeq,
					                                                                                      mailType =
						                                                                                      (int)
						                                                                                      m.MailType,
					                                                                                      mailEndDate =
						                                                                                      m.EndDate.GetEpochMilliseconds(),
					                                                                                      mailRecvDate =
						                                                                                      m.RecvDate.GetEpochMilliseconds(),
					                                                                                      mailDesc =
						                                                                                      m.Description,
					                                                                                      rewardItemId =
						                                                                                      (int)
						                                                                                      m.AttachedItem.
							                                                                                      Id,
					                                                                                      rewardItemFreeCount
						                                                                                      =
						                                                                                      m.
							                                                                                      AttachedItem.
							                                                                                      FreeCount,
					                                                                                      rewardItemChargeCount
						                                                                                      =
						                                                                                      m.
							                                                                                      AttachedItem.
							                                                                                      ChargedCount,
					                                                                                      sendUserNo =
						                                                                                      m.SendUserNo,
					                                                                                      sendDate =
						                                                                                      m.SendDate.GetEpochMilliseconds(),
					                                                                                      keepInfinite =
						                                                                                      (sbyte
							                                                                                      )
						                                                                                      (m.KeepInfinite
							                                                                                       ? 1
							                                                                                       : 0)
				                                                                                      }).ToList()));

			if (gifts.HasError())
			{
				return MPServiceResult.Fail(MPServiceResultCode.MailListFailed, 999);
			}

			var isFriendResponse =
				await
					networkRequest(
						() => Singleton<ObservableNetworkClient>.Instance.ReqGetFriendMailList());

			if (isFriendResponse.HasError())
			{
				return MPServiceResult.Fail(MPServiceResultCode.MailListFailed, 999);
			}

			// Any mails already in Result are discarded; the list holds only what the server
			// returned.
			data.Result.Mails = new List<Mail>();

			var giftRes = gifts.GetMessage<STAR_RES_GetGiftMailList>();

			foreach (var g in giftRes.giftMailList)
			{
				// Gift mails carry a description but no sender number.
				data.Result.Mails.Add(new Mail
				                      {
					                      MailSeq = g.mailSeq,
					                      MailType = (STAR_MailType) g.mailType,
					                      Description = g.mailDesc,
					                      EndDate = g.mailEndDate.FromEpochMilliseconds(),
										  AttachedItem = new Data.Item((ItemId)g.rewardItemId,
					                                                    g.rewardItemFreeCount,
					                                                    g.rewardItemChargeCount),

										  KeepInfinite = g.mailRemainMSec == -1
				                      });
			}

			var friendRes = isFriendResponse.GetMessage<STAR_RES_GetFriendMailList>();

			foreach (var f in friendRes.friendMailList)
			{
				// Friend mails carry a sender number but no description.
				data.Result.Mails.Add(new Mail
				                      {
					                      MailSeq = f.mailSeq,
					                      MailType = (STAR_MailType) f.mailType,
					                      EndDate = f.mailEndDate.FromEpochMilliseconds(),
										  AttachedItem = new Data.Item((ItemId)f.rewardItemId,
					                                                   f.rewardItemFreeCount,
					                                                   f.rewardItemChargeCount),
										  KeepInfinite = f.mailRemainMSec == -1,
					                      SendUserNo = f.sendUserNo
				                      });
			}

			return MPServiceResult.Success(data);
		}

		/// <summary>
		/// Looks up server profiles for a list of Facebook IDs and builds ProfileList in the same
		/// order as FacebookIDList.
		/// </summary>
		private async Task<MPServiceResult> getFriendsIDs(string contents)
		{
			var data = JsonUtility.FromJson<FacebookFriendsIDMap>(contents);

			// When there are no IDs, success is returned with no payload and no request is sent.
			if (data.FacebookIDList.IsNullOrEmpty())
			{
				return MPServiceResult.Success();
			}

			var getProfileResponse =
				await networkRequest(
					() =>
					Singleton<ObservableNetworkClient>.Instance.SendRequest(new STAR_REQ_GetProfileList
					                                                        {
						                                                        facebookNoList = data.FacebookIDList
					                                                        }));

			if (getProfileResponse.HasError())
			{
				return MPServiceResult.Fail(MPServiceResultCode.GetFacebookFriendsIDFailed, 999);
			}

			var res = getProfileResponse.GetMessage<STAR_RES_GetProfileList>();
			data.ProfileList = new List<FacebookFriendProfile>(data.FacebookIDList.Count);
			for (var i = 0; i < data.FacebookIDList.Count; i++)
			{
				// IDs missing from the reply fall back to an empty profile, so one entry is still
				// added per ID. For example, three IDs with one unknown give three profiles, the
				// unknown one holding default values.
				var res1 = res.profileMap.SafeGetValue(data.FacebookIDList[i], new STAR_ST_Profile());

				data.ProfileList.Add(new FacebookFriendProfile
				                     {
					                     UserID = res1.userNo,
					                     TransportID = (ItemId) res1.repCar,
					                     LastStageNo = res1.lastStageNo,
					                     CoinCount = res1.coinCount
				                     });
				Logger.Log($"[NetworkService] Friend's profile: {res1.userNo}, {res1.repCar}, {res1.lastStageNo}");
			}

			return MPServiceResult.Success(data);
		}

		/// <summary>
		/// Fetches the game config and accepts it only when it differs from the active context. A
		/// new version copies version and revision; the same version with a new revision copies
		/// only the revision. If both match, the result is ConfigNotRevisioned, so callers get a
		/// failure when nothing changed.
		/// </summary>
		private async Task<MPServiceResult> loadGameConfig(string contents)
		{
			if (!needToFetchConfig)
			{
				return MPServiceResult.Success();
			}

			var response =
				await networkRequest(() => Singleton<ObservableNetworkClient>.Instance.ReqLoadGameConfig());
			if (response.HasError())
			{
				return MPServiceResult.Fail(MPServiceResultCode.LoadConfigFailed, 999);
			}


			var configFetched = false;
			var res = response.GetMessage<STAR_RES_LoadGameConfig>();

			var context = GameDataHelper.GetActiveContext();
			if (context != null)
			{
				// Example: local "1.2" revision 5 against server "1.2" revision 6 takes the else
				// branch, stores revision 6, saves and returns the config JSON.
				if (!string.Equals(context.config_version, res.configVersion))
				{
					context.config_version = res.configVersion;
					context.config_revision = res.configRevision;
					configFetched = true;
				}
				else if (context.config_revision != res.configRevision)
				{
					context.config_revision = res.configRevision;
					configFetched = true;
				}
			}
			else
			{
				// The context is checked only after the server call, so a missing context still
				// costs one request.
				return MPServiceResult.Fail(MPServiceResultCode.InvalidPlayerContext, 999);
			}

			if (!configFetched)
			{
				return MPServiceResult.Fail(MPServiceResultCode.ConfigNotRevisioned, 999);
			}

			// The new version and revision are saved before the config JSON is handed back.
			Repository.Data.save();
			return MPServiceResult.Success(res.configJson);
		}

		/// <summary>
		/// Sends the player's current stage number and fills the result with package products only.
		/// CoinProduct is an empty list, ProductSeq is always 0 and View always true, since the
		/// reply is not read for those fields.
		/// </summary>
		private async Task<MPServiceResult> enterSpecialOfferShop(string contents)
		{
			var data = JsonUtility.FromJson<CoinShop>(contents);
			var res = await request<STAR_RES_EnterSpecialOfferShop>(new STAR_REQ_EnterSpecialOfferShop
			{
				stageNo = Singleton<UserManager>.Instance.userData.CurrentStageNo,
			});

			if (!res.IsSuccess)
			{
				return MPServiceResult.Fail(MPServiceResultCode.CoinShopFailed, 999);
			}

			data.ResultData = new CoinShop.Result
			{
				CoinProduct = new List<CoinShopProduct>(),
				PackageProduct = res.Result.packageProductList.Select(c =>
					new CoinShopPackageProduct
					{
						ProductId = c.productId,
						ProductSeq = 0,
						View = true,
						PackageItemList = c.packageItemList.Select(i =>
							new DorroRa.Data.Item((ItemId)i.itemId, i.itemCount)).ToList(),
					}
					).ToList()
			};

			return MPServiceResult.Success(data);
		}

		/// <summary>
		/// Maps the coin shop reply into CoinShop.Result: coin products keep original count, count
		/// and bonus rate; package products keep sequence, visibility and their item lists
		/// converted to Data.Item.
		/// </summary>
		private async Task<MPServiceResult> enterCoinShop(string contents)
		{
			var data = JsonUtility.FromJson<CoinShop>(contents);
			var response =
				await
					networkRequest(() => Singleton<ObservableNetworkClient>.Instance.ReqEnterCoinShop());

			if (response.HasError())
			{
				return MPServiceResult.Fail(MPServiceResultCode.CoinShopFailed, 999);
			}

			var res = response.GetMessage<STAR_RES_EnterCoinShop>();

			data.ResultData = new CoinShop.Result
			                  {
				                  CoinProduct = res.coinProductList.Select(c =>
				                                                            new CoinShopProduct
				                                                            {
					                                                            ProductId = c.productId,
					                                                            OriginalCount =
						                                                            c.coinOriginalCount,
					                                                            Count = c.coinCount,
					                                                            BonusRate = c.coinBonusRate
				                                                            }).ToList(),
				                  PackageProduct = res.coinPackageProductList.Select(c =>
				                                                                      new CoinShopPackageProduct
				                                                                      {
					                                                                      ProductId = c.productId,
					                                                                      ProductSeq =
						                                                                      c.productSeq,
					                                                                      View = c.productView,
					                                                                      PackageItemList =
						                                                                      c.packageItemList
						                                                                       .Select(
						                                                                               i =>
						                                                                               new Data.Item(
						                                                                                             (
						                                                                                              ItemId
						                                                                                              )
						                                                                                             i
							                                                                                              .itemId,
						                                                                                             i
							                                                                                              .itemCount))
						                                                                       .ToList()
					                                                                      }).ToList()
			                  };

			return MPServiceResult.Success(data);
		}

		/// <summary>
		/// Runs all user-data syncs and then all log syncs, returning the first failure or else the
		/// last log sync's result.
		/// </summary>
		private async Task<MPServiceResult> syncAll(string contents)
		{
			var r1 = await syncAllUserData(contents);
			if (!r1.IsSuccess)
			{
				return r1;
			}

			var r2 = await syncAllLogs(contents);
			if (!r2.IsSuccess)
			{
				return r2;
			}

			return r2;
		}

		/// <summary>
		/// Fixed order: item inventory, zones and stages, achievements, constellation collections,
		/// game data. The first failure stops the chain and is returned; later categories are not
		/// synced.
		/// </summary>
		private async Task<MPServiceResult> syncAllUserData(string contents)
		{
			var r1 = await syncItemInven(contents);
			if (!r1.IsSuccess)
			{
				return r1;
			}

			var r2 = await syncZoneAndStages(contents);
			if (!r2.IsSuccess)
			{
				return r2;
			}

			var r3 = await syncAchievements(contents);
			if (!r3.IsSuccess)
			{
				return r3;
			}

			var r4 = await syncConstellationCollections(contents);
			if (!r4.IsSuccess)
			{
				return r4;
			}

			var r5 = await syncGameData(contents);
			if (!r5.IsSuccess)
			{
				return r5;
			}

			return r5;
		}

		/// <summary>
		/// Reads the server's view of stages, items and game data by sending three sync requests
		/// with empty dirty lists and a sync date of 0. Nothing is applied to the local context and
		/// no sync date is stored; the replies only feed a PlayStatus summary.
		/// </summary>
		private async Task<MPServiceResult> getPlayStatus(string contents)
		{
			var zeroDateResponse =
				await request<STAR_RES_TX_SyncUserZoneAndStage>(new STAR_REQ_TX_SyncUserZoneAndStage
				{
					dirtyStageList = new List<STAR_ST_Stage>(),
					dirtyZoneList = new List<STAR_ST_Zone>(),
					syncDate = 0
				});
			if (!zeroDateResponse.IsSuccess)
			{
				return MPServiceResult.Fail(MPServiceResultCode.ZoneStageSyncFailed, 999);
			}

			var zeroDataResponse2 =
				await request<STAR_RES_TX_SyncUserItemInven>(new STAR_REQ_TX_SyncUserItemInven
				{
					dirtyItemInvenList = new List<STAR_ST_ItemInven>(),
					syncDate = 0
				});
			if (!zeroDataResponse2.IsSuccess)
			{
				return MPServiceResult.Fail(MPServiceResultCode.ItemSyncFailed, 999);
			}

			var zeroData3Response =
				await request<STAR_RES_TX_SyncUserGameData>(new STAR_REQ_TX_SyncUserGameData
				{
					dirtyGameDataList = new List<STAR_ST_GameData>(),
					syncDate = 0
				});
			if (!zeroData3Response.IsSuccess)
			{
				return MPServiceResult.Fail(MPServiceResultCode.GameDataSyncFailed, 999);
			}


			var stageRes = zeroDateResponse.Result;
			// Highest stage number among stages with a medal above 0, or 0 when none qualify.
			// Example: stage 3 with medal 1, stage 5 with medal 0 and stage 4 with medal 2 give 4.
			var stageNo =
				stageRes.changeStageList.Where(s => s.stageMedalType > 0).Max(s => (int?)s.stageNo) ?? 0;

			var itemRes = zeroDataResponse2.Result;
			// Largest charged-plus-free total among coin entries; the nullable cast makes an empty
			// match give 0 instead of throwing.
			var coinCount =
				itemRes.changeItemInvenList.Where(i => i.itemId == (int) ItemId.Currency_Coin)
				       .Max(s => (int?)(s.itemChargeCount + s.itemFreeCount)) ?? 0;


			var playerData = zeroData3Response.Result;
			var transportId = ItemId.TransportEmpty;
			// If several entries are named player_data, the last one wins; with none, the
			// transport stays TransportEmpty.
			foreach (var d in playerData.changeGameDataList)
			{
				if (string.Equals(d.dataId, "player_data"))
				{
					transportId = (ItemId) d.val;
				}
			}

			return MPServiceResult.Success(new PlayStatus
			                               {
				                               StageNo = stageNo,
				                               CoinCount = coinCount,
				                               TransportId = transportId
			                               });
		}

		/// <summary>
		/// Two-way sync for zones and stages under sync-date category 2. Local revisioned records
		/// are sent only when a positive sync date exists or ForceSyncDirty is set without
		/// ForceToServer; otherwise empty lists go out with date 0. Server changes are then written
		/// into the context, the new sync date stored, data saved, and stage and bonus-stage logs
		/// synced.
		/// </summary>
		private async Task<MPServiceResult> syncZoneAndStages(string contents)
		{
			var data = JsonUtility.FromJson<DataSync>(contents);
			var context = GameDataHelper.GetActiveContext();
			var dirtyZoneList = new List<STAR_ST_Zone>();
			var dirtyStageList = new List<STAR_ST_Stage>();

			long syncDate = 0;

			// ForceToServer keeps syncDate at 0 and, by the condition below, also skips sending
			// local changes.
			if (!data.ForceToServer)
			{
				syncDate = RevisionDataHelper.GetSyncDateUnixEpochTime(2);
				// A negative stored date is treated as no previous sync.
				if (syncDate < 0)
				{
					syncDate = 0;
				}
			}

			if ((syncDate > 0)
			    || (!data.ForceToServer && data.ForceSyncDirty))
			{
				foreach (var z in context.revisioned_zones)
				{
					dirtyZoneList.Add(new STAR_ST_Zone
					                  {
						                  zoneNo = ZoneDataHelper.ZoneIdToZoneNo(z.type),
						                  zoneOpenDate = z.is_opened ? DateUtil.FromUnixEpochTime(z.open_date) : 0,
						                  bonusStageMedalType = (sbyte)ZoneDataHelper.GetBonusStageClearGrade(ZoneDataHelper.ZoneIdToZoneNo(z.type)),
						                  zoneJson = z.extra_data
					                  });
				}

				foreach (var z in context.zones)
				{
					// Bonus stages are left out of the stage list; their medal goes with the zone
					// as bonusStageMedalType.
					foreach (var s in z.revisioned_stages.Where(s => !StageDataHelper.IsBonusStage(s)))
					{
						dirtyStageList.Add(new STAR_ST_Stage
						                   {
							                   stageNo = StageDataHelper.StageIdToStageNo(s.type),
							                   stageScore = s.score,
							                   stageMedalType = (sbyte) s.clear_medal,
							                   failCount = s.failed_count,
							                   firstClearDate = s.clear_medal <= 0 ? 0 : DateUtil.FromUnixEpochTime(s.first_cleared_date),
											   stageJson = s.extra_data
						                   });
					}
				}

				// Only reached on the dirty-sending path: with nothing revisioned locally, no
				// request is made and the sync date stays as it is.
				if (dirtyZoneList.Count == 0 && dirtyStageList.Count == 0)
				{
					return MPServiceResult.Success();
				}
			}

			var response =
				await
					networkRequest(
						() =>
						Singleton<ObservableNetworkClient>.Instance.ReqTxSyncUserZoneAndStage(syncDate, dirtyZoneList,
						                                                                      dirtyStageList));

			if (response.HasError())
			{
				return MPServiceResult.Fail(MPServiceResultCode.ZoneStageSyncFailed, 999);
			}

			var res = response.GetMessage<STAR_RES_TX_SyncUserZoneAndStage>();
			foreach (var z in res.changeZoneList)
			{
				var zone = context.find_zone(z.zoneNo);

				// A zone counts as opened only when the server sends a positive open date.
				zone.is_opened = z.zoneOpenDate > 0;
				zone.open_date = DateUtil.FromUnixEpochTime(z.zoneOpenDate).ToLocalTime();
				zone.extra_data = z.zoneJson;

				var bonusStage = GameDataHelper.GetBonusStageData(z.zoneNo);
				bonusStage.clear_medal = z.bonusStageMedalType;
			}

			foreach (var s in res.changeStageList)
			{
				var stage = context.find_stage(s.stageNo);
				stage.score = s.stageScore;
				stage.clear_medal = s.stageMedalType;
				stage.failed_count = s.failCount;
				stage.first_cleared_date = DateUtil.FromUnixEpochTime(s.firstClearDate).ToLocalTime();
				stage.extra_data = s.stageJson;
			}

			// The server's sync date is stored only after every change has been applied, so a
			// failure above leaves the old date for the next attempt.
			RevisionDataHelper.SetSyncDateUnixEpochTime(res.syncDate, 2);

			Repository.Data.save();

			// Runs after the save so the user's current zone and stage are derived from the
			// updated context.
			Singleton<UserManager>.Instance.userData.SyncCurrentZoneStage();

			// The two log syncs are awaited, but their results do not change the returned value.
			await syncStageLogs(contents);
			await syncBonusStageLogs(contents);

			return MPServiceResult.Success();
		}

		/// <summary>
		/// Same sync-date pattern as zones and stages, under category 3, for achievement counts and
		/// reward flags; then achievement logs are synced and their result ignored.
		/// </summary>
		private async Task<MPServiceResult> syncAchievements(string contents)
		{
			Logger.Log("syncAchievements");

			var data = JsonUtility.FromJson<DataSync>(contents);
			var context = GameDataHelper.GetActiveContext();

			// Checked before building anything, so a missing context returns InvalidPlayerContext
			// without a request.
			if (context == null)
			{
				return MPServiceResult.Fail(MPServiceResultCode.InvalidPlayerContext, 999);
			}

			long syncDate = 0;

			if (!data.ForceToServer)
			{
				syncDate = RevisionDataHelper.GetSyncDateUnixEpochTime(3);
				if (syncDate < 0)
				{
					syncDate = 0;
				}
			}

			var dirtyAchievements = new List<STAR_ST_Achieve>();

			if ((syncDate > 0)
				|| (!data.ForceToServer && data.ForceSyncDirty))
			{
				foreach (var a in context.revisioned_achievements)
				{
					dirtyAchievements.Add(new STAR_ST_Achieve
					{
						achieveId = a.type,
						achieveCount = a.current,
						achieveReward = a.is_achieved,
					});
				}

				if (dirtyAchievements.Count == 0)
				{
					return MPServiceResult.Success();
				}
			}

			var response =
				await
					networkRequest(
						() =>
						Singleton<ObservableNetworkClient>.Instance.ReqTxSyncUserAchieve(syncDate, dirtyAchievements));

			if (response.HasError())
			{
				return MPServiceResult.Fail(MPServiceResultCode.AchievementSyncFailed, 999);
			}

			var res = response.GetMessage<STAR_RES_TX_SyncUserAchieve>();

			foreach (var a in res.changeAchieveList)
			{
				// Server achievements with no local reward entry are skipped; only the current
				// count is updated and it is cast to int.
				var ach = AchievementDataHelper.GetAchievementReward(a.achieveId);
				if (ach != null)
				{
					ach.current = (int)a.achieveCount;
				}
			}

			RevisionDataHelper.SetSyncDateUnixEpochTime(res.syncDate, 3);

			Repository.Data.save();

			await syncAchievementLogs(contents);

			return MPServiceResult.Success();
		}

		/// <summary>
		/// Same sync-date pattern under category 4 for completed constellation collections and
		/// their reward dates.
		/// </summary>
		private async Task<MPServiceResult> syncConstellationCollections(string contents)
		{
			Logger.Log("syncConstellationCollections");

			var data = JsonUtility.FromJson<DataSync>(contents);
			var context = GameDataHelper.GetActiveContext();

			if (context == null)
			{
				return MPServiceResult.Fail(MPServiceResultCode.InvalidPlayerContext, 999);
			}

			long syncDate = 0;

			if (!data.ForceToServer)
			{
				syncDate = RevisionDataHelper.GetSyncDateUnixEpochTime(4);
				if (syncDate < 0)
				{
					syncDate = 0;
				}
			}

			var dirtyCollections = new List<STAR_ST_ConstellationCollection>();

			if ((syncDate > 0)
				|| (!data.ForceToServer && data.ForceSyncDirty))
			{
				foreach (var a in context.revisioned_completed_collections)
				{
					dirtyCollections.Add(new STAR_ST_ConstellationCollection
					{
						collectionId = a.type,
						rewardDate = DateUtil.FromUnixEpochTime(a.reward_date)
					});
				}

				if (dirtyCollections.Count == 0)
				{
					return MPServiceResult.Success();
				}
			}

			var response =
				await
					networkRequest(
						() =>
						Singleton<ObservableNetworkClient>.Instance.ReqTxSyncUserConstellationCollection(syncDate, dirtyCollections));

			if (response.HasError())
			{
				return MPServiceResult.Fail(MPServiceResultCode.ConstellationCollectionSyncFailed, 999);
			}

			var res = response.GetMessage<STAR_RES_TX_SyncUserConstellationCollection>();

			foreach (var a in res.changeCollectionList)
			{
				var ach = ZoneCollectionDataHelper.GetZoneCollection(a.collectionId);
				if (ach != null)
				{
					ach.reward_date = DateUtil.FromUnixEpochTime(a.rewardDate).ToLocalTime();
					// A positive reward date marks the collection rewarded; a zero date updates
					// reward_date but never clears is_rewarded.
					if (a.rewardDate > 0)
					{
						ach.is_rewarded = true;
					}
				}
			}

			RevisionDataHelper.SetSyncDateUnixEpochTime(res.syncDate, 4);

			Repository.Data.save();

			return MPServiceResult.Success();
		}

		/// <summary>
		/// Fixed order: item inventory logs, achievement logs, stage logs, bonus-stage logs; the
		/// first failure is returned.
		/// </summary>
		private async Task<MPServiceResult> syncAllLogs(string contents)
		{
			var r1 = await syncItemInvenLogs(contents);
			if (!r1.IsSuccess)
			{
				return r1;
			}

			var r2 = await syncAchievementLogs(contents);
			if (!r2.IsSuccess)
			{
				return r2;
			}

			var r3 = await syncStageLogs(contents);
			if (!r3.IsSuccess)
			{
				return r3;
			}

			var r4 = await syncBonusStageLogs(contents);
			if (!r4.IsSuccess)
			{
				return r4;
			}

			return r4;
		}

		/// <summary>
		/// Builds a nested map of the form failLogMap to mission type number to count and
		/// serializes it with MiniJSON. Example: one entry of mission type 2 with count 3 gives
		/// {"failLogMap":{"2":3}}. A null or empty list leaves the map null and yields "{}".
		/// </summary>
		private string convertStageFailMissionLog(List<FailMissionInfo> missionInfos)
		{
			if (!ReferenceEquals(missionInfos, null))
			{
				// MissionFailLog is a struct, so it must stay in this mutable local; calling
				// AddMissionLog on a copy would lose the map it creates.
				MissionFailLog log = default(MissionFailLog);

				foreach (var info in missionInfos)
				{
					log.AddMissionLog(info.MissionType, info.MissionCount);
				}

				if (!ReferenceEquals(log.failLogMap, null))
				{
					return Json.Serialize(log.failLogMap);
				}
			}
			
			// 전송할 Log Data가 없는 경우
			return "{}";
		}

		/// <summary>
		/// Marks each returned friend number as already heart-requested on the matching Facebook
		/// friend, skipping numbers with no local friend, and returns the number list. Flags are
		/// only set, never cleared here.
		/// </summary>
		private async Task<MPServiceResult> alreadyHeartRequestedFriends(string contents)
		{
			var response =
				await networkRequest(() => Singleton<ObservableNetworkClient>.Instance.ReqGetAlreadyHeartRequestList());

			if (response.HasError())
			{
				return MPServiceResult.Fail(MPServiceResultCode.GetHeartRequestedFailed, 999);
			}

			var res = response.GetMessage<STAR_RES_GetAlreadyHeartRequestList>();

			foreach (var friendNo in res.friendNoList)
			{
				var friend = Singleton<UserManager>.Instance.userData.FacebookFriend(friendNo);
				if (friend != null)
				{
					friend.HeartRequest = true;
				}
			}

			return MPServiceResult.Success(res.friendNoList);
		}

		/// <summary>
		/// Same as alreadyHeartRequestedFriends, but sets HeartSend from the already-gifted list.
		/// </summary>
		private async Task<MPServiceResult> alreadyHeartSentFriends(string contents)
		{
			var response =
				await networkRequest(() => Singleton<ObservableNetworkClient>.Instance.ReqGetAlreadyHeartGiftList());

			if (response.HasError())
			{
				return MPServiceResult.Fail(MPServiceResultCode.GetHeartSentFailed, 999);
			}

			var res = response.GetMessage<STAR_RES_GetAlreadyHeartGiftList>();

			foreach (var friendNo in res.friendNoList)
			{
				var friend = Singleton<UserManager>.Instance.userData.FacebookFriend(friendNo);
				if (friend != null)
				{
					friend.HeartSend = true;
				}
			}

			return MPServiceResult.Success(res.friendNoList);
		}

		/// <summary>
		/// Sync for category 6 game data. When the dirty condition holds, one player_data entry is
		/// sent with the riding type and extra data; otherwise an empty list goes out. Unlike the
		/// other syncs, the request is sent even when nothing is dirty.
		/// </summary>
		private async Task<MPServiceResult> syncGameData(string contents)
		{
			var data = JsonUtility.FromJson<DataSync>(contents);
			var context = GameDataHelper.GetActiveContext();

			if (context == null)
			{
				return MPServiceResult.Fail(MPServiceResultCode.InvalidPlayerContext, 999);
			}

			long syncDate = 0;

			if (!data.ForceToServer)
			{
				syncDate = RevisionDataHelper.GetSyncDateUnixEpochTime(6);
				if (syncDate < 0)
				{
					syncDate = 0;
				}
			}

			var gameData = new List<STAR_ST_GameData>();

			if ((syncDate > 0)
				|| (!data.ForceToServer && data.ForceSyncDirty))
			{
				gameData.Add(new STAR_ST_GameData
				{
					dataId = "player_data",
					val = context.riding_type,
					valJson = context.extra_data
				});
			}

			var response =
				await
					networkRequest(() => Singleton<ObservableNetworkClient>.Instance.SendRequest(new STAR_REQ_TX_SyncUserGameData
					{
						syncDate = syncDate,
						dirtyGameDataList = gameData
					}));

			if (response.HasError())
			{
				return MPServiceResult.Fail(MPServiceResultCode.ItemSyncFailed, 999);
			}

			var res = response.GetMessage<STAR_RES_TX_SyncUserGameData>();

			foreach (var d in res.changeGameDataList)
			{
				Logger.Log($"{d.dataId} : {d.valJson}");
				// Only valJson of player_data is applied to the context; the numeric val from the
				// server is not copied back.
				if (string.Equals(d.dataId, "player_data"))
				{
					context.extra_data = d.valJson;
				}
			}

			RevisionDataHelper.SetSyncDateUnixEpochTime(res.syncDate, 6);
			Repository.Data.save();
			return MPServiceResult.Success();
		}

		/// <summary>
		/// Wrapper whose single field is created lazily on the first AddMissionLog call, so a log
		/// with no entries keeps a null map.
		/// </summary>
		[Serializable]
		private struct MissionFailLog
		{
			public Dictionary<string, Dictionary<string, int>> failLogMap;
		
			public void AddMissionLog(MissionType t, int count)
			{
				if (ReferenceEquals(this.failLogMap, null))
				{
					this.failLogMap = new Dictionary<string, Dictionary<string, int>>();
				}

				// Every entry goes under the one inner key "failLogMap", keyed by the mission
				// type's integer value as a string.
				if (!this.failLogMap.ContainsKey("failLogMap"))
				{
					this.failLogMap.Add("failLogMap", new Dictionary<string, int>());
				}

				this.failLogMap["failLogMap"].Set(((int) t).ToString(), count);
			}
		}

		#endregion

		/// <summary>
		/// Holds the contents of the latest Login request dispatched; null until then. dispatch
		/// replays it to restore a lost session and passes it to enterLobby.
		/// </summary>
		private string loginContents;
	}
}
