// Stand-in for the Unity engine (UnityEngine.SocialPlatforms): Social with a local user that is
// not signed in (Authenticate answers false); reports are refused. A platform that activates itself
// (Social.Active, as Google Play Games does) gives Social.localUser.
using System;

namespace UnityEngine.SocialPlatforms
{
	public enum UserState { Online = 0, OnlineAndAway = 1, OnlineAndBusy = 2, Offline = 3, Playing = 4 }

	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
		bool isFriend { get; }
		UserState state { get; }
		Texture2D image { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		void Authenticate(Action<bool> callback);
		void Authenticate(Action<bool, string> callback);
		void LoadFriends(Action<bool> callback);
		IUserProfile[] friends { get; }
		bool authenticated { get; }
		bool underage { get; }
	}

	public interface IAchievement
	{
		void ReportProgress(Action<bool> callback);
		string id { get; set; }
		double percentCompleted { get; set; }
		bool completed { get; }
		bool hidden { get; }
		DateTime lastReportedDate { get; }
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
	}

	internal sealed class LocalUserStandIn : ILocalUser
	{
		public string userName => "Lerpz";
		public string id => "0";
		public bool isFriend => false;
		public UserState state => UserState.Offline;
		public Texture2D image => null;
		public IUserProfile[] friends => new IUserProfile[0];
		public bool authenticated => false;
		public bool underage => false;
		/// <summary>
		/// Authentication always fails in this stub, while Unity's default Local platform marks the
		/// user authenticated and calls back with true.
		/// </summary>
		public void Authenticate(Action<bool> callback) => callback?.Invoke(false);
		public void Authenticate(Action<bool, string> callback) => callback?.Invoke(false, "Authentication is not available on this platform.");
		public void LoadFriends(Action<bool> callback) => callback?.Invoke(false);
	}
}

namespace UnityEngine
{
	using UnityEngine.SocialPlatforms;

	public static class Social
	{
		static readonly ILocalUser user = new LocalUserStandIn();
		/// <summary>
		/// Active starts out null here, while in Unity it always holds a default platform.
		/// </summary>
		public static ISocialPlatform Active { get; set; }
		public static ILocalUser localUser => Active?.localUser ?? user;
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => callback?.Invoke(false);
		public static void ReportScore(long score, string board, Action<bool> callback) => callback?.Invoke(false);
		public static void LoadAchievements(Action<IAchievement[]> callback) => callback?.Invoke(new IAchievement[0]);
		public static void ShowAchievementsUI() { }
		public static void ShowLeaderboardUI() { }
	}
}
