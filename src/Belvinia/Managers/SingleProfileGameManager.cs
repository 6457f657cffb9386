/** SingleProfileGameManager.cs
 * 
 * This file describes a Unity-friendly interface to our game manager, to simplify
 * the integration works with Belvinia.
 */

using System;

using Belvinia.Entities;
using Belvinia.Services;

namespace Belvinia.Managers
{
    /// <summary>
    /// This is a Unity-friendly interface to our game manager, which attempts to flatten
    /// the API and orient it closer towards game logic, while making more comments available.
    /// 
    /// This class is used as a singleton. You can access the singleton instance through
    /// 'Belvinia.Managers.SingleProfileGameManager&lt;MyProfile&gt;.Instance'.
    /// </summary>
	public class SingleProfileGameManager<TProfile> : ISingleProfileGameManager<TProfile> where TProfile : AbstractProfile, new()
	{
		//--------------------------------------
		// Initializations
		//--------------------------------------

        private static ISingleProfileGameManager<TProfile> _instance;

		/// <summary>
		/// Defaults: new profiles use template "PT_STANDARD" and name "Player"; change before
		/// CreateNew to override.
		/// </summary>
		public SingleProfileGameManager ()
		{
			AccountsService = Belvinia.Services.AccountsService.Instance;
			SessionsService = Belvinia.Services.SessionsService.Instance;
			ProfilesService = Belvinia.Services.ProfilesService.Instance;
			InventoryService = Belvinia.Services.InventoryService.Instance;
			ProfileTemplateResourceLabel = "PT_STANDARD";
			ProfileName = "Player";
		}
		
		//--------------------------------------
		// Events
		//--------------------------------------

        /// <see cref="Belvinia.Managers.ISingleProfileGameManager.OnBeforeNewProfileCreated"/>
		public event OnBeforeNewProfileCreatedEventHandler OnBeforeNewProfileCreated;

		//--------------------------------------
		// Properties
		//--------------------------------------

        /// <see cref="Belvinia.Managers.ISingleProfileGameManager.Instance"/>
        public static ISingleProfileGameManager<TProfile> Instance {
			// Lazy and not thread-safe; each TProfile type gets its own instance since static
			// fields are per closed generic type.
			get {
				if (SingleProfileGameManager<TProfile>._instance == null) {
					SingleProfileGameManager<TProfile>._instance = new SingleProfileGameManager<TProfile> ();
				}
				return SingleProfileGameManager<TProfile>._instance;
			}
		}

        /// <see cref="Belvinia.Managers.ISingleProfileGameManager.ResetInstance"/>
        public static void ResetInstance ()
        {
            SingleProfileGameManager<TProfile>._instance = null;
        }

        /// <see cref="Belvinia.Managers.ISingleProfileGameManager.MyProfile"/>
        public TProfile MyProfile
		{
			// Re-read from ProfilesService on every access, so it may be null, and notifies an
			// error when it is.
			get { return ProfilesService.GetCurrentProfileOrNullAndNotifyError<TProfile>(null); }
		}

        /// <see cref="Belvinia.Managers.ISingleProfileGameManager.MyAccount"/>
        public Account MyAccount 
        {
            get { return AccountsService.CurrentAccount; }
        }
        
        /// <see cref="Belvinia.Managers.ISingleProfileGameManager.MyInventory"/>
        public Inventory.ItemsCollection MyInventory { get; private set; }

        /// <see cref="Belvinia.Managers.ISingleProfileGameManager.IsAuthenticated"/>
        public bool IsAuthenticated { get; set; }



        /// <see cref="Belvinia.Managers.ISingleProfileGameManager.AccountsService"/>
        public IAccountsService AccountsService { get; set; }
        
        /// <see cref="Belvinia.Managers.ISingleProfileGameManager.SessionsService"/>
        public ISessionsService SessionsService { get; set; }

        /// <see cref="Belvinia.Managers.ISingleProfileGameManager.ProfilesService"/>
        public IProfilesService ProfilesService { get; set; }

        /// <see cref="Belvinia.Managers.ISingleProfileGameManager.InventoryService"/>
        public IInventoryService InventoryService { get; set; }

        /// <see cref="Belvinia.Managers.ISingleProfileGameManager.ProfileTemplateResourceLabel"/>
        public string ProfileTemplateResourceLabel { get; set; }

