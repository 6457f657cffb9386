/*
 * Sets up the game's online backend. It creates or logs into a stored account, downloads JSON
 * resource files, hands each file to its game data store, and then loads or creates the player's
 * profile. Update polls every frame: it retries a failed first init, re-queues the Facebook ID,
 * sends queued profile changes as one batch, and starts applying resources once the pending
 * download counter reaches zero. Profile edits are queued rather than sent, only values that
 * differ are sent, and a second queue patches the cached profile once the server accepts. The rest
 * wraps global leaderboard calls, which select the leaderboard first, and reads other profiles for
 * PVP formations and random opponents.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Belvinia;
using Belvinia.Entities;
using Belvinia.Services;
using Belvinia.Managers;
using UnityEngine;
using GooglePlayGames;

public partial class NetworkManagerUnity : MonoBehaviour
{
    #region Constants

	#region Scores
	
	/// <summary>
	/// Message bodies that mark a gift: SendGiftToFacebookUser writes one of these, and
	/// ReceiveGifts counts and deletes messages whose body equals either one.
	/// </summary>
	public const string	currency_social	= "CURRENCY_SOCIAL";
	public const string	currency_energy_gift	= "CURRENCY_ENERGY_GIFT";
	/// <summary>
	/// Name that SwitchLeaderboard looks up; when the current leaderboard already has this name, no
	/// server call is made.
	/// </summary>
	public const string	global_leaderboard_label	= "LB_GLOBAL";
	
	public const string email_domain = "@puzzle.soccer.example";
	
	#endregion Scores
	
	#region Ladder
	
	/// <summary>
	/// Number of minutes the latest global ladder call is considered valid locally.
	/// </summary>
	public const double	LADDER_CLIENT_SIDE_CACHE_TIME_MINUTES	= 1.0;
	
	#endregion Ladder
	
	#region Initial download of resources

	/// <summary>
	/// -1 indicates that no resources are waiting to be applied
	/// </summary>
	private const int JSON_RESOURCE_DONWLOAD_STANDBY = -1;
	/// <summary>
	/// 0 indicates that game is ready to be loaded and it should be loaded
	/// </summary>
	private const int JSON_RESOURCE_DONWLOAD_READY = 0;
	/// <summary>
	/// While applying downloaded resources, we set it to -2 to indicate that we don't need to try applying them again.
	/// </summary>
	private const int JSON_RESOURCE_DONWLOAD_BEING_APPLIED = -2;

    #endregion Initial download of resources

	#endregion Constants

	#region Internal Fields
	
	/// <summary>
	/// Counts resource files still downloading. StartJSONResourcesDownloads sets it to the file
	/// count and each successful download lowers it by one, so three files go 3, 2, 1, 0. At 0
	/// Update sets it to -2 before starting the apply coroutine, so the coroutine starts only once,
	/// and the coroutine sets it back to -1 at the end.
	/// </summary>
	private int _requiredResourcesDownloadPending = -1;
	/// <summary>
	/// True from InitGameData until success or failure; Update starts no retry while it is set.
	/// </summary>
	private bool _isInitiating;
	/// <summary>
	/// Set when a first init fails; together with the two flags above it lets Update retry
	/// InitGameData(false). OnInitSuccess clears it.
	/// </summary>
	private bool _hasFirstInitFailed;
	/// <summary>
	/// Kept so the apply coroutine can read each file's label and text once every download has
	/// finished.
	/// </summary>
	private FileHandler[] _requiredResourcesFileHandlers;
	
	
	private Action _globalPreInitCompletedCallback;
	
	
	/// <summary>
	/// Filled by the Update* methods and emptied in one go by PerformBatchedProfileUpdate.
	/// </summary>
	private Queue<ProfileUpdateRequest> _profileUpdateQueue;
	
	/// <summary>
	/// Holds the requests that were actually sent in the batch in flight; they are written into
	/// MyProfile on success and dropped on failure.
	/// </summary>
	private Queue<ProfileUpdateRequest> _profileOnServerUpdatedQueue;

	/// <summary>
	/// Chooses what happens after resources are applied (local load or reload request) and whether
	/// a failure loads the game locally.
	/// </summary>
	private bool _isFirstInit = true;
	/// <summary>
	/// True while a batch is in flight, so Update does not start a second batch that would mix its
	/// requests into the second queue.
	/// </summary>
	private bool _isProfileUpdatePending = false;
	
	/// <summary>
	/// Retries of SynchronizeFacebookFriends made while not initiated; reset on success and when
	/// giving up.
	/// </summary>
	private uint _synchronizeAttempts = 0;

	/// <summary>
	/// Compared with UtcNow by IsLadderCacheValid; while it holds the default DateTime the cache
	/// always reads as expired.
	/// </summary>
	private DateTime _lastGlobalLadderCallTime;
	private Score[] _lastGlobalLadderCallData;
	/// <summary>
	/// Last score the server returned; null until the first submit, so the first submit is always
	/// sent.
	/// </summary>
	private int? _lastLadderScoreSubmitted;
	#endregion Internal Fields

    #region Header

    /// <summary>
    /// One queued profile change. AlwaysUpdate sends the value even when it equals the value
    /// already known.
    /// </summary>
    private class ProfileUpdateRequest
    {
        public string FieldName;
        public object FieldData;
        public bool AlwaysUpdate;

        public static ProfileUpdateRequest FromData(string name, object data, bool alwaysUpdate = false)
        {
            var result = new ProfileUpdateRequest { FieldName = name, FieldData = data, AlwaysUpdate = alwaysUpdate };
            return result;
        }
    }

    [HideInInspector]
    public string ExternalPlayerID;

    /// <summary>
    /// Set by the first Awake; later instances return early and leave it unchanged.
    /// </summary>
    private static NetworkManagerUnity _instance = null;
    public static NetworkManagerUnity Instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// Only the first instance is registered; a second one keeps running but is not reachable
    /// through Instance.
    /// </summary>
    private void Awake()
    {
        if (_instance != null)
        {
            return;
        }
        _instance = this;
    }

    #endregion Header

    #region Belvinia Integration

    /// <summary>
    /// Becomes true only in OnInitSuccess, after the profile is known; many public calls return or
    /// report an error while it is false.
    /// </summary>
    public bool IsInitiated { get; private set; }

    public ISessionsService SessionsService { get; set; }
    public IAccountsService AccountsService { get; set; }
    public IProfilesService ProfilesService { get; set; }
    public ILeaderboardsService LeaderboardsService { get; set; }
    public IFriendsManager FriendsManager { get; set; }
    public IResourcesService ResourcesService { get; set; }

    /// <summary>
    /// Used by OnGetRandomProfilesScoreCountReceived to turn a rank range into a limit and an
    /// offset.
    /// </summary>
    public LeaderboardRandomScoreRangeGenerator RandomScoreRangeGenerator { get; set; }

    /// <summary>
    /// The queues are created here, so the Update* methods that enqueue must not run before Start.
    /// </summary>
    private void Start()
    {
        this.SessionsService = Belvinia.Services.SessionsService.Instance;
        this.AccountsService = Belvinia.Services.AccountsService.Instance;
        this.ProfilesService = Belvinia.Services.ProfilesService.Instance;
        this.LeaderboardsService = Belvinia.Services.LeaderboardsService.Instance;
        this.RandomScoreRangeGenerator = new LeaderboardRandomScoreRangeGenerator();
        this.FriendsManager = Belvinia.Managers.FriendsManager.Instance;
        this.ResourcesService = Belvinia.Services.ResourcesService.Instance;

        this._profileUpdateQueue = new Queue<ProfileUpdateRequest>();
        this._profileOnServerUpdatedQueue = new Queue<ProfileUpdateRequest>();
       
        this.IsInitiated = false;
    }

    private void Update()
    {
        // Every 3600 frames (a minute at 60 fps) init is retried, but only after a first init
        // failed and while no attempt is running.
        if (Time.frameCount % 3600 == 0 && !this.IsInitiated && !this._isInitiating && this._hasFirstInitFailed)
        {
            this.InitGameData(false);
        }
        // Re-queues the Facebook ID every 7200 frames; the batch drops it again when it equals the
        // value on the profile.
        if (Time.frameCount % 7200 == 0 && this.IsInitiated && FacebookUnityManager.Instance.IsLoggedIn)
        {
            this.UpdateProfileFacebookID(FacebookUnityManager.Instance.User.FBId);
        }
        // The remainder 200 keeps the batch send off the frames where a retry starts.
        if (Time.frameCount % 3600 == 200 && this.IsInitiated && !this._isProfileUpdatePending)
        {
            this.PerformBatchedProfileUpdate();
        }
        // Zero means every download has succeeded, including the case of a resource list with no
        // files.
        if (this._requiredResourcesDownloadPending == 0)
        {
            this._requiredResourcesDownloadPending = JSON_RESOURCE_DONWLOAD_BEING_APPLIED;
            StartCoroutine(this.OnAllResourcesDownloaded());
        }

        if (Input.GetKeyDown(KeyCode.L))
        {
            Debug.LogError(this.ExternalPlayerID);
        }
    }

    #endregion Belvinia Integration

    #region Player Account methods

    /// <summary>
    /// Game initialization procedure. This should be called from ONLY ONE controller class
    /// </summary>
    /// <param name="isFirstInit">Flag is this call first game initiation (when game is loaded on player's device for the first time)</param>
    public void InitGameData(bool isFirstInit)
    {
        // Whether a stored account name exists decides between creating an account and logging in.
        this._isInitiating = true;
        this._isFirstInit = isFirstInit;
        if (string.IsNullOrEmpty(SaveLoadManager.Instance.GetString("BelviniaAccount", String.Empty)))
        {
            this.CreateAccount();
        }
        else
        {
            this.Login();
        }

    }

    #region Create account

    /// <summary>
    /// Generates a new name, email and password; they are saved only after the server accepts the
    /// account, then login follows.
    /// </summary>
    private void CreateAccount()
    {
        var fullName = GameGlobals.GetUniqueFullName();
        var emailAddress = GameGlobals.GetUniqueEmailAddress(fullName);
        var password = GameGlobals.GeneratePassword();
        var newBody = new Account()
        {
            email_address = emailAddress,
            password = password,
            fullname = fullName
        };

        this.AccountsService.Create(newBody, account =>
        {
            Debug.Log("Network init: Belvinia account created");
            SaveLoadManager.Instance.SetString("BelviniaAccount", emailAddress);
            SaveLoadManager.Instance.SetString("BelviniaPassword", password);
            this.Login();
        }, this.OnCreateAccountFailed, true);
    }

    /// <summary>
    /// An InvalidArgumentException is taken as an email already in use, and each one leads to
    /// another attempt with fresh credentials; any other error ends init.
    /// </summary>
    private void OnCreateAccountFailed(Exception exc)
    {
        if (exc is InvalidArgumentException)
        {
            Debug.LogWarning("Network init: Could not create account. Account email address already in use. Creating with new email/password pair.");
            this.CreateAccount();
        }
        else
        {
            this.OnInitFailure(exc);
        }
    }

    #endregion Create account

    #region Login

    /// <summary>
    /// Reads the saved credentials; a successful login goes on to the resource download.
    /// </summary>
    private void Login()
    {
        var email = SaveLoadManager.Instance.GetString("BelviniaAccount", null);
        var password = SaveLoadManager.Instance.GetString("BelviniaPassword", null);
        var loginData = new LoginData()
        {
            email_address = email,
            password = password
        };

        this.SessionsService.Login(loginData, session => this.OnSuccessfulLogin(),
            exc => this.OnLoginFailure(exc, email, password));
    }

    private void OnLoginFailure(Exception exc, string email, string password)
    {
        // An UndefinedObjectException whose details do not mention application_id is taken as a
        // missing account. The account is recreated with the same saved email and password and a
        // name derived from the email, then login runs again.
        if (exc is UndefinedObjectException && !((UndefinedObjectException)exc).Details.Contains("application_id"))
        {
            Debug.LogWarning("Network init: Failed to log in because account does not exist or password was changed. Trying to recreate account.");

            var fullName = GameGlobals.GetFullNameFromEmail(email);

            var newBody = new Account()
            {
                email_address = email,
                password = password,
                fullname = fullName
            };

            this.AccountsService.Create(newBody, account => this.Login(), this.OnCreateAccountFailed, true);
        }
        else
        {
            this.OnInitFailure(exc);
        }
    }
    #endregion Login

    /// <summary>
    /// Received on initiation failure
    /// </summary>
    /// <param name="exc"></param>
    private void OnInitFailure(Exception exc)
    {
        // Clears both flags so that Update can retry later.
        this._isInitiating = false;
        this.IsInitiated = false;
        Debug.LogWarning("Network init failure: network functions not available.");
        Debug.LogException(exc);

        // Only the first failure of a first init loads the game from local data, so the game still
        // starts offline; later failures only log.
        if (this._isFirstInit && !this._hasFirstInitFailed)
        {
            this._hasFirstInitFailed = true;
            StartCoroutine(SharedManager.Instance.LoadLocally());
        }
    }

    /// <summary>
    /// Used for the profile stage, which runs after the game data has already been loaded, so
    /// unlike OnInitFailure it starts no local load.
    /// </summary>
    private void OnOptionalInitFailure(Exception exc)
    {
        this._isInitiating = false;
        this.IsInitiated = false;
        Debug.LogWarning("Optional Network init failure: network functions not available");
        Debug.LogException(exc);

        if (this._isFirstInit)
        {
            this._hasFirstInitFailed = true;
        }
    }

    private void OnInitSuccess()
    {
        this._isInitiating = false;
        this.IsInitiated = true;
        this._hasFirstInitFailed = false;
        // Records the time since startup at which this login completed.
        ParametersManager.Instance.MomentOfCurrentLogin = Time.realtimeSinceStartup;
    }

    private void OnSuccessfulLogin()
    {
        this.DownloadJSONResources();
    }
    #endregion Account methods

    #region JSON resources
    private void DownloadJSONResources()
    {
        // An empty Criteria asks for every file resource; the result goes to
        // StartJSONResourcesDownloads.
        this.ResourcesService.Get<FileHandler>(new Criteria(), this.StartJSONResourcesDownloads, this.OnInitFailure);
    }

    private void StartJSONResourcesDownloads(FileHandler[] handlers)
    {
        // The counter is set before any download starts. A failed download calls OnInitFailure and
        // never lowers the counter, so the apply step does not start in that round.
        this._requiredResourcesDownloadPending = handlers.Length;
        this._requiredResourcesFileHandlers = handlers;
        foreach (var handler in handlers)
        {
            handler.DownloadContent(this.OnJSONResourceDownloaded, this.OnInitFailure);
        }
    }

    private void OnJSONResourceDownloaded()
    {

        // Only lowers the counter; Update sees zero on a later frame and starts the apply
        // coroutine.
        this._requiredResourcesDownloadPending--;
    }
    #endregion JSON resources

    #region Game data

    /// <summary>
    /// Yields a frame before and after each file so the parsing is spread over frames. Each file
    /// goes to a store by its label; an exception is logged and that file skipped, so one bad file
    /// does not stop the rest.
    /// </summary>
    private IEnumerator OnAllResourcesDownloaded()
    {
        foreach (var handle in this._requiredResourcesFileHandlers)
        {
            var label = handle.label;
            var content = handle.ContentAsText;
            yield return null;

            try
            {
                switch (label)
                {
                    case "all_players_data":
                        PlayersData.StoreData(content);
                        break;
                    case "all_opponents_data":
                        OpponentsData.StoreData(content);
                        break;
                    case "all_levels_data":
                        MapsData.StoreData(content);
                        break;
		    case "pvp_levels_data":
			MapsData.StorePVPData(content);
			break;
                    case "settings_data":
                        SettingsData.StoreData(content);
                        break;
                    case "xp_level_data":
                        XPLevelsRewardsData.StoreData(content);
                        break;
                    case "ai_matching_data":
                        EnemyMatchingData.StoreData(content);
                        break;
                    case "gem_generation_probabilities_data":
                        OrbsGenerationProbabilitiesData.StoreData(content);
                        break;
                    case "default_inventory":
                        FormationManager.Instance.StoreData(content);
                        break;
                    case "nationalities_names_data":
                        NationalitiesNamesData.StoreData(content);
                        break;
                    default:
                        Debug.LogError("Misnamed or unneeded JSON resource detected: " + label);
                        break;
                }
            }
            catch (Exception exc)
            {
                Debug.LogException(exc);
            }
            yield return null;
        }
        // A first init loads the game locally and waits for it; otherwise a reload of the running
        // game is requested.
        if (this._isFirstInit)
        {
            yield return this.StartCoroutine(SharedManager.Instance.LoadLocally());
        }
        else
        {
            SharedManager.Instance.RequestGameReload();
            yield return null;
        }

        // Set back to standby before the profile lookup, so a later download round can use the
        // counter again.
        this._requiredResourcesDownloadPending = JSON_RESOURCE_DONWLOAD_STANDBY;
        OnGameLoaded();
    }
    #endregion Game data

    #region Profiles

    /// <summary>
    /// Looks for this account's profile with ord 0. When none exists one is created; otherwise the
    /// first result becomes the current profile and init succeeds.
    /// </summary>
    private void OnGameLoaded()
    {
        var criteria = new Criteria();
        criteria.Filters.AddSimpleValueFilter("ord", 0);
        criteria.Filters.AddSimpleValueFilter("account_id", this.SessionsService.CurrentSession.account_id);
        this.ProfilesService.Get<BelviniaGameProfile>(criteria, delegate(BelviniaGameProfile[] profiles)
                                                        {
                                                            if (profiles.Length == 0)
                                                            {
                                                                this.CreateProfile();
                                                            }
                                                            else
                                                            {
                                                                this.ProfilesService.CurrentProfile = profiles[0];
                                                                this.OnInitSuccess();
                                                            }
                                                        }, this.OnOptionalInitFailure);
    }

    /// <summary>
    /// The team name comes from the save data, or the localized default label when empty. All
    /// counters start at zero and ord is 0 so that OnGameLoaded finds this profile at the next
    /// start.
    /// </summary>
    private void CreateProfile()
    {
        string teamName = SaveLoadManager.Instance.GetString(Constants.SaveTeamName, string.Empty);
        if (string.IsNullOrEmpty(teamName)) {
            teamName = Localization.instance.Get("ID_LABEL_PLAYER");
        }
        BelviniaGameProfile profile = BelviniaGameProfile.CreateEmpty();
        var formation = FormationManager.Instance.GetSelectedFormation;
        var teamMembersPerPosition = formation.Players;
        profile.properties.Formation = Formation.CreateBelviniaGameProfileFormationFromFormation(teamMembersPerPosition);
        profile.properties.Level = XpLevelManager.Instance.Level;
        profile.properties.HeadToHead = new Dictionary<string, BelviniaGameProfile.HeadToHeadRecord>();
        profile.properties.OverallWins = 0;
        profile.properties.OverallLosses = 0;
        profile.properties.OverallDraws = 0;
        profile.properties.OverallWinRatio = 0;
        profile.properties.CurrentStadium = 0;
        profile.properties.PerceivedRank = 0;
        profile.properties.MatchScores = new Dictionary<string, string>();
        profile.ord = 0;
        profile.name = teamName;
        this.ProfilesService.Create(profile, this.OnProfileCreated, this.OnOptionalInitFailure, true);
    }

    private void OnProfileCreated(BelviniaGameProfile profile)
    {
        this.OnInitSuccess();
    }

    private void UpdateCurrentProfile(BelviniaGameProfile changes, Action callback, Action<Exception> errorCallback = null)
    {
        // The error callback is passed second and the success callback third.
        this.ProfilesService.Update(changes, errorCallback, callback);
    }
    #endregion Profiles

    #region Updates

    public void UpdateProfileName(string newProfileName)
    {
        // Queued without an init check; the change waits in the queue until a batch runs after
        // init.
        this._profileUpdateQueue.Enqueue(ProfileUpdateRequest.FromData("Name", newProfileName));
    }

    public void UpdateCurrentProfileFormation()
    {
        // Nothing is queued or reported before init.
        if (!this.IsInitiated)
        {
            return;
        }

        var formation = FormationManager.Instance.GetSelectedFormation;
        var teamMembersPerPosition = formation.Players;
        var belviniaPlayersFormation = Formation.CreateBelviniaGameProfileFormationFromFormation(teamMembersPerPosition);
        this._profileUpdateQueue.Enqueue(ProfileUpdateRequest.FromData("Formation", belviniaPlayersFormation));
        // The ladder score is the team skill rating, so a formation change submits it again.
        this.SubmitLadderScore();

        // The same rating goes to Google Play Games on Android and to Unity's Social API on other
        // platforms.
        if (Application.platform == RuntimePlatform.Android)
        {
            PlayGamesPlatform.Instance.ReportScore(FormationManager.Instance.GetCurrentTeamSkillRating(), "YOUR_GOOGLE_PLAY_LEADERBOARD_ID", null);
        }
        else
        {
            Social.ReportScore(FormationManager
                                    .Instance
                                    .GetCurrentTeamSkillRating(),
                                "YOUR_GAME_CENTER_LEADERBOARD_ID", delegate(bool result) { });
        }
    }

    public void UpdateProfileFacebookID(string fbID)
    {
        this._profileUpdateQueue.Enqueue(ProfileUpdateRequest.FromData("FacebookID", fbID));
    }

    public void UpdateProfileLevelXP(int newLevel)
    {
        this._profileUpdateQueue.Enqueue(ProfileUpdateRequest.FromData("Level", newLevel));
    }

    public void UpdateProfileWinRatio(bool win, bool draw)
    {
        if (!this.IsInitiated)
        {
            return;
        }
        // The cached profile is changed directly below, so the batch would see equal values; the
        // requests are therefore queued with AlwaysUpdate set.
        var myProfileWinRatio = this.MyProfile.properties;

        // Counters are read before the increment and raised locally by one. With 3 wins, 1 loss, 0
        // draws and a win: wins becomes 4, the total 5 and the ratio 0.8.
        uint wins = (uint)ParametersManager.Instance.PVPWins;
        uint losses = (uint)ParametersManager.Instance.PVPLoss;
        uint draws = (uint)ParametersManager.Instance.PVPDraws;

        if (win)
        {
            wins++;
            ParametersManager.Instance.IncreasePVPWins();
            this._profileUpdateQueue.Enqueue(ProfileUpdateRequest.FromData("OverallWins", wins, true));
        }
        else if (draw)
        {
            draws++;
            ParametersManager.Instance.IncreasePVPDraws();
            this._profileUpdateQueue.Enqueue(ProfileUpdateRequest.FromData("OverallDraws", draws, true));
        }
        else
        {
            losses++;
            ParametersManager.Instance.IncreasePVPLoss();
            this._profileUpdateQueue.Enqueue(ProfileUpdateRequest.FromData("OverallLosses", losses, true));
        }
        // The total is at least 1 here because one counter was just raised.
        uint totalMatches = wins + draws + losses;
        double ratio = (double)wins / totalMatches;

        myProfileWinRatio.OverallWinRatio = ratio;
        myProfileWinRatio.OverallWins = (uint)ParametersManager.Instance.PVPWins;
        myProfileWinRatio.OverallLosses = (uint)ParametersManager.Instance.PVPLoss;
        myProfileWinRatio.OverallDraws = (uint)ParametersManager.Instance.PVPDraws;

        this._profileUpdateQueue.Enqueue(ProfileUpdateRequest.FromData("OverallWinRatio", ratio, true));
    }

    public void UpdateCurrentStadium(int newCurrentStadium)
    {
        this._profileUpdateQueue.Enqueue(ProfileUpdateRequest.FromData("CurrentStadium", newCurrentStadium));
    }

    public void UpdatePerceivedRank(int newPerceivedRank)
    {
        this._profileUpdateQueue.Enqueue(ProfileUpdateRequest.FromData("PerceivedRank", newPerceivedRank));
    }

    /// <summary>
    /// Keys and values become strings, so {3: 2} is sent as {"3": "2"}.
    /// </summary>
    public void UpdateMatchScores(Dictionary<int, int> matchScores)
    {
        var convertedScores = new Dictionary<string, string>();
        foreach (var key in matchScores.Keys)
        {
            convertedScores.Add(key.ToString(), matchScores[key].ToString());
        }
        this._profileUpdateQueue.Enqueue(ProfileUpdateRequest.FromData("MatchScores", convertedScores));
    }

    /// <summary>
    /// Empties the whole queue into one changes object. Each value is compared with the value
    /// already pending for its field in this batch, or else with MyProfile. Only differing values,
    /// or those marked AlwaysUpdate, are sent and recorded in the second queue. Example: with Level
    /// 4 on the profile, Level 5 queued twice sends once, since the second equals the pending 5.
    /// </summary>
    private void PerformBatchedProfileUpdate()
    {
        if (this._profileUpdateQueue.Count == 0)
        {
            return;
        }

        this._isProfileUpdatePending = true;

        var changes = new BelviniaGameProfile();
        bool needsUpdate = false;
        var pendingFieldData = new Dictionary<string, object>();

        while (this._profileUpdateQueue.Count > 0)
        {
            var updateRequest = this._profileUpdateQueue.Dequeue();
            var fieldName = updateRequest.FieldName;
            var fieldData = updateRequest.FieldData;

            // The name is a top-level profile field rather than a property, so it is compared and
            // set apart from the others.
            if (fieldName == "Name")
            {
                var currentName = pendingFieldData.ContainsKey(fieldName) ? pendingFieldData[fieldName] as string : this.MyProfile.name;
                if (currentName != fieldData as string)
                {
                    this._profileOnServerUpdatedQueue.Enqueue(updateRequest);
                    pendingFieldData[fieldName] = fieldData;
                    changes.name = fieldData as string;
                    needsUpdate = true;
                }
            }
            else
            {
                var existingFieldData = pendingFieldData.ContainsKey(fieldName) ? pendingFieldData[fieldName] : this.MyProfile.GetKeyValueProperty<object>(fieldName);
                // Sent when forced, when the known value differs, or when there was no known value
                // and the new one is not null.
                if (updateRequest.AlwaysUpdate || existingFieldData != null && !existingFieldData.Equals(fieldData) || existingFieldData == null && fieldData != null)
                {
                    // Properties are created only when needed, so a batch that only changes the
                    // name carries no property collection.
                    if (changes.properties == null)
                    {
                        changes.properties = new BelviniaGameProfile.PropertyCollection();
                    }
                    changes.SetKeyValueProperty(fieldName, fieldData);
                    pendingFieldData[fieldName] = fieldData;
                    this._profileOnServerUpdatedQueue.Enqueue(updateRequest);
                    needsUpdate = true;
                }
            }
        }

        // When nothing differed the flag is cleared at once and no server call is made.
        if (needsUpdate)
        {
            this.UpdateCurrentProfile(changes, this.OnPerformBatchedProfileUpdateSuccess, this.OnPerformBatchedProfileUpdateFailed);
        }
        else
        {
            this._isProfileUpdatePending = false;
        }
    }

    /// <summary>
    /// Applies the recorded requests in queue order, so the last value for a field wins.
    /// </summary>
    private void OnPerformBatchedProfileUpdateSuccess()
    {
        while (this._profileOnServerUpdatedQueue.Count > 0)
        {
            var updateRequest = this._profileOnServerUpdatedQueue.Dequeue();
            var fieldName = updateRequest.FieldName;
            var fieldData = updateRequest.FieldData;

            if (fieldName == "Name")
            {
                this.MyProfile.name = fieldData as string;
            }
            else
            {
                this.MyProfile.SetKeyValueProperty(fieldName, fieldData);
            }
        }

        this._isProfileUpdatePending = false;
    }

    private void OnPerformBatchedProfileUpdateFailed(Exception error)
    {
        Debug.LogWarning("Belvinia Profile Update: Failed to update profile");
        // The sent values are not queued again, so the cached profile keeps its old values after a
        // failure.
        this._profileOnServerUpdatedQueue.Clear();
        this._isProfileUpdatePending = false;
    }

    public void GetRandomPVPFormation(Action<Formation> callback)
    {
        // The formation of one random profile is passed to the callback.
        this.GetRandomProfiles(1, delegate(BelviniaGameProfile[] profiles)
        {
            var formation = Formation.CreateFormationFromBelviniaGameProfileFormation(profiles[0].properties.Formation);
            if (callback != null)
            {
                callback(formation);
            }
        });
    }

    public void GetFacebookPVPFormation(string facebookID, Action<Formation> callback)
    {
        var criteria = new Criteria();
        criteria.Filters.AddSimpleValueFilter("FacebookID", facebookID);
        // Newest profile first, so the most recently updated profile with this Facebook ID is
        // used.
        criteria.OrderBy = new Criteria.Ord { Field = "updated", Order = Criteria.Ord.SortOrders.desc };
        this._getPVPFormationFromProfile(criteria, callback, "Profile by given facebook id not found.");
    }

    public void GetPVPFormationByProfileID(string profileID, Action<Formation> callback)
    {
        var criteria = new Criteria();
        criteria.Filters.AddSimpleValueFilter("id", profileID);
        this._getPVPFormationFromProfile(criteria, callback, "Profile by given id not found.");
    }

    private void _getPVPFormationFromProfile(Criteria criteria, Action<Formation> callback, string onZeroProfilesErrorMessage)
    {
        this.ProfilesService.Get<BelviniaGameProfile>(criteria, delegate(BelviniaGameProfile[] profiles)
        {
            this._profileListTakeFirstToPVPFormation(profiles, callback, onZeroProfilesErrorMessage);
        });
    }

    public void GetProfile(string profileID, Action<BelviniaGameProfile[]> callback, string onZeroProfilesErrorMessage)
    {
        var criteria = new Criteria();
        criteria.Filters.AddSimpleValueFilter("id", profileID);
        this.ProfilesService.Get<BelviniaGameProfile>(criteria, delegate(BelviniaGameProfile[] profiles)
        {
            callback(profiles);
        });
    }

    /// <summary>
    /// Indexing an empty array throws IndexOutOfRangeException and an empty list
    /// ArgumentOutOfRangeException. Both are reported through the callback as an
    /// UndefinedObjectException with the given message.
    /// </summary>
    private void _profileListTakeFirstToPVPFormation(IList<BelviniaGameProfile> profiles, Action<Formation> callback, string onZeroProfilesErrorMessage)
    {
        try
        {
            var formation = Formation.CreateFormationFromBelviniaGameProfileFormation(profiles[0].properties.Formation);
            if (callback != null)
            {
                callback(formation);
            }
        }
        catch (IndexOutOfRangeException)
        {
            CallbackTools.NotifyError<Formation>(new UndefinedObjectException(onZeroProfilesErrorMessage), callback);
        }
        catch (ArgumentOutOfRangeException)
        {
            CallbackTools.NotifyError<Formation>(new UndefinedObjectException(onZeroProfilesErrorMessage), callback);
        }
    }

    private string _profileFormationToString(BelviniaGameProfile profile)
    {
        return new FormationOnlyProfilePartial { Formation = profile.properties.Formation }.ToJSON();
    }

    /// <summary>
    /// Counts profiles of other accounts, then fetches limit of them from a random offset.
    /// Random.Range with ints excludes its upper end, so count 50 and limit 10 give offsets 0 to
    /// 40, and the last window is 40 to 49. Fewer profiles than limit reports an error.
    /// </summary>
    public void GetRandomProfiles(uint limit, Action<BelviniaGameProfile[]> callback = null, Action<Exception> errorCallback = null)
    {
        if (!this.IsInitiated)
        {
            CallbackTools.NotifyError(new Belvinia.InvalidOperationException("Not logged in"), errorCallback);
            return;
        }

        var criteria = new Criteria();
        criteria.Filters.Add("account_id", new Criteria.Filter { Value = this.MyProfile.account_id, Operator = Criteria.Filter.Operators.not_equals });
        criteria.Limit = limit;

        this.ProfilesService.Count(criteria, delegate(uint count)
                                                {
                                                    if (count >= limit)
                                                    {
                                                        var randomIndex = UnityEngine.Random.Range(0, (int)(count-limit) + 1);
                                                        criteria.Offset = (uint)randomIndex;
                                                        this.ProfilesService.Get(criteria, callback, errorCallback);
                                                    }
                                                    else
                                                    {
                                                        CallbackTools.NotifyError(new ArgumentException("Not enough Profiles registered in Belvinia - functionality disabled"), errorCallback);
                                                    }
                                                }, errorCallback, true);
    }

    public void GetRandomProfiles(uint limit, uint rankStart, uint rankEnd, Action<BelviniaGameProfile[]> callback, Action<Exception> errorCallback = null)
    {
        if (!this.IsInitiated)
        {
            CallbackTools.NotifyError(new Belvinia.InvalidOperationException("Not logged in"), errorCallback);
            return;
        }

        // The ladder's score count, not the profile count, bounds the random range.
        this.GetGlobalLadderScoreCount(delegate(uint count)
        {
            this.OnGetRandomProfilesScoreCountReceived(count, limit, rankStart, rankEnd, callback, errorCallback);
        }, errorCallback);
    }

    private void OnGetRandomProfilesScoreCountReceived(
        uint count, uint limit, uint rankStart, uint rankEnd, Action<BelviniaGameProfile[]> callback,
        Action<Exception> errorCallback = null)
    {
        // The generator's limit and offset pick a slice of the ladder; the random-profile join
        // fields include Formation.
        var generatedRange = RandomScoreRangeGenerator.Generate(count, limit, rankStart, rankEnd);

        this.GetGlobalLadder(
                (e) => { this.OnGetRandomProfilesScoresReceived(e, callback); },
                errorCallback,
                generatedRange.limit,
                generatedRange.offset,
                this.global_ladder_random_profile_join_fields);
    }

    private void OnGetRandomProfilesScoresReceived(Score<BelviniaGameProfile>[] scores, Action<BelviniaGameProfile[]> callback)
    {
        IList<BelviniaGameProfile> randomPlayers = new List<BelviniaGameProfile>();
        foreach (var score in scores)
        {
            // Keeps only the joined properties and takes the score's profile_id as the profile id.
            var randomPlayer = new BelviniaGameProfile {properties = score.profile.properties, id = score.profile_id};
            randomPlayers.Add(randomPlayer);
        }
        callback(randomPlayers.ToArray());
    }
    #endregion Updates

    #region My Profile
    public bool IsMyProfile(string profileID)
    {
        // False when there is no current profile.
        return this.MyProfile != null && this.MyProfile.id == profileID;
    }

    /// <summary>
    /// Null when the current profile is not a BelviniaGameProfile.
    /// </summary>
    public BelviniaGameProfile MyProfile { get { return this.ProfilesService.CurrentProfile as BelviniaGameProfile; } }
    #endregion My Profile

    #region Global Ladder

    #region General

    /// <summary>
    /// required for all ladders functions calls except for Leaderboards.Count but in this case could be called without need to switch.
    /// </summary>
    /// <param name="callback"></param>
    public void SwitchLeaderboard(Action callback, Action<Exception> errorCallback)
    {
        // Skips the lookup when the global leaderboard is already selected.
        if (this.LeaderboardsService.CurrentLeaderboard != null
            && this.LeaderboardsService.CurrentLeaderboard.name == global_leaderboard_label)
        {
            callback();
            return;
        }
        this.LeaderboardsService.GetSingleByName(global_leaderboard_label, delegate(Leaderboard leaderboard)
        {
            callback();
        }, errorCallback, true);
    }

    /// <summary>
    /// Forces an effective submit on the current leaderboard if the score is not the same than the previous one.
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="errorCallback"></param>
    public void SubmitLadderScore(Action callback = null, Action<Exception> errorCallback = null)
    {
        // The score is the team skill rating. If it equals the last returned score, no server call
        // is made but the callback still runs.
        this.SwitchLeaderboard(delegate
        {
            int newScore = FormationManager.Instance.GetCurrentTeamSkillRating();
            if (this.IsTheSameScoreRecentlySubmitted(newScore))
            {
                if (callback != null)
                {
                    callback();
                }
                return;
            }

            this.LeaderboardsService.SubmitScore(
                newScore,
                (effectiveScore) => { this.OnLadderScoreSubmitted(effectiveScore, callback); }
                , errorCallback);
        }, errorCallback);
    }
    private void OnLadderScoreSubmitted(Score effectiveScore, Action callback)
    {
        // Stores the value the server returned rather than the one sent, and later submits compare
        // against it.
        this._lastLadderScoreSubmitted = effectiveScore.value;
        if (callback != null)
        {
            callback();
        }
    }

    private bool IsTheSameScoreRecentlySubmitted(int score)
    {
        return this._lastLadderScoreSubmitted.HasValue && this._lastLadderScoreSubmitted.Value == score;
    }

    private bool IsLadderCacheValid
    {
        // True for one minute after the recorded call time.
        get { return (DateTime.UtcNow - this._lastGlobalLadderCallTime).TotalMinutes < LADDER_CLIENT_SIDE_CACHE_TIME_MINUTES; }
    }

    #endregion General

    #region Ladders call

    /// <summary>
    /// Profile fields joined to ladder scores when the caller gives none.
    /// </summary>
    public readonly string[] global_ladder_profile_join_fields = new[] { "name", "Level", "OverallWinRatio" };

    /// <summary>
    /// Fields for random opponents; Formation is included so a PVP formation can be built.
    /// </summary>
    public readonly string[] global_ladder_random_profile_join_fields = new[] { "Formation", "name", "Level", "FacebookID" };

    public void GetGlobalLadder(Action<Score<BelviniaGameProfile>[]> callback, Action<Exception> errorCallback, uint limit = 10, uint offset = 0, IEnumerable<string> customProfileJoinFields = null)
    {
        this.SwitchLeaderboard(delegate
        {
            // A null join field list falls back to the default fields.
            this.LeaderboardsService.GetScores<BelviniaGameProfile>(callback, errorCallback, limit, offset,
                                    customProfileJoinFields ?? this.global_ladder_profile_join_fields);
        }, errorCallback);
    }

    /// <summary>
    /// Be sure to call SynchronizeFacebookFriends before, it is needed for all friends' IDs collection.
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="errorCallback"></param>
    /// <param name="limit"></param>
    /// <param name="offset"></param>
    public void GetGlobalLadderFriendsScores(Action<Score<BelviniaGameProfile>[]> callback, Action<Exception> errorCallback, uint limit = 10, uint offset = 0, IEnumerable<string> customProfileJoinFields = null)
    {
        string relationID = this.FriendsManager.GetFriendRelationFromCurrentProfile(errorCallback);

        // Without a relation the error is reported and no leaderboard call is made.
        if (string.IsNullOrEmpty(relationID))
        {
            CallbackTools.NotifyError(new InvalidSDKUsageException("Friend relation not initialized for current profile. Call SynchronizeFacebookFriends method first"), errorCallback);
            return;
        }
        this.GetGlobalLadderRelationsScores(relationID, callback, errorCallback, limit, offset, customProfileJoinFields);
    }

    public void GetGlobalLadderRelationsScores(string relationID, Action<Score<BelviniaGameProfile>[]> callback, Action<Exception> errorCallback, uint limit = 10, uint offset = 0, IEnumerable<string> customProfileJoinFields = null)
    {
        if (string.IsNullOrEmpty(relationID))
        {
            CallbackTools.NotifyError(new InvalidSDKUsageException("Relation ID is null"), errorCallback);
            return;
        }

        this.SwitchLeaderboard(delegate
        {
            this.LeaderboardsService.GetFriendsScores<BelviniaGameProfile>(relationID, callback, errorCallback, limit, offset,
                customProfileJoinFields ?? this.global_ladder_profile_join_fields);
        }, errorCallback);
    }

    /// <summary>
    /// Always returns the effective score dots with its ranking, and Profile always set to null.
    /// </summary>
    /// <param name="profileID"></param>
    /// <param name="callback"></param>
    /// <param name="errorCallback"></param>
    public void GetGlobalLadderSingleScoreByProfileID(string profileID, Action<Score> callback, Action<Exception> errorCallback = null)
    {
        SwitchLeaderboard(delegate
        {
            this.LeaderboardsService.GetScore(profileID, callback, errorCallback);
        }, errorCallback);
    }

    /// <summary>
    /// Always returns the effective score dots with its ranking, and Profile always set to null.
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="errorCallback"></param>
    public void GetGlobalLadderMySingleScore(Action<Score> callback, Action<Exception> errorCallback = null)
    {
        SwitchLeaderboard(delegate
        {
            this.LeaderboardsService.GetMyScore(callback, errorCallback);
        }, errorCallback);
    }

    public void GetGlobalLadderScoreCount(Action<uint> callback, Action<Exception> errorCallback = null)
    {
        this.SwitchLeaderboard(delegate
        {
            this.LeaderboardsService.Count(callback, errorCallback);
        }, errorCallback);
    }

    #endregion Ladders call
    #endregion Global Ladder

    #region clean and map FBFriends to Profiles

    /// <summary>
    /// Groups profiles by Facebook ID, keeps the most recently updated profile of each and gives
    /// its match scores and the matching FBFriend to the result
    /// </summary>
    /// <param name="AllProfiles"></param>
    /// <param name="friends"></param>
    /// <returns></returns>
    private List<FriendGameProfile> FilterProfilesFacebookIds(List<BelviniaGameProfile> AllProfiles, List<FBFriend> friends)
    {
        // Groups profiles by Facebook ID; profiles without one are skipped. A group with several
        // profiles is sorted newest first and only its first profile is kept, so profiles updated
        // at t1 and t2 > t1 keep the one from t2. FBFriendEntity stays null when no friend in the
        // list has that ID.
        var FBIDs =
            new Dictionary<string, List<BelviniaGameProfile>>();

        for (int i = 0; i < AllProfiles.Count; ++i)
        {
            if (AllProfiles[i].properties.FacebookID != null)
            {
                if (FBIDs.ContainsKey(AllProfiles[i].properties.FacebookID))
                {
                    FBIDs[AllProfiles[i].properties.FacebookID].Add(AllProfiles[i]);
                }
                else
                {
                    var profileList = new List<BelviniaGameProfile>();
                    profileList.Add(AllProfiles[i]);
                    FBIDs.Add(AllProfiles[i].properties.FacebookID, profileList);
                }
            }
        }

        var ProfilesWithUniqueIds = new List<FriendGameProfile>();

        foreach (KeyValuePair<string, List<BelviniaGameProfile>> profile in FBIDs)
        {
            if (profile.Value.Count != 1)
            {
                profile.Value.Sort(CompareProfilesByUpdateDate);
            }
            FriendGameProfile friendGameProfile = new FriendGameProfile();
            friendGameProfile.belviniaGameProfile = profile.Value[0];
            friendGameProfile.FBFriendEntity = friends.Find(fbf => fbf.ID == profile.Value[0].properties.FacebookID);
            friendGameProfile.matchScores = profile.Value[0].properties.MatchScores;
            ProfilesWithUniqueIds.Add(friendGameProfile);
        }
        return ProfilesWithUniqueIds;
    }

    /// <summary>
    /// Writes ladder score and win ratio into cached friend profiles by Facebook ID; failures are
    /// logged and the callback is still called.
    /// </summary>
    private void GetFriendsScores(Action Callback)
    {
        // Fetches up to 30 friend scores with only FacebookID and OverallWinRatio joined. A
        // missing score counts as 0 and a missing win ratio as 0. Each cached entry with the
        // matching ID is updated, and the callback also runs after an error.
        this.GetGlobalLadderFriendsScores(
                            delegate (Score<BelviniaGameProfile>[] Scores)
                            {
                                foreach (Score<BelviniaGameProfile> score in Scores)
                                {
                                    int resultScore = 0;
                                    if (score.value != null)
                                    {
                                        resultScore = score.value.Value;
                                    }
                                    string fbid = score.profile.properties.FacebookID;
                                    foreach (FriendGameProfile player in FriendsProfilesListCached)
                                    {
                                        // FBFriendEntity can be null when no friend matched the
                                        // ID; such profiles are skipped.
                                        if (player.FBFriendEntity != null && player.FBFriendEntity.ID == fbid)
                                        {
                                            player.score = resultScore;
                                            player.winRatio = (float)score.profile.properties.OverallWinRatio.GetValueOrDefault(0.0);
                                        }
                                    }
                                }
                                if (Callback != null)
                                {
                                    Callback();
                                }
                            }, delegate (Exception exception)
                            {
                                Debug.LogError("exception " + exception);
                                if (Callback != null) Callback();
                            }, 30, 0, new string[] { "FacebookID", "OverallWinRatio" });
    }

    #endregion clean and map FBFriends to Profiles
}
