// Stand-in of the game's backend server (the maker's server the Belvinia SDK talks to): a plain
// in-memory server on HttpListener, answering the SDK's routes with what it was sent and stored.
// This file: start and stop, request dispatch, authentication, errors and the query language
// (filter./search./order./limit/offset) shared by the routes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace BelviniaServer
{
	public partial class Server : IDisposable
	{
		public const string DefaultApplicationId = "test-app";
		/// <summary>The API version these routes follow (the SDK sends it as Accept-Version).</summary>
		public const string ApiVersion = "2.2.2";

		/// <summary>JSON written as is: no \u escapes for quotes, apostrophes or letters outside ASCII.</summary>
		private static readonly JsonSerializerOptions Plain = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		private readonly object _gate = new object();
		private HttpListener _listener;
		private Thread _thread;
		private int _failNext;
		private int _failStatus;

		/// <param name="resourcesPath">Folder whose DefaultJsonFiles/*.json are published as File resources; null finds the repo's src/Resources.</param>
		/// <param name="applicationId">The one application this server knows; logins for any other are refused.</param>
		public Server(string resourcesPath = null, string applicationId = DefaultApplicationId)
		{
			ResourcesPath = resourcesPath != null ? Path.GetFullPath(resourcesPath) : FindRepoResources();
			ApplicationId = applicationId;
		}

		public string ApplicationId { get; private set; }
		public string ResourcesPath { get; private set; }
		/// <summary>Labels published as File resources; null publishes every DefaultJsonFiles/*.json.</summary>
		public ISet<string> FileLabels { get; set; }
		public int Port { get; private set; }
		public string BaseUrl { get { return "http://127.0.0.1:" + Port + "/"; } }
		/// <summary>Receives one line per request (method, path, status).</summary>
		public Action<string> Log { get; set; }

		public static int FreePort()
		{
			var l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		public void Start(int port = 0)
		{
			if (_listener != null) throw new InvalidOperationException("already started");
			Port = port > 0 ? port : FreePort();
			_listener = new HttpListener();
			_listener.Prefixes.Add(BaseUrl);
			_listener.Start();
			var listener = _listener;
			_thread = new Thread(() => Loop(listener)) { IsBackground = true, Name = "BelviniaServer" };
			_thread.Start();
		}

		public void Stop()
		{
			if (_listener == null) return;
			_listener.Close();
			_thread.Join(2000);
			_listener = null;
			_thread = null;
		}

		public void Dispose()
		{
			Stop();
		}

		/// <summary>The next <paramref name="requests"/> requests are refused with <paramref name="status"/> (503: busy, 500: internal error).</summary>
		public void FailNext(int requests, int status = 503)
		{
			lock (_gate)
			{
				_failNext = requests;
				_failStatus = status;
			}
		}

		private void Loop(HttpListener listener)
		{
			while (true)
			{
				HttpListenerContext ctx;
				try
				{
					ctx = listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
			}
		}

		private void Handle(HttpListenerContext ctx)
		{
			Reply reply;
			var req = ctx.Request;
			string path = req.Url.AbsolutePath;
			try
			{
				var call = new Call
				{
					Method = req.HttpMethod.ToUpperInvariant(),
					Path = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray(),
					Query = ParseQuery(req.Url.Query),
					Headers = req.Headers,
					Root = req.Url.GetLeftPart(UriPartial.Authority) + "/",
				};
				using (var r = new StreamReader(req.InputStream, Encoding.UTF8))
				{
					call.Body = r.ReadToEnd();
				}
				lock (_gate)
				{
					if (_failNext > 0)
					{
						_failNext--;
						throw Err(_failStatus, "The server was told to refuse this request.");
					}
					reply = Route(call);
				}
			}
			catch (ApiError e)
			{
				reply = e.ToReply();
			}
			catch (Exception e)
			{
				reply = Err(500, e.GetType().Name + ": " + e.Message).ToReply();
			}
			// Logged before the reply goes out, so a client that has its answer finds the line.
			var log = Log;
			if (log != null) log(req.HttpMethod + " " + path + req.Url.Query + " -> " + reply.Status);
			var resp = ctx.Response;
			try
			{
				resp.StatusCode = reply.Status;
				foreach (var h in reply.Headers) resp.Headers[h.Key] = h.Value;
				byte[] data = reply.Bytes ?? Encoding.UTF8.GetBytes(reply.Text ?? "");
				if (data.Length > 0) resp.ContentType = reply.ContentType;
				resp.ContentLength64 = data.Length;
				resp.OutputStream.Write(data, 0, data.Length);
				resp.Close();
			}
			catch (Exception)
			{
				// The client went away; nothing to tell it.
			}
		}

		private Reply Route(Call c)
		{
			string version = c.Headers["Accept-Version"];
			if (version != null && !version.StartsWith("2.", StringComparison.Ordinal))
			{
				throw Err(400, "Accept-Version " + version + " is not served; this server speaks " + ApiVersion + ".");
			}
			switch (c.Path.Length > 0 ? c.Path[0] : "")
			{
				case "sessions": return Sessions(c);
				case "accounts": return c.Path.Length > 1 && c.Path[1] == "oauth" ? OAuth(c) : Accounts(c);
				case "profiles": return Profiles(c);
				case "relations": return Relations(c);
				case "leaderboards": return Leaderboards(c);
				case "scores": return Scores(c);
				case "resources": return Resources(c);
				case "files": return Files(c);
				case "states": return States(c);
				case "messages": return Messages(c);
				case "topics": return Topics(c);
				case "iap": return Iap(c);
				case "version": return Version(c);
				case "utils": return Utils(c);
				case "queued": return Queued(c);
				case "signin": return SignInPage(c);
			}
			throw NoRoute(c);
		}

		#region Requests, replies and errors

		private sealed class Call
		{
			public string Method;
			public string[] Path;
			public Dictionary<string, string> Query;
			public System.Collections.Specialized.NameValueCollection Headers;
			public string Body;
			/// <summary>http://host:port/ as the client reached it, for the URLs handed out.</summary>
			public string Root;
			public JsonObject Session;

			public string Account { get { return S(Session, "account_id"); } }
			public string App { get { return S(Session, "application_id"); } }

			public bool Is(string method, int length)
			{
				return Method == method && Path.Length == length;
			}

			public JsonObject Json()
			{
				if (string.IsNullOrWhiteSpace(Body)) throw Missing("request body");
				JsonNode node;
				try
				{
					node = JsonNode.Parse(Body);
				}
				catch (Exception e)
				{
					throw Err(400, "The body is not JSON: " + e.Message);
				}
				var obj = node as JsonObject;
				if (obj == null) throw Err(400, "The body must be a JSON object.");
				return obj;
			}
		}

		private sealed class Reply
		{
			public int Status;
			public string Text;
			public byte[] Bytes;
			public string ContentType = "application/json";
			public Dictionary<string, string> Headers = new Dictionary<string, string>();
		}

		private sealed class ApiError : Exception
		{
			public int Status;
			public string Type;
			public string Title;
			public string Details;

			public ApiError(int status, string type, string title, string details) : base(details)
			{
				Status = status;
				Type = type;
				Title = title;
				Details = details;
			}

			public Reply ToReply()
			{
				var body = new JsonObject { ["type"] = Type, ["title"] = Title, ["status"] = Status, ["details"] = Details };
				return new Reply { Status = Status, Text = body.ToJsonString(Plain) };
			}
		}

		private static ApiError Err(int status, string details)
		{
			switch (status)
			{
				case 400: return new ApiError(status, "/invalid-argument", "Invalid argument", details);
				case 401: return new ApiError(status, "/unauthorized", "Unauthorized", details);
				case 403: return new ApiError(status, "/illegal-access", "Illegal access", details);
				case 404: return new ApiError(status, "/undefined-object", "Undefined object", details);
				case 405: return new ApiError(status, "/invalid-operation", "Invalid operation", details);
				case 412: return new ApiError(status, "/precondition-failed", "Precondition failed", details);
				case 503: return new ApiError(status, "/busy-error", "Server is busy", details);
				default: return new ApiError(status, "/internal-error", "Internal server error", details);
			}
		}

		private static ApiError Missing(string field)
		{
			return new ApiError(400, "/missing-argument", "Missing argument", "Missing " + field + ".");
		}

		private static ApiError NoRoute(Call c)
		{
			return Err(405, c.Method + " /" + string.Join("/", c.Path) + " is not a route of this server.");
		}

		private static Reply Json(int status, JsonNode node)
		{
			return new Reply { Status = status, Text = node == null ? "" : node.ToJsonString(Plain) };
		}

		private static Reply Text(string text)
		{
			return new Reply { Status = 200, Text = text, ContentType = "text/plain; charset=utf-8" };
		}

		private static Reply Done()
		{
			return new Reply { Status = 200 };
		}

		private static JsonArray Arr(IEnumerable<JsonNode> items)
		{
			var a = new JsonArray();
			foreach (var i in items) a.Add(i == null ? null : i.DeepClone());
			return a;
		}

		/// <summary>The session named by the bare Authorization header; 401 when there is none.</summary>
		private JsonObject Auth(Call c)
		{
			string token = c.Headers["Authorization"];
			if (string.IsNullOrEmpty(token)) throw Err(401, "No session: send the session id in the Authorization header.");
			var session = _sessions.FirstOrDefault(s => S(s, "id") == token);
			if (session == null) throw Err(401, "Unknown or closed session.");
			c.Session = session;
			return session;
		}

		/// <summary>The application a path names must be the session's.</summary>
		private static void CheckApp(Call c, string app)
		{
			if (app != c.App) throw Err(403, "application_id " + app + " is not the application of this session.");
		}

		#endregion

		#region JSON helpers

		private static string NewId()
		{
			return Guid.NewGuid().ToString();
		}

		private static string Now()
		{
			return DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture);
		}

		/// <summary>A field as text: strings as they are, true/false, numbers as written, null when absent.</summary>
		private static string S(JsonObject o, string key)
		{
			JsonNode n;
			return o != null && o.TryGetPropertyValue(key, out n) ? Str(n) : null;
		}

		private static string Str(JsonNode n)
		{
			if (n == null) return null;
			var v = n as JsonValue;
			if (v != null)
			{
				string s;
				if (v.TryGetValue(out s)) return s;
				bool b;
				if (v.TryGetValue(out b)) return b ? "true" : "false";
			}
			return n.ToJsonString();
		}

		private static long? Num(JsonNode n)
		{
			double d;
			string s = Str(n);
			if (s == null || !double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return null;
			return (long)d;
		}

		/// <summary>A field by name: top level first, then in "properties".</summary>
		private static JsonNode Field(JsonObject o, string key)
		{
			JsonNode n;
			if (o.TryGetPropertyValue(key, out n)) return n;
			var props = o["properties"] as JsonObject;
			if (props != null && props.TryGetPropertyValue(key, out n)) return n;
			return null;
		}

		/// <summary>The object named by key, made when absent.</summary>
		private static JsonObject Obj(JsonObject o, string key)
		{
			var r = o[key] as JsonObject;
			if (r == null) o[key] = r = new JsonObject();
			return r;
		}

		/// <summary>Sets every key of <paramref name="from"/> on <paramref name="into"/>.</summary>
		private static void Merge(JsonObject into, JsonObject from)
		{
			if (from == null) return;
			foreach (var kv in from.ToList()) into[kv.Key] = kv.Value == null ? null : kv.Value.DeepClone();
		}

		#endregion

		#region Query language

		private static Dictionary<string, string> ParseQuery(string query)
		{
			var d = new Dictionary<string, string>();
			foreach (var part in query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = part.IndexOf('=');
				string key = Uri.UnescapeDataString(eq < 0 ? part : part.Substring(0, eq));
				d[key] = eq < 0 ? "" : Uri.UnescapeDataString(part.Substring(eq + 1));
			}
			return d;
		}

		private static readonly string[] Operators = { "e", "ne", "g", "ge", "l", "le" };
		private static readonly string[] Types = { "Integer", "Float", "DateTime", "Boolean", "UUID" };

		/// <summary>filter.key[.op][.Type] and order.key[.Type] split into key, operator and type.</summary>
		private static void SplitKey(string key, out string field, out string op, out string type)
		{
			var parts = key.Split('.').Skip(1).ToList();
			type = parts.Count > 1 && Types.Contains(parts[parts.Count - 1]) ? parts[parts.Count - 1] : null;
			if (type != null) parts.RemoveAt(parts.Count - 1);
			op = parts.Count > 1 && Operators.Contains(parts[parts.Count - 1]) ? parts[parts.Count - 1] : null;
			if (op != null) parts.RemoveAt(parts.Count - 1);
			field = string.Join(".", parts);
		}

		/// <summary>Items matching every filter. and search. of the query, in order. sort.</summary>
		private static List<JsonObject> Filter(IEnumerable<JsonObject> items, Call c, params string[] skip)
		{
			var list = items.ToList();
			foreach (var q in c.Query)
			{
				string field, op, type;
				SplitKey(q.Key, out field, out op, out type);
				if (skip.Contains(field)) continue;
				if (q.Key.StartsWith("filter.", StringComparison.Ordinal))
				{
					list = list.Where(o => Matches(Field(o, field), op, type, q.Value)).ToList();
				}
				else if (q.Key.StartsWith("search.", StringComparison.Ordinal))
				{
					list = list.Where(o => (Str(Field(o, field)) ?? "").IndexOf(q.Value, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
				}
			}
			foreach (var q in c.Query.Where(q => q.Key.StartsWith("order.", StringComparison.Ordinal)))
			{
				string field, op, type;
				SplitKey(q.Key, out field, out op, out type);
				Comparison<JsonObject> cmp = (a, b) => Compare(Str(Field(a, field)), Str(Field(b, field)), type);
				var keyed = list.Select((o, i) => new { o, i }).ToList();
				bool desc = q.Value.Equals("desc", StringComparison.OrdinalIgnoreCase);
				keyed.Sort((a, b) => { int r = cmp(a.o, b.o); return r != 0 ? (desc ? -r : r) : a.i.CompareTo(b.i); });
				list = keyed.Select(k => k.o).ToList();
			}
			return list;
		}

		/// <summary>Filter, then offset and limit.</summary>
		private static List<JsonObject> Page(IEnumerable<JsonObject> items, Call c, params string[] skip)
		{
			IEnumerable<JsonObject> list = Filter(items, c, skip);
			string v;
			ulong n;
			if (c.Query.TryGetValue("offset", out v) && ulong.TryParse(v, out n)) list = list.Skip(n > int.MaxValue ? int.MaxValue : (int)n);
			if (c.Query.TryGetValue("limit", out v) && ulong.TryParse(v, out n)) list = list.Take(n > int.MaxValue ? int.MaxValue : (int)n);
			return list.ToList();
		}

		private static bool Matches(JsonNode node, string op, string type, string raw)
		{
			string v = Str(node);
			if (raw == "None") raw = null;
			if (op == null || op == "e" || op == "ne")
			{
				bool eq = raw == null ? v == null
					: v != null && (Compare(v, raw, type) == 0 || raw.Split(',').Any(r => Compare(v, r, type) == 0));
				return op == "ne" ? !eq : eq;
			}
			if (v == null || raw == null) return false;
			int c = Compare(v, raw, type);
			switch (op)
			{
				case "g": return c > 0;
				case "ge": return c >= 0;
				case "l": return c < 0;
				default: return c <= 0;
			}
		}

		/// <summary>Numbers as numbers, ISO dates as instants, anything else as ordinal text; null first.</summary>
		private static int Compare(string a, string b, string type)
		{
			if (a == null || b == null) return a == null ? (b == null ? 0 : -1) : 1;
			double x, y;
			if (type != "DateTime" && double.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out x)
				&& double.TryParse(b, NumberStyles.Float, CultureInfo.InvariantCulture, out y))
			{
				return x.CompareTo(y);
			}
			DateTime p, q;
			if ((type == "DateTime" || (IsIsoDate(a) && IsIsoDate(b)))
				&& DateTime.TryParse(a, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out p)
				&& DateTime.TryParse(b, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out q))
			{
				return p.CompareTo(q);
			}
			if (type == "Boolean" || type == "UUID") return string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
			return string.CompareOrdinal(a, b);
		}

		private static bool IsIsoDate(string s)
		{
			return s.Length >= 10 && char.IsDigit(s[0]) && s[4] == '-' && s[7] == '-';
		}

		#endregion
	}
}
