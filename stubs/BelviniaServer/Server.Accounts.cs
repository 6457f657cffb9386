// Stand-in of the game's backend server (the maker's server the Belvinia SDK talks to).
// This file: accounts, sessions (login and logout) and OAuth accounts, with the browser sign-in: its
// 303 points at a page of this server standing in for the provider's, and a GET of that page is the
// provider's user signing in; the result is then read at queued/<id>.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace BelviniaServer
{
	public partial class Server
	{
		private readonly List<JsonObject> _accounts = new List<JsonObject>();
		private readonly Dictionary<string, string> _passwords = new Dictionary<string, string>();
		private readonly List<JsonObject> _sessions = new List<JsonObject>();
		private readonly List<JsonObject> _oauth = new List<JsonObject>();
		private readonly Dictionary<string, SignIn> _signIns = new Dictionary<string, SignIn>();

		/// <summary>The one user of each provider who signs in on this server's sign-in page.</summary>
		private const string BrowserUser = "browser-user";

		/// <summary>A browser sign-in: done by a GET of its page, read at queued/&lt;id&gt;.</summary>
		private sealed class SignIn
		{
			/// <summary>Signs the user in and gives the made resource's path.</summary>
			public Func<string> Complete;
			public string Location;
			public ApiError Error;
		}

		private Reply Sessions(Call c)
		{
			var p = c.Path;
			if (c.Is("POST", 1)) return Login(c);
			if (c.Is("POST", 3) && p[1] == "oauth" && p[2] == "mobile") return OAuthLogin(c);
			if (c.Is("POST", 2) && p[1] == "oauth") return BrowserLogin(c);
			// With no Authorization a session is read by its id, which is its token: so a client reads the
			// session its browser sign-in made.
			if (c.Is("GET", 3) && string.IsNullOrEmpty(c.Headers["Authorization"]))
			{
				return Json(200, Arr(_sessions.Where(s => S(s, "id") == p[2] && S(s, "application_id") == p[1])));
			}
			Auth(c);
			if (c.Method == "GET" && (p.Length == 2 || p.Length == 3))
			{
				CheckApp(c, p[1]);
				var mine = _sessions.Where(s => S(s, "account_id") == c.Account && S(s, "application_id") == p[1]);
				if (p.Length == 3) mine = mine.Where(s => S(s, "id") == p[2]);
				return Json(200, Arr(Page(mine, c, "application_id", "id")));
			}
			if (c.Is("DELETE", 2))
			{
				var session = _sessions.FirstOrDefault(s => S(s, "id") == p[1]);
				if (session == null) throw Err(404, "Session " + p[1] + " not found.");
				if (S(session, "account_id") != c.Account) throw Err(403, "The session belongs to another account.");
				_sessions.Remove(session);
				return Done();
			}
			throw NoRoute(c);
		}

		private Reply Login(Call c)
		{
			var b = c.Json();
			string email = S(b, "email_address") ?? throw Missing("email_address");
			string password = S(b, "password") ?? throw Missing("password");
			string app = S(b, "application_id") ?? throw Missing("application_id");
			CheckKnownApp(app);
			var account = _accounts.FirstOrDefault(a => string.Equals(S(a, "email_address"), email, StringComparison.OrdinalIgnoreCase));
			if (account == null || _passwords[S(account, "id")] != password)
			{
				throw Err(404, "No account with this email_address and password.");
			}
			return NewSession(S(account, "id"), app);
		}

		private void CheckKnownApp(string app)
		{
			if (app != ApplicationId) throw Err(404, "application_id " + app + " not found.");
		}

		private Reply NewSession(string accountId, string app)
		{
			var session = new JsonObject { ["id"] = NewId(), ["account_id"] = accountId, ["application_id"] = app };
			_sessions.Add(session);
			var reply = Json(201, session);
			reply.Headers["session-token"] = S(session, "id");
			return reply;
		}

		private Reply Accounts(Call c)
		{
			var p = c.Path;
			if (c.Is("POST", 1))
			{
				var b = c.Json();
				string email = S(b, "email_address") ?? throw Missing("email_address");
				string password = S(b, "password") ?? throw Missing("password");
				CheckFreeEmail(email, null);
				var account = new JsonObject
				{
					["id"] = NewId(),
					["fullname"] = S(b, "fullname"),
					["created"] = Now(),
					["email_address"] = email,
					["is_active"] = true,
					["properties"] = new JsonObject(),
				};
				Merge(Obj(account, "properties"), b["properties"] as JsonObject);
				_accounts.Add(account);
				_passwords[S(account, "id")] = password;
				return Json(201, account);
			}
			Auth(c);
			var own = _accounts.First(a => S(a, "id") == c.Account);
			if (c.Method == "GET" && p.Length <= 2)
			{
				var list = new[] { own }.Where(a => p.Length == 1 || S(a, "id") == p[1]);
				return Json(200, Arr(Page(list, c, "id")));
			}
			if (c.Is("PUT", 1))
			{
				var b = c.Json();
				if ((S(b, "id") ?? throw Missing("id")) != c.Account) throw Err(403, "Only the session's own account can be changed.");
				if (S(b, "email_address") != null)
				{
					CheckFreeEmail(S(b, "email_address"), c.Account);
					own["email_address"] = S(b, "email_address");
				}
				if (S(b, "fullname") != null) own["fullname"] = S(b, "fullname");
				if (S(b, "password") != null) _passwords[c.Account] = S(b, "password");
				Merge(Obj(own, "properties"), b["properties"] as JsonObject);
				return Json(200, own);
			}
			if (c.Is("DELETE", 2))
			{
				if (p[1] != c.Account) throw Err(403, "Only the session's own account can be deleted.");
				_accounts.Remove(own);
				_passwords.Remove(c.Account);
				_sessions.RemoveAll(s => S(s, "account_id") == c.Account);
				_oauth.RemoveAll(o => S(o, "account_id") == c.Account);
				return Done();
			}
			throw NoRoute(c);
		}

		private void CheckFreeEmail(string email, string exceptAccount)
		{
			if (_accounts.Any(a => S(a, "id") != exceptAccount && string.Equals(S(a, "email_address"), email, StringComparison.OrdinalIgnoreCase)))
			{
				throw Err(400, "email_address " + email + " is already in use.");
			}
		}

		#region OAuth

		/// <summary>Signs in the account linked to the provider's user, making account and link on first sign-in.</summary>
		private Reply OAuthLogin(Call c)
		{
			var b = c.Json();
			string app = S(b, "application_id") ?? throw Missing("application_id");
			string provider = S(b, "provider_name") ?? throw Missing("provider_name");
			string user = S(b, "user_id") ?? throw Missing("user_id");
			if (S(b, "access_token") == null) throw Missing("access_token");
			CheckKnownApp(app);
			return NewSession(LinkedAccount(app, provider, user), app);
		}

		/// <summary>The browser sign-in: the session is made when the provider's user signs in on the page.</summary>
		private Reply BrowserLogin(Call c)
		{
			var b = c.Json();
			string app = S(b, "application_id") ?? throw Missing("application_id");
			string provider = S(b, "provider_name") ?? throw Missing("provider_name");
			CheckKnownApp(app);
			return NewSignIn(c, "session-token", () =>
				"sessions/" + app + "/" + NewSession(LinkedAccount(app, provider, BrowserUser), app).Headers["session-token"]);
		}

		/// <summary>The account linked to the provider's user, made with its link on first sign-in.</summary>
		private string LinkedAccount(string app, string provider, string user)
		{
			var link = FindLink(app, provider, user);
			if (link == null)
			{
				var account = new JsonObject { ["id"] = NewId(), ["created"] = Now(), ["is_active"] = true, ["properties"] = new JsonObject() };
				_accounts.Add(account);
				_passwords[S(account, "id")] = null;
				link = NewLink(app, provider, user, S(account, "id"));
			}
			return S(link, "account_id");
		}

		/// <summary>303 to this server's sign-in page, with the id to read the result by in <paramref name="idHeader"/>.</summary>
		private Reply NewSignIn(Call c, string idHeader, Func<string> complete)
		{
			string id = NewId();
			_signIns[id] = new SignIn { Complete = complete };
			var reply = new Reply { Status = 303 };
			reply.Headers["location"] = c.Root + "signin/" + id;
			reply.Headers[idHeader] = id;
			return reply;
		}

		/// <summary>GET signin/&lt;id&gt;: the provider's user signs in, which completes the sign-in.</summary>
		private Reply SignInPage(Call c)
		{
			SignIn signIn;
			if (!c.Is("GET", 2) || !_signIns.TryGetValue(c.Path[1], out signIn)) throw Err(404, "No sign-in " + string.Join("/", c.Path.Skip(1)) + ".");
			if (signIn.Location == null && signIn.Error == null)
			{
				try
				{
					signIn.Location = signIn.Complete();
				}
				catch (ApiError e)
				{
					signIn.Error = e;
					throw;
				}
			}
			return Text("Signed in.");
		}

		/// <summary>GET queued/&lt;id&gt;: a sign-in pending until its page is visited, then ready with the made resource.</summary>
		private Reply Queued(Call c)
		{
			SignIn signIn;
			if (!c.Is("GET", 2) || !_signIns.TryGetValue(c.Path[1], out signIn)) throw Err(404, "No queued operation " + string.Join("/", c.Path.Skip(1)) + ".");
			if (signIn.Error != null) return Json(200, new JsonObject { ["status"] = "error", ["error"] = JsonNode.Parse(signIn.Error.ToReply().Text) });
			if (signIn.Location == null) return Json(200, new JsonObject { ["status"] = "pending" });
			var reply = Json(200, new JsonObject { ["status"] = "ready", ["location"] = c.Root + signIn.Location });
			reply.Headers["location"] = c.Root + signIn.Location;
			return reply;
		}

		private JsonObject FindLink(string app, string provider, string user)
		{
			return _oauth.FirstOrDefault(o => S(o, "application_id") == app && S(o, "provider_name") == provider && S(o, "user_id") == user);
		}

		private JsonObject NewLink(string app, string provider, string user, string account)
		{
			var link = new JsonObject
			{
				["id"] = NewId(),
				["application_id"] = app,
				["provider_name"] = provider,
				["account_id"] = account,
				["created"] = Now(),
				["user_id"] = user,
				["properties"] = new JsonObject(),
			};
			_oauth.Add(link);
			return link;
		}

		/// <summary>Links the provider's user to the account; refused when either has another link.</summary>
		private JsonObject Link(string app, string provider, string user, string account)
		{
			var link = FindLink(app, provider, user);
			if (link != null && S(link, "account_id") != account) throw Err(400, "This " + provider + " user is linked to another account.");
			if (_oauth.Any(o => o != link && S(o, "account_id") == account && S(o, "application_id") == app && S(o, "provider_name") == provider))
			{
				throw Err(400, "This account already has a " + provider + " user.");
			}
			return link ?? NewLink(app, provider, user, account);
		}

		private Reply OAuth(Call c)
		{
			var p = c.Path;
			Auth(c);
			if (c.Is("POST", 2))
			{
				string provider = S(c.Json(), "provider_name") ?? throw Missing("provider_name");
				string app = c.App, account = c.Account;
				return NewSignIn(c, "oauth-account-id", () => "accounts/oauth?filter.id=" + S(Link(app, provider, BrowserUser, account), "id"));
			}
			if (c.Is("POST", 3) && p[2] == "mobile")
			{
				var b = c.Json();
				string app = S(b, "application_id") ?? c.App;
				CheckApp(c, app);
				string provider = S(b, "provider_name") ?? throw Missing("provider_name");
				string user = S(b, "user_id") ?? throw Missing("user_id");
				if (S(b, "access_token") == null) throw Missing("access_token");
				return Json(201, Link(app, provider, user, c.Account));
			}
			if (c.Is("GET", 2))
			{
				return Json(200, Arr(Page(_oauth.Where(o => S(o, "account_id") == c.Account), c)));
			}
			if (c.Is("DELETE", 4))
			{
				CheckApp(c, p[2]);
				int removed = _oauth.RemoveAll(o => S(o, "account_id") == c.Account && S(o, "application_id") == p[2] && S(o, "provider_name") == p[3]);
				if (removed == 0) throw Err(404, "No " + p[3] + " link on this account.");
				return Done();
			}
			throw NoRoute(c);
		}

		#endregion
	}
}
