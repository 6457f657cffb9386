// Stand-in of the game's backend server (the maker's server the Belvinia SDK talks to).
// This file: resources and their files (the data tables of src/Resources), application states,
// messages, topics (set up by the server's owner: AddTopic) and subscribers, the in-app purchase
// routes (the store's receipt check, which answers unpaid) and the utility routes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;

namespace BelviniaServer
{
	public partial class Server
	{
		private readonly Dictionary<string, string> _resourceIds = new Dictionary<string, string>();
		private readonly List<JsonObject> _states = new List<JsonObject>();
		private readonly List<JsonObject> _messages = new List<JsonObject>();
		private readonly List<JsonObject> _topics = new List<JsonObject>();
		private readonly List<JsonObject> _subscribers = new List<JsonObject>();

		/// <summary>The repo's src/Resources, searched up from the program's folder and the working folder.</summary>
		private static string FindRepoResources()
		{
			foreach (var start in new[] { AppContext.BaseDirectory, Environment.CurrentDirectory })
			{
				for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
				{
					if (File.Exists(Path.Combine(dir.FullName, "src", "Game.csproj")) || Directory.Exists(Path.Combine(dir.FullName, "src", "Resources")))
					{
						return Path.Combine(dir.FullName, "src", "Resources");
					}
				}
			}
			return null;
		}

		#region Resources and files

		/// <summary>Every DefaultJsonFiles/*.json as it is on disk now: one File resource per label, version 1.</summary>
		private List<JsonObject> FileResources(Call c)
		{
			var list = new List<JsonObject>();
			string dir = ResourcesPath == null ? null : Path.Combine(ResourcesPath, "DefaultJsonFiles");
			if (dir == null || !Directory.Exists(dir)) return list;
			foreach (var file in Directory.GetFiles(dir, "*.json").OrderBy(f => f, StringComparer.Ordinal))
			{
				string label = Path.GetFileNameWithoutExtension(file);
				if (FileLabels != null && !FileLabels.Contains(label)) continue;
				string relative = "DefaultJsonFiles/" + Path.GetFileName(file);
				string id;
				if (!_resourceIds.TryGetValue(relative, out id)) _resourceIds[relative] = id = NewId();
				list.Add(new JsonObject
				{
					["id"] = id,
					["is_public"] = true,
					["label"] = label,
					["creation_time"] = File.GetLastWriteTimeUtc(file).ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture),
					["application_id"] = ApplicationId,
					["resource_type"] = "File",
					["properties"] = new JsonObject { ["version"] = 1 },
					["path"] = c.Root + "files/" + string.Join("/", relative.Split('/').Select(Uri.EscapeDataString)),
					["mimetype"] = "application/json",
				});
			}
			return list;
		}

		private Reply Resources(Call c)
		{
			var p = c.Path;
			Auth(c);
			if (c.Method != "GET" || p.Length < 2 || p.Length > 3) throw NoRoute(c);
			CheckApp(c, p[1]);
			var list = FileResources(c).Where(r => p.Length == 2 || S(r, "id") == p[2]);
			return Json(200, Arr(Page(list, c, "id")));
		}

		/// <summary>A file under the resources folder, to anyone (the SDK downloads without headers).</summary>
		private Reply Files(Call c)
		{
			if (c.Method != "GET" || c.Path.Length < 2) throw NoRoute(c);
			string root = ResourcesPath == null ? null : Path.GetFullPath(ResourcesPath) + Path.DirectorySeparatorChar;
			string file = root == null ? null : Path.GetFullPath(Path.Combine(root, Path.Combine(c.Path.Skip(1).ToArray())));
			if (file == null || !file.StartsWith(root, StringComparison.Ordinal) || !File.Exists(file))
			{
				throw Err(404, "File " + string.Join("/", c.Path.Skip(1)) + " not found.");
			}
			string type = file.EndsWith(".json", StringComparison.OrdinalIgnoreCase) ? "application/json"
				: file.EndsWith(".txt", StringComparison.OrdinalIgnoreCase) ? "text/plain; charset=utf-8" : "application/octet-stream";
			return new Reply { Status = 200, Bytes = File.ReadAllBytes(file), ContentType = type };
		}

		#endregion

		#region Application states

