/*
 * Declares the two transport calls that the service interfaces inherit: a general request and a
 * file upload, both answering with the request and response pair.
 */
using System;
using System.Collections.Generic;
using Belvinia.Request;

namespace Belvinia.Services
{
    public interface ICommunicationModule
    {
        /// <summary>
        /// Defaults to GET with standard headers included and isFullURL false.
        /// </summary>
        void PerformRequest(string uri, BestHTTP.HTTPMethods method = BestHTTP.HTTPMethods.Get, Action<IRequest, IResponse> callback = null, Action<Exception> errorCallback = null, HeaderCollection customHeaders = null, string body = null, bool isFullURL = false, bool includeStandardHeaders = true);

        void PerformFileUpload(string uri, IDictionary<string, string> fields, byte[] fileContent, string contentFieldName = "content", Action<IRequest, IResponse> callback = null, Action<Exception> errorCallback = null, HeaderCollection customHeaders = null, bool isFullURL = false);
    }
}
