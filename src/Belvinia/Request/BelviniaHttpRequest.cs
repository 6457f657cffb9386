using System.Collections.Generic;
using System.Linq;
using BestHTTP;
using BestHTTP.Forms;
using System;

namespace Belvinia.Request
{
	/// <summary>
	/// BestHTTP instance wrapper.
	/// It's possible to replace this class with any other HTTP or other transportation layer provider 
	/// by inheriting <see cref="IRequest"/> and implementing all its methods including properties.
	/// </summary>
	public class BelviniaHttpRequest : IRequest
	{
		private readonly HTTPRequest _request;
		private readonly HeaderCollection _headers;
		private readonly string _bodyAsText;

		/// <summary>
		/// Constructs a new request object witin the specified URL, HTTP method, HTTP headers object (which is either optional or not) and request body in a string format (optional).
		/// </summary>
		/// <param name="url">URL.</param>
		/// <param name="method">HTTP method.</param>
		/// <param name="headers">Headers.</param>
		/// <param name="body">Body in a plain text format.</param>
		public BelviniaHttpRequest(Uri url, HTTPMethods method, HeaderCollection headers = null, string body = null)
		{
			// The headers object is kept by reference, so Headers later returns this same
			// collection and a retry reuses it.
			_headers = headers;
			_request = new HTTPRequest(url, method);
			if (_headers != null)
			{
				foreach (var kvHeader in _headers)
				{
					// Each header is copied onto the BestHTTP request one by one; changes made to
					// the collection after construction do not reach this request.
					this._request.SetHeader(kvHeader.Key, kvHeader.Value);
				}
			}
			// The text is kept alongside the bytes because a retry rebuilds the request from
			// BodyAsText, not from RawData.
			this._bodyAsText = body;
			if (_bodyAsText != null)
			{
				// The body is sent as UTF-8 bytes; with a null body RawData is left unset.
				this._request.RawData = System.Text.Encoding.UTF8.GetBytes(_bodyAsText);
			}
		}

		/// <summary>
		/// Constructs a new request object witin the specified URL, HTTP method, HTTP headers object (which is either optional or not) and request body in a string format (optional).
		/// This constructor is different because it constructs multipart/form-data message instead of plain text.
		/// </summary>
		/// <param name="url">URL.</param>
		/// <param name="method">HTTP method.</param>
		/// <param name="headers">Headers.</param>
		/// <param name="fields">Body fields in the form of dictionary (keys and values relate to request body fields names and values).</param>
		/// <param name="binaryContentFieldName">Binary content field name (optional).</param>
		/// <param name="content">Binary content of file to be uploaded.</param>
		public BelviniaHttpRequest(Uri url, HTTPMethods method, HeaderCollection headers = null, 
			IDictionary<string, string> fields = null,
			string binaryContentFieldName = "content", byte[] content = null)
		{
			// For multipart requests no text body is stored, so BodyAsText stays null and a retry
			// of this request goes out without the form data.
			_headers = headers;
			_request = new HTTPRequest(url, method);
			var httpMultipartFormData = new HTTPMultiPartForm();
			if (fields != null)
			{
				foreach (var key in fields.Keys)
				{
					httpMultipartFormData.AddField(key, fields[key]);
				}
			}
			// Binary data is always added under binaryContentFieldName, even when content is null.
			httpMultipartFormData.AddBinaryData(binaryContentFieldName, content);
			// RawData is taken from the form here, before the headers are copied and the form
			// prepares the request.
			_request.RawData = httpMultipartFormData.GetData();

			if (_headers != null)
			{
				foreach (var headerKey in _headers.Keys)
				{
					_request.SetHeader(headerKey, _headers[headerKey]);
				}
			}
			// This comes after the custom headers, so the form's own content headers are set last.
			httpMultipartFormData.PrepareRequest(_request);
		}

		/// <summary>
		/// Gets the raw request body.
		/// Returns binary data.
		/// </summary>
		public byte[] Body
		{
			get { return this._request.RawData; }
		}

		/// <summary>
		/// Gets the request body as a plain text.
		/// Returns a plain text body.
		/// This field is useful only in case the body was generated with a plain text field; then it's 
		/// returned without being deserialized from a raw (binary) data.
		/// </summary>
		public string BodyAsText
		{
			get { return _bodyAsText; }
		}

		/// <summary>
		/// State of the request.
		/// </summary>
		public string State
		{
			get { return _request.State.ToString(); }
		}

		/// <summary>
		/// Absolute URL of the request.
		/// </summary>
		public string AbsoluteURL
		{
			get { return this._request.Uri.AbsoluteUri; }
		}

		/// <summary>
		/// URL object of the request.
		/// </summary>
		public Uri URL
		{
			get { return this._request.Uri; }
		}

		/// <summary>
		/// Headers set got the request in the form of <see cref="HeaderCollection"/> object.
		/// </summary>
		public HeaderCollection Headers
		{
			get { return this._headers; }
		}

		/// <summary>
		/// HTTP method set for the request.
		/// </summary>
		public HTTPMethods Method
		{
			get { return this._request.MethodType; }
		}

		/// <summary>
		/// Number of retries performed by SDK if there were any errors which should have been retried.
		/// </summary>
		public uint RetryCount { get; set; }

		/// <summary>
		/// Tries to execute the request asynchronously (callback is called on a separate thread by BestHTTP module which is the last option provided by this module).
		/// Callback is called on completion (or on max. retry count exceeded).
		/// </summary>
		/// <param name="callback">Callback function.</param>
		public void Send(Action<IRequest, IResponse> callback = null)
		{
			this._request.Callback = (innerRequest, innerResponse) =>
			{
				// This uses the non-short-circuit OR, so both operands are evaluated; either null
				// reports a missing response to the callback.
				if (innerRequest == null | innerResponse == null)
				{
					if (callback != null)
					{
						// A null response is passed on as null, which the communication module
						// treats as no connection and may retry.
						callback(this, null);
					}
				}
				else
				{
					if (callback != null)
					{
						callback(this, new BelviniaHttpResponse(innerResponse));
					}
				}
			};
			// The callback is attached before sending so that a quick completion is not missed.
			this._request.Send();
		}

		/// <summary>
		/// Aborts the request. User may not use this method due to security reasons
		/// (some server-side errors are returned even though abort successful, so the request may be completed in vain).
		/// </summary>
		public void Abort()
		{
			this._request.Abort();
		}
	}
}