		private Reply States(Call c)
		{
			var p = c.Path;
			Auth(c);
			if (c.Is("POST", 2))
			{
				var b = c.Json();
				string machine = S(b, "state_machine_id") ?? throw Missing("state_machine_id");
				string profileId = S(b, "profile_id");
				if (profileId != null) OwnProfile(c, profileId);
				var state = new JsonObject
				{
					["id"] = NewId(),
					["ord"] = _states.Count(s => S(s, "state_machine_id") == machine && S(s, "profile_id") == profileId),
					["created"] = Now(),
					["parameters"] = b["parameters"] is JsonObject ? b["parameters"].DeepClone() : new JsonObject(),
					["properties"] = new JsonObject(),
					["profile_id"] = profileId,
					["name"] = p[1],
					["state_machine_id"] = machine,
					["application_id"] = c.App,
				};
				foreach (var key in new[] { "state_machine_type", "state_machine_properties" })
				{
					if (S(b, key) != null) ((JsonObject)state["properties"])[key] = S(b, key);
				}
				_states.Add(state);
				return Json(201, state);
			}
			if (c.Method != "GET" || p.Length < 2 || p.Length > 3) throw NoRoute(c);
			CheckApp(c, p[1]);
			var list = _states.Where(s => S(s, "application_id") == p[1] && (p.Length == 2 || S(s, "id") == p[2]));
			return Json(200, Arr(Page(list, c, "id")));
		}

		#endregion

		#region Messages

		private Reply Messages(Call c)
		{
			var p = c.Path;
			Auth(c);
			if (c.Is("POST", 1))
			{
				var b = c.Json();
				CheckApp(c, S(b, "application_id") ?? c.App);
				string sender = S(b, "sender") ?? throw Missing("sender");
				OwnProfile(c, sender);
				string destination = S(b, "destination") ?? throw Missing("destination");
				Profile(destination);
				var message = new JsonObject
				{
					["id"] = NewId(),
					["application_id"] = c.App,
					["sender"] = sender,
					["body"] = S(b, "body") ?? throw Missing("body"),
					["status"] = "new",
					["destination"] = destination,
					["schedule_id"] = S(b, "schedule_id"),
					["expires"] = S(b, "expires"),
					["created"] = Now(),
					["delivery_mode"] = S(b, "delivery_mode") ?? "message",
					["properties"] = b["properties"] is JsonObject ? b["properties"].DeepClone() : new JsonObject(),
				};
				_messages.Add(message);
				return Json(201, message);
			}
			if (c.Is("DELETE", 2))
			{
				// Only its addressee takes a message away (once received).
				var message = _messages.FirstOrDefault(m => S(m, "id") == p[1]) ?? throw Err(404, "Message " + p[1] + " not found.");
				OwnProfile(c, S(message, "destination"));
				_messages.Remove(message);
				return Done();
			}
			if (c.Method != "GET" || p.Length < 2 || p.Length > 3) throw NoRoute(c);
			CheckApp(c, p[1]);
			var mine = _profiles.Where(x => S(x, "account_id") == c.Account).Select(x => S(x, "id")).ToList();
			var list = _messages.Where(m => S(m, "application_id") == p[1] && (p.Length == 2 || S(m, "id") == p[2])
				&& (mine.Contains(S(m, "sender")) || mine.Contains(S(m, "destination"))));
			return Json(200, Arr(Page(list, c, "id")));
		}

		#endregion

		#region Topics

		/// <summary>Sets up a push topic of the application, as the game's makers do on their server.</summary>
		public void AddTopic(string name, string description = null)
		{
			lock (_gate)
			{
				_topics.Add(new JsonObject
				{
					["id"] = NewId(),
					["application_id"] = ApplicationId,
					["name"] = name,
					["description"] = description,
					["predicates"] = new JsonArray(),
					["properties"] = new JsonObject(),
				});
			}
		}

		private Reply Topics(Call c)
		{
			var p = c.Path;
			Auth(c);
			if (p.Length < 2) throw NoRoute(c);
			CheckApp(c, p[1]);
			if (c.Method == "GET" && p.Length <= 3)
			{
				var list = _topics.Where(t => S(t, "application_id") == p[1] && (p.Length == 2 || S(t, "id") == p[2]));
				return Json(200, Arr(Page(list, c, "id")));
			}
			if (p.Length < 4 || p[3] != "subscribers") throw NoRoute(c);
			var topic = _topics.FirstOrDefault(t => S(t, "id") == p[2]) ?? throw Err(404, "Topic " + p[2] + " not found.");
			if (c.Is("DELETE", 5))
			{
				OwnProfile(c, p[4]);
				if (_subscribers.RemoveAll(s => S(s, "topic_id") == p[2] && S(s, "profile_id") == p[4]) == 0) throw Err(404, "Profile " + p[4] + " is not subscribed.");
				return Done();
			}
			if (p.Length != 4 || (c.Method != "POST" && c.Method != "PUT")) throw NoRoute(c);
			var b = c.Json();
			string profileId = S(b, "profile_id") ?? throw Missing("profile_id");
			OwnProfile(c, profileId);
			var subscriber = _subscribers.FirstOrDefault(s => S(s, "topic_id") == p[2] && S(s, "profile_id") == profileId);
			var props = b["properties"] as JsonObject ?? new JsonObject();
			if (c.Method == "POST")
			{
				if (subscriber == null)
				{
					subscriber = new JsonObject { ["id"] = NewId(), ["application_id"] = c.App, ["topic_id"] = S(topic, "id"), ["profile_id"] = profileId, ["devices"] = new JsonArray() };
					_subscribers.Add(subscriber);
				}
				if (props.Count > 0) AddDevices(subscriber, new JsonArray(props.DeepClone()));
				return Json(201, RenderSubscriber(subscriber));
			}
			if (subscriber == null) throw Err(404, "Profile " + profileId + " is not subscribed.");
			AddDevices(subscriber, ParseDevices(S(props, "subscribe")));
			var gone = ParseDevices(S(props, "unsubscribe")).Select(d => d.ToJsonString()).ToList();
			var devices = (JsonArray)subscriber["devices"];
			foreach (var d in devices.Where(d => gone.Contains(d.ToJsonString())).ToList()) devices.Remove(d);
			return Json(200, RenderSubscriber(subscriber));
		}

