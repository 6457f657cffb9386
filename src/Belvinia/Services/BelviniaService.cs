/*
 * Base for REST services that build a request path, send it through the inherited PerformRequest
 * and hand the response body back as raw text (or, for Count, a number), leaving parsing to
 * EntityFactory. Each public call validates its arguments and, where required, the current session
 * before building the path from BaseServiceUri, optional URL segments and a query string. A 202
 * reply starts polling of the Location URL until the platform reports ready, error or the retry
 * limit. The finished result is then fetched and unwrapped from its array. Subclasses change the
 * paths by overriding the virtual URI properties.
 */
using System;
using Belvinia.Entities;
using BestHTTP;
using System.Collections.Generic;
using Belvinia.Request;
using Belvinia.Tools;
using UnityEngine;

namespace Belvinia.Services
{
	/// <summary>
	/// Represents a communication module which result behaviour can be described as Entitieshandling.
	/// 
	/// This leads to much more shorter API methods declaration patterns.
	/// Instead of:
	/// 	- processResponseAsMyObject()
	/// 	- processResponseAsArray()
	/// commence with:
	/// 	- processResponseAsText()
	/// 	- (caller) parse using EntityFactory
	/// 
	/// Also restrics behaviour descrbed as Entitiesservice which allows previously mentioned swift changes.
	/// </summary>
	public abstract class BelviniaService : CommunicationModule, IService
	{
		/// <summary>
		/// Holds the entity from the most recent Create that passed validation and the session
		/// check. It is set before the request is sent, so it does not mean the create succeeded.
		/// </summary>
		public Belvinia.Entities.Entity LastCreateCallEntityArgument { get; protected set; }
		public Belvinia.Entities.Entity LastUpdateCallEntityArgument { get; protected set; }
		/// <summary>
		/// Root segment that every request path of this service starts from; subclasses override
		/// it, for example ProfilesService uses "profiles".
		/// </summary>
		protected virtual string BaseServiceUri
		{
			get
			{
				return "entities";
			}
		}
		/// <summary>
		/// Filter name looked up first when Get and Count build the path, and the segment name the
		/// protected Update fills from its domainParameter.
		/// </summary>
		protected virtual string DefaultDomainUrlParameter
		{
			get
			{
                return "application_id";
			}
		}
		/// <summary>
		/// Second path parameter, taken from the filters in Get and Count, and from the id argument
		/// in Update.
		/// </summary>
		protected virtual string DefaultEntityUrlParameter
		{
			get
			{
                return "id";
			}
		}
		/// <summary>
		/// Third path parameter, used only by the criteria-based Get; the base returns
		/// DISABLED_URL_PARAMETER and a subclass can return a filter name instead.
		/// </summary>
		protected virtual string DefaultSubEntityUrlParameter
		{
			get
			{
				return DISABLED_URL_PARAMETER;
			}
		}
		protected virtual string QueueingEndpointName
		{
			get
			{
                return "queued";
			}
		}

		protected BelviniaService() : base() {

		}

		#region PUBLIC API METHODS

		/// <summary>
		/// Sends a GET built from criteria and passes the raw body text to callback. Each failed
		/// check reports through errorCallback and stops before any request is made.
		/// </summary>
		public void Get(Criteria criteria, Action<string> callback, Action<Exception> errorCallback = null, bool isSessionRequired = true)
		{
			if (!ValidatorTools.ArgumentIsNotNull(criteria, "criteria", errorCallback)) {
				return;
			}
			if (!ValidatorTools.ArgumentIsNotNull(callback, "callback", errorCallback)) {
				return;
			}
			if (!checkSession(errorCallback, isSessionRequired)) {
				return;
			}

			Criteria.FilterCollection filters = criteria.Filters;
			// The same list instance goes to all three path helpers and then to attachQueryString,
			// so the query string is attached only after every path helper has seen it.
			List<string> urlFiltersToNotApply = new List<string>();
			var uri = BaseServiceUri;


			// The order of these three calls sets the segment order in the path: domain, then
			// entity, then sub-entity.
			uri = addUrlParameterIfExistFromFiltersOrCurrentSession(filters, urlFiltersToNotApply, DefaultDomainUrlParameter, uri);
			uri = addUrlParameterIfExistFromFiltersOrCurrentSession(filters, urlFiltersToNotApply, DefaultEntityUrlParameter, uri);
            uri = addUrlParameterIfExistFromFiltersOrCurrentSession(filters, urlFiltersToNotApply, DefaultSubEntityUrlParameter, uri);

			uri = attachQueryString(criteria, urlFiltersToNotApply, uri);
            // Passes isFullURL false because uri holds only the relative path built above.
            Get(uri, callback, errorCallback, isFullURL:false);

		}

