/*
 * Checks how server failures reach the game as SDK exceptions. It covers the client errors the
 * game reacts to, a 500 that is not retried, 503s that are retried up to a limit, and a stopped
 * server. The Requests log written by the base class is read through Answered, which counts the
 * answers one route got with a given status.
 */
using System;
using System.Linq;
using Belvinia;
using Belvinia.Entities;
using Xunit;

namespace Game.Tests.Backend
{
	public class ErrorTests : BackendTest
	{
		private int Answered(string route, int status)
		{
			// Log lines read as "METHOD /path?query -> status", so a route prefix plus a status
			// suffix picks out one kind of answer.
			return Requests.Count(r => r.StartsWith(route, StringComparison.Ordinal) && r.EndsWith(" -> " + status, StringComparison.Ordinal));
		}

		[Fact]
		public void Client_errors_map_to_the_exceptions_the_game_handles()
		{
			// Makes the account whose email the next call tries to reuse.
			NewPlayer("taken");
			// A taken email: the game then retries with a new one.
			Fails<InvalidArgumentException>((ok, err) => Sdk.Accounts.Create(new Account { email_address = "taken@players.test", password = "x" }, a => ok(), err));
			var wrong = Fails<UndefinedObjectException>((ok, err) => Sdk.Sessions.Login(new LoginData { email_address = "taken@players.test", password = "wrong" }, s => ok(), err));
			// The error details tell a wrong password apart from an unknown application, because
			// only the latter mentions application_id.
			Assert.DoesNotContain("application_id", wrong.Details);
			// An unknown application: the game does not recreate its account then.
			var app = Fails<UndefinedObjectException>((ok, err) => Sdk.Sessions.Login(new LoginData { email_address = "taken@players.test", password = "pw-taken", application_id = "other-app" }, s => ok(), err));
			Assert.Contains("application_id", app.Details);
			Fails<MissingArgumentException>((ok, err) => Sdk.Accounts.Create(new Account { email_address = "nopassword@players.test" }, a => ok(), err));
		}

		[Fact]
		public void A_server_error_is_reported_at_once_and_not_retried()
		{
			Server.FailNext(1, 500);
			var error = Fails<InternalServerError>((ok, err) => Sdk.Utils.GetVersion(v => ok(), err));
			Assert.Equal(500u, error.Status);
			// Only one request reached the server, which shows that a 500 is not retried.
			Assert.Equal(1, Requests.Count);
		}

		[Fact]
		public void A_busy_server_is_retried_until_it_answers_and_given_up_after_the_limit()
		{
			Server.FailNext(2, 503);
			// After two 503 answers the third try succeeds and returns the version.
			Assert.Equal("2.2.2", Call<PlatformVersion>((ok, err) => Sdk.Utils.GetVersion(ok, err)).API_VERSION);
			Assert.Equal(2, Answered("GET /version", 503));
			Assert.Equal(1, Answered("GET /version", 200));

			// The first request and 21 retries.
			Server.FailNext(23, 503);
			// 23 queued failures outlast the 22 requests sent, so every one is answered 503, and
			// the count rises from 2 to 24.
			Fails<ServerIsBusyException>((ok, err) => Sdk.Utils.GetVersion(v => ok(), err));
			Assert.Equal(2 + 22, Answered("GET /version", 503));
		}

		[Fact]
		public void An_unreachable_server_is_retried_then_reported()
		{
			Server.Stop();
			// With nothing listening, the SDK retries and then reports the server as unreachable.
			Fails<ServerUnreachableException>((ok, err) => Sdk.Utils.GetVersion(v => ok(), err));
		}
	}
}
