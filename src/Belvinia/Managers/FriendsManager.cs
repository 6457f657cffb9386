using System;
using System.Collections.Generic;

using Belvinia.Entities;
using Belvinia.Services;

namespace Belvinia.Managers
{
	/// This class is used as a singleton. The main way you reference the Friends system is through this one. <b>You can access the singleton instance through 'Belvinia.Managers.FriendsManager.Instance'.</b>
	public class FriendsManager : IFriendsManager
	{
		//--------------------------------------
		// Constants
		//--------------------------------------

		public const string DEFAULT_RELATION_ID_PROFILE_FIELD_NAME = "friend_relation_id";

		//--------------------------------------
		// Initialization
		//--------------------------------------

		private static IFriendsManager _instance;

		/// <summary>
		/// Subscribing here is what makes a newly created relation get its ID written to the
		/// current profile before the caller's callback runs.
		/// </summary>
		public FriendsManager ()
		{
			// Both dependencies are settable afterwards, so tests can swap in other services.
			ProfilesService = Belvinia.Services.ProfilesService.Instance;
			RelationsManager = new RelationsManager<Entities.Friend> ();
			RelationsManager.OnNewRelationCreated += _onNewRelationCreated;
		}

		//--------------------------------------
		// IFriendsManager Members
		//--------------------------------------

		/// <see cref="Belvinia.Managers.IFriendsManager.Instance"/>
		public static IFriendsManager Instance {
			get {
				// Lazily created and not thread-safe; ResetInstance clears it so the next access
				// builds a fresh manager.
				if (_instance == null) {
					_instance = new FriendsManager ();
				}
				return _instance;
			}
		}

		/// <see cref="Belvinia.Managers.IFriendsManager.ResetInstance"/>
		public static void ResetInstance ()
		{
			_instance = null;
		}

		/// <see cref="Belvinia.Managers.IFriendsManager.RelationsManager"/>
		public IRelationsManager<Entities.Friend> RelationsManager { get; set; }

		/// <see cref="Belvinia.Managers.IFriendsManager.ProfilesService"/>
		public IProfilesService ProfilesService { get; set; }

		/// <see cref="Belvinia.Managers.IFriendsManager.RelationsService"/>
		public IRelationsService RelationsService {
			get { return RelationsManager.RelationsService; }
			set { RelationsManager.RelationsService = value; }
		}

		/// <see cref="Belvinia.Managers.IFriendsManager.CurrentRelationID"/>
		public string CurrentRelationID {
			get { return RelationsManager.CurrentRelationID; }
			set { RelationsManager.CurrentRelationID = value; }
		}

		/// <see cref="Belvinia.Managers.IFriendsManager.GetFriendRelationFromCurrentProfile"/>
		public string GetFriendRelationFromCurrentProfile (Action<Exception> errorCallback = null)
		{
			// Returns empty when no relation has been created yet, and null on error;
			// RelationsManager treats null as "do nothing", so an error here makes the following
			// call a no-op.
			Entities.AbstractProfile currentProfile = ProfilesService.CurrentProfile;

			//If there's no current profile, notify an error indicating the caller should set this
			if (currentProfile != null) {

				//Try-catch looking for the friend relation ID property
				try {
					// Read from the profile's key-value properties under the fixed field name,
					// which _onNewRelationCreated writes.
					var friendRelationID = currentProfile.GetKeyValueProperty<String> (DEFAULT_RELATION_ID_PROFILE_FIELD_NAME);

					//If it's not there return an empty string
					if (friendRelationID == null) {
						return string.Empty;
					} 

					//Otherwise return it
					return friendRelationID;

				} catch (KeyNotFoundException) {

					//This happens if the current profile does not have an indication for what friend relation
					//we currently have. It may be okay; we may just not have created one yet. In this case we'll return
					//empty, but we won't return null, since we're returning what we CAN return.
					return string.Empty;

				} catch (InvalidCastException) {
				
					//This might happen if the user tried to set their Friend Relation ID to something other than a string.
					//Don't do this. If that does happen, we'll notify an error.
					CallbackTools.NotifyError<Exception> (new InvalidArgumentException ("Friend Relation ID set in current profile is not a string."), errorCallback);
					// Null rather than empty so callers don't mistake a bad value for "no relation
					// yet".
					return null;

				}
			} else {

				//Notify the caller of an invalid SDK usage
				CallbackTools.NotifyError<Exception> (new InvalidSDKUsageException ("CurrentProfile not set in ProfilesService."), errorCallback);
				return null;
			}
		}