		/// <summary>
		/// Sends a GET to a prebuilt uri and hands the body text to callback. With isFullURL true,
		/// uri is a complete address, as when the final async result is fetched from a Location
		/// header.
		/// </summary>
		public void Get(string uri, Action<string> callback, Action<Exception> errorCallback = null, bool isFullURL = false)
		{
			this.PerformRequest(uri, HTTPMethods.Get, (request, response) => {
				_processResponseAsText(request, response, callback, errorCallback);
			}
			, errorCallback, isFullURL:isFullURL);
		}

		/// <summary>
		/// Also passes the response headers to callback. The polling loop uses it because the
		/// address of the finished result comes from the poll response's Location header.
		/// </summary>
		public void Get(string uri, Action<string, HeaderCollection> callback, Action<Exception> errorCallback = null, bool isFullURL = false)
		{
			this.PerformRequest(uri, HTTPMethods.Get, (request, response) => {
				_processResponseAsTextAndHeaders(request, response, callback, errorCallback);
			}
			, errorCallback, isFullURL:isFullURL);
		}

		/// <summary>
		/// Builds the same domain and entity path as the criteria-based Get, appends a "count"
		/// segment and the query string, and reports the body as an unsigned number. Unlike Get, it
		/// does not reject a null callback up front.
		/// </summary>
		public void Count(Criteria criteria, Action<uint> callback, Action<Exception> errorCallback = null, bool isSessionRequired = true)
		{
			if (!ValidatorTools.ArgumentIsNotNull(criteria, "criteria", errorCallback)) {
				return;
			}
			if (!checkSession(errorCallback, isSessionRequired)) {
				return;
			}

			Criteria.FilterCollection filters = criteria.Filters;
			List<string> urlFiltersToNotApply = new List<string>();
			var uri = BaseServiceUri;

			uri = addUrlParameterIfExistFromFiltersOrCurrentSession(filters, urlFiltersToNotApply, DefaultDomainUrlParameter, uri);
			uri = addUrlParameterIfExistFromFiltersOrCurrentSession(filters, urlFiltersToNotApply, DefaultEntityUrlParameter, uri);
			uri = attachUrlParameter("count", uri);

			uri = attachQueryString(criteria, urlFiltersToNotApply, uri);
			this.PerformRequest(uri, HTTPMethods.Get, (request, response) => {
				_processResponseAsUint(request, response, callback, errorCallback);
			}
			, errorCallback);
		}

        /// <summary>
        /// Posts the entity as JSON with null fields omitted, to BaseServiceUri or to a path
        /// extended by actionParameter (OAuthService passes "mobile"). arrayReceived is carried
        /// into the polling path and decides whether the final body is unwrapped.
        /// </summary>
        public void Create(Belvinia.Entities.Entity entity, System.Action<string> callback = null, System.Action<System.Exception> errorCallback = null, bool isSessionRequired = true, string actionParameter = null, bool arrayReceived = false)
        {
            if (!ValidatorTools.ArgumentIsNotNull(entity, "entity", errorCallback))
            {
                return;
            }
            if (!checkSession(errorCallback, isSessionRequired))
            {
                return;
            }
            this.LastCreateCallEntityArgument = entity;
            string entitySerialized = entity.ToJSONSkipNulls();
            string uri = this.BaseServiceUri;
            if (actionParameter != null)
            {
                uri = this.attachUrlParameter(actionParameter, uri);
            }
            this.PerformRequest(uri, HTTPMethods.Post, delegate(Request.IRequest request, Request.IResponse response)
            {
                this._processPostResponseAsText(request, response, callback, errorCallback, arrayReceived);
            }
            , errorCallback, body: entitySerialized);
        }

