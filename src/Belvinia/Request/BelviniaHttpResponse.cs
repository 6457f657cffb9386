using BestHTTP;
using UnityEngine;

namespace Belvinia.Request
{
	/// <summary>
	/// Wrapper object for BestHTTP module response.
	/// </summary>
	public class BelviniaHttpResponse : IResponse
	{
		private readonly HTTPResponse _response;

		public BelviniaHttpResponse(HTTPResponse response)
		{
			this._response = response;
		}

		/// <summary>
		/// Returns the HTTP response body as raw bytes.
		/// </summary>
		public byte[] Body
		{
			get { return this._response.Data; }
		}

		/// <summary>
		/// Returns the HTTP response body as a plain text.
		/// </summary>
		public string BodyAsText
		{
			get { return this._response.DataAsText; }
		}

		/// <summary>
		/// Gets the HTTP response body as a Texture2D image.
		/// </summary>
		public Texture2D BodyAsImage
		{
			get { return this._response.DataAsTexture2D; }
		}

		/// <summary>
		/// Returns the HTTP response status code.
		/// </summary>
		public uint StatusCode
		{
			// The BestHTTP status code is cast to uint, so callers compare against unsigned values
			// such as 400.
			get { return (uint)this._response.StatusCode; }
		}

		/// <summary>
		/// Returns the HTTP response headers in form of <see cref="HeaderCollection"/> object.
		/// Use <see cref="HeaderCollection"/> methods to access actual values.
		/// </summary>
		public HeaderCollection Headers
		{
			// A new collection is built from the response headers on every read.
			get { return HeaderCollection.FromDictionary(this._response.Headers); }
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="Belvinia.Request.BelviniaHttpResponse"/> is already received response.
		/// </summary>
		/// <value><c>true</c> if is received; otherwise, <c>false</c>.</value>
		public bool IsReceived
		{
			// This only reports whether a response object was wrapped; it says nothing about the
			// status code.
			get { return this._response != null; }
		}
	}
}
