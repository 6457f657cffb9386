using System;
using System.Collections.Generic;
using BestHTTP;
using Belvinia.Request;
using UnityEngine;

namespace Belvinia.Services
{
    /// <summary> 
    /// Provides high-level access for transportation layer described by module <see cref="Belvinia.Request"/>. 
    /// </summary> 
    /// <remarks> 
    /// You should not neither create an instance of this class nor call any methods separately. 
    /// </remarks> 
    public class CommunicationModule : ICommunicationModule
    {
        /// <summary> 
        /// Async polling request maximum retry count. 
        /// </summary> 
        public const int ASYNC_POLL_MAX_RETRY_COUNT = 20;
        /// <summary> 
        /// Minimum time in seconds to wait between each polling request. 
        /// </summary> 
        public const float ASYNC_POLL_MIN_TIME_FOR_NEXT_CALL_SECONDS = .5f;
        /// <summary> 
        /// Maximum time in seconds to wait between each polling request. 
        /// </summary> 
        public const float ASYNC_POLL_MAX_TIME_FOR_NEXT_CALL_SECONDS = 1.5f;
        /// <summary> 
        /// Maximum requests count which could be reiterated due no internet exception. 
        /// </summary> 
        public const int NO_INTERNET_MAX_RETRY_COUNT = 3;
        /// <summary> 
        /// Maximum requests count which could be reiterated due server returned back is busy exception. 
        /// </summary> 
        public const int SERVER_BUSY_MAX_RETRY_COUNT = 20;
        /// <summary> 
        /// Minimum time in seconds to wait between each request retry due errors. 
        /// </summary> 
        public const float REPEATABLE_ERROR_MIN_TIME_FOR_NEXT_CALL_SECONDS = 1f;
        /// <summary> 
        /// Maximum time in seconds to wait between each request retry due errors. 
        /// </summary> 
        public const float REPEATABLE_ERROR_MAX_TIME_FOR_NEXT_CALL_SECONDS = 2.5f;
        /// <summary> 
        /// Disabled URL parameter. 
        /// </summary> 
        public static readonly string DISABLED_URL_PARAMETER = string.Empty;

        /// <summary>
        /// Location header name
        /// </summary>
        public static readonly string HEADER_LOCATION = "location";

		/// <summary>
		/// Query string factory.
		/// </summary>
		private QueryStringFactory _queryStringFactory;

        public CommunicationModule()
        {
            // The factory is public and can be swapped, so retries also go through whatever
            // factory is set when they run.
            RequestFactory = new BelviniaHttpRequestFactory();
			_queryStringFactory = new QueryStringFactory();
        }

        /// <summary> 
        /// Gets or sets sessions service. 
        /// </summary> 
        /// <value> 
        /// The sessions service. 
        /// </value> 
        public ISessionsService SessionsService { get; set; }

        /// <summary> 
        /// Gets or sets request factory. 
        /// </summary> 
        /// <value> 
        /// The request factory. 
        /// </value> 
        public IRequestFactory RequestFactory { get; set; }

        /// <summary> 
        /// Gets main controller component. 
        /// </summary> 
        /// <value> 
        /// The main controller. 
        /// </value> 
        protected Controller MainController
        {
            get
            {
                // A scene search on every read; retries need a Controller in the scene to schedule
                // on.
                return UnityEngine.GameObject.FindObjectOfType<Controller>();
            }
        }

