using System.Collections.Generic;
using Xunit;

namespace Game.Tests.Menus
{
	/// <summary>The training ground's rules: the XP a fused card gives, the stars it reaches and their price in coins.</summary>
	public class TrainingRulesTests
	{
		static PlayerEntity Card(string dataId, int stars, OrbColor orb, int maxStars = 6)
		{
			PlayerEntity p = new PlayerEntity { DataID = dataId, CurrentStars = stars, StartingStars = stars, MaxEvolutionLevel = maxStars };
			p.MajorStat.Orb = orb;
			return p;
		}

		static PlayerToEvolve Training(PlayerEntity player, params PlayerEntity[] fused)
		{
			return new PlayerToEvolve(player) { fusedPlayersList = new List<PlayerEntity>(fused) };
		}

		[Fact]
		public void AFusedCardGivesXpByItsStarsWithABonusForTheSameCardOrPosition()
		{
			PlayerEntity player = Card("a", 1, OrbColor.Red);
			Assert.Equal(25, EvolveManager.XPGrantedFromFusedPlayer(player, Card("b", 2, OrbColor.Blue)));
			Assert.Equal(25 + 6, EvolveManager.XPGrantedFromFusedPlayer(player, Card("b", 2, OrbColor.Red)));
			Assert.Equal(10 + 5, EvolveManager.XPGrantedFromFusedPlayer(player, Card("a", 1, OrbColor.Red)));
			Assert.Equal(200, EvolveManager.XPGrantedFromFusedPlayer(player, Card("b", 6, OrbColor.Blue)));
		}

		[Fact]
		public void TheStarsReachedArePaidInFullAndTheRestByItsXp()
		{
			// Within the first star: 10 of its 30 XP, a third of 250 coins.
			PlayerToEvolve within = Training(Card("a", 1, OrbColor.Red), Card("b", 1, OrbColor.Blue));
			Assert.Equal(1, within.LevelAfterEvolve);
			Assert.Equal(83, within.EvolvePrice);

			// 200 XP: the first star (30 XP, 250 coins), the second (75 XP, 750 coins), 95 of the third's 150 XP (2000 coins).
			PlayerToEvolve twoStars = Training(Card("a", 1, OrbColor.Red, 4), Card("b", 6, OrbColor.Blue));
			Assert.Equal(3, twoStars.LevelAfterEvolve);
			Assert.Equal(95, twoStars.PlayerXPAfterEvolve());
			Assert.Equal(250 + 750 + 2000 * 95 / 150, twoStars.EvolvePrice);

			// A player who can grow one star only pays for that star (75 XP, 750 coins), not for the XP beyond it.
			PlayerToEvolve capped = Training(Card("a", 2, OrbColor.Red, 3), Card("b", 6, OrbColor.Blue));
			Assert.Equal(3, capped.LevelAfterEvolve);
			Assert.True(capped.MaxLevelAfetrEvolveReached);
			Assert.Equal(750, capped.EvolvePrice);
		}
	}
}
