/*
 * Holds one achievement's editor-set settings and its runtime progress, completion and
 * reward-claimed flags, which are stored in SaveLoadManager under keys built from the achievement
 * type. Load() restores the saved flags, and Load(IAchievement) merges platform progress without
 * lowering local progress. Changes go through Increment: it updates the flags, saves, queues an
 * unlock notice the first time Steps is reached, and reports to the platform only when the user is
 * signed in.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;

[Serializable]
public class AchievementImpl
{
	public AchievementType AchievementType;

	public string Title = "Title";
	public string Description = "Description";

	// do a count from 1 to this number for progress
	public int Steps = 1;

	public string AndroidId;

	public string iOsId;

	public AchievementReward RewardType = AchievementReward.Bronze;

	public int GemReward;

	public bool Persistent = true;

	/// <summary>
	/// These three fields are not serialized; Load fills them and Save writes them back.
	/// </summary>
	[NonSerialized]
	public int Progress = 0;

	[NonSerialized]
	public bool Completed;

	[NonSerialized]
	public bool RewardClaimed;

	/// <summary>
	/// Passed to platform reports so their results are ignored.
	/// </summary>
	static Action<bool> emptyCallback = (bool success) => {};

	public string GetPlatformId()
	{
		switch (Application.platform)
		{
			case RuntimePlatform.Android:
				return AndroidId;
			case RuntimePlatform.IPhonePlayer:
				return iOsId;
			default:
				// Other platforms get an empty id.
				return String.Empty;
		}
	}

	public void ClaimReward()
	{
		// The guard grants the diamonds at most once per completion.
		if (Completed && !RewardClaimed)
		{
			GameGlobals.AddReward(EnumRewards.Diamonds, GemReward, false);
			RewardClaimed = true;
			Save();
		}
	}

	public void OnMatchEnd()
	{
		// Non-persistent achievements lose partial progress at match end, while completed ones
		// keep theirs.
		if (!Persistent && !Completed)
		{
			Progress = 0;
			Save();
		}
	}

	public void Reset()
	{
		if (!Completed)
		{
			Progress = 0;
			Save();
		}
	}

	public void Save()
	{
		SaveLoadManager.Instance.SetInt(AchievementType.GetSaveNameProgress(), Progress);
		SaveLoadManager.Instance.SetBool(AchievementType.GetSaveNameCompleted(), Completed);
		SaveLoadManager.Instance.SetBool(AchievementType.GetSaveNameRewardClaimed(), RewardClaimed);
	}

	public void Load()
	{
		// Title and Description hold localization keys here and are replaced by their localized
		// text.
		Title = Localization.instance.Get(Title);
		Description = Localization.instance.Get(Description);
		Progress = SaveLoadManager.Instance.GetInt(AchievementType.GetSaveNameProgress());
		Completed = SaveLoadManager.Instance.GetBool(AchievementType.GetSaveNameCompleted());
		RewardClaimed = SaveLoadManager.Instance.GetBool(AchievementType.GetSaveNameRewardClaimed());
	}

	public void Load(IAchievement ach)
	{
		if (ach != null)
		{
			bool isComplete = ach.completed | Completed;
			// With Steps 10 and 37 percent reported, the progress is round(3.7) = 4; max: true
			// keeps a higher local Progress.
			int progress = isComplete ? Steps : Mathf.RoundToInt(Steps * (float)ach.percentCompleted / 100f);
			Increment(progress, absolute: true, max: true);
		}
	}

	public void Load(IAchievementDescription ach)
	{
		if (ach != null)
		{
			Title = ach.title;
			// The text is chosen from the local Completed flag, so it depends on whether saved
			// state was loaded first.
			Description = Completed ? ach.achievedDescription : ach.unachievedDescription;
		}
	}

	public void Unlock()
	{
		Increment(Steps, absolute: true);
	}

	public void Increment(int inc, bool absolute = false, bool max = false)
	{
		// Negative input counts as 0; steps keeps this delta for the incremental Android call.
		inc = Mathf.Max(0, inc);
		int steps = inc;
		if (absolute)
		{
			if (max)
			{
				inc = Mathf.Max(Progress, inc);
			}
		}
		else
		{
			// Relative mode adds to the current progress, for example Progress 3 plus 2 gives 5.
			inc = Progress + inc;
		}

		Progress = inc;

		// Progress may pass Steps, but the unlock notice is queued only on the first completion.
		if (Progress >= Steps)
		{
			if (!Completed)
			{
				AchievementUnlocked.Instance.Queue(Title, RewardType);
			}

			Completed = true;
		}

		Save();

		// Only report to the platform when the local user is signed in
		if (!Social.localUser.authenticated)
		{
			return;
		}

		// Relative increments on Android send the raw delta; every other case sends a percentage,
		// for example Progress 3 of Steps 4 gives 75.
		if (!absolute && Application.platform == RuntimePlatform.Android)
		{
			PlayGamesPlatform.Instance.IncrementAchievement(AndroidId, steps, emptyCallback);
		}
		else
		{
			Social.ReportProgress(GetPlatformId(), Mathf.Clamp((float)(Progress*100)/(float)Steps, 0f, 100f), emptyCallback);
		}
	}
}
