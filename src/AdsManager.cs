/*
 * Shows interstitials and rewarded videos from two networks, Chartboost and Flurry, and every 30
 * seconds asks each network to fetch any ad type that isn't ready. ConsiderShowingInterstitial
 * gates non-reward ads on tutorial completion, a mercy period after a purchase and a match-count
 * schedule. It then picks a network using kill switches, availability and a random percentage
 * split. Rewards are routed through AwardGems, which counts watches in ParametersManager.
 */
using UnityEngine;

public class AdsManager : MonoBehaviour
{
	private const float recheckTime = 30f;

	static AdsManager _instance = null;

	public static AdsManager Instance { get { return _instance; } }

	public bool AdInProgress = false;

	private float timeToCheck = recheckTime;

	#region Unity

	/// <summary>
	/// Only the first instance is stored; any later instance returns early.
	/// </summary>
	void Awake()
	{
		if (_instance != null)
		{
			return;
		}

		_instance = this;
	}

	void Start()
	{
	}

	void Update()
	{
		// This countdown is in seconds and resets to recheckTime after each check.
		timeToCheck -= Time.deltaTime;
		if (timeToCheck <= 0)
		{
			// Re-fetch ads that are not loaded
			if (FlurryUnityManager.Instance.FlurryVideoReceived == false)
			{
				FlurryUnityManager.Instance.FetchFlurryAd("Puzzle_Soccer_Rewarded_Video_Android");
			}
			if (FlurryUnityManager.Instance.FlurryInterstitialReceived == false)
			{
				FlurryUnityManager.Instance.FetchFlurryAd("Puzzle_Soccer_Interstitial_Android");
			}

			if (ChartboostUnityManager.Instance.HasRewardedVideo() == false)
			{
				ChartboostUnityManager.Instance.CacheRewardedVideo();
			}
			if (ChartboostUnityManager.Instance.HasInterstitial() == false)
			{
				ChartboostUnityManager.Instance.CacheInterstitial();
			}

			timeToCheck = recheckTime;
		}
	}

	#endregion

	#region public

	public void ConsiderShowingInterstitial(bool reward = false, System.Action<string> callback = null)
	{
		// Rewarded requests need only the finished tutorial. With InterstitialInitialMatch 3 and
		// InterstitialSubsequentMatches 2, interstitials show after matches 3, 5 and 7, but not
		// after match 2 (too early) or match 4 (off schedule).
		if(!TutorialManager.Instance.IsInitialTutorialCompleted ||
			(!reward &&  ParametersManager.Instance.LastIAPDate + System.TimeSpan.FromDays(ParametersManager.Instance.DisplayAdPaymentMercyDays) > System.DateTime.Now) ||
			(!reward && ParametersManager.Instance.MatchesPlayed < ParametersManager.Instance.InterstitialInitialMatch) ||
			(!reward && ( ParametersManager.Instance.MatchesPlayed - ParametersManager.Instance.InterstitialInitialMatch)%ParametersManager.Instance.InterstitialSubsequentMatches!=0))
		{
			if(callback != null)
				callback.Invoke(string.Empty);

			return;
		}

		string placementId = "TEST";
		if(reward)
		{
			placementId = "Puzzle_Soccer_Rewarded_Video_Android";
		}
		else
		{
			placementId = "Puzzle_Soccer_Interstitial_Android";
		}

		bool flurryAvailable = false;
		if(reward)
		{
			flurryAvailable = FlurryUnityManager.Instance.FlurryVideoReceived || FlurryUnityManager.Instance.IsAdAvailableForSpace(placementId);
		}
		else
		{
			flurryAvailable = FlurryUnityManager.Instance.FlurryInterstitialReceived || FlurryUnityManager.Instance.IsAdAvailableForSpace(placementId);
		}

		bool ChartboostAvailable = false;
		if(reward)
		{
			ChartboostAvailable = ChartboostUnityManager.Instance.HasRewardedVideo();
		}
		else
		{
			ChartboostAvailable = ChartboostUnityManager.Instance.HasInterstitial();
		}

		// randInt is 0 to 99, so a percentage of 30 picks Chartboost about 30% of the time when
		// both networks have an ad; Chartboost is also picked whenever Flurry has none.
		int randInt = Random.Range(0,100);

		if(ParametersManager.Instance.ChartboostKillSwitch == false && ChartboostAvailable == true  && (randInt <  ParametersManager.Instance.ChartboostFlurryPercentage || !flurryAvailable))
		{
			// AdInProgress is set and cleared within this same call.
			AdInProgress = true;
			if (GameGlobals.IsDebugBuild)
			{
				Debug.LogError("DisplayChartboostAd");
			}

			if(reward)
			{
				// The reward is granted through Chartboost's callback, while the caller's callback
				// runs at once.
				ChartboostUnityManager.Instance.ShowRewardedVideo(AwardGems);
				if(callback != null)
					callback.Invoke(string.Empty);
			}
			else
			{
				ChartboostUnityManager.Instance.ShowInterstitial(callback);
			}

			AdInProgress = false;
		}
		else if(ParametersManager.Instance.FlurryKillSwitch == false && flurryAvailable == true)
		{
			AdInProgress = true;

			if(reward)
			{
				// On the Flurry path the reward is granted before the ad is displayed, and the
				// placement is fetched again after display.
				AwardGems(string.Empty);	
			}

			if(callback != null)
				callback.Invoke(string.Empty);

			if (GameGlobals.IsDebugBuild)
			{
				Debug.LogError("DisplayFlurryAd");
			}
			FlurryUnityManager.Instance.DisplayFlurryAd(placementId);
			FlurryUnityManager.Instance.FetchFlurryAd(placementId);

			AdInProgress = false;
		}
		else
		{
			if(callback != null)
				callback.Invoke(string.Empty);

			// Only rewarded requests tell the user that no ad is available; interstitials fail
			// silently.
			if(reward == true)
			{
				PopupsManager.Instance.ShowInformationPopup(Localization.instance.Get("ID_AD_UNAVAILABLE"), Localization.instance.Get("ID_AD_UNAVAILABLE_TITLE"), null);
			}
			return;
		}
	}

	#endregion

	#region private	

	private void AwardGems(string space)
	{
		SaveDateOfLastRewardedWatch();		
		PopupsManager.Instance.ShowFreeGemsRewardPopup(ParametersManager.Instance.FreeGemsWatchAdGemReward);
	}

	public void SaveDateOfLastRewardedWatch()
	{
		// The first watch in a window sets the next reward date TimeToWatchAnotherAd seconds
		// ahead; later watches only add to the count.
		if(ParametersManager.Instance.AdsWatchedLast4Hours == 0)
		{
			ParametersManager.Instance.AdsWatchedLast4Hours++;
			ParametersManager.Instance.WatchAdNextRewardDate = System.DateTime.Now + System.TimeSpan.FromSeconds(ParametersManager.Instance.TimeToWatchAnotherAd);
		}
		else
		{
			ParametersManager.Instance.AdsWatchedLast4Hours++;
		}
	}

	#endregion
}
