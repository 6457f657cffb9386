// Part of the Unity engine stand-in: Social API (UnityEngine.SocialPlatforms): a local user that signs in at once;
// achievement and score reports are recorded in StandInEngine.SocialReports.
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
	}
	public interface IAchievement
	{
		double percentCompleted { get; set; }
		bool completed { get; }
	}
	public interface IAchievementDescription
	{
		string title { get; }
		string achievedDescription { get; }
		string unachievedDescription { get; }
	}

	internal sealed class StandInLocalUser : ILocalUser
	{
		public bool authenticated { get; internal set; }
		public void Authenticate(Action<bool> callback) { authenticated = true; callback?.Invoke(true); }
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
		/// <summary>
		/// Not part of Unity's Social API. StandInEngine.Reset calls it so that each test starts
		/// with a local user who is not signed in.
		/// </summary>
		internal static void ResetAll() => s_user = new StandInLocalUser();
	}
}
