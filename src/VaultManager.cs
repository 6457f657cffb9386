/*
 * Builds analytics events as JSON and posts them to a fixed endpoint with a token header. Each
 * public event method starts from prepareStandardWriter, which opens a JSON object and fills in
 * shared user, device, session and economy fields. The method then appends its own fields, closes
 * the object and hands the text to sendEvent. A missing reply, or one not starting with "OK",
 * stores the event in a persisted cache of at most 100 slots; each OK reply then resends one
 * cached event, so the cache drains one event per successful reply. The ad ID, country and public
 * IP are gathered at start and written into every event built afterwards.
 */
using UnityEngine;
using System;
using LitJson;
using BestHTTP;
using System.Text;

public class VaultManager : MonoBehaviour {

	private static VaultManager _instance = null;
	public static VaultManager Instance { get { return _instance; } }
	
	/// <summary>
	/// Set to true after every send attempt whatever the reply; nothing in this class clears it.
	/// </summary>
	public bool MessageSent;

	private string uri = "https://analytics-sink.example";
	private string token = "YOUR_DV_TOKEN";
	
	/// <summary>
	/// When false, replies are ignored entirely: LastResponse is not updated, failed events are not
	/// cached and the cache is never drained.
	/// </summary>
	private bool IsLogEnabled = true;

	/// <summary>
	/// Indexed by PowerUpType values 0 to 4, so the order must follow that enum; MatchEnd uses
	/// these strings as the names for boost balances and per-turn boost use.
	/// </summary>
	[NonSerialized]
	public string[] PowerUpMetricsNames = { "Shuffle", "ExtraTime", "MagicSkill", "Whistle", "MinorInjury" };

	public string AndroidID = string.Empty;
	public string AndroidCountry = string.Empty;
	/// <summary>
	/// Keeps this placeholder until the request started in GetIPAddress returns a body, so events
	/// built before then carry it.
	/// </summary>
	private string ExternalIPAddress = "UNASSIGNED_SYSTEM_ADDRESS";
	public string LastResponse = string.Empty;

	private void Awake () {
		// The first instance becomes Instance; a later one returns early and leaves the existing
		// one in place.
		if(_instance != null) { return; }
		_instance = this;
	}

	/// <summary>
	/// Count of events in the offline cache, stored through SaveLoadManager so it survives
	/// restarts; it is also the slot number of the newest cached event.
	/// </summary>
	public int VaultCacheEventCounter {
		get {return SaveLoadManager.Instance.GetInt("VaultCacheEventCounter", 0); }
		set {SaveLoadManager.Instance.SetInt("VaultCacheEventCounter", value); }
	}
	private void Start () {
		// Reads the advertising ID and then the country through Android Java calls. If a call
		// throws, the message is logged and any field not yet reached stays empty, so AndroidID
		// can be filled while AndroidCountry is not.
		try {
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");

			AndroidJavaClass helper = new AndroidJavaClass("com.google.android.gms.ads.identifier.AdvertisingIdClient");
			AndroidJavaObject obj = helper.CallStatic<AndroidJavaObject>("getAdvertisingIdInfo", currentActivity);
			AndroidID = obj.Call<string>("getId").ToString();

			Debug.Log("AndroidID: " + AndroidID);

			AndroidJavaClass helper2 = new AndroidJavaClass("com.puzzlesoccer.getcountry.GetCountryActivity");
			AndroidCountry = helper2.CallStatic<string>("GetCountry", currentActivity).ToString();

			Debug.Log("AndroidCountry: " + AndroidCountry);
		}
		catch (Exception e)
		{
			Debug.LogError(e.Message);
		}
		// Not awaited; ExternalIPAddress changes whenever the reply arrives.
		GetIPAddress();
		// A new ID is generated on every start while IsFirstLaunch is still set, so the ID only
		// settles once ApplicationStart has cleared that flag.
		if(ParametersManager.Instance.IsFirstLaunch || ParametersManager.Instance.UniqueUserID == string.Empty) {
			ParametersManager.Instance.UniqueUserID = Guid.NewGuid().ToString();
		}
	}

