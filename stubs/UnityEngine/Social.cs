// Part of the Unity engine stand-in: Social API (UnityEngine.SocialPlatforms): a local user that signs in at once;
// achievement and score reports are recorded in StandInEngine.SocialReports.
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
	public interface IAchievementDescription
	{
		string id { get; set; }
		string title { get; }
		Texture2D image { get; }
		string achievedDescription { get; }
		string unachievedDescription { get; }
		bool hidden { get; }
		int points { get; }
	}

	internal sealed class StandInLocalUser : ILocalUser
	{
		public string userName => "Player";
		public string id => "local-user";
		public bool isFriend => false;
		public UserState state => authenticated ? UserState.Online : UserState.Offline;
		public Texture2D image => null;
		public IUserProfile[] friends => new IUserProfile[0];
		public bool authenticated { get; internal set; }
		public bool underage => false;
		public void Authenticate(Action<bool> callback) { authenticated = true; callback?.Invoke(true); }
		public void LoadFriends(Action<bool> callback) => callback?.Invoke(authenticated);
	}
}

namespace UnityEngine
{
	using UnityEngine.SocialPlatforms;

	public static class Social
	{
		static StandInLocalUser s_user = new StandInLocalUser();
		public static ILocalUser localUser => s_user;
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			StandInEngine.SocialReports.Add(("progress", achievementID, progress));
			callback?.Invoke(s_user.authenticated);
		}
		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			StandInEngine.SocialReports.Add(("score", board, score));
			callback?.Invoke(s_user.authenticated);
		}
		internal static void ResetAll() => s_user = new StandInLocalUser();
	}
}
