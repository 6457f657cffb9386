// Stand-in for Prime31's Flurry Android plugin (FlurryAndroid, FlurryAdPlacement,
// Prime31.FlurryManager): the session, the logged events, the fetched spaces and the ads shown are
// recorded in the StandIn* fields; a fetched space has its ad on the next frame
// (spaceDidReceiveAdEvent); showing an ad uses it up.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum FlurryAdPlacement
{
	Interstitial
}

public static class FlurryAndroid
{
	public static string StandInApiKey;
	// Each logged event: its name and its parameters (empty when none).
	public static readonly List<KeyValuePair<string, Dictionary<string, string>>> StandInEvents = new List<KeyValuePair<string, Dictionary<string, string>>>();
	public static readonly HashSet<string> StandInReadySpaces = new HashSet<string>();
	public static readonly List<string> StandInShownAds = new List<string>();

	public static void onStartSession(string apiKey, bool initializeAds, bool enableTestAds)
	{
		StandInApiKey = apiKey;
	}

	public static void logEvent(string eventName)
	{
		logEvent(eventName, new Dictionary<string, string>());
	}

	public static void logEvent(string eventName, Dictionary<string, string> parameters)
	{
		StandInEvents.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, new Dictionary<string, string>(parameters)));
	}

	public static void fetchAdsForSpace(string adSpace, FlurryAdPlacement adSize)
	{
		StandInEngine.PostToMainThread(() =>
		{
			StandInReadySpaces.Add(adSpace);
			Prime31.FlurryManager.SpaceDidReceiveAd(adSpace);
		});
	}

	public static void displayAd(string adSpace, FlurryAdPlacement adSize, long timeout)
	{
		// An ad not fetched yet is fetched within the timeout and shown all the same.
		StandInReadySpaces.Remove(adSpace);
		StandInShownAds.Add(adSpace);
	}
}

namespace Prime31
{
	public static class FlurryManager
	{
		public static event Action<string> spaceDidReceiveAdEvent;

		internal static void SpaceDidReceiveAd(string adSpace)
		{
			if (spaceDidReceiveAdEvent != null)
				spaceDidReceiveAdEvent(adSpace);
		}
	}
}