	// Update is called once per frame
	private void Update () {
	}

	public void ApplicationStart () {
		JsonWriter writer = prepareStandardWriter();
		
		writer.WritePropertyName("s__Name");
		writer.Write("ApplicationStart");
		writer.WritePropertyName("b_FirstLaunch");
		// Reports 1 only while the flag is still set, then clears it so later calls report 0.
		writer.Write(ParametersManager.Instance.IsFirstLaunch ? 1 : 0 );
		if (ParametersManager.Instance.IsFirstLaunch) { ParametersManager.Instance.IsFirstLaunch = false; }
		writer.WriteObjectEnd();
		sendEvent(writer.ToString());
	}

	public void Tutorial (string tutorialStepName) {
		JsonWriter writer = prepareStandardWriter();

		writer.WritePropertyName("s__Name");
		writer.Write("Tutorial");
		writer.WritePropertyName("s_TutorialStep");
		writer.Write(tutorialStepName);
		writer.WriteObjectEnd();
		sendEvent(writer.ToString());
	}

	public void ClaimReward (string rewardName) {
		JsonWriter writer = prepareStandardWriter();
		
		writer.WritePropertyName("s__Name");
		writer.Write("ClaimReward");
		writer.WritePropertyName("s_RewardName");
		writer.Write(rewardName);
		writer.WriteObjectEnd();
		sendEvent(writer.ToString());
	}

