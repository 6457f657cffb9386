/*
 * Connects the game to the Swrve SDK as a single persistent scene component. It sends analytics
 * events, purchases and user properties, and it reads remotely configured resource values into the
 * game's managers. Init creates and configures the SDK and registers this object as the push,
 * button and message listener. When the SDK reports it is initialised, user properties are sent,
 * resources are loaded and queued actions are replayed. Custom actions from in-app message buttons
 * and push notifications pass through OnAction. OnAction parses prefixed strings and routes them
 * to shop, building, currency, event and URL handlers. Unity lifecycle callbacks forward per-frame
 * updates and pause/resume to the SDK, and they tear it down on destroy or quit.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Swrve;
using Swrve.Messaging;

public class SwrveManager : MonoBehaviour, ISwrvePushNotificationListener, ISwrveCustomButtonListener, ISwrveMessageListener
{
    /// <summary>
    /// Becomes true only once Init has finished starting the SDK. Until then OnAction and
    /// ProcessNotification queue their actions in startActions instead of running them.
    /// </summary>
    private bool started = false;

    /// <summary>
    /// Actions that arrived before start-up finished. They are replayed in arrival order and then
    /// cleared, both in OnInitializeFinished and in Init's already-initialised branch.
    /// </summary>
    private List<string> startActions = new List<string>();

    /* Singleton instance of the Swrve component with only one instance */
    private static SwrveManager instance;

    /// <summary>
    /// Created lazily by Init and set back to null by Fini. Every SDK call is guarded by
    /// SDKInitialised, so calls made while it is null or not yet initialised are skipped.
    /// </summary>
    private SwrveSDK sdk = null;
    /// <summary>
    /// Built by Init when absent and dropped by Fini. OnApplicationPause checks it for null because
    /// it is gone after teardown.
    /// </summary>
    private SwrveConfig config = null;

    /// <summary>
    /// Serialized so it can be set in the inspector. Init copies it into the config only when it is
    /// non-empty, which leaves the SDK's own user id in place otherwise.
    /// </summary>
    [SerializeField]
    private string UserId = string.Empty;

    /// <summary>
    /// The first launch as a Windows file time (100-nanosecond ticks since 1601 UTC). The value -1
    /// means not yet loaded. Init reads it from or writes it to the save data, and
    /// GetDaysSinceFirtLaunch turns it into a day count.
    /// </summary>
    private long firstLaunchTime = -1;

    /* Returns the singleton instance */
    public static SwrveManager Instance
    {
        get
        {
            return instance;
        }
    }

    /*
	 * Called when the object starts to exist. Check if we've got another instance of swrve component or not, if not, set this as the instance, if yes destroy.
	 */
    private void Awake()
    {
        // Unity's bool conversion of a UnityEngine.Object is false for a destroyed instance, so a
        // destroyed singleton is replaced and not treated as live.
        if (instance)
        {
            SwrveLog.LogError("There needs to be one active SwrveComponent script on a GameObject in your scene.");
            // The duplicate's whole GameObject is removed. Its OnDestroy still runs Fini, but that
            // instance never called Init, so it only removes handlers that were never added.
            Destroy(this.gameObject);
        }
        else
        {
            // Keeping the object across scene loads keeps the SDK, its listeners and the queued
            // actions alive for the session.
            DontDestroyOnLoad(this.gameObject);
            instance = this;
        }
    }

    /// <summary>
    /// Message listener callback: asks PopupsManager to show its Swrve popup state when an in-app
    /// message appears. OnDismiss reverses it.
    /// </summary>
    public void OnShow(Swrve.Messaging.SwrveMessageFormat format)
    {
        PopupsManager.Instance.ShowSwrve();
    }

    public void OnShowing(Swrve.Messaging.SwrveMessageFormat format)
    {
    }

    public void OnDismiss(Swrve.Messaging.SwrveMessageFormat format)
    {
        PopupsManager.Instance.HideSwrve();
    }

    /// <summary>
    /// Custom actions are plain strings of the form key=value with optional &amp;-suffixes, for
    /// example purchase_iap=&lt;id&gt; or gift_item=boost.&lt;name&gt;&amp;item_cost=10. Every
    /// branch below is an independent if, and customAction is overwritten as prefixes are stripped.
    /// So later branches test what earlier ones left, not the original string.
    /// </summary>
    public void OnAction(string customAction)
    {
        // Before the SDK has started, the raw action is queued and handled later by the replay
        // loop in Init.
        if (!started)
        {
            startActions.Add(customAction);
            return;
        }

        SwrveLog.Log("Swrve.OnAction." + customAction);

        //iap Packages
        if (customAction.StartsWith("purchase_iap="))
        {
            // Everything after the prefix is treated as the package id. The purchase runs only if
            // ShopMoneyManager knows that id.
            customAction = customAction.Remove(0, "purchase_iap=".Length);
            if (ShopMoneyManager.Instance.HavePackage(customAction))
                ShopMoneyManager.Instance.BuyPackage(customAction);

            // One specific package id also triggers the youth academy sign-deal button handler,
            // whether or not the package was found above.
            if (customAction == "com.lanritix.puzzlesoccer.youth_academy")
                NewPlayersController.Instance.ButtonYASignDealClick();
        }

        //items
        if (customAction.StartsWith("purchase_item="))
        {
            customAction = customAction.Remove(0, "purchase_item=".Length);
            //boosts
            if (customAction.StartsWith("boost."))
            {
                BuyBoost(customAction);
            }

            //bundles
            string id = ShopBundleManager.Instance.GetStartingBundleIapId(customAction);

            //bundles
            if (!string.IsNullOrEmpty(id))
            {
                customAction = customAction.Remove(0, id.Length);
                // Example: "<bundleId>&item_cost=4.99" leaves "4.99" for the parse. A bundle with
                // no cost suffix is not bought at all.
                if (customAction.StartsWith("&item_cost="))
                {
                    customAction = customAction.Remove(0, "&item_cost=".Length);
                    float price = 0.0f;
                    // float.TryParse here uses the current culture and leaves price at 0 when
                    // parsing fails, so an unparsable cost buys at 0.
                    float.TryParse(customAction, out price);
                    ShopBundleManager.Instance.BuyPackage(id, price);
                }
            }
        }

        //gift item
        if (customAction.StartsWith("gift_item="))
        {
            customAction = customAction.Remove(0, "gift_item=".Length);
            //boosts
            if (customAction.StartsWith("boost."))
            {
                BuyBoost(customAction);
            }

            //bundles
            if (ShopBundleManager.Instance.IsBundleIapId(customAction))
            {
                ShopBundleManager.Instance.BuyPackage(customAction, 0.0f);
            }
        }

        //goto
        if (customAction.StartsWith("goto=") && GameManager.Instance == null)
        {
            customAction = customAction.Remove(0, "goto=".Length);

            // The exact-name switch is looked up before GetBuildingControllerFromName strips the
            // building prefix from customAction. The order matters because the switch needs the
            // whole name and the tab check needs the stripped remainder. A name carrying a suffix
            // such as "&tab=" gets no default action here.
            System.Action action = GetBuildingOpenAction(customAction);
            BuildingController buildingController = GetBuildingControllerFromName(ref customAction);   //pass the rest of the string if building is from one from Building TCH
            // Locked buildings and unknown names do nothing.
            if (buildingController != null && !buildingController.IsLocked)
            {
                if (buildingController == MapMenuManager.Instance.ShopBuilding && customAction.StartsWith("&tab="))
                {
                    // Only the first five ShopManager.ShopType values are tried, compared
                    // case-insensitively. Example: "goto=ShopBuilding&tab=<type>" opens the store
                    // on that tab.
                    for (int i = 0; i < 5; ++i)
                    {
                        ShopManager.ShopType shop = (ShopManager.ShopType)i;
                        if (customAction.ToLower() == ("&tab=" + shop.ToString()).ToLower())
                        {
                            // shop is declared inside the loop, so each lambda captures its own
                            // value and not a shared loop variable.
                            action = delegate () { MapMenuManager.Instance.OpenStoreButton(shop); };
                            break;
                        }
                    }
                }

                if (action != null)
                    action();


            }
        }

        //give
        System.Action<string, System.Action<int>> giveCurrency = delegate (string give_currency, System.Action<int> actionAfter)
        {
            // give_currency is a full prefix such as "gift_currency=<name>&". After it is removed,
            // the remainder must again start with "gift_currency". Only the text after that must
            // parse as an int greater than 0 before actionAfter receives the amount.
            if (customAction.StartsWith(give_currency))
            {
                customAction = customAction.Remove(0, give_currency.Length);

                //gift_currency
                if (customAction.StartsWith("gift_currency"))
                {
                    customAction = customAction.Remove(0, "gift_currency".Length);
                    int amount = 0;
                    if (int.TryParse(customAction, out amount) && amount > 0 && actionAfter != null)
                    {
                        actionAfter(amount);
                    }
                }
            }
        };
        // The soft-currency check runs first. If it matches and strips its prefix, the
        // hard-currency check tests the already shortened string.
        giveCurrency("gift_currency=" + (CurrencyType.soft.GetAnalyticsName()) + "&", delegate (int amount) { ParametersManager.Instance.AddSoftCurrency(amount, CurrencyOperationType.earned, true); });
        giveCurrency("gift_currency=" + (CurrencyType.hard.GetAnalyticsName()) + "&", delegate (int amount) { ParametersManager.Instance.AddHardCurrency(amount, CurrencyOperationType.earned, true); });

        // push notifications
        if (customAction == "permission=push")
        {
            RequestPushPermission();
        }

        if (customAction == "fb=invite")
        {
            FacebookInviteFriends();
        }

        // The remainder after "event=" becomes the Swrve event name as-is.
        if (customAction.StartsWith("event="))
        {
            customAction = customAction.Remove(0, "event=".Length);
            SendNamedEvent(customAction);
        }

        // The remainder is passed straight to Application.OpenURL.
        if (customAction.StartsWith("gotoaddress="))
        {
            customAction = customAction.Remove(0, "gotoaddress=".Length);
            Application.OpenURL(customAction);
        }
    }

    /// <summary>
    /// Maps a building name prefix to its MapMenuManager controller and strips that prefix from
    /// name by ref, leaving any "&amp;tab=" suffix for the caller. Names are tried in the order
    /// written and the first prefix match wins. TalentAcademy resolves to the NewPlayersBuilding
    /// controller.
    /// </summary>
    private BuildingController GetBuildingControllerFromName(ref string name)
    {
        if (IsBuildingControllerFromName("NewPlayersBuilding", ref name))
            return MapMenuManager.Instance.NewPlayersBuilding;
        if (IsBuildingControllerFromName("SquadBuilding", ref name))
            return MapMenuManager.Instance.SquadBuilding;
        if (IsBuildingControllerFromName("ShopBuilding", ref name))
            return MapMenuManager.Instance.ShopBuilding;
        if (IsBuildingControllerFromName("AcheivementsBuilding", ref name))
            return MapMenuManager.Instance.AcheivementsBuilding;
        if (IsBuildingControllerFromName("TrainingGroundsBuilding", ref name))
            return MapMenuManager.Instance.TrainingGroundsBuilding;
        if (IsBuildingControllerFromName("PvpBuilding", ref name))
            return MapMenuManager.Instance.PvpBuilding;
        if (IsBuildingControllerFromName("TalentAcademy", ref name))
            return MapMenuManager.Instance.NewPlayersBuilding;

        return null;
    }

    /// <summary>
    /// On a prefix match, removes the prefix from the ref argument and returns true. On a miss,
    /// name is left untouched.
    /// </summary>
    private bool IsBuildingControllerFromName(string building, ref string name)
    {
        if (name.StartsWith(building))
        {
            name = name.Remove(0, building.Length);
            return true;
            
        }
        return false;
    }

    /// <summary>
    /// Exact name match only, and it returns null for anything else. Most names map to their
    /// MapMenuManager button handler. TalentAcademy gets a lambda that calls ShowNewPlayers(1).
    /// </summary>
    private System.Action GetBuildingOpenAction(string name)
    {
        switch (name)
        {
            case "NewPlayersBuilding": return MapMenuManager.Instance.NewPlayersButtonClick;
            case "SquadBuilding": return MapMenuManager.Instance.SquadButtonClick;
            case "ShopBuilding": return MapMenuManager.Instance.StoreButtonClick;
            case "AcheivementsBuilding": return MapMenuManager.Instance.AchievementButtonClick;
            case "TrainingGroundsBuilding": return MapMenuManager.Instance.TrainingGroundsButtonClick;
            case "PvpBuilding": return MapMenuManager.Instance.PvpButtonClick;
            case "TalentAcademy": return () => { MapMenuManager.Instance.ShowNewPlayers(1); };
            default: return null;
        }
    }

    /// <summary>
    /// Sends a named event and nothing else. No platform permission API is called here.
    /// </summary>
    private void RequestPushPermission()
    {
        SendNamedEvent("Swrve.push_notification_permission");
    }

    private void FacebookInviteFriends()
    {
        if (FacebookUnityManager.Instance != null)
        {
            FacebookUnityManager.Instance.InviteFiends();
        }
    }

    /// <summary>
    /// Tries the first five PowerUpType values and takes the first whose "boost.&lt;Name&gt;" is a
    /// prefix of name. Example: "boost.Shuffle&amp;item_cost=30" buys Shuffle for 30, if Shuffle is
    /// among those five. Without a cost suffix, or when the number fails to parse, the price passed
    /// is 0.
    /// </summary>
    private void BuyBoost(string name)
    {
        for (int i = 0; i < 5; ++i)
        {
            PowerUpType powerUp = (PowerUpType)i;
            string check = "boost." + powerUp.ToString();

            if (name.StartsWith(check))
            {
                name = name.Remove(0, check.Length);

                int price = 0;
                if (name.StartsWith("&item_cost="))
                {
                    name = name.Remove(0, "&item_cost=".Length);
                    int.TryParse(name, out price);
                }
                ShopPowerupsManager.Instance.BuyPowerUp(powerUp, price);
                break;
            }
        }
    }

    private string GetStringCost(string name)
    {
        return name;
    }

    /**
	 * Notification callback from iOS, when a notification is received
	 */
    public void OnNotificationReceived(Dictionary<string, object> notificationJson)
    {
        SwrveLog.Log("Swrve.OnNotificationReceived");
        ProcessNotification(notificationJson);
    }

    /**
	 * Notification callback from iOS, when one is opened
	 */
    public void OnOpenedFromPushNotification(Dictionary<string, object> notificationJson)
    {
        SwrveLog.Log("Swrve.OnOpenedFromPushNotification");
        ProcessNotification(notificationJson);
    }

    /// <summary>
    /// Every key whose lower-case form starts with "action" contributes its value as a custom
    /// action. Values are cast to string, so a non-string value under such a key throws
    /// InvalidCastException. Empty values are skipped, and before start-up actions are queued.
    /// </summary>
    private void ProcessNotification(System.Collections.IDictionary notification)
    {
        if (notification != null)
        {
            foreach (var key in notification.Keys)
            {
                String keyString = (String)key;
                if (!string.IsNullOrEmpty(keyString))
                {
                    if (keyString.ToLower().StartsWith("action"))
                    {
                        string action = (string)notification[keyString];
                        if (!string.IsNullOrEmpty(action))
                        {
                            if (!started)
                            {
                                startActions.Add(action);
                            }
                            else
                            {
                                OnAction(action);
                            }
                        }
                    }
                }
            }
        }
    }

        /*
     * Simple guard checker to make sure the SDK component is initialized.
     */

    private bool SDKInitialised
    {
        get
        {
            // True only when the SDK object exists and reports itself initialised. Every SDK call
            // in this class goes through this check.
            return sdk != null && sdk.Initialised;
        }
    }

    public void ReportBuildingUnlocked(TutorialUnlockBuilding unlock_building)
    {
        // The enum name is appended as-is, e.g. "gameplay.<UnlockName>".
        SendNamedEvent("gameplay." + unlock_building.ToString());
    }

    public void ReportTutorial(int step)
    {
        SendNamedEvent("tutorial.step_" + step);
    }
    public void ReportTutorialStart()
    {
        SendNamedEvent("tutorial.start");
    }
    public void ReportTutorialEnd()
    {
        SendNamedEvent("tutorial.end");
    }

    /// <summary>
    /// PvP matches send "gameplay.pvp.begin". Otherwise the current map id is used, e.g. map 12
    /// gives "gameplay.12.begin". A negative map id sends nothing.
    /// </summary>
    public void ReportMatchStart()
    {
        if (SharedManager.Instance.IsCurrentGamePVP)
        {
            SendNamedEvent("gameplay.pvp.begin");
        }
        else
        {
            int mapId = SharedManager.Instance.CurrentMapData.ID;
            if (mapId >= 0)
                SendNamedEvent("gameplay." + mapId + ".begin");
        }
    }

    /// <summary>
    /// Example: winning map 12 sends "gameplay.12.success", and losing PvP sends
    /// "gameplay.pvp.fail". Nothing is sent when the predecessor is empty.
    /// </summary>
    public void ReportMatchEnd(bool won)
    {
        string result = GetMatchEndPredecessor(won);
        if (!string.IsNullOrEmpty(result))
        {
            result += GetMatchEndSuccesor(won);
            SendNamedEvent(result);
        }
    }

    public void ReportMatchEndPopupHide(bool won)
    {
        // Inserts ".popuphide" before the result, e.g. "gameplay.12.popuphide.fail".
        string result = GetMatchEndPredecessor(won);
        if (!string.IsNullOrEmpty(result))
        {
            result += ".popuphide";
            result += GetMatchEndSuccesor(won);
            SendNamedEvent(result);
        }
    }

    /// <summary>
    /// Builds "gameplay.pvp" or "gameplay.&lt;mapId&gt;". It returns an empty string for a negative
    /// map id, which callers treat as "send nothing".
    /// </summary>
    private string GetMatchEndPredecessor(bool won)
    {
        string result = "gameplay.";
        if (SharedManager.Instance.IsCurrentGamePVP)
        {
            result += "pvp";
        }
        else
        {
            int mapId = SharedManager.Instance.CurrentMapData.ID;
            if (mapId >= 0)
                result += mapId;
            else
                return string.Empty;
        }

        return result;
    }

    private string GetMatchEndSuccesor(bool won)
    {
        return won ? ".success" : ".fail";
    }

    /// <summary>
    /// The three Facebook reporters are subscribed to FacebookUnityManager events in Init and
    /// unsubscribed in Fini.
    /// </summary>
    private void ReportFacebookLogin()
    {
        SendNamedEvent("social.facebook.login");
    }

    private void ReportFacebookShare()
    {
        SendNamedEvent("social.facebook.share");
    }

    private void ReportFacebookInviteFriend()
    {
        SendNamedEvent("social.facebook.invitefriend");
    }

    public void ReportLevelUp()
    {
        SendNamedEvent("gameplay.player.level_up");
    }

    public void ReportRoadblockHit()
    {
        // Reads the current roadblock's Type, so ParametersManager.Instance.CurrentRoadblock must
        // be set when this is called.
        SendNamedEvent("gameplay.roadblock." + ParametersManager.Instance.CurrentRoadblock.Type.ToString() + ".hit");
    }

    public void ReportRoadblockRemoved()
    {
        SendNamedEvent("gameplay.roadblock." + ParametersManager.Instance.CurrentRoadblock.Type.ToString() + ".removed");
    }

    /*
	 * Simple passthrough wrapped behind a status check. 
	 */

    private void SendNamedEvent(string eventName)
    {
        // The event is logged even when the SDK is not initialised, but in that case it is dropped
        // and not queued.
        if (!string.IsNullOrEmpty(eventName))
        {
            SwrveLog.Log("Named event: " + eventName);
            if (SDKInitialised)
                sdk.NamedEvent(eventName);
        }
    }

    /*
	 * Simple passthrough wrapped behind a status check. 
	 */

    public void ReportIap(string productId, float productPrice, string currency, string purchaseData, string dataSignature, string rewardCurrency = null, int rewardAmount = 0)
    {
        // ReportIap sends the purchase through the SDK's Google Play IAP call, with purchaseData
        // and dataSignature passed through unchanged.
        SwrveLog.Log("Iap! productId:" + productId + " productPrice:" + productPrice + " currency:" + currency + " rewardCurrency:" + rewardCurrency + " rewardAmount:" + rewardAmount);
        if (SDKInitialised)
        {
            IapRewards rewards = null;
            // With no reward currency, an empty IapRewards is sent, and rewardAmount is ignored.
            if (!string.IsNullOrEmpty(rewardCurrency))
            {
                rewards = new IapRewards(rewardCurrency, rewardAmount);
            }
            else
            {
                rewards = new IapRewards();
            }
            sdk.IapGooglePlay(productId, productPrice, currency, rewards, purchaseData, dataSignature);
        }
    }

    /*
	 * Simple passthrough wrapped behind a status check. 
	 */

    public void ReportPurchase(string item, int cost, string currency, int quantity)
    {
        SwrveLog.Log("Purchase item: " + item + " cost: " + cost + " currency: " + currency + " quantity: " + quantity);
        if (SDKInitialised)
            sdk.Purchase(item, currency, cost, quantity);
    }

    /*
	 * Simple passthrough wrapped behind a status check. 
	 */

    public void ReportCurrencyGiven(CurrencyType currencyType, float amount)
    {
        SwrveLog.Log("CurrencyGiven currency: " + currencyType.GetAnalyticsName() + " amount: " + amount);
        if (SDKInitialised)
            sdk.CurrencyGiven(currencyType.GetAnalyticsName(), amount);
    }
    /*
	 * Simple passthrough wrapped behind a status check. 
	 */

    private void ReportUserProperties(bool sessionStart = false)
    {
        // Called with true after start-up and with false from Fini. Both send the same balances.
        // Only the session-start call adds days since install.
        SwrveLog.Log("Report user properties on session " + (sessionStart ? "start": "end"));
        if (SDKInitialised)
        {
            // Keys follow "monetization.<name>_balance" for currencies, the five named power-ups
            // and both energies, plus gameplay level and xp. Values are sent as strings.
            Dictionary<string, string> properties = new Dictionary<string, string>();

            properties.Add("monetization." + CurrencyType.hard.GetAnalyticsName()+"_balance", ParametersManager.Instance.HardCurrency.ToString());
            properties.Add("monetization." + CurrencyType.soft.GetAnalyticsName() + "_balance", ParametersManager.Instance.SoftCurrency.ToString());
            properties.Add("monetization." + PowerUpType.ExtraTime.ToString() + "_balance", PowerupsManager.Instance.GetPowerUp(PowerUpType.ExtraTime).quantity.ToString());
            properties.Add("monetization." + PowerUpType.MagicSkill.ToString() + "_balance", PowerupsManager.Instance.GetPowerUp(PowerUpType.MagicSkill).quantity.ToString());
            properties.Add("monetization." + PowerUpType.RedCard.ToString() + "_balance", PowerupsManager.Instance.GetPowerUp(PowerUpType.RedCard).quantity.ToString());
            properties.Add("monetization." + PowerUpType.Shuffle.ToString() + "_balance", PowerupsManager.Instance.GetPowerUp(PowerUpType.Shuffle).quantity.ToString());
            properties.Add("monetization." + PowerUpType.Whistle.ToString() + "_balance", PowerupsManager.Instance.GetPowerUp(PowerUpType.Whistle).quantity.ToString());
            properties.Add("monetization.Energy_balance", EnergyManager.Instance.Energy.ToString());
            properties.Add("monetization.PVPEnergy_balance", PvpEnergyManager.Instance.PVPEnergy.ToString());
            properties.Add("gameplay.level", XpLevelManager.Instance.Level.ToString());
            properties.Add("gameplay.xp", XpLevelManager.Instance.Xp.ToString());
            if (sessionStart)
            {
                properties.Add("usage.days_since_install", GetDaysSinceFirtLaunch().ToString());
            }
            sdk.UserUpdate(properties);
        }
    }

    private int GetDaysSinceFirtLaunch()
    {
        // FromFileTime converts to local time, and ts.Days truncates. Example: a first launch 36
        // hours ago gives 1.
        DateTime firstLaunchDate = DateTime.FromFileTime(firstLaunchTime);
        TimeSpan ts = DateTime.Now.Subtract(firstLaunchDate);
        return ts.Days;
    }

    /*
	 * Constructs a config if one isn't present and create the SDK singleton if necessary.
	 */

    public void Init()
    {
        // These subscriptions are removed in Fini. Init itself does not guard against adding them
        // twice.
        FacebookUnityManager.Instance.OnLoginSuccessEvent += ReportFacebookLogin;
        FacebookUnityManager.Instance.OnInviteFriendsSuccessEvent += ReportFacebookInviteFriend;
        FacebookUnityManager.Instance.OnFeedSuccessEvent += ReportFacebookShare;

        // The stored value defaults to -1 when missing. A negative result means first launch, so
        // the current time is saved as the install time.
        firstLaunchTime = SaveLoadManager.Instance.GetLong("FirstLaunchDate", -1);
        if (firstLaunchTime < 0)
        {
            firstLaunchTime = DateTime.Now.ToFileTime();
            SaveLoadManager.Instance.SetLong("FirstLaunchDate", firstLaunchTime);
        }

        //Otherwise create a basic config
        if (config == null)
            config = new SwrveConfig();

        //Create our SDK object
        if (sdk == null)
            sdk = new SwrveSDK();

        // With the kill switch set, the SDK object is still created but never configured or
        // initialised. started stays false, so actions keep being queued and SDK calls stay
        // skipped.
        if (!ParametersManager.Instance.SWRVEKillSwitch &&  sdk != null)
        {
            if (config != null)
            {
                if (!string.IsNullOrEmpty(UserId))
                {
                    config.UserId = UserId;
                }

                config.AutoDownloadCampaignsAndResources = true; // Download campaigns
                config.PushNotificationEvents = null; // Report all push events
                config.PushNotificationEnabled = true; // Enable push notifications

                config.GCMSenderId = "YOUR_GCM_SENDER_ID";
                config.GCMPushNotificationTitle = "Puzzle Soccer";
            }

            // Configure the SDK object with callbacks and listeners
            sdk.PushNotificationListener = this;
            sdk.GlobalCustomButtonListener = this;
            sdk.GlobalMessageListener = this;
            // GetResources runs again whenever the SDK reports updated resources, not only at
            // start-up.
            sdk.ResourcesUpdatedCallback = GetResources;

            // Configure and create the SDK singleton
            if (!sdk.Initialised)
            {
                // The SDK calls this after its asynchronous initialisation. started is set before
                // the replay loop so the replayed OnAction calls run instead of adding to
                // startActions while it is being enumerated, which would throw. The list is
                // cleared only after the loop.
                sdk.OnInitializeFinished = delegate
                {
                    ReportUserProperties(true);
                    GetResources();
                    started = true;
                    foreach (string action in startActions)
                    {
                        if (!string.IsNullOrEmpty(action))
                            OnAction(action);
                    }
                    startActions.Clear();
                };
                // The game-specific API key and app id are passed here together with the prepared
                // config.
                sdk.Init(this, 0, "YOUR_SWRVE_API_KEY", config);
            }
            else
            {
                // Same start-up sequence as the callback above, for an SDK that is already
                // initialised.
                ReportUserProperties(true);
                GetResources();
                started = true;
                foreach (string action in startActions)
                {
                    if (!string.IsNullOrEmpty(action))
                        OnAction(action);
                }
                startActions.Clear();
            }
        }
    }

    /// <summary>
    /// Pulls every remotely configured value group in this fixed order. Each loader overwrites a
    /// game value only when the resource value passes its Load* checks.
    /// </summary>
    private void GetResources()
    {
        LoadEnergy();
        LoadPlayerSkills();
        LoadAchievements();
        LoadBoosts();
        LoadBundles();
        LoadMaps(MapsData.GetAllLevels(), "level_");
        LoadMaps(MapsData.GetTournamentLevels(), "pvp.");
        LoadGemPacks();
        LoadOthers();
    }

    /// <summary>
    /// Reads an attribute as a string and writes it into assign only when it parses as an int of 0
    /// or more that differs from the current value. The return value says whether assign changed.
    /// Callers preset assign to -1 when they want any non-negative value accepted, including 0. The
    /// int parse uses the current culture, unlike LoadFloat.
    /// </summary>
    private bool LoadInt(string uid, string attribKey, ref int assign)
    {
        if (SDKInitialised)
        {
            int val = -1;
            // The default "-1" makes a missing attribute fail the > -1 test, so the target keeps
            // its value.
            string str = sdk.ResourceManager.GetResourceAttribute<string>(uid, attribKey, (-1).ToString());
            if (!string.IsNullOrEmpty(str) && int.TryParse(str, out val) && val > -1 && val != assign)
            {
                assign = val;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Same rules as LoadInt for floats, but parsed with the invariant culture, so "0.5" works on
    /// every device locale. Negative values are rejected.
    /// </summary>
    private bool LoadFloat(string uid, string attribKey, ref float assign)
    {
        if (SDKInitialised)
        {
            float val = -1.0f;
            string str = sdk.ResourceManager.GetResourceAttribute<string>(uid, attribKey, (-1f).ToString());
            if (!string.IsNullOrEmpty(str) && float.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out val) && val >= 0.0f && val != assign)
            {
                assign = val;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Accepts any non-empty value except "-1" and, unlike the number loaders, writes it even when
    /// it equals the current value.
    /// </summary>
    private bool LoadString(string uid, string attribKey, ref string assign)
    {
        if (SDKInitialised)
        {
            string val = sdk.ResourceManager.GetResourceAttribute<string>(uid, attribKey, string.Empty);
            if (!string.IsNullOrEmpty(val) && val != "-1")
            {
                assign = val;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// EnergyPrices slots are filled as 0 energy refill, 1 energy max, 2 PvP refill, 3 PvP max.
    /// Using |= rather than || makes every LoadInt and LoadFloat run even after one reports a
    /// change.
    /// </summary>
    private void LoadEnergy()
    {
        if (ParametersManager.Instance != null)
        {
            bool changed = false;
            changed |= LoadInt("energy", "maxincrease", ref ParametersManager.Instance.IncreasedMaxEnergy);
            changed |= LoadInt("pvpenergy", "maxincrease", ref ParametersManager.Instance.IncreasedMaxPVPEnergy);
            changed |= LoadInt("energy", "refillprice", ref ParametersManager.Instance.EnergyPrices[0]);
            changed |= LoadInt("energy", "maxprice", ref ParametersManager.Instance.EnergyPrices[1]);
            changed |= LoadInt("pvpenergy", "refillprice", ref ParametersManager.Instance.EnergyPrices[2]);
            changed |= LoadInt("pvpenergy", "maxprice", ref ParametersManager.Instance.EnergyPrices[3]);
            changed |= LoadFloat("energy", "time", ref ParametersManager.Instance.MaxTimeToRefillEnergy);
            changed |= LoadFloat("pvpenergy", "time", ref ParametersManager.Instance.MaxTimeToRefillPVPEnergy);

            // Shop energy items are rebuilt only when at least one value actually changed.
            if (changed && ShopEnergyManager.Instance != null)
            {
                ShopEnergyManager.Instance.RefreshEnergyItems();
            }
        }
    }

    /// <summary>
    /// Covers the first 12 PlayerSkillType values that have a PlayerSkill. Resources use
    /// "skill.&lt;lower-case name&gt;". Each field is loaded into a -1 scratch value so any
    /// non-negative remote value applies, and integer flags become true when greater than 0.
    /// </summary>
    private void LoadPlayerSkills()
    {
        int val = 0;
        float valF = 0.0f;

        for (int i = 0; i < 12; ++i)
        {
            PlayerSkillType enumId = (PlayerSkillType)i;
            PlayerSkill playerSkill = PlayerSkillManager.Instance.GetPlayerSkill(enumId);
            if (playerSkill != null)
            {
                string uidKey = "skill." + enumId.ToString().ToLower();

                val = -1;
                if (LoadInt(uidKey, "requiredmatch", ref val))
                {
                    // The required match count is written both to the skill and to GameGlobals'
                    // base requirement table.
                    playerSkill.RequiredMatch = val;
                    GameGlobals.SetBaseSkillMatchRequirements(enumId, val);
                }
                val = -1;
                if (LoadInt(uidKey, "doubleattack", ref val))
                {
                    playerSkill.DoubleAttack = val > 0;
                }
                valF = -1.0f;
                if (LoadFloat(uidKey, "decreasestaminapercent", ref valF))
                {
                    playerSkill.DecreaseStaminaPercent = valF;
                }
                val = -1;
                if (LoadInt(uidKey, "balldistanceaddonwin", ref val))
                {
                    playerSkill.BallDistanceAddOnWin = val;
                }
                val = -1;
                if (LoadInt(uidKey, "donotadvancetimer", ref val))
                {
                    playerSkill.DoNotAdvanceTimer = val > 0;
                }
                valF = -1.0f;
                if (LoadFloat(uidKey, "regeneratestamina", ref valF))
                {
                    playerSkill.RegenerateStaminaPercent = valF;
                }
                valF = -1.0f;
                if (LoadFloat(uidKey, "increasepower", ref valF))
                {
                    playerSkill.IncreasePowerPercent = valF;
                }
                val = -1;
                if (LoadInt(uidKey, "doubleenergybottles", ref val))
                {
                    playerSkill.DoubleEnergyBottles = val > 0;
                }
                val = -1;
                if (LoadInt(uidKey, "pierceshoot", ref val))
                {
                    playerSkill.PierceShoot = val > 0;
                }
                valF = -1.0f;
                if (LoadFloat(uidKey, "increasedstatswhenloosing", ref valF))
                {
                    playerSkill.IncreasedStatsWhenLoosing = valF;
                }
                valF = -1.0f;
                if (LoadFloat(uidKey, "increasevstwopower", ref valF))
                {
                    playerSkill.IncreaseVSTwoPower = valF;
                }
                valF = -1.0f;
                if (LoadFloat(uidKey, "increasecoinreward", ref valF))
                {
                    playerSkill.IncreaseCoinReward = valF;
                }
                valF = -1.0f;
                if (LoadFloat(uidKey, "increasexpreward", ref valF))
                {
                    playerSkill.IncreaseXPReward = valF;
                }
                valF = -1.0f;
                if (LoadFloat(uidKey, "opponentattackreduce", ref valF))
                {
                    playerSkill.OpponentAttackReduce = valF;
                }

                // Rarity slots 1..6 in the resource map to indices 0..5 in GameGlobals. Example:
                // decreasecostperrarity3 sets index 2.
                for (int j = 1; j <= 6; ++j)
                {
                    val = -1;
                    if (LoadInt(uidKey, ("decreasecostperrarity" + j), ref val))
                    {
                        GameGlobals.SetDecreaseSkillMatchRequirementPerType(enumId, j - 1, val);
                    }
                }
                // Refreshed from GameGlobals even when no slot loaded, so the skill mirrors the
                // global table.
                playerSkill.DecreaseCostPerRarity = GameGlobals.DecreaseSkillMatchRequirementPerType(enumId);
            }
        }
    }

    private void LoadAchievements()
    {
        if (AchievementsManager.Instance != null)
        {
            // Every AchievementType gets SetReward. When the "reward" attribute is missing or
            // invalid, the value passed is -1.
            foreach (AchievementType type in Enum.GetValues(typeof(AchievementType)))
            {
                int val = -1;
                LoadInt("achievement." + type.ToString().ToLower(), "reward", ref val);
                AchievementsManager.Instance.SetReward(type, val);
            }
        }
    }

    /// <summary>
    /// Covers the first five PowerUpType values under "boost.&lt;Name&gt;". Prices load straight
    /// into item.price, so only a differing price counts as a change.
    /// </summary>
    private void LoadBoosts()
    {
        PowerUp item;
        string uidKey;
        PowerUpType enumId;
        int val;
        bool priceChanged = false;
        for (int i = 0; i < 5; ++i)
        {
            enumId = (PowerUpType)i;
            item = PowerupsManager.Instance.GetPowerUp(enumId);
            if (item != null)
            {
                uidKey = "boost." + enumId.ToString();
                priceChanged |= LoadInt(uidKey, "price", ref item.price);
                if (enumId == PowerUpType.ExtraTime)
                {
                    // Starts from the current move count so that only a different remote value
                    // triggers UpdateExtraTimeMoves.
                    val = PowerupsManager.Instance.ExtraTimeMoves;
                    if(LoadInt(uidKey, "moves", ref val))
                    {
                        PowerupsManager.Instance.UpdateExtraTimeMoves(val);
                    }
                }
            }
        }
        if (priceChanged && ShopPowerupsManager.Instance != null)
        {
            ShopPowerupsManager.Instance.OnBoostPriceChanged();
        }
    }

    /// <summary>
    /// Each known bundle iap id is reloaded. A missing price or save is passed to UpdateBundle as
    /// -1. Components are looked up by lower-case BundleComponentType name, and only values above 0
    /// are included. The coms dictionary is reused and cleared per bundle.
    /// </summary>
    private void LoadBundles()
    {
        if (ShopBundleManager.Instance != null)
        {
            int p, s, val;
            Dictionary<BundleComponentType, int> coms = new Dictionary<BundleComponentType, int>();
            int bundleComponentTypeCount = System.Enum.GetNames(typeof(BundleComponentType)).Length;
            BundleComponentType enumId;
            foreach (string iapid in ShopBundleManager.Instance.GetIapids())
            {
                p = s = -1;
                LoadInt(iapid, "price", ref p);
                LoadInt(iapid, "save", ref s);
                coms.Clear();
                for (int i = 0; i < bundleComponentTypeCount; ++i)
                {
                    enumId = (BundleComponentType)i;
                    val = -1;
                    if (LoadInt(iapid, enumId.ToString().ToLower(), ref val))
                    {
                        if (val > 0)
                        {
                            coms.Add(enumId, val);
                        }
                    }
                }
                ShopBundleManager.Instance.UpdateBundle(iapid, p, s, coms);
            }
            // Called once after all bundles have been updated.
            ShopBundleManager.Instance.ResizeList();
        }
    }

    /// <summary>
    /// Applies per-map overrides from resources named keyStart plus map id, e.g. "level_12" or
    /// "pvp.12". Objectives, requirements, rewards and opponents are replaced only when the
    /// resource supplies at least one valid entry, so maps without overrides keep their built-in
    /// data.
    /// </summary>
    private void LoadMaps(Dictionary<int, MapDataEntity> dictionary, string keyStart)
    {
        if (dictionary != null && dictionary.Count > 0)
        {
            string uidKey, type, param, footballerId;
            int val1, val2, footballerEvo;
            Dictionary<EnumObjectives, int> objectivesDict = new Dictionary<EnumObjectives, int>();
            Dictionary<EnumRequirements, TupleInt> requirementsDict = new Dictionary<EnumRequirements, TupleInt>();

            int objectiveTypeCount = System.Enum.GetNames(typeof(EnumObjectives)).Length;
            EnumObjectives enumObjectiveId;

            int requirementsTypeCount = System.Enum.GetNames(typeof(EnumRequirements)).Length;
            EnumRequirements enumRequirementId;

            int positionCount = 5;

            MapRewardEntity rewards;
            bool c;
            bool rm;
            bool added;

            OpponentDataEntity opponenDataEntity;
            PitchPosition enumPicthPos;
            PlayerEntity player;

            List<PlayerEntity> playerList;

            foreach (KeyValuePair<int, MapDataEntity> kp in dictionary)
            {
                uidKey = keyStart + kp.Key;
                LoadInt(uidKey, "moves", ref kp.Value.MatchTime);
                objectivesDict.Clear();

                // Slots 1..N are read, with N the count of EnumObjectives names. A slot's type
                // must equal a lower-case enum name. Dictionary.Add throws if two slots name the
                // same objective type.
                for (int i = 1; i <= objectiveTypeCount; ++i)
                {
                    type = string.Empty;
                    if (LoadString(uidKey, "objectivetype" + i, ref type))
                    {
                        for (int j = 0; j < objectiveTypeCount; ++j)
                        {
                            enumObjectiveId = (EnumObjectives)j;
                            if (type == enumObjectiveId.ToString().ToLower())
                            {
                                val1 = 0;
                                // A missing objective parameter leaves the value at 0.
                                LoadInt(uidKey, "objectiveparam" + i, ref val1);
                                objectivesDict.Add(enumObjectiveId, val1);
                                break;
                            }
                        }
                    }
                }

                if (objectivesDict.Count > 0)
                {
                    kp.Value.Objectives.Clear();
                    foreach (KeyValuePair<EnumObjectives, int> k in objectivesDict)
                    {
                        kp.Value.Objectives.Add(new MapObjectiveEntity(k.Key, k.Value));
                    }
                }

                requirementsDict.Clear();

                // Same slot scheme as objectives. Both requirement parameters default to 0 when
                // missing, and a repeated requirement type makes Add throw.
                for (int i = 1; i <= requirementsTypeCount; ++i)
                {
                    param = string.Empty;
                    val1 = val2 = 0;
                    if (LoadString(uidKey, "requirementtype" + i, ref param))
                    {
                        for (int j = 0; j < requirementsTypeCount; ++j)
                        {
                            enumRequirementId = (EnumRequirements)j;
                            if (param == enumRequirementId.ToString().ToLower())
                            {
                                LoadInt(uidKey, "requirement1stparam" + i, ref val1);
                                LoadInt(uidKey, "requirement2ndparam" + i, ref val2);
                                requirementsDict.Add(enumRequirementId, new TupleInt(val1, val2));
                                break;
                            }
                        }
                    }
                }

                if (requirementsDict.Count > 0)
                {
                    kp.Value.Requirements.Clear();
                    foreach (KeyValuePair<EnumRequirements, TupleInt> k in requirementsDict)
                    {
                        kp.Value.Requirements.Add(new MapRequirementEntity(k.Key, k.Value.Val1, k.Value.Val2));
                    }
                }

                // Rewards are replaced only if at least one xp or coin value loaded. The pools are
                // then rebuilt from scratch: the forced pool plus pools 0..6, each with a chance
                // and reward entries.
                rewards = new MapRewardEntity();
                c = false;
                c |= LoadInt(uidKey, "xpparticipate", ref rewards.XpParticipate);
                c |= LoadInt(uidKey, "xpvictory", ref rewards.XpVictory);
                c |= LoadInt(uidKey, "xpscoredgoal", ref rewards.XpScoredGoal);
                c |= LoadInt(uidKey, "xpcleansheet", ref rewards.XpCleanSheet);
                c |= LoadInt(uidKey, "coinsparticipate", ref rewards.CoinsParticipate);
                c |= LoadInt(uidKey, "coinsvictory", ref rewards.CoinsVictory);

                if (c)
                {
                    rewards.ForcedPool = new MapRewardPoolEntity();
                    LoadInt(uidKey, "forcedpoolchance", ref rewards.ForcedPool.Chance);
                    LoadRewardData(uidKey, "forcedpool", ref rewards.ForcedPool.Data);

                    for (int i = 0; i < 7; ++i)
                    {
                        rewards.Pools[i] = new MapRewardPoolEntity();
                        LoadInt(uidKey, "pool" + i + "chance", ref rewards.Pools[i].Chance);
                        LoadRewardData(uidKey, "pool" + i, ref rewards.Pools[i].Data);
                    }

                    kp.Value.Rewards = rewards;
                }

                opponenDataEntity = new OpponentDataEntity();
                opponenDataEntity.ID = kp.Key;
                // Opponent overrides need at least one AI power value. Only then is a fresh
                // formation built and stored in OpponentsData under the map id.
                rm = false;
                rm |= LoadFloat(uidKey, "aigkpowerperlevel", ref opponenDataEntity.AIGKPowerPerLevel);
                rm |= LoadFloat(uidKey, "aipowerperlevel", ref opponenDataEntity.AIPowerPerLevel);

                if (rm)
                {
                    opponenDataEntity.OpponentsFormation = new Formation();
                    opponenDataEntity.OpponentsFormation.Init();
                    for (int i = 0; i < positionCount; ++i)
                    {
                        enumPicthPos = (PitchPosition)i;
                        // Each of the first five pitch positions has up to two footballer slots.
                        for (int j = 1; j <= 2; ++j)
                        {
                            footballerId = string.Empty;
                            footballerEvo = 0;
                            added = false;
                            added |= LoadString(uidKey, "pitchposition_" + i + "_footballerid" + j, ref footballerId);
                            // &= makes a footballer count only when both the id and the evolution
                            // load. The evolution must be at least 1, because LoadInt rejects a
                            // value equal to the starting 0. Example: evo 3 fetches PlayerEntity
                            // level index 2.
                            added &= LoadInt(uidKey, "pitchposition_" + i + "_footballerevo" + j, ref footballerEvo);
                            if (added)
                            {
                                player = PlayersData.GetPlayerEntity(footballerId, footballerEvo - 1);
                                if (!opponenDataEntity.OpponentsFormation.Players.TryGetValue(enumPicthPos, out playerList))
                                {
                                    playerList = new List<PlayerEntity>();
                                    opponenDataEntity.OpponentsFormation.Players.Add(enumPicthPos, playerList);
                                }
                                playerList.Add(player);
                            }
                        }
                    }
                    OpponentsData.SetOpponents(opponenDataEntity.ID, opponenDataEntity);
                }
            }
        }
    }

    /// <summary>
    /// data is created if null and always cleared, so a pool with no valid entries ends up empty,
    /// not with old entries. Entries come from numbered rewardtype/rewardparam pairs. A missing
    /// param is stored as an empty string.
    /// </summary>
    private void LoadRewardData(string rmkey, string keystart, ref List<MapRewardPoolDataEntity> data)
    {
        if (data == null)
        {
            data = new List<MapRewardPoolDataEntity>();
        }
        data.Clear();

        int rewardsCount = System.Enum.GetNames(typeof(EnumRewards)).Length;
        string type, param;
        EnumRewards enumRewardId;

        for (int i = 1; i <= rewardsCount; ++i)
        {
            type = param = string.Empty;
            if (LoadString(rmkey, keystart + "rewardtype" + i, ref type))
            {
                for (int j = 0; j < rewardsCount; ++j)
                {
                    enumRewardId = (EnumRewards)j;
                    if (type == enumRewardId.ToString().ToLower())
                    {
                        LoadString(rmkey, keystart + "rewardparam" + i, ref param);
                        data.Add(new MapRewardPoolDataEntity(enumRewardId, param));
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The six money pack product ids each supply a gem amount and a shop position. These are
    /// written into ShopMoneyManager's static arrays at indices 0..5.
    /// </summary>
    private void LoadGemPacks()
    {
        bool changed = false;
        changed |= LoadInt("com.lanritix.puzzlesoccer.cur_pack1", "gems", ref ShopMoneyManager.packAmounts[0]);
        changed |= LoadInt("com.lanritix.puzzlesoccer.cur_pack2", "gems", ref ShopMoneyManager.packAmounts[1]);
        changed |= LoadInt("com.lanritix.puzzlesoccer.cur_pack3", "gems", ref ShopMoneyManager.packAmounts[2]);
        changed |= LoadInt("com.lanritix.puzzlesoccer.cur_pack4", "gems", ref ShopMoneyManager.packAmounts[3]);
        changed |= LoadInt("com.lanritix.puzzlesoccer.cur_pack5", "gems", ref ShopMoneyManager.packAmounts[4]);
        changed |= LoadInt("com.lanritix.puzzlesoccer.cur_pack6", "gems", ref ShopMoneyManager.packAmounts[5]);
        changed |= LoadInt("com.lanritix.puzzlesoccer.cur_pack1", "position", ref ShopMoneyManager.packPositions[0]);
        changed |= LoadInt("com.lanritix.puzzlesoccer.cur_pack2", "position", ref ShopMoneyManager.packPositions[1]);
        changed |= LoadInt("com.lanritix.puzzlesoccer.cur_pack3", "position", ref ShopMoneyManager.packPositions[2]);
        changed |= LoadInt("com.lanritix.puzzlesoccer.cur_pack4", "position", ref ShopMoneyManager.packPositions[3]);
        changed |= LoadInt("com.lanritix.puzzlesoccer.cur_pack5", "position", ref ShopMoneyManager.packPositions[4]);
        changed |= LoadInt("com.lanritix.puzzlesoccer.cur_pack6", "position", ref ShopMoneyManager.packPositions[5]);
        // Packages are rebuilt only when a value changed and the shop manager exists.
        if (changed && ShopMoneyManager.Instance != null)
        {
            ShopMoneyManager.Instance.SetupPackages();
        }

    }

    private void LoadOthers()
    {
        if (ParametersManager.Instance != null)
        {
            LoadInt("video.reward", "gems", ref ParametersManager.Instance.FreeGemsWatchAdGemReward);
            LoadInt("squad", "slotsperexpansion", ref ParametersManager.Instance.SlotsPerExpansion);
            LoadInt("squad", "expansionprice", ref ParametersManager.Instance.SquadExpansionPrice);
        }

        // Static multiplier: it is written even when no EvolveManager instance exists.
        LoadFloat("trainplayers", "pricemultiplier", ref EvolveManager.EvolvePriceMultiplier);

        List<DailyRewardEntity> inviteFriendRewards = new List<DailyRewardEntity>();

        int rewardsCount = System.Enum.GetNames(typeof(EnumRewards)).Length;
        string type;
        int val;
        EnumRewards enumRewardId;
        string uidKey = "facebook.rewards";

        // Invite-friend rewards use numbered rewardtype/rewardparam pairs under
        // "facebook.rewards". A pair is kept only when its type matches an EnumRewards name and
        // its param loads as a non-negative int.
        for (int i = 1; i <= rewardsCount; ++i)
        {
            type = string.Empty;
            val = -1;
            if (LoadString(uidKey, "rewardtype" + i, ref type))
            {
                for (int j = 0; j < rewardsCount; ++j)
                {
                    enumRewardId = (EnumRewards)j;
                    if (type == enumRewardId.ToString().ToLower() && LoadInt(uidKey, "rewardparam" + i, ref val))
                    {
                        inviteFriendRewards.Add(new DailyRewardEntity(enumRewardId, val));
                        break;
                    }
                }
            }
        }
        // The existing list is replaced only when at least one reward parsed, so the built-in
        // rewards stay otherwise.
        if (inviteFriendRewards.Count > 0)
        {
            SettingsData.InviteFriendRewards.Clear();
            SettingsData.InviteFriendRewards.AddRange(inviteFriendRewards);
        }
    }

    /// <summary>
    /// Runs from both OnDestroy and OnApplicationQuit. The first call sends final properties and
    /// destroys the SDK. A later call finds sdk null and only repeats the unsubscriptions, and
    /// removing an absent handler has no effect.
    /// </summary>
    private void Fini()
    {
        if (SDKInitialised)
        {
            ReportUserProperties(false);
            sdk.OnSwrveDestroy();
            sdk = null;
            config = null;
        }
        FacebookUnityManager.Instance.OnFeedSuccessEvent -= ReportFacebookShare;
        FacebookUnityManager.Instance.OnInviteFriendsSuccessEvent -= ReportFacebookInviteFriend;
        FacebookUnityManager.Instance.OnLoginSuccessEvent -= ReportFacebookLogin;
    }

    /*
	 * Called at the beginning of the first frame that the object is alive.
	 */

    private void Start()
    {
        // Turning off useGUILayout skips Unity's layout pass for this component's OnGUI calls.
        base.useGUILayout = false;
    }

    /*
	 * The Unity GUI.
	 */

    private void OnGUI()
    {
        // Forwards Unity's GUI and update callbacks so the SDK can draw and tick its in-app
        // messages.
        if (SDKInitialised)
        {
           sdk.OnGUI();
        }
    }

    /*
	 * Called once per frame.
	 */

    private void Update()
    {
        if (SDKInitialised)
            sdk.Update();
    }

    /*
	 * Device token notification callback.
	 */

    public virtual void OnDeviceRegistered(String registrationId)
    {
        // Logged at error level, then handed to the SDK when initialised.
        SwrveLog.LogError("Obtained registration id: " + registrationId);
        if (SDKInitialised)
            sdk.RegistrationIdReceived(registrationId);
    }

    /*
	 * Notification callback from iOS, when a potentially non-swrve, push is sent.
	 */

    public virtual void OnNotificationReceived(String notificationJson)
    {
        if (SDKInitialised)
            sdk.NotificationReceived(notificationJson);
    }

    /*
	 * Notification callback from iOS, when a non-swrve push has been opened.
	 */

    public virtual void OnOpenedFromPushNotification(String notificationJson)
    {
        if (SDKInitialised)
            sdk.OpenedFromPushNotification(notificationJson);
    }

    private void OnDestroy()
    {
        Fini();
        StopAllCoroutines();
    }

    private void OnApplicationQuit()
    {
        Fini();
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        // Pause and resume are forwarded only when the config asks for automatic session
        // management and the SDK is still live.
        if (SDKInitialised && config != null && config.AutomaticSessionManagement)
        {
            if (pauseStatus)
                sdk.OnSwrvePause();
            else
                sdk.OnSwrveResume();
        }
    }
}
