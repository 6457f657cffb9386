using Belvinia.Entities;
using Belvinia.Request;
using System;

namespace Belvinia.Services
{
    /// <summary>
    /// SessionsService
    /// </summary>
    public class SessionsService : BelviniaService, ICommunicationModule, IService, ISessionsService
    {
        /// <summary>
        /// Singleton standard instance
        /// </summary>
        private static ISessionsService _instance = null;

        /// <summary>
        /// Constructor. Session constructor is a singleton.
        /// </summary>
        public SessionsService()
        {
            // The session service is its own session holder. The other services read
            // CurrentSession through this instance.
            SessionsService = this;
        }

        /// <summary>
        /// Yields an instance of the service.
        /// </summary>
        public static ISessionsService Instance
        {
            get
            {
                // Lazy singleton without locking. The first access is expected from a single
                // thread.
                if (_instance == null) _instance = new SessionsService();
                return _instance;
            }
        }

        /// <summary>
        /// Resets the singleton. New instance created if requested later.
        /// </summary>
        public static void ResetInstance()
        {
            // Services created earlier still hold the old instance until they are reset too.
            _instance = null;
        }

        /// <summary>
        /// Base URI for this service
        /// </summary>
        protected override string BaseServiceUri
        {
            get { return "sessions"; }
        }

        /// <summary>
        /// The currently active session. NULL if no session is active
        /// </summary>
        public Session CurrentSession { get; set; }

        /// <summary>
        /// Performs a get request on @sessions/ endpoint.
        /// </summary>
        /// <param name="criteria">Entity filter criteria</param>
        /// <param name="callback">Success callback</param>
        public void Get(Criteria criteria, Action<Session[]> callback)
        {
            // Errors are not forwarded, because the error callback is fixed to null.
            Get(criteria, (string responseText) =>
            {
                callback(EntityFactory<Session>.CreateArray(responseText));
            }, null);
        }

        /// <summary>
        /// Performs a get request on @sessions/ endpoint and returns only the first result
        /// </summary>
        /// <param name="criteria">Entity filter criteria</param>
        /// <param name="callback">Success callback</param>
        public void GetSingle(Criteria criteria, Action<Session> callback)
        {
            Get(criteria, (string responseText) =>
            {
                // Parses one session from the response. The true flag is passed through to
                // EntityFactory.Create.
                callback(EntityFactory<Session>.Create(responseText, true));
            }, null);
        }

        /// <summary>
        /// Performs a get request on @sessions/ endpoint to retrieve a specific session.  
        /// </summary>
        /// <param name="id">Session id to retrieve</param>
        /// <param name="callback">Success callback</param>
        public void GetSingleByID(string id, Action<Session> callback)
        { 
            Criteria criteria = new Criteria();
            // Filters are set directly rather than with AddSimpleValueFilter. The app id comes
            // from Settings, not the session, so this works before login.
            criteria.Filters["id"] = new Criteria.Filter { Value = id };
            criteria.Filters["application_id"] = new Criteria.Filter { Value = Settings.ApplicationID };
            GetSingle(criteria, callback);
        }

        /// <summary>
        /// Issues an authentication request with participated email and password to the P. service.
        /// The result of the request is an instance of the active session or null on failure.
        /// In a failure case, the CurrentSession remains unchanged compared to its state before this request was performed.
        /// </summary>
        /// <param name="email">The E-Mail of the user to login.</param>
        /// <param name="password">The password to use for authentication</param>
        /// <param name="callback">Optional success callback.</param>
        /// <param name="applicationID">Optional ID of the application to login the user to. If this parameter is null, the app ID configured for Settings.ApplicationID is used</param>
        public void Login(string email, string password, Action<Session> callback = null, string applicationID = null)
        {
            // A null or empty applicationID falls back to Settings.ApplicationID.
            if (string.IsNullOrEmpty(applicationID))
                applicationID = Settings.ApplicationID;
            LoginData loginData = new LoginData { email_address = email, password = password, application_id = applicationID };
            this.Login(loginData, callback);
        }


