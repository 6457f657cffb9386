using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Online
{
	/// <summary>The server stand-in the game's clients meet on, and a look at what it stored, read through its own
	/// routes with a player's account.</summary>
	sealed class OnlineWorld : IDisposable
	{
		/// <summary>Serves the data files beside the program as its File resources.</summary>
		public readonly BelviniaServer.Server Server = new BelviniaServer.Server(Path.Combine(AppContext.BaseDirectory, "Resources"));
		/// <summary>"METHOD /path?query -> status", one per request the server answered.</summary>
		public readonly ConcurrentQueue<string> Requests = new ConcurrentQueue<string>();
		readonly HttpClient http = new HttpClient();

		public static readonly string[] GameFiles = { "all_players_data", "all_opponents_data", "all_levels_data", "pvp_levels_data", "settings_data",
			"xp_level_data", "ai_matching_data", "gem_generation_probabilities_data", "default_inventory", "nationalities_names_data" };

		public OnlineWorld()
		{
			// The data files the game reads from its server (the other tables it has built in).
			Server.FileLabels = new HashSet<string>(GameFiles);
			Server.AddLeaderboard("LB_GLOBAL");
			Server.Log = Requests.Enqueue;
			Server.Start();
		}

		public string Url { get { return Server.BaseUrl; } }

		/// <summary>Another player: a game with its own save folder started against the same server (fresh, then again on the
		/// map), who plays as told and quits.</summary>
		public void OtherPlayer(Action<GameHost> play, int unlockedMap = -1)
		{
			string save = TestGame.NewSaveFolder();
			using (GameHost host = TestGame.BootOnMap(save, -1, Url, unlockedMap))
			{
				Assert.True(host.RunUntil(() => NetworkManagerUnity.Instance.IsInitiated, 10f), "the other player is not online");
				play(host);
			}
			Directory.Delete(save, true);
		}

		/// <summary>Logs in to Facebook as the given user (the Facebook stand-in's) from the options popup, and waits for the
		/// friends to be synchronised.</summary>
		public static void LogInToFacebook(GameHost host, string id, params FB.StandInFriend[] friends)
		{
			FB.StandInUserId = id;
			FB.StandInUserName = "User " + id;
			FB.StandInFriends = friends.ToList();
			if (PopupsManager.Instance.IsBuyYAPopupActive)
			{
				Assert.True(host.RunCommand("click BuyYACloseButton"));
			}
			Assert.True(host.RunCommand("click OptionsButton"));
			Assert.True(host.RunCommand("click FacebookButton"));
			Assert.True(host.RunCommand("click ConnectButton"));
			Assert.True(host.RunUntil(() => FacebookUnityManager.Instance.IsLoggedIn && !FacebookUnityManager.Instance.PreparingDataInProgress, 15f), "no Facebook sync: " + string.Join("\n", StandInEngine.LoggedExceptions));
		}

		/// <summary>Waits for the next batched profile update (every 3600 frames).</summary>
		public void WaitForProfileUpdate(GameHost host)
		{
			int before = Count("PUT /profiles ");
			Assert.True(host.RunUntil(() => Count("PUT /profiles ") > before, 70f), "no batched profile update");
			host.Step(10);
		}

		/// <summary>Opens the PvP building on the map: the ladders tab submits the player's score and shows the world list.</summary>
		public static void OpenPvp(GameHost host)
		{
			if (PopupsManager.Instance.IsBuyYAPopupActive)
			{
				Assert.True(host.RunCommand("click BuyYACloseButton"));
			}
			Assert.True(host.RunCommand("click PvpBuilding/BuildingButton"));
			host.RunUntil(() => PvpPopupController.Instance.IsVisible && !PvpPopupController.Instance.LaddersController.LoadingLabel.gameObject.activeSelf, 10f);
		}

		public int Count(string prefix)
		{
			return Requests.Count(r => r.StartsWith(prefix, StringComparison.Ordinal));
		}

		/// <summary>Players who are on the server's ladder without playing now: each an account, a profile with the given saved
		/// formation and a ladder score, made through the server's routes.</summary>
		public void AddLadderPlayers(int count, JsonNode formation, int firstScore, int first = 0)
		{
			for (int i = first; i < first + count; i++)
			{
				string email = "ladder" + i + "@example.test";
				Send(HttpMethod.Post, "accounts", null, new JsonObject { ["email_address"] = email, ["password"] = "pw", ["fullname"] = "Ladder " + i });
				string session = (string)Send(HttpMethod.Post, "sessions", null, new JsonObject { ["email_address"] = email, ["password"] = "pw", ["application_id"] = Server.ApplicationId })["id"];
				JsonNode profile = Send(HttpMethod.Post, "profiles", session, new JsonObject { ["application_id"] = Server.ApplicationId, ["name"] = "Ladder " + i, ["ord"] = 0,
					["properties"] = new JsonObject { ["Formation"] = formation.DeepClone(), ["Level"] = 1 } });
				string board = (string)Send(HttpMethod.Get, "leaderboards/" + Server.ApplicationId + "?filter.name=LB_GLOBAL", session, null)[0]["id"];
				Send(HttpMethod.Post, "scores", session, new JsonObject { ["application_id"] = Server.ApplicationId, ["leaderboard_id"] = board, ["profile_id"] = (string)profile["id"], ["value"] = firstScore + i });
			}
		}

		JsonNode Send(HttpMethod method, string path, string session, JsonObject body)
		{
			var request = new HttpRequestMessage(method, Url + path);
			if (session != null)
			{
				request.Headers.TryAddWithoutValidation("Authorization", session);
			}
			if (body != null)
			{
				request.Content = new StringContent(body.ToJsonString(), Encoding.UTF8, "application/json");
			}
			var response = http.Send(request);
			Assert.True(response.IsSuccessStatusCode, method + " " + path + ": " + response.StatusCode);
			return JsonNode.Parse(response.Content.ReadAsStringAsync().Result);
		}

		/// <summary>The running game's profile as the server keeps it.</summary>
		public JsonNode Profile()
		{
			return Get("profiles/" + Server.ApplicationId + "/" + NetworkManagerUnity.Instance.MyProfile.id)[0];
		}

		/// <summary>GET a route with the running game's account.</summary>
		public JsonNode Get(string path)
		{
			return Get(SaveLoadManager.Instance.GetString("BelviniaAccount", null), SaveLoadManager.Instance.GetString("BelviniaPassword", null), path);
		}

		/// <summary>GET a route as the given account.</summary>
		public JsonNode Get(string email, string password, string path)
		{
			var login = new JsonObject { ["email_address"] = email, ["password"] = password, ["application_id"] = Server.ApplicationId };
			var r = http.PostAsync(Url + "sessions", new StringContent(login.ToJsonString(), Encoding.UTF8, "application/json")).Result;
			string session = JsonNode.Parse(r.Content.ReadAsStringAsync().Result)["id"].GetValue<string>();
			var get = new HttpRequestMessage(HttpMethod.Get, Url + path);
			get.Headers.TryAddWithoutValidation("Authorization", session);
			return JsonNode.Parse(http.Send(get).Content.ReadAsStringAsync().Result);
		}

		public void Dispose()
		{
			Server.Dispose();
			http.Dispose();
		}
	}
}
