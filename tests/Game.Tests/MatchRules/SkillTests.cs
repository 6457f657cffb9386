using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.MatchRules
{
	/// <summary>A player's special skill triggered by a long chain of his major colour.</summary>
	public class SkillTests
	{
		[Fact]
		public void ALongChainInTheFrontPlayersMajorColourTriggersHisSkill()
		{
			string save = TestGame.NewSaveFolder();
			// Every player of the squad has learned Energetic (stamina orbs count double); a magic skill to draw a long chain.
			using (GameHost host = KickOffWithSkill(save, PlayerSkillType.Energetic, 1))
			{
				LongChain(host);   // the low-scoring orbs turn to his colour
				Assert.True(host.RunUntil(() => GameManager.Instance.PlayerSpecialSkillUsedCounter == 1, 10f), "no skill: " + MatchPlay.Exceptions());
				Assert.True(host.RunUntil(() => OrbsManager.Instance.Board.Cast<Orb>().Any(o => o != null && o.Color == OrbColor.White && o.StaminaMultiplier == 2), 10f), "no double bottles");
				Assert.True(host.RunUntil(() => OrbsManager.Instance.IsControlsAvailable, 30f), "no next move: " + MatchPlay.Exceptions());
				Assert.DoesNotContain(StandInEngine.LoggedExceptions, e => !(e is Belvinia.ServerUnreachableException));
			}
			Directory.Delete(save, true);
		}

		[Fact]
		public void DefeatHaterFiresOnlyWhileTheTeamIsBehindAndThenRaisesHisStatsByItsAmount()
		{
			string save = TestGame.NewSaveFolder();
			using (GameHost host = KickOffWithSkill(save, PlayerSkillType.DefeatHater, 6))
			{
				// Level at 0:0: a long chain in his colour fires nothing.
				LongChain(host);
				Assert.True(host.RunUntil(() => OrbsManager.Instance.IsControlsAvailable, 30f), "no next move: " + MatchPlay.Exceptions());
				Assert.Equal(0, GameManager.Instance.PlayerSpecialSkillUsedCounter);

				// A goal behind: the same chain fires, and the front player's stats rise by a fifth (truncated).
				GameManager.Instance.CurrentOpponentScore = 1;
				PlayerController front = LongChain(host);
				var before = front.Stats.ToDictionary(p => p.Key, p => p.Value);
				Assert.True(host.RunUntil(() => GameManager.Instance.PlayerSpecialSkillUsedCounter == 1, 10f), "no skill: " + MatchPlay.Exceptions());
				Assert.All(before, p => Assert.Equal(p.Value + (int)(p.Value * 0.2f), front.Stats[p.Key]));
				Assert.DoesNotContain(StandInEngine.LoggedExceptions, e => !(e is Belvinia.ServerUnreachableException));
			}
			Directory.Delete(save, true);
		}

		/// <summary>The match at stadium 2 kicked off, every player of the squad with this skill and magic skills to draw
		/// long chains.</summary>
		static GameHost KickOffWithSkill(string save, PlayerSkillType skill, int magicSkills)
		{
			return MatchPlay.ToKickOff(save, 2, () =>
			{
				foreach (PlayerEntity player in FormationManager.Instance.GetSelectedFormation.Players.Values.SelectMany(l => l))
				{
					player.Skill = skill;
				}
				PowerupsManager.Instance.GetPowerUp(PowerUpType.MagicSkill).Add(magicSkills);
			});
		}

		/// <summary>Magic skills until the board holds a chain as long as the front player's skill needs in his major
		/// colour, then that chain.</summary>
		static PlayerController LongChain(GameHost host)
		{
			PlayerController front = GameManager.Instance.PlayersController.CurrentPlayers[0];
			int required = PlayerSkillManager.Instance.GetPlayerSkill(front.Skill).RequiredMatchCalculated(front.Entity);
			List<Orb> chain = null;
			for (int i = 0; i < 3 && chain == null; i++)
			{
				MatchPlay.UsePowerup(host, PowerUpType.MagicSkill);
				chain = MatchPlay.FindChain(front.Entity.MajorStat.Orb, required);
			}
			Assert.True(chain != null, MatchPlay.Board());
			MatchPlay.Drag(host, chain);
			return front;
		}
	}
}
