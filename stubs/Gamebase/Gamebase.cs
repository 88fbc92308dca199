// Stand-in for the Toast Gamebase SDK's static API (Toast.Gamebase.Gamebase). There is no Gamebase server here: its
// members (IdP accounts, push settings, payments) live in one file per machine, GAME_ACCOUNTS_FILE (default
// gamebase-standin-accounts.json in the temp folder), and the device's session in Application.persistentDataPath.
// A guest login always succeeds, as the member of the device (SystemInfo.deviceUniqueIdentifier, GAME_DEVICE_ID); a
// Facebook or Google login succeeds as the local user of FB_LOCAL_USER / GPG_LOCAL_USER (see the FB and
// PlayGamesPlatform stand-ins), as the member that account is mapped to, and answers "user cancelled" when none is set.
// A purchase answers "user cancelled" (not paid) unless a test called Purchase.TestSetNextPurchasePaid; a paid one is
// kept as the member's payment until the game server consumes it (the GameServer stand-in reads the same file). The
// launching information carries the game server address from GAME_SERVER_URL (default http://127.0.0.1:8470/v1_0/)
// in launching.app.accessInfo.serverAddress. A web view stays open until the back key. Callbacks come on a later
// frame, on the player loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Toast.Gamebase.GamebaseResponse.Auth;
using Toast.Gamebase.GamebaseResponse.Launching;
using Toast.Gamebase.GamebaseResponse.Purchase;

namespace Toast.Gamebase
{
	public static class Gamebase
	{
		// Gamebase error codes used here.
		internal const int SUCCESS = 0, NOT_INITIALIZED = 1, NOT_LOGGED_IN = 2, INVALID_PARAMETER = 3, NOT_SUPPORTED = 10,
			AUTH_USER_CANCELED = 3001, AUTH_NOT_SUPPORTED_PROVIDER = 3002, AUTH_TOKEN_LOGIN_FAILED = 3101,
			AUTH_TOKEN_LOGIN_INVALID_LAST_LOGGED_IN_IDP = 3103, AUTH_ADD_MAPPING_ALREADY_MAPPED_TO_OTHER_MEMBER = 3302,
			AUTH_ADD_MAPPING_ALREADY_HAS_SAME_IDP = 3303, AUTH_REMOVE_MAPPING_FAILED = 3401,
			AUTH_REMOVE_MAPPING_LAST_MAPPED_IDP = 3402, AUTH_REMOVE_MAPPING_LOGGED_IN_IDP = 3403,
			PURCHASE_USER_CANCELED = 4001, PURCHASE_UNKNOWN_ERROR = 4999;

		internal const string Domain = "Toast.Gamebase.Gamebase";
		internal const string DefaultServerUrl = "http://127.0.0.1:8470/v1_0/";

		// The device's session, in its data folder.
		sealed class State
		{
			public string sessionUserId;
			public string sessionProvider;
			public string lastProvider;
		}

		// The Gamebase members of this machine, in GAME_ACCOUNTS_FILE: read afresh on each use, as another start may
		// have changed them.
		sealed class Members
		{
			public Dictionary<string, string> accounts = new Dictionary<string, string>();		// "idp:idpUserId" -> Gamebase userId
			public Dictionary<string, GamebaseResponse.Push.PushConfiguration> push = new Dictionary<string, GamebaseResponse.Push.PushConfiguration>();
			public List<Payment> payments = new List<Payment>();
		}

		sealed class Payment
		{
			public string userId;
			public PurchasableReceipt receipt;
			public bool consumed;
		}

		static bool initialized;
		static State state;
		static string statePath;

		static State Data
		{
			get
			{
				var path = Path.Combine(UnityEngine.Application.persistentDataPath, "gamebase-standin.json");
				if (state == null || path != statePath)
				{
					statePath = path;
					state = null;
					try { if (File.Exists(path)) state = JsonConvert.DeserializeObject<State>(File.ReadAllText(path)); } catch (Exception) { }
					state = state ?? new State();
				}
				return state;
			}
		}

