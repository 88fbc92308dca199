/*
 * Singleton client that sends binary protocol messages to the game server over HTTP POST and turns
 * the replies into Response objects, alongside analytics and crash-log hooks. Each Req method
 * builds a packet and passes it to SendRequest, which serializes requestHeader plus the message in
 * PostWWW, applies a timeout, drives the loading UI of linked scene handlers, and forwards the
 * result through a Subject, turning failures into a Response with an error code rather than an
 * OnError. TranslateResponse decompresses gzip bodies, reads the response header, advances the
 * transaction id, then loads reply messages and dispatches push messages to handlers. Initialize
 * must run before any request because it fills the protocol-type tables; InitCommonURL sets the
 * base URL; ReqLogin then stores the session id that IsLoggedIn checks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Toast.Logger;
using UniRx;
using UniRx.Diagnostics;
using UnityEngine;
using Facebook.Unity;
using Opencoding.Console;
using Momo;

namespace DorroRa.Network
{
	public sealed class ObservableNetworkClient : Singleton<ObservableNetworkClient>
	{
		public OnRetryFailed OnRetryFailed;
		public OnNetworkError OnNetworkError;

		/// <summary>
		/// Exposed through the dispatcher property; nothing in this class queues work on it.
		/// </summary>
		global::Dispatcher				_dispatcher 			= new global::Dispatcher();		// Network Job Dispatcher
		/// <summary>
		/// Scene handlers that receive loading start/finish, lost-network and network-restored
		/// callbacks; SendRequest and the restore coroutine walk every entry in order.
		/// </summary>
		List<SceneHandler>	linkedSceneHandlerList	= new List<SceneHandler>();

		string                  commonURL;
		public string			serverVersion 	= "/v1_0/";
		[SerializeField] bool	applyPatchForEditor;
		[SerializeField] int	retryCount		= 1;
		/// <summary>
		/// Default per-request timeout used by SendRequest when no timeoutOverride is passed.
		/// </summary>
		readonly TimeSpan       timeout         = TimeSpan.FromSeconds(3);
        /// <summary>
        /// Longer timeout used only by SendLogRequest.
        /// </summary>
        readonly TimeSpan       syncTimeout         = TimeSpan.FromSeconds(5);
        /// <summary>
        /// Sent with every POST from PostWWW; the server's gzip choice is detected later by
        /// TranslateResponse from the response headers.
        /// </summary>
        readonly Dictionary<string, string> httpHeader = new Dictionary<string, string>{
			{ "Content-Type", "application/octet-stream" },
			{ "Accept-Encoding", "gzip" },
		};
		/// <summary>
		/// Written in front of every outgoing message; carries userNo, sessionId and txId, and is
		/// replaced wholesale by ClearRequestHeader.
		/// </summary>
		STAR_REQ_Header         requestHeader	= new STAR_REQ_Header();
		/// <summary>
		/// -1 means no transaction id has been received yet; the TransactionID setter only ever
		/// raises it.
		/// </summary>
		int                     txID            = -1;
		bool                    isReviewState;
		bool                    isNewUser;

		/// <summary>
		/// Error code placed in the Response header when a reply cannot be parsed or contains an
		/// unknown message id.
		/// </summary>
		const int               ProtocolErrorCode = 0x0C010000;

		/// <summary>
		/// Caller-registered push handlers, keyed by message type; each runs after the built-in
		/// handler for the same type.
		/// </summary>
		public Dictionary<Type, Action<XDR.IMessage>> AdditionalPushMessageHandler = new Dictionary<Type, Action<XDR.IMessage>>();
		/// <summary>
		/// Built-in push handlers; a mail-count push sets the mailbox total to friend plus gift
		/// mails, e.g. 2 friend and 3 gift gives 5.
		/// </summary>
		readonly Dictionary<Type, Action<XDR.IMessage>> pushMessageHandlers = new Dictionary<Type, Action<XDR.IMessage>>{
			{ typeof(STAR_PUSH_MailCount), msg => { var message = msg as STAR_PUSH_MailCount; if(message != null) { DorroRa.Service.GameService.MailBox.MailCount = message.friendMailCount + message.giftMailCount; } }},
		};
		HashSet<int> clearedLevelToSendAnalytics = new HashSet<int>();

		[SerializeField] string healthURL;

		/// <summary>
		/// Set only after a login reply without error.
		/// </summary>
		public bool ServerConnected { get; private set; }
		public global::Dispatcher dispatcher {
			get { return _dispatcher; }
		}

		public void LinkSceneHandler(SceneHandler sceneHandler)
		{
			linkedSceneHandlerList.Add(sceneHandler);
		}

		public void UnlinkSceneHandler(string sceneHandlerName)
		{
			linkedSceneHandlerList.RemoveByUnityObjectName(sceneHandlerName);
		}

		public bool ApplyPatchForEditor {
			get { return applyPatchForEditor; }
		}
		public bool ApplyPatch {
			get { return true; }
		}
		public string serverAddress
		{
			get {
				// Empty string when either the platform or its address is null.
				return HSPController.Platform?.GameServerAddress ?? string.Empty;
			}
		}		
        /// <summary>
        /// Lets the next reply's nextTxId be accepted whatever its value, since the monotonic
        /// setter compares against -1.
        /// </summary>
        public void ResetTransaction ()
        {
            Logger.Log ("[ObservableNetworkClinet] Reset network transaction...");
            this.txID = -1;
        }
        
        int TransactionID {
            get { return this.txID; }
            // Only moves forward: with txID 5, setting 3 leaves 5 and setting 7 stores 7, so a
            // stale reply cannot roll the id back.
            set
            {
                if (this.txID < value)
                {
                    this.txID = value;
                }
            }
        }

		/// <summary>
		/// Message ids of transactional requests; PostWWW stamps the current txId only on these.
		/// </summary>
		private Dictionary<int, Type> RequestTxProtocolTypes { get; set; }
		/// <summary>
		/// Filled from the response-type table; TranslateResponse uses it to build reply messages.
		/// </summary>
		private Dictionary<int, Type> RequestProtocolTypes { get; set; }
		private Dictionary<int, Type> PushProtocolTypes { get; set; }

        public static bool IsReviewState
        {
			get {
				// Having no connectivity counts as review state, whatever the server said at
				// login.
				return IsNetworkOffline || Instance.isReviewState;
			}
        }

		public static bool IsNewUser
		{
			get { return Instance.isNewUser; }
		}
		public int PlayDays { get; private set; }

		public static bool IsRealServiceState {
			get {
				// False when there is no instance or no base URL yet.
				if (Instance == null || string.IsNullOrEmpty(Instance.commonURL)) return false;
				// Case-sensitive substring test: any URL containing "dev", "alpha" or "beta" is
				// not treated as the live service.
				return !Instance.commonURL.Contains("dev")
					&& !Instance.commonURL.Contains("alpha")
					&& !Instance.commonURL.Contains("beta");
			}
		}
		public static bool IsLoggedIn {
			get {
				// Both parts are needed: userNo comes from SetUserNo and sessionId from a
				// successful ReqLogin; ClearRequestHeader resets both.
				if (!string.IsNullOrEmpty (Instance.requestHeader.userNo)
                    && Instance.requestHeader.sessionId != 0) {
					return true;
				}
				return false;
			}
		}
		public static bool Processing { get; private set; }

		public override void Awake()
		{
			base.Awake();
		}

		public void Initialize ()
		{
			// These tables must be loaded before the first SendRequest, since PostWWW and
			// TranslateResponse read them without null checks.
			RequestTxProtocolTypes = ProtocolExporter.GetReqTxProtocolTypes ();
			RequestProtocolTypes = ProtocolExporter.GetResProtocolTypes ();
			PushProtocolTypes = ProtocolExporter.GetPushProtocolTypes ();
            
            RefreshAnalytics();
		}
		public void InitCommonURL (string hspServerAddress)
		{
			// The platform address takes priority; the argument is used only when the platform
			// returns nothing.
			commonURL 	= HSPController.Platform.GameServerAddress;
			if(string.IsNullOrEmpty(commonURL) && !string.IsNullOrEmpty(hspServerAddress))
			{
				commonURL	= hspServerAddress;
			}

			if(!IsNetworkOffline)
			{
				// Strips everything from the last 'v' and appends the check path, e.g. "X/v1_0/"
				// becomes "X/serviceCheck"; commonURL must contain a 'v', or Substring receives -1
				// and throws.
				healthURL		= commonURL.Substring(0, commonURL.LastIndexOf('v')) + "serviceCheck";
				Logger.Log("[ObservableNetworkClient]SERVER URL : " + commonURL + ", HEALTH URL : " + healthURL);
			}
			else
			{
				Logger.Log("[ObservableNetworkClient]url setting skipped by offline");
			}
		}

		public void SetUserNo (string userID)
		{
			Logger.Log(string.Format("SetUserNo({0})", userID ?? string.Empty));
			requestHeader.userNo 	= userID;

			// Outside the editor the id is handed to Singular and a one-time event is sent,
			// deduplicated by SendEventToSingular's stored key.
			if(!Application.isEditor)
			{
				SingularSDK.SetCustomUserId(userID);
				SendEventToSingular("Create SNO");
			}
		}

		public void ClearRequestHeader()
		{
            // Both the txId and the session are discarded, so IsLoggedIn turns false until the
            // next login.
            this.ResetTransaction();
            this.requestHeader = new STAR_REQ_Header();
		}

		public IObservable<Response> ReqLogin(string token, bool isGuest, short majorVer, short minorVer, short buildNo, STAR_OSType osType, STAR_LoginType loginType, STAR_LanguageType langType, string osName)
		{
			var packet = new STAR_REQ_Login {
				token 		= token,
				isGuest		= isGuest,
				majorVer	= majorVer,
				minorVer	= minorVer,
				buildNo		= buildNo,
				osType		= (sbyte)osType,
				loginType	= (sbyte)loginType,
				langType	= (sbyte)langType,
				osName		= osName,
			};

			// Do runs only when the caller subscribes to the returned stream; error replies leave
			// session, review state and URLs unchanged.
			return SendRequest(packet).Do(response => {
				if(response.HasError())
				{
					return;
				}
				this.ServerConnected	= true;
				var resLogin			= response.GetMessage<STAR_RES_Login>();
				// Every later request carries this session id in requestHeader.
				this.requestHeader.sessionId = resLogin.sessionId;

				isReviewState = resLogin.isReviewServer;
				Logger.Log("[ObservableNetworkClient/ReqLogin]ReviewState : " + isReviewState);
				Toast.ToastSdk.UserId = HSPController.Platform.UserID;
                RefreshAnalytics();
				RefreshLogAndCrash();
				// Server-supplied URLs are copied into the global settings for other systems to
				// read.
				Data.GlobalSetting.Instance.cdn_url	= resLogin.cdnUrl;
				Data.GlobalSetting.Instance.review_url	= resLogin.reviewUrl;
				Data.GlobalSetting.Instance.support_url	= resLogin.supportUrl;
			});
		}

		public IObservable<Response> ReqTxWithdraw()
		{
			var packet = new STAR_REQ_TX_Withdraw {
			};

			return SendRequest(packet);
		}

		public IObservable<Response> ReqTxEnterLobby(List<string> friendsList)
		{
			var packet = new STAR_REQ_TX_EnterLobby {
				friendNoList = friendsList,
			};

			return SendRequest(packet);
		}

		public IObservable<Response> ReqLoadGameConfig() {
			var packet = new STAR_REQ_LoadGameConfig {
			};

			return SendRequest(packet);
		}

		public IObservable<Response> ReqGetGiftMailList(List<STAR_ST_Mail> giftMails)
		{
			var packet = new STAR_REQ_GetGiftMailList {
				giftMailList = giftMails,
			};

			return SendRequest(packet);
		}
		public IObservable<Response> ReqGetFriendMailList()
		{
			var packet = new STAR_REQ_GetFriendMailList {
			};

			return SendRequest(packet);
		}
		public IObservable<Response> ReqTxAccetFriendMail(long mailSeq)
		{
			var packet = new STAR_REQ_TX_AcceptFriendMail {
				mailSeq = mailSeq
			};

			return SendRequest(packet);
		}

		public IObservable<Response> ReqGetAlreadyHeartRequestList()
		{
			var packet = new STAR_REQ_GetAlreadyHeartRequestList {
			};

			return SendRequest(packet);
		}
		public IObservable<Response> ReqTxSendHeartRequestList(List<string> friendUserIDs)
		{
			var packet = new STAR_REQ_TX_SendHeartRequestList {
				friendNoList = friendUserIDs
			};

			return SendRequest(packet);
		}
		public IObservable<Response> ReqGetAlreadyHeartGiftList()
		{
			var packet = new STAR_REQ_GetAlreadyHeartGiftList {
			};

			return SendRequest(packet);
		}
		public IObservable<Response> ReqTxSendHeartGiftList(List<string> friendUserIDs)
		{
			var packet = new STAR_REQ_TX_SendHeartGiftList {
				friendNoList = friendUserIDs
			};

			return SendRequest(packet);
		}

		public IObservable<Response> ReqEnterCoinShop()
		{
			var packet = new STAR_REQ_EnterCoinShop() {
			};

			return SendRequest(packet);
		}

		public IObservable<Response> ReqTxBuyCoin()
		{
			var packet = new STAR_REQ_TX_BuyCoin() {
			};

			return SendRequest(packet);
		}

		/// <summary>
		/// This and the package variant below send the same empty packet type.
		/// </summary>
		public IObservable<Response> ReqTxConfirmBuyCoinMarketProcess()
		{
			var packet = new STAR_REQ_TX_ConfirmBuyProductMarketProcess() {
			};

			return SendRequest(packet);
		}

		public IObservable<Response> ReqTxConfirmBuyCoinPackageMarketProcess()
		{
			var packet = new STAR_REQ_TX_ConfirmBuyProductMarketProcess() {
			};

			return SendRequest(packet);
		}

		public IObservable<Response> ReqGetNoticeList()
		{
			var packet = new STAR_REQ_GetNoticeList() {
			};

			return SendRequest(packet);
		}

        /// <summary>
        /// The Sync requests send only dirty rows tagged with syncDate; all go through the common
        /// SendRequest path with its loading UI and timeout.
        /// </summary>
        public IObservable<Response> ReqTxSyncUserGameData(long syncDate, List<STAR_ST_GameData> gameDataList)
		{
			var packet = new STAR_REQ_TX_SyncUserGameData () {
				syncDate		= syncDate,
				dirtyGameDataList	= gameDataList,
			};
			return SendRequest (packet);
		}

		public IObservable<Response> ReqTxSyncUserItemInven(long syncDate, List<STAR_ST_ItemInven> itemList)
		{
			var packet = new STAR_REQ_TX_SyncUserItemInven () {
				syncDate		= syncDate,
				dirtyItemInvenList	= itemList,
			};
			return SendRequest (packet);
		}

		public IObservable<Response> ReqTxSyncUserZoneAndStage(long syncDate, List<STAR_ST_Zone> zoneList, List<STAR_ST_Stage> stageList)
		{
			var packet = new STAR_REQ_TX_SyncUserZoneAndStage () {
				syncDate	= syncDate,
				dirtyZoneList	= zoneList,
				dirtyStageList	= stageList,
			};
			return SendRequest (packet);
		}

		public IObservable<Response> ReqTxSyncUserAchieve(long syncDate, List<STAR_ST_Achieve> achieves)
		{
			var packet = new STAR_REQ_TX_SyncUserAchieve () {
				syncDate = syncDate,
				dirtyAchieveList	= achieves,
			};
			return SendRequest (packet);
		}

		public IObservable<Response> ReqTxSyncUserConstellationCollection(long syncDate, List<STAR_ST_ConstellationCollection> constellationCollections)
		{
			var packet = new STAR_REQ_TX_SyncUserConstellationCollection() {
				syncDate	= syncDate,
				dirtyCollectionList	= constellationCollections,
			};
			return SendRequest(packet);
		}

		/// <summary>
		/// The log-sync requests below still use SendRequest, not SendLogRequest.
		/// </summary>
		public IObservable<Response> ReqSyncUserItemInvenLog (List<STAR_ST_ItemInvenLog> invenLogList)
		{
			var packet = new STAR_REQ_SyncUserItemInvenLog(){
				itemInvenLogList		= invenLogList,
			};
			return SendRequest (packet);
		}

		public IObservable<Response> ReqSyncUserStageLog(List<STAR_ST_StageLog> stageLogList)
		{
			var packet = new STAR_REQ_SyncUserStageLog () {
				stageLogList = stageLogList,
			};
			return SendRequest (packet);
		}
		public IObservable<Response> ReqSyncUserBonusStageLog(List<STAR_ST_StageLog> bonusStageLogList)
		{
			var packet = new STAR_REQ_SyncUserBonusStageLog () {
				bonusStageLogList = bonusStageLogList,
			};
			return SendRequest (packet);
		}
		public IObservable<Response> ReqSyncUserAchieveLog(List<STAR_ST_AchieveLog> achieveLogs)
		{
			var packet = new STAR_REQ_SyncUserAchieveLog()
			{
				achieveLogList	= achieveLogs
			};
			return SendRequest (packet);
		}

		/// <summary>
		/// Reports the fraction done, e.g. 3 of 12 gives 0.25; a null progress is ignored.
		/// </summary>
		private void ProgressReport(IProgress<float> progress, float total, float count)
		{
			if(progress != null)
			{
				progress.Report(count / total);
			}
		}

		private IObservable<Response> SendRequest(Func<XDR.IMessage> action)
		{		
			// Defer postpones building the message until subscription, so each subscription builds
			// and sends a fresh request.
			return Observable.Defer(() =>
				Observable.Return(action()))
				.Debug("make message")
				.SelectMany(message =>
					SendRequest(message))
				.Debug("call request");
		}

		private IObservable<WWW> PostWWW (XDR.IMessage message)
		{
			// Body layout is the request header followed by the message, both written by their own
			// Save methods into one buffer.
			var ms				= new System.IO.MemoryStream();
			var writeStream		= new System.IO.BinaryWriter(ms);
			// Transactional requests carry the latest txId from the server; all others send -1.
			if(RequestTxProtocolTypes.ContainsKey(message.GetID ()))
            {
                requestHeader.txId = this.TransactionID;
            }else{
                requestHeader.txId = -1;
            }
            requestHeader.Save (writeStream);
			message.Save (writeStream);
			writeStream.Flush ();
			// The endpoint is the base URL plus the message name.
			string url  = string.Format ("{0}{1}", commonURL, message.GetName ());
			Logger.Log (string.Format("<color=green><b>{0}</b></color> {1}\n<b>CONTENTS</b> {2}\n<b>URL</b> {3}",
				message.GetName (), DorroRa.Util.JSON.ToJson(requestHeader), DorroRa.Util.JSON.ToJson(message), commonURL));

			// On failure only diagnostics are logged; the error still propagates to the caller's
			// chain.
			return ObservableWWW
				.PostWWW(url, ms.ToArray (), httpHeader)
				.DoOnError(ex => {
					Logger.LogWarning ("[>_<] Common URL : " + commonURL);
					Logger.LogWarning ("[>_<] Server Addr : " + serverAddress);
					Logger.LogWarning ("[>_<] Server Ver : " + serverVersion);
				});
		}
		/// <summary>
		/// Posts a message with the longer sync timeout and returns the raw WWW without translating
		/// it, so no loading UI, Processing flag or push dispatch is involved.
		/// </summary>
		private IObservable<WWW> SendLogRequest(XDR.IMessage message)
		{

            Logger.Log("REQ >>> " + message.GetName() + " = " + DorroRa.Util.JSON.ToJson(message));
            return PostWWW (message)
				.Timeout(syncTimeout)
				.Do(response => {
					Logger.Log("RES <<< " + (!string.IsNullOrEmpty(response.error) ? response.error : "OK"));
				}, ex => {
					// Timeouts are logged as warnings, other failures as errors; either way the
					// error continues downstream.
					if(ex is System.TimeoutException)
					{
						ToastLogger.Warn("[ObservableNetworkClient] The log synchronizing operation has timed-out");
					}
					else
					{
						ToastLogger.Error("[ObservableNetworkClient::SendLogRequest]" + ex.Message);
					}
				});
		}

		/// <summary>
		/// Subscribes to the network call immediately and returns a plain Subject, which does not
		/// replay, so a subscriber attached after the reply arrives misses it; errors are never
		/// surfaced as OnError.
		/// </summary>
		public IObservable<Response> SendRequest (XDR.IMessage message, bool notOpenLoading = false, TimeSpan? timeoutOverride = null)
		{
			// Static flag shared by all requests; it is cleared by whichever request finishes, not
			// when every request has finished.
			Processing			= true;

			Subject<Response> subject		= new Subject<Response>();

			IObservable<Response> rxNetworkRequest = null;
			if(!IsNetworkOffline)
			{
				// Errors from PostWWW and the timeout are logged, then the WWW is turned into a
				// Response by TranslateResponse.
				rxNetworkRequest = PostWWW (message)
						.Timeout(timeoutOverride == null ? timeout : timeoutOverride.Value)
						.DoOnError(ex => {
							if(ex is System.TimeoutException)
							{
								ToastLogger.Warn(string.Format("[ObservableNetworkClient] The request {0} has timed-out", message.GetName()));
							}
							else
							{
								ToastLogger.Error(string.Format("[ObservableNetworkClient] The request {0} has failed - {1}", message.GetName(), ex.Message));
							}
						})
						.Select(x => TranslateResponse(x));
			}
			else
			{
				// With no connectivity the request fails straight away on the main thread and
				// falls into the error branch below.
				rxNetworkRequest = Observable.Throw<Response>(new Exception("Network is not reachable"), Scheduler.MainThread);
			}

			// Callers pass notOpenLoading for background calls so the handlers' loading UI is left
			// untouched.
			if(!notOpenLoading)
			{
				linkedSceneHandlerList.ForEach(handler => handler.OnStartNetworkLoading());
			}

			rxNetworkRequest
                .Subscribe(response =>
                {
                    if(!notOpenLoading)
                    {
                        linkedSceneHandlerList.ForEach(handler => handler.OnFinishNetworkLoading(false));
                    }
                    subject.OnNext(response);
                }, ex =>
                {
                    Logger.LogError(ex);
                    ToastLogger.Error("[ObservableNetworkClient]" + ex.Message);
					// A generic failure code is used unless the device is unreachable or the call
					// timed out, in which case ANS_RES_ERROR is reported.
					STAR_ErrCode errCode = STAR_ErrCode.ERR_FAILED;
					if(Application.internetReachability == NetworkReachability.NotReachable || ex is System.TimeoutException)
					{
						errCode = STAR_ErrCode.ANS_RES_ERROR;
					}
                    if(!notOpenLoading)
                    {
                        linkedSceneHandlerList.ForEach(handler => handler.OnFinishNetworkLoading(false));
                    }
                    // The exception becomes an ordinary Response, so callers check
                    // response.HasError() instead of handling OnError.
                    subject.OnNext(new Response
                    {
                        header = new STAR_RES_Header { errCode = (int)errCode, errMsg = ex.ToString() }
                    });
                    subject.OnCompleted();
                    Processing = false;
                }, () =>
                {
                    subject.OnCompleted();
                    // Processing is cleared here on completion, and in the error branch on
                    // failure.
                    Processing = false;
                });

            return subject;
		}

		// HTTP.WWW로 온 응답을 해석한다
		private Response TranslateResponse (WWW www)
		{
			// 통신중 에러
			if (!string.IsNullOrEmpty (www.error)) {
				// Transport errors notify every linked handler, raise OnNetworkError, and return
				// errCode -1 without reading the body.
				linkedSceneHandlerList.ForEach(handler => handler.OnLostNetwork());
				Logger.LogError("[ObservableNetworkClient]WWW.ERROR <<< " + www.error);
				
                if (this.OnNetworkError != null) {
                    this.OnNetworkError (www.error);
                }

				return new Response {
					header = new STAR_RES_Header{
						errCode	= -1,
						errMsg	= www.error
					}
				};
			}

			// 압축 여부 확인
			var isGzip = www.responseHeaders.ContainsValue ("gzip");
			// Matches "gzip" as any response header value, not only Content-Encoding.
			Response response = new Response ();
			List<XDR.IMessage> messageList = new List<XDR.IMessage>();
			try {
				var ms			= !isGzip ? new System.IO.MemoryStream (www.bytes) : new System.IO.MemoryStream (decompress (www.bytes));
				var readStream	= new System.IO.BinaryReader (ms);

				// 헤더 추출
				System.Net.IPAddress.NetworkToHostOrder(readStream.ReadInt32 ());
				// The first int is read and discarded, then the stream is rewound 4 bytes so
				// header.Load starts at the beginning.
				ms.Seek (-4, System.IO.SeekOrigin.Current);

				var header			= new STAR_RES_Header ();
				header.Load (readStream);

				response.header = header;
				// Advances the transaction id used by the next transactional request; lower values
				// are ignored by the setter.
				TransactionID = header.nextTxId;

				// 나머지 컨텐츠 추출
				long remainLen = ms.Length - ms.Position;
				while (0 < remainLen){
					if (0 < remainLen) {
						// read msgLen (msgLen + msgID + contents)
						if (4 <= remainLen) {
							// Length is converted from network byte order.
							int msgLen = System.Net.IPAddress.NetworkToHostOrder (readStream.ReadInt32());

							// A record longer than the bytes left stops parsing, keeping whatever
							// was read so far.
							if (msgLen <= remainLen - 4) {
								// read msgID
								int msgID = System.Net.IPAddress.NetworkToHostOrder (readStream.ReadInt32());
								// Rewinds over the id so message.Load reads the message from its
								// first byte.
								ms.Seek (-4, System.IO.SeekOrigin.Current);

								Type msgType = null;
								// Reply messages are built by reflection from their type; if
								// several arrive, response.message holds the last one.
								if (RequestProtocolTypes.TryGetValue (msgID, out msgType)) { // for REQ_XXX message
									XDR.IMessage message = (XDR.IMessage)msgType.InvokeMember (null, System.Reflection.BindingFlags.CreateInstance, null, null, null);
									message.Load (readStream);

									if (header.errCode == 0)
									{
										Logger.Log (string.Format("<color=green><b>{0}</b></color> {1} : <color=green>{2}</color>\n<b>CONTENTS</b> {3}",
											message.GetName (), DorroRa.Util.JSON.ToJson(header), (STAR_ErrCode)header.errCode, DorroRa.Util.JSON.ToJson(message)));
									}
									else
									{
										Logger.Log (string.Format("<color=red><b>{0}</b></color> {1} : <color=red>{2}({3:X8})</color>\n<b>CONTENTS</b> {4}",
											message.GetName (), DorroRa.Util.JSON.ToJson(header), (STAR_ErrCode)header.errCode, header.errCode, DorroRa.Util.JSON.ToJson(message)));
									}
									response.message = message;
									messageList.Add (message);
								}
								else if (PushProtocolTypes.TryGetValue (msgID, out msgType)) {	// for PUSH_XXX message
									XDR.IMessage message = (XDR.IMessage)msgType.InvokeMember (null, System.Reflection.BindingFlags.CreateInstance, null, null, null);
									message.Load (readStream);
									if (header.errCode == 0)
									{
										Logger.Log (string.Format("<color=green><b>{0}</b></color> {1} : <color=green>{2}</color>\n<b>CONTENTS</b> {3}",
											message.GetName (), DorroRa.Util.JSON.ToJson(header), (STAR_ErrCode)header.errCode, DorroRa.Util.JSON.ToJson(message)));
									}
									else
									{
										Logger.Log (string.Format("<color=red><b>{0}</b></color> {1} : <color=red>{2}({3:X8})</color>\n<b>CONTENTS</b> {4}",
											message.GetName (), DorroRa.Util.JSON.ToJson(header), (STAR_ErrCode)header.errCode, header.errCode, DorroRa.Util.JSON.ToJson(message)));
									}
									messageList.Add (message);
									Action<XDR.IMessage> actGameService = null;
									if(pushMessageHandlers.TryGetValue(message.GetType(), out actGameService))
									{
										actGameService(message);
									}
									if(AdditionalPushMessageHandler.TryGetValue(message.GetType(), out actGameService))
									{
										actGameService(message);
									}
								}else{
									Logger.LogError("[ObservableNetworkClient]Protocol Not Found : nMsgID( " + msgID + " )");

									// An unknown id aborts parsing and returns a fresh error
									// Response, dropping the header already read.
									return new Response {
										header = new STAR_RES_Header{
											errCode	= ProtocolErrorCode,
											errMsg	= "Protocol Not Found - " + msgID
										}
									};
								}
							} else {
								Logger.LogError("Stream size is invalid (msgLen : " + msgLen);
								break;
							}
							// Deducts the length field plus the record, e.g. 20 bytes left with
							// msgLen 12 leaves 4.
							remainLen -= msgLen + 4;
						}
						else {
							Logger.LogError("Stream size is invalid (remainLen: " + remainLen + ")");
							break;
						}
					}
				}
			}
			catch (Exception ex) {
				// Any read or decompression exception replaces the header with the protocol error
				// code; a message already loaded stays in response.message.
				response.header = new STAR_RES_Header{
					errCode	= ProtocolErrorCode,
					errMsg	= ex.Message
				};
				Logger.LogError (ex.Message);
			}
			return response;
		}

		/// <summary>
		/// Inflates gzip data in 4096-byte chunks until Read returns 0, then returns the whole
		/// result.
		/// </summary>
		private byte [] decompress(byte[] data){
			byte[] buffer = new byte[4096];
			using( var gzip = new System.IO.Compression.GZipStream(new System.IO.MemoryStream(data), System.IO.Compression.CompressionMode.Decompress))
			using( var ms = new System.IO.MemoryStream()){
				int size = 0;
				do{
					size = gzip.Read(buffer, 0, 4096);
					if (0 < size) {
						ms.Write(buffer, 0, size);
					}
				}while(0 < size);
				return ms.ToArray();
			}
		}

		public void TraceActivation()
		{
			if(IsNetworkOffline)
			{
				return;
			}

			// Skipped when offline or before the Facebook SDK is initialized.
			if(FB.IsInitialized)
			{
				FB.ActivateApp();
			}			
		}

		public void TraceDeactivation()
		{
			if(IsNetworkOffline)
			{
				return;
			}
		}

		public void TracePayment(string itemCode, float payment, float unitCost, string currency, int level)
		{
			if(IsNetworkOffline)
			{
				return;
			}
		}

		/// <summary>
		/// In the editor the event is only logged; offline it is dropped; otherwise it is sent once
		/// per name unless allowRepeat is true.
		/// </summary>
		public void SendEventToSingular(string evtName, bool allowRepeat = false, params object[] args)
        {
            if(Application.isEditor)
            {
				Logger.Log("[Singular] " + evtName);
                return;
            }
			if(IsNetworkOffline)
			{
				return;
			}
			// The "SA_" key is stored after every send, even with allowRepeat, so a later call
			// without allowRepeat is suppressed.
			string key = string.Concat("SA_", evtName);
			if(!allowRepeat && MomoPrefs.HasKey(key))
			{
				return;
			}
			if(args?.Length > 0)
			{
                SingularSDK.Event(evtName, args);
			}else{
                SingularSDK.Event(evtName);
			}
			MomoPrefs.SetInt(key, 1);
		}

		/// <summary>
		/// Returns false without sending when offline or when the Facebook SDK is not initialized.
		/// </summary>
		private bool sendFBEvent(string eventName, float? valueToSum = null, params AppEventParam[] parameters)
		{
			if(IsNetworkOffline)
			{
				return false;
			}
			if(!FB.IsInitialized)
			{
				return false;
			}

			// Disposing clears the shared parameter dictionary so parameters do not carry over
			// into the next event.
			using(var aep = FBAppEventParam.Get(parameters))
			{
				Logger.Log(string.Format("[Analytics] Send FB Event: {0}", eventName));
				FB.LogAppEvent(eventName, valueToSum, aep);
			}

			return true;
		}

		/// <summary>
		/// Checks the key but never records it, so the event repeats until something else stores
		/// the key.
		/// </summary>
		public bool SendFBAppEventKeyR(string eventName, string key = null, float? valueToSum = null, params AppEventParam[] parameters)
		{
			if(string.IsNullOrEmpty(key) || !LocalPrefs.Instance.HasKey(key))
			{
                return sendFBEvent(eventName, valueToSum, parameters);
            }
			return false;
		}

		public bool SendFBAppEvent(string eventName, string key = null, float? valueToSum = null, params AppEventParam[] parameters)
		{
			// The key is stored before sending, so the event is not tried again even if
			// sendFBEvent returns false because of being offline.
			if(string.IsNullOrEmpty(key) || !LocalPrefs.Instance.HasKey(key))
			{
				if(!string.IsNullOrEmpty(key))
				{
					LocalPrefs.Instance.SetInt(key, 1);
				}
                return sendFBEvent(eventName, valueToSum, parameters);
            }
			return false;
		}

		public bool SendFBPurchases(string currency, float amount, params AppEventParam[] parameters)
		{
			if(IsNetworkOffline)
			{
				return false;
			}
			if(!FB.IsInitialized)
			{
				return false;
			}

			using(var aep = FBAppEventParam.Get(parameters))
			{
				Logger.Log(string.Format("[Analytics] Send FB Purchases: {0} {1}", currency, amount));
				FB.LogPurchase(amount, currency, aep);
			}

			return true;
		}

		/// <summary>
		/// Wraps a single static parameter dictionary that is reused by every event; Get fills it
		/// and Dispose empties it.
		/// </summary>
		private class FBAppEventParam : IDisposable
		{
			private Dictionary<string, object> appParams;
			private static FBAppEventParam instance = null;

			private FBAppEventParam()
			{
				appParams = new Dictionary<string, object>();
			}

			public static FBAppEventParam Get(params AppEventParam[] eventParams)
			{
				// The instance is created on first use and shared afterwards.
				instance = instance ?? new FBAppEventParam();

				if(eventParams != null && eventParams.Length > 0)
				{
					foreach(var param in eventParams)
					{
						instance.appParams.Set<string, object>(param.Name, param.Value);
					}
				}

				return instance;
			}

			public void Dispose()
			{
				appParams.Clear();
			}

			/// <summary>
			/// Lets the wrapper be passed where the SDK expects a parameter dictionary.
			/// </summary>
			public static implicit operator Dictionary<string, object>(FBAppEventParam p)
			{
				return p.appParams;
			}
		}

		/// <summary>
		/// Rebuilds the level set to 1 to 10, 15, 30 and 45; runs on Initialize and after each
		/// successful login.
		/// </summary>
		public void RefreshAnalytics()
		{
			clearedLevelToSendAnalytics.Clear();
			clearedLevelToSendAnalytics.Add(1);
			clearedLevelToSendAnalytics.Add(2);
			clearedLevelToSendAnalytics.Add(3);
			clearedLevelToSendAnalytics.Add(4);
			clearedLevelToSendAnalytics.Add(5);
			clearedLevelToSendAnalytics.Add(6);
			clearedLevelToSendAnalytics.Add(7);
			clearedLevelToSendAnalytics.Add(8);
			clearedLevelToSendAnalytics.Add(9);
			clearedLevelToSendAnalytics.Add(10);
			clearedLevelToSendAnalytics.Add(15);
			clearedLevelToSendAnalytics.Add(30);
			clearedLevelToSendAnalytics.Add(45);
		}
		private void RefreshLogAndCrash()
		{
			var userID			= HSPController.Platform.UserID;
			var logConfig		= ToastLoggerConfig.Instance;
			// When no logger configuration asset exists, only a warning is logged, but the
			// performance-test id is still set.
			if(logConfig != null)
			{
                var ltConfig = new Toast.Logger.ToastLoggerConfiguration
                {
                    ProjectKey              = logConfig.ProjectKey,
                    ServiceZone             = logConfig.ServiceZone,
                    EnableCrashErrorLog     = true,
                    EnableCrashReporter     = true,
                };
                ToastLogger.Initialize(ltConfig);
				ToastLogger.Log(ToastLogLevel.DEBUG, "Toast Logger Initialized");
			}
			else
			{
				Logger.LogWarning ("Toast Logger Configuration is not exists...");
			}
			PerftestManager.SetId(userID);
		}

		static readonly string PrefKeyToLobbyInfoHistory = "TAKED_LOBBY_INFO";
		public bool TakedLobbyMainInfo {
			// True once the lobby-info flag has been written to PlayerPrefs by
			// RecordToTakedLobbyInfo.
			get { return PlayerPrefs.HasKey (PrefKeyToLobbyInfoHistory); }
		}
		public void DeleteRecordToTakedLobbyInfo ()
		{
			PlayerPrefs.DeleteKey (PrefKeyToLobbyInfoHistory);
		}

		public static bool ShowNotAvailablePopupOnOffline()
		{
			// Shows the disconnected popup and returns true so the caller can abort its action.
			if(IsNetworkOffline)
			{
				ImagePopupController.ShowDisconnectedPopup (Localization.Get ("popup_offline_notice_2"));
				return true;
			}
			return false;
		}
		public static bool IsNetworkOffline {
			// Offline state is taken only from Unity's reachability value, not from a server
			// check.
			get { return Application.internetReachability == NetworkReachability.NotReachable; }
		}
		public void TryToRestoreNetwork(Action<bool> onFinish)
		{
			StartCoroutine(CoroutineToRestoreNetwork(onFinish));
		}
		/// <summary>
		/// Succeeds only if the device reports reachability, a health URL was set by InitCommonURL,
		/// and a request to that URL returns no error.
		/// </summary>
		private IEnumerator CoroutineToRestoreNetwork(Action<bool> onFinish)
		{
			Logger.Log("[ObservableNetworkClient]CoroutineToRestoreNetwork");
			if(Application.internetReachability == NetworkReachability.NotReachable)
			{
				onFinish(false);
				yield break;
			}
			if(healthURL.IsNullOrEmpty())
			{
				Logger.LogWarning("[ObservableNetworkClient]health check url not embedded");
				onFinish(false);
				yield break;
			}
			Logger.Log("[ObservableNetworkClient]HEALTH CHECK URL : " + healthURL);
			WWW www = new WWW(healthURL);
			yield return www;
			if(!string.IsNullOrEmpty(www.error))
			{
				Logger.LogError("[CoroutineToRestoreNetwork]Error : " + www.error);
				onFinish(false);
				yield break;
			}
			Logger.Log("[ObservableNetworkClient/]Network Restored");
			// onFinish is called first, then handed to each linked handler's OnNetworkRestored.
			onFinish(true);
			linkedSceneHandlerList.ForEach(handler => handler.OnNetworkRestored(onFinish));
		}

		private void RecordToTakedLobbyInfo ()
		{
			PlayerPrefs.SetInt (PrefKeyToLobbyInfoHistory, 1);
		}
	}
}
