// Stand-in for BestHTTP's HTTPManager and HTTPProxy: the one HttpClient all requests share, going
// through the proxy when one is set (local addresses, such as the server stand-in, directly). Redirects
// are handed to the caller, not followed: the SDK's browser sign-in reads the 303 itself.
using System;
using System.Net;
using System.Net.Http;

namespace BestHTTP
{
	public static class HTTPManager
	{
		private static readonly object _lock = new object();
		private static HTTPProxy _proxy;
		private static HttpClient _client;

		public static HTTPProxy Proxy
		{
			set { lock (_lock) { _proxy = value; _client = null; } }
		}

		internal static HttpClient Client
		{
			get
			{
				lock (_lock)
				{
					if (_client == null)
					{
						var handler = new SocketsHttpHandler { UseCookies = false, ConnectTimeout = TimeSpan.FromSeconds(20), AutomaticDecompression = DecompressionMethods.All, AllowAutoRedirect = false, UseProxy = _proxy != null };
						if (_proxy != null)
						{
							handler.Proxy = new WebProxy(_proxy.Address, true);
						}
						_client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(60) };
					}
					return _client;
				}
			}
		}
	}

	public class HTTPProxy
	{
		public HTTPProxy(Uri address)
		{
			Address = address;
		}

		public Uri Address { get; private set; }
	}
}
