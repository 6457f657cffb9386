/*
 * Creates, lists and updates profiles under the "profiles" path through the base service, filling
 * application and account ids from settings and the current session. A lazily created shared
 * instance holds CurrentProfile. Create can set CurrentProfile from the server's reply, and the
 * id-less Update and GetCurrentProfileOrNullAndNotifyError read it. A profile must therefore be
 * created with setAsMyProfile, or assigned, before those calls.
 */
using System;
using Belvinia.Entities;
using Belvinia.Tools;

namespace Belvinia.Services
{
	public class ProfilesService : BelviniaService, IProfilesService
	{
		public const string DEFAULT_INVENTORY_ID_PROPERTY_FIELD_NAME = "inventory_id";

		/// <summary>
		/// Always replaces the session and relations services with their shared instances. They can
		/// be swapped afterwards through the property setters.
		/// </summary>
		public ProfilesService() {
			SessionsService = Belvinia.Services.SessionsService.Instance;
			RelationsService = Belvinia.Services.RelationsService.Instance;
		}

		private static IProfilesService _instance = null;

		public static IProfilesService Instance {
			get {
				if(ProfilesService._instance == null) {
					ProfilesService._instance = new ProfilesService();
				}
				return ProfilesService._instance;
			}
		}

		/// <summary>
		/// Drops the shared instance; the next Instance access builds a fresh one with
		/// CurrentProfile unset.
		/// </summary>
		public static void ResetInstance()
		{
			_instance = null;
		}

		public AbstractProfile CurrentProfile { get; set; }

		public IRelationsService RelationsService { get; set; }

		#region implemented abstract members of BelviniaService
		protected override string BaseServiceUri {
			get { return "profiles"; }
		}
		#endregion

		#region Public IProfilesService implementation

		public void Create<TProfile>(TProfile profile, Action<TProfile> callback = null, Action<Exception> errorCallback = null, bool setAsMyProfile = false) where TProfile : AbstractProfile, new()
		{
			Create<TProfile, TProfile>(profile, callback, errorCallback, setAsMyProfile);
		}

		/// <summary>
		/// Overwrites the profile's application and account ids, then creates it through the base
		/// Create. The session check must come first because the stamping reads CurrentSession. The
		/// reply is parsed as TProfileReturned, which may differ from the type sent.
		/// </summary>
		public void Create<TProfile, TProfileReturned>(TProfile profile, Action<TProfileReturned> callback = null, Action<Exception> errorCallback = null, bool setAsMyProfile = false) where TProfile : AbstractProfile, new() where TProfileReturned : AbstractProfile, new()
		{
			if(!ValidatorTools.ArgumentIsNotNull(profile, "profile", errorCallback)) {
				return;
			}
			if (!checkSession(errorCallback)) {
				return;
			}
			this._fillCommonProfileEntityFields (profile, errorCallback);
			Action<string> createCallback = this._constructCreateProfileCallback (callback, setAsMyProfile);
			base.Create (profile, createCallback, errorCallback);
		}

		/// <summary>
		/// Lists the current account's profiles: adds an account_id filter from the session, then
		/// the criteria overload adds application_id.
		/// </summary>
		public void Get<TProfile>(Action<TProfile[]> callback, Action<Exception> errorCallback = null) where TProfile : AbstractProfile, new()
		{
			if(!ValidatorTools.ArgumentIsNotNull(callback, "callback", errorCallback)) {
				return;
			}
			if (!checkSession(errorCallback)) {
				return;
			}
			Criteria criteria = new Criteria ();
			criteria.Filters ["account_id"] = new Criteria.Filter { Value = SessionsService.CurrentSession.account_id };

			this.Get(criteria, callback, errorCallback);
		}