		static void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(statePath));
			File.WriteAllText(statePath, JsonConvert.SerializeObject(state, Formatting.Indented));
		}

		static string MembersPath
		{
			get
			{
				var path = Environment.GetEnvironmentVariable("GAME_ACCOUNTS_FILE");
				return string.IsNullOrWhiteSpace(path) ? Path.Combine(Path.GetTempPath(), "gamebase-standin-accounts.json") : path.Trim();
			}
		}

		// Reads the members, lets `use` read or change them and writes them back, holding the file meanwhile against the
		// other starts and the server stand-in.
		static T WithMembers<T>(Func<Members, T> use)
		{
			var path = Path.GetFullPath(MembersPath);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			for (int tries = 0; ; tries++)
			{
				try
				{
					using (var file = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
					{
						Members members = null;
						try { members = JsonConvert.DeserializeObject<Members>(new StreamReader(file, leaveOpen: true).ReadToEnd()); } catch (JsonException) { }
						members = members ?? new Members();
						var result = use(members);
						file.SetLength(0);
						using (var writer = new StreamWriter(file))
							writer.Write(JsonConvert.SerializeObject(members, Formatting.Indented));
						return result;
					}
				}
				catch (IOException) when (tries < 500) { System.Threading.Thread.Sleep(10); }
			}
		}

		internal static void Later(Action action) { UniRx.MainThreadDispatcher.Post(action); }
		static GamebaseError Error(int code, string message) { return new GamebaseError(code, Domain, message); }

		public static bool IsSuccess(GamebaseError error) { return error == null || error.code == SUCCESS; }

		// ---- initialization ----
		public static void Initialize(GamebaseCallback.GamebaseDelegate<LaunchingInfo> callback) { Initialize(null, callback); }

		/// <summary>
		/// The configuration is ignored, and initialization never fails here. The Gamebase SDK
		/// reads the app ID and version from it.
		/// </summary>
		public static void Initialize(GamebaseRequest.GamebaseConfiguration configuration, GamebaseCallback.GamebaseDelegate<LaunchingInfo> callback)
		{
			Later(() =>
			{
				initialized = true;
				callback?.Invoke(Launching.GetLaunchingInformations(), null);
			});
		}

		// ---- authentication ----
		public static string GetLastLoggedInProvider() { return Data.lastProvider ?? string.Empty; }

		public static void Login(string providerName, GamebaseCallback.GamebaseDelegate<AuthToken> callback) { Later(() => Answer(callback, DoLogin(providerName))); }
		/// <summary>
		/// additionalInfo is ignored in this stub. The Gamebase SDK passes it on to the IdP login.
		/// </summary>
		public static void Login(string providerName, Dictionary<string, object> additionalInfo, GamebaseCallback.GamebaseDelegate<AuthToken> callback) { Login(providerName, callback); }
		/// <summary>
		/// Only provider_name is read from credentialInfo, so this goes through the same local
		/// sign-in as Login(providerName). The Gamebase SDK instead logs in with the IdP token
		/// carried in the credential.
		/// </summary>
		public static void Login(Dictionary<string, object> credentialInfo, GamebaseCallback.GamebaseDelegate<AuthToken> callback) { Login(Provider(credentialInfo), callback); }

		public static void LoginForLastLoggedInProvider(GamebaseCallback.GamebaseDelegate<AuthToken> callback)
		{
			Later(() =>
			{
				var d = Data;
				if (!initialized) { Answer(callback, Error(NOT_INITIALIZED, "Gamebase is not initialized")); return; }
				if (string.IsNullOrEmpty(d.sessionProvider)) { Answer(callback, Error(AUTH_TOKEN_LOGIN_INVALID_LAST_LOGGED_IN_IDP, "No session of a last logged-in IdP")); return; }
				var result = DoLogin(d.sessionProvider);
				if (result is GamebaseError e && e.code != SUCCESS) result = new GamebaseError(AUTH_TOKEN_LOGIN_FAILED, Domain, "Token login failed", e);
				Answer(callback, result);
			});
		}

		public static void Logout(GamebaseCallback.ErrorDelegate callback)
		{
			Later(() =>
			{
				var d = Data;
				d.sessionUserId = d.sessionProvider = null;
				Save();
				callback?.Invoke(null);
			});
		}

		public static void Withdraw(GamebaseCallback.ErrorDelegate callback)
		{
			Later(() =>
			{
				var d = Data;
				if (d.sessionUserId == null) { callback?.Invoke(Error(NOT_LOGGED_IN, "Not logged in")); return; }
				WithMembers(m =>
				{
					foreach (var key in m.accounts.Where(a => a.Value == d.sessionUserId).Select(a => a.Key).ToList()) m.accounts.Remove(key);
					return m.push.Remove(d.sessionUserId);
				});
				d.sessionUserId = d.sessionProvider = null;
				d.lastProvider = null;
				Save();
				callback?.Invoke(null);
			});
		}

		public static void AddMapping(string providerName, GamebaseCallback.GamebaseDelegate<AuthToken> callback) { Later(() => Answer(callback, DoAddMapping(providerName))); }
		/// <summary>
		/// additionalInfo is ignored here, unlike the Gamebase SDK, which passes it on to the IdP.
		/// </summary>
		public static void AddMapping(string providerName, Dictionary<string, object> additionalInfo, GamebaseCallback.GamebaseDelegate<AuthToken> callback) { AddMapping(providerName, callback); }
		/// <summary>
		/// Only provider_name is read from credentialInfo, so the mapping uses the local sign-in
		/// rather than the credential's IdP token, as the Gamebase SDK would.
		/// </summary>
		public static void AddMapping(Dictionary<string, object> credentialInfo, GamebaseCallback.GamebaseDelegate<AuthToken> callback) { AddMapping(Provider(credentialInfo), callback); }

		public static void RemoveMapping(string providerName, GamebaseCallback.ErrorDelegate callback)
		{
			Later(() =>
			{
				var d = Data;
				if (d.sessionUserId == null) { callback?.Invoke(Error(NOT_LOGGED_IN, "Not logged in")); return; }
				callback?.Invoke(WithMembers(m =>
				{
					var mine = m.accounts.Where(a => a.Value == d.sessionUserId).Select(a => a.Key).ToList();
					var key = mine.FirstOrDefault(k => k.StartsWith(providerName + ":", StringComparison.Ordinal));
					if (key == null) return Error(AUTH_REMOVE_MAPPING_FAILED, providerName + " is not mapped");
					if (providerName == d.sessionProvider) return Error(AUTH_REMOVE_MAPPING_LOGGED_IN_IDP, "The logged-in IdP cannot be removed");
					if (mine.Count == 1) return Error(AUTH_REMOVE_MAPPING_LAST_MAPPED_IDP, "The last mapped IdP cannot be removed");
					m.accounts.Remove(key);
					return null;
				}));
			});
		}

		static string Provider(Dictionary<string, object> credentialInfo)
		{
			return credentialInfo != null && credentialInfo.TryGetValue("provider_name", out var p) ? p as string : null;
		}

		// The IdP account of a provider: "idp:idpUserId", or an error.
		static object IdpKey(string providerName)
		{
			switch (providerName)
			{
				case "guest":
					return "guest:" + UnityEngine.SystemInfo.deviceUniqueIdentifier;
				case "facebook":
					if (!Facebook.Unity.FB.LocalSignIn()) return Error(AUTH_USER_CANCELED, "User cancelled the facebook login");
					return "facebook:" + Facebook.Unity.AccessToken.CurrentAccessToken.UserId;
				case "google":
					if (!GooglePlayGames.PlayGamesPlatform.TryLocalUser(out var id, out var name)) return Error(AUTH_USER_CANCELED, "User cancelled the google login");
					GooglePlayGames.PlayGamesPlatform.Instance.SignInLocal(id, name);
					return "google:" + id;
				case null:
				case "":
					return Error(INVALID_PARAMETER, "No provider name");
				default:
					return Error(AUTH_NOT_SUPPORTED_PROVIDER, providerName + " is not supported");
			}
		}

		static object DoLogin(string providerName)
		{
			if (!initialized) return Error(NOT_INITIALIZED, "Gamebase is not initialized");
			var key = IdpKey(providerName);
			if (key is GamebaseError) return key;
			var d = Data;
			d.sessionUserId = WithMembers(m =>
			{
				if (!m.accounts.TryGetValue((string)key, out var userId))
					m.accounts[(string)key] = userId = NewUserId();
				return userId;
			});
			d.sessionProvider = providerName;
			d.lastProvider = providerName;
			Save();
			return Token(providerName);
		}

		static object DoAddMapping(string providerName)
		{
			if (!initialized) return Error(NOT_INITIALIZED, "Gamebase is not initialized");
			var d = Data;
			if (d.sessionUserId == null) return Error(NOT_LOGGED_IN, "Not logged in");
			var key = IdpKey(providerName);
			if (key is GamebaseError) return key;
			var error = WithMembers(m =>
			{
				if (m.accounts.TryGetValue((string)key, out var owner))
					return owner == d.sessionUserId ? Error(AUTH_ADD_MAPPING_ALREADY_HAS_SAME_IDP, "Already mapped") : Error(AUTH_ADD_MAPPING_ALREADY_MAPPED_TO_OTHER_MEMBER, "Mapped to another member");
				if (m.accounts.Any(a => a.Value == d.sessionUserId && a.Key.StartsWith(providerName + ":", StringComparison.Ordinal)))
					return Error(AUTH_ADD_MAPPING_ALREADY_HAS_SAME_IDP, "The member already has a " + providerName + " account");
				m.accounts[(string)key] = d.sessionUserId;
				return null;
			});
			return error ?? (object)Token(providerName);
		}

		static AuthToken Token(string providerName)
		{
			var d = Data;
			var member = new AuthToken.Member { userId = d.sessionUserId, appId = "standin", lastLoginDate = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() };
			foreach (var a in WithMembers(m => m.accounts.Where(a => a.Value == d.sessionUserId).ToList()))
			{
				int colon = a.Key.IndexOf(':');
				member.authList.Add(new AuthToken.AuthInfo { userId = a.Value, idPCode = a.Key.Substring(0, colon), authKey = a.Key.Substring(colon + 1) });
			}
			return new AuthToken
			{
				token = new AuthToken.Token { sourceIdPName = providerName, accessToken = "gb-local-token-" + d.sessionUserId },
				member = member,
			};
		}

		static string NewUserId()
		{
			const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
			var bytes = Guid.NewGuid().ToByteArray();
			return new string(bytes.Select(b => chars[b % chars.Length]).ToArray());
		}

		static void Answer<T>(GamebaseCallback.GamebaseDelegate<T> callback, object result) where T : class
		{
			if (result is GamebaseError e) callback?.Invoke(null, e);
			else callback?.Invoke((T)result, null);
		}

		static GamebaseError CheckLoggedIn()
		{
			if (!initialized) return Error(NOT_INITIALIZED, "Gamebase is not initialized");
			if (Data.sessionUserId == null) return Error(NOT_LOGGED_IN, "Not logged in");
			return null;
		}

		// ---- launching ----
		public static class Launching
		{
			// The game server address: GAME_SERVER_URL, else http://127.0.0.1:8470/v1_0/.
			public static LaunchingInfo GetLaunchingInformations()
			{
				var url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
				return new LaunchingInfo
				{
					launching = new LaunchingInfo.Launching
					{
						status = new LaunchingInfo.Launching.Status { code = 200, message = "IN_SERVICE" },
						app = new LaunchingInfo.Launching.App
						{
							typeCode = "CLIENT",
							accessInfo = new LaunchingInfo.Launching.App.AccessInfo { serverAddress = string.IsNullOrWhiteSpace(url) ? DefaultServerUrl : url.Trim(), csInfo = "" },
							idP = new Dictionary<string, LaunchingInfo.Launching.App.IDPInfo>
							{
								{ "guest", new LaunchingInfo.Launching.App.IDPInfo { clientId = "", additional = "" } },
								{ "facebook", new LaunchingInfo.Launching.App.IDPInfo { clientId = "", additional = "" } },
								{ "google", new LaunchingInfo.Launching.App.IDPInfo { clientId = "", additional = "" } },
							},
						},
					},
				};
			}

			/// <summary>
			/// Always 200 in this stub, whatever the launching information says. The Gamebase SDK
			/// gives the status code of the launching answer.
			/// </summary>
			public static int GetLaunchingStatus() { return 200; }
		}

		// ---- purchase ----
		public static class Purchase
		{
			static readonly List<PurchasableItem> catalog = new List<PurchasableItem>();
			static int paidPurchases;

			// Host hook: the products the store offers (as the game's own catalog lists them).
			public static void SetItemCatalog(IEnumerable<PurchasableItem> items)
			{
				catalog.Clear();
				if (items != null) catalog.AddRange(items);
			}

			// Test hook: the next `count` purchases are paid. Nothing in the program calls it.
			public static void TestSetNextPurchasePaid(bool paid = true, int count = 1)
			{
				paidPurchases = paid ? Math.Max(1, count) : 0;
			}

			public static void RequestItemListPurchasable(GamebaseCallback.GamebaseDelegate<List<PurchasableItem>> callback)
			{
				Later(() => { var e = CheckLoggedIn(); callback?.Invoke(e == null ? catalog.Where(i => i.isActive).ToList() : null, e); });
			}

			public static void RequestItemListAtIAPConsole(GamebaseCallback.GamebaseDelegate<List<PurchasableItem>> callback)
			{
				Later(() => { var e = CheckLoggedIn(); callback?.Invoke(e == null ? catalog.ToList() : null, e); });
			}

			public static void RequestPurchase(long itemSeq, GamebaseCallback.GamebaseDelegate<PurchasableReceipt> callback)
			{
				Later(() =>
				{
					var e = CheckLoggedIn();
					if (e != null) { callback?.Invoke(null, e); return; }
					var item = catalog.FirstOrDefault(i => i.itemSeq == itemSeq);
					if (item == null) { callback?.Invoke(null, Error(PURCHASE_UNKNOWN_ERROR, "Unknown itemSeq " + itemSeq)); return; }
					if (paidPurchases <= 0) { callback?.Invoke(null, Error(PURCHASE_USER_CANCELED, "Not paid: user cancelled")); return; }
					paidPurchases--;
					var seq = Guid.NewGuid().ToString("N").Substring(0, 12);
					var receipt = new PurchasableReceipt
					{
						itemSeq = item.itemSeq, price = item.price, currency = item.currency, marketItemId = item.marketItemId,
						paymentSeq = "local-payment-" + seq, purchaseToken = "local-purchase-token-" + seq,
					};
					WithMembers(m => { m.payments.Add(new Payment { userId = Data.sessionUserId, receipt = receipt }); return m; });
					callback?.Invoke(receipt, null);
				});
			}

			public static void RequestRetryTransaction(GamebaseCallback.GamebaseDelegate<PurchasableRetryTransactionResult> callback)
			{
				// Always answers an empty result, and nothing is retried. The Gamebase SDK retries
				// pending store transactions here.
				Later(() => { var e = CheckLoggedIn(); callback?.Invoke(e == null ? new PurchasableRetryTransactionResult() : null, e); });
			}

			// The member's paid purchases that the game server has not consumed yet.
			public static void RequestItemListOfNotConsumed(GamebaseCallback.GamebaseDelegate<List<PurchasableReceipt>> callback)
			{
				Later(() =>
				{
					var e = CheckLoggedIn();
					callback?.Invoke(e == null ? WithMembers(m => m.payments.Where(p => p.userId == Data.sessionUserId && !p.consumed).Select(p => p.receipt).ToList()) : null, e);
				});
			}
		}

		// ---- push ----
		public static class Push
		{
			public static void QueryPush(GamebaseCallback.GamebaseDelegate<GamebaseResponse.Push.PushConfiguration> callback)
			{
				Later(() =>
				{
					var e = CheckLoggedIn();
					if (e != null) { callback?.Invoke(null, e); return; }
					var config = WithMembers(m => m.push.TryGetValue(Data.sessionUserId, out var c) ? c : null);
					callback?.Invoke(config ?? new GamebaseResponse.Push.PushConfiguration(), null);
				});
			}

			public static void RegisterPush(GamebaseRequest.Push.PushConfiguration pushConfiguration, GamebaseCallback.ErrorDelegate callback)
			{
				Later(() =>
				{
					var e = CheckLoggedIn();
					if (e == null && pushConfiguration == null) e = Error(INVALID_PARAMETER, "No push configuration");
					if (e == null)
					{
						WithMembers(m => m.push[Data.sessionUserId] = new GamebaseResponse.Push.PushConfiguration
						{
							pushEnabled = pushConfiguration.pushEnabled, adAgreement = pushConfiguration.adAgreement,
							adAgreementNight = pushConfiguration.adAgreementNight, displayLanguageCode = pushConfiguration.displayLanguageCode,
						});
					}
					callback?.Invoke(e);
				});
			}
		}

		// ---- web view: nothing is drawn; the view logs its URL and stays over the game until the back key closes it ----
		public static class Webview
		{
			/// <summary>
			/// schemeList and schemeEvent are ignored in this stub, so schemeEvent is never called.
			/// The Gamebase SDK calls it when the page opens one of the listed schemes.
			/// </summary>
			public static void ShowWebView(string url, GamebaseRequest.Webview.GamebaseWebViewConfiguration configuration = null, GamebaseCallback.ErrorDelegate closeCallback = null, List<string> schemeList = null, GamebaseCallback.GamebaseDelegate<string> schemeEvent = null)
			{
				UnityEngine.Debug.Log("[Gamebase] Web view opened: " + url + (configuration?.title != null ? " (" + configuration.title + ")" : ""));
				UnityEngine.Input.NativeBack = () =>
				{
					UnityEngine.Input.NativeBack = null;
					UnityEngine.Debug.Log("[Gamebase] Web view closed: " + url);
					Later(() => closeCallback?.Invoke(null));
				};
			}
		}
	}

	public class GamebaseCallback
	{
		public delegate void ErrorDelegate(GamebaseError error);
		public delegate void GamebaseDelegate<T>(T data, GamebaseError error);
		public delegate void DataDelegate<T>(T data);
	}
}
