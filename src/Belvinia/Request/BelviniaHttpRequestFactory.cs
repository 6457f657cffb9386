using System;
using BestHTTP;
using System.Collections.Generic;
using Belvinia.Request;

namespace Belvinia.Request
{
	/// <summary>
	/// Factory for constructing requests of <see cref="BelviniaHttpRequest"/> type.
	/// </summary>
	public class BelviniaHttpRequestFactory : IRequestFactory
	{
		/// <summary>
		/// Creates request object with the specified parameters.
		/// </summary>
		/// <returns>The request object.</returns>
		/// <param name="url">URL.</param>
		/// <param name="method">HTTP method.</param>
		/// <param name="headers">Headers.</param>
		/// <param name="body">Body.</param>
		public IRequest CreateRequestObject(Uri url, HTTPMethods method, HeaderCollection headers = null, string body = null)
		{
			// Every request is registered, so the registry grows until ClearFinished is called.
			IRequest request = new BelviniaHttpRequest(url, method, headers, body);
			RequestRegistry.Register(request);

			return request;
		}

		/// <summary>
		/// Creates request object with the specified parameters; this method is mostly used for file upload.
		/// </summary>
		/// <returns>The request object.</returns>
		/// <param name="url">URL.</param>
		/// <param name="method">HTTP method.</param>
		/// <param name="headers">Headers.</param>
		/// <param name="fields">Fields of the object being created on server.</param>
		/// <param name="binaryContentFieldName">Field name which will hold the uploaded file raw content.</param>
		/// <param name="content">File raw content.</param>
		public IRequest CreateRequestObjectWithBinaryContent(Uri url, HTTPMethods method, HeaderCollection headers = null,
				IDictionary<string, string> fields = null,
				string binaryContentFieldName = "content", byte[] content = null)
		{
			// The method argument is ignored and the request is always sent as POST.
			IRequest request = new BelviniaHttpRequest(url, HTTPMethods.Post, headers, fields, binaryContentFieldName, content);
			// Upload requests are registered the same way as plain ones.
			RequestRegistry.Register(request);

			return request;
		}
	}
}
