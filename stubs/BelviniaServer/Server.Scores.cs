// Stand-in of the game's backend server (the maker's server the Belvinia SDK talks to).
// This file: leaderboards (set up by the server's owner: AddLeaderboard) and their ranked scores.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace BelviniaServer
{
	public partial class Server
	{
		private readonly List<JsonObject> _leaderboards = new List<JsonObject>();
		private readonly List<JsonObject> _scores = new List<JsonObject>();
		private long _scoreSequence;

		/// <summary>Sets up a leaderboard of the application, as the game's makers do on their server.</summary>
		public void AddLeaderboard(string name, bool isOrderAscending = false, bool isWorseScoreAccepted = false)
		{
			lock (_gate)
			{
				string now = Now();
				_leaderboards.Add(new JsonObject
				{
					["id"] = NewId(),
					["application_id"] = ApplicationId,
					["name"] = name,
					["is_worse_score_accepted"] = isWorseScoreAccepted,
					["is_order_ascending"] = isOrderAscending,
					["created"] = now,
					["updated"] = now,
					["properties"] = new JsonObject(),
				});
			}
		}

		private Reply Leaderboards(Call c)
		{
			var p = c.Path;
			Auth(c);
			if (c.Method != "GET" || p.Length < 2 || p.Length > 3) throw NoRoute(c);
			CheckApp(c, p[1]);
			var list = _leaderboards.Where(l => S(l, "application_id") == p[1] && (p.Length == 2 || S(l, "id") == p[2]));
			return Json(200, Arr(Page(list, c, "id")));
		}

		private JsonObject Leaderboard(string id)
		{
			return _leaderboards.FirstOrDefault(l => S(l, "id") == id) ?? throw Err(404, "Leaderboard " + id + " not found.");
		}

		/// <summary>The leaderboard's scores, best first (ties: who got there first), each with its rank.</summary>
		private List<JsonObject> Ranked(JsonObject leaderboard)
		{
			bool ascending = S(leaderboard, "is_order_ascending") == "true";
			var scores = _scores.Where(s => S(s, "leaderboard_id") == S(leaderboard, "id"))
				.OrderBy(s => ascending ? Num(s["value"]) : -Num(s["value"])).ThenBy(s => Num(s["sequence"])).ToList();
			return scores.Select((s, i) => new JsonObject { ["profile_id"] = S(s, "profile_id"), ["value"] = Num(s["value"]), ["rank"] = i + 1 }).ToList();
		}

		/// <summary>The score's profile: id and name, plus the joined fields (top-level ones at top level, the rest in properties).</summary>
		private JsonObject ScoreProfile(string profileId, string[] fields)
		{
			var profile = _profiles.FirstOrDefault(x => S(x, "id") == profileId);
			if (profile == null) return null;
			var r = new JsonObject { ["id"] = profileId, ["name"] = S(profile, "name"), ["properties"] = new JsonObject() };
			var props = profile["properties"] as JsonObject;
			foreach (var f in fields)
			{
				JsonNode n;
				if (f != "properties" && profile.TryGetPropertyValue(f, out n)) r[f] = n == null ? null : n.DeepClone();
				else if (props != null && props.TryGetPropertyValue(f, out n)) ((JsonObject)r["properties"])[f] = n == null ? null : n.DeepClone();
			}
			return r;
		}

		private Reply Scores(Call c)
		{
			var p = c.Path;
			Auth(c);
			if (c.Is("POST", 1))
			{
				var b = c.Json();
				CheckApp(c, S(b, "application_id") ?? c.App);
				var leaderboard = Leaderboard(S(b, "leaderboard_id") ?? throw Missing("leaderboard_id"));
				string profileId = S(b, "profile_id") ?? throw Missing("profile_id");
				OwnProfile(c, profileId);
				long value = Num(b["value"]) ?? throw Missing("value");
				var score = _scores.FirstOrDefault(s => S(s, "leaderboard_id") == S(leaderboard, "id") && S(s, "profile_id") == profileId);
				if (score == null)
				{
					score = new JsonObject { ["leaderboard_id"] = S(leaderboard, "id"), ["profile_id"] = profileId };
					_scores.Add(score);
				}
				long? old = Num(score["value"]);
				bool ascending = S(leaderboard, "is_order_ascending") == "true";
				if (old == null || S(leaderboard, "is_worse_score_accepted") == "true" || (ascending ? value < old : value > old))
				{
					score["value"] = value;
					score["sequence"] = ++_scoreSequence;
				}
				return Json(201, Ranked(leaderboard).First(s => S(s, "profile_id") == profileId));
			}
			if (p.Length < 3 || p.Length > 4) throw NoRoute(c);
			CheckApp(c, p[1]);
			var board = Leaderboard(p[2]);
			var ranked = Ranked(board);
			if (c.Is("GET", 4) && p[3] == "count") return Text(ranked.Count.ToString());
			if (c.Is("DELETE", 4))
			{
				OwnProfile(c, p[3]);
				if (_scores.RemoveAll(s => S(s, "leaderboard_id") == p[2] && S(s, "profile_id") == p[3]) == 0) throw Err(404, "No score of profile " + p[3] + ".");
				return Done();
			}
			if (c.Method != "GET") throw NoRoute(c);
			string relationId;
			if (c.Query.TryGetValue("filter.relation_id", out relationId))
			{
				var members = _relations.Where(e => S(e, "relation_id") == relationId).Select(e => S(e, "element_id")).ToList();
				ranked = ranked.Where(s => members.Contains(S(s, "profile_id"))).ToList();
			}
			if (p.Length == 4) ranked = ranked.Where(s => S(s, "profile_id") == p[3]).ToList();
			string join;
			var fields = c.Query.TryGetValue("join.profiles", out join) ? join.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries) : new string[0];
			var page = Page(ranked, c, "relation_id", "leaderboard_id", "profile_id");
			foreach (var s in page) s["profile"] = ScoreProfile(S(s, "profile_id"), fields);
			return Json(200, Arr(page));
		}
	}
}
