// Stand-in for the Facebook Unity SDK 6.x (global FB, FBResult and delegates, Facebook.HttpMethod):
// a local sign-in. The user and the friends are the StandIn* fields (set by a test or by the host
// from a setting); the graph paths the game asks for are answered as JSON from them; app requests
// and feed posts are recorded in StandInRequests/StandInFeeds, never sent. Callbacks run at once.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

public delegate void FacebookDelegate(FBResult result);

public delegate void InitDelegate();

public delegate void HideUnityDelegate(bool isGameShown);

namespace Facebook
{
	public enum HttpMethod
	{
		GET,
		POST,
		DELETE
	}
}

public class FBResult
{
	public FBResult(string text, string error = null)
	{
		Text = text;
		Error = error;
	}

	public string Text { get; private set; }

	public string Error { get; private set; }
}

public sealed class FB
{
	public class StandInFriend
	{
		public string Id;
		public string Name;
		public bool Installed;
	}

	public class StandInAppRequest
	{
		public string Message;
		public string Title;
		public string Data;
		public string[] To;
	}

	public static string StandInUserId = "100000000000001";
	public static string StandInUserName = "Local Player";
	public static List<StandInFriend> StandInFriends = new List<StandInFriend>();

	public static readonly List<StandInAppRequest> StandInRequests = new List<StandInAppRequest>();
	// Each post's fields (link, name, caption, description, picture).
	public static readonly List<Dictionary<string, string>> StandInFeeds = new List<Dictionary<string, string>>();

	static readonly HashSet<string> granted = new HashSet<string>();

	public static bool IsInitialized { get; private set; }

	public static bool IsLoggedIn { get; private set; }

	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
	{
		IsInitialized = true;
		if (onInitComplete != null)
			onInitComplete();
	}

	public static void Login(string scope, FacebookDelegate callback = null)
	{
		// Unlike the SDK, which opens a login dialog and answers later, sign-in succeeds at once,
		// and every permission in the comma-separated scope counts as granted, plus
		// public_profile.
		IsLoggedIn = true;
		granted.Add("public_profile");
		foreach (string permission in (scope ?? "").Split(','))
		{
			if (permission.Trim().Length > 0)
				granted.Add(permission.Trim());
		}
		Answer(callback, new Dictionary<string, object> { { "is_logged_in", true }, { "user_id", StandInUserId } });
	}

	public static void Logout()
	{
		IsLoggedIn = false;
		granted.Clear();
	}

	public static void API(string query, Facebook.HttpMethod method, FacebookDelegate callback, Dictionary<string, string> formData = null)
	{
		if (!IsLoggedIn)
		{
			Fail(callback, "An active access token must be used to query information about the current user.");
			return;
		}

		// "https://graph.facebook.com/v2.0/?ids=a,b", "/me?fields=...", "me/friends?...", "/<id>/picture?..."
		string path = query;
		string queryString = "";
		int q = path.IndexOf('?');
		if (q >= 0)
		{
			queryString = path.Substring(q + 1);
			path = path.Substring(0, q);
		}
		int host = path.IndexOf("graph.facebook.com", StringComparison.Ordinal);
		if (host >= 0)
			path = path.Substring(host + "graph.facebook.com".Length);
		List<string> parts = path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries).ToList();
		if (parts.Count > 0 && parts[0].StartsWith("v") && parts[0].Contains("."))
			parts.RemoveAt(0);

		if (method == Facebook.HttpMethod.POST)
		{
			if (parts.Count == 2 && parts[0] == "me" && parts[1] == "feed")
			{
				StandInFeeds.Add(formData != null ? new Dictionary<string, string>(formData) : new Dictionary<string, string>());
				Answer(callback, new Dictionary<string, object> { { "id", StandInUserId + "_" + StandInFeeds.Count } });
			}
			else
				Fail(callback, "Unsupported post request.");
			return;
		}

		if (parts.Count == 0)
		{
			// ?ids=a,b answers one entry per known id.
			Dictionary<string, object> byId = new Dictionary<string, object>();
			foreach (string arg in queryString.Split('&'))
			{
				if (!arg.StartsWith("ids="))
					continue;
				foreach (string id in arg.Substring(4).Split(','))
				{
					Dictionary<string, object> profile = Profile(id);
					if (profile != null)
						byId[id] = profile;
				}
			}
			Answer(callback, byId);
			return;
		}

