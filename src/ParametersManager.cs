/*
 * Holds the player's persistent progress for the game: currency balances and their spent, bought
 * and earned totals, match and PvP counters, best match scores, head-to-head records, roadblock
 * state, and many tuning values kept as public fields. Every value is stored through
 * SaveLoadManager.Instance. Some properties keep a cached backing field that LoadParameters fills
 * at startup and each setter writes back. Others read and write storage on every access. The
 * single instance is reached through the static Instance property. Hard and soft currency changes
 * raise static events for listeners, and some changes are also reported through SwrveManager and
 * NetworkManagerUnity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Turns a CurrencyType into fixed display strings for analytics and tracking calls; any value not
/// matched returns "ERROR" instead of throwing.
/// </summary>
public static class CurrencyTypeExtension
{
    /// <summary>
    /// Analytics label for the currency. For example, CurrencyType.hard gives "Hard currency".
    /// </summary>
    public static string GetAnalyticsName(this CurrencyType currencyType)
    {
        switch (currencyType)
        {
            case CurrencyType.hard:
                return "Hard currency";

            case CurrencyType.soft:
                return "Soft currency";

            case CurrencyType.realMoney:
                return "Real money";

            default:
                return "ERROR";
        }
    }

    /// <summary>
    /// Same mapping but with the in-game names used by GetAppsFlyerName, so hard gives "Gems" and
    /// soft gives "Coins"; realMoney shares its label with GetAnalyticsName.
    /// </summary>
    public static string GetAppsFlyerName(this CurrencyType currencyType)
    {
        switch (currencyType)
        {
            case CurrencyType.hard:
                return "Gems";

            case CurrencyType.soft:
                return "Coins";

            case CurrencyType.realMoney:
                return "Real money";

            default:
                return "ERROR";
        }
    }
}

/// <summary>
/// In-memory form of the three roadblock keys that CreateRoadblock, RemoveRoadblock and
/// LoadRoadblock keep in step. A fresh instance (inactive, StadiumID -1) is the "no roadblock"
/// state.
/// </summary>
public class Roadblock
{
    public bool Active = false;
    /// <summary>
    /// -1 matches the default LoadRoadblock reads and the value RemoveRoadblock writes when
    /// clearing.
    /// </summary>
    public int StadiumID = -1;
    public RoadblockType Type;
}

/// <summary>
/// Call Init, or LoadParameters, only after SaveLoadManager.Instance exists, since every load and
/// save goes through it. Until then the cached fields hold their defaults.
/// </summary>
public class ParametersManager : MonoBehaviour
{
    // hard currency

    public static event Action HardCurrencyOnChange;
    /// <summary>
    /// Cached balance; it is only persisted through the HardCurrency setter, so write the property
    /// rather than this field.
    /// </summary>
    private int _hardCurrency;

    private int _hardCurrencySpent;
    private int _hardCurrencyBought;
    private int _hardCurrencyEarned;

    /// <summary>
    /// Set by each AddHardCurrency call and reset to true by DecreaseHardCurrency. It stays as last
    /// set, so a direct HardCurrency assignment after AddHardCurrency(..., false) also skips the
    /// event.
    /// </summary>
    private bool _doOnHardCurrencyChangeAction = true;

    // soft currency

    public static event Action SoftCurrencyOnChange;
    private int _softCurrency;

    private int _softCurrencySpent;
    private int _softCurrencyBought;
    private int _softCurrencyEarned;

    private bool _doOnSoftCurrencyChangeAction = true;

    // total items

    private int _totalIAPs;
    private int _totalItems;
    private int _totalItemsSC;
    private int _totalItemsHC;

    // PvP

    private int _PVPWins;
    private int _PVPLoss;
    private int _PVPDraws;

    private int _toursWon;

    // match scores

    private Dictionary<int, int> _MatchScores = new Dictionary<int, int>();

    // head to head records
    public Dictionary<string, HeadToHeadEntity> HeadToHeadRecords = new Dictionary<string, HeadToHeadEntity>();

    // others

    private int _totalGatchaPlayersAcquired;

    private int _scoutingBronzeCurrency;
    private int _scoutingSilverCurrency;
    private int _scoutingGoldCurrency;

    public static int ConnectToFBPopupPromptCounter;

    // INSTANCE

    private static ParametersManager _instance = null;

    public System.Guid SessionID;
    /// <summary>
    /// -1 means no login moment is recorded; UpdateTimePlayedOnline adds time only when this holds
    /// a real Time.realtimeSinceStartup value, and then resets it to -1.
    /// </summary>
    public float MomentOfCurrentLogin = -1.0f;

    // external modules Kill Switches
    public float CurrentMatchTimeStart;
    public int InterstitialInitialMatch;
    
    public string DatabaseID = "Database Not Loaded";
    public bool FlurryKillSwitch;
    public int ChartboostFlurryPercentage = 50;
    public int InterstitialSubsequentMatches = 1;
    public bool ChartboostKillSwitch;
    public bool SWRVEKillSwitch;
    public int DisplayAdPaymentMercyDays = 30;
    public int FreeGemsWatchAdGemReward = 1;
    public bool TutorialDisabledCheat = false;
    public int GemsRewardForFacebookLogin = 5;
    public bool BuyYAShownThisLaunch = false;

    public bool DailyLoginBonusCheckedAlready;

    /// <summary>
    /// 14400 seconds is 4 * 60 * 60.
    /// </summary>
    public float TimeToWatchAnotherAd = 14400.0f; // 4 hours
    public int MaxAdsWatchedIn4Hours = 3;

    /// <summary>
    /// Replaced wholesale by CreateRoadblock, RemoveRoadblock and LoadRoadblock rather than edited
    /// in place.
    /// </summary>
    public Roadblock CurrentRoadblock = new Roadblock();

    public static ParametersManager Instance
    {
        get
        {
            return _instance;
        }
    }

    /// <summary>
    /// The first instance to wake becomes the singleton. Later instances return early and are not
    /// destroyed, so they stay in the scene but are not reachable through Instance.
    /// </summary>
    void Awake()
    {
        if (_instance != null)
            return;

        _instance = this;
    }

    // INIT FUNCTIONS

    public void Init()
    {
        LoadParameters();
    }

    /// <summary>
    /// Raises the balance and, for bought or earned operations only, the matching lifetime total;
    /// any other operation type changes the balance alone. The flag is set before the balance
    /// changes so the setter knows whether to raise HardCurrencyOnChange. Example:
    /// AddHardCurrency(5, earned) on 10 gems makes the balance 15 and HardCurrencyEarned grow by 5.
    /// </summary>
    public void AddHardCurrency(int value, CurrencyOperationType operationType, bool doOnChangeAction = true)
    {
        _doOnHardCurrencyChangeAction = doOnChangeAction;
        HardCurrency += value;
        
        if (operationType == CurrencyOperationType.bought)
            HardCurrencyBought += value;
        else if (operationType == CurrencyOperationType.earned)
            HardCurrencyEarned += value;

        // Reported and played on every call, even when doOnChangeAction is false.
        SwrveManager.Instance.ReportCurrencyGiven(CurrencyType.hard, value);
        AudioManager.Instance.PlaySFX(SoundEffects.MenusHardCurrencyGained);
    }

    /// <summary>
    /// Nothing here compares value with the balance, so callers must check affordability first or
    /// the balance goes below zero. Listeners are always notified, because the flag is forced to
    /// true.
    /// </summary>
    public void DecreaseHardCurrency(int value)
    {
        _doOnHardCurrencyChangeAction = true;
        HardCurrency -= value;
        HardCurrencySpent += value;
        AudioManager.Instance.PlaySFX(SoundEffects.MenusHardCurrencySpent);
    }

    /// <summary>
    /// Five prices indexed by position; callers pick the entry by index.
    /// </summary>
    public int[] ScoutingPassPrices = new int[5] { 1000, 25, 35, 125, 175 };

    /// <summary>
    /// Each assignment saves first and then raises the event. Listeners that read storage therefore
    /// already see the new value.
    /// </summary>
    public int HardCurrency
    {
        get
        {
            return _hardCurrency;
        }
        set
        {
            _hardCurrency = value;
            SaveHardCurrency();

            if (HardCurrencyOnChange != null && _doOnHardCurrencyChangeAction)
                HardCurrencyOnChange();
        }
    }

    /// <summary>
    /// Lifetime totals change only through the Add and Decrease methods, since the setters are
    /// private. Each change is written to its own key immediately.
    /// </summary>
    public int HardCurrencySpent
    {
        get
        {
            return _hardCurrencySpent;
        }
        private set
        {
            _hardCurrencySpent = value;
            _SaveIntValue("HardCurrencySpent", _hardCurrencySpent);
        }
    }

    public int HardCurrencyBought
    {
        get
        {
            return _hardCurrencyBought;
        }
        private set
        {
            _hardCurrencyBought = value;
            _SaveIntValue("HardCurrencyBought", _hardCurrencyBought);
        }
    }

    public int HardCurrencyEarned
    {
        get
        {
            return _hardCurrencyEarned;
        }
        private set
        {
            _hardCurrencyEarned = value;
            _SaveIntValue("HardCurrencyEarned", _hardCurrencyEarned);
        }
    }

    public float MaxTimeToRefillEnergy = 60;
    /// <summary>
    /// 28800 seconds is 8 * 60 * 60.
    /// </summary>
    public float MaxTimeToRefillPVPEnergy = 28800; // 8hours

    public int DefaultMaxEnergy = 20;
    public int IncreasedMaxEnergy = 45;
    
    public int DefaultMaxPVPEnergy = 3;
    public int IncreasedMaxPVPEnergy = 5;

    /// <summary>
    /// Mirrors AddHardCurrency, but plays no sound on gain; the Swrve report still happens on every
    /// call.
    /// </summary>
    public void AddSoftCurrency(int value, CurrencyOperationType operationType, bool doOnChangeAction = true)
    {
        _doOnSoftCurrencyChangeAction = doOnChangeAction;
        SoftCurrency += value;

        if (operationType == CurrencyOperationType.bought)
            SoftCurrencyBought += value;
        else if (operationType == CurrencyOperationType.earned)
            SoftCurrencyEarned += value;

        SwrveManager.Instance.ReportCurrencyGiven(CurrencyType.soft, value);
    }

    /// <summary>
    /// No balance check here either; the event flag is forced to true so spending always notifies
    /// SoftCurrencyOnChange listeners.
    /// </summary>
    public void DecreaseSoftCurrency(int value)
    {
        _doOnSoftCurrencyChangeAction = true;
        SoftCurrency -= value;
        SoftCurrencySpent += value;
        AudioManager.Instance.PlaySFX(SoundEffects.MenusSoftCurrencySpent);
    }

    /// <summary>
    /// Saves and then notifies in the same order as HardCurrency, with its own flag.
    /// </summary>
    public int SoftCurrency
    {
        get
        {
            return _softCurrency;
        }
        set
        {
            _softCurrency = value;
            SaveSoftCurrency();

            if (SoftCurrencyOnChange != null && _doOnSoftCurrencyChangeAction)
                SoftCurrencyOnChange();
        }
    }

    public int SoftCurrencySpent
    {
        get
        {
            return _softCurrencySpent;
        }
        private set
        {
            _softCurrencySpent = value;
            _SaveIntValue("SoftCurrencySpent", _softCurrencySpent);
        }
    }

    public int SoftCurrencyBought
    {
        get
        {
            return _softCurrencyBought;
        }
        private set
        {
            _softCurrencyBought = value;
            _SaveIntValue("SoftCurrencyBought", _softCurrencyBought);
        }
    }

    public int SoftCurrencyEarned
    {
        get
        {
            return _softCurrencyEarned;
        }
        private set
        {
            _softCurrencyEarned = value;
            _SaveIntValue("SoftCurrencyEarned", _softCurrencyEarned);
        }
    }

    /// <summary>
    /// These counters only move up by one through their Increase methods. Each private setter
    /// persists the new count at once under a key that LoadParameters reads back.
    /// </summary>
    public void IncreaseTotalIAPs()
    {
        TotalIAPs++;
    }

    public int TotalIAPs
    {
        get
        {
            return _totalIAPs;
        }
        private set
        {
            _totalIAPs = value;
            _SaveIntValue("TotalIAPs", _totalIAPs);
        }
    }

    public void IncreaseTotalItems()
    {
        TotalItems++;
    }

    public int TotalItems
    {
        get
        {
            return _totalItems;
        }
        private set
        {
            _totalItems = value;
            _SaveIntValue("TotalItems", _totalItems);
        }
    }

    public void IncreaseTotalItemsSC()
    {
        TotalItemsSC++;
    }

    public int TotalItemsSC
    {
        get
        {
            return _totalItemsSC;
        }
        private set
        {
            _totalItemsSC = value;
            _SaveIntValue("TotalItemsSC", _totalItemsSC);
        }
    }

    public void IncreaseTotalItemsHC()
    {
        TotalItemsHC++;
    }

    public int TotalItemsHC
    {
        get
        {
            return _totalItemsHC;
        }
        private set
        {
            _totalItemsHC = value;
            _SaveIntValue("TotalItemsHC", _totalItemsHC);
        }
    }

    public void IncreasePVPWins()
    {
        PVPWins++;
    }

    public int PVPWins
    {
        get
        {
            return _PVPWins;
        }
        private set
        {
            _PVPWins = value;
            _SaveIntValue("PVPWins", _PVPWins);
        }
    }

    public void IncreasePVPLoss()
    {
        PVPLoss++;
    }

    public int PVPLoss
    {
        get
        {
            return _PVPLoss;
        }
        private set
        {
            _PVPLoss = value;
            _SaveIntValue("PVPLoss", _PVPLoss);
        }
    }

    public void IncreasePVPDraws()
    {
        PVPDraws++;
    }

    public int PVPDraws
    {
        get
        {
            return _PVPDraws;
        }
        private set
        {
            _PVPDraws = value;
            _SaveIntValue("PVPDraws", _PVPDraws);
        }
    }

    public void IncreaseToursWon()
    {
        ToursWon++;
    }

    public int ToursWon
    {
        get
        {
            return _toursWon;
        }
        private set
        {
            _toursWon = value;
            _SaveIntValue("ToursWon", _toursWon);
        }
    }

    /// <summary>
    /// The storage key is spelled "TotalGatchPlayersAcquired", unlike the property name.
    /// LoadParameters uses the same spelling, so both must stay identical or the count resets to 0.
    /// </summary>
    public int TotalGatchaPlayersAcquired
    {
        get
        {
            return _totalGatchaPlayersAcquired;
        }
        private set
        {
            _totalGatchaPlayersAcquired = value;
            _SaveIntValue("TotalGatchPlayersAcquired", _totalGatchaPlayersAcquired);
        }
    }

    public void IncreaseTotalGatchaPlayersAcquired()
    {
        TotalGatchaPlayersAcquired++;
    }

    /// <summary>
    /// Scouting balances have public setters that save on every change but raise no event, and
    /// neither Add nor Decrease checks the sign or the remaining balance.
    /// </summary>
    public void AddScoutingBronzeCurrency(int value)
    {
        ScoutingBronzeCurrency += value;
    }

    public void DecreaseScoutingBronzeCurrency(int value)
    {
        ScoutingBronzeCurrency -= value;
    }

    public int ScoutingBronzeCurrency
    {
        get
        {
            return _scoutingBronzeCurrency;
        }
        set
        {
            _scoutingBronzeCurrency = value;
            SaveScoutingBronzeCurrency();
        }
    }

    public void AddScoutingSilverCurrency(int value)
    {
        ScoutingSilverCurrency += value;
    }

    public void DecreaseScoutingSilverCurrency(int value)
    {
        ScoutingSilverCurrency -= value;
    }

    public int ScoutingSilverCurrency
    {
        get
        {
            return _scoutingSilverCurrency;
        }
        set
        {
            _scoutingSilverCurrency = value;
            SaveScoutingSilverCurrency();
        }
    }

    public void AddScoutingGoldCurrency(int value)
    {
        ScoutingGoldCurrency += value;
    }

    public void DecreaseScoutingGoldCurrency(int value)
    {
        ScoutingGoldCurrency -= value;
    }

    public int ScoutingGoldCurrency
    {
        get
        {
            return _scoutingGoldCurrency;
        }
        set
        {
            _scoutingGoldCurrency = value;
            SaveScoutingGoldCurrency();
        }
    }

    /// <summary>
    /// Loaded by LoadParameters and written back by the MatchesPlayed and MatchesPlayedSinceLastAd
    /// setters.
    /// </summary>
    private int _matchesPlayed;
    private int _matchesPlayedSinceLastAd;

    /// <summary>
    /// Keeps the best score per match: the first score for a match is stored as is, and later ones
    /// replace it only when strictly higher. Example: stored 3, then 2 keeps 3, then 5 stores 5.
    /// </summary>
    public void UpdateMatchScores(int matchID, int score)
    {
        if (_MatchScores != null && _MatchScores.ContainsKey(matchID))
        {
            if (_MatchScores[matchID] < score)
            {
                _MatchScores[matchID] = score;
            }
        }
        else
        {
          _MatchScores.Add(matchID, score);
        }

        // Runs even when the stored score did not change, so every call rewrites storage and sends
        // the whole dictionary to the network.
        _SaveMatchScores();
    }

    /// <summary>
    /// Returns 0 for a match with no recorded score, which callers cannot tell apart from a stored
    /// score of 0.
    /// </summary>
    public int GetMatchScores(int matchID)
    {
        if (_MatchScores.ContainsKey(matchID))
        {
            return _MatchScores[matchID];
        }

        return 0;
    }

    /// <summary>
    /// Rebuilds the dictionary from the JSON array saved by _SaveMatchScores. The clear comes first
    /// so a reload never mixes old and new entries.
    /// </summary>
    public void _LoadMatchScoresFromSave()
    {
        _MatchScores.Clear();

        string jsonString = SaveLoadManager.Instance.GetString(save_MatchScores, string.Empty);

        // A player with no saved scores takes this path too, so the log line also appears on a
        // first run; the dictionary is left empty.
        if (string.IsNullOrEmpty(jsonString))
        {
            Debug.LogError("MatchScores string is empty");
            return;
        }

        ArrayList MatchScoresRaw = MiniJSON.JsonDecode(jsonString) as ArrayList;

        for (var i = 0; i < MatchScoresRaw.Count; i++)
        {
            MatchScoreEntity _MatchScoresEntity = MatchScoreEntity.CreateFromJSON(MatchScoresRaw[i] as Hashtable);
            // Dictionary.Add throws if the saved array holds the same MatchID twice.
            _MatchScores.Add(_MatchScoresEntity.MatchID, _MatchScoresEntity.Score);
        }
        
    }

    /// <summary>
    /// Serializes every entry as a JSON array of the objects that MatchScoreEntity.CreateFromJSON
    /// reads back.
    /// </summary>
    private void _SaveMatchScores()
    {
        ArrayList serializableMatchScores = new ArrayList();

        foreach (var item in _MatchScores)
        {
            var temp = new MatchScoreEntity();
            temp.MatchID = item.Key;
            temp.Score = item.Value;
            // Each entity's JSON is decoded back into a Hashtable so that the outer JsonEncode
            // nests objects rather than quoted strings.
            var jsonItem = MatchScoreEntity.CreateJSONFromEntity(temp);
            var item2 = MiniJSON.JsonDecode(jsonItem) as Hashtable;
            serializableMatchScores.Add(item2);
            
            Debug.LogWarning("Match " + temp.MatchID + " score " +  temp.Score + "  saved");
        }

        var final = MiniJSON.JsonEncode(serializableMatchScores);

        SaveLoadManager.Instance.SetString(save_MatchScores, final);

        NetworkManagerUnity.Instance.UpdateMatchScores(_MatchScores);
    }

    /// <summary>
    /// Reloads head-to-head records keyed by OpponentId; missing or empty storage simply leaves the
    /// dictionary empty.
    /// </summary>
    public void _LoadHeadToHeadRecords()
    {
        HeadToHeadRecords.Clear();

        string jsonString = SaveLoadManager.Instance.GetString(save_headToHeadRecords, string.Empty);

        if (string.IsNullOrEmpty(jsonString))
            return;

        ArrayList records = MiniJSON.JsonDecode(jsonString) as ArrayList;

        for (var i = 0; i < records.Count; i++)
        {
            HeadToHeadEntity headToHead = HeadToHeadEntity.CreateFromJSON(records[i] as Hashtable);
            // Throws on a duplicated OpponentId in the saved data, as Dictionary.Add does.
            HeadToHeadRecords.Add(headToHead.OpponentId, headToHead);
        }
    }

    /// <summary>
    /// Unlike match scores, this is not called on its own by any change here; callers must call it
    /// after editing HeadToHeadRecords, or the edits stay in memory only.
    /// </summary>
    public void SaveHeadToHeadRecords()
    {
        ArrayList records = new ArrayList();

        foreach (var item in HeadToHeadRecords)
        {
            var temp = new HeadToHeadEntity();
            // Only the dictionary key and these three counts are written, so any other state on
            // the stored entity is not persisted.
            temp.OpponentId = item.Key;
            temp.Wins = item.Value.Wins;
            temp.Losses = item.Value.Losses;
            temp.Draws = item.Value.Draws;

            var jsonItem = HeadToHeadEntity.CreateJSONFromEntity(temp);
            var item2 = MiniJSON.JsonDecode(jsonItem) as Hashtable;
            records.Add(item2);
        }

        var final = MiniJSON.JsonEncode(records);

        SaveLoadManager.Instance.SetString(save_headToHeadRecords, final);
    }

    /// <summary>
    /// Currency balances are loaded through their property setters, which write the value straight
    /// back and may raise the change events if listeners are already subscribed. Counters are
    /// assigned to backing fields directly, so loading them neither re-saves nor notifies.
    /// </summary>
    public void LoadParameters()
    {
        _LoadHardCurrencyFromSave();
        _LoadSoftCurrencyFromSave();
        _LoadScoutingBronzeCurrencyFromSave();
        _LoadScoutingSilverCurrencyFromSave();
        _LoadScoutingGoldCurrencyFromSave();

        _hardCurrencySpent = _LoadIntValue("HardCurrencySpent"); // default 0
        _hardCurrencyBought = _LoadIntValue("HardCurrencyBought"); // default 0
        _hardCurrencyEarned = _LoadIntValue("HardCurrencyEarned"); // default 0

        _softCurrencySpent = _LoadIntValue("SoftCurrencySpent"); // default 0
        _softCurrencyBought = _LoadIntValue("SoftCurrencyBought"); // default 0
        _softCurrencyEarned = _LoadIntValue("SoftCurrencyEarned"); // default 0

        // SeqNum starts at 1 rather than 0 when nothing is saved.
        _seqNum = _LoadIntValue("SeqNum", 1);

        _matchesPlayed = _LoadIntValue("MatchesPlayed");
        _matchesPlayedSinceLastAd = _LoadIntValue("MatchesPlayedSinceLastAd");

        _PVPWins = _LoadIntValue("PVPWins");
        _PVPDraws = _LoadIntValue("PVPDraws");
        _PVPLoss = _LoadIntValue("PVPLoss");

        _toursWon = _LoadIntValue("ToursWon");

        _totalIAPs = _LoadIntValue("TotalIAPs");
        _totalItems = _LoadIntValue("TotalItems");
        _totalItemsHC = _LoadIntValue("TotalItemsHC");
        _totalItemsSC = _LoadIntValue("TotalItemsSC");

        _totalGatchaPlayersAcquired = _LoadIntValue("TotalGatchPlayersAcquired");

        // Match scores, head-to-head records and the roadblock are read last; each clears or
        // replaces its in-memory state first.
        _LoadMatchScoresFromSave();
        _LoadHeadToHeadRecords();

        LoadRoadblock();
    }

    private void _SaveIntValue(string prefix, int value)
    {
        SaveLoadManager.Instance.SetInt(prefix, value);
    }

    /// <summary>
    /// Missing keys return defaultValue, so a first run yields 0 for every counter loaded without
    /// an explicit default.
    /// </summary>
    private int _LoadIntValue(string prefix, int defaultValue = 0)
    {
        return SaveLoadManager.Instance.GetInt(prefix, defaultValue);
    }

    private void _LoadHardCurrencyFromSave()
    {
        // A player with no saved balance starts with 10 hard currency, and that starting value is
        // saved right away through the setter.
        HardCurrency = SaveLoadManager.Instance.GetInt("HardCurrency", 10);
    }

      public void SaveHardCurrency()
    {
        SaveLoadManager.Instance.SetInt("HardCurrency", HardCurrency);
    }
    

    private void _LoadSoftCurrencyFromSave()
    {
        SoftCurrency = SaveLoadManager.Instance.GetInt("SoftCurrency", 0);
    }

    public void SaveSoftCurrency()
    {
        SaveLoadManager.Instance.SetInt("SoftCurrency", SoftCurrency);
    }

    private void _LoadScoutingBronzeCurrencyFromSave()
    {
        ScoutingBronzeCurrency = SaveLoadManager.Instance.GetInt("ScoutingBronzeCurrency", 0);
    }

    public void SaveScoutingBronzeCurrency()
    {
        SaveLoadManager.Instance.SetInt("ScoutingBronzeCurrency", ScoutingBronzeCurrency);
    }

    private void _LoadScoutingSilverCurrencyFromSave()
    {
        ScoutingSilverCurrency = SaveLoadManager.Instance.GetInt("ScoutingSilverCurrency", 0);
    }

    public void SaveScoutingSilverCurrency()
    {
        SaveLoadManager.Instance.SetInt("ScoutingSilverCurrency", ScoutingSilverCurrency);
    }

    private void _LoadScoutingGoldCurrencyFromSave()
    {
        ScoutingGoldCurrency = SaveLoadManager.Instance.GetInt("ScoutingGoldCurrency", 0);
    }

    public void SaveScoutingGoldCurrency()
    {
        SaveLoadManager.Instance.SetInt("ScoutingGoldCurrency", ScoutingGoldCurrency);
    }

    /* YOUTH ACADEMY */

    public bool YouthAcademyActivated
    {
        // These properties keep no cache: every get and set goes straight to storage, so their
        // defaults apply until a value is first written.
        set { SaveLoadManager.Instance.SetBool("YouthAcademyActive", value); }
        get { return SaveLoadManager.Instance.GetBool("YouthAcademyActive", false); }
    } 

    public int CurrentYouthAcademyDay
    {
        set { SaveLoadManager.Instance.SetInt("YouthAcademyDay", value); }
        get { return SaveLoadManager.Instance.GetInt("YouthAcademyDay", 0); }
    }

    public int LastDayClaimedYouthAcademy
    {
        set { SaveLoadManager.Instance.SetInt("YouthAcademyClaimedDay", value); }
        get { return SaveLoadManager.Instance.GetInt("YouthAcademyClaimedDay", -1); }
    }

    /// <summary>
    /// Stored with DateTime.ToString and read with DateTime.Parse, both in the current culture, so
    /// the text must parse under the same culture it was written in. The default is the read time,
    /// so a never-set date counts as due now.
    /// </summary>
    public DateTime YouthAcademyNextRewardDate
    {
        set { SaveLoadManager.Instance.SetString("YouthAcademyNextRewardDate", value.ToString()); }
        get { return DateTime.Parse(SaveLoadManager.Instance.GetString("YouthAcademyNextRewardDate", DateTime.Now.ToString())); }
    }

    public DateTime NextTournamentInDate
    {
        set { SaveLoadManager.Instance.SetString("NextTournamentIn", value.ToString()); }
        // When unset, each read returns 14 days after the moment of reading, so the unsaved
        // default keeps moving forward.
        get { return DateTime.Parse(SaveLoadManager.Instance.GetString("NextTournamentIn", (System.DateTime.Now + TimeSpan.FromDays(14)).ToString())); }
    }

    public DateTime LastTimePlayedInTournament
    {
        set { SaveLoadManager.Instance.SetString("LastTimePlayedInTournament", value.ToString()); }
        // DateTime.MinValue means never played; it is turned into text and parsed back like a
        // saved value.
        get { return DateTime.Parse(SaveLoadManager.Instance.GetString("LastTimePlayedInTournament", DateTime.MinValue.ToString())); }
    }

    /// <summary>
    /// Tournament levels come in groups of five, and index i is the first level of each group. The
    /// loop keeps the start date of the last group, in index order, whose first level started
    /// before now. Example: with groups at 0, 5 and 10 where only 0 and 5 have started, the result
    /// is level 5's start; with none started it stays level 0's start.
    /// </summary>
    public DateTime CurrentTournamentStart {
        get
        {
            DateTime currentTournamentStart = MapsData.GetTournamentLevel(0).StartDate;
            for (int i = 0; i < MapsData.GetTournamentLevels().Count; i += 5)
            {
                if (MapsData.GetTournamentLevel(i).StartDate < DateTime.Now)
                    currentTournamentStart = MapsData.GetTournamentLevel(i).StartDate;
            }
            return currentTournamentStart;
        }
    }

    public DateTime CurrentTournamentFinish {
        get
        {
            // The finish date comes from the fifth level of the current group, index + 4, so each
            // group needs all five levels present.
            DateTime currentTournamentFinish = MapsData.GetTournamentLevel(CurrentTournamentIndex + 4).FinishDate;
            return currentTournamentFinish;
        }
    }

    /// <summary>
    /// Same scan as CurrentTournamentStart, but it returns the group's first index (0, 5, 10, ...)
    /// and falls back to 0 when no group has started.
    /// </summary>
    public int CurrentTournamentIndex {
        get
        {
            int currentTournamentStart = 0;
            for (int i = 0; i < MapsData.GetTournamentLevels().Count; i += 5)
            {
                if (MapsData.GetTournamentLevel(i).StartDate < DateTime.Now)
                    currentTournamentStart = i;
            }
            return currentTournamentStart;
        }
    }

    public DateTime WatchAdNextRewardDate
    {
        set { SaveLoadManager.Instance.SetString("WatchAdNextRewardDate", value.ToString()); }
        // Unset means the ad reward is available from now on.
        get { return DateTime.Parse(SaveLoadManager.Instance.GetString("WatchAdNextRewardDate", DateTime.Now.ToString())); }
    }

    /// <summary>
    /// This count and WatchAdNextRewardDate are only stored here; the window reset happens in code
    /// that calls them, with MaxAdsWatchedIn4Hours and TimeToWatchAnotherAd as the limits.
    /// </summary>
    public int AdsWatchedLast4Hours
    {
        set { SaveLoadManager.Instance.SetInt("AdsWatchedLast4Hours", value); }
        get { return SaveLoadManager.Instance.GetInt("AdsWatchedLast4Hours", 0); }
    }

    public DateTime LastNotEnoughHCDate
    {
        set { SaveLoadManager.Instance.SetString("LastNotEnoughHCDate", value.ToString()); }
        get { return DateTime.Parse(SaveLoadManager.Instance.GetString("LastNotEnoughHCDate", DateTime.Now.ToString())); }
    }

    public string LastNotEnoughHCItem
    {
        set { SaveLoadManager.Instance.SetString("LastNotEnoughHCItem", value.ToString()); }
        get { return SaveLoadManager.Instance.GetString("LastNotEnoughHCItem", string.Empty); }
    }

    /// <summary>
    /// DateTime.MinValue stands for no purchase on record.
    /// </summary>
    public DateTime LastIAPDate
    {
        set { SaveLoadManager.Instance.SetString("LastIAPDate", value.ToString()); }
        get { return DateTime.Parse(SaveLoadManager.Instance.GetString("LastIAPDate", DateTime.MinValue.ToString())); }
    }

    public int CurrentlyUnlockedMapIndex
    {
        set { SaveLoadManager.Instance.SetInt("CurrentlyUnlockedMapIndex", value); }
        get { return SaveLoadManager.Instance.GetInt("CurrentlyUnlockedMapIndex", -1); }
    }

    private int _lastUnlockedStadiumIndex = -1;
    /// <summary>
    /// -1 means not yet resolved. The first read copies CurrentlyUnlockedMapIndex, and if that is
    /// still -1 the copy repeats on later reads. The setter stores any value; the cap applies only
    /// on read.
    /// </summary>
    public int LastUnlockedStadiumIndex
    {
        set { _lastUnlockedStadiumIndex = value; }
        get
        {
            if (_lastUnlockedStadiumIndex == -1)
                _lastUnlockedStadiumIndex = CurrentlyUnlockedMapIndex;
            // The cap is the count itself, not count - 1: with 80 stadiums, a stored 95 reads as
            // 80.
            if (_lastUnlockedStadiumIndex > _StadiumsCount)
                _lastUnlockedStadiumIndex = _StadiumsCount;
            return _lastUnlockedStadiumIndex;
        }
    }

    private int _StadiumsCount = 80;
    public int StadiumsCount
    {
        set { _StadiumsCount = value; }
        get { return _StadiumsCount; }
    }

    private int _seqNum = 1;
    /// <summary>
    /// Loaded once by LoadParameters with default 1; later changes must go through this setter to
    /// be saved.
    /// </summary>
    public int SeqNum
    {
        set
        {
            _seqNum = value;
            _SaveIntValue("SeqNum", _seqNum);
        }
        get { return _seqNum; }
    }

    public int MatchesPlayed
    {
        set
        {
            _matchesPlayed = value;
            _SaveIntValue("MatchesPlayed", _matchesPlayed);
        }
        get { return _matchesPlayed; }
    }

    public int MatchesPlayedSinceLastAd
    {
        set
        {
            _matchesPlayedSinceLastAd = value;
            _SaveIntValue("MatchesPlayedSinceLastAd", _matchesPlayedSinceLastAd);
        }
        get { return _matchesPlayedSinceLastAd; }
    }

    public int TotalTimePlayed
    {
        set { SaveLoadManager.Instance.SetInt("TotalTimePlayed", value); }
        get { return SaveLoadManager.Instance.GetInt("TotalTimePlayed", 0); }
    }

    /// <summary>
    /// Adds the whole seconds since MomentOfCurrentLogin, truncated by the int cast. Example: a
    /// login at 100.0 and a call at 460.7 add 360.
    /// </summary>
    public void UpdateTimePlayedOnline()
    {
        if (NetworkManagerUnity.Instance.IsInitiated && MomentOfCurrentLogin != -1.0f)
        {
            TotalTimePlayedOnline += (int)(Time.realtimeSinceStartup - MomentOfCurrentLogin);
        }

        // Reset even when nothing was added, so a second call before a new login adds nothing.
        MomentOfCurrentLogin = -1.0f;
    }

    public int TotalTimePlayedOnline
    {
        set {
            SaveLoadManager.Instance.SetInt("TotalTimePlayedOnline", value);
        }
        get {
            return SaveLoadManager.Instance.GetInt("TotalTimePlayedOnline", 0);
        }
    }

  /// <summary>
  /// 86400 seconds is 24 * 60 * 60.
  /// </summary>
  public float YA_TimeToSpawnNewPlayer_Seconds = 86400f;//86400f = 24 hours
    public int InitialSquadCapacity = 20;
    public int SquadExpansionPrice = 20;
    public int MaximumSquadCapacity = 100;
    public int SlotsPerExpansion = 5;
    public int FreeSlotsWithYouthAcademy = 5;
    public int[] TeamConfigSlotPrice = new int[] {20, 20, 30, 40, 50, 50 };
    public int[] EnergyPrices = new int[] {9, 50, 9, 50};

    public int SquadCapacity
    {
        get
        {
            // The default comes from the singleton's InitialSquadCapacity, not this object's
            // field, so it is 20 unless that value is changed before the first save.
            return SaveLoadManager.Instance.GetInt("SquadCapacity", Instance.InitialSquadCapacity);
        }
        set
        {
            SaveLoadManager.Instance.SetInt("SquadCapacity", value);
        }
    }

    /// <summary>
    /// An empty string means no ID has been stored yet.
    /// </summary>
    public string UniqueUserID { 
        get {
            return SaveLoadManager.Instance.GetString("UniqueUserID", string.Empty);
        }
        set {
            SaveLoadManager.Instance.SetString("UniqueUserID", value);

        }
    }

    private int myWorldRank;
    /// <summary>
    /// The getter returns the in-memory field, which starts at 0 each launch until assigned, even
    /// though the setter also saves to "CurrentWRank".
    /// </summary>
    public int CurrentWRank
    {
        set
        {
            myWorldRank = CurrentWRank;
            // A lower rank number counts as better, and a MaxWRank of 0 means none recorded.
            // Example: Max 50 with a new 30 stores 30; a later 70 leaves it at 30.
            if (value < MaxWRank || MaxWRank == 0) MaxWRank = value;
            myWorldRank = value;
            SaveLoadManager.Instance.SetInt("CurrentWRank", value);
        }
        get { return myWorldRank; }
    }

    public int MaxWRank {
        get
        {
            return SaveLoadManager.Instance.GetInt("PastWRank", 0);
        }
        set
        {
            SaveLoadManager.Instance.SetInt("PastWRank", value);
        }
    }

    private int myFriendsRank;
    /// <summary>
    /// Works like CurrentWRank: the best (lowest) friends rank goes to "PastFRank", and the current
    /// value is kept in memory from 0.
    /// </summary>
    public int CurrentFRank
    {
        set
        {
            if (value < MaxFRank || MaxFRank == 0) MaxFRank = value;
            myFriendsRank = value;
            SaveLoadManager.Instance.SetInt("CurrentFRank", value);
        }
        get { return myFriendsRank; }
    }

    public int MaxFRank {
        get
        {
            return SaveLoadManager.Instance.GetInt("PastFRank", 0);
        }
        set
        {
            SaveLoadManager.Instance.SetInt("PastFRank", value);
        }
    }


    /// <summary>
    /// Defaults to true, so a fresh install reports a first launch until something sets it to
    /// false.
    /// </summary>
    public bool IsFirstLaunch
    {
        set { SaveLoadManager.Instance.SetBool("IsFirstLaunch", value); }
        get { return SaveLoadManager.Instance.GetBool("IsFirstLaunch", true); }
    }

    public bool WasDisclaimerAccepted
    {
        set { SaveLoadManager.Instance.SetBool(save_disclaimerAccepted, value); }
        get { return SaveLoadManager.Instance.GetBool(save_disclaimerAccepted, false); }
    }

    public bool IsFirstFacebookLogin
    {
        set { SaveLoadManager.Instance.SetBool(save_firstFacebookLogin, value); }
        get { return SaveLoadManager.Instance.GetBool(save_firstFacebookLogin, true); }
    }

    public bool WasStarterPackBought
    {
        set { SaveLoadManager.Instance.SetBool(save_starterPackBought, value); }
        get { return SaveLoadManager.Instance.GetBool(save_starterPackBought, false); }
    }

    public bool iOSLocalNotificationsEnabled {
        set { SaveLoadManager.Instance.SetBool("SaveiOSLocalNotificationsEnabled", value); }
        get {return SaveLoadManager.Instance.GetBool("SaveiOSLocalNotificationsEnabled", false);}
    }

    /// <summary>
    /// Storage key names. Changing one orphans data already saved under the old name.
    /// </summary>
    const string save_MatchScores = "MatchScores";
    const string save_firstFacebookLogin = "Save_FirstFacebookLogin";
    const string save_starterPackBought = "SaveStarterPackBought";
    const string save_disclaimerAccepted = "Save_DisclaimerAccepted";

    const string save_friendInvitedCounter = "SaveFriendInvitedCounter";
    /// <summary>
    /// This string is used as a full key by itself, including its trailing underscore.
    /// </summary>
    const string save_friendInvitedRewarder = "SaveFriendInvitedAndRewarded_";
    const string save_headToHeadRecords = "Save_HeadToHeadRecords";

    const string save_roadblockActive = "Save_RoadblockActive";
    const string save_roadblockStadiumID = "Save_RoadblockStadiumID";
    const string save_roadblockType = "Save_RoadblockType";

    public int FriendsInvitedCounter
    {
        set { SaveLoadManager.Instance.SetInt(save_friendInvitedCounter, value); }
        get { return SaveLoadManager.Instance.GetInt(save_friendInvitedCounter, 0); }
    }

    public int FriendsInvitedAndRewardedCounter
    {
        set { SaveLoadManager.Instance.SetInt(save_friendInvitedRewarder, value); }
        get { return SaveLoadManager.Instance.GetInt(save_friendInvitedRewarder, 0); }
    }

    /// <summary>
    /// Replaces the roadblock only when none is active or the new stadium ID is higher. Example:
    /// with one active at 12, a call with 10 is ignored and a call with 15 replaces it. Storage and
    /// the Swrve report change only when it is replaced.
    /// </summary>
    public void CreateRoadblock(int stadiumID, RoadblockType type)
    {
        if (!CurrentRoadblock.Active || CurrentRoadblock.StadiumID < stadiumID)
        {
            CurrentRoadblock = new Roadblock();
            CurrentRoadblock.Active = true;
            CurrentRoadblock.StadiumID = stadiumID;
            CurrentRoadblock.Type = type;
            SaveLoadManager.Instance.SetBool(save_roadblockActive, true);
            SaveLoadManager.Instance.SetInt(save_roadblockStadiumID, stadiumID);
            SaveLoadManager.Instance.SetInt(save_roadblockType, (int)type);

            SwrveManager.Instance.ReportRoadblockHit();
	    }
    }

    public void RemoveRoadblock(int stadiumID)
    {
        // Clears the roadblock for any stadium at or beyond the blocked one. Example: blocked at
        // 12, removing 15 clears it, while removing 10 does nothing.
        if (CurrentRoadblock.Active && CurrentRoadblock.StadiumID <= stadiumID)
        {
            SwrveManager.Instance.ReportRoadblockRemoved();

            CurrentRoadblock = new Roadblock();
            SaveLoadManager.Instance.SetBool(save_roadblockActive, false);
            SaveLoadManager.Instance.SetInt(save_roadblockStadiumID, -1);
            // These reset values equal the defaults LoadRoadblock uses, so a cleared roadblock
            // reloads as inactive with StadiumID -1 and type 0.
            SaveLoadManager.Instance.SetInt(save_roadblockType, 0);
        }
    }

    /// <summary>
    /// Restores the roadblock from its three keys. Type 0 is cast straight to RoadblockType,
    /// whatever member that is.
    /// </summary>
    public void LoadRoadblock()
    {
        CurrentRoadblock = new Roadblock();
        CurrentRoadblock.Active = SaveLoadManager.Instance.GetBool(save_roadblockActive, false);
        CurrentRoadblock.StadiumID = SaveLoadManager.Instance.GetInt(save_roadblockStadiumID, -1);
        CurrentRoadblock.Type = (RoadblockType)SaveLoadManager.Instance.GetInt(save_roadblockType, 0);
    }

    /// <summary>
    /// One shared ratio between the two currencies; the direction of conversion is up to callers.
    /// </summary>
    public int GemCoinConversionRatio = 200;
}