        /// <see cref="Belvinia.Managers.ISingleProfileGameManager.ProfileName"/>
        public string ProfileName { get; set; }

		//--------------------------------------
		// Public Methods
		//--------------------------------------

        /// <see cref="Belvinia.Managers.ISingleProfileGameManager.CreateNew"/>
        public void CreateNew(string emailAddress, string password, string fullName, Action callback, Action<Exception> errorCallback = null)
		{

			// Parameter - 'emailAddress', 'password', and 'fullName'
			if ( !ValidatorTools.StringArgumentIsNotNullOrEmpty(emailAddress, "emailAddress", errorCallback ) ||
				 !ValidatorTools.StringArgumentIsNotNullOrEmpty(password, "password", errorCallback ) ||
				 !ValidatorTools.StringArgumentIsNotNullOrEmpty(fullName, "fullName", errorCallback ) )
				return;
			
			// Parameter - 'callback'
			if ( !ValidatorTools.ArgumentIsNotNull(callback, "callback", errorCallback ) )
				return;

			// Account creation does not log in; _onFirstLogin logs in before creating the profile,
			// which needs a session.
			AccountsService.Create(new Account(){email_address = emailAddress, password = password, fullname = fullName}, delegate(Account account) {

				//Then continue, otherwise initializing the account and profile
				//Notice that the order of this matters and there's an additional step in there for login
				_onFirstLogin( emailAddress, password, ()=>{
					// Set only after login, profile and inventory all succeeded; a failure at any
					// step leaves it false.
					IsAuthenticated = true;
					callback();
				}, errorCallback);
			}, errorCallback, true);
		}

        /// <see cref="LogIn"/>
        public void LogIn(string emailAddress, string password, Action callback, Action<Exception> errorCallback = null )
		{
			// Parameter - 'emailAddress', 'password'
			if ( !ValidatorTools.StringArgumentIsNotNullOrEmpty(emailAddress, "emailAddress", errorCallback ) ||
			     !ValidatorTools.StringArgumentIsNotNullOrEmpty(password, "password", errorCallback ) )
				return;		
			
			// Parameter - 'callback'
			if ( !ValidatorTools.ArgumentIsNotNull(callback, "callback", errorCallback ) )
				return;

			//Initialize the session by logging in
            Belvinia.Entities.LoginData loginData = new Belvinia.Entities.LoginData { email_address = emailAddress, password = password };
			// Existing account: the profile is looked up instead of created.
			SessionsService.Login( loginData, (Session session)=>{

				//Then continue
				_onNextLogin(()=>{
					IsAuthenticated = true;
					callback();
				}, errorCallback);
				
			}, errorCallback);
		}		

        /// <see cref="Belvinia.Managers.ISingleProfileGameManager.RefreshInventory"/>
        public void RefreshInventory(Action callback, Action<Exception> errorCallback = null)
		{
			// Parameter - 'callback'
			if ( !ValidatorTools.ArgumentIsNotNull(callback, "callback", errorCallback ) )
				return;

			//If not authenticated, notify an error
			if (!IsAuthenticated) {
				// Checks only the local flag, not whether the session is still valid.
				CallbackTools.NotifyError(new InvalidSDKUsageException( "Not Authenticated. Call LogIn/CreateNew first" ), errorCallback );
			
			} else {
				_refreshInventory(callback, errorCallback);
			}
		}

        /// <see cref="Belvinia.Managers.ISingleProfileGameManager.RefreshProfile"/>
        public void RefreshProfile(Action callback, Action<Exception> errorCallback = null)
		{

			// Parameter - 'callback'
			if ( !ValidatorTools.ArgumentIsNotNull(callback, "callback", errorCallback ) )
				return;

			//If we're not authenticated, notify an error and get out.
			if (!IsAuthenticated) {
				CallbackTools.NotifyError(new InvalidSDKUsageException( "Not Authenticated. Call LogIn/CreateNew first" ), errorCallback );
			} else {
				_refreshProfile(callback, errorCallback);
			}
		}

        /// <see cref="Belvinia.Managers.ISingleProfileGameManager.SaveProfile"/>
        public void SaveProfile(TProfile changes, Action callback, Action<Exception> errorCallback = null)
		{
			// Parameter - 'changes'
			if ( !ValidatorTools.ArgumentIsNotNull(changes, "changes", errorCallback ) )
				return;

			// Parameter - 'callback'
			if ( !ValidatorTools.ArgumentIsNotNull(callback, "callback", errorCallback ) )
				return;

			//If we're not authenticated, notify an error and get out.
			if (!IsAuthenticated) {
				CallbackTools.NotifyError(new InvalidSDKUsageException("Not Authenticated. Call LogIn/CreateNew first"), errorCallback);

			} else {
				
				// The errorCallback comes before the success callback in this Update overload.
				ProfilesService.Update<TProfile>( changes, errorCallback, callback);
			}
		}

