/*
 * Walks one account through the SDK against the test server. The account is created and logged in,
 * then a game profile is made, listed, partly updated, read back through a filter and counted. The
 * test then logs out and reuses the closed session, which the server must refuse with 401.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belvinia;
using Belvinia.Entities;
using Belvinia.Services;
using Xunit;

namespace Game.Tests.Backend
{
	public class AccountTests : BackendTest
	{
		[Fact]
		public void A_new_account_logs_in_makes_its_game_profile_updates_it_and_logs_out()
		{
			// Creating an account also makes it the SDK's current account, which the next
			// assertion checks by reference.
			var account = Call<Account>((ok, err) => Sdk.Accounts.Create(new Account { email_address = "p1@players.test", password = "secret", fullname = "P One" }, ok, err));
			Assert.False(string.IsNullOrEmpty(account.id));
			Assert.Same(account, Sdk.Accounts.CurrentAccount);

			var session = Call<Session>((ok, err) => Sdk.Sessions.Login(new LoginData { email_address = "p1@players.test", password = "secret" }, ok, err));
			Assert.Equal(account.id, session.account_id);
			// test-app is the application id that BackendTest gives the server.
			Assert.Equal("test-app", session.application_id);

			var profile = BelviniaGameProfile.CreateEmpty();
			profile.name = "Team One";
			profile.properties.Level = 1;
			profile.properties.CurrentStadium = 2;
			profile.properties.MatchScores = new Dictionary<string, string> { { "1", "3-0" } };
			var created = Call<BelviniaGameProfile>((ok, err) => Sdk.Profiles.Create<BelviniaGameProfile>(profile, ok, err, true));
			Assert.False(string.IsNullOrEmpty(created.id));
			Assert.Same(created, Sdk.Profiles.CurrentProfile);
			Assert.Equal(account.id, created.account_id);

			var mine = Call<BelviniaGameProfile[]>((ok, err) => Sdk.Profiles.Get(ok, err));
			Assert.Equal("Team One", Assert.Single(mine).name);

			// The game's batched update sends only the changed properties; the others stay.
			var changes = new BelviniaGameProfile { properties = new BelviniaGameProfile.PropertyCollection { Level = 3, OverallWins = 1 } };
			// Update takes its error callback before its success callback, so the lambda passes
			// err and ok in that order.
			Call((ok, err) => Sdk.Profiles.Update(changes, err, ok));
			var criteria = new Criteria();
			criteria.Filters.AddSimpleValueFilter("id", created.id);
			// The criteria filter by the profile's id, so exactly one profile must come back.
			var updated = Assert.Single(Call<BelviniaGameProfile[]>((ok, err) => Sdk.Profiles.Get(criteria, ok, err)));
			Assert.Equal(3, updated.properties.Level);
			Assert.Equal(1u, updated.properties.OverallWins);
			// CurrentStadium, MatchScores and the name were not part of the update, and they must
			// keep their values.
			Assert.Equal(2, updated.properties.CurrentStadium);
			Assert.Equal("3-0", updated.properties.MatchScores["1"]);
			Assert.Equal("Team One", updated.name);

			var count = new Criteria();
			count.Filters.AddSimpleValueFilter("account_id", account.id);
			Assert.Equal(1u, Call<uint>((ok, err) => Sdk.Profiles.Count(count, ok, err)));

			Sdk.Sessions.Logout();
			Assert.Null(Sdk.Sessions.CurrentSession);
			// Waiting lets the logout request finish before the old session is put back on the
			// client side only.
			WaitForPendingRequests();
			// The closed session is refused by the server.
			Sdk.Sessions.CurrentSession = session;
			// The success callback here ignores the profiles, since only the error is expected.
			var refused = Fails<BaseException>((ok, err) => Sdk.Profiles.Get<BelviniaGameProfile>(p => ok(), err));
			Assert.Equal(401u, refused.Status);
		}
	}
}