	public void MatchEnd (int matchID, string matchType, string matchState, string matchScore, int teamSkill, int hardCurrEarned, int softCurrEarned, string reward, int levelUp) {
		JsonWriter writer = prepareStandardWriter();
		
		writer.WritePropertyName("s__Name");
		writer.Write("MatchEnd");
		writer.WritePropertyName("s_MatchID");
		writer.Write(matchID);
		writer.WritePropertyName("s_MatchType");
		writer.Write(matchType);
		writer.WritePropertyName("s_MatchState");
		writer.Write(matchState);
		writer.WritePropertyName("s_MatchScore");
		writer.Write(matchScore);
		writer.WritePropertyName("i16_TeamSkill");
		writer.Write(teamSkill);
		writer.WritePropertyName("i16_SCEarned");
		writer.Write(softCurrEarned);
		writer.WritePropertyName("i16_HCEarned");
		writer.Write(hardCurrEarned);
		writer.WritePropertyName("s_Reward");
		writer.Write(reward);
		writer.WritePropertyName("i16_LevelUp");
		writer.Write(levelUp);
		writer.WritePropertyName("i16_TimeSpent");
		// Whole seconds since the match start, truncated toward zero; for example, 95.8 s gives
		// 95.
		writer.Write((int)(Time.realtimeSinceStartup - ParametersManager.Instance.CurrentMatchTimeStart));
		writer.WritePropertyName("j_PlayerUsed");
		writer.WriteArrayStart();
		// Walks pitch positions 0 to 4 and writes every player the selected formation holds at
		// each one, with its data ID and star count.
		for(int i = 0; i < 5; i++) {
			foreach(PlayerEntity pe in FormationManager.Instance.GetSelectedFormation.Players[(PitchPosition)i]) {
				writer.WriteObjectStart();
				writer.WritePropertyName("name");
				writer.Write(pe.DataID);
				writer.WritePropertyName("level");
				writer.Write(pe.CurrentStars);
				writer.WriteObjectEnd();
			}
		}
		writer.WriteArrayEnd();
		writer.WritePropertyName("j_BoostsBalance");
		writer.WriteArrayStart();
		for(int i = 0; i < 5; i++) {
			// Lists only power-ups already unlocked at the current level, each with its current
			// quantity.
			if(PowerupsManager.Instance.GetPowerUp((PowerUpType)i).unlockLevel <= XpLevelManager.Instance.Level) {
				writer.WriteObjectStart();
				writer.WritePropertyName("name");
				writer.Write(PowerUpMetricsNames[i]);
				writer.WritePropertyName("balance");
				writer.Write(PowerupsManager.Instance.GetPowerUp((PowerUpType)i).quantity);
				writer.WriteObjectEnd();
			}
		}
		writer.WriteArrayEnd();
		writer.WritePropertyName("j_Boosts");
		writer.WriteArrayStart();
		// Writes one entry per recorded action whose PowerupsUsed is set. Inside it, a boost type
		// appears only when it was used or bought at least once in that action; j runs over the
		// five types in PowerUpMetricsNames order.
		for(int i = 0; i < PowerupsManager.Instance.PowerupsActions.Count; i++) {
			if(PowerupsManager.Instance.PowerupsActions[i].PowerupsUsed) {
				writer.WriteObjectStart();
				writer.WritePropertyName("turn");
				writer.Write(PowerupsManager.Instance.PowerupsActions[i].Turn);
				writer.WritePropertyName("movesleft");
				writer.Write(PowerupsManager.Instance.PowerupsActions[i].Movesleft);
				writer.WritePropertyName("position");
				writer.Write(PowerupsManager.Instance.PowerupsActions[i].Position);
				writer.WritePropertyName("matchscore");
				writer.Write(PowerupsManager.Instance.PowerupsActions[i].Matchscore);
				writer.WritePropertyName("boosts");
				writer.WriteArrayStart();
				for(int j = 0; j < 5; j++) {
					if(PowerupsManager.Instance.PowerupsActions[i].SpecificPowerupUses[j] > 0 || PowerupsManager.Instance.PowerupsActions[i].SpecificPowerupBuys[j] > 0) {
						writer.WriteObjectStart();
						writer.WritePropertyName("name");
						writer.Write(PowerUpMetricsNames[j]);
						writer.WritePropertyName("use");
						writer.Write(PowerupsManager.Instance.PowerupsActions[i].SpecificPowerupUses[j]);
						writer.WritePropertyName("bought");
						writer.Write(PowerupsManager.Instance.PowerupsActions[i].SpecificPowerupBuys[j]);
						writer.WritePropertyName("hc");
						writer.Write(PowerupsManager.Instance.PowerupsActions[i].SpecificPowerupHCSpent[j]);
						writer.WriteObjectEnd();
					}
				}
				writer.WriteArrayEnd();
				writer.WriteObjectEnd();
			}
		}
		writer.WriteArrayEnd();
		writer.WriteObjectEnd();
		sendEvent(writer.ToString());
	}

	public void ItemBought(string ItemID, string PlayerID, int hardCurrSpent, int softCurrEarned, bool FirstItemSC, bool FirstItemHC, int PlayerLevel = 0, string ConvertSource = "") {
		// Counted before the header is built, so i16_TotalItems already includes this purchase.
		ParametersManager.Instance.IncreaseTotalItems();
		// Passing true makes the zone name the match kind when the purchase happens in the
		// gameplay scene.
		JsonWriter writer = prepareStandardWriter(true);
		
		writer.WritePropertyName("s__Name");
		writer.Write("ItemBought");
		writer.WritePropertyName("s_ItemID");
		writer.Write(ItemID.ToUpper());
		// Player ID and level are sent only for a positive level, and ConvertSource only when it
		// is non-empty; both IDs are upper-cased.
		if(PlayerLevel > 0) {
			writer.WritePropertyName("s_PlayerID");
			writer.Write(PlayerID);
			writer.WritePropertyName("i16_PlayerLevel");
			writer.Write(PlayerLevel);
		}
		if(ConvertSource != string.Empty) {
			writer.WritePropertyName("s_ConvertSource");
			writer.Write(ConvertSource.ToUpper());
		}
		writer.WritePropertyName("i16_SCSpent");
		writer.Write(softCurrEarned);
		writer.WritePropertyName("i16_HCSpent");
		writer.Write(hardCurrSpent);
		writer.WritePropertyName("b_FirstItemSC");
		writer.Write(FirstItemSC);
		writer.WritePropertyName("b_FirstItemHC");
		writer.Write(FirstItemHC);
		writer.WriteObjectEnd();
		sendEvent(writer.ToString());
	}

