using System;
using System.Collections.Generic;
using Belvinia.Entities;
using Belvinia.Request;

namespace Belvinia.Services
{
	/// <summary>
	/// Leaderboards service.
	/// </summary>
	public class LeaderboardsService
		: BelviniaService
		, ILeaderboardsService
	{
		
		/// <summary>
		/// Created on first read of Instance and cleared by ResetInstance.
		/// </summary>
		private static ILeaderboardsService _instance = null;


		/// <summary>
		/// Initializes a new instance of the <see cref="Belvinia.Services.LeaderboardsService"/> class.
		/// </summary>
		public LeaderboardsService()
			: base()
		{
			// ScoresService is taken from its singleton here. All score operations below delegate
			// to it.
			this.ScoresService = Belvinia.Services.ScoresService.Instance;
			this.SessionsService = Belvinia.Services.SessionsService.Instance;
			this.ProfilesService = Belvinia.Services.ProfilesService.Instance;
		}

		/// <summary>
		/// Gets the instance.
		/// </summary>
		/// <value>The instance.</value>
		public static ILeaderboardsService Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new LeaderboardsService();
				}
				return _instance;
			}
		}


		/// <summary>
		/// Resets the instance.
		/// </summary>
		public static void ResetInstance()
		{
			_instance = null;
		}
		
		/// <summary>
		/// Gets or sets the scores service.
		/// </summary>
		/// <value>The scores service.</value>
		public IScoresService ScoresService { get; set; }

		/// <summary>
		/// Gets or sets the profiles service.
		/// </summary>
		/// <value>The profiles service.</value>
		public IProfilesService ProfilesService { get ; set; }

		/// <summary>
		/// Gets or sets the current leaderboard.
		/// </summary>
		/// <value>The current leaderboard.</value>
		public Leaderboard CurrentLeaderboard { get; set; }


		/// <summary>
		/// Gets the base service URI.
		/// </summary>
		/// <value>The base service URI.</value>
		protected override string BaseServiceUri {
			get { return "leaderboards"; }
		}
		
		
		// metody menu
		#region ILeaderboarsService implementation

		public void Get(Criteria criteria, Action<Leaderboard[]> callback, Action<Exception> errorCallback = null) {
			// Arguments are checked before the session, so a missing criteria or callback is
			// reported even without a session.
			if (!ValidatorTools.ArgumentIsNotNull(criteria, "criteria", errorCallback)) {
				return;
			}
			if (!ValidatorTools.ArgumentIsNotNull(callback, "callback", errorCallback)) {
				return;
			}
			if (!this.checkSession(errorCallback)) return;
			// This adds a filter to the caller's own criteria object, so a criteria reused across
			// calls already carries application_id.
			criteria.Filters.AddSimpleValueFilter("application_id", SessionsService.CurrentSession.application_id);
			this.Get(criteria, (responseText) => {
				callback(Belvinia.Entities.EntityFactory<Leaderboard>.CreateArray(responseText));
			}, errorCallback);
		}

		/// <summary>
		/// Gets a single leaderboard by name.
		/// </summary>
		/// <param name="name">Leaderboard</param>
		/// <param name="callback">Callback</param>
		/// <param name="errorCallback">Error callback</param>
		/// <param name="setAsCurrent">Should set the leaderboard as the current one</param>
		public void GetSingleByName(string name, Action<Leaderboard> callback, Action<Exception> errorCallback = null, bool setAsCurrent = false) {
			// Name lookup goes through the same filtered Get as ID lookup. Only the first match is
			// used.
			_getByUniqueField(name, "name", callback, errorCallback, setAsCurrent);
		}

		/// <summary>
		/// Gets a single leaderboard by id.
		/// </summary>
		/// <param name="id">Leaderboard</param>
		/// <param name="callback">Callback</param>
		/// <param name="errorCallback">Error callback</param>
		/// <param name="setAsCurrent">Should set the leaderboard as the current one</param>
		public void GetSingleByID(string id, Action<Leaderboard> callback, Action<Exception> errorCallback = null, bool setAsCurrent = false) {
			_getByUniqueField(id, "id", callback, errorCallback, setAsCurrent);
		}


		// CurrentLeaderboardOwner
		/// <summary>
		/// Gets the scores for current leaderboard.
		/// </summary>
		/// <param name="callback">Callback with scores</param>
		/// <param name="errorCallback">Error callback</param>
		/// <param name="limit">Maximum number of items that should be fetched</param>
		/// <param name="offset">Offset of the first item to be fetched</param>
		/// <param name="additionalProfileFields">Additional profile fields</param>
		public void GetScores(Action<Score[]> callback, Action<Exception> errorCallback = null, uint? limit = null, uint? offset = null, IEnumerable<string> additionalProfileFields = null) {
			if (!ValidatorTools.ArgumentIsNotNull(callback, "callback", errorCallback)) {
				return;
			}
			var leaderboard = this._getCurrentLeaderboardOrNullAndNotifyError(errorCallback);
			if (leaderboard != null) {
				// CurrentLeaderboard is read again here. It is the same non-null object that was
				// just checked.
				this.ScoresService.Get(CurrentLeaderboard.id, callback, errorCallback, limit, offset, additionalProfileFields);
			}
		}

		/// <summary>
		/// Gets the scores for current leaderboard.
		/// </summary>
		/// <param name="callback">Callback with scores</param>
		/// <param name="errorCallback">Error callback</param>
		/// <param name="limit">Maximum number of items that should be fetched</param>
		/// <param name="offset">Offset of the first item to be fetched</param>
		/// <param name="additionalProfileFields">Additional profile fields</param>
		/// <typeparam name="TProfile">Profile type</typeparam>
		public void GetScores<TProfile>(Action<Score<TProfile>[]> callback, Action<Exception> errorCallback = null, uint? limit = null, uint? offset = null, IEnumerable<string> additionalProfileFields = null)
		where TProfile : AbstractProfile, new() {
			if (!ValidatorTools.ArgumentIsNotNull(callback, "callback", errorCallback)) {
				return;
			}
			var leaderboard = this._getCurrentLeaderboardOrNullAndNotifyError(errorCallback);
			if (leaderboard != null) {
				this.ScoresService.Get<TProfile>(CurrentLeaderboard.id, callback, errorCallback, limit, offset, additionalProfileFields);
			}
		}

		/// <summary>
		/// Gets the friends' scores for current leaderboard.
		/// </summary>
		/// <param name="friendRelationID">Friend relation ID</param>
		/// <param name="callback">Callback with scores</param>
		/// <param name="errorCallback">Error callback</param>
		/// <param name="limit">Maximum number of items that should be fetched</param>
		/// <param name="offset">Offset of the first item to be fetched</param>
		/// <param name="additionalProfileFields">Additional profile fields</param>
		public void GetFriendsScores(string friendRelationID, Action<Score[]> callback, Action<Exception> errorCallback = null, uint? limit = null, uint? offset = null, IEnumerable<string> additionalProfileFields = null) {
			if (!ValidatorTools.StringArgumentIsNotNullOrEmpty(friendRelationID, "friendRelationID", errorCallback)) {
				return;
			}
			if (!ValidatorTools.ArgumentIsNotNull(callback, "callback", errorCallback)) {
				return;
			}
			var leaderboard = this._getCurrentLeaderboardOrNullAndNotifyError(errorCallback);
			if (leaderboard != null) {
				this.ScoresService.GetFriends(CurrentLeaderboard.id, friendRelationID, callback, errorCallback, limit, offset, additionalProfileFields);
			}
		}

		/// <summary>
		/// Gets the friends' scores for current leaderboard.
		/// </summary>
		/// <param name="friendRelationID">Friend relation ID</param>
		/// <param name="callback">Callback with scores</param>
		/// <param name="errorCallback">Error callback</param>
		/// <param name="limit">Maximum number of items that should be fetched</param>
		/// <param name="offset">Offset of the first item to be fetched</param>
		/// <param name="additionalProfileFields">Additional profile fields</param>
		/// <typeparam name="TProfile">Profile type</typeparam>
		public void GetFriendsScores<TProfile>(string friendRelationID, Action<Score<TProfile>[]> callback, Action<Exception> errorCallback = null, uint? limit = null, uint? offset = null, IEnumerable<string> additionalProfileFields = null)
		where TProfile : AbstractProfile, new() {
			if (!ValidatorTools.StringArgumentIsNotNullOrEmpty(friendRelationID, "friendRelationID", errorCallback)) {
				return;
			}
			if (!ValidatorTools.ArgumentIsNotNull(callback, "callback", errorCallback)) {
				return;
			}
			var leaderboard = this._getCurrentLeaderboardOrNullAndNotifyError(errorCallback);
			if (leaderboard != null) {
				this.ScoresService.GetFriends<TProfile>(CurrentLeaderboard.id, friendRelationID, callback, errorCallback, limit, offset, additionalProfileFields);
			}
		}

		/// <summary>
		/// Gets the score value for specified profile ID.
		/// </summary>
		/// <param name="profileID">Profile ID</param>
		/// <param name="callback">Callback with the score</param>
		/// <param name="errorCallback">Error callback</param>
		public void GetScore(string profileID, Action<Score> callback, Action<Exception> errorCallback = null) {
			if (!ValidatorTools.ArgumentIsNotNull(callback, "callback", errorCallback)) {
				return;
			}
			if (!ValidatorTools.StringArgumentIsNotNullOrEmpty(profileID, "profileID", errorCallback)) {
				return;
			}
			var leaderboard = this._getCurrentLeaderboardOrNullAndNotifyError(errorCallback);
			if (leaderboard != null) {
				this.ScoresService.Get(CurrentLeaderboard.id, profileID, callback, errorCallback);
			}
		}

		/// <summary>
		/// Gets the current profile's score for current leaderboard.
		/// </summary>
		/// <param name="callback">Callback with the score</param>
		/// <param name="errorCallback">Error callback</param>
		public void GetMyScore(Action<Score> callback, Action<Exception> errorCallback = null) {
			if (!ValidatorTools.ArgumentIsNotNull(callback, "callback", errorCallback)) {
				return;
			}
			// A missing profile is reported by ProfilesService, and GetScore is then skipped.
			var profile = this._getCurrentProfileOrNullAndNotifyError(errorCallback);
			if (profile != null) {
				this.GetScore(profile.id, callback, errorCallback);
			}
		}
		

		/// <summary>
		/// Creates a score for specified integer value using the current profile and current leaderboard.
		/// </summary>
		/// <param name="value">Integer value</param>
		/// <param name="callback">Callback with created score</param>
		/// <param name="errorCallback">Error callback</param>
		public void SubmitScore(int value, Action<Score> callback, Action<Exception> errorCallback = null) {
			// Both lookups run before either result is checked. With neither set, errorCallback
			// can be called twice.
			var leaderboard = this._getCurrentLeaderboardOrNullAndNotifyError(errorCallback);
			var profile = this._getCurrentProfileOrNullAndNotifyError(errorCallback);
			if (profile != null && leaderboard != null) {
				this.ScoresService.Submit(CurrentLeaderboard.id, profile.id, value, callback, errorCallback);
			}
		}


		/// <summary>
		/// Deletes the score of the current profile on the current leaderboard.
		/// </summary>
		/// <param name="callback">Callback notified if the task is done</param>
		/// <param name="errorCallback">Error callback</param>
		public void DeleteScore(Action callback, Action<Exception> errorCallback = null) {
			// Same double lookup as SubmitScore, so two errors are possible.
			var leaderboard = this._getCurrentLeaderboardOrNullAndNotifyError(errorCallback);
			var profile = this._getCurrentProfileOrNullAndNotifyError(errorCallback);
			if (profile != null && leaderboard != null) {
				this.ScoresService.Delete(CurrentLeaderboard.id, profile.id, callback, errorCallback);
			}
		}


		/// <summary>
		/// Obtains the number of scores within this leaderboard
		/// </summary>
		/// <param name="callback">Callback with the total number of the scores.</param>
		/// <param name="errorCallback">Error callback.</param>
		public void Count(Action<uint> callback, Action<Exception> errorCallback = null) {
			var leaderboard = this._getCurrentLeaderboardOrNullAndNotifyError(errorCallback);
			if (leaderboard != null) {
				// Here the id comes from the local leaderboard rather than from
				// CurrentLeaderboard.
				this.ScoresService.Count(leaderboard.id, callback, errorCallback);
			}
		}
		#endregion
		#region private functions

		
		
		// pomocne funkcie
		
		/// <summary>
		/// Gets the current profile or null and notify error.
		/// </summary>
		/// <returns>The current profile or null and notify error.</returns>
		/// <param name="errorCallback">Error callback.</param>
		private AbstractProfile _getCurrentProfileOrNullAndNotifyError(System.Action<System.Exception> errorCallback)
		{
			return this.ProfilesService.GetCurrentProfileOrNullAndNotifyError<AbstractProfile>(errorCallback);
		}

		/// <summary>
		/// Gets the current leaderboard or null and notify error.
		/// </summary>
		/// <returns>The current leaderboard or null and notify error.</returns>
		/// <param name="errorCallback">Error callback.</param>
		private Leaderboard _getCurrentLeaderboardOrNullAndNotifyError(System.Action<Exception> errorCallback) {
			// The error is reported, but null is still returned, so every caller must test the
			// result.
			if (CurrentLeaderboard == null) { // tu potrebujem basicly len kontrolu
				CallbackTools.NotifyError(new InvalidSDKUsageException("Current Leaderboard not set. Set current leaderboard or use score service directly."), errorCallback);
			}
			return CurrentLeaderboard;
		}


		/// <summary>
		/// Gets the single leaderboard from list and sets him as current.
		/// </summary>
		/// <param name="callback">Callback.</param>
		/// <param name="errorCallback">Error callback.</param>
		/// <param name="setAsCurrent">If set to <c>true</c> set as current.</param>
		/// <param name="leaderboards">Leaderboards.</param>
		private void _getSingleLeaderboardFromListAndSetAsCurrent(System.Action<Leaderboard> callback, System.Action<System.Exception> errorCallback, bool setAsCurrent, Leaderboard[] leaderboards) {
			// An empty result becomes UndefinedObjectException. When several leaderboards match,
			// only the first is used.
			if (leaderboards.Length < 1)
			{
				CallbackTools.NotifyError(new Belvinia.UndefinedObjectException("Leaderboard not found"), errorCallback);
				return;
			}
			if (setAsCurrent)
			{
				// CurrentLeaderboard changes only on a successful lookup with setAsCurrent true.
				this.CurrentLeaderboard = leaderboards[0];
			}
			callback(leaderboards[0]);
		}
		
		// end of pomocne funkcie
		
		
		private void _getByUniqueField(string fieldValue, string fieldName, Action<Leaderboard> callback, Action<Exception> errorCallback, bool setAsCurrent) {
			// fieldName is both the validation label and the filter key.
			if (!ValidatorTools.StringArgumentIsNotNullOrEmpty(fieldValue, fieldName, errorCallback)) {
				return;
			}
			var criteria = new Criteria();
			criteria.Filters.AddSimpleValueFilter(fieldName, fieldValue);
			// This routes through the public Get, so the session check and the application_id
			// filter apply here too.
			this.Get(criteria, new System.Action<Leaderboard[]>((Leaderboard[] leaderboards) => {
				this._getSingleLeaderboardFromListAndSetAsCurrent(callback, errorCallback, setAsCurrent, leaderboards);
			}), errorCallback);
		}
		#endregion

		/// <summary>
		/// Explicit interface member that forwards to the inherited SessionsService.
		/// </summary>
		ISessionsService ILeaderboardsService.SessionsService
		{
			get { return this.SessionsService; }
			set { this.SessionsService = value; }
		}
	}
}