        /// <summary>
        /// Deletes the entity at BaseServiceUri/id, and the session is always required here. The
        /// response is handled like an update: 200 succeeds and 202 starts polling.
        /// </summary>
        public void Delete(string id, System.Action callback = null, System.Action<System.Exception> errorCallback = null, System.Collections.Generic.Dictionary<string, object> additionalQueryParameters = null)
        {
            if (!ValidatorTools.StringArgumentIsNotNullOrEmpty(id, "id", errorCallback))
            {
                return;
            }
            if (!checkSession(errorCallback))
            {
                return;
            }
            string uri = this.BaseServiceUri;
            uri = this.attachUrlParameter(id, uri);
            if (additionalQueryParameters != null)
            {
                uri = this.attachQueryString(additionalQueryParameters, uri);
            }
            this.PerformRequest(uri, HTTPMethods.Delete, delegate(Request.IRequest request, Request.IResponse response)
            {
                this._processEditResponse(request, response, callback, errorCallback);
            }, errorCallback, null, null, false, true);
        }

        /// <summary>
        /// Converts updateCriteria to a dictionary, serializes it and PUTs it through the protected
        /// overload. The session is always required.
        /// </summary>
        public void Update(string id, Belvinia.Entities.Entity updateCriteria, System.Action<System.Exception> errorCallback = null, string domainParameter = null, System.Action callback = null)
        {
            if (!ValidatorTools.StringArgumentIsNotNullOrEmpty(id, "id", errorCallback))
            {
                return;
            }
            if (!ValidatorTools.ArgumentIsNotNull(updateCriteria, "updateCriteria", errorCallback))
            {
                return;
            }
            if (!checkSession(errorCallback))
            {
                return;
            }
            this.LastUpdateCallEntityArgument = updateCriteria;
            System.Collections.Generic.Dictionary<string, object> entityAsDictionary = updateCriteria.ToDictionary(true);
            // Overwrites any id already in the entity, so the body matches the path: an entity
            // carrying id "a" updated with id "b" sends "b".
            entityAsDictionary["id"] = id;
            string entitySerialized = JSONConverter.ToJSON(entityAsDictionary);
            Update(id, entitySerialized, errorCallback, domainParameter, callback);
        }

        /// <summary>
        /// Injects domainParameter and id under the default domain and entity parameter names, then
        /// PUTs the serialized body. It does no validation or session check of its own, so callers
        /// must do those first.
        /// </summary>
        protected void Update(string id, string entitySerialized, System.Action<System.Exception> errorCallback = null, string domainParameter = null, System.Action callback = null)
        {
            string uri = this.BaseServiceUri;
            uri = this.injectUrlParameter(domainParameter, DefaultDomainUrlParameter, uri);
            uri = this.injectUrlParameter(id, DefaultEntityUrlParameter, uri);
            this.PerformRequest(uri, HTTPMethods.Put, delegate(Request.IRequest request, Request.IResponse response)
            {
                this._processEditResponse(request, response, callback, errorCallback);
            }
            , errorCallback, body: entitySerialized);
        }

        #endregion


        #region Utilities

