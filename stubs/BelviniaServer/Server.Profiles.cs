// Stand-in of the game's backend server (the maker's server the Belvinia SDK talks to).
// This file: profiles, relations, and the profile's inventory and achievement progress (kept as
// relation elements, as the SDK's entities are).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace BelviniaServer
{
	public partial class Server
	{
		private readonly List<JsonObject> _profiles = new List<JsonObject>();
		private readonly List<JsonObject> _relations = new List<JsonObject>();

		private static readonly string[] FixedProfileFields = { "id", "account_id", "application_id", "created", "updated" };

		private Reply Profiles(Call c)
		{
			var p = c.Path;
			Auth(c);
			if (c.Is("POST", 1)) return CreateProfile(c);
			if (c.Is("PUT", 1))
			{
				var b = c.Json();
				var profile = OwnProfile(c, S(b, "id") ?? throw Missing("id"));
				foreach (var kv in b.ToList())
				{
					if (FixedProfileFields.Contains(kv.Key)) continue;
					if (kv.Key == "properties" && kv.Value is JsonObject) Merge(Obj(profile, "properties"), (JsonObject)kv.Value);
					else profile[kv.Key] = kv.Value == null ? null : kv.Value.DeepClone();
				}
				profile["updated"] = Now();
				return Json(200, profile);
			}
			if (c.Is("DELETE", 2))
			{
				var profile = OwnProfile(c, p[1]);
				_profiles.Remove(profile);
				_scores.RemoveAll(s => S(s, "profile_id") == p[1]);
				return Done();
			}
			if (p.Length < 2) throw NoRoute(c);
			CheckApp(c, p[1]);
			var inApp = _profiles.Where(x => S(x, "application_id") == p[1]);
			if (c.Method == "GET" && p.Length == 2) return Json(200, Arr(Page(inApp, c)));
			if (c.Method == "GET" && p.Length == 3 && p[2] == "count") return Text(Filter(inApp, c).Count.ToString());
			if (c.Method == "GET" && p.Length == 3) return Json(200, Arr(Page(inApp.Where(x => S(x, "id") == p[2]), c, "id")));
			if (c.Method == "GET" && p.Length == 4 && p[3] == "count") return Text(Filter(inApp.Where(x => S(x, "id") == p[2]), c, "id").Count.ToString());
			if (p.Length == 4 && p[3] == "inventory") return Inventory(c, p[2]);
			if (p.Length == 4 && p[3] == "achievements") return Achievements(c, p[2]);
			if (c.Is("GET", 4) && p[3] == "topics")
			{
				Profile(p[2]);
				return Json(200, Arr(_subscribers.Where(s => S(s, "profile_id") == p[2]).Select(s => s["topic_id"])));
			}
			throw NoRoute(c);
		}

		private Reply CreateProfile(Call c)
		{
			var b = c.Json();
			CheckApp(c, S(b, "application_id") ?? c.App);
			if ((S(b, "account_id") ?? c.Account) != c.Account) throw Err(403, "A profile can only be made for the session's own account.");
			var profile = (JsonObject)b.DeepClone();
			profile["id"] = NewId();
			profile["application_id"] = c.App;
			profile["account_id"] = c.Account;
			if (Num(profile["ord"]) == null)
			{
				profile["ord"] = _profiles.Count(x => S(x, "account_id") == c.Account && S(x, "application_id") == c.App);
			}
			string now = Now();
			profile["created"] = now;
			profile["updated"] = now;
			if (profile["is_active"] == null) profile["is_active"] = true;
			if (!(profile["properties"] is JsonObject)) profile["properties"] = new JsonObject();
			_profiles.Add(profile);
			return Json(201, profile);
		}

		private JsonObject Profile(string id)
		{
			return _profiles.FirstOrDefault(x => S(x, "id") == id) ?? throw Err(404, "Profile " + id + " not found.");
		}

		/// <summary>A profile of the session's account; 404 when unknown, 403 when someone else's.</summary>
		private JsonObject OwnProfile(Call c, string id)
		{
			var profile = Profile(id);
			if (S(profile, "account_id") != c.Account) throw Err(403, "Profile " + id + " belongs to another account.");
			return profile;
		}

		#region Inventory and achievement progress

		/// <summary>The relation element of a profile of one type (and inventory name), made empty on first use.</summary>
		private JsonObject ProfileElement(string profileId, string type, string name, string propertyKey)
		{
			var profile = Profile(profileId);
			var element = _relations.FirstOrDefault(e => S(e, "relation_type") == type && S(e, "element_id") == profileId && S(e, "inventory_name") == name);
			if (element == null)
			{
				element = NewElement(NewId(), type, profileId, 0, S(profile, "account_id"), new JsonObject { [propertyKey] = new JsonObject() });
				if (name != null) element["inventory_name"] = name;
				_relations.Add(element);
			}
			return element;
		}

		private Reply Inventory(Call c, string profileId)
		{
			string name;
			if (c.Method == "GET")
			{
				c.Query.TryGetValue("inventory_name", out name);
				return Json(200, ProfileElement(profileId, "Inventory", name, "items"));
			}
			if (c.Method != "POST" && c.Method != "DELETE") throw NoRoute(c);
			OwnProfile(c, profileId);
			var b = c.Json();
			var change = new Dictionary<string, long>();
			if (b["items"] is JsonObject)
			{
				foreach (var kv in (JsonObject)b["items"]) change[kv.Key] = Num(kv.Value) ?? throw Err(400, "Quantity of " + kv.Key + " is not a number.");
			}
			else
			{
				change[S(b, "item_label") ?? throw Missing("item_label")] = b["quantity"] == null ? 1 : Num(b["quantity"]) ?? throw Err(400, "quantity is not a number.");
			}
			if (change.Values.Any(q => q < 0)) throw Err(400, "Quantities can't be negative.");
			var inventory = ProfileElement(profileId, "Inventory", S(b, "inventory_name"), "items");
			var items = Obj(Obj(inventory, "properties"), "items");
			foreach (var kv in change)
			{
				long have = Num(items[kv.Key]) ?? 0;
				if (c.Method == "DELETE" && have < kv.Value) throw Err(412, "Not enough " + kv.Key + ": " + have + " in the inventory, " + kv.Value + " to remove.");
			}
			foreach (var kv in change)
			{
				long left = (Num(items[kv.Key]) ?? 0) + (c.Method == "POST" ? kv.Value : -kv.Value);
				if (left == 0) items.Remove(kv.Key);
				else items[kv.Key] = left;
			}
			return Json(200, inventory);
		}

		private Reply Achievements(Call c, string profileId)
		{
			if (c.Method == "GET") return Json(200, ProfileElement(profileId, "Achievement.Progress", null, "progress"));
			if (c.Method != "PUT") throw NoRoute(c);
			OwnProfile(c, profileId);
			var progress = c.Json()["progress"] as JsonObject ?? throw Missing("progress");
			if (progress.Any(kv => (Num(kv.Value) ?? -1) < 0)) throw Err(400, "Progress values must be whole numbers of zero or more.");
			var element = ProfileElement(profileId, "Achievement.Progress", null, "progress");
			Merge(Obj(Obj(element, "properties"), "progress"), progress);
			return Json(200, element);
		}

		#endregion

		#region Relations

		private static JsonObject NewElement(string relationId, string type, string elementId, long ord, string account, JsonObject properties)
		{
			return new JsonObject
			{
				["id"] = NewId(),
				["relation_id"] = relationId,
				["element_id"] = elementId,
				["relation_type"] = type,
				["ord"] = ord,
				["creation_time"] = Now(),
				["account_id"] = account,
				["properties"] = properties ?? new JsonObject(),
			};
		}

		/// <summary>The elements of a relation of the session's account; 404 when it has none.</summary>
		private List<JsonObject> Relation(Call c, string relationId)
		{
			var elements = _relations.Where(e => S(e, "relation_id") == relationId).ToList();
			if (elements.Count == 0) throw Err(404, "Relation " + relationId + " not found.");
			if (S(elements[0], "account_id") != c.Account) throw Err(403, "Relation " + relationId + " belongs to another account.");
			return elements;
		}

		/// <summary>Adds an element to a relation (a new relation when relationId is null); an element already there is returned as it is.</summary>
		private JsonObject AddElement(Call c, string relationId, string type, string elementId, JsonNode properties)
		{
			var elements = relationId == null ? new List<JsonObject>() : Relation(c, relationId);
			var present = elements.FirstOrDefault(e => S(e, "element_id") == elementId && S(e, "relation_type") == type);
			if (present != null) return present;
			long ord = elements.Count == 0 ? 0 : elements.Max(e => Num(e["ord"]) ?? 0) + 1;
			var props = properties as JsonObject;
			var element = NewElement(relationId ?? NewId(), type, elementId, ord, c.Account, props == null ? null : (JsonObject)props.DeepClone());
			_relations.Add(element);
			return element;
		}

		private Reply Relations(Call c)
		{
			var p = c.Path;
			Auth(c);
			if (c.Is("POST", 1))
			{
				var b = c.Json();
				return Json(201, AddElement(c, S(b, "relation_id"), S(b, "relation_type") ?? throw Missing("relation_type"),
					S(b, "element_id") ?? throw Missing("element_id"), b["properties"]));
			}
			if (c.Is("POST", 2) && p[1] == "bulk")
			{
				var b = c.Json();
				var ids = b["element_ids"] as JsonArray;
				if (ids == null || ids.Count == 0) throw Missing("element_ids");
				string type = S(b, "relation_type") ?? throw Missing("relation_type");
				var props = b["properties"] as JsonArray;
				string relationId = S(b, "relation_id");
				var added = new List<JsonObject>();
				for (int i = 0; i < ids.Count; i++)
				{
					var element = AddElement(c, relationId, type, Str(ids[i]) ?? throw Missing("element_ids[" + i + "]"), props != null && i < props.Count ? props[i] : null);
					relationId = S(element, "relation_id");
					added.Add(element);
				}
				return Json(201, Arr(added));
			}
			if (c.Is("GET", 2)) return Json(200, Arr(Page(Relation(c, p[1]), c, "relation_id")));
			if (c.Is("PUT", 1))
			{
				var b = c.Json();
				var elements = Relation(c, S(b, "relation_id") ?? throw Missing("relation_id"));
				string elementId, ord;
				c.Query.TryGetValue("element_id", out elementId);
				c.Query.TryGetValue("ord", out ord);
				if (elementId == null && ord == null) throw Missing("element_id or ord");
				var element = elements.FirstOrDefault(e => elementId != null ? S(e, "element_id") == elementId : S(e, "ord") == ord)
					?? throw Err(404, "No such element in relation " + S(b, "relation_id") + ".");
				if (elementId != null && ord != null) element["ord"] = Num(JsonValue.Create(ord)) ?? throw Err(400, "ord is not a number.");
				Merge(Obj(element, "properties"), b["properties"] as JsonObject);
				return Json(200, element);
			}
			if (c.Is("DELETE", 2))
			{
				var elements = Relation(c, p[1]);
				string elementId;
				if (c.Query.TryGetValue("element_id", out elementId))
				{
					elements = elements.Where(e => S(e, "element_id") == elementId).ToList();
					if (elements.Count == 0) throw Err(404, "Element " + elementId + " is not in relation " + p[1] + ".");
				}
				_relations.RemoveAll(elements.Contains);
				return Done();
			}
			throw NoRoute(c);
		}

		#endregion
	}
}