	public void IAP(string ProductID, string TransactionID_Token, float Price, string CurrencyCode, bool FirstIAP) {
		JsonWriter writer = prepareStandardWriter(true);

		writer.WritePropertyName("s__Name");
		writer.Write("IAP");
		writer.WritePropertyName("s_ProductID");
		writer.Write(ProductID);
		writer.WritePropertyName("s_TransactionToken");
		writer.Write(TransactionID_Token);
		writer.WritePropertyName("f_Price");
		writer.WriteFloatStringAbomination(Price);
		writer.WritePropertyName("s_CurrencyCode");
		writer.Write(CurrencyCode);
		writer.WritePropertyName("b_FirstIAP");
		writer.Write(FirstIAP);

		// Marks the purchase as following a not-enough-currency popup recorded less than 300
		// seconds earlier. For example, a popup 120 s before gives b_PopUp 1 plus the item name,
		// while one 400 s before gives 0.
		if(ParametersManager.Instance.LastNotEnoughHCItem != string.Empty && (DateTime.Now - ParametersManager.Instance.LastNotEnoughHCDate).TotalSeconds < 300d) {
			writer.WritePropertyName("b_PopUp");
			writer.Write(1);
			writer.WritePropertyName("s_PopUpItem");
			writer.Write(ParametersManager.Instance.LastNotEnoughHCItem);
		}
		else {
			writer.WritePropertyName("b_PopUp");
			writer.Write(0);
		}

		writer.WriteObjectEnd();
		sendEvent(writer.ToString());
	}

	public void ReceiptValidation(string ProductID,string TransactionID, string TransactionToken, string SecurityStatus) {
		// Flagged as a buy event, so the zone follows the same rules as ItemBought and IAP.
		JsonWriter writer = prepareStandardWriter(true);
		
		writer.WritePropertyName("s__Name");
		writer.Write("ReceiptValidation");
		writer.WritePropertyName("s_ProductID");
		writer.Write(ProductID);
		writer.WritePropertyName("s_TransactionID");
		writer.Write(TransactionID);
		writer.WritePropertyName("s_TransactionToken");
		writer.Write(TransactionToken);
		writer.WritePropertyName("s_SecurityStatus");
		writer.Write(SecurityStatus);
		writer.WriteObjectEnd();
		sendEvent(writer.ToString());
	}

	public void SocialEvent(string eventType, string FacebookID, string FriendID = "") {
		JsonWriter writer = prepareStandardWriter();
		
		writer.WritePropertyName("s__Name");
		writer.Write("SocialEvent");
		writer.WritePropertyName("s_EventType");
		writer.Write(eventType);
		writer.WritePropertyName("s_FacebookID");
		writer.Write(FacebookID);
		// The friend field is left out when no friend ID is passed.
		if(FriendID != string.Empty) {
			writer.WritePropertyName("s_FriendID");
			writer.Write(FriendID);
		}
		writer.WriteObjectEnd();
		sendEvent(writer.ToString());

	}