		public void Get<TProfile>(Criteria criteria, Action<TProfile[]> callback, Action<Exception> errorCallback = null) where TProfile : AbstractProfile, new()
		{
			if(!ValidatorTools.ArgumentIsNotNull(criteria, "criteria", errorCallback)) {
				return;
			}
			if(!ValidatorTools.ArgumentIsNotNull(callback, "callback", errorCallback)) {
				return;
			}
			if (!checkSession(errorCallback)) {
				return;
			}
			// Replaces any application_id filter the caller set and changes the passed criteria
			// object itself. The name matches DefaultDomainUrlParameter, which the base Get
			// consults when building the path.
			criteria.Filters["application_id"] = new Criteria.Filter { Value = Settings.ApplicationID };

			Get(criteria, responseText => {
                callback(EntityFactory<TProfile>.CreateArray(responseText));
			}, errorCallback);
		}


        /// <summary>
        /// Updates the profile held in CurrentProfile, reporting InvalidSDKUsageException when none
        /// is set.
        /// </summary>
        public void Update<TProfile>(TProfile updateCriteria, System.Action<System.Exception> errorCallback = null, System.Action callback = null) where TProfile : Belvinia.Entities.AbstractProfile, new()
        {
            if (this.CurrentProfile == null)
            {
                CallbackTools.NotifyError(new InvalidSDKUsageException("Current profile not set."), errorCallback);
                return;
            }
            this.Update<TProfile>(this.CurrentProfile.id, updateCriteria, errorCallback, callback);
        }

		public void Update<TProfile>(string id, TProfile updateCriteria, Action<Exception> errorCallback = null, Action callback = null) where TProfile : AbstractProfile, new()
		{
			if(!ValidatorTools.StringArgumentIsNotNullOrEmpty(id, "id", errorCallback)) {
				return;
			}
			if(!ValidatorTools.ArgumentIsNotNull(updateCriteria, "updateCriteria", errorCallback)) {
				return;
			}

			// Calls the base entity Update with no domain parameter. That method checks the
			// session and sends the id in both the path and the body.
			Update (id, updateCriteria, errorCallback, null, callback);
		}
		#endregion

		#region Private utilities
		private void _fillCommonProfileEntityFields(AbstractProfile profile, Action<Exception> errorCallback)
		{
			profile.application_id = Settings.ApplicationID;
			profile.account_id = SessionsService.CurrentSession.account_id;
		}

		/// <summary>
		/// Returns null when there is neither a callback nor a profile to store, so the base skips
		/// reading the reply. Otherwise the parsed profile is stored first, if requested, then
		/// passed to callback.
		/// </summary>
		private Action<string> _constructCreateProfileCallback<TProfile>(Action<TProfile> callback, bool setAsMyProfile) where TProfile : AbstractProfile, new()
		{
			Action<string> createCallback = null;
			if(callback != null || setAsMyProfile)
			{
				createCallback = (string text) => {

					TProfile created = EntityFactory<TProfile>.Create(text);

					if(setAsMyProfile) {
						CurrentProfile = created;
					}

					if(callback != null) {
						callback(created);
					}
				};
			}
			return createCallback;
		}

		/// <summary>
		/// Convinent method that implements basic validation and error notification if current profile is not set.
		/// </summary>
		public TProfile GetCurrentProfileOrNullAndNotifyError<TProfile>(Action<Exception> errorCallback) where TProfile : AbstractProfile
		{
			// Reports a missing profile but still returns, yielding null in that case. A
			// CurrentProfile of an incompatible type makes the cast throw InvalidCastException.
			if(CurrentProfile == null) {
				CallbackTools.NotifyError(new InvalidSDKUsageException("Current Profile not set. Set current profile or use score service directly."), errorCallback);
			}
			return (TProfile)CurrentProfile;
		}
		#endregion

        #region Private API

        /// <summary>
        /// Explicit interface property that reads and writes the inherited SessionsService, so
        /// assigning it changes this instance's session checks.
        /// </summary>
        ISessionsService IProfilesService.SessionsService
        {
            get
            {
                return this.SessionsService;
            }
            set
            {
                this.SessionsService = value;
            }
        }

        #endregion
    }
}