        /// <summary>
        /// Issues an authentication request with the provided login data.
        /// The result is an authentication response with relevant information needed to perform actions authenticated at the P-service.
        /// </summary>
        /// <param name="loginData">Login data instance holding login information</param>
        /// <param name="callback">Success callback</param>
        /// <param name="errorCallback">A callback to invoke if any service error has occured</param>
        public void Login(LoginData loginData, Action<Session> callback = null, Action<Exception> errorCallback = null)
        {
            if (string.IsNullOrEmpty(loginData.application_id))
                loginData.application_id = Settings.ApplicationID;
            // CurrentSession is cleared before the request. While the login is in flight, and
            // after it fails, no session is active.
            CurrentSession = null;
            // The false flag is passed through to the base Create. Success replaces CurrentSession
            // through OnLoginSuccess.
            Create(loginData, (text) => { OnLoginSuccess(text, callback); }, errorCallback, false);
        }


        /// <summary>
        /// Issues an authentication request with the provided login data.
        /// The result is an authentication response with relevant information needed to perform actions authenticated at the P-service.
        /// </summary>
        /// <param name="loginData">Login data instance holding login information</param>
        /// <param name="callback">Success callback</param>
        /// <param name="errorCallback">A callback to invoke if any service error has occured</param>
        public void Login(OAuthLoginData loginData, Action<Session> callback = null, Action<Exception> errorCallback = null)
        {
            if (string.IsNullOrEmpty(loginData.application_id))
                loginData.application_id = Settings.ApplicationID;
            CurrentSession = null;
            // OAuth logins go to the "oauth/mobile" sub-endpoint. Otherwise this is the same as
            // the e-mail login.
            Create(loginData, (text) => { OnLoginSuccess(text, callback); }, errorCallback, false, "oauth/mobile");
        }

        /// <summary>
        /// Issues a logout command at P.Services and nulls the CurrentSession attribute.
        /// You cannot perform any P.Services related task after this.
        /// </summary>
        public void Logout()
        {
            // The delete request is sent before the local session is cleared. The local session is
            // cleared at once, without waiting for the server's reply.
            this.Delete(CurrentSession.id);
            CurrentSession = null;
        }

        /// <summary>
        /// This public API call is only applicable if this client is not built with Unitys Web Player.
        /// Use this function to retrieve an P-Service session which has been created with a oauth mobile login process.
        /// The sessionToken was retrieved with an OAuthLoginData instance and passed to this method afterwards.
        /// </summary>
        /// <param name="sessionToken">The session token to retrieve a complete Session instance with</param>
        /// <param name="callback">The callback to invoke once the P-Session is available</param>
        /// <param name="errorCallback">The errorCallback to invoke if any error occurred</param>
        public void GetSessionCreatedWithOauth(string sessionToken, Action<Session> callback, Action<Exception> errorCallback = null)
        {
            // The URL starts from the absolute base URI rather than this service's path. It then
            // appends the queueing endpoint and the token.
            string resource_uri = Settings.BaseUri.AbsoluteUri;
            resource_uri = attachUrlParameter(QueueingEndpointName, resource_uri);
            resource_uri = attachUrlParameter(sessionToken, resource_uri);

            // Polls until the asynchronous OAuth session creation has a result.
            pollAsyncronousCreateResult(resource_uri, (text) =>
            {
                Session session = EntityFactory<Session>.Create(text, false);
                if (session == null)
                {
                    InvalidArgumentException invalidArgumentException = new InvalidArgumentException("Session token expired", null);
                    if (errorCallback != null)
                    {
                        errorCallback(invalidArgumentException);
                        return;
                    }
                }
                if (callback != null)
                    callback(session);
            }, errorCallback);
        }

        /// <summary>
        /// Method to perform a session initialization based on a login request's response. Use this only as callback for login requests!
        /// </summary>
        /// <param name="responseText">responseText of a request's response</param>
        /// <param name="callback">A callback to invoke once successful initialization was performed</param>
        private void OnLoginSuccess(string responseText, Action<Session> callback)
        {
            // Stores the parsed session before calling the callback. The callback can therefore
            // already use CurrentSession.
            CurrentSession = EntityFactory<Session>.Create(responseText, false);
            if (callback != null)
                callback(CurrentSession);
        }
    }
}