	/// <summary>
	/// Returns a writer holding an open object with the fields shared by every event; the caller
	/// must add its own fields and call WriteObjectEnd before sending.
	/// </summary>
	private JsonWriter prepareStandardWriter (bool buyEvent = false) {
		JsonWriter writer = new JsonWriter();
		writer.WriteObjectStart();
		writer.WritePropertyName("s__UID");
		writer.Write(ParametersManager.Instance.UniqueUserID);
		writer.WritePropertyName("s__SID");
		writer.Write(ParametersManager.Instance.SessionID.ToString());
		writer.WritePropertyName("s__Build");
		writer.Write("1.2.6");
		writer.WritePropertyName("s__DatabaseID");
		writer.Write(ParametersManager.Instance.DatabaseID);
		writer.WritePropertyName("i32__SeqNum");
		// Post-increment: the event carries the current number and the stored counter advances by
		// one, so events are numbered consecutively.
		writer.Write(ParametersManager.Instance.SeqNum++);
		writer.WritePropertyName("s__System");
		writer.Write(SystemInfo.deviceModel);
		writer.WritePropertyName("s__OSVersion");
		writer.Write(SystemInfo.operatingSystem);
		writer.WritePropertyName("s__Platform");
		writer.Write("Android");

		writer.WritePropertyName("s__Language");
		writer.Write(PlayerPrefs.GetString("Language"));
		writer.WritePropertyName("s__Country");
		writer.Write(AndroidCountry);
		writer.WritePropertyName("s__IPAddress");
		writer.Write(ExternalIPAddress);
		writer.WritePropertyName("i32__STime");
		writer.Write((int)Time.realtimeSinceStartup * 1000);
		writer.WritePropertyName("i32__STimeTot");
		// Whole seconds from earlier sessions, which OnApplicationQuit adds up, plus this
		// session's whole seconds.
		writer.Write(ParametersManager.Instance.TotalTimePlayed + (int)Time.realtimeSinceStartup);
		writer.WritePropertyName("d__LocalTime");
		// The "o" format gives a round-trip ISO 8601 timestamp including the offset.
		writer.Write(DateTime.Now.ToLocalTime().ToString("o"));
		
		// In the gameplay scene, buy events name the match kind: tournament is checked first, then
		// PVP, otherwise "Match" plus the map ID, such as Match12. Every other event reports the
		// current screen.
		if(buyEvent && Application.loadedLevelName == "GameplayScene") {
			if (SharedManager.Instance.IsCurrentGameTournament) {
				writer.WritePropertyName("s__Zone");
				writer.Write("TournamentMatch");
			} else if (SharedManager.Instance.IsCurrentGamePVP) {
				writer.WritePropertyName("s__Zone");
				writer.Write("PVPMatch");
			} else {
				writer.WritePropertyName("s__Zone");
				writer.Write("Match" + SharedManager.Instance.CurrentMapData.ID.ToString());
			}
		}
		else {
			writer.WritePropertyName("s__Zone");
			writer.Write(PopupsManager.Instance.CurrentScreen);
		}
		
		// Always written as false here; sendEvent swaps this exact text to true for resent events,
		// so the property name and value must keep this form.
		writer.WritePropertyName("b__FromCache");
		writer.Write(false);
		// -1 marks no login moment, and then only the stored online total is sent; otherwise the
		// whole seconds since that moment are added.
		if(ParametersManager.Instance.MomentOfCurrentLogin == -1f) {
			writer.WritePropertyName("i32__OnlineSTimeTot");
			writer.Write(ParametersManager.Instance.TotalTimePlayedOnline);
		} else {
			writer.WritePropertyName("i32__OnlineSTimeTot");
			writer.Write(ParametersManager.Instance.TotalTimePlayedOnline + (int)(Time.realtimeSinceStartup - ParametersManager.Instance.MomentOfCurrentLogin));
		}
		writer.WritePropertyName("s_AdID");
		writer.Write(AndroidID);
		writer.WritePropertyName("i16_UserLevel");
		writer.Write(XpLevelManager.Instance.Level);
		writer.WritePropertyName("i16_EnergyBal");
		writer.Write(EnergyManager.Instance.Energy);
		writer.WritePropertyName("i16_MaxEnergy");
		writer.Write(EnergyManager.Instance.MaximumEnergy);
		writer.WritePropertyName("i16_UserLevel");
		writer.Write(XpLevelManager.Instance.Level);
		writer.WritePropertyName("i16_PVPTickets");
		writer.Write(PvpEnergyManager.Instance.PVPEnergy);
		writer.WritePropertyName("i16_TotalFriends");
		// 0 when no user is set.
		writer.Write(FacebookUnityManager.Instance.User != null ? FacebookUnityManager.Instance.User.friendList.Count: 0);
		// -1 while the tutorial is unfinished and still before the BuyFirstCoinBooster step;
		// otherwise CurrentlyUnlockedMapIndex.
		if (TutorialManager.Instance != null &&  !TutorialManager.Instance.TutorialIsCompleted && TutorialManager.Instance.CurrentStep < (int)TutorialStep.BuyFirstCoinBooster){
			writer.WritePropertyName("i16_MainMatches");
			writer.Write(-1);
		}
		else {
			writer.WritePropertyName("i16_MainMatches");
			writer.Write(ParametersManager.Instance.CurrentlyUnlockedMapIndex);
		}
		writer.WritePropertyName("i16_CurrentWRank");
		writer.Write(ParametersManager.Instance.CurrentWRank);
		writer.WritePropertyName("i16_MaxWRank");
		writer.Write(ParametersManager.Instance.MaxWRank);
		writer.WritePropertyName("i16_CurrentFRank");
		writer.Write(ParametersManager.Instance.CurrentFRank);
		writer.WritePropertyName("i16_MaxFRank");
		writer.Write(ParametersManager.Instance.MaxFRank);
		writer.WritePropertyName("i16_PVPWins");
		writer.Write(ParametersManager.Instance.PVPWins);
		writer.WritePropertyName("i16_PVPDraws");
		writer.Write(ParametersManager.Instance.PVPDraws);
		writer.WritePropertyName("i16_PVPLoss");
		writer.Write(ParametersManager.Instance.PVPLoss);
		writer.WritePropertyName("i16_ToursWon");
		writer.Write(ParametersManager.Instance.ToursWon);
		writer.WritePropertyName("i16_TotalIAPs");
		writer.Write(ParametersManager.Instance.TotalIAPs);
		writer.WritePropertyName("i16_TotalItems");
		writer.Write(ParametersManager.Instance.TotalItems);
		writer.WritePropertyName("i16_SCEarnedTotal");
		writer.Write(ParametersManager.Instance.SoftCurrencyEarned);
		writer.WritePropertyName("i16_SCBoughtTotal");
		writer.Write(ParametersManager.Instance.SoftCurrencyBought);
		writer.WritePropertyName("i16_SCSpentTotal");
		writer.Write(ParametersManager.Instance.SoftCurrencySpent);
		writer.WritePropertyName("i16_SCBalance");
		writer.Write(ParametersManager.Instance.SoftCurrency);
		writer.WritePropertyName("i16_HCEarnedTotal");
		writer.Write(ParametersManager.Instance.HardCurrencyEarned);
		writer.WritePropertyName("i16_HCBoughtTotal");
		writer.Write(ParametersManager.Instance.HardCurrencyBought);
		writer.WritePropertyName("i16_HCSpentTotal");
		writer.Write(ParametersManager.Instance.HardCurrencySpent);
		writer.WritePropertyName("i16_HCBalance");
		writer.Write(ParametersManager.Instance.HardCurrency);
		return writer;
	}

