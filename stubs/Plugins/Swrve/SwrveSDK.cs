// Stand-in for the Swrve Unity SDK (SwrveSDK, SwrveConfig, SwrveLog, Swrve.IapRewards,
// Swrve.ResourceManager.SwrveResourceManager, and the types the in-tree Swrve interfaces name):
// the events the game reports are recorded in SwrveSDK.StandInEvents, nothing is sent; there are no
// remote resources (every attribute answers its default). The platform's part, for the host's commands: a push
// the player opens is held until the SDK runs, then handed to its OpenedFromPushNotification; a campaign
// message with one button's custom action goes to the game's message listener, and a tap presses the button.
using System;
using System.Collections.Generic;
using System.Globalization;
using Swrve;
using Swrve.ResourceManager;
using UnityEngine;

public class SwrveConfig
{
	public string UserId;
	public bool AutoDownloadCampaignsAndResources = true;
	public bool AutomaticSessionManagement = true;
	public bool PushNotificationEnabled;
	public HashSet<string> PushNotificationEvents;
	public string GCMSenderId;
	public string GCMPushNotificationTitle;
}

public static class SwrveLog
{
	public static void Log(object message)
	{
		Debug.Log(message);
	}

	public static void LogError(object message)
	{
		Debug.LogError(message);
	}
}

public class SwrveSDK
{
	public class StandInEvent
	{
		// Swrve's event types: session_start, event, user, purchase, currency_given, iap.
		public string Type;
		public string Name;
		public Dictionary<string, string> Payload;
	}

	public static readonly List<StandInEvent> StandInEvents = new List<StandInEvent>();
	public static string StandInRegistrationId;
	// Opened pushes not yet handed on, and the SDK that runs (the last one started).
	static readonly List<string> StandInOpenedPushes = new List<string>();
	static SwrveSDK running;
	// The campaign message on screen and its button's custom action.
	Swrve.Messaging.SwrveMessageFormat shownFormat;
	string shownAction;

	public Swrve.Messaging.ISwrveCustomButtonListener GlobalCustomButtonListener;
	public Swrve.Messaging.ISwrveMessageListener GlobalMessageListener;
	public ISwrvePushNotificationListener PushNotificationListener;
	public SwrveResourceManager ResourceManager = new SwrveResourceManager();
	public Action OnInitializeFinished;
	public Action ResourcesUpdatedCallback;

	public bool Initialised { get; private set; }

	public void Init(MonoBehaviour container, int appId, string apiKey, SwrveConfig config)
	{
		Initialised = true;
		running = this;
		Record("session_start", null, null);
		// Pushes opened before the SDK ran reach the game before its init finishes.
		HandOnOpenedPushes();
		if (OnInitializeFinished != null)
			OnInitializeFinished();
	}

	public void NamedEvent(string name, Dictionary<string, string> payload = null)
	{
		Record("event", name, payload);
	}

	public void UserUpdate(Dictionary<string, string> attributes)
	{
		Record("user", null, attributes);
	}

	public void Purchase(string item, string currency, int cost, int quantity)
	{
		Record("purchase", item, new Dictionary<string, string> { { "currency", currency }, { "cost", cost.ToString() }, { "quantity", quantity.ToString() } });
	}

	public void CurrencyGiven(string givenCurrency, double amount)
	{
		Record("currency_given", givenCurrency, new Dictionary<string, string> { { "given_amount", amount.ToString(CultureInfo.InvariantCulture) } });
	}

	public void IapGooglePlay(string productId, double productPrice, string currency, IapRewards rewards, string purchaseData, string dataSignature)
	{
		Dictionary<string, string> payload = new Dictionary<string, string>
		{
			{ "cost", productPrice.ToString(CultureInfo.InvariantCulture) },
			{ "local_currency", currency },
			{ "receipt", purchaseData },
			{ "receipt_signature", dataSignature }
		};
		foreach (KeyValuePair<string, long> reward in rewards.Currencies)
			payload["reward." + reward.Key] = reward.Value.ToString();
		Record("iap", productId, payload);
	}

	public void NotificationReceived(string notificationJson)
	{
		Dictionary<string, object> notification = Facebook.MiniJSON.Json.Deserialize(notificationJson) as Dictionary<string, object>;
		if (notification != null && PushNotificationListener != null)
			PushNotificationListener.OnNotificationReceived(notification);
	}

	public void OpenedFromPushNotification(string notificationJson)
	{
		Dictionary<string, object> notification = Facebook.MiniJSON.Json.Deserialize(notificationJson) as Dictionary<string, object>;
		if (notification != null && PushNotificationListener != null)
			PushNotificationListener.OnOpenedFromPushNotification(notification);
	}

	// A push the player opens (the host's push command).
	public static void StandInOpenPush(string notificationJson)
	{
		StandInOpenedPushes.Add(notificationJson);
		if (running != null && running.Initialised)
			running.HandOnOpenedPushes();
	}

	void HandOnOpenedPushes()
	{
		List<string> pushes = new List<string>(StandInOpenedPushes);
		StandInOpenedPushes.Clear();
		foreach (string push in pushes)
			OpenedFromPushNotification(push);
	}

	// A campaign message with one button whose custom action is given (the host's message command); false with
	// no SDK running.
	public static bool StandInShowMessage(string customAction)
	{
		if (running == null || !running.Initialised)
			return false;
		running.shownFormat = new Swrve.Messaging.SwrveMessageFormat();
		running.shownAction = customAction;
		running.GlobalMessageListener.OnShow(running.shownFormat);
		return true;
	}

	public void RegistrationIdReceived(string registrationId)
	{
		StandInRegistrationId = registrationId;
	}

	// Sessions are not timed: a pause or a resume records nothing.
	public void OnSwrvePause()
	{
	}

	public void OnSwrveResume()
	{
	}

	public void OnSwrveDestroy()
	{
		Initialised = false;
	}

	public void Update()
	{
		// A tap on the message on screen presses its button, which closes it.
		if (shownFormat != null && Input.GetMouseButtonDown(0))
		{
			Swrve.Messaging.SwrveMessageFormat format = shownFormat;
			shownFormat = null;
			GlobalCustomButtonListener.OnAction(shownAction);
			GlobalMessageListener.OnDismiss(format);
		}
	}

	public void OnGUI()
	{
	}

	void Record(string type, string name, Dictionary<string, string> payload)
	{
		StandInEvents.Add(new StandInEvent
		{
			Type = type,
			Name = name,
			Payload = payload != null ? new Dictionary<string, string>(payload) : new Dictionary<string, string>()
		});
	}
}

namespace Swrve
{
	public class IapRewards
	{
		public readonly Dictionary<string, long> Currencies = new Dictionary<string, long>();

		public IapRewards()
		{
		}

		public IapRewards(string currencyName, long amount)
		{
			Currencies[currencyName] = amount;
		}
	}
}

namespace Swrve.ResourceManager
{
	public class SwrveResourceManager
	{
		// Remote resources are never downloaded, so every attribute keeps the game's default.
		public T GetResourceAttribute<T>(string resourceId, string attributeName, T defaultValue)
		{
			return defaultValue;
		}
	}
}

namespace Swrve.Messaging
{
	public class SwrveMessage
	{
	}

	public class SwrveMessageFormat
	{
	}
}

namespace Swrve.REST
{
	public class RESTResponse
	{
	}
}