		private static JsonArray ParseDevices(string json)
		{
			if (json == null) return new JsonArray();
			try
			{
				return JsonNode.Parse(json) as JsonArray ?? throw Err(400, "subscribe and unsubscribe must be JSON arrays.");
			}
			catch (System.Text.Json.JsonException e)
			{
				throw Err(400, "subscribe or unsubscribe is not JSON: " + e.Message);
			}
		}

		private static void AddDevices(JsonObject subscriber, JsonArray devices)
		{
			var list = (JsonArray)subscriber["devices"];
			foreach (var d in devices)
			{
				if (!list.Any(x => x.ToJsonString() == d.ToJsonString())) list.Add(d.DeepClone());
			}
		}

		/// <summary>Subscriber properties are a string map, so the devices go in as one JSON string.</summary>
		private static JsonObject RenderSubscriber(JsonObject subscriber)
		{
			var r = (JsonObject)subscriber.DeepClone();
			r.Remove("devices");
			r["properties"] = new JsonObject { ["devices"] = subscriber["devices"].ToJsonString(Plain) };
			return r;
		}

		#endregion

		#region In-app purchases

		/// <summary>Start records the transaction; validate and buy stand in for the store's receipt check, which answers unpaid.</summary>
		private Reply Iap(Call c)
		{
			var p = c.Path;
			Auth(c);
			if (!c.Is("POST", 3)) throw NoRoute(c);
			var b = c.Json();
			if (p[2] == "start")
			{
				string profileId = S(b, "profile_id") ?? throw Missing("profile_id");
				OwnProfile(c, profileId);
				var properties = new JsonObject { ["application_id"] = c.App, ["package_id"] = S(b, "package_id") ?? throw Missing("package_id"), ["status"] = "started" };
				var transaction = NewElement(NewId(), "Transaction.IAP", profileId, 0, c.Account, properties);
				_relations.Add(transaction);
				return Json(201, transaction);
			}
			if (p[2] != "validate" && p[2] != "buy") throw NoRoute(c);
			if (S(b, "receipt") == null && (S(b, "message") == null || S(b, "signature") == null)) throw Missing("receipt, or message and signature");
			string id = S(b, "transaction_id");
			if (p[2] == "buy" && id == null) throw Missing("transaction_id");
			if (p[2] == "buy" && S(b, "price_real") == null) throw Missing("price_real");
			if (id != null)
			{
				var transaction = _relations.FirstOrDefault(e => S(e, "id") == id && S(e, "relation_type") == "Transaction.IAP")
					?? throw Err(404, "Transaction " + id + " not found.");
				if (S(transaction, "account_id") != c.Account) throw Err(403, "Transaction " + id + " belongs to another account.");
				var props = Obj(transaction, "properties");
				if (S(b, "price_real") != null) props["price_real"] = S(b, "price_real");
				props["status"] = "failed";
				props["reason"] = "unpaid";
			}
			// Every validate and buy ends here with 412, whatever receipt is sent. This stub never
			// reads the receipt, while a store's real receipt check can confirm a paid purchase.
			throw Err(412, "The store did not confirm this purchase: unpaid.");
		}

		#endregion

		#region Utilities

		private Reply Version(Call c)
		{
			if (!c.Is("GET", 1)) throw NoRoute(c);
			string info = typeof(Server).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion ?? "";
			int plus = info.IndexOf('+');
			return Json(200, new JsonObject { ["API_VERSION"] = ApiVersion, ["GIT_COMMIT"] = plus < 0 ? "" : info.Substring(plus + 1) });
		}

		private Reply Utils(Call c)
		{
			if (!c.Is("GET", 2) || c.Path[1] != "time") throw NoRoute(c);
			return Text(DateTime.UtcNow.ToString("o"));
		}

		#endregion
	}
}
