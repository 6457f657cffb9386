using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using Belvinia;
using Belvinia.Entities;
using Belvinia.Managers;
using Belvinia.Services;
using UnityEngine;
using Xunit.Sdk;

namespace Game.Tests.Backend
{
	/// <summary>
	/// Starts the server stand-in on a free port and sets the SDK up as the game's scene does: a
	/// ProjectController with the test server's URL and application id, woken by the engine. SDK
	/// callbacks arrive during frames, so the helpers step frames until they do.
	/// </summary>
	public abstract class BackendTest : IDisposable
	{
		protected readonly BelviniaServer.Server Server;
		protected readonly ProjectController Sdk;
		/// <summary>The server's DefaultJsonFiles/*.json are read from here at each request.</summary>
		protected readonly string ResourcesDir;
		/// <summary>"METHOD /path?query -> status", one per request the server answered.</summary>
		protected readonly ConcurrentQueue<string> Requests = new ConcurrentQueue<string>();

		protected BackendTest()
		{
			ResetSdk();
			StandInEngine.Reset();
			ResourcesDir = Path.Combine(Path.GetTempPath(), "backend-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(ResourcesDir, "DefaultJsonFiles"));
			Server = new BelviniaServer.Server(ResourcesDir, "test-app");
			Server.AddLeaderboard("LB_GLOBAL");
			Server.Log = Requests.Enqueue;
			Server.Start();
			ProjectController sdk = null;
			StandInEngine.Build(() =>
			{
				sdk = new GameObject("Belvinia").AddComponent<ProjectController>();
				sdk.TestServerUrl = Server.BaseUrl;
				sdk.TestServerApplicationID = Server.ApplicationId;
				sdk.CurrentServerInstanceType = ServerInstanceTypes.test;
			});
			Sdk = sdk;
		}

		public void Dispose()
		{
			try
			{
				WaitForPendingRequests();
			}
			finally
			{
				Sdk.AbortAllRequests();
				StandInEngine.Reset();
				Server.Dispose();
				ResetSdk();
				Settings.GameVersion = null;
				Directory.Delete(ResourcesDir, true);
			}
		}

		private static void ResetSdk()
		{
			SessionsService.ResetInstance();
			AccountsService.ResetInstance();
			ProfilesService.ResetInstance();
			RelationsService.ResetInstance();
			ScoresService.ResetInstance();
			LeaderboardsService.ResetInstance();
			ResourcesService.ResetInstance();
			InventoryService.ResetInstance();
			AchievementsService.ResetInstance();
			ApplicationStatesService.ResetInstance();
			MessagesService.ResetInstance();
			TopicsService.ResetInstance();
			IAPService.ResetInstance();
			OAuthService.ResetInstance();
			UtilsService.ResetInstance();
			FriendsManager.ResetInstance();
		}

		/// <summary>Steps frames until the condition holds; an exception thrown in a callback fails the test.</summary>
		protected static void Pump(Func<bool> done, int seconds = 20)
		{
			var deadline = DateTime.UtcNow.AddSeconds(seconds);
			while (!done())
			{
				if (StandInEngine.LoggedExceptions.Count > 0)
				{
					throw new XunitException("A callback threw: " + StandInEngine.LoggedExceptions[0]);
				}
				if (DateTime.UtcNow > deadline)
				{
					throw new XunitException("No callback within " + seconds + " s.");
				}
				StandInEngine.Step();
				Thread.Sleep(1);
			}
		}

		/// <summary>Steps frames until no request of the SDK is still on its way.</summary>
		protected void WaitForPendingRequests()
		{
			Pump(() => !Sdk.PendingRequests.Any(r => r.State == "Initial" || r.State == "Processing"));
		}

		/// <summary>Runs an SDK call with a result and returns the result; its error fails the test.</summary>
		protected static T Call<T>(Action<Action<T>, Action<Exception>> call)
		{
			bool done = false;
			T result = default(T);
			Exception error = null;
			call(r => { result = r; done = true; }, e => { error = e; done = true; });
			Pump(() => done);
			if (error != null) throw new XunitException("The SDK reported an error: " + error);
			return result;
		}

		/// <summary>Runs an SDK call that reports success without a result.</summary>
		protected static void Call(Action<Action, Action<Exception>> call)
		{
			Call<bool>((ok, err) => call(() => ok(true), err));
		}

		/// <summary>Runs an SDK call that must fail and returns its error.</summary>
		protected static TError Fails<TError>(Action<Action, Action<Exception>> call) where TError : Exception
		{
			bool done = false, succeeded = false;
			Exception error = null;
			call(() => { succeeded = true; done = true; }, e => { error = e; done = true; });
			Pump(() => done);
			if (succeeded) throw new XunitException("The call succeeded; expected " + typeof(TError).Name + ".");
			return Xunit.Assert.IsType<TError>(error);
		}

		protected static void Login(string email, string password)
		{
			Call<Session>((ok, err) => SessionsService.Instance.Login(new LoginData { email_address = email, password = password }, ok, err));
		}

		/// <summary>A new account, logged in, with a new SDK profile as the current one.</summary>
		protected Profile NewPlayer(string name)
		{
			string email = name + "@players.test", password = "pw-" + name;
			Call<Account>((ok, err) => Sdk.Accounts.Create(new Account { email_address = email, password = password, fullname = name }, ok, err));
			Login(email, password);
			return Call<Profile>((ok, err) => Sdk.Profiles.Create<Profile>(new Profile { name = name, properties = new PropertyCollection() }, ok, err, true));
		}
	}
}
