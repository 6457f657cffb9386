using System;
using Belvinia.Entities;
using System.Collections.Generic;
using Belvinia.Request;

namespace Belvinia.Services
{
	/// <summary>
	/// Routes provider sign-in and account linking to the "accounts/oauth" and "sessions/oauth"
	/// endpoints, translating display labels such as "Google OAuth 2" into platform names such as
	/// "google_oauth2".
	/// </summary>
	public class OAuthService : BelviniaService, IOAuthService
	{
		private Dictionary<string, string> nameMapping;
		public OAuthService () : base()
		{
			// A session service that is already set is kept; only a null one is replaced with the
			// shared instance.
			if (this.SessionsService == null) {
				this.SessionsService = Belvinia.Services.SessionsService.Instance;
			}
			// Keys must match the entries of supportedProviders exactly. A label that passes
			// isValidProvider but has no key here maps to null, and the request would then carry a
			// null provider name.
			nameMapping = new Dictionary<string, string>{ 
				{ "Facebook", "facebook"  },
				{ "Google OAuth 2", "google_oauth2"  },
				{ "Twitter", "twitter"  },
				{ "VK", "vk"  },
				{ "Dailymotion", "dailymotion"  },
				{ "Foursquare", "foursquare"  },
				{ "Github", "github"  },
				{ "Linkedin", "linkedin"  },
				{ "Microsoft Live", "microsoftlive"  },
				{ "Deviantart", "deviantart"  }
			};
		}

		private static OAuthService _instance = null;

		/// <summary>
		/// Labels are matched with case-sensitive Equals, so "facebook" is rejected even though it
		/// is the platform name for "Facebook".
		/// </summary>
		private static readonly string[] supportedProviders = new string[] 
		{ 
			"Facebook",
			"Google OAuth 2",
			"Twitter",
			"VK",
			"Dailymotion",
			"Foursquare",
			"Github",
			"Linkedin",
			"Microsoft Live",
			"Deviantart"
		};

		#region implemented abstract members of BelviniaService

		protected override string BaseServiceUri {
			get {
				return "accounts/oauth";
			}
		}
		protected override string DefaultDomainUrlParameter {
			get {
				return "application_id";
			}
		}

		#endregion

		/// <summary>
		/// The property returns the backing array itself, so a caller that writes into it changes
		/// which providers are accepted from then on.
		/// </summary>
		public string[] SupportedProviders {
			get {
				return supportedProviders;
			}
		}

		/// <summary>
		/// Lazily creates the instance on first access without any locking. Concurrent first calls
		/// from several threads could each create their own instance.
		/// </summary>
		public static IOAuthService Instance {
			get {
				if (_instance == null) {
					_instance = new OAuthService();
				}
				return _instance;
			}
		}

		/// <summary>
		/// The next read of Instance builds a new service, which picks up the session service
		/// current at that moment.
		/// </summary>
		public static void ResetInstance()
		{
			_instance = null;
		}

		#region Public methods

		/// <summary>
		/// Base request to use provider based authorization. 
		/// </summary>
		/// <param name="providerName">Identifies provider such as Facebook, Twitter, etc.</param>
		/// <param name="callback">Called with newly created authorization url in case of success</param>
		/// <param name="errorCallback">Called in case of error or of non valid status code is returned from the platform</param>
		public void LogIn(string providerName, Action<string, string> callback, Action<Exception> errorCallback = null)
		{
			if (!isValidProvider(providerName, errorCallback)) {
				return;
			}
			string uri = string.Empty;
			if (Settings.BaseUri.OriginalString.EndsWith("/")) {
				uri = Settings.BaseUri.OriginalString + "sessions/oauth";
			} else {
				uri = Settings.BaseUri.OriginalString + "/sessions/oauth";
			}
			Dictionary<string, string> dict = new Dictionary<string, string>();
			dict.Add("provider_name", MapLabelToBelviniaProviderName(providerName));
			dict.Add("application_id", Settings.ApplicationID);
			string entitySerialized = JSONConverter.ToJSON(dict);

			// No session headers are sent, and the URL is already absolute, so isFullURL must be
			// true.
			this.PerformRequest(uri, BestHTTP.HTTPMethods.Post, (request, response) => {
				// Success here is the 303 redirect itself, not a 2xx status. Any other status, or
				// a 303 without "location", goes to errorCallback with the response body.
				if (response.StatusCode == 303 && response.Headers.ContainsKey("location")) {
					if (callback != null) {
						string url = response.Headers["location"];
                        // The indexer is read without checking ContainsKey, unlike "location". How
                        // a missing "session-token" header behaves depends on HeaderCollection.
                        string sessionToken = response.Headers["session-token"];
                        callback(url, sessionToken);
					}
				}
				else 
				{
					if (errorCallback != null)
					{
						InvalidArgumentException exc = new InvalidArgumentException("Server returned invalid response: " + response.BodyAsText);
						errorCallback(exc);
					}
				}
			}
			, errorCallback, body: entitySerialized, isFullURL:true);
		}