        /// <summary> 
        /// Performs request to the Belvinia servers able to be used for most of requests. 
        /// </summary> 
        /// <param name="uri">URI (not full).</param> 
        /// <param name="method">HTTP method.</param> 
        /// <param name="callback">Success-callback: usually parses the response and calls other callback(s), if applicable or it is the end of transaction.</param> 
        /// <param name="errorCallback">Error-callback: if error should be handled (notified) separately to <see cref="Belvinia.Entities.BaseException"/>.</param> 
        /// <param name="customHeaders">Optional custom HTTP headers.</param> 
        /// <param name="body">Body for POST/PUT requests in plain-text (usually in JSON serialized format).</param> 
        /// <param name="isFullURL">True to use only this URL (and not to merge it with base URL).</param> 
        /// <param name="includeStandardHeaders">Flag to use standard HTTP headers (false to use only provided ones).</param>
        public void PerformRequest(string uri, HTTPMethods method = HTTPMethods.Get,
                                   Action<IRequest, IResponse> callback = null, Action<Exception> errorCallback = null,
                                   HeaderCollection customHeaders = null, string body = null, bool isFullURL = false,
                                   bool includeStandardHeaders = true)
        {
            // An invalid or relative URI throws here, synchronously, before any callback is
            // involved.
            var url = createURLFromURI(uri, isFullURL);
            HeaderCollection headers = null;
            if (includeStandardHeaders)
            {
                headers = createStandardHeaders();
            }
            else
            {
                // Without standard headers the collection still starts empty, so custom headers
                // can be merged into it.
                headers = new HeaderCollection();
            }
            if (customHeaders != null)
            {
                // Custom headers are merged after the standard ones, so they can change entries
                // such as Content-Type.
                headers.MergeWithOther(customHeaders);
            }
            var request = RequestFactory.CreateRequestObject(url, method, headers, body);
            request.Send((innerRequest, innerResponse) =>
            {
                this._retrieveResponseAndCheckErrorCodes(innerRequest, innerResponse, callback, errorCallback);
            });
        }

        /// <summary> 
        /// Performs file upload to Belvinia servers. 
        /// </summary> 
        /// <param name="uri">URI (not full).</param> 
        /// <param name="fields">POST-body fields.</param> 
        /// <param name="fileContent">File content.</param> 
        /// <param name="contentFieldName">Content field name.</param> 
        /// <param name="callback">Success-callback.</param> 
        /// <param name="errorCallback">Error-callback.</param> 
        /// <param name="customHeaders">Custom HTTP headers.</param> 
        /// <param name="isFullURL">True to use only this URL (and not to merge it with base URL).</param>
        public void PerformFileUpload(string uri,
                                      IDictionary<string, string> fields, byte[] fileContent,
                                      string contentFieldName = "content",
                                      Action<IRequest, IResponse> callback = null, Action<Exception> errorCallback = null,
                                      HeaderCollection customHeaders = null, bool isFullURL = false)
        {
            var url = createURLFromURI(uri, isFullURL);
            // Uploads always carry the standard headers, including Content-Type application/json;
            // the multipart form sets its own content headers later.
            var headers = createStandardHeaders();
            if (customHeaders != null)
            {
                headers.MergeWithOther(customHeaders);
            }

            Func<IRequest> rebuild = () => RequestFactory.CreateRequestObjectWithBinaryContent(url, HTTPMethods.Post, headers, fields, contentFieldName, fileContent);
            var request = rebuild();
            request.Send((innerRequest, innerResponse) =>
            {
                this._retrieveResponseAndCheckErrorCodes(innerRequest, innerResponse, callback, errorCallback, rebuild);
            });
        }

        #region Protected functions
        /// <summary> 
        /// Creates the URL from URI. 
        /// </summary> 
        /// <returns>The <see cref="Uri"/>.</returns> 
        /// <param name="uri">URI.</param> 
        /// <param name="isFullURL">True if using full URL.</param>
        protected Uri createURLFromURI(string uri, bool isFullURL = false)
        {
            if (isFullURL)
            {
                return new Uri(uri);
            }
            if (Settings.BaseUri.OriginalString.EndsWith("/"))
            {
                return new Uri(string.Format("{0}{1}", Settings.BaseUri.OriginalString, uri));
            }
            return new Uri(string.Format("{0}/{1}", Settings.BaseUri.OriginalString, uri));
        }

        /// <summary> 
        /// Creates the standard HTTP headers for Belvinia requests. 
        /// </summary> 
        /// <returns>The standard headers.</returns> 
        protected HeaderCollection createStandardHeaders()
        {
            var headers = new HeaderCollection();
            headers.Add("Content-Type", "application/json");
            if (this.SessionsService != null)
            {
                var currentSession = this.SessionsService.CurrentSession;
                // Authorization is sent only for a session with a non-empty id; the bare id is
                // used as the value.
                if (currentSession != null && !string.IsNullOrEmpty(currentSession.id))
                {
                    headers.Add("Authorization", currentSession.id);
                }
            }

            // Host always includes the port, for example "h:443" even for the default HTTPS port.
            headers.Add("Host", string.Format("{0}:{1}", Settings.BaseUri.Host, Settings.BaseUri.Port));
            headers.Add("Accept-Version", Settings.APIVersion);

            return headers;
        }

