/*
 * Calls the topics endpoints for the current session and profile: it lists topics filtered by the
 * session's application id, subscribes, unsubscribes, changes per-device subscriptions and fetches
 * the profile's subscribed topic ids. Each public call checks its inputs and the session and
 * profile state first, reports the first failure through errorCallback and returns without sending
 * a request. The subscription calls share areParametersValid and createSubscribersEndpointUrl,
 * build a Subscriber body and hand it to the inherited PerformRequest with the matching HTTP
 * method. One shared instance is built lazily through Instance, and it takes the profile and
 * session services when it is constructed.
 */
using System;
using System.Collections.Generic;
using BestHTTP;
using Belvinia.Entities;
using Belvinia.Services;
using Belvinia.Request;

namespace Belvinia.Services
{
    public class TopicsService : BelviniaService, ICommunicationModule, ITopicsService
	{
		protected override String BaseServiceUri { get { return "topics"; } }

		#region [Public members]
		private static ITopicsService _instance;
		
		/// <summary>
		/// Stores whatever the two Instance properties return at this moment; replacing those
		/// singletons later does not update the references held here.
		/// </summary>
		public TopicsService()
		{
			this.ProfilesService = Services.ProfilesService.Instance;
			this.SessionsService = Services.SessionsService.Instance;
		}
		
		/// <summary>
		/// Built on first access; later calls return the same object until ResetInstance clears the
		/// field.
		/// </summary>
		public static ITopicsService Instance
		{
			get
			{
				if ( _instance == null )
				{
					_instance = new TopicsService();
				}
			
				return _instance;
			}
		}
		
		/// <summary>
		/// After this, the next Instance call builds a new service, which reads
		/// ProfilesService.Instance and SessionsService.Instance again; the old object keeps the
		/// references it already took.
		/// </summary>
		public static void ResetInstance()
		{
			_instance = null;
		}
		
		public IProfilesService ProfilesService	{ get; set; }
		
		/// <summary>
		/// Explicit interface member that forwards to the SessionsService property inherited from
		/// the base class, so the interface and the base share one value.
		/// </summary>
		ISessionsService ITopicsService.SessionsService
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
		
		public void Get(
			Criteria criteria,
			Action<Topic[]> callback = null,
			Action<Exception> errorCallback = null)
		{
			if ( ! ValidatorTools.ArgumentIsNotNull(
				criteria, "criteria", errorCallback ) )
			{
				return;
			}
			
			if ( ! checkSession(errorCallback ) )
			{
				return;
			}
			
			var applicationId = this.SessionsService.CurrentSession.application_id;
			
			if (
				! ValidatorTools.StringArgumentIsNotNullOrEmpty(
					applicationId,
					"session's application id",
					errorCallback ) )
			{
				return;
			}
			
			// Restricts the listing to the current session's application id, which was checked
			// non-empty just above.
			criteria.Filters.AddSimpleValueFilter(
			    "application_id", applicationId
			);
			
			// Uses the inherited text-based Get and turns the response body into a Topic array
			// before passing it to callback.
			this.Get(
				criteria,
				(String text) => callback( EntityFactory<Topic>.CreateArray( text ) ),
				errorCallback,
				true
			);
		}
		
		public void Subscribe(
			string topicId,
			PushSettings pushProperties = null,
			Action callback = null,
			Action<Exception> errorCallback = null)
		{
			if ( ! areParametersValid(
				topicId,
				errorCallback ) )
			{
				return;
			}
			
			// The body carries the current profile's id; areParametersValid has already checked
			// that the profile and its id are present.
			Subscriber subscriber = new Subscriber();
			subscriber.profile_id = this.ProfilesService.CurrentProfile.ID;
			
			// Without push settings, properties stays unset on the Subscriber and the body is
			// written with ToJSONSkipNulls.
			if ( pushProperties != null )
			{
				subscriber.properties = pushProperties;
			}
			
			string url = createSubscribersEndpointUrl( this.SessionsService.CurrentSession.application_id, topicId );
			string payload = subscriber.ToJSONSkipNulls();
			
			this.PerformRequest(
				url,
				HTTPMethods.Post,
				callback: CallbackTools.Convert( callback ),
				errorCallback: errorCallback,
				body: payload
			);
		}

		public void Unsubscribe(
			string topicId,
			Action callback = null,
			Action<Exception> errorCallback = null)
		{
			if ( ! areParametersValid(
				topicId,
				errorCallback ) )
			{
				return;
			}
			
			// Unlike Subscribe, the profile id is attached to the URL, and the DELETE request is
			// sent with no body.
			string url = createSubscribersEndpointUrl( this.SessionsService.CurrentSession.application_id, topicId );
			url = attachUrlParameter(
				this.ProfilesService.CurrentProfile.ID,
				url
			);
			
			this.PerformRequest(
				url,
				HTTPMethods.Delete,
				callback: CallbackTools.Convert( callback ),
				errorCallback: errorCallback
			);
		}
		
