/*
 * Defines the platform account contract and its shared Toast Gamebase implementation. Login
 * initializes Gamebase once it first succeeds, calls then go through GamebaseAsync, and ToResult
 * turns each Gamebase error into a PlatformRequestResult. A successful login, mapping change,
 * logout or withdrawal either passes through setMember or edits loginTypes directly, then
 * publishes a copy of the login types on LoginChangedAsObservable. Changes to UserID reach
 * UserIDAsObservable. Subclasses supply the device side: platform setup, provider sign-in state,
 * an optional authorization code and local notifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Toast.Gamebase;
using Toast.Gamebase.GamebaseResponse.Purchase;
using UniRx;
using UnityEngine;

#pragma warning disable CS1998
namespace DorroRa.Service
{
	/// <summary>
	/// Push consent as the settings screen and the notifications read it: CommonPush is push
	/// allowed, On is push together with the advertising agreement.
	/// </summary>
	public enum PushAgreement
	{
		None = 0,
		CommonPush,
		/// <summary>
		/// Order matters because RegisterPushAgreements compares with &gt; and &gt;=. On must stay
		/// above CommonPush, and None must stay lowest.
		/// </summary>
		On,
	}

	public interface IPlatformService
	{
		bool IsLoggedIn();
		bool IsLoggedIn(LoginType loginType);
		bool HasLoginType(LoginType loginType);
		IEnumerable<LoginType> LoginTypes { get; }
		int LoginTypeCount { get; }

		string UserID { get; set; }
		string Token { get; }
		string GameServerAddress { get; }
		IObservable<string> UserIDAsObservable { get; }
		IObservable<IEnumerable<LoginType>> LoginChangedAsObservable { get; }

		Task<PlatformRequestResult> Login(LoginType loginType);
		Task<PlatformRequestResult> AddMapping(LoginType loginType);
		Task<PlatformRequestResult> Logout(bool moveToIntroScene);
		Task<PlatformRequestResult> Withdraw(bool gotoIntro = true);
		Task<PlatformRequestResult> RemoveMapping(LoginType loginType, bool loginToAlternativeIDP = true);
		void OnApplicationPause(bool isPaused);

		Task<PurchasableItemsResult> UpdatePurchasableItemList();
		Task<PlatformRequestResult> RequestPurchase(long itemSeq);

		Task<PushAgreement> QueryPushAgreements(bool useCache = false);
		Task<PlatformRequestResult> RegisterPushAgreements(PushAgreement agreement);
		void RegisterNotification(long remainsMSec, string msg, string id = null);
		void CancelRegisteredNotification(string id = null);

		Task OpenWebView(string url, Action onShow = null, Action onClose = null);
	}

	/// <summary>
	/// The platform side of the player's account on Toast Gamebase: login and the IdP mappings of
	/// the logged-in member, the store's catalog, push consent and the web view.
	/// </summary>
	public abstract class AbstractPlatformService : IPlatformService
	{
		/// <summary>
		/// Refilled by UpdatePurchasableItemList, which clears it before each request.
		/// </summary>
		protected List<PurchasableItem> purchasableItems = new List<PurchasableItem>();

		private readonly ReactiveProperty<string> userID = new ReactiveProperty<string>();
		private readonly List<LoginType> loginTypes = new List<LoginType>();
		/// <summary>
		/// Emits a fresh copy of the list on every change, so subscribers never hold the live
		/// loginTypes.
		/// </summary>
		private readonly Subject<IEnumerable<LoginType>> loginChanged = new Subject<IEnumerable<LoginType>>();
		private string token;
		/// <summary>
		/// Set only after Initialize succeeds; after a failure, initialization is tried again on
		/// the next Login.
		/// </summary>
		private bool gamebaseInitialized;
		/// <summary>
		/// The last known consent, which stays null until a query or a registration succeeds.
		/// </summary>
		private PushAgreement? pushAgreement;

		protected AbstractPlatformService()
		{
			// InitializePlatform runs inside the base constructor, before the subclass constructor
			// body, so an override cannot depend on fields that body sets.
			InitializePlatform();
		}

		protected abstract void InitializePlatform();

		/// <summary>Whether the device side of the provider (its own SDK session) is signed in.</summary>
		protected abstract bool IsAuthenticated(LoginType loginType);

		/// <summary>Hands over the provider's authorization code, if it needs one; none by default.</summary>
		protected virtual void OnPostAuthenticate(LoginType loginType, Action<string> onSuccess, Action<int> onFail)
		{
			// A null code makes Login sign in with the provider name alone.
			onSuccess?.Invoke(null);
		}

		protected bool IsNetworkAvailable => Application.internetReachability != NetworkReachability.NotReachable;

		/// <summary>
		/// Counts only Gamebase IdP mappings; IsLoggedIn(type) also requires the provider's own SDK
		/// session.
		/// </summary>
		public bool IsLoggedIn() => this.loginTypes.Count > 0;
		public bool IsLoggedIn(LoginType loginType) => HasLoginType(loginType) && IsAuthenticated(loginType);
		public bool HasLoginType(LoginType loginType) => this.loginTypes.Contains(loginType);
		public IEnumerable<LoginType> LoginTypes => this.loginTypes;
		public int LoginTypeCount => this.loginTypes.Count;

		public virtual string UserID
		{
			get => this.userID.Value;
			set => this.userID.Value = value;
		}

		public virtual string Token => this.token;

		public string GameServerAddress =>
			Gamebase.Launching.GetLaunchingInformations()?.launching?.app?.accessInfo?.serverAddress;

		public IObservable<string> UserIDAsObservable => this.userID;
		public IObservable<IEnumerable<LoginType>> LoginChangedAsObservable => this.loginChanged;

		private async Task<PlatformRequestResult> initializeGamebase()
		{
			if (this.gamebaseInitialized)
			{
				return new PlatformRequestResult();
			}

			var result = await GamebaseAsync.Initialize();
			this.gamebaseInitialized = result.IsSuccess;
			return ToResult(result.Error);
		}

		protected static PlatformRequestResult ToResult(GamebaseError error)
		{
			// A success carries no code or message, while a failure copies Gamebase's code and
			// message.
			return Gamebase.IsSuccess(error)
				? new PlatformRequestResult()
				: new PlatformRequestResult { ErrorCode = error.code, ErrorMessage = error.message };
		}

		private void setMember(Toast.Gamebase.GamebaseResponse.Auth.AuthToken authToken)
		{
			// The list is rebuilt from scratch, so a null token leaves it empty.
			this.loginTypes.Clear();
			if (authToken != null)
			{
				this.token = authToken.token?.accessToken;
				foreach (var auth in authToken.member?.authList ?? new List<Toast.Gamebase.GamebaseResponse.Auth.AuthToken.AuthInfo>())
				{
					var type = auth.idPCode.GetLoginTypeFromAuthProviderName();
					// Unknown IdP codes and repeated ones are skipped, so each LoginType appears
					// at most once.
					if (type != LoginType.Unknown && !this.loginTypes.Contains(type))
					{
						this.loginTypes.Add(type);
					}
				}
				// UserID is set before LoginChanged fires, so UserIDAsObservable subscribers see
				// the new ID first.
				this.UserID = authToken.member?.userId;
			}
			else
			{
				this.token = null;
				this.UserID = null;
			}

			this.loginChanged.OnNext(this.loginTypes.ToList());
		}

		/// <summary>
		/// Bridges the callback API to a Task. The failure code cannot travel in the Task result,
		/// so it is read through the out delegate. That delegate only holds a meaningful value
		/// after the Task completes, and a non-zero value means onFail ran.
		/// </summary>
		private Task<string> authorizationCode(LoginType loginType, out Func<int> failure)
		{
			var completion = new TaskCompletionSource<string>();
			var failedCode = 0;
			failure = () => failedCode;
			OnPostAuthenticate(loginType, code => completion.TrySetResult(code), err =>
			{
				failedCode = err;
				completion.TrySetResult(null);
			});
			return completion.Task;
		}

		public async Task<PlatformRequestResult> Login(LoginType loginType)
		{
			// Gamebase must be initialized before any login, and an initialization failure is
			// returned unchanged.
			var init = await initializeGamebase();
			if (!init.IsSuccess)
			{
				return init;
			}

			// The device's own game service (Google Play Games, Game Center) signs its player in first.
			if ((loginType == LoginType.Google || loginType == LoginType.GameCenter) && !IsAuthenticated(loginType))
			{
				var signedIn = new TaskCompletionSource<bool>();
				// Authenticate reports through a callback, and a false result ends the login with
				// code 3001.
				Social.localUser.Authenticate(ok => signedIn.TrySetResult(ok));
				if (!await signedIn.Task)
				{
					return new PlatformRequestResult { ErrorCode = 3001, ErrorMessage = "authentication cancelled" };
				}
			}

			var authCode = await authorizationCode(loginType, out var failure);
			// failure() is read after the await, once the callback has set it.
			if (failure() != 0)
			{
				return new PlatformRequestResult { ErrorCode = failure(), ErrorMessage = "authentication failed" };
			}

			// With a code, Gamebase receives a map of provider_name and authorization_code;
			// without one, it receives only the provider name.
			var result = string.IsNullOrEmpty(authCode)
				? await GamebaseAsync.Login(loginType.GetAuthProviderName())
				: await GamebaseAsync.Login(new Dictionary<string, object>
				{
					{ "provider_name", loginType.GetAuthProviderName() },
					{ "authorization_code", authCode }
				});
			// Member state changes only on success, so a failed login keeps the previous member.
			if (result.IsSuccess)
			{
				setMember(result.Response);
			}

			return ToResult(result.Error);
		}

		public async Task<PlatformRequestResult> AddMapping(LoginType loginType)
		{
			// Unlike Login, this does no Gamebase initialization.
			var result = await GamebaseAsync.AddMapping(loginType.GetAuthProviderName());
			if (result.IsSuccess)
			{
				setMember(result.Response);
			}

			return ToResult(result.Error);
		}

		public virtual async Task<PlatformRequestResult> Logout(bool moveToIntroScene)
		{
			// Local member state and the scene change only after Gamebase confirms the logout.
			var result = await GamebaseAsync.Logout();
			if (result.IsSuccess)
			{
				setMember(null);
				if (moveToIntroScene)
				{
					UnityEngine.SceneManagement.SceneManager.LoadScene("Intro");
				}
			}

			return ToResult(result.Error);
		}

		public virtual async Task<PlatformRequestResult> Withdraw(bool gotoIntro = true)
		{
			// The game server's Withdraw runs first. If it fails, the Gamebase account is left as
			// it is and the network code is returned.
			var network = await MPServiceFacade.Network.Request("Withdraw", "{}");
			if (!network.IsSuccess)
			{
				return new PlatformRequestResult { ErrorCode = (int)network.Code, ErrorMessage = network.Code.ToString() };
			}

			var result = await GamebaseAsync.Withdraw();
			if (result.IsSuccess)
			{
				setMember(null);
				if (gotoIntro)
				{
					UnityEngine.SceneManagement.SceneManager.LoadScene("Intro");
				}
			}

			return ToResult(result.Error);
		}

		public virtual async Task<PlatformRequestResult> RemoveMapping(LoginType loginType, bool loginToAlternativeIDP = true)
		{
			var result = await GamebaseAsync.RemoveMapping(loginType.GetAuthProviderName());
			if (result.IsSuccess)
			{
				// The list is edited in place rather than through setMember, so the token and
				// UserID stay as they are.
				this.loginTypes.Remove(loginType);
				this.loginChanged.OnNext(this.loginTypes.ToList());
			}
			else if (loginToAlternativeIDP && this.loginTypes.Count > 1)
			{
				// The provider in use can't be unmapped: sign in with another of the member's IdPs first.
				var alternative = this.loginTypes.First(t => t != loginType);
				// Only one retry happens. The recursive call passes false, so a second failure
				// returns its own error instead of looping. If the alternative login fails, the
				// first removal error is returned.
				if ((await Login(alternative)).IsSuccess)
				{
					return await RemoveMapping(loginType, false);
				}
			}

			return ToResult(result.Error);
		}

		public virtual void OnApplicationPause(bool isPaused)
		{
		}

		public virtual async Task<PurchasableItemsResult> UpdatePurchasableItemList()
		{
			var result = await GamebaseAsync.Purchase.RequestItemListPurchasable(true);
			// The list is cleared before the result is checked, so a failed request leaves it
			// empty.
			this.purchasableItems.Clear();
			if (result.IsSuccess && result.Response != null)
			{
				this.purchasableItems.AddRange(result.Response);
			}

			return new PurchasableItemsResult { purchasableItems = result.Response, Result = ToResult(result.Error) };
		}

		public virtual async Task<PlatformRequestResult> RequestPurchase(long itemSeq)
		{
			var result = await GamebaseAsync.Purchase.RequestPurchase(itemSeq);
			return ToResult(result.Error);
		}

		public virtual async Task<PushAgreement> QueryPushAgreements(bool useCache = false)
		{
			// With useCache, a known value skips the Gamebase query.
			if (useCache && this.pushAgreement.HasValue)
			{
				return this.pushAgreement.Value;
			}

			var result = await GamebaseAsync.Push.QueryPush();
			if (!result.IsSuccess || result.Response == null)
			{
				// A failed query returns the last known value, or None, and leaves the cache
				// untouched.
				return this.pushAgreement ?? PushAgreement.None;
			}

			var push = result.Response;
			// With push off the result is None whatever the ad flag says. With push on it is On
			// when ads are agreed and CommonPush otherwise.
			this.pushAgreement = !push.pushEnabled ? PushAgreement.None
				: push.adAgreement ? PushAgreement.On : PushAgreement.CommonPush;
			return this.pushAgreement.Value;
		}

		public virtual async Task<PlatformRequestResult> RegisterPushAgreements(PushAgreement agreement)
		{
			// Example: CommonPush sends push on and ads off, and On sends both on. Night ads are
			// always off.
			var result = await GamebaseAsync.Push.RegisterPush(new GamebaseRequest.Push.PushConfiguration
			{
				pushEnabled = agreement > PushAgreement.None,
				adAgreement = agreement >= PushAgreement.On,
				adAgreementNight = false,
			});
			if (result.IsSuccess)
			{
				// The cache updates only on success, so a failed registration keeps the old value
				// for later cached queries.
				this.pushAgreement = agreement;
			}

			return ToResult(result.Error);
		}

		public abstract void RegisterNotification(long remainsMSec, string msg, string id = null);
		public abstract void CancelRegisteredNotification(string id = null);

		public virtual async Task OpenWebView(string url, Action onShow = null, Action onClose = null)
		{
			// onShow runs before the web view opens, and onClose runs only after OpenWebview's
			// task completes.
			onShow?.Invoke();
			await GamebaseAsync.Webview.OpenWebview(url);
			onClose?.Invoke();
		}
	}
}