        /// <summary> 
        /// Adds URL parameter if exists in the specified filters or current session. 
        /// </summary> 
        /// <returns>Changed URI.</returns> 
        /// <param name="filters">Filters.</param> 
        /// <param name="ignoredFields">Fields to be ignored.</param> 
        /// <param name="fieldName">Field name.</param> 
        /// <param name="uri">URI.</param> 
        /// <remarks> 
        /// This function is useful when current session has the specified field and user want to take it into consideration. 
        /// </remarks> 
        protected string addUrlParameterIfExistFromFiltersOrCurrentSession(Criteria.FilterCollection filters,
                                                                           List<string> ignoredFields,
                                                                           string fieldName, string uri)
        {
            if (filters.ContainsKey(fieldName))
            {
                var value = filters[fieldName].Value;
                // Values that are collections cannot go into a path segment, so they are left for
                // the query string and are not added to ignoredFields.
                if (value is System.Collections.IEnumerable && !(value is string))
                {
                    return uri;
                }
                // The field is marked as used so that the query string does not repeat it.
                ignoredFields.Add(fieldName);
                return this.attachUrlParameter(value.ToString(), fieldName, uri);
            }
            // Only application_id falls back to the session; every other missing field leaves the
            // URI unchanged.
            if ("application_id" == fieldName && this.SessionsService.CurrentSession != null && this.SessionsService.CurrentSession.application_id != null)
            {
                return this.attachUrlParameter(this.SessionsService.CurrentSession.application_id, fieldName, uri);
            }
            return uri;
        }

        /// <summary> 
        /// Attaches (adds) the URL query string. 
        /// </summary> 
        /// <returns>The URI.</returns> 
        /// <param name="criteria">Criteria.</param> 
        /// <param name="ignoredFields">Ignored fields.</param> 
        /// <param name="uri">URI.</param> 
        /// <remarks> 
        /// Query string syntax follows this specification: 
        /// "?parameter1=value1&parameter2=value2&...parameterN=valueN"; 
        /// In case of array of values, it follows this specification: 
        /// "?parameter1=value1,value2,value3" - for port    OBSOLETE: you should use "?parameter1=value1&parameter1=value2&parameter1=value3 
        /// </remarks> 
        protected string attachQueryString(Criteria criteria, List<string> ignoredFields, string uri)
        {
			string queryString = _queryStringFactory.Generate(criteria, ignoredFields);
            return this.attachQueryString(queryString, uri);
        }

        /// <summary> 
        /// Attaches (adds) the URL query string. 
        /// </summary> 
        /// <returns>URI.</returns> 
        /// <param name="criteria">Criteria.</param> 
        /// <param name="uri">URI.</param> 
        protected string attachQueryString(Dictionary<string, object> criteria, string uri)
        {
            string queryString = _queryStringFactory.Generate(criteria);
            return this.attachQueryString(queryString, uri);
        }

        /// <summary> 
        /// Attaches (adds) the URL query string. 
        /// </summary> 
        /// <returns>URI.</returns> 
        /// <param name="queryString">Query string.</param> 
        /// <param name="uri">URI.</param> 
        protected string attachQueryString(string queryString, string uri)
        {
            if (!string.IsNullOrEmpty(queryString))
            {
                // The query string is appended with "?", so a URI that already has a query string
                // would end up with two.
                return string.Format("{0}?{1}", uri, queryString);
            }
            return uri;
        }

        /// <summary> 
        /// Attaches URL parameter. 
        /// </summary> 
        /// <returns>URI.</returns> 
        /// <param name="parameterValue">Parameter value.</param> 
        /// <param name="fieldName">Field name.</param> 
        /// <param name="uri">URI.</param> 
        /// <remarks> 
        /// URL parameters are written in form of brackets "{paramName}" and then can be used in search and replace 
        /// to recognize the substitution is needed and the field name. 
        /// </remarks> 
        protected string attachUrlParameter(string parameterValue, string fieldName, string uri)
        {
            // If a {field} placeholder exists it is replaced. Otherwise the value is added as a
            // new path segment, for example "states" becomes "states/42".
            string url = "{" + fieldName + "}";
            if (uri.Contains(url))
            {
                return uri.Replace(url, parameterValue);
            }
            else
            {
                return this.attachUrlParameter(parameterValue, uri);
            }
        }

