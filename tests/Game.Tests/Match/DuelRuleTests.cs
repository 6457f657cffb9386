using System.IO;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Match
{
	/// <summary>The rules the duel rests on: the power gap (GameManager.HandleDuelResult), the ends of the pitch and the
	/// opponent's goal (IngameAnimationController.PreHandleDuelResult, GameManager.CheckIfGoal and DoGoal).</summary>
	public class DuelRuleTests
	{
		[Fact]
		public void TheGapDecidesADrawIsSpareAWeakerOrStrongerHitOnlyLowersStaminaAndNoPowerHitsAtAQuarter()
		{
			string save = TestGame.NewSaveFolder();
			StandInEngine.LogToConsole = false;
			using (GameHost host = TestGame.BootOnMap(save, unlockedMap: 2))
			{
				UnityEngine.Random.seed = 7;
				MatchPlay.KickOff(host);
				GameManager game = GameManager.Instance;
				PlayersController players = game.PlayersController;
				int opponent = players.OpponentPowerValue + players.OpponentSecondaryPowerValue;
				DuelResult result = DuelResult.Win;
				int gap = -1;
				bool lost = false;
				System.Action<DuelResult, int, bool> duel = (r, g, l) => { result = r; gap = g; lost = l; };

				// A draw: no gap, no side hit.
				game.CurrentPower = opponent;
				game.HandleDuelResult(duel);
				Assert.Equal((DuelResult.Spare, 0, false), (result, gap, lost));

				// Weaker by less than the player's stamina: the gap is taken off, the duel goes on; by as much as it, the
				// player's side runs out and loses.
				int k = opponent / 2;
				Assert.True(k > 0);
				players.PlayerCurrentStamina = k + 1;
				game.CurrentPower = opponent - k;
				game.HandleDuelResult(duel);
				Assert.Equal((DuelResult.DecreaseLife, k, true), (result, gap, lost));
				players.PlayerCurrentStamina = k;
				game.HandleDuelResult(duel);
				Assert.Equal((DuelResult.Lose, k, true), (result, gap, lost));

				// Stronger: the opponent's stamina decides between a hit and a won duel.
				players.OpponentCurrentStamina = k + 1;
				game.CurrentPower = opponent + k;
				game.HandleDuelResult(duel);
				Assert.Equal((DuelResult.DecreaseLife, k, false), (result, gap, lost));
				players.OpponentCurrentStamina = k;
				game.HandleDuelResult(duel);
				Assert.Equal((DuelResult.Win, k, false), (result, gap, lost));

				// No power: a quarter of the weaker of the player's two values (the first if there is no second).
				game.CurrentPower = 0;
				int second = players.PlayerSecondaryPowerValue;
				int quarter = (second == 0 ? players.PlayerPowerValue : Mathf.Min(second, players.PlayerPowerValue)) / 4;
				game.HandleDuelResult(duel);
				Assert.Equal(System.Math.Abs(quarter - opponent), gap);
			}
			StandInEngine.LogToConsole = true;
			Directory.Delete(save, true);
		}

		[Fact]
		public void FromAnEndTheBallJumpsThreePastAnEndIsAGoalAndTheOpponentsGoalRestartsWithThePlayersKickOff()
		{
			string save = TestGame.NewSaveFolder();
			StandInEngine.LogToConsole = false;
			using (GameHost host = TestGame.BootOnMap(save, unlockedMap: 2))
			{
				UnityEngine.Random.seed = 7;
				MatchPlay.KickOff(host);
				GameManager game = GameManager.Instance;
				IngameAnimationController duel = game.PitchAnimationController;

				// A duel won at the player's own goalkeeper, or lost at the opponent's, sends the ball three positions.
				game.CurrentPitchPosition = 0;
				Assert.Equal(3, duel.PreHandleDuelResult(true));
				Assert.Equal(1, duel.PreHandleDuelResult(false));
				game.CurrentPitchPosition = 5;
				Assert.Equal(3, duel.PreHandleDuelResult(false));
				Assert.Equal(1, duel.PreHandleDuelResult(true));
				// Past either end is a goal; the ends themselves are the goalkeepers.
				Assert.True(game.CheckIfGoal(-1) && game.CheckIfGoal(6));
				Assert.False(game.CheckIfGoal(0) || game.CheckIfGoal(5));
				Assert.True(game.CheckIfOurGoalkeeper(0) && !game.CheckIfOurGoalkeeper(5));

				// The opponent scores on the player's own goal: its point, then the player kicks off from the centre.
				game.CurrentPitchPosition = 0;
				OrbsManager.Instance.TurnOffAvailability();
				game.DoGoal(null, true);
				Assert.True(MatchPlay.Turned(host), MatchPlay.Errors());
				Assert.Equal((0, 1), (game.CurrentPlayerScore, game.CurrentOpponentScore));
				Assert.Equal(1, game.GlobalOpponentScore);
				Assert.Equal(3, game.CurrentPitchPosition);
				Assert.True(game.IsPlayerInPossessionOfBall);
				Assert.Equal("", MatchPlay.Errors());
			}
			StandInEngine.LogToConsole = true;
			Directory.Delete(save, true);
		}
	}
}
