/*
 * Declares GET and POST requests that return IEnumerator, so a caller can step through them, each
 * passing a RESTResponse to a listener.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Swrve.REST
{
    public interface IRESTClient
    {
        IEnumerator Get(string url, Action<RESTResponse> listener);
        IEnumerator Post(string url, byte[] encodedData, Dictionary<string, string> headers, Action<RESTResponse> listener);
    }
}