        /// <summary> 
        /// Attaches URL parameter. 
        /// </summary> 
        /// <returns>URI.</returns> 
        /// <param name="parameterValue">Parameter value.</param> 
        /// <param name="uri">URI.</param> 
        protected string attachUrlParameter(string parameterValue, string uri)
        {
            return string.Format("{0}/{1}", uri, parameterValue);
        }

        /// <summary> 
        /// Injects URL parameter to specified URI. 
        /// </summary> 
        /// <returns>The URL parameter.</returns> 
        /// <param name="parameterValue">Parameter value.</param> 
        /// <param name="fieldName">Field name.</param> 
        /// <param name="uri">URI.</param> 
        protected string injectUrlParameter(string parameterValue, string fieldName, string uri)
        {
            // Unlike attachUrlParameter, a null value leaves the placeholder in place, and no
            // segment is ever appended.
            if (parameterValue == null) { return uri; }
            string url = "{" + fieldName + "}";
            return uri.Replace(url, parameterValue);
        }

        /// <summary> 
        /// Processes the response as text - used for all requests which are providing server response in (plain) text only. Used in Belvinia async callbacks syntax; 
        /// WARNING: actual callback is called only if there was no error. 
        /// </summary> 
        /// <param name="request">Request.</param> 
        /// <param name="response">Response.</param> 
        /// <param name="callback">Callback.</param> 
        /// <param name="errorCallback">Error callback.</param> 
        protected void _processResponseAsText(IRequest request, IResponse response, Action<string> callback,
                                              Action<Exception> errorCallback)
        {
            var responseText = response.BodyAsText;
            // An empty body on a successful status is treated as a protocol error, so endpoints
            // with no body cannot use this method.
            if (string.IsNullOrEmpty(responseText))
            {
                CallbackTools.NotifyError(new ProtocolBrokenException("Empty body returned back from the server"), errorCallback);
            }
            else
            {
                CallbackTools.NotifySuccess(responseText, callback);
            }
        }

        /// <summary> 
        /// Processes the response as text AND headers - used for all requests which are providing server response in (plain) text only. Used in Belvinia async callbacks syntax; 
        /// WARNING: actual callback is called only if there was no error. 
        /// </summary> 
        /// <param name="request">Request.</param> 
        /// <param name="response">Response.</param> 
        /// <param name="callback">Callback.</param> 
        /// <param name="errorCallback">Error callback.</param> 
        protected void _processResponseAsTextAndHeaders(IRequest request, IResponse response, Action<string, HeaderCollection> callback,
                                              Action<Exception> errorCallback)
        {
            var responseText = response.BodyAsText;
            if (string.IsNullOrEmpty(responseText))
            {
                CallbackTools.NotifyError(new ProtocolBrokenException("Empty body returned back from the server"), errorCallback);
            }
            else
            {
                CallbackTools.NotifySuccess(responseText, response.Headers, callback);
            }
        }

        /// <summary> 
        /// Retrieves the response and check error codes using specified callback and error callback. 
        /// </summary> 
        /// <param name="request">Request.</param> 
        /// <param name="response">Response.</param> 
        /// <param name="callback">Callback.</param> 
        /// <param name="errorCallback">Error callback.</param> 
        protected void _retrieveResponseAndCheckErrorCodes(IRequest request, IResponse response, Action<IRequest, IResponse> callback,
                                                  Action<Exception> errorCallback)
        {
            _retrieveResponseAndCheckErrorCodes(request, response, callback, errorCallback, null);
        }

