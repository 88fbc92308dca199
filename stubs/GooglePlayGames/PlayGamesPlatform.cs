// Stand-in for Google Play Games plugin for Unity (GooglePlayGames, GooglePlayGames.BasicApi, plugin <= 0.10 API).
// There is no Google here: sign-in succeeds as the local user named by the environment variable GPG_LOCAL_USER
// ("NAME" or "ID:NAME") and fails when it is unset; Activate makes it Unity's Social platform, so that
// Social.localUser is the signed-in player; achievements and scores are kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
	public struct PlayGamesClientConfiguration
	{
		public static readonly PlayGamesClientConfiguration DefaultConfiguration = new Builder().Build();

		public bool EnableSavedGames { get; private set; }
		public bool IsRequestingAuthCode { get; private set; }
		public bool IsForcingRefresh { get; private set; }
		public bool IsRequestingIdToken { get; private set; }

		public class Builder
		{
			PlayGamesClientConfiguration config;
			public Builder EnableSavedGames() { config.EnableSavedGames = true; return this; }
			public Builder RequestServerAuthCode(bool forceRefresh) { config.IsRequestingAuthCode = true; config.IsForcingRefresh = forceRefresh; return this; }
			public Builder RequestIdToken() { config.IsRequestingIdToken = true; return this; }
			public PlayGamesClientConfiguration Build() { return config; }
		}
	}
}

namespace GooglePlayGames
{
	using GooglePlayGames.BasicApi;

	public class PlayGamesPlatform : ISocialPlatform
	{
		static PlayGamesPlatform instance;
		static PlayGamesClientConfiguration configuration = PlayGamesClientConfiguration.DefaultConfiguration;

		readonly Dictionary<string, PlayGamesAchievement> achievements = new Dictionary<string, PlayGamesAchievement>();
		readonly Dictionary<string, long> scores = new Dictionary<string, long>();
		string userId, userName;

		public static bool DebugLogEnabled { get; set; }
		public static PlayGamesPlatform Instance { get { return instance ?? (instance = new PlayGamesPlatform()); } }

		public static void InitializeInstance(PlayGamesClientConfiguration config) { configuration = config; instance = new PlayGamesPlatform(); }
		public static PlayGamesPlatform Activate() { UnityEngine.Social.Active = Instance; return Instance; }

		public ILocalUser localUser { get { return new PlayGamesLocalUser(this); } }

		// Signs in as GPG_LOCAL_USER; the callback (next frame) gets false when none is set.
		public void Authenticate(Action<bool> callback, bool silent = false) { Authenticate((ok, _) => callback?.Invoke(ok), silent); }

		public void Authenticate(Action<bool, string> callback, bool silent = false)
		{
			UniRx.MainThreadDispatcher.Post(() =>
			{
				bool ok = TryLocalUser(out var id, out var name);
				if (ok) { userId = id; userName = name; }
				if (DebugLogEnabled) UnityEngine.Debug.Log("[Play Games Plugin] Authenticate: " + (ok ? "signed in as " + name : "no local user"));
				callback?.Invoke(ok, ok ? null : "Authentication failed");
			});
		}

		internal static bool TryLocalUser(out string id, out string name)
		{
			id = name = null;
			var v = Environment.GetEnvironmentVariable("GPG_LOCAL_USER");
			if (string.IsNullOrWhiteSpace(v)) return false;
			v = v.Trim();
			int colon = v.IndexOf(':');
			if (colon > 0) { id = v.Substring(0, colon).Trim(); name = v.Substring(colon + 1).Trim(); }
			else { name = v; id = "g" + (Facebook.Unity.FBLocalUser.StableHash("gpg:" + v) % 10000000000000000000UL).ToString("D19"); }
			return true;
		}

		// Used by the Gamebase stand-in when it signs in with the "google" IdP.
		internal void SignInLocal(string id, string name) { userId = id; userName = name; }