	/// <summary>
	/// Reports the current screen and the one before it, both taken from PopupsManager.
	/// </summary>
	public void ScreenView() {
		JsonWriter writer = prepareStandardWriter();

		writer.WritePropertyName("s__Name");
		writer.Write("ScreenView");
		writer.WritePropertyName("s_ScreenName");
		writer.Write(PopupsManager.Instance.CurrentScreen);
		writer.WritePropertyName("s_LastScreen");
		writer.Write(PopupsManager.Instance.PreviousScreen);
		writer.WriteObjectEnd();
		sendEvent(writer.ToString());
	}

	//utility methods
	public string PitchPositionToMetricsName(int position) {
		// Maps pitch positions 0 to 5 to fixed names; any other value yields an empty string.
		switch(position) {
		case 0:
			return "GoalKeeper";
		case 1:
			return "Defender";
		case 2:
			return "MidFieldDefence";
		case 3:
			return "MidFieldOffence";
		case 4:
			return "Offence";
		case 5:
			return "OffenceScoring";
		default:
			return string.Empty;
		}
	} 

	public string MatchScoreToAnalyticsString() {
		string s = "Draw";
		// The score difference is capped at 3, with "+" added above 2. For example, 2-1 gives
		// Win_1, 5-1 gives Win_3+, 0-2 gives Lose_2 and equal scores give Draw.
		int diff = GameManager.Instance.CurrentPlayerScore - GameManager.Instance.CurrentOpponentScore;
		if( diff > 0 ) {
			s = "Win_" + Math.Min( diff, 3 ).ToString();
			if( diff > 2 )
				s += "+";
		} else if( diff < 0 ) {
			s = "Lose_" + Math.Min( diff * -1, 3 ).ToString();
			if( diff < -2 )
				s += "+";
		} 
		return s;
	}
	void OnApplicationQuit() {
		// Adds this session's whole seconds to the stored total that prepareStandardWriter reports
		// in i32__STimeTot.
		ParametersManager.Instance.TotalTimePlayed += (int)Time.realtimeSinceStartup;
	}