		/// <see cref="Belvinia.Managers.IFriendsManager.Get"/>
		public void Get (Action<Entities.Friend[]> callback, Action<Exception> errorCallback = null)
		{
			//Callback is mandatory
			if (!ValidatorTools.ArgumentIsNotNull (callback, "callback", errorCallback))
				return;

			// The relation ID is re-read from the profile before every call so a profile change or
			// re-login is always picked up.
			CurrentRelationID = GetFriendRelationFromCurrentProfile (errorCallback);
			RelationsManager.Get (callback, errorCallback);
		}

		/// <see cref="Belvinia.Managers.IFriendsManager.Add"/>
		public void Add (String friendProfileID, Action<Entities.Friend> callback, Action<Exception> errorCallback = null)
		{
			// Parameter - 'friendProfileID'
			if (!ValidatorTools.StringArgumentIsNotNullOrEmpty (friendProfileID, "friendProfileID", errorCallback))
				return;
			// Parameter - 'callback'
			if (!ValidatorTools.ArgumentIsNotNull (callback, "callback", errorCallback))
				return;
			CurrentRelationID = GetFriendRelationFromCurrentProfile (errorCallback);
			RelationsManager.Add (friendProfileID, callback, errorCallback);
		}

		/// <see cref="Belvinia.Managers.IFriendsManager.AddMultiple"/>
		public void AddMultiple (IEnumerable<String> friendProfileIDs, Action<Entities.Friend[]> callback, Action<Exception> errorCallback = null)
		{
			// Parameter - 'friendProfileIDs'
			if (!ValidatorTools.EnumerableArgumentIsNotNullOrEmpty (friendProfileIDs, "friendProfileIDs", errorCallback))
				return;
			
			// Parameter - 'callback'
			if (!ValidatorTools.ArgumentIsNotNull (callback, "callback", errorCallback))
				return;
			
			CurrentRelationID = GetFriendRelationFromCurrentProfile (errorCallback);
			RelationsManager.AddMultiple (friendProfileIDs, callback, errorCallback);
		}

		/// <see cref="Belvinia.Managers.IFriendsManager.Remove"/>
		public void Remove (String friendProfileID, System.Action callback = null, Action<Exception> errorCallback = null)
		{
			// Parameter - 'friendProfileID'
			if (!ValidatorTools.StringArgumentIsNotNullOrEmpty (friendProfileID, "friendProfileID", errorCallback))
				return;
			
			CurrentRelationID = GetFriendRelationFromCurrentProfile (errorCallback);
			RelationsManager.Remove (friendProfileID, callback, errorCallback);
		}

		/// <see cref="Belvinia.Managers.IFriendsManager.Synchronize"/>
		public void Synchronize (IEnumerable<String> friendProfileIDs, System.Action callback = null, Action<Exception> errorCallback = null)
		{
			// Parameter - 'friendProfileIDs'
			if (!ValidatorTools.ArgumentIsNotNull (friendProfileIDs, "friendProfileIDs", errorCallback))
				return;

			// No relation ID refresh here; Synchronize relies on the ID set by an earlier call or
			// the one RelationsManager already holds.
			RelationsManager.Synchronize (friendProfileIDs, callback, errorCallback);
		}

		//--------------------------------------
		// Private Methods
		//--------------------------------------

		private void _onNewRelationCreated (Entities.Friend returnedFriend, Action<Entities.Friend> callback, Action<Exception> errorCallback)
		{
			// Only the relation ID property is sent, so the update touches no other profile
			// fields.
			var updatedProfileObject = new Entities.Profile ();
			updatedProfileObject.properties = new PropertyCollection ();
			updatedProfileObject.properties [FriendsManager.DEFAULT_RELATION_ID_PROFILE_FIELD_NAME] = returnedFriend.relation_id;

			// The local profile is updated only after the server accepts, keeping the two in step;
			// on failure the caller's callback is never called.
			ProfilesService.Update<Entities.Profile> (updatedProfileObject, errorCallback, () => {
				ProfilesService.CurrentProfile.SetKeyValueProperty<String> (DEFAULT_RELATION_ID_PROFILE_FIELD_NAME, returnedFriend.relation_id);
				callback (returnedFriend);

			});
		}
	}
}