		/// <summary>
		/// Signs in with a token obtained directly from the provider. The session is created by
		/// SessionsService.Login, not by this service.
		/// </summary>
		public void LogIn(string providerName, string userID, string accessToken, Action<Session> callback, Action<Exception> errorCallback = null)
		{
			if (!ValidatorTools.StringArgumentIsNotNullOrEmpty(userID, "userID", errorCallback)) {
				return;
			}
			if (!ValidatorTools.StringArgumentIsNotNullOrEmpty(accessToken, "accessToken", errorCallback)) {
				return;
			}
			// The label is mapped first, so an unknown label fails the empty check below as
			// "providerName". No InvalidSDKUsageException is raised for it here.
			providerName = MapLabelToBelviniaProviderName(providerName);
			if (!ValidatorTools.StringArgumentIsNotNullOrEmpty(providerName, "providerName", errorCallback)) {
				return;
			}
			OAuthLoginData data = new OAuthLoginData ();
			data.user_id = userID;
			data.provider_name = providerName;
			data.access_token = accessToken;
			data.application_id = Settings.ApplicationID;
            SessionsService.Login(data, callback, errorCallback);
		}

		/// <summary>
		/// Enables provider based authorization. Used only when already logged in and using this provider 
		/// first time to authorize uploaded accessToken.
		/// </summary>
		/// <param name="providerName">Identifies provider such as Facebook, Twitter, etc.</param>
		/// <param name="callback">Called with newly created authroization url in case of success</param>
		/// <param name="errorCallback">Called in case of error or of non valid status code is returned from the platform</param>
		public void EnableAuthorization(string providerName, Action<string, string> callback, Action<Exception> errorCallback = null)
		{
			if (!isValidProvider(providerName, errorCallback)) {
				return;
			}
			if (!checkSession(errorCallback)) {
				return;
			}
			// This check only fails when a supported label has no mapping. The name is then mapped
			// a second time for the request body.
			if (!ValidatorTools.StringArgumentIsNotNullOrEmpty(this.MapLabelToBelviniaProviderName(providerName), "provider name", errorCallback)) {
				return;
			}
			var uri = createBaseUri();
			Dictionary<string, string> dict = new Dictionary<string, string>();
			dict.Add("provider_name", MapLabelToBelviniaProviderName(providerName));
			string entitySerialized = JSONConverter.ToJSON(dict);

			// Unlike LogIn, this sends the standard session headers, because it links the provider
			// to the account that is already signed in.
			this.PerformRequest(uri, BestHTTP.HTTPMethods.Post, (request, response) => {
                // The callback receives the authorization URL and the "oauth-account-id" header.
                // That id can later be passed to GetOAuthAccountById.
                if (response.StatusCode == 303 && response.Headers.ContainsKey("location")) {
					if (callback != null) {
						var url = response.Headers["location"];
                        var entityId = response.Headers["oauth-account-id"];
						if (callback != null)
						{
                            callback(url, entityId);
						}
					}
				}
				else 
				{
					if (errorCallback != null)
					{
						InvalidArgumentException exc = new InvalidArgumentException("Server returned invalid response: " + response.BodyAsText);
						errorCallback(exc);
					}
				}
			}
			, errorCallback, this.createStandardHeaders(), entitySerialized, isFullURL:true);
		}

