/*
 * Each test makes a player through NewPlayer and exercises one SDK service against the test
 * server. The services are inventory, achievement progress, application states, messages between
 * profiles, in-app purchase start and receipt checks, and OAuth. OAuth is covered both with a
 * token and through a browser flow whose sign-in is a plain HTTP GET. The results come back
 * through the base class's Call and Fails helpers, which step frames until a callback arrives.
 */
using System;
using System.Linq;
using System.Net.Http;
using Belvinia;
using Belvinia.Entities;
using Belvinia.Services;
using Xunit;
using ItemsCollection = Belvinia.Entities.Inventory.ItemsCollection;

namespace Game.Tests.Backend
{
	public class ProfileDataTests : BackendTest
	{
		/// <summary>
		/// The inventory is reached through its singleton, which BackendTest resets before and
		/// after every test.
		/// </summary>
		private static IInventoryService Inventory { get { return InventoryService.Instance; } }

		[Fact]
		public void Items_are_added_to_and_removed_from_the_inventory()
		{
			NewPlayer("keeper");
			Assert.Empty(Call<ItemsCollection>((ok, err) => Inventory.GetMyInventory(ok, err)));

			Assert.True(Call<bool>((ok, err) => Inventory.AddItemToMyInventory("boost", 3, ok, err)));
			// Adding 3 and then 2 boosts gives 5; adding one pass gives 1.
			Assert.True(Call<bool>((ok, err) => Inventory.AddItemsToMyInventory(new ItemsCollection { { "boost", 2 }, { "pass", 1 } }, ok, err)));
			var items = Call<ItemsCollection>((ok, err) => Inventory.GetMyInventory(ok, err));
			Assert.Equal(5u, items["boost"]);
			Assert.Equal(1u, items["pass"]);

			Assert.True(Call<bool>((ok, err) => Inventory.RemoveItemFromMyInventory("boost", 4, ok, err)));
			Assert.True(Call<bool>((ok, err) => Inventory.RemoveItemsFromMyInventory(new ItemsCollection { { "pass", 1 } }, ok, err)));
			// After 5 − 4 only 1 boost is left, so removing 2 must fail.
			Fails<PreconditionFailedException>((ok, err) => Inventory.RemoveItemFromMyInventory("boost", 2, r => ok(), err));
			items = Call<ItemsCollection>((ok, err) => Inventory.GetMyInventory(ok, err));
			// The removed pass no longer appears, so the single entry left is the 1 boost.
			Assert.Equal(1u, Assert.Single(items).Value);
		}

		[Fact]
		public void Achievement_progress_is_read_and_updated()
		{
			NewPlayer("striker");
			Assert.Empty(Call<AchievementProgress>((ok, err) => Sdk.Achievements.Get(ok, err)).Progress);

			// Update takes its error callback first. The second update overwrites goals with 5 and
			// leaves wins at 1.
			Call((ok, err) => Sdk.Achievements.Update(new AchievementProgress.ProgressCollection { { "goals", 3 }, { "wins", 1 } }, err, ok));
			Call((ok, err) => Sdk.Achievements.Update(new AchievementProgress.ProgressCollection { { "goals", 5 } }, err, ok));
			var progress = Call<AchievementProgress>((ok, err) => Sdk.Achievements.Get(ok, err)).Progress;
			Assert.Equal(5u, progress["goals"]);
			Assert.Equal(1u, progress["wins"]);
		}

		[Fact]
		public void An_application_state_is_created_and_read_back()
		{
			var player = NewPlayer("coach");
			var applied = new AppliedState { state_machine_id = "season", profile_id = player.id, parameters = new PropertyCollection { { "round", 2 } } };
			var state = Call<State>((ok, err) => Sdk.ApplicationStates.Create("advance", applied, ok, err));
			Assert.Equal("advance", state.name);
			Assert.Equal(player.id, state.profile_id);

			var all = Call<State[]>((ok, err) => Sdk.ApplicationStates.Get(new Criteria(), ok, err));
			Assert.Equal(state.id, Assert.Single(all).id);
			var single = Call<State>((ok, err) => Sdk.ApplicationStates.GetSingleByID(state.id, ok, err));
			Assert.Equal("season", single.state_machine_id);
			// Convert.ToInt32 accepts whichever numeric type the parameter is read back as.
			Assert.Equal(2, Convert.ToInt32(single.parameters["round"]));
		}

		[Fact]
		public void A_message_reaches_the_profile_it_is_sent_to()
		{
			var sender = NewPlayer("sender");
			var receiver = NewPlayer("receiver");
			// NewPlayer left the receiver logged in and current, so the sender's session and
			// profile are put back before sending.
			Login("sender@players.test", "pw-sender");
			Sdk.Profiles.CurrentProfile = sender;

			var sent = Call<Message>((ok, err) => Sdk.Messages.Create(receiver.id, "rematch?", ok, err));
			Assert.Equal(sender.id, sent.sender);

			// The receiver's session and profile are made current to read its inbox.
			Login("receiver@players.test", "pw-receiver");
			Sdk.Profiles.CurrentProfile = receiver;
			var inbox = Call<Message[]>((ok, err) => Sdk.Messages.GetMyMessages(ok, err));
			var message = Assert.Single(inbox);
			Assert.Equal("rematch?", message.body);
			Assert.Equal(sender.id, message.sender);
		}