        /// <summary>
        /// Returns true at once when isRequired is false. Otherwise both a SessionsService and its
        /// CurrentSession must exist; each missing one is reported as InvalidSDKUsageException and
        /// yields false.
        /// </summary>
        protected bool checkSession(Action<Exception> errorCallback, bool isRequired = true) {

			if (isRequired && (SessionsService == null)) {
				CallbackTools.NotifyError(new InvalidSDKUsageException("Cannot require session in SessionService property is set to null."), errorCallback);
				return false;
			}

			if (isRequired && (SessionsService.CurrentSession == null)) {
				CallbackTools.NotifyError(new InvalidSDKUsageException("No session established with the platform. Login first to use this service."), errorCallback);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Maps a POST reply: 200 and 201 read the body directly, 202 means the create was queued
		/// and must be polled, and any other status is a ProtocolBrokenException.
		/// </summary>
		private void _processPostResponseAsText(Request.IRequest request, Request.IResponse response, Action<string> callback, Action<Exception> errorCallback, bool arrayReceived = false)
		{
			// With no callback the status is not examined, so neither callback nor errorCallback
			// runs from this handler.
			if(callback == null)
			{
				return;
			}
			switch(response.StatusCode)
			{
			case (int)HTTPStatusCode.OK:
			case (int)HTTPStatusCode.CREATED:
				_processResponseAsText(request, response, callback, errorCallback);
				break;
			case (int)HTTPStatusCode.ACCEPTED:
				_processAsyncResponseAsText(response, callback, errorCallback, arrayReceived);
				break;
			default:
				CallbackTools.NotifyError(new ProtocolBrokenException(string.Format("Unexpected response: {0} returned from server", response.StatusCode)), errorCallback);
				break;
			}
		}

		/// <summary>
		/// Same mapping for PUT and DELETE, but only 200 counts as direct success. Any status other
		/// than 200 or 202 is a ProtocolBrokenException, and a null callback again skips the status
		/// check.
		/// </summary>
		protected void _processEditResponse(Request.IRequest request, Request.IResponse response, Action callback, Action<Exception> errorCallback)
		{
			if(callback == null)
			{
				return;
			}
			switch(response.StatusCode)
			{
			case (int)HTTPStatusCode.OK:
				callback();
				break;
			case (int)HTTPStatusCode.ACCEPTED:
				_processAsyncResponse(response, callback, errorCallback);
				break;
			default:
				CallbackTools.NotifyError(new ProtocolBrokenException(string.Format("Unexpected response: {0} returned from server", response.StatusCode)), errorCallback);
				break;
			}
		}

		/// <summary>
		/// Parses the text result: "42" gives 42, while "-1", "4.5" or an empty body fail
		/// uint.TryParse and are reported as ProtocolBrokenException.
		/// </summary>
		private void _processResponseAsUint(Request.IRequest request, Request.IResponse response, Action<uint> callback, Action<Exception> errorCallback)
		{
			this._processResponseAsText(request, response, text => {
				uint parsed;
				if(!uint.TryParse(text, out parsed))
				{
					CallbackTools.NotifyError(new ProtocolBrokenException(string.Format("Non-integral value ({0}) returned back from the server", text)), errorCallback);
					return;
				}
				CallbackTools.NotifySuccess(parsed, callback);
			}, errorCallback);
		}

		/// <summary>
		/// A 202 reply must carry a Location header for the queued job. Without it the result
		/// cannot be fetched, which is reported as misuse. Polling starts with retryCount 0.
		/// </summary>
		private void _processAsyncResponseAsText(IResponse response, Action<string> callback, Action<Exception> errorCallback, bool arrayReceived = false)
		{
			if(!response.Headers.ContainsKey(HEADER_LOCATION))
			{
				CallbackTools.NotifyError(new InvalidSDKUsageException("This service will never return the created resource due to multiple resources being created asynchronously: remove the response callback from this call."), errorCallback);
				return;
			}
			System.String locationURL = response.Headers[HEADER_LOCATION];
			pollAsyncronousCreateResult(locationURL, callback, errorCallback, 0, arrayReceived);
		}

		/// <summary>
		/// Adapts a parameterless callback by ignoring the text. arrayReceived stays false, so the
		/// final body is still unwrapped and an empty list is an error before callback runs.
		/// </summary>
		private void _processAsyncResponse(IResponse response, Action callback, Action<Exception> errorCallback) {
			_processAsyncResponseAsText(response, text => {
				callback();
			}, errorCallback);
		}

        /// <summary>
        /// Polls the job at the absolute locationURL and parses each reply as an
        /// AsynchronousResult. A null parse result stops polling. Any status other than pending,
        /// ready or error ends it without calling either callback.
        /// </summary>
        protected void pollAsyncronousCreateResult(string locationURL, System.Action<string> callback, System.Action<System.Exception> errorCallback, int retryCount = 0, bool arrayReceived = false)
        {
            this.Get(locationURL, (string text, HeaderCollection headers) =>
                {
                    AsynchronousResult result = EntityFactory<AsynchronousResult>.CreateOrDefault(text, false, errorCallback);
                    if (result == null)
                    {
                        return;
                    }
                    switch (result.status)
                    {
                        case "pending":
                            // Calls run with retryCount 0 to 20, so at most 21 polls are made. A
                            // job still pending at retryCount 20 is reported as exhausted; earlier
                            // ones wait a random interval on MainController.
                            if (retryCount < 20)
                            {
                                CallbackTools.CallLater(MainController, _getAsyncRandomWaitInterval(), delegate()
                                {
                                    pollAsyncronousCreateResult(locationURL, callback, errorCallback, retryCount + 1, arrayReceived);
                                }
                                );
                            }
                            else
                            {
                                CallbackTools.NotifyError(new ProtocolBrokenException("Could not poll for asynchronous object: Max retry count reached"), errorCallback);
                            }
                            break;
                        case "ready":
                            _getAsynchronousCreateResult(headers, callback, errorCallback, arrayReceived);
                            break;
                        case "error":
                            CallbackTools.NotifyError(result.Error, errorCallback);
                            break;
                    }

                }, delegate(System.Exception exception)
                {
                    CallbackTools.NotifyError(exception, errorCallback);
                }, true);
        }

		/// <summary>
		/// Fetches the finished result from the Location header of the last poll reply. When that
		/// header is absent, callback receives null as a success.
		/// </summary>
		private void _getAsynchronousCreateResult(HeaderCollection headers, Action<string> callback, Action<Exception> errorCallback, bool arrayReceived = false) {
			if(!headers.ContainsKey(HEADER_LOCATION)) {
				CallbackTools.NotifySuccess((string)null, callback);
				return;
			}
			this.Get(headers[HEADER_LOCATION], text => {
				_onGetAsynchronousCreateResultSuccess(text, callback, errorCallback, arrayReceived);
			}, errorCallback, isFullURL: true);
		}

		/// <summary>
		/// Unless arrayReceived is true, the body is taken as a one-element JSON array and its
		/// first and last characters are dropped: "[{"id":"7"}]" becomes "{"id":"7"}". A body of
		/// "[]" leaves an empty string, which is reported as ProtocolBrokenException.
		/// </summary>
		private void _onGetAsynchronousCreateResultSuccess(System.String text, Action<string> callback, Action<Exception> errorCallback, bool arrayReceived = false)
		{
			if(arrayReceived) {
				CallbackTools.NotifySuccess(text, callback);
				return;
			}
			string textWithoutArray = text.Substring(1, text.Length - 2);
			if(textWithoutArray.Length == 0) {
                CallbackTools.NotifyError(new ProtocolBrokenException("Platform returned an empty list after ansychrnonous polling. Object could not be created or link points to already deleted resource."), errorCallback);
				return;
			}
			CallbackTools.NotifySuccess(textWithoutArray, callback);
		}

		/// <summary>
		/// Unlike the callback-based methods, this throws InvalidOperationException, with one
		/// message for every case, when the session service, the current session or its
		/// application_id is missing or empty.
		/// </summary>
		public string GetCurrentApplicationId() {
			InvalidOperationException exc =  new InvalidOperationException("Can't determine current application id");
			if (!ValidatorTools.ArgumentIsNotNull(SessionsService, "session service", null)) {
				throw exc;
			}
			if (!ValidatorTools.ArgumentIsNotNull(SessionsService.CurrentSession, "current session", null)) {
				throw exc;
			}
			if (!ValidatorTools.StringArgumentIsNotNullOrEmpty(SessionsService.CurrentSession.application_id, "application id", null)) {
				throw exc;
			}
			return SessionsService.CurrentSession.application_id;
		}

        /// <summary>
        /// Wraps a typed entity callback into a text callback that builds the entity with
        /// EntityFactory first. A null callback yields null, so the POST and edit handlers above
        /// skip the response entirely.
        /// </summary>
        protected System.Action<string> convertToStringCallback<TEntity>(System.Action<TEntity> callback) where TEntity : Entity, new()
        {
            Action<string> convertCallback = null;
            if (callback != null)
            {
                convertCallback = new System.Action<string>((string text) =>
                        {
                            var entity = EntityFactory<TEntity>.Create(text, false);
                            if (callback != null)
                            {
                                callback(entity);
                            }
                        });
            }
            return convertCallback;
        }
		#endregion

		#region IService compatibility

		/// <summary>
		/// Used internaly.
		/// </summary>
		Belvinia.Request.IRequestFactory IService.RequestFactory {
			// Explicit IService member forwarding to the inherited RequestFactory, so setting it
			// through the interface changes this instance's own factory.
			get {
				return this.RequestFactory;
			}
			set {
				this.RequestFactory = value;
			}
		}
		#endregion
	}
}
