// Stand-in for BestHTTP's HTTPResponse: status, body and headers of a received answer, with the
// header names lower-cased.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace BestHTTP
{
	public class HTTPResponse
	{
		internal HTTPResponse(int statusCode, byte[] data, Dictionary<string, List<string>> headers)
		{
			StatusCode = statusCode;
			Data = data;
			Headers = headers;
		}

		public int StatusCode { get; private set; }

		public byte[] Data { get; private set; }

		public string DataAsText
		{
			get { return Encoding.UTF8.GetString(Data); }
		}

		/// <summary>
		/// Images are not decoded here: missing art is a blank placeholder.
		/// </summary>
		public Texture2D DataAsTexture2D
		{
			get { return new Texture2D(2, 2, TextureFormat.ARGB32, false); }
		}

		public Dictionary<string, List<string>> Headers { get; private set; }
	}
}
