/*
 * Declares an HTTP request using BestHTTP's method enum, exposing body, URL, headers and a
 * settable retry count; Send passes the request and its IResponse to a callback.
 */
using System;

namespace Belvinia.Request
{
    public interface IRequest
    {
        byte[] Body { get; }

        string BodyAsText { get; }

        string State { get; }

        string AbsoluteURL { get; }

        Uri URL { get; }

        BestHTTP.HTTPMethods Method { get; }

        HeaderCollection Headers { get; }

        uint RetryCount { get; set; }

        void Send(Action<IRequest, IResponse> callback = null);

        void Abort();
    }
}
