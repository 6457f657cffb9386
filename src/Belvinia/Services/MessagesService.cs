using System;
using Belvinia.Entities;
using Belvinia.Request;

namespace Belvinia.Services
{
	/// <summary>
	/// Messages service.
	/// </summary>
	public class MessagesService
		: BelviniaService
		, IMessagesService
	{
		/// <summary>
		/// Created on first read of Instance and cleared by ResetInstance.
		/// </summary>
		private static IMessagesService _instance = null;

		/// <summary>
		/// Initializes a new instance of the <see cref="Belvinia.Services.MessagesService"/> class.
		/// </summary>
		public MessagesService()
			: base()
		{
			this.ProfilesService = Belvinia.Services.ProfilesService.Instance;
			this.SessionsService = Belvinia.Services.SessionsService.Instance;
		}

		/// <summary>
		/// Gets the instance.
		/// </summary>
		/// <value>The instance.</value>
		public static IMessagesService Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new MessagesService();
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
		/// Gets or sets the profiles service.
		/// </summary>
		/// <value>The profiles service.</value>
		public IProfilesService ProfilesService { get; set; }


		/// <summary>
		/// Gets the base service URI.
		/// </summary>
		/// <value>The base service URI.</value>
		protected override string BaseServiceUri {
			get { return "messages"; }
		}

		
		// IMessagesService
		
		/// <summary>
		/// Create the specified msg, callback and errorCallback. Check session validity and add default values, remaining is the same as this class create method.
		/// </summary>
		/// <param name="msg">Message.</param>
		/// <param name="callback">Callback.</param>
		/// <param name="errorCallback">Error callback.</param>
		public virtual void Create(Message msg, Action<Message> callback, Action<Exception> errorCallback = null) {
			// Only this overload checks the session. The string overload skips this check.
			if (!checkSession(errorCallback)) return;
			// This fills sender and application_id on the caller's message object itself.
			_addDefaultValues(msg);
			// With a null callback this passes a null response handler, so the reply is never
			// parsed.
			this.Create(msg, _constructCreateMessageCallback(callback), errorCallback);
		}

		/// <summary>
		/// Create the specified destination, body, callback and errorCallback. Remaining is the same as this class create method.
		/// </summary>
		/// <param name="destination">Destination.</param>
		/// <param name="body">Body.</param>
		/// <param name="callback">Callback.</param>
		/// <param name="errorCallback">Error callback.</param>
		public void Create(string destination, string body, Action<Message> callback, Action<Exception> errorCallback = null) {
			// Destination is validated before body, and the first failure stops the call.
			if (!ValidatorTools.StringArgumentIsNotNullOrEmpty(destination, "destination", errorCallback)) {
				return;
			}
			if (!ValidatorTools.StringArgumentIsNotNullOrEmpty(body, "body", errorCallback)) {
				return;
			}
			var msg = new Message();
			msg.destination = destination;
			msg.body = body;
			this._addDefaultValues(msg);
			this.Create(msg, _constructCreateMessageCallback(callback), errorCallback);
		}
		
		/// <summary>
		/// Gets all messages for the current profile.
		/// </summary>
		/// <param name="callback">Callback with the list of messages.</param>
		/// <param name="errorCallback">Error callback.</param>
		public void GetMyMessages(Action<Message[]> callback, Action<Exception> errorCallback = null) {
			var profile = this.ProfilesService.CurrentProfile;
			// A missing profile is reported as InvalidSDKUsageException, not through
			// ProfilesService.
			if (ReferenceEquals(profile, null)) {
				CallbackTools.NotifyError(new InvalidSDKUsageException("Profile not selected"), errorCallback);
				return;
			}
			if (!ReferenceEquals(profile, null)) {
				if (!ValidatorTools.StringArgumentIsNotNullOrEmpty(profile.id, " profile's id", errorCallback)) {
					return;
				}
			}
			var criteria = new Criteria();
			// Messages are selected by destination equal to the current profile's ID.
			criteria.Filters["destination"] = new Criteria.Filter { Value = this.ProfilesService.CurrentProfile.ID };
			this.Get(criteria, callback, errorCallback);
		}
		#region private Messages functions
		/// <summary>
		/// Get the specified criteria, callback and errorCallback.
		/// </summary>
		/// <param name="criteria">Criteria.</param>
		/// <param name="callback">Callback.</param>
		/// <param name="errorCallback">Error callback.</param>
		public void Get(Criteria criteria, Action<Message[]> callback, Action<Exception> errorCallback = null) {
			// This overwrites any application_id filter the caller set, on the caller's own
			// criteria object.
			criteria.Filters["application_id"] = new Criteria.Filter { Value = Belvinia.Settings.ApplicationID };
			this.Get(criteria, (responseText) => {
				callback(EntityFactory<Message>.CreateArray(responseText));
			}, errorCallback);
		}
		
		
		
		/// <summary>
		/// Returns null when callback is null, and callers pass that straight to the base Create.
		/// </summary>
		protected Action<string> _constructCreateMessageCallback(Action<Message> callback) {
			Action<string> result = null;
			if (callback != null) {
				result = new System.Action<string>((text) => {
					var m = Belvinia.Entities.EntityFactory<Belvinia.Entities.Message>.Create(text, false);
					if (callback != null) callback(m);
				});
			}
			return result;
		}
		
		
		/// <summary>
		/// Adds the default values to the message
		/// </summary>
		/// <param name="msg">Message to which the values are added</param>
		private void _addDefaultValues(Message msg) {
			// Errors are sent nowhere here. Without a current profile, the message keeps whatever
			// sender and application_id it already had.
			var profile = this.ProfilesService.GetCurrentProfileOrNullAndNotifyError<Belvinia.Entities.AbstractProfile>(null);
			if (!Belvinia.ValidatorTools.ArgumentIsNotNull(profile, "profile", null)) {
				return;
			}
			if (!Belvinia.ValidatorTools.StringArgumentIsNotNullOrEmpty(profile.ID, "profile id", null)) {
				return;
			}
			// application_id is set only after the profile and its ID have both passed validation.
			msg.application_id = Belvinia.Settings.ApplicationID;
			msg.sender = profile.ID;
		}
		
		
		
		
		#endregion
	}
}
