// Stand-in for the Chartboost Unity SDK (ChartboostSDK.Chartboost, CBLocation, CBImpressionError):
// an ad asked to be cached is cached on the next frame (didCache...); a cached ad that is shown is
// recorded in StandInShown and on the next frame watched to the end: an interstitial is dismissed,
// a rewarded video completes (reward StandInReward) and is dismissed and closed; with auto-caching on
// the next ad is then cached. Showing an ad that is not cached fails to load (didFailToLoad...).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK
{
	public enum CBImpressionError
	{
		NoAdFound
	}

	public class CBLocation
	{
		public static readonly CBLocation Default = new CBLocation("Default");

		readonly string name;

		CBLocation(string name)
		{
			this.name = name;
		}

		public override string ToString()
		{
			return name;
		}
	}

	public static class Chartboost
	{
		public static event Action<CBLocation> didCacheInterstitial;
		public static event Action<CBLocation> didDismissInterstitial;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
		public static event Action<CBLocation> didCacheRewardedVideo;
		public static event Action<CBLocation, int> didCompleteRewardedVideo;
		public static event Action<CBLocation> didDismissRewardedVideo;
		public static event Action<CBLocation> didCloseRewardedVideo;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadRewardedVideo;

		public static int StandInReward = 1;
		// Each ad shown: "interstitial:<location>" or "rewarded:<location>".
		public static readonly List<string> StandInShown = new List<string>();

		static readonly HashSet<CBLocation> interstitials = new HashSet<CBLocation>();
		static readonly HashSet<CBLocation> videos = new HashSet<CBLocation>();
		static bool autoCache;

		public static void setAutoCacheAds(bool autoCacheAds)
		{
			autoCache = autoCacheAds;
		}

		public static bool hasInterstitial(CBLocation location)
		{
			return interstitials.Contains(location);
		}

		public static bool hasRewardedVideo(CBLocation location)
		{
			return videos.Contains(location);
		}

		public static void cacheInterstitial(CBLocation location)
		{
			StandInEngine.PostToMainThread(() =>
			{
				interstitials.Add(location);
				Raise(didCacheInterstitial, location);
			});
		}

		public static void cacheRewardedVideo(CBLocation location)
		{
			StandInEngine.PostToMainThread(() =>
			{
				videos.Add(location);
				Raise(didCacheRewardedVideo, location);
			});
		}

		public static void showInterstitial(CBLocation location)
		{
			if (!interstitials.Remove(location))
			{
				StandInEngine.PostToMainThread(() => { if (didFailToLoadInterstitial != null) didFailToLoadInterstitial(location, CBImpressionError.NoAdFound); });
				return;
			}
			StandInShown.Add("interstitial:" + location);
			StandInEngine.PostToMainThread(() =>
			{
				Raise(didDismissInterstitial, location);
				if (autoCache)
					cacheInterstitial(location);
			});
		}

		public static void showRewardedVideo(CBLocation location)
		{
			if (!videos.Remove(location))
			{
				StandInEngine.PostToMainThread(() => { if (didFailToLoadRewardedVideo != null) didFailToLoadRewardedVideo(location, CBImpressionError.NoAdFound); });
				return;
			}
			StandInShown.Add("rewarded:" + location);
			StandInEngine.PostToMainThread(() =>
			{
				if (didCompleteRewardedVideo != null)
					didCompleteRewardedVideo(location, StandInReward);
				Raise(didDismissRewardedVideo, location);
				Raise(didCloseRewardedVideo, location);
				if (autoCache)
					cacheRewardedVideo(location);
			});
		}

		static void Raise(Action<CBLocation> handler, CBLocation location)
		{
			if (handler != null)
				handler(location);
		}
	}
}