		public void ModifySubscription(
		    string topicId,
            PushSettings[] devicesToSubscribe = null,
            PushSettings[] devicesToUnsubscribe = null,
            Action callback = null,
            Action<Exception> errorCallback = null)
		{
			if ( ! areParametersValid(
				topicId,
				errorCallback ) )
			{
				return;
			}
			
			string url = createSubscribersEndpointUrl( this.SessionsService.CurrentSession.application_id, topicId );
			
			// Rejects the call only when neither array has an element; the URL is built before
			// this check, but no request is sent if it fails.
			if ( ! isPushSettingsConfigurationValid(
			    devicesToSubscribe,
			    devicesToUnsubscribe ) )
			{
				var exception = new InvalidOperationException( "Nothing to modify", "Provided data does not contain any devices to subscrice/unsubscribe" );
				CallbackTools.NotifyError( exception, errorCallback );
				return;
			}
			
			Subscriber subscriber = new Subscriber();
			subscriber.profile_id = this.ProfilesService.CurrentProfile.ID;
			subscriber.properties = new Dictionary< String, string >();			
			
			// A non-null array is added even when it is empty, so an empty unsubscribe array next
			// to a filled subscribe array still sends both keys; each value is the array already
			// serialised to a JSON string.
			if ( devicesToSubscribe != null )
			{
				string serializedSubscribe = JSONConverter.ToJSON( devicesToSubscribe );
				
				subscriber.properties.Add( "subscribe", serializedSubscribe );
			}
			
			if ( devicesToUnsubscribe != null )
			{
				string serializedUnsubscribe = JSONConverter.ToJSON( devicesToUnsubscribe );
				
				subscriber.properties.Add( "unsubscribe", serializedUnsubscribe );
			}

			string payload = subscriber.ToJSONSkipNulls();
			
			PerformRequest(
				url,
				HTTPMethods.Put,
				callback: CallbackTools.Convert( callback ),
				errorCallback: errorCallback,
				body: payload
			);
		}
		
		public void GetMySubscribedTopics(
		    Action< string[] > callback,
		    Action< Exception > errorCallback = null)
		{
			if ( ! checkSession( errorCallback ) )
			{
				return;
			}
			
			// These checks are done inline rather than through areParametersValid because this
			// call takes no topic id.
			if ( ! ValidatorTools.ArgumentIsNotNull(
				this.ProfilesService.CurrentProfile,
				"current profile",
				errorCallback ) )
			{
				return;
			}
			
			if ( ! ValidatorTools.StringArgumentIsNotNullOrEmpty(
				this.ProfilesService.CurrentProfile.ID,
				"profileID",
				errorCallback ) )
			{
				return;
			}
			
			if ( ! ValidatorTools.StringArgumentIsNotNullOrEmpty(
				this.SessionsService.CurrentSession.application_id,
				"applicationID",
				errorCallback ) )
			{
				return;
			}
			
			// Starts from /profiles rather than BaseServiceUri and attaches, in order, the
			// application id, the profile id and the literal topics.
			string url = "/profiles";
			url = attachUrlParameter(
				this.SessionsService.CurrentSession.application_id,
				url
			);
			
			url = attachUrlParameter(
				this.ProfilesService.CurrentProfile.ID, url
			);
			
			url = attachUrlParameter("topics", url);

			PerformRequest(
				url,
				HTTPMethods.Get,
				callback: delegate (IRequest req, IResponse resp)
				{
					// The response body is read as a JSON array of strings, which is passed to
					// callback.
					String[] topics = JSONConverter.ToObject<String[]>(
						resp.BodyAsText
					);
					
					callback( topics );
				},
				errorCallback: errorCallback
			);
		}
		#endregion

		#region [Private members]
		/// <summary>
		/// Returns true when at least one array has an element. Example: a null subscribe array
		/// with an empty unsubscribe array gives false; an empty subscribe array with a one-device
		/// unsubscribe array gives true.
		/// </summary>
		private bool isPushSettingsConfigurationValid(
			PushSettings[] devicesToSubscribe,
			PushSettings[] devicesToUnsubscribe)
		{
			if (
				( devicesToSubscribe == null )
				&& ( devicesToUnsubscribe == null ) )
			{
				return false;
			}
			
			if (
				( devicesToSubscribe != null )
				&& ( devicesToSubscribe.Length > 0 ) )
			{
				return true;
			}
			
			if (
				( devicesToUnsubscribe != null )
				&& ( devicesToUnsubscribe.Length > 0 ) )
			{
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Checks in a fixed order (session, application id, topic id, profile, profile id) and
		/// stops at the first failure, so errorCallback receives a single error.
		/// </summary>
		private bool areParametersValid(
		    string topicId, Action<Exception> errorCallback)
		{
			if ( ! checkSession( errorCallback ) )
			{
				return false;
			}
			
			if ( ! ValidatorTools.StringArgumentIsNotNullOrEmpty(
				this.SessionsService.CurrentSession.application_id,
				"session's application id",
				errorCallback ) )
			{
				return false;
			}
			
			if ( ! ValidatorTools.StringArgumentIsNotNullOrEmpty(
				topicId, "topic id", errorCallback ) )
			{
				return false;
			}
			
			if ( ! ValidatorTools.ArgumentIsNotNull(
				this.ProfilesService.CurrentProfile,
				"current profile",
				errorCallback ) )
			{
				return false;
			}
			
			if ( ! ValidatorTools.StringArgumentIsNotNullOrEmpty(
				this.ProfilesService.CurrentProfile.ID,
				"profile's id",
				errorCallback ) )
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Passes BaseServiceUri through attachUrlParameter with the application id, the topic id
		/// and the literal subscribers, in that order; Subscribe, Unsubscribe and
		/// ModifySubscription all use this URL.
		/// </summary>
		protected string createSubscribersEndpointUrl(
		    string applicationId, string topicId)
		{
			string url = BaseServiceUri;
			url = attachUrlParameter( applicationId, url );
			url = attachUrlParameter( topicId, url );
			url = attachUrlParameter( "subscribers", url );

			return url;
		}
		#endregion
	}
}
