using System;
using System.Linq;
using Belvinia;
using Belvinia.Entities;
using Belvinia.Services;
using Xunit;

namespace Game.Tests.Backend
{
	public class LadderTests : BackendTest
	{
		[Fact]
		public void Scores_are_submitted_ranked_counted_listed_for_friends_and_deleted()
		{
			var first = NewPlayer("first");
			// The board is fetched before any score is sent; SubmitScore below names no board.
			Call<Leaderboard>((ok, err) => Sdk.Leaderboards.GetSingleByName("LB_GLOBAL", ok, err, true));
			Assert.Equal(50, Call<Score>((ok, err) => Sdk.Leaderboards.SubmitScore(50, ok, err)).value);

			var second = NewPlayer("second");
			Fails<UndefinedObjectException>((ok, err) => Sdk.Leaderboards.GetSingleByName("LB_NONE", l => ok(), err));
			var board = Call<Leaderboard>((ok, err) => Sdk.Leaderboards.GetSingleByName("LB_GLOBAL", ok, err, true));
			Assert.Equal("LB_GLOBAL", board.name);
			Assert.Equal(80, Call<Score>((ok, err) => Sdk.Leaderboards.SubmitScore(80, ok, err)).value);
			// A worse score does not replace the best one.
			Assert.Equal(80, Call<Score>((ok, err) => Sdk.Leaderboards.SubmitScore(60, ok, err)).value);

			var ladder = Call<Score<BelviniaGameProfile>[]>((ok, err) => Sdk.Leaderboards.GetScores<BelviniaGameProfile>(ok, err, 10, 0, new[] { "name" }));
			// Best first: second has 80 and first has 50, so second ranks 1 and first ranks 2.
			Assert.Equal(new[] { second.id, first.id }, ladder.Select(s => s.profile_id));
			Assert.Equal(new int?[] { 1, 2 }, ladder.Select(s => s.rank));
			// Asking for the "name" field brings each score's profile with its name.
			Assert.Equal("first", ladder[1].profile.name);
			Assert.Equal(1, Call<Score>((ok, err) => Sdk.Leaderboards.GetMyScore(ok, err)).rank);
			var other = Call<Score>((ok, err) => Sdk.Leaderboards.GetScore(first.id, ok, err));
			Assert.Equal(2, other.rank);
			Assert.Equal(50, other.value);
			// One score per player: 2 while both have scored.
			Assert.Equal(2u, Call<uint>((ok, err) => Sdk.Leaderboards.Count(ok, err)));

			// The relation holds first as its element, so the friends' ladder has first's score
			// and not the caller's.
			var friend = Call<Friend>((ok, err) => Sdk.Relations.Create(new Friend { element_id = first.id }, ok, err));
			var friends = Call<Score[]>((ok, err) => Sdk.Leaderboards.GetFriendsScores(friend.relation_id, ok, err, 30, 0));
			Assert.Equal(first.id, Assert.Single(friends).profile_id);

			// Removes second's score only: the count falls from 2 to 1, and GetMyScore then fails.
			Call((ok, err) => Sdk.Leaderboards.DeleteScore(ok, err));
			Assert.Equal(1u, Call<uint>((ok, err) => Sdk.Leaderboards.Count(ok, err)));
			Fails<UndefinedObjectException>((ok, err) => Sdk.Leaderboards.GetMyScore(s => ok(), err));
		}

		[Fact]
		public void A_relation_is_created_extended_in_bulk_read_updated_and_shrunk()
		{
			NewPlayer("owner");
			string a = Guid.NewGuid().ToString(), b = Guid.NewGuid().ToString(), c = Guid.NewGuid().ToString();
			// Creating a friend without a relation id makes a new relation and returns its id.
			var created = Call<Friend>((ok, err) => Sdk.Relations.Create(new Friend { element_id = a }, ok, err));
			Assert.False(string.IsNullOrEmpty(created.relation_id));
			Assert.Equal("Account.Friend", created.relation_type);
			string relation = created.relation_id;

			// The elements as a query, whose enumerator cannot be reset.
			var added = Call<Friend[]>((ok, err) => Sdk.Relations.CreateMultiple(new[] { b, c }.Select(id => new Friend { relation_id = relation, element_id = id }), ok, err));
			// The added elements come back in the order they were sent.
			Assert.Equal(new[] { b, c }, added.Select(f => f.element_id));
			Assert.All(added, f => Assert.Equal(relation, f.relation_id));

			var all = Call<Friend[]>((ok, err) => Sdk.Relations.Get<Friend>(relation, ok, err));
			Assert.Equal(new[] { a, b, c }.OrderBy(x => x), all.Select(f => f.element_id).OrderBy(x => x));

			// Here the error callback comes before the success callback, the other way round from
			// the other calls.
			Call((ok, err) => Sdk.Relations.Update(relation, b, 7, new Friend(), err, ok));
			all = Call<Friend[]>((ok, err) => Sdk.Relations.Get<Friend>(relation, ok, err));
			Assert.Equal(7, all.Single(f => f.element_id == b).ord);

			// Deleting a leaves b and c, compared without regard to order.
			Call((ok, err) => Sdk.Relations.DeleteElement(relation, a, ok, err));
			all = Call<Friend[]>((ok, err) => Sdk.Relations.Get<Friend>(relation, ok, err));
			Assert.Equal(new[] { b, c }.OrderBy(x => x), all.Select(f => f.element_id).OrderBy(x => x));
		}
	}
}
