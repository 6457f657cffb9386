/*
 * Starts an Android Flurry analytics session through the Prime31 plugin when the first instance
 * wakes, and subscribes to ad-received notifications that set per-space flags. The other methods
 * are thin wrappers that fetch or display interstitial ads, or log named events with string
 * parameters built from their arguments.
 */
using UnityEngine;
using Prime31;
using System.Collections.Generic;

public class FlurryUnityManager : MonoBehaviour 
{

	static FlurryUnityManager _instance = null;
	public static FlurryUnityManager Instance
	{
		get { return _instance; }
	}
	
	public bool FlurryInterstitialReceived = false;
	public bool FlurryVideoReceived = false;
	public bool FlurryReceivedAnything = false;
	
	/// <summary>
	/// Only the first instance registers and starts the session; later ones return without
	/// destroying themselves, so they stay in the scene and do nothing here.
	/// </summary>
	void Awake()
	{
		if (_instance != null)
		{
			return;
		}
		
		_instance = this;
		_instance.InitFlurry();
	}
	
	public void Init()
	{


	}

	public void InitFlurry()
	{	

		FlurryAndroid.onStartSession("YOUR_FLURRY_API_KEY", true, false);
		// After this subscription each flag turns true when its space reports an ad; nothing in
		// this class resets the flags.
		Prime31.FlurryManager.spaceDidReceiveAdEvent += FlurryAdsReceived;
	}

	/// <summary>
	/// Any space name other than the two known ones sets FlurryReceivedAnything.
	/// </summary>
	public void FlurryAdsReceived(string space)
	{
		if (space == ("Puzzle_Soccer_Rewarded_Video_Android"))
		{
			FlurryVideoReceived = true;
		}
		else if (space == ("Puzzle_Soccer_Interstitial_Android"))
		{
			FlurryInterstitialReceived = true;
		}
		else
			FlurryReceivedAnything = true;
	}

	void Start () 
	{
	
	}
	
	void Update () 
	{
	
	}
	
	public void FetchFlurryAd (string adName = "TEST")
	{
		FlurryAndroid.fetchAdsForSpace(adName, FlurryAdPlacement.Interstitial);
	}  
	
	public void DisplayFlurryAd (string adName = "TEST")
	{
		FlurryAndroid.displayAd(adName, FlurryAdPlacement.Interstitial, 1000);
	}
	
	/// <summary>
	/// Display is requested right after the fetch call returns, without waiting for
	/// FlurryAdsReceived.
	/// </summary>
	public void FetchAndDisplayFlurryAd (string adName = "TEST")
	{
		FlurryAndroid.fetchAdsForSpace(adName, FlurryAdPlacement.Interstitial);
		FlurryAndroid.displayAd(adName, FlurryAdPlacement.Interstitial, 1000);
	}
	
	/// <summary>
	/// Returns false for every adName.
	/// </summary>
	public bool IsAdAvailableForSpace (string adName = "TEST")
	{
		return false;
	}
	
	public void ApplicationStart()
	{
		FlurryEvent("ApplicationStart");
	}
	
	public void Tutorial(string tutorialStepName)
	{
		Dictionary <string, string> dict = new Dictionary<string, string> ();
		dict.Add("TutorialStep", tutorialStepName);
		FlurryEventWithParams("Tutorial", dict);
	}
	
	public void MatchEnd(int matchID)
	{
		Dictionary <string, string> dict = new Dictionary<string, string> ();
		dict.Add("MatchID", matchID.ToString());
		FlurryEventWithParams("MatchEnd", dict);
	}
	
	public void ItemBought (string itemID)
	{
		Dictionary <string, string> dict = new Dictionary<string, string> ();
		dict.Add("ItemID", itemID);
		FlurryEventWithParams("ItemBought", dict);
	}
	
	/// <summary>
	/// A first purchase logs FirstIAP with both balances, then the regular IAP event, which leaves
	/// the balances out.
	/// </summary>
	public void IAP(int userLevel, int mainMatches, int HCBalance, int energyBalance, string productID, bool firstItem)
	{
		if (firstItem)
			FirstIAP (userLevel, mainMatches, HCBalance, energyBalance, productID, firstItem);
		Dictionary <string, string> dict = new Dictionary<string, string> ();
		dict.Add("UserLevel", userLevel.ToString());
		dict.Add("MainMatches", mainMatches.ToString());
		dict.Add("ProductID", productID);
		FlurryEventWithParams("IAP", dict);
	}
	
	public void FirstIAP (int userLevel, int mainMatches, int HCBalance, int energyBalance, string productID, bool firstItem)
	{
		Dictionary <string, string> dict = new Dictionary<string, string> ();
		dict.Add("UserLevel", userLevel.ToString());
		dict.Add("MainMatches", mainMatches.ToString());
		dict.Add("HCBalance", HCBalance.ToString());
		dict.Add("EnergyBalance", energyBalance.ToString());
		dict.Add("ProductID", productID);
		FlurryEventWithParams("FirstIAP", dict);
	}
	
	public void SocialEvent(string eventType)
	{
		Dictionary <string, string> dict = new Dictionary<string, string> ();
		dict.Add("EventType", eventType);
		FlurryEventWithParams("SocialEvent", dict);
	}
	
	public void FlurryEvent (string eventName)
	{
		FlurryAndroid.logEvent(eventName);
	}
	
	public void FlurryEventWithParams (string eventName, Dictionary<string, string> dict)
	{
		FlurryAndroid.logEvent(eventName, dict);
	}

}