		/// <summary>
		/// Enables provider based authorization. Used only when already logged in and using this provider 
		/// first time to authorize uploaded accessToken.
		/// </summary>
		/// <param name="providerName">Identifies provider such as Facebook, Twitter, etc.</param>
		/// <param name="callback">Called with the created oauth account in case of success</param>
		/// <param name="errorCallback">Called in case of error or of non valid status code is returned from the platform</param>
		public void EnableAuthorization(string providerName, string userID, string accessToken, Action<OAuthAccount> callback, Action<Exception> errorCallback = null)
		{
			if (!ValidatorTools.StringArgumentIsNotNullOrEmpty(userID, "userID", errorCallback)) {
				return;
			}
			if (!ValidatorTools.StringArgumentIsNotNullOrEmpty(accessToken, "accessToken", errorCallback)) {
				return;
			}
			providerName = MapLabelToBelviniaProviderName(providerName);
			if (!ValidatorTools.StringArgumentIsNotNullOrEmpty(providerName, "providerName", errorCallback)) {
				return;
			}
			OAuthLoginData data = new OAuthLoginData ();
			data.user_id = userID;
			data.provider_name = providerName;
			data.access_token = accessToken;
			// Posts to "accounts/oauth/mobile" with no session check. arrayReceived is false, so
			// if the server answers asynchronously, the single object is unwrapped from the polled
			// list.
			Create(data, text => {
				if (callback != null)
				{
					
					callback(Belvinia.Entities.EntityFactory<Belvinia.Entities.OAuthAccount>.Create(text));
				}
			}, errorCallback, true, "mobile", false);
		}

		/// <summary>
		/// Disables provider based authorization. Used only when already logged in and 
		/// using this provider 
		/// </summary>
		/// <param name="providerName">Identifies provider such as Facebook, Twitter, etc.</param>
		/// <param name="callback">Called if disabling was successful with no data passed</param>
		/// <param name="errorCallback">Called in case of error or of non valid status code is returned from the platform</param>
		public void DisableAuthorization(string providerName, Action callback = null, Action<Exception> errorCallback = null)
		{
			if (!isValidProvider(providerName, errorCallback)) {
				return;
			}
			if (!checkSession(errorCallback)) {
				return;
			}

			// The account id itself is not sent in the URL. It is validated only so the call fails
			// early when the session has none.
			if (!ValidatorTools.StringArgumentIsNotNullOrEmpty(this.SessionsService.CurrentSession.account_id, "account id", errorCallback)) {
				return;
			}

			var uri = createBaseUri();
			// The resulting URL has the form
			// "<base>/accounts/oauth/<applicationId>/<providerName>".
			uri = attachUrlParameter(Settings.ApplicationID, uri);
			uri = attachUrlParameter(MapLabelToBelviniaProviderName(providerName), uri);

			this.PerformRequest(uri, BestHTTP.HTTPMethods.Delete, (request, response) => {
				// Any 2xx status reaches the callback. Any other status goes to errorCallback with
				// the response body.
				if (response.StatusCode >= 200 && response.StatusCode < 300) {
					if (callback != null) {
						callback();
					}
				}
				else 
				{
					if (errorCallback != null)
					{
						InvalidArgumentException exc = new InvalidArgumentException("Server returned invalid response: " + response.BodyAsText);
						errorCallback(exc);
					}
				}
			}
			, errorCallback, this.createStandardHeaders(), null, isFullURL:true);
		}

