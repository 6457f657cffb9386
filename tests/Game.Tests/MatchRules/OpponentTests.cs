using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.MatchRules
{
	/// <summary>The opponent's turn, by its matching data and its power per level.</summary>
	public class OpponentTests
	{
		[Fact]
		public void OnItsTurnTheOpponentAttacksWithAStatScaledByItsPowerPerLevel()
		{
			string save = TestGame.NewSaveFolder();
			using (GameHost host = MatchPlay.ToKickOff(save, 2, seed: 5))   // the opponent wins the toss and attacks first
			{
				PlayersController players = GameManager.Instance.PlayersController;
				Assert.False(GameManager.Instance.IsPlayerInPossessionOfBall);
				Assert.Equal(1, GameManager.Instance.CurrentTurn);

				// Its players' stats: the level's team scaled by the level's power (0.42 for level 2).
				float scale = OpponentsData.GetAIPowerPerLevel(2);
				Assert.Equal(0.42f, scale);
				PlayerEntity attacker = players.CurrentOpponents[0].Entity;
				PlayerEntity unscaled = OpponentsData.GetOpponentsFormation(2).Players[players.OpponentType][0];
				foreach (PlayerStats stat in unscaled.Stats.Keys)
				{
					Assert.Equal((int)(unscaled.Stats[stat] * scale), attacker.Stats[stat]);
				}

				// At full stamina it never heals: its major, minor or plain damage, times the level's pattern (1 only).
				Assert.Equal(1, SharedManager.Instance.CurrentMapData.PPMovesPattern_AIRival);
				Assert.False(GameManager.Instance.IsCurrentStaminaRegeneration);
				int power = GameManager.Instance.CurrentOpponentPower;
				Assert.Contains(power, new[] { players.OpponentMajorStat.Value, players.OpponentMinorStat.Value, GameGlobals.CalculateNonSkillDamage(1, attacker) });
				Assert.True(power > 0);
				Assert.Equal(players.PlayerMaxStamina - power, players.PlayerCurrentStamina);
				Assert.DoesNotContain(StandInEngine.LoggedExceptions, e => !(e is Belvinia.ServerUnreachableException));
			}
			Directory.Delete(save, true);
		}
	}
}
