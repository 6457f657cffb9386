using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.MatchRules
{
	/// <summary>Job 6: a player's special skill triggered by a long chain of his major colour.</summary>
	public class SkillTests
	{
		[Fact]
		public void ALongChainInTheFrontPlayersMajorColourTriggersHisSkill()
		{
			string save = TestGame.NewSaveFolder();
			using (GameHost host = MatchPlay.ToKickOff(save, 2, () =>
			{
				// Every player of the squad has learned Energetic (stamina orbs count double); a magic skill to draw a long chain.
				foreach (PlayerEntity player in FormationManager.Instance.GetSelectedFormation.Players.Values.SelectMany(l => l))
				{
					player.Skill = PlayerSkillType.Energetic;
				}
				PowerupsManager.Instance.GetPowerUp(PowerUpType.MagicSkill).Add(1);
			}))
			{
				PlayerController front = GameManager.Instance.PlayersController.CurrentPlayers[0];
				PlayerSkill skill = PlayerSkillManager.Instance.GetPlayerSkill(front.Skill);
				int required = skill.RequiredMatchCalculated(front.Entity);
				MatchPlay.UsePowerup(host, PowerUpType.MagicSkill);   // the low-scoring orbs turn to his colour
				var chain = MatchPlay.FindChain(front.Entity.MajorStat.Orb, required);
				Assert.NotNull(chain);

				MatchPlay.Drag(host, chain);
				Assert.True(host.RunUntil(() => GameManager.Instance.PlayerSpecialSkillUsedCounter == 1, 10f), "no skill: " + MatchPlay.Exceptions());
				Assert.True(host.RunUntil(() => OrbsManager.Instance.Board.Cast<Orb>().Any(o => o != null && o.Color == OrbColor.White && o.StaminaMultiplier == 2), 10f), "no double bottles");
				Assert.True(host.RunUntil(() => OrbsManager.Instance.IsControlsAvailable, 30f), "no next move: " + MatchPlay.Exceptions());
				Assert.DoesNotContain(StandInEngine.LoggedExceptions, e => !(e is Belvinia.ServerUnreachableException));
			}
			Directory.Delete(save, true);
		}
	}
}