		public void GetMyEnabledProviders(Action<OAuthAccount[]> callback, Action<Exception> errorCallback)
		{
			if (!checkSession(errorCallback)) {
				return;
			}
			if (!ValidatorTools.StringArgumentIsNotNullOrEmpty(this.SessionsService.CurrentSession.account_id, "account id", errorCallback)) {
				return;
			}
			var uri = createBaseUri();
			var criteria = new Criteria ();
			// Both ids travel as query filters, not path segments. No URL-parameter filters are
			// excluded, because null is passed to attachQueryString.
			criteria.Filters.AddSimpleValueFilter("application_id", Settings.ApplicationID);
			criteria.Filters.AddSimpleValueFilter("account_id", this.SessionsService.CurrentSession.account_id);
			uri = attachQueryString(criteria, null, uri);
			Get(uri, text =>
			        {
				var oauthAccounts = EntityFactory<OAuthAccount>.CreateArray(text);
				if (callback != null) {
					callback(oauthAccounts);
				}
			}, errorCallback, true);
		}

		/// <summary>
		/// Polls the "queued/&lt;id&gt;" resource on the base URI until the asynchronous creation
		/// finishes. It does not look up an existing account.
		/// </summary>
		public void GetOAuthAccountById(string id, Action<OAuthAccount> callback, Action<Exception> errorCallback)
		{
			if (!ValidatorTools.StringArgumentIsNotNullOrEmpty(id, "oauth account id", errorCallback)) {
				return;
			}
			var url = Settings.BaseUri.AbsoluteUri;
			url = attachUrlParameter ("queued", url);
			url = attachUrlParameter (id, url);
			// Starts at retry 0. Because arrayReceived is false, the final list result is
			// unwrapped to one object before it is parsed.
			this.pollAsyncronousCreateResult (url, text => {
				var o = Belvinia.Entities.EntityFactory<Belvinia.Entities.OAuthAccount>.Create(text);
				if(callback != null) {
					callback(o);
				}
			}, errorCallback, 0, false);

		}

		#endregion

		/// <summary>
		/// The comparison is ordinal and case-sensitive. A null providerName never matches, so it
		/// produces an error naming an empty provider.
		/// </summary>
		private bool isValidProvider(string providerName, Action<Exception> errorCallback)
		{
			foreach (var provider in supportedProviders) {
				if (provider.Equals(providerName)) {
					return true;
				}
			}
			if (errorCallback != null) {
				InvalidSDKUsageException exc = new InvalidSDKUsageException("Provider: " + providerName + " is not supported");
				errorCallback(exc);
			}
			return false;
		}

		public string MapLabelToBelviniaProviderName(string label)
		{
			string name = null;
			// An unknown label returns null instead of throwing. A null label throws from
			// Dictionary.TryGetValue.
			this.nameMapping.TryGetValue(label, out name);
			return name;
		}

        /// <summary>
        /// Reverse lookup by linear scan. The first key whose value matches wins, and null is
        /// returned when nothing matches.
        /// </summary>
        public string MapProviderNameToLabel(string name)
        {
            foreach (var nameKeyValuePair in this.nameMapping)
            {
                if (nameKeyValuePair.Value == name)
                {
                    return nameKeyValuePair.Key;
                }
            }
            return null;
        }

		/// <summary>
		/// Same slash handling as LogIn, applied to "accounts/oauth".
		/// </summary>
		private string createBaseUri()
		{
			if (Settings.BaseUri.OriginalString.EndsWith("/")) {
				return Settings.BaseUri.OriginalString + "accounts/oauth";
			} else {
				return Settings.BaseUri.OriginalString + "/accounts/oauth";
			}
		}


		/// <summary>
		/// Twitter's provider doesn't create redirect_uri at all.
		/// </summary>
		private string getRedirectUriParameter(string providerName, string uri)
		{
			if ("twitter".Equals(providerName)) {
				return null;
			}
			// The URL is split on both '?' and '&', so a redirect_uri works in either the first or
			// a later position. The whole "redirect_uri=..." pair is unescaped and returned, not
			// only its value.
			string[] parts = uri.Split(new char[] {'?', '&'}, StringSplitOptions.RemoveEmptyEntries);
			foreach (string part in parts) {
				if (part.StartsWith("redirect_uri")) {
					return UnityEngine.WWW.UnEscapeURL(part);
				}
			}
			return null;
		}

		
	}
}