        /// <see cref="Belvinia.Managers.ISingleProfileGameManager.IsMyProfile"/>
        public bool IsMyProfile(string profileID)
		{
			// Reads MyProfile twice, each of which may notify an error when no profile is current.
			return (MyProfile != null && MyProfile.id == profileID);
		}

		//--------------------------------------
		// Private Methods
		//--------------------------------------
		
		private void _onFirstLogin( string emailAddress, string password, Action callback, Action<Exception> errorCallback )
		{
			//Initialize the session by logging in
            Belvinia.Entities.LoginData loginData = new Belvinia.Entities.LoginData { email_address = emailAddress, password = password };
			// Assumes a brand new account with no profiles, so one is created without looking.
			SessionsService.Login(loginData, (Session session)=>{
			
				//Create our profile. Because we're SPGM, we assume the user has zero profiles and simply
				//go ahead and create one.
				_createProfileAndSetAsCurrent(callback, errorCallback);
				
			}, errorCallback);				
		}

		/// <summary>
		/// Used both for new accounts and for logins that find no profile.
		/// </summary>
		private void _createProfileAndSetAsCurrent(Action callback, Action<Exception> errorCallback)
		{
			//Create our profile, which fits the generic parameters.
			var profile = new TemplatedProfile() { name = ProfileName, profile_template = ProfileTemplateResourceLabel };

			//If the caller asked to use a callback, pass it through
            if (OnBeforeNewProfileCreated != null)
            {
                // The handler's return value replaces the properties; returning null sends none.
                profile.properties = OnBeforeNewProfileCreated(new PropertyCollection());
            }

            // Parameter - 'profile'
            ProfilesService.Create<TemplatedProfile, TProfile>( profile, delegate(TProfile newProfile) {
				
				//Then continue
				_refreshInventory( callback, errorCallback );
				
			}, errorCallback, true );
		}
		
		/// <summary>
		/// Order matters: profile first so the inventory refresh runs with a current profile.
		/// </summary>
		private void _onNextLogin( Action callback, Action<Exception> errorCallback )
		{
			//Refresh the profile first
			_refreshProfile(()=>{
				
				//Then perform the inventory refresh
				_refreshInventory(callback, errorCallback);
				
			}, errorCallback);
		}

		/// <summary>
		/// Uses the first returned profile; an empty array means none exists, so one is created.
		/// </summary>
		private void _onProfilesRefreshed(TProfile[] profiles, Action callback, Action<Exception> errorCallback )
		{
			try {

				// The callback is inside the try, so an IndexOutOfRangeException thrown by it
				// would also trigger profile creation.
				ProfilesService.CurrentProfile = profiles[0];
				callback();

			} catch (System.IndexOutOfRangeException) {
				_createProfileAndSetAsCurrent(callback, errorCallback);
			}
		}

		private void _onInventoryRefreshed(Inventory.ItemsCollection items, Action callback)
		{
			//Callback and we're complete
			MyInventory = items;
			callback();
		}

        /// <summary>
        /// The inventory is stored only on success; on failure MyInventory keeps its previous
        /// value.
        /// </summary>
        private void _refreshInventory(Action callback, Action<Exception> errorCallback = null)
		{
			InventoryService.GetMyInventory(delegate(Inventory.ItemsCollection items) {

                _onInventoryRefreshed(items, callback);

            }, errorCallback);
		}

		private void _refreshProfile (Action callback, Action<Exception> errorCallback = null)
		{
			var criteria = new Criteria();
			// Only the profile with ord 0 of the session's account is requested; needs an active
			// session.
			criteria.Filters.AddSimpleValueFilter("ord", 0 );
			criteria.Filters.AddSimpleValueFilter("account_id", SessionsService.CurrentSession.account_id );
			ProfilesService.Get<TProfile>(criteria, (TProfile[] profiles)=>{ 
				_onProfilesRefreshed(profiles, callback, errorCallback); 
			}, errorCallback);
		}
	}
}
