using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.MatchRules
{
	/// <summary>The match's end, its objectives, and the results on the map.</summary>
	public class MatchEndTests
	{
		[Fact]
		public void SurrenderRecordsALossFailsTheObjectivesAndPaysOnlyTheParticipationXp()
		{
			string save = TestGame.NewSaveFolder();
			using (GameHost host = MatchPlay.ToKickOff(save, 2))
			{
				int coins = ParametersManager.Instance.SoftCurrency;
				int xp = XpLevelManager.Instance.Xp;
				MapRewardEntity rewards = SharedManager.Instance.CurrentMapData.Rewards;
				MatchPlay.Surrender(host);

				Assert.True(SharedManager.Instance.LastMatchSurrendered);
				Assert.Equal(0, SharedManager.Instance.LastMatchPlayerScore);
				Assert.Equal(3, SharedManager.Instance.LastMatchOpponentScore);
				Assert.All(SharedManager.Instance.CurrentMapData.Objectives, o => Assert.False(o.isPassed));
				Assert.Equal(1, ParametersManager.Instance.CurrentlyUnlockedMapIndex);   // stadium 2 not won
				Assert.False(SharedManager.Instance.IsNewStadiumUnlocked);

				// The results: no coins (participation wiped, no victory), the participation XP when the popup closes,
				// and the match's best score (XP + duels won + longest chain).
				Assert.Equal(coins, ParametersManager.Instance.SoftCurrency);
				Assert.True(host.RunCommand("click ResultsPopupController/ContinueButton"));
				host.RunSeconds(1f);
				Assert.False(ResultsPopupController.Instance.IsVisible);
				Assert.Equal(xp + rewards.XpParticipate, XpLevelManager.Instance.Xp);
				Assert.Equal(rewards.XpParticipate + SharedManager.Instance.DuelsWonByMe + SharedManager.Instance.LongestOrbChain, ParametersManager.Instance.GetMatchScores(2));
				Assert.DoesNotContain(StandInEngine.LoggedExceptions, e => !(e is Belvinia.ServerUnreachableException));
			}
			Directory.Delete(save, true);
		}
	
		[Fact]
		public void TheAppSentToTheBackgroundWhileLeadingUnlocksNoStadium()
		{
			string save = TestGame.NewSaveFolder();
			using (GameHost host = MatchPlay.ToKickOff(save, 2))
			{
				GameManager.Instance.SetScore(1, 0);   // the stadium's objective (a win) counts as reached for now
				Assert.True(host.RunCommand("background"));
				Assert.True(GameManager.Instance.IsGamePaused);
				Assert.Equal(1, ParametersManager.Instance.CurrentlyUnlockedMapIndex);
				Assert.False(SharedManager.Instance.IsNewStadiumUnlocked);
			}
			Directory.Delete(save, true);
		}

		[Fact]
		public void AWonMatchPassesItsObjectivesPaysItsRewardsAndUnlocksTheNextStadiumAfterTheResults()
		{
			string save = TestGame.NewSaveFolder();
			using (GameHost host = MatchPlay.ToKickOff(save, 2))
			{
				MapDataEntity level = SharedManager.Instance.CurrentMapData;
				MapRewardEntity rewards = level.Rewards;
				int[] poolSizes = rewards.Pools.Select(p => p == null || p.Data == null ? 0 : p.Data.Count).ToArray();
				int coins = ParametersManager.Instance.SoftCurrency, gems = ParametersManager.Instance.HardCurrency, xp = XpLevelManager.Instance.Xp;
				int[] boosts = Enumerable.Range(0, 5).Select(i => PowerupsManager.Instance.GetPowerUp((PowerUpType)i).quantity).ToArray();

				Assert.True(MatchPlay.PlayToTheEnd(host), "no final whistle: " + MatchPlay.Exceptions());
				int goals = GameManager.Instance.CurrentPlayerScore, conceded = GameManager.Instance.CurrentOpponentScore;
				Assert.True(goals > conceded, goals + ":" + conceded);
				Assert.Equal(EnumObjectives.WinTheMatch, level.Objectives.Single().ObjectiveType);
				Assert.True(GameGlobals.MapObjectiveReached(level.Objectives[0], null));   // the whistle: checked 2 s later
				Assert.True(host.RunUntil(() => Application.loadedLevelName == "MapScene" && ResultsPopupController.Instance.IsVisible, 20f), "no results");
				Assert.True(level.Objectives[0].isPassed);
				Assert.Equal(2, ParametersManager.Instance.CurrentlyUnlockedMapIndex);   // the next stadium
				Assert.True(SharedManager.Instance.IsNewStadiumUnlocked);

				// The results on the map: participation and victory coins, one reward pool drawn plus the forced rewards
				// of a stadium won for the first time.
				Assert.Equal(goals, SharedManager.Instance.LastMatchPlayerScore);
				var forced = rewards.ForcedPool.Data;
				Assert.Contains(rewards.Pools.Where(p => p != null && p.Data != null), pool =>
					ParametersManager.Instance.SoftCurrency - coins == rewards.CoinsParticipate + rewards.CoinsVictory + Sum(pool, EnumRewards.Coins) + Sum(rewards.ForcedPool, EnumRewards.Coins)
					&& ParametersManager.Instance.HardCurrency - gems == Sum(pool, EnumRewards.Diamonds) + Sum(rewards.ForcedPool, EnumRewards.Diamonds)
					&& Enumerable.Range(0, 5).All(i => PowerupsManager.Instance.GetPowerUp((PowerUpType)i).quantity - boosts[i] == Sum(pool, EnumRewards.Boost1 + i) + Sum(rewards.ForcedPool, EnumRewards.Boost1 + i)));
				Assert.Equal(poolSizes, rewards.Pools.Select(p => p == null || p.Data == null ? 0 : p.Data.Count).ToArray());   // the level's pools stay as they are

				// XP when the popup closes: participation, goals, clean sheet and victory; the match's best score saved.
				int experience = rewards.XpParticipate + rewards.XpScoredGoal * goals + (conceded == 0 ? rewards.XpCleanSheet : 0) + rewards.XpVictory;
				Assert.Equal(experience + SharedManager.Instance.DuelsWonByMe + SharedManager.Instance.LongestOrbChain, ParametersManager.Instance.GetMatchScores(2));
				Assert.True(host.RunCommand("click ResultsPopupController/ContinueButton"));
				host.RunSeconds(1f);
				Assert.Equal(xp + experience, XpLevelManager.Instance.Xp);

				MapStadiumController next = MapMenuManager.Instance.MapStadiums[2];
				Assert.Equal(3, next.ID);
				Assert.True(next.IsLocked);
				// The level-up (20 XP for level 2) and the academy offer (once per launch) are closed as a player does; then
				// the ball travels to the next stadium, which opens.
				bool levelUp = false, offer = false;
				Assert.True(host.RunUntil(() =>
				{
					if (PopupsManager.Instance.IsLevelUpPopupActive && !levelUp)
					{
						levelUp = host.RunCommand("click levelUpPopupController/CollectButton");
					}
					if (PopupsManager.Instance.IsBuyYAPopupActive && !offer)
					{
						offer = host.RunCommand("click BuyYACloseButton");
					}
					return !next.IsLocked;
				}, 30f), "no unlock animation: " + MatchPlay.Exceptions());
				Assert.True(levelUp && offer);
				Assert.False(SharedManager.Instance.IsNewStadiumUnlocked);
				Assert.Equal(2, ParametersManager.Instance.LastUnlockedStadiumIndex);
				Assert.DoesNotContain(StandInEngine.LoggedExceptions, e => !(e is Belvinia.ServerUnreachableException));
			}
			Directory.Delete(save, true);
		}

		[Fact]
		public void OnlyAWinPaysTheVictoryAndAPoolOnlyANewStadiumItsForcedRewardsAndTheSquadsSkillsABonus()
		{
			string save = TestGame.NewSaveFolder();
			using (GameHost host = TestGame.BootOnMap(save, unlockedMap: 3))
			{
				MapDataEntity level = MapsData.GetLevel(2);   // won before
				MapRewardEntity rewards = level.Rewards;

				// A lost match (1:2, objective failed), as the match leaves it for the map: participation coins only; XP for
				// taking part and the goal.
				int coins = ParametersManager.Instance.SoftCurrency, gems = ParametersManager.Instance.HardCurrency, xp = XpLevelManager.Instance.Xp;
				Results(host, level, 1, 2, false);
				Assert.Equal(coins + rewards.CoinsParticipate, ParametersManager.Instance.SoftCurrency);
				Assert.Equal(gems, ParametersManager.Instance.HardCurrency);
				Assert.True(host.RunCommand("click ResultsPopupController/ContinueButton"));
				host.RunSeconds(1f);
				Assert.Equal(xp + rewards.XpParticipate + rewards.XpScoredGoal, XpLevelManager.Instance.Xp);

				// A won match (2:0) at a stadium won before: victory and one pool, no forced rewards.
				coins = ParametersManager.Instance.SoftCurrency;
				gems = ParametersManager.Instance.HardCurrency;
				Results(host, level, 2, 0, true);
				Assert.Contains(rewards.Pools.Where(p => p != null && p.Data != null), pool =>
					ParametersManager.Instance.SoftCurrency - coins == rewards.CoinsParticipate + rewards.CoinsVictory + Sum(pool, EnumRewards.Coins)
					&& ParametersManager.Instance.HardCurrency - gems == Sum(pool, EnumRewards.Diamonds));
				Assert.True(host.RunCommand("click ResultsPopupController/ContinueButton"));
				host.RunSeconds(1f);

				// The squad's skills: two players with Bling Ting give 10% more coins each, one with Manager's Move 10%
				// more XP for the goals, rounded up.
				PlayerEntity[] squad = FormationManager.Instance.GetSelectedFormation.Players.Values.SelectMany(l => l).ToArray();
				squad[0].Skill = squad[1].Skill = PlayerSkillType.BlingTing;
				squad[2].Skill = PlayerSkillType.ManagersMove;
				coins = ParametersManager.Instance.SoftCurrency;
				xp = XpLevelManager.Instance.Xp;
				Results(host, level, 1, 2, false);
				Assert.Equal(coins + Mathf.CeilToInt(rewards.CoinsParticipate * 1.2f), ParametersManager.Instance.SoftCurrency);
				Assert.True(host.RunCommand("click ResultsPopupController/ContinueButton"));
				host.RunSeconds(1f);
				Assert.Equal(xp + rewards.XpParticipate + Mathf.CeilToInt(rewards.XpScoredGoal * 1.1f), XpLevelManager.Instance.Xp);
				Assert.DoesNotContain(StandInEngine.LoggedExceptions, e => !(e is Belvinia.ServerUnreachableException));
			}
			Directory.Delete(save, true);
		}

		/// <summary>The map after a match at this level, with its score and objectives.</summary>
		static void Results(GameHost host, MapDataEntity level, int goals, int conceded, bool passed)
		{
			SharedManager.Instance.CurrentMapData = level;
			SharedManager.Instance.LastMatchPlayerScore = goals;
			SharedManager.Instance.LastMatchOpponentScore = conceded;
			SharedManager.Instance.LastMatchSurrendered = false;
			level.Objectives.ForEach(o => o.isPassed = passed);
			MapMenuManager.LoadResultScreen = true;
			Application.LoadLevel("MapScene");
			Assert.True(host.RunUntil(() => Application.loadedLevelName == "MapScene" && ResultsPopupController.Instance != null && ResultsPopupController.Instance.IsVisible, 20f), "no results: " + MatchPlay.Exceptions());
		}

		static int Sum(MapRewardPoolEntity pool, EnumRewards type)
		{
			return pool.Data.Where(d => d.Type == type).Sum(d => int.Parse(d.Param));
		}
	}
}