	//server communication
	private void sendEvent(string json, bool fromCache = false) {
		// Cached events were serialized with b__FromCache false, so this text swap marks the
		// resent copy without rebuilding it.
		if (fromCache) {
			json = json.Replace("\"b__FromCache\":false", "\"b__FromCache\":true");
		}
		// A null reply, or one not starting with OK, caches this exact JSON again. An OK reply
		// sends one cached event if any remain, and that send's own reply continues the chain.
		HTTPRequest request = new HTTPRequest(new Uri(string.Format("{0}", uri)), HTTPMethods.Post, (req, res) => {
			if(IsLogEnabled) {
				if(res != null) {
					LastResponse = res.DataAsText;
				}
				else {
					LastResponse = "<no response>";
				}
				if(res == null || !res.DataAsText.StartsWith("OK")) {
					cacheEvent(json);
				}
				else {
					if(VaultCacheEventCounter > 0) { 
						sendCachedEvents();
					}
				}
			}
		});
		
		request.SetHeader("Content-Type", "application/json");
		request.SetHeader("dv-token", token);
		
		// An empty string, such as one read from a missing cache slot, is sent with no body.
		if(!string.IsNullOrEmpty(json)) {
			request.RawData = Encoding.UTF8.GetBytes(json);
		}
		( request ).Send();
		MessageSent = true;
	}

	// Get IP public address
	public void GetIPAddress() {
		// Stores the reply body as the IP address; a null reply leaves the previous value in
		// place.
		HTTPRequest request = new HTTPRequest(new Uri("https://api.ipify.org"), HTTPMethods.Get, (req, res) => {
			if (res != null) {
				ExternalIPAddress = res.DataAsText;
			}
		});
		request.Send();
	}

	//save management
	private void cacheEvent (string json) {
		// The counter is raised first, so slots run from VaultCacheEvent1 to VaultCacheEvent100;
		// once 100 are held, further failed events are dropped.
		if(VaultCacheEventCounter < 100) {
			VaultCacheEventCounter++;
			SaveLoadManager.Instance.SetString("VaultCacheEvent" + VaultCacheEventCounter, json);
		}
	}

	private void sendCachedEvents() {
		// Takes the newest slot first. For example, with the counter at 3 it reads
		// VaultCacheEvent3 and lowers the counter to 2 before sending, so a failed resend is
		// cached back into slot 3.
		string json = SaveLoadManager.Instance.GetString("VaultCacheEvent" + VaultCacheEventCounter, string.Empty);
		VaultCacheEventCounter--;
		sendEvent(json, true);
	}
}