        private void _retrieveResponseAndCheckErrorCodes(IRequest request, IResponse response, Action<IRequest, IResponse> callback,
                                                  Action<Exception> errorCallback, Func<IRequest> rebuild)
        {
            // No response counts as no connection. Retries allow RetryCount up to 3 (a fourth
            // retry), then the error is reported.
            if (response == null || !response.IsReceived)
            {
                // No internet ...
                if (this._isNoInternetRetryCountExceeded(request))
                {
                    CallbackTools.NotifyError(new ServerUnreachableException("No internet connection."), errorCallback);
                }
                else
                {
                    _retryRequest(request, callback, errorCallback, rebuild);
                }
            }
            else if (response.StatusCode >= 400)
            {
                // Any status of 400 or more is an error. Only server-busy errors are retried, up
                // to RetryCount 20, and all others are reported at once.
                var error = BaseException.FromResponse(response.BodyAsText, response.StatusCode);
                if (error is ServerIsBusyException && !this._isBusyRetryCountExceeded(request))
                {
                    this._retryRequest(request, callback, errorCallback, rebuild);
                }
                else
                {
                    CallbackTools.NotifyError(error, errorCallback);
                }
            }
            else
            {
                // Status codes below 400, including redirects, count as success.
                CallbackTools.NotifySuccess(request, response, callback);
            }
        }

        /// <summary> 
        /// Retries the request. 
        /// </summary> 
        /// <param name="request">Request.</param> 
        /// <param name="callback">Callback.</param> 
        /// <param name="errorCallback">Error callback.</param> 
        protected void _retryRequest(IRequest request, Action<IRequest, IResponse> callback, Action<Exception> errorCallback)
        {
            _retryRequest(request, callback, errorCallback, null);
        }

        private void _retryRequest(IRequest request, Action<IRequest, IResponse> callback, Action<Exception> errorCallback, Func<IRequest> rebuild)
        {
            // The wait is random, between 1 and 2.5 seconds, so that clients do not retry in step.
            CallbackTools.CallLater(this.MainController, _getRepeatableErrorRandomWaitInterval(), () =>
                {
                    // Unless a rebuild is given, the retry is rebuilt from the URL, method,
                    // headers and text body.
                    var newRequest = rebuild != null ? rebuild() : RequestFactory.CreateRequestObject(request.URL, request.Method, request.Headers,
                        request.BodyAsText);
                    // The count carries over through the chain of requests, so the limits apply to
                    // the whole sequence.
                    newRequest.RetryCount = request.RetryCount + 1;
                    newRequest.Send((innerRequest, innerResponse) =>
                        {
                            this._retrieveResponseAndCheckErrorCodes(innerRequest, innerResponse, callback, errorCallback, rebuild);
                        });
                });
        }

        /// <summary> 
        /// Checks whether busy retry count exceeded. Protected method. 
        /// </summary> 
        /// <returns><c>true</c>, if busy retry count exceeded was checked, <c>false</c> otherwise.</returns> 
        /// <param name="request">Request.</param> 
        protected bool _isBusyRetryCountExceeded(IRequest request)
        {
            // The literal 20 matches SERVER_BUSY_MAX_RETRY_COUNT. Because the test is strictly
            // greater, a request with RetryCount 20 is still retried.
            return request.RetryCount > 20;
        }

        /// <summary> 
        /// Checks whether no internet retry count exceeded. Protected method. 
        /// </summary> 
        /// <returns><c>true</c>, if not internet retry count exceeded was checked, <c>false</c> otherwise.</returns> 
        /// <param name="request">Request.</param> 
        protected bool _isNoInternetRetryCountExceeded(IRequest request)
        {
            // The literal 3 matches NO_INTERNET_MAX_RETRY_COUNT and uses the same strictly-greater
            // rule.
            return request.RetryCount > 3;
        }

        /// <summary> 
        /// Gets asynchronous random wait interval. 
        /// </summary> 
        /// <returns>The random wait interval for async polling.</returns> 
        protected static float _getAsyncRandomWaitInterval()
        {
            // 0.5 is the same value as ASYNC_POLL_MIN_TIME_FOR_NEXT_CALL_SECONDS, so the wait
            // falls between 0.5 and 1.5 seconds.
            return UnityEngine.Random.Range(0.5f, ASYNC_POLL_MAX_TIME_FOR_NEXT_CALL_SECONDS);
        }

        /// <summary> 
        /// Gets a random value in seconds to wait for the next request retry due to errors returned back. 
        /// </summary> 
        /// <returns>The repeatable error random wait interval.</returns> 
        protected static float _getRepeatableErrorRandomWaitInterval()
        {
            // Repeatable errors...
            return UnityEngine.Random.Range(REPEATABLE_ERROR_MIN_TIME_FOR_NEXT_CALL_SECONDS, REPEATABLE_ERROR_MAX_TIME_FOR_NEXT_CALL_SECONDS);
        }
        #endregion
    }
}
