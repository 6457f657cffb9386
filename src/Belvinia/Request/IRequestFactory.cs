/*
 * Declares request construction: one method with an optional string body, another with a field map
 * and a byte array sent under a field named content by default.
 */
using System;
using System.Collections.Generic;

namespace Belvinia.Request
{
    public interface IRequestFactory
    {
        IRequest CreateRequestObject(Uri url, BestHTTP.HTTPMethods method, HeaderCollection headers = null, string body = null);

        IRequest CreateRequestObjectWithBinaryContent(Uri url, BestHTTP.HTTPMethods method, HeaderCollection headers = null, IDictionary<string, string> fields = null, string binaryContentFieldName = "content", byte[] content = null);
    }
}