		string who = parts[0] == "me" ? StandInUserId : parts[0];
		// The fields parameter is ignored: a profile always gives id, name, first_name and
		// last_name (and installed for a friend), and a picture answer has no url, unlike the
		// Graph API, which returns just the fields asked for.
		if (parts.Count == 1 && Profile(who) != null)
			Answer(callback, Profile(who));
		else if (parts.Count == 2 && parts[1] == "picture" && Profile(who) != null)
			Answer(callback, new Dictionary<string, object> { { "data", new Dictionary<string, object> { { "is_silhouette", true } } } });
		else if (parts.Count == 2 && parts[0] == "me" && parts[1] == "permissions")
			Answer(callback, new Dictionary<string, object> { { "data", granted.Select(p => (object)new Dictionary<string, object> { { "permission", p }, { "status", "granted" } }).ToList() } });
		else if (parts.Count == 2 && parts[0] == "me" && parts[1] == "friends")
			Answer(callback, new Dictionary<string, object>
			{
				{ "data", StandInFriends.Select(f => (object)new Dictionary<string, object> { { "id", f.Id }, { "name", f.Name } }).ToList() },
				{ "summary", new Dictionary<string, object> { { "total_count", StandInFriends.Count } } }
			});
		else
			Fail(callback, "(#803) Some of the aliases you requested do not exist: " + string.Join("/", parts));
	}

	public static void AppRequest(string message, string[] to = null, List<object> filters = null, string[] excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null)
	{
		// Without explicit recipients the player picks every friend the filters let through.
		string[] recipients = to;
		if (recipients == null)
		{
			IEnumerable<StandInFriend> friends = StandInFriends;
			if (filters != null && filters.Contains("app_non_users"))
				friends = friends.Where(f => !f.Installed);
			else if (filters != null && filters.Contains("app_users"))
				friends = friends.Where(f => f.Installed);
			if (excludeIds != null)
				friends = friends.Where(f => !excludeIds.Contains(f.Id));
			if (maxRecipients.HasValue)
				friends = friends.Take(maxRecipients.Value);
			recipients = friends.Select(f => f.Id).ToArray();
		}
		// No dialog is shown and nothing is sent; the answer's request id is the count of recorded
		// requests, so the first request gives "1".
		StandInRequests.Add(new StandInAppRequest { Message = message, Title = title, Data = data, To = recipients });
		Answer(callback, new Dictionary<string, object> { { "request", StandInRequests.Count.ToString() }, { "to", recipients.Cast<object>().ToList() } });
	}

	public static void Feed(string toId = "", string link = "", string linkName = "", string linkCaption = "", string linkDescription = "", string picture = "", string mediaSource = "", string actionName = "", string actionLink = "", string reference = "", Dictionary<string, string[]> properties = null, FacebookDelegate callback = null)
	{
		// Unlike the SDK's feed dialog, the post is recorded at once; toId, mediaSource, the
		// action fields, reference and properties are ignored.
		StandInFeeds.Add(new Dictionary<string, string>
		{
			{ "link", link }, { "name", linkName }, { "caption", linkCaption }, { "description", linkDescription }, { "picture", picture }
		});
		Answer(callback, new Dictionary<string, object> { { "post_id", StandInUserId + "_" + StandInFeeds.Count } });
	}

	static Dictionary<string, object> Profile(string id)
	{
		string name;
		object installed = null;
		if (id == StandInUserId)
			name = StandInUserName;
		else
		{
			StandInFriend friend = StandInFriends.FirstOrDefault(f => f.Id == id);
			if (friend == null)
				return null;
			name = friend.Name;
			installed = friend.Installed;
		}
		int space = name.IndexOf(' ');
		Dictionary<string, object> profile = new Dictionary<string, object>
		{
			{ "id", id },
			{ "name", name },
			{ "first_name", space < 0 ? name : name.Substring(0, space) },
			{ "last_name", space < 0 ? "" : name.Substring(space + 1) }
		};
		if (installed != null)
			profile["installed"] = installed;
		return profile;
	}

	static void Answer(FacebookDelegate callback, Dictionary<string, object> json)
	{
		if (callback != null)
			callback(new FBResult(JsonSerializer.Serialize(json)));
	}

	static void Fail(FacebookDelegate callback, string error)
	{
		if (callback != null)
			callback(new FBResult(JsonSerializer.Serialize(new Dictionary<string, object> { { "error", new Dictionary<string, object> { { "message", error } } } }), error));
	}
}