		[Fact]
		public void A_purchase_is_started_and_the_unpaid_receipt_is_refused()
		{
			NewPlayer("buyer");
			var transaction = Call<IAPTransaction>((ok, err) => IAPService.Instance.Start("gems_small", ok, err));
			Assert.Equal("gems_small", transaction.properties.package_id);
			Assert.Equal("Transaction.IAP", transaction.relation_type);

			// The transaction was never paid, so both Validate overloads and both Buy overloads
			// must be refused.
			Fails<PreconditionFailedException>((ok, err) => IAPService.Instance.Validate("receipt", ok, transaction.id, err));
			Fails<PreconditionFailedException>((ok, err) => IAPService.Instance.Validate("{\"orderId\":\"1\"}", "signature", ok, transaction.id, err));
			Fails<PreconditionFailedException>((ok, err) => IAPService.Instance.Buy(transaction.id, "{\"orderId\":\"1\"}", "signature", "0.99 USD", t => ok(), err));
			Fails<PreconditionFailedException>((ok, err) => IAPService.Instance.Buy(transaction.id, "receipt", "0.99 USD", t => ok(), err));
		}

		[Fact]
		public void OAuth_links_a_provider_user_to_the_account_and_signs_in_with_it()
		{
			var player = NewPlayer("linked");
			string account = Sdk.Sessions.CurrentSession.account_id;
			var link = Call<OAuthAccount>((ok, err) => Sdk.OAuth.EnableAuthorization("Google OAuth 2", "g-42", "token", ok, err));
			// The display name "Google OAuth 2" is stored as the provider name google_oauth2.
			Assert.Equal("google_oauth2", link.provider_name);
			Assert.Equal(account, link.account_id);
			Assert.Equal("g-42", Assert.Single(Call<OAuthAccount[]>((ok, err) => Sdk.OAuth.GetMyEnabledProviders(ok, err))).user_id);

			// A new token for the linked provider user signs in to the same account and makes that
			// session current.
			var session = Call<Session>((ok, err) => Sdk.OAuth.LogIn("Google OAuth 2", "g-42", "token-2", ok, err));
			Assert.Equal(account, session.account_id);
			Assert.Same(session, Sdk.Sessions.CurrentSession);

			Call((ok, err) => Sdk.OAuth.DisableAuthorization("Google OAuth 2", ok, err));
			// Once disabled, the provider no longer appears in the list.
			Assert.Empty(Call<OAuthAccount[]>((ok, err) => Sdk.OAuth.GetMyEnabledProviders(ok, err)));

			// An unknown provider user gets an account of its own.
			var stranger = Call<Session>((ok, err) => Sdk.OAuth.LogIn("Facebook", "fb-7", "token", ok, err));
			Assert.NotEqual(account, stranger.account_id);
		}

		[Fact]
		public void The_browser_sign_in_gives_a_session_and_links_a_second_provider_to_its_account()
		{
			// The 303's location is the server's stand-in of the provider's page: a GET of it is the user signing in.
			var browser = new HttpClient();
			// This overload gives back a sign-in URL and a token instead of a session; the token
			// is exchanged for the session only after the URL is visited.
			var signIn = Call<string[]>((ok, err) => Sdk.OAuth.LogIn("Facebook", (url, token) => ok(new[] { url, token }), err));
			browser.GetStringAsync(signIn[0]).Wait();
			var session = Call<Session>((ok, err) => Sdk.Sessions.GetSessionCreatedWithOauth(signIn[1], ok, err));
			Assert.Equal("test-app", session.application_id);

			Sdk.Sessions.CurrentSession = session;
			// The callback gives the URL to visit and the id used to poll for the link.
			var linking = Call<string[]>((ok, err) => Sdk.OAuth.EnableAuthorization("Google OAuth 2", (url, id) => ok(new[] { url, id }), err));
			// Polled before the user signs in, the link is pending; once signed in, it is ready.
			var link = Call<OAuthAccount>((ok, err) =>
			{
				// The poll runs on the SDK side while this lambda waits until the server has
				// answered it 200 under the queued path, meaning the link is still pending.
				Sdk.OAuth.GetOAuthAccountById(linking[1], ok, err);
				Pump(() => Requests.Any(r => r.Contains("/queued/" + linking[1] + " -> 200")));
				// The user now signs in, so a later poll returns the finished link and completes
				// the call.
				browser.GetStringAsync(linking[0]).Wait();
			});
			Assert.Equal("google_oauth2", link.provider_name);
			Assert.Equal(session.account_id, link.account_id);
		}
	}
}
