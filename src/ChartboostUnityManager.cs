/*
 * Wraps the Chartboost SDK for the default location. OnEnable subscribes to its events, turns on
 * auto-caching and requests one interstitial and one rewarded video, and OnDisable unsubscribes.
 * The show methods store a caller callback that the matching event later invokes: the rewarded one
 * gets the reward as a string and the interstitial one an empty string. The two public Received
 * flags report that a cache succeeded.
 */
using UnityEngine;
using ChartboostSDK;

public class ChartboostUnityManager : MonoBehaviour
{
	public delegate void OnRewardVideoShowed(string space);
	
	 private static ChartboostUnityManager _instance = null;
		
	 public static ChartboostUnityManager Instance
	 {
	     get
	     {
	 			return _instance;
			}
		}
	
	void Awake()
	{
		// A duplicate destroys its whole GameObject, so only the first instance stays subscribed
		// to SDK events.
		if(_instance != null)
		{
			Destroy(this.gameObject);
			return;
		}
			
			_instance = this;
	}
	
	private OnRewardVideoShowed onRewardVideoShowedCallback;
	private System.Action<string> onInterstitialDismissed;
	
	private CBLocation location = CBLocation.Default;
	
	public bool ChartboostInterstitialReceived;
	public bool ChartboostVideoReceived;
	
	public bool HasInterstitial()
	{
		return Chartboost.hasInterstitial(location);
	}
	
	public bool HasRewardedVideo()
	{
		return Chartboost.hasRewardedVideo(location);
	}
	
	public void ShowInterstitial(System.Action<string> callback)
	{
		Chartboost.showInterstitial(location);
		onInterstitialDismissed = callback;
	}
	
	public void ShowRewardedVideo(OnRewardVideoShowed callback = null)
	{
		Chartboost.showRewardedVideo(location);
		onRewardVideoShowedCallback = callback;
	}
	
	/// <summary>
	/// A new video is requested only when none is held, so the recache after each close never asks
	/// twice.
	/// </summary>
	public void CacheRewardedVideo()
	{
		if(!Chartboost.hasRewardedVideo(location))
		{
			Chartboost.cacheRewardedVideo(location);
		}
	}
	
	public void CacheInterstitial()
	{
		if(!Chartboost.hasInterstitial(location))
		{
			Chartboost.cacheInterstitial(location);
		}
	}
	
	void OnEnable()
	{
		RegisterCallbacks();
		
		Chartboost.setAutoCacheAds(true);
		CacheInterstitial();
		CacheRewardedVideo();
	}
	
	void OnDisable()
	{
		UnregisterCallbacks();
	}

	void OnCompleteRewardVideo(CBLocation location, int reward)
	{
		if(onRewardVideoShowedCallback != null)
		{
			// The callback is not cleared here; only close, dismiss or OnDisable drop it.
			onRewardVideoShowedCallback(reward.ToString());
		}
		
		CacheRewardedVideo();
	}
	
	void OnCloseRewardVideo(CBLocation location)
	{
		onRewardVideoShowedCallback = null;
		
		CacheRewardedVideo();
	}
	
	/// <summary>
	/// onInterstitialDismissed is not cleared, so a later dismissal runs the same callback again
	/// unless ShowInterstitial has replaced it.
	/// </summary>
	void OnCloseInterstitial(CBLocation location)
	{
		if(onInterstitialDismissed != null)
			onInterstitialDismissed(string.Empty);
		
		CacheInterstitial();
	}
	
	void OnCacheInterstital(CBLocation location )
	{
		// Nothing in this class sets these flags back to false.
		ChartboostInterstitialReceived = true;
	}
	
	void OnCacheVideo(CBLocation location)
	{
		ChartboostVideoReceived = true;
	}
	
	void OnCacheInterstitialFail(CBLocation location, CBImpressionError error)
	{
		Debug.LogError("Chartboost cache interstitial fail: "+error);
	}
	
	void OnCacheVideoFail(CBLocation location, CBImpressionError error)
	{
		Debug.LogError("Chartboost cache video fail: "+error);
	}

	
	void RegisterCallbacks()
	{
		Chartboost.didCloseRewardedVideo += OnCloseRewardVideo;
		// Close and dismiss of a rewarded video both go to the same handler, which drops the
		// stored callback and recaches.
		Chartboost.didDismissRewardedVideo += OnCloseRewardVideo;
		Chartboost.didCompleteRewardedVideo += OnCompleteRewardVideo;
		
		Chartboost.didDismissInterstitial += OnCloseInterstitial;
		
		Chartboost.didCacheInterstitial += OnCacheInterstital;
		Chartboost.didCacheRewardedVideo += OnCacheVideo;
		
		Chartboost.didFailToLoadInterstitial += OnCacheInterstitialFail;
		Chartboost.didFailToLoadRewardedVideo += OnCacheVideoFail;
	}
	
	void UnregisterCallbacks()
	{
		Chartboost.didCloseRewardedVideo -= OnCloseRewardVideo;
		Chartboost.didDismissRewardedVideo -= OnCloseRewardVideo;
		Chartboost.didCompleteRewardedVideo -= OnCompleteRewardVideo;
		
		Chartboost.didDismissInterstitial -= OnCloseInterstitial;
		
		Chartboost.didCacheInterstitial -= OnCacheInterstital;
		Chartboost.didCacheRewardedVideo -= OnCacheVideo;
		
		Chartboost.didFailToLoadInterstitial -= OnCacheInterstitialFail;
		Chartboost.didFailToLoadRewardedVideo -= OnCacheVideoFail;
		
		onRewardVideoShowedCallback = null;
	}
}
