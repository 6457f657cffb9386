/*
 * Drives the achievement hooks of AchievementsManager with the same arguments the game's callers
 * pass, then reads each achievement's state back through A. Every test gets a fresh instance of
 * the class, so the AchievementsWorld constructor starts it over a new save folder with all
 * progress at zero. The tests cover goals, matches, tournaments, levels, squads, evolutions and
 * scouting passes. They also check the unlock toast queue, gem claims, persistence across Restart,
 * and what a signed-in user reports to Unity's Social API.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests.Achievements
{
	/// <summary>
	/// The game's events reach the achievements through the hooks its classes call
	/// (AchievementsManager.Instance.Handle*), with the arguments those callers pass.
	/// </summary>
	public class AchievementsTests : AchievementsWorld
	{
		[Fact]
		public void GoalsOfThePlayerMoveGoalAchievementsOnAndTheThirdUnlocksHatTrick()
		{
			// Match start opens a new match for the per-match counters, such as the one HatTrick
			// uses.
			Manager.HandleAchievementsOnMatchStart();
			// A goal passed as false does not count for the player, so HatTrick stays at 0.
			Manager.HandleAchievementsAfterGoal(false);
			Assert.Equal(0, A(AchievementType.HatTrick).Progress);

			Manager.HandleAchievementsAfterGoal(true);
			Manager.HandleAchievementsAfterGoal(true);
			Assert.False(A(AchievementType.HatTrick).Completed);
			// The third goal of the player completes HatTrick; False9 and OutOfThisWorld also
			// reach 3, but they need more goals than that to complete.
			Manager.HandleAchievementsAfterGoal(true);

			Assert.True(A(AchievementType.HatTrick).Completed);
			Assert.Equal(3, A(AchievementType.False9).Progress);
			Assert.Equal(3, A(AchievementType.OutOfThisWorld).Progress);
			Assert.False(A(AchievementType.False9).Completed);
		}

		[Fact]
		public void HatTrickCountsTheGoalsOfOneMatchWhileGoalTotalsCarryOn()
		{
			Manager.HandleAchievementsOnMatchStart();
			Manager.HandleAchievementsAfterGoal(true);
			Manager.HandleAchievementsAfterGoal(true);
			// This ends the first match, and its two goals stay in the totals.
			Manager.HandleAchievementsAfterMatch(true, 0, 1, false, false, 0);
			// The tutorial's result screen skips the achievements of its match.
			Manager.HandleAchievementsOnMatchStart();
			Manager.HandleAchievementsAfterGoal(true);
			Manager.HandleAchievementsAfterGoal(true);

			Manager.HandleAchievementsOnMatchStart();
			Manager.HandleAchievementsAfterGoal(true);

			// HatTrick counts only the current match, which has 1 goal, while False9 keeps the
			// total across matches: 2 + 2 + 1 = 5.
			Assert.Equal(1, A(AchievementType.HatTrick).Progress);
			Assert.Equal(5, A(AchievementType.False9).Progress);
		}

		[Fact]
		public void AWonMatchUnlocksTheWinAchievementsAndReachesTheMap()
		{
			// Passing BronzeBalls' own step count as the map value completes it exactly.
			// SilverBalls then reads the same value as its progress, because the map achievements
			// take the value reached rather than adding to it.
			int map = A(AchievementType.BronzeBalls).Steps;
			Manager.HandleAchievementsOnMatchStart();
			Manager.HandleAchievementsAfterMatch(true, 0, map, false, false, 0);

			Assert.True(A(AchievementType.GreatStart).Completed);
			Assert.True(A(AchievementType.YouShallNotPass).Completed);
			Assert.True(A(AchievementType.BronzeBalls).Completed);
			Assert.Equal(map, A(AchievementType.SilverBalls).Progress);
			Assert.False(A(AchievementType.SilverBalls).Completed);
			// OnARoll and SilverJubilee both count wins, so they read 1 after one won match.
			Assert.Equal(1, A(AchievementType.OnARoll).Progress);
			Assert.Equal(1, A(AchievementType.SilverJubilee).Progress);
		}

		[Fact]
		public void AWonTournamentMatchQualifiesAndOnlyTheWonFinalTakesItAll()
		{
			// The stage passed is the number of players left in the cup before the match.
			Manager.HandleAchievementsAfterMatch(true, 0, 1, false, true, 8);
			Assert.True(A(AchievementType.Qualified).Completed);
			Assert.False(A(AchievementType.TheWinnerTakesItAll).Completed);
			Assert.Equal(0, A(AchievementType.RegionalChamp).Progress);

			// A stage of 2 is the final, since only two players were left; winning it completes
			// TheWinnerTakesItAll and counts one RegionalChamp.
			Manager.HandleAchievementsAfterMatch(true, 0, 1, false, true, 2);

			Assert.True(A(AchievementType.TheWinnerTakesItAll).Completed);
			Assert.Equal(1, A(AchievementType.RegionalChamp).Progress);
			// Tournament matches leave the map achievements alone: BronzeBalls stays at 0 even
			// though both calls passed a map value of 1.
			Assert.Equal(0, A(AchievementType.BronzeBalls).Progress);
		}

		[Fact]
		public void ALostMatchEndsTheWinningRunAndTheNextWinBouncesBack()
		{
			Manager.HandleAchievementsAfterMatch(true, 1, 1, false, false, 0);
			Manager.HandleAchievementsAfterMatch(true, 1, 1, false, false, 0);
			// The loss resets OnARoll's run of two wins to 0 and sets up BounceBack, which the
			// next win completes.
			Manager.HandleAchievementsAfterMatch(false, 2, 1, false, false, 0);
			Assert.Equal(0, A(AchievementType.OnARoll).Progress);
			Assert.False(A(AchievementType.BounceBack).Completed);

			Manager.HandleAchievementsAfterMatch(true, 1, 1, false, false, 0);

			Assert.True(A(AchievementType.BounceBack).Completed);
			Assert.True(A(AchievementType.GreatStart).Completed);
		}

		[Fact]
		public void AReachedLevelCompletesTheLevelAchievementsUpToIt()
		{
			// Reaching FirstSteps' step count completes it, while ClimbingTheLadder only records
			// that level as its progress.
			int level = A(AchievementType.FirstSteps).Steps;
			Manager.HandleAchievementsAfterLevelUp(level);

			Assert.True(A(AchievementType.FirstSteps).Completed);
			Assert.Equal(level, A(AchievementType.ClimbingTheLadder).Progress);
			Assert.False(A(AchievementType.ClimbingTheLadder).Completed);
		}

		/// <summary>
		/// Builds a bare player with just the three fields the squad achievements read here.
		/// </summary>
		private static PlayerEntity Player(int stars, EnumNationality nation, GenderType gender = GenderType.Male)
		{
			PlayerEntity p = new PlayerEntity();
			p.CurrentStars = stars;
			p.Nationality = nation;
			p.Gender = gender;
			return p;
		}

		[Fact]
		public void ASquadChangeReachesTheSquadAchievements()
		{
			Formation f = new Formation();
			f.Init();
			EnumNationality[] nations = (EnumNationality[])Enum.GetValues(typeof(EnumNationality));
			// The squad has players of 5, 3, 3 and 4 stars from two nations, and one of them is
			// female.
			f.Players[PitchPosition.Goalkeeping] = new List<PlayerEntity> { Player(5, nations[0]) };
			f.Players[PitchPosition.Defending] = new List<PlayerEntity> { Player(3, nations[1], GenderType.Female), Player(3, nations[1]) };
			f.Players[PitchPosition.Offense] = new List<PlayerEntity> { Player(4, nations[0]) };
			// The list is replaced and index 0 is selected, so the squad hook reads this
			// formation.
			Formations.PlayerFormation = new List<Formation> { f };
			Formations.SelectedFormation = 0;

			Manager.HandleAchievementsAfterSquadUpdate();

			Assert.True(A(AchievementType.EpicSquad).Completed);
			Assert.Equal(3, A(AchievementType.LegendarySquad).Progress);
			Assert.False(A(AchievementType.LegendarySquad).Completed);
			Assert.True(A(AchievementType.GoldenGloves).Completed);
			Assert.False(A(AchievementType.StrikeTeamAlpha).Completed);
			// Multicultural counts the two distinct nations, and GirlPower counts the one female
			// player.
			Assert.Equal(2, A(AchievementType.Multicultural).Progress);
			Assert.Equal(1, A(AchievementType.GirlPower).Progress);
			Assert.False(A(AchievementType.Underdogs).Completed);
		}

		[Fact]
		public void AnEvolutionUnlocksTraineeAndReachesTheNewStars()
		{
			// An evolution from 2 to 3 stars completes Trainee and Evolution. TheresNoLimit
			// records 3 stars, and ItsOver9000 counts one evolution.
			Manager.HandleAchievementsAfterPlayerEvolution(2, 3);

			Assert.True(A(AchievementType.Trainee).Completed);
			Assert.True(A(AchievementType.Evolution).Completed);
			Assert.Equal(3, A(AchievementType.TheresNoLimit).Progress);
			Assert.False(A(AchievementType.TheresNoLimit).Completed);
			Assert.Equal(1, A(AchievementType.ItsOver9000).Progress);
		}

		[Fact]
		public void EachScoutingPassUsedCountsAndAFiveStarPlayerUnlocksMyPrecious()
		{
			// A pass that yields 2 stars completes FindersKeepers, but MyPRECIOUS needs 5 stars.
			Manager.HandleAchievementsOnScoutingPassUsed(2);
			Assert.True(A(AchievementType.FindersKeepers).Completed);
			Assert.False(A(AchievementType.MyPRECIOUS).Completed);

			Manager.HandleAchievementsOnScoutingPassUsed(5);

			Assert.True(A(AchievementType.MyPRECIOUS).Completed);
			// SkillfulScout counts every pass used, so it reads 2 after two calls.
			Assert.Equal(2, A(AchievementType.SkillfulScout).Progress);
		}

		[Fact]
		public void UnlocksShowTheToastOneAfterAnotherAndOnlyOnce()
		{
			Assert.False(Toast.Container.activeSelf);
			// This one pass completes both FindersKeepers and MyPRECIOUS, so two toasts are
			// queued.
			Manager.HandleAchievementsOnScoutingPassUsed(5);
			// The toast picks up its queue during a frame, so one step is needed before it shows.
			StandInEngine.Step();

			Assert.True(Toast.Container.activeSelf);
			Assert.Equal(A(AchievementType.FindersKeepers).Title, Toast.TitleText.text);
			// After ShowTime seconds the first toast gives way to the next one in unlock order.
			StandInEngine.RunSeconds(Toast.ShowTime);
			Assert.Equal(A(AchievementType.MyPRECIOUS).Title, Toast.TitleText.text);
			StandInEngine.RunSeconds(Toast.ShowTime);
			Assert.False(Toast.Container.activeSelf);

			// Both achievements are already complete, so this pass queues no new toast.
			Manager.HandleAchievementsOnScoutingPassUsed(5);
			StandInEngine.Step();
			Assert.False(Toast.Container.activeSelf);
		}

		[Fact]
		public void AClaimPaysTheGemRewardOnceAndOnlyWhenCompleted()
		{
			Manager.SetReward(AchievementType.GreatStart, 30);
			// A reward of -1 must leave the earlier 30 in place, as the final gem check shows.
			Manager.SetReward(AchievementType.GreatStart, -1);
			int before = Gems;
			// A claim before completion pays nothing.
			A(AchievementType.GreatStart).ClaimReward();
			Assert.Equal(before, Gems);

			Manager.HandleAchievementsAfterMatch(true, 1, 1, false, false, 0);
			Assert.Equal(1, Manager.GetNumberOfUnclaimed());
			A(AchievementType.GreatStart).ClaimReward();
			// The second claim must pay nothing more.
			A(AchievementType.GreatStart).ClaimReward();

			Assert.Equal(before + 30, Gems);
			Assert.Equal(0, Manager.GetNumberOfUnclaimed());
		}

		[Fact]
		public void ProgressCompletionAndClaimsSurviveARestart()
		{
			Manager.HandleAchievementsAfterGoal(true);
			Manager.HandleAchievementsAfterGoal(true);
			Manager.HandleAchievementsAfterMatch(true, 0, 1, false, false, 0);
			A(AchievementType.GreatStart).ClaimReward();
			int unclaimed = Manager.GetNumberOfUnclaimed();

			// Restart copies only the save files and rebuilds every manager over the copy, so
			// these checks read what was saved to disk.
			Restart();

			Assert.NotNull(Manager);
			Assert.Equal(2, A(AchievementType.False9).Progress);
			Assert.True(A(AchievementType.GreatStart).RewardClaimed);
			Assert.True(A(AchievementType.YouShallNotPass).Completed);
			Assert.False(A(AchievementType.YouShallNotPass).RewardClaimed);
			Assert.Equal(unclaimed, Manager.GetNumberOfUnclaimed());
			// Counting resumes from the saved 2.
			Manager.HandleAchievementsAfterGoal(true);
			Assert.Equal(3, A(AchievementType.False9).Progress);
		}

		[Fact]
		public void SignedInProgressIsReportedToThePlatformStepByStep()
		{
			// Signs in Unity's local user, so progress from here on is reported through Social.
			Social.localUser.Authenticate(null);
			string hatTrick = A(AchievementType.HatTrick).AndroidId;

			Manager.HandleAchievementsAfterGoal(true);
			Manager.HandleAchievementsAfterGoal(true);
			Manager.UnlockAchievement(AchievementType.GreatStart);

			// Each goal is reported as an increment of 1 on HatTrick, not as a running total.
			Assert.Equal(new double[] { 1, 1 }, StandInEngine.SocialReports.Where(r => r.Kind == "increment" && r.Id == hatTrick).Select(r => r.Value));
			// A direct unlock is reported as progress of 100 on the achievement's AndroidId.
			Assert.Contains(("progress", A(AchievementType.GreatStart).AndroidId, 100d), StandInEngine.SocialReports);
		}
	}
}
