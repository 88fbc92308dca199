// Stand-in for the Unity engine (UnityEngine.SocialPlatforms): Social with a local user that is
// not signed in (Authenticate answers false) and no achievements or scores on this platform.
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
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void LoadAchievements(Action<IAchievement[]> callback);
		IAchievement CreateAchievement();
		void ReportScore(long score, string board, Action<bool> callback);
		void ShowAchievementsUI();
		void ShowLeaderboardUI();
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
		public void Authenticate(Action<bool> callback) => callback?.Invoke(false);
		public void Authenticate(Action<bool, string> callback) => callback?.Invoke(false, "Authentication is not available on this platform.");
		public void LoadFriends(Action<bool> callback) => callback?.Invoke(false);
	}

	internal sealed class AchievementStandIn : IAchievement
	{
		public string id { get; set; } = "";
		public double percentCompleted { get; set; }
		public bool completed => percentCompleted >= 100.0;
		public bool hidden => false;
		public DateTime lastReportedDate => DateTime.MinValue;
		public void ReportProgress(Action<bool> callback) => Social.ReportProgress(id, percentCompleted, callback);
	}

	internal sealed class LocalPlatform : ISocialPlatform
	{
		internal readonly LocalUserStandIn user = new LocalUserStandIn();
		public ILocalUser localUser => user;
		public void ReportProgress(string achievementID, double progress, Action<bool> callback) => callback?.Invoke(false);
		public void LoadAchievements(Action<IAchievement[]> callback) => callback?.Invoke(new IAchievement[0]);
		public IAchievement CreateAchievement() => new AchievementStandIn();
		public void ReportScore(long score, string board, Action<bool> callback) => callback?.Invoke(false);
		public void ShowAchievementsUI() { }
		public void ShowLeaderboardUI() { }
	}
}

namespace UnityEngine
{
	using UnityEngine.SocialPlatforms;

	public static class Social
	{
		static ISocialPlatform platform = new LocalPlatform();
		public static ISocialPlatform Active { get => platform; set => platform = value ?? new LocalPlatform(); }
		public static ILocalUser localUser => platform.localUser;
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => platform.ReportProgress(achievementID, progress, callback);
		public static void LoadAchievements(Action<IAchievement[]> callback) => platform.LoadAchievements(callback);
		public static IAchievement CreateAchievement() => platform.CreateAchievement();
		public static void ReportScore(long score, string board, Action<bool> callback) => platform.ReportScore(score, board, callback);
		public static void ShowAchievementsUI() => platform.ShowAchievementsUI();
		public static void ShowLeaderboardUI() => platform.ShowLeaderboardUI();
	}
}
