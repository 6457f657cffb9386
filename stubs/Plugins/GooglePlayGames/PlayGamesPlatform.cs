// Stand-in for the Google Play Games plugin's PlayGamesPlatform: the player is the engine
// stand-in's local Social user (signed in once Social.localUser.Authenticate is called); step
// increments and scores are recorded with the engine's other social reports
// (StandInEngine.SocialReports: ("increment", id, steps) and ("score", board, score)) when signed in.
using System;
using UnityEngine;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		static PlayGamesPlatform sInstance;

		public static bool DebugLogEnabled { get; set; }

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (sInstance == null)
					sInstance = new PlayGamesPlatform();
				return sInstance;
			}
		}

		public static PlayGamesPlatform Activate()
		{
			return Instance;
		}

		public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
		{
			Report("increment", achievementID, steps, callback);
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			Report("score", board, score, callback);
		}

		static void Report(string kind, string id, double value, Action<bool> callback)
		{
			bool signedIn = Social.localUser.authenticated;
			if (signedIn)
				StandInEngine.SocialReports.Add((kind, id, value));
			if (callback != null)
				callback(signedIn);
		}
	}
}
