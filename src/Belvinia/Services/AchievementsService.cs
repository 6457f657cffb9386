using System;
using System.Collections.Generic;
using Belvinia.Entities;

namespace Belvinia.Services
{
	/// <summary>
	/// Allows players to get their achievements, list their progress and update it, if applicable.
	/// </summary>
	public class AchievementsService : BelviniaService, IAchievementsService
	{
		/// <summary>
		/// Achievements service instance.
		/// </summary>
		private static IAchievementsService _instance;

		/// <summary>
		/// Initializes a new instance using the shared sessions and profiles services.
		/// </summary>
		public AchievementsService()
		{
			this.SessionsService = Belvinia.Services.SessionsService.Instance;
			// The profiles service is captured once, in the same way as the sessions service.
			this.ProfilesService = Belvinia.Services.ProfilesService.Instance;
		}

		/// <summary>
		/// Gets achievements service instance.
		/// Uses singleton pattern.
		/// </summary>
		public static IAchievementsService Instance
		{
			get
			{
				if (_instance == null) { _instance = new AchievementsService(); }
				return _instance;
			}
		}

		/// <summary>
		/// Resets achievements service instance.
		/// </summary>
		public static void ResetInstance()
		{
			_instance = null;
		}
			
		/// <summary>
		/// Gets or sets profiles service.
		/// </summary>
		/// <value>The profiles service.</value>
		public IProfilesService ProfilesService { get; set; }

		/// <summary>
		/// Gets the base service URI.
		/// </summary>
		/// <value>The base service URI.</value>
		protected override string BaseServiceUri
		{
			// Both placeholders are filled from filters or the session when the URL is built;
			// application_id can also come from the current session.
			get { return "profiles/{application_id}/{id}/achievements"; }
		}

		/// <summary>
		/// Gets achievements for current profile.
		/// </summary>
		/// <param name="callback">Callback.</param>
		/// <param name="errorCallback">Error callback.</param>
		public void Get(Action<AchievementProgress> callback, Action<Exception> errorCallback = null)
		{
			// When there is no current profile the helper has already notified the error, so this
			// only returns.
			var profile = this.ProfilesService.GetCurrentProfileOrNullAndNotifyError<Profile>(errorCallback);
			if (profile == null) { return; }
			Get(profile.id, callback, errorCallback);
		}

		/// <summary>
		/// Gets achievements by specified profile ID.
		/// </summary>
		/// <param name="profileID">Profile ID.</param>
		/// <param name="callback">Callback.</param>
		/// <param name="errorCallback">Error callback.</param>
		public void Get(string profileID, Action<AchievementProgress> callback, Action<Exception> errorCallback = null)
		{
			if (!checkSession(errorCallback))
			{
				return;
			}
			// The checks run in this order: session, then profile ID, then callback. Only the
			// first failure is reported.
			if (!ValidatorTools.StringArgumentIsNotNullOrEmpty(profileID, "profileID", errorCallback))
			{
				return;
			}
			if (!ValidatorTools.ArgumentIsNotNull(callback, "callback", errorCallback))
			{
				return;
			}
			var criteria = new Criteria();
			// The application ID comes from the session, not from Settings, unlike in the
			// application states service.
			criteria.Filters.AddSimpleValueFilter("application_id", SessionsService.CurrentSession.application_id);
			criteria.Filters.AddSimpleValueFilter("id", profileID);
			Get(criteria, (text) =>
				{
					callback(EntityFactory<AchievementProgress>.Create(text));
				}, errorCallback);
		}

		/// <summary>
		/// Updates the current profile's progress.
		/// </summary>
		/// <param name="progress">Progress.</param>
		/// <param name="errorCallback">Error callback.</param>
		/// <param name="callback">Callback.</param>
		public void Update(AchievementProgress.ProgressCollection progress, Action<Exception> errorCallback = null, Action callback = null)
		{
			// As in Get, a missing profile has already been reported to errorCallback.
			var profile = this.ProfilesService.GetCurrentProfileOrNullAndNotifyError<Profile>(errorCallback);
			if (profile == null) { return; }
			Update(profile.id, progress, errorCallback, callback);
		}

		/// <summary>
		/// Updates the progress for the profile with specified ID.
		/// </summary>
		/// <param name="profileID">Profile ID.</param>
		/// <param name="progress">Progress.</param>
		/// <param name="errorCallback">Error callback.</param>
		/// <param name="callback">Callback.</param>
		public void Update(string profileID, AchievementProgress.ProgressCollection progress, Action<Exception> errorCallback = null, Action callback = null)
		{
			if (!checkSession(errorCallback))
			{
				return;
			}
			if (!ValidatorTools.StringArgumentIsNotNullOrEmpty(profileID, "profileID", errorCallback))
			{
				return;
			}
			if (!ValidatorTools.ArgumentIsNotNull(progress, "progress", errorCallback))
			{
				return;
			}
			var criteriaDictionary = new Dictionary<string, AchievementProgress.ProgressCollection>();
			// The server expects the progress wrapped under a "progress" key.
			criteriaDictionary.Add("progress", progress);
			string jsonString = JSONConverter.ToJSON(criteriaDictionary);
			// The session application ID is passed as the domain parameter to fill the
			// application_id placeholder.
			Update(profileID, jsonString, errorCallback, this.SessionsService.CurrentSession.application_id, callback);
		}
	}
}
