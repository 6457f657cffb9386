// Stand-in for BestHTTP's HTTPRequest (with HTTPMethods, HTTPRequestStates, OnRequestFinishedDelegate),
// written on System.Net.Http: the request is sent on the thread pool and its callback is delivered
// once, on the main thread during a frame; a transport failure, time-out or abort gives a null response.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace BestHTTP
{
	public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

	/// <summary>
	/// BestHTTP's HTTPMethods also has Head, Patch and other verbs; this stub has only these four.
	/// </summary>
	public enum HTTPMethods
	{
		Get,
		Post,
		Put,
		Delete
	}

	/// <summary>
	/// BestHTTP's enum also has Queued and ConnectionTimedOut; in this stub a request goes straight
	/// from Initial to Processing.
	/// </summary>
	public enum HTTPRequestStates
	{
		Initial,
		Processing,
		Finished,
		Error,
		Aborted,
		TimedOut
	}

	public class HTTPRequest
	{
		private readonly Dictionary<string, string> _headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private readonly CancellationTokenSource _abort = new CancellationTokenSource();

		public HTTPRequest(Uri uri, HTTPMethods methodType) : this(uri, methodType, null)
		{
		}

		public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
		{
			Uri = uri;
			MethodType = methodType;
			Callback = callback;
			State = HTTPRequestStates.Initial;
		}

		public Uri Uri { get; private set; }

		public HTTPMethods MethodType { get; private set; }

		public byte[] RawData { get; set; }

		public HTTPRequestStates State { get; private set; }

		public OnRequestFinishedDelegate Callback { get; set; }

		public void SetHeader(string name, string value)
		{
			_headers[name] = value;
		}

		public HTTPRequest Send()
		{
			State = HTTPRequestStates.Processing;
			HttpRequestMessage message = _createMessage();
			HttpClient client = HTTPManager.Client;
			Task.Run(async () =>
			{
				HTTPResponse response = null;
				HTTPRequestStates state;
				try
				{
					using (HttpResponseMessage answer = await client.SendAsync(message, _abort.Token))
					{
						response = new HTTPResponse((int)answer.StatusCode, await answer.Content.ReadAsByteArrayAsync(), _lowerCasedHeaders(answer));
					}
					state = HTTPRequestStates.Finished;
				}
				catch (Exception e)
				{
					state = _abort.IsCancellationRequested ? HTTPRequestStates.Aborted
						: e is OperationCanceledException || e.InnerException is TimeoutException ? HTTPRequestStates.TimedOut
						: HTTPRequestStates.Error;
				}
				UnityEngine.StandInEngine.PostToMainThread(() => _finish(state, response));
			});
			return this;
		}

		public void Abort()
		{
			_abort.Cancel();
		}

		private void _finish(HTTPRequestStates state, HTTPResponse response)
		{
			State = state;
			if (Callback != null)
			{
				Callback(this, response);
			}
		}

		private HttpRequestMessage _createMessage()
		{
			var message = new HttpRequestMessage(new HttpMethod(MethodType.ToString().ToUpperInvariant()), Uri);
			if (RawData != null)
			{
				message.Content = new ByteArrayContent(RawData);
			}
			foreach (var header in _headers)
			{
				if (string.Equals(header.Key, "Host", StringComparison.OrdinalIgnoreCase))
				{
					message.Headers.Host = header.Value;
				}
				else if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
				{
					// Content headers (Content-Type, ...) can only go on a body.
					message.Content.Headers.Remove(header.Key);
					message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
				}
			}
			return message;
		}

		private static Dictionary<string, List<string>> _lowerCasedHeaders(HttpResponseMessage answer)
		{
			var headers = new Dictionary<string, List<string>>();
			foreach (var header in System.Linq.Enumerable.Concat(answer.Headers, answer.Content.Headers))
			{
				List<string> values;
				if (!headers.TryGetValue(header.Key.ToLowerInvariant(), out values))
				{
					headers[header.Key.ToLowerInvariant()] = values = new List<string>();
				}
				values.AddRange(header.Value);
			}
			return headers;
		}
	}
}
