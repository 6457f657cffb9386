/*
 * Keeps one persistent instance that configures the AppsFlyer SDK at startup and forwards events,
 * purchase events and purchase receipts to it. The SDK is told to call back by GameObject name and
 * method name, so the object name "AppsFlyerUnityManager" and the callback method names must stay
 * as they are. Every callback only logs. The last currency sent to the SDK is cached so it is set
 * again only when it changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class AppsFlyerUnityManager : MonoBehaviour 
{
	static AppsFlyerUnityManager _instance = null;
	string _currencyCode = string.Empty;

	public static AppsFlyerUnityManager Instance { get { return _instance; } }

	// Use this for initialization
	void Awake()
	{
		// Duplicates destroy themselves, so Init runs once per app session.
		if (_instance != null)
		{
			Destroy(gameObject);
			return;
		}
		
		_instance = this;
		DontDestroyOnLoad(this);	

		Init();
	}

	void Init()
	{
		AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");                                   
		AppsFlyer.setAppID("YOUR_APP_ID");   

		AppsFlyer.setIsDebug(false);

		AppsFlyer.getConversionData();
		AppsFlyer.setIsSandbox(false); 
		
		// Receipt validation results arrive through onInAppBillingSuccess and
		// onInAppBillingFailure.
		AppsFlyer.createValidateInAppListener("AppsFlyerUnityManager", "onInAppBillingSuccess", "onInAppBillingFailure");
		
		// Conversion data arrives through didReceiveConversionData and
		// didReceiveConversionDataWithError.
		AppsFlyer.loadConversionData("AppsFlyerUnityManager","didReceiveConversionData", "didReceiveConversionDataWithError");
		
		AppsFlyer.trackAppLaunch();
	}
	
	#region Public API


	public void SendEvent(string eventName, string eventValue, string currencyCode)
	{
		Debug.Log("AppFlyerUnityManager SendEvent, eventName = " + eventName + ", eventValue = " + eventValue + ", currencyCode = " + currencyCode);

		// The cache skips a repeat setCurrencyCode call when the currency is unchanged.
		if(currencyCode != _currencyCode)
		{
			_currencyCode = currencyCode;
			AppsFlyer.setCurrencyCode(currencyCode);
		}
		
		AppsFlyer.trackEvent(eventName, eventValue);
	}

	public void SendPurchaseEvent(string eventName, string price, string currencyCode)
	{
		Debug.Log("AppFlyerUnityManager SendPurchaseEvent, eventName = " + eventName + ", price = " + price + ", currencyCode = " + currencyCode);

		// The in-game "Gems" and "Coins" never become the SDK currency but still appear in the
		// event payload. For example, after USD and then Gems, the SDK currency stays USD.
		if(currencyCode != _currencyCode && currencyCode != "Gems" && currencyCode != "Coins")
		{
			_currencyCode = currencyCode;
			AppsFlyer.setCurrencyCode(currencyCode);
		}
		// The payload carries the price string as revenue and always a quantity of "1".
		Dictionary<string, string> eventValue = new Dictionary<string, string>();
		eventValue.Add("currency", currencyCode);
		eventValue.Add("revenue", price);
		eventValue.Add("quantity", "1");
		
		AppsFlyer.trackRichEvent(eventName, eventValue);
	}

	public void SendIap(string publicKey, string purchaseData, string signature)
	{
		AppsFlyer.validateReceipt(publicKey, purchaseData, signature);
	}

	/// <summary>
	/// This and the callbacks below are called by the SDK and only write a prefixed log line.
	/// </summary>
	public void didReceiveConversionData(string conversionData)
	{
		Log("got conversion data = " + conversionData);
	}
	
	public void didReceiveConversionDataWithError(string error)
	{
		Log("got conversion data error = " + error);
	}
	
	public void didFinishValidateReceipt(string validateResult)
	{
		Log("got didFinishValidateReceipt  = " + validateResult);
	}
	
	public void didFinishValidateReceiptWithError(string error)
	{
		Log("got idFinishValidateReceiptWithError error = " + error );
	}
	
	public void onAppOpenAttribution(string validateResult)
	{
		Log("got onAppOpenAttribution  = " + validateResult);
	}
	
	public void onAppOpenAttributionFailure(string error)
	{
		Log("got onAppOpenAttributionFailure error = " + error );
	}
	
	public void onInAppBillingSuccess(string res)
	{
		Log("got onInAppBillingSuccess succcess var = " + res);
	}
	
	public void onInAppBillingFailure(string error )
	{
		Log("got onInAppBillingFailure error = " + error);
	}

	void Log(string log)
	{
		Debug.Log("AppsFlyerUnityManager:: " + log);
	}

	#endregion
}
