// Stand-in for the AppsFlyer Unity plugin (global static AppsFlyer): settings, launches and events
// are recorded in the StandIn* fields, nothing is sent. As the plugin does, it answers by sending a
// message to the named listener object on the next frame: the install's conversion data (an
// organic install) and the outcome of a receipt check (the purchase data's signature against the
// given base64 public key, the check Google Play purchases carry).
using System.Collections.Generic;
using UnityEngine;

public static class AppsFlyer
{
	public class StandInEvent
	{
		public string Name;
		public string Value;
		public Dictionary<string, string> Values;
		public string CurrencyCode;
	}

	public static string StandInDevKey;
	public static string StandInAppId;
	public static string StandInCurrencyCode;
	public static bool StandInIsDebug;
	public static bool StandInIsSandbox;
	public static int StandInLaunches;
	public static readonly List<StandInEvent> StandInEvents = new List<StandInEvent>();

	static string validateObject, validateSuccess, validateFailure;

	public static void setAppsFlyerKey(string key)
	{
		StandInDevKey = key;
	}

	public static void setAppID(string appleAppId)
	{
		StandInAppId = appleAppId;
	}

	public static void setIsDebug(bool shouldEnable)
	{
		StandInIsDebug = shouldEnable;
	}

	public static void setIsSandbox(bool isSandbox)
	{
		StandInIsSandbox = isSandbox;
	}

	public static void setCurrencyCode(string currencyCode)
	{
		StandInCurrencyCode = currencyCode;
	}

	public static void getConversionData()
	{
		// The conversion data is answered to the listener given to loadConversionData.
	}

	public static void loadConversionData(string callbackObject, string callbackMethod, string callbackFailedMethod)
	{
		Send(callbackObject, callbackMethod, "{\"af_status\":\"Organic\",\"af_message\":\"organic install\"}");
	}

	public static void createValidateInAppListener(string aObject, string callbackMethod, string callbackFailedMethod)
	{
		validateObject = aObject;
		validateSuccess = callbackMethod;
		validateFailure = callbackFailedMethod;
	}

	public static void validateReceipt(string publicKey, string purchaseData, string signature)
	{
		if (validateObject == null)
			return;
		if (GoogleIAB.Verified(publicKey, purchaseData, signature))
			Send(validateObject, validateSuccess, "Validate success");
		else
			Send(validateObject, validateFailure, "Validate in app purchase failed: invalid signature");
	}

	public static void trackAppLaunch()
	{
		StandInLaunches++;
	}

	public static void trackEvent(string eventName, string eventValue)
	{
		StandInEvents.Add(new StandInEvent { Name = eventName, Value = eventValue, CurrencyCode = StandInCurrencyCode });
	}

	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
		StandInEvents.Add(new StandInEvent { Name = eventName, Values = new Dictionary<string, string>(eventValues), CurrencyCode = StandInCurrencyCode });
	}

	static void Send(string objectName, string method, string message)
	{
		StandInEngine.PostToMainThread(() =>
		{
			GameObject listener = GameObject.Find(objectName);
			if (listener != null)
				listener.SendMessage(method, message);
		});
	}
}