		public bool IsAuthenticated() { return userId != null; }
		internal string UserId { get { return userId; } }
		internal string UserName { get { return userName; } }
		public void SignOut() { userId = userName = null; }
		/// <summary>
		/// The plugin returns the code that Google's sign-in issues. This stub makes one from the
		/// local user id, and only when the configuration asked for a server auth code.
		/// </summary>
		public string GetServerAuthCode() { return userId != null && configuration.IsRequestingAuthCode ? "gpg-local-authcode-" + userId : null; }

		/// <summary>
		/// This stub does nothing here, unlike the plugin, which opens the Play Games achievements
		/// screen; ShowLeaderboardUI below likewise opens nothing.
		/// </summary>
		public void ShowAchievementsUI() { }
		public void ShowLeaderboardUI(string leaderboardId) { }

		/// <summary>
		/// Scores are only kept in memory, with the best per board, whereas the plugin submits them
		/// to the Play Games leaderboard.
		/// </summary>
		public void ReportScore(long score, string board, Action<bool> callback)
		{
			bool ok = IsAuthenticated();
			if (ok && (!scores.TryGetValue(board, out var best) || score > best)) scores[board] = score;
			UniRx.MainThreadDispatcher.Post(() => callback?.Invoke(ok));
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			bool ok = IsAuthenticated();
			if (ok) { var a = Get(achievementID); a.percentCompleted = Math.Max(a.percentCompleted, Math.Min(100, progress)); a.lastReportedDate = DateTime.Now; }
			UniRx.MainThreadDispatcher.Post(() => callback?.Invoke(ok));
		}

		public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
		{
			bool ok = IsAuthenticated();
			if (ok) { var a = Get(achievementID); a.currentSteps += steps; a.lastReportedDate = DateTime.Now; }
			UniRx.MainThreadDispatcher.Post(() => callback?.Invoke(ok));
		}

		public void LoadAchievements(Action<IAchievement[]> callback)
		{
			var list = IsAuthenticated() ? achievements.Values.Cast<IAchievement>().ToArray() : new IAchievement[0];
			UniRx.MainThreadDispatcher.Post(() => callback?.Invoke(list));
		}

		PlayGamesAchievement Get(string id)
		{
			if (!achievements.TryGetValue(id, out var a)) achievements[id] = a = new PlayGamesAchievement { id = id };
			return a;
		}
	}

	public class PlayGamesLocalUser : ILocalUser
	{
		readonly PlayGamesPlatform platform;
		internal PlayGamesLocalUser(PlayGamesPlatform platform) { this.platform = platform; }

		public string userName { get { return platform.UserName ?? string.Empty; } }
		public string id { get { return platform.UserId ?? string.Empty; } }
		public bool isFriend { get { return false; } }
		public UserState state { get { return UserState.Online; } }
		public UnityEngine.Texture2D image { get { return null; } }
		public IUserProfile[] friends { get { return new IUserProfile[0]; } }
		public bool authenticated { get { return platform.IsAuthenticated(); } }
		public bool underage { get { return false; } }
		public void Authenticate(Action<bool> callback) { platform.Authenticate(callback); }
		public void Authenticate(Action<bool, string> callback) { platform.Authenticate(callback); }
		public void LoadFriends(Action<bool> callback) { UniRx.MainThreadDispatcher.Post(() => callback?.Invoke(platform.IsAuthenticated())); }
	}

	public class PlayGamesAchievement : IAchievement
	{
		public string id { get; set; }
		public double percentCompleted { get; set; }
		public int currentSteps { get; internal set; }
		public bool completed { get { return percentCompleted >= 100; } }
		public bool hidden { get { return false; } }
		public DateTime lastReportedDate { get; internal set; }
		public void ReportProgress(Action<bool> callback) { PlayGamesPlatform.Instance.ReportProgress(id, percentCompleted, callback); }
	}
}
