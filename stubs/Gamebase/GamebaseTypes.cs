// Stand-in for the Toast Gamebase SDK (Toast.Gamebase): the error, request and response types, the adapter base and
// the SDK's log helpers, beside the parts that src/Toast holds itself.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Toast.Gamebase
{
	public class GamebaseError
	{
		public int code;
		public string domain;
		public string message;
		public GamebaseError error;
		public string transactionId;

		public GamebaseError() { }

		public GamebaseError(int code, string domain = null, string message = null, GamebaseError error = null, string transactionId = null)
		{
			this.code = code;
			this.domain = domain;
			this.message = message;
			this.error = error;
			this.transactionId = transactionId;
		}

		public override string ToString() { return JsonConvert.SerializeObject(this); }
	}

	public class GamebaseRequest
	{
		public class GamebaseConfiguration
		{
			public string appID;
			public string appVersion;
			public string displayLanguageCode;
			public string storeCode;
			public string fcmSenderId;
			public bool enablePopup;
			public bool enableLaunchingStatusPopup = true;
			public bool enableBanPopup = true;
			public bool enableKickoutPopup = true;
		}

		public class Push
		{
			public class PushConfiguration
			{
				public bool pushEnabled;
				public bool adAgreement;
				public bool adAgreementNight;
				public string displayLanguageCode;
			}
		}

		public class Webview
		{
			public class GamebaseWebViewConfiguration
			{
				public string title;
				public int orientation;
				public bool isNavigationBarVisible = true;
				public bool isBackButtonVisible = true;
			}
		}

		public class Analytics
		{
			public class GameUserData
			{
				public int userLevel;
				public string channelId;
				public string characterId;
				public string classId;
			}

			public class LevelUpData
			{
				public int userLevel;
				public long levelUpTime;
			}
		}
	}

	public abstract class AdapterBase
	{
		public abstract string domain { get; }
		public abstract string version { get; }

		protected void FireNotSupportedAPI(string domain, string methodName)
		{
			GamebaseLog.Warn(string.Format("{0} is not supported by {1}", methodName, domain), this);
		}
	}

	public interface IAuthAdapter
	{
		void IDPLogin(Action<GamebaseError> callback);
		void IDPLogin(Dictionary<string, object> additionalInfo, Action<GamebaseError> callback);
		void IDPLogout();
		string GetIDPName();
		string GetIDPUserID();
		string GetIDPAccessToken();
		void GetIDPAuthorizationCode(Action<string> callback);
		GamebaseResponse.Auth.AuthProviderProfile GetIDPProfile();
	}

	public static class GamebaseLog
	{
		public static void Debug(string message, object domain) { UnityEngine.Debug.Log(Format("Debug", message, domain)); }
		public static void Warn(string message, object domain) { UnityEngine.Debug.LogWarning(Format("Warn", message, domain)); }
		public static void Error(string message, object domain) { UnityEngine.Debug.LogError(Format("Error", message, domain)); }

		static string Format(string level, string message, object domain)
		{
			var d = domain == null ? "" : domain as string ?? domain.GetType().Name;
			return string.Format("[TCGB][{0}] [{1}] {2}", level, d, message);
		}
	}

	// The SDK's own logger, which src/Toast/Gamebase/GamebaseAsync.cs calls as `Logger.Log`.
	public static class Logger
	{
		public static void Log(string message) { UnityEngine.Debug.Log(message); }
	}
}

namespace Toast.Gamebase.GamebaseResponse.Auth
{
	public class AuthToken
	{
		public Token token;
		public Member member;

		public class Token
		{
			public string sourceIdPName;
			public string accessToken;
		}

		public class Member
		{
			public string userId;
			public string valid = "Y";
			public string appId;
			public long regDate;
			public long lastLoginDate;
			public List<AuthInfo> authList = new List<AuthInfo>();
		}

		public class AuthInfo
		{
			public string userId;
			public string authSystem = "gbid";
			public string idPCode;
			public string authKey;
			public long regDate;
		}
	}

	public class AuthProviderProfile
	{
		public Dictionary<string, object> information;
	}
}

namespace Toast.Gamebase.GamebaseResponse.Launching
{
	public class LaunchingInfo
	{
		public Launching launching;

		public class Launching
		{
			public Status status;
			public App app;

			public class Status
			{
				public int code;
				public string message;
			}

			public class App
			{
				public AccessInfo accessInfo;
				public Dictionary<string, IDPInfo> idP;
				public string typeCode;

				public class AccessInfo
				{
					public string serverAddress;
					public string csInfo;
				}

				public class IDPInfo
				{
					public string clientId;
					public string clientSecret;
					public string additional;
				}
			}
		}
	}
}

namespace Toast.Gamebase.GamebaseResponse.Purchase
{
	public class PurchasableItem
	{
		public long itemSeq;
		public float price;
		public string currency;
		public string itemName;
		public string marketItemId;
		public string productType = "CONSUMABLE";
		public string localizedPrice;
		public bool isActive = true;
	}

	public class PurchasableReceipt
	{
		public long itemSeq;
		public float price;
		public string currency;
		public string paymentSeq;
		public string purchaseToken;
		public string marketItemId;
	}

	public class PurchasableRetryTransactionResult
	{
		public List<PurchasableReceipt> successList = new List<PurchasableReceipt>();
		public List<PurchasableReceipt> failList = new List<PurchasableReceipt>();
	}
}

namespace Toast.Gamebase.GamebaseResponse.Push
{
	public class PushConfiguration
	{
		public bool pushEnabled;
		public bool adAgreement;
		public bool adAgreementNight;
		public string displayLanguageCode;
	}
}

// SDK namespaces that the game's files import without using anything from them. A namespace of a referenced
// assembly exists for `using` only when it holds a type, hence the internal marker in each.
namespace Toast.Gamebase.Network { internal static class __NamespaceMarker { } }
namespace Toast.Gamebase.Internal { internal static class __NamespaceMarker { } }
namespace Toast.Gamebase.Internal.DeepLink { internal static class __NamespaceMarker { } }
namespace Toast.Gamebase.Internal.Option { internal static class __NamespaceMarker { } }
namespace Toast.Gamebase.Internal.PluginHandler { internal static class __NamespaceMarker { } }
namespace Toast.Gamebase.Internal.Promotion { internal static class __NamespaceMarker { } }
namespace Toast.Gamebase.Internal.Migration { internal static class __NamespaceMarker { } }
namespace Toast.Gamebase.Internal.Monitoring { internal static class __NamespaceMarker { } }
namespace Toast.Gamebase.Internal.Instrumentation { internal static class __NamespaceMarker { } }
namespace Toast.Gamebase.Internal.Tracking.Gamelog { internal static class __NamespaceMarker { } }
namespace Toast.Gamebase.Push { internal static class __NamespaceMarker { } }
namespace Toast.Gamebase.Tracking { internal static class __NamespaceMarker { } }
namespace Toast.Gamebase.Agent { internal static class __NamespaceMarker { } }
namespace Toast.Gamebase.GSLB { internal static class __NamespaceMarker { } }
namespace Toast.Gamebase.Analytics { internal static class __NamespaceMarker { } }
namespace Toast.Gamebase.ServerPush { internal static class __NamespaceMarker { } }
namespace Toast.Gamebase.RetryQueue { internal static class __NamespaceMarker { } }
namespace Toast.Billing { internal static class __NamespaceMarker { } }
