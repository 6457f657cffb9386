/*
 * Uses the in-match power-ups through MatchPlay.ToKickOff at stadium 2 and MatchPlay.UsePowerup.
 * UsePowerup taps a button, waits for the board to free again, and checks that the charge count
 * and its saved value each drop by one. The first test adds one charge of every type in the setUp,
 * which runs on the map before the stadium tap. It then uses them in turn, so each check reads the
 * board or the state the previous power-up left. The second test starts with no shuffle charge and
 * goes from the lock popup to the shop once the XP reaches the unlock level. The third uses seed
 * 5, so the opponent holds the ball when the whistle is used.
 */
using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.MatchRules
{
	/// <summary>The five power-ups in a match, their lock and the shop with none left.</summary>
	public class PowerupTests
	{
		[Fact]
		public void EachPowerupUsedInAMatchTakesEffectAndCountsDown()
		{
			string save = TestGame.NewSaveFolder();
			using (GameHost host = MatchPlay.ToKickOff(save, 2, () =>
			{
				// The Count member is skipped, so only the real power-up types get a charge.
				foreach (PowerUpType type in Enum.GetValues(typeof(PowerUpType)).Cast<PowerUpType>().Where(t => t != PowerUpType.Count))
				{
					PowerupsManager.Instance.GetPowerUp(type).Add(1);   // charges won earlier; level 1 has them all locked
				}
			}))
			{
				OrbsManager orbs = OrbsManager.Instance;
				GameManager game = GameManager.Instance;

				// Board colours as digits row by row; the shuffle must change at least one of
				// them.
				string board = MatchPlay.Board();
				MatchPlay.UsePowerup(host, PowerUpType.Shuffle);
				Assert.NotEqual(board, MatchPlay.Board());

				// The colour is chosen before the magic skill, which must leave no orb of it on
				// the board.
				OrbColor low = orbs.LargestGroupOfLowScoringOrbs();
				Assert.True(orbs.NumberOfOrbs(low) > 0);
				MatchPlay.UsePowerup(host, PowerUpType.MagicSkill);
				Assert.Equal(0, orbs.NumberOfOrbs(low));

				float time = game.MatchTimer.timeLeft;
				MatchPlay.UsePowerup(host, PowerUpType.ExtraTime);
				// For example, 20 seconds left and ExtraTimeMoves of 3 give 23.
				Assert.Equal(time + PowerupsManager.Instance.ExtraTimeMoves, game.MatchTimer.timeLeft);

				MatchPlay.UsePowerup(host, PowerUpType.Whistle);
				Assert.True(game.PitchAnimationController.IsFreeKickAvailable);

				// The red card injures the second defender, or the only one, who then leaves: the duel is won.
				var defenders = game.PlayersController.CurrentOpponents.ToList();
				int position = game.CurrentPitchPosition;
				// The seen check watches the chosen defender while the effect runs, before the
				// board frees.
				MatchPlay.UsePowerup(host, PowerUpType.RedCard, () => defenders[defenders.Count > 1 ? 1 : 0].IsInjured);
				// Worked through: from position 3 with one defender the duel is won and the
				// position becomes 4; with two defenders it stays at 3.
				Assert.Equal(defenders.Count > 1 ? position : position + 1, game.CurrentPitchPosition);

				Assert.DoesNotContain(StandInEngine.LoggedExceptions, e => !(e is Belvinia.ServerUnreachableException));
			}
			Directory.Delete(save, true);
		}
	
		[Fact]
		public void WithNoChargeAPowerupIsLockedBelowItsLevelAndOpensTheShopFromIt()
		{
			string save = TestGame.NewSaveFolder();
			using (GameHost host = MatchPlay.ToKickOff(save, 2))
			{
				PowerUp shuffle = PowerupsManager.Instance.GetPowerUp(PowerUpType.Shuffle);
				Assert.Equal(0, shuffle.quantity);
				// No charge and an unlock level above the player's: the lock case.
				Assert.True(shuffle.unlockLevel > XpLevelManager.Instance.Level);
				Assert.True(PowerupHUDController.Instance.powerUpButtons[(int)PowerUpType.Shuffle].isLocked);

				Assert.True(host.RunCommand("click PowerupHUDController/powerUpButtons0"));
				Assert.True(PopupsManager.Instance.PowerUpLockedPopup.gameObject.activeSelf);
				Assert.False(ShopManager.Instance.ShopPopup.gameObject.activeSelf);
				Assert.True(OrbsManager.Instance.IsControlsAvailable);   // nothing used
				host.RunSeconds(1f);

				// At its level (XP from the QA panel's level hack) the same tap opens the power-ups shop.
				XpLevelManager.Instance.HackSetXp = XpLevelManager.Instance.GetXpRequiredForLevel(shuffle.unlockLevel);
				// The buttons are refreshed so their lock reflects the new level before it is
				// checked.
				PowerupsManager.Instance.RefreshPowerupButtons();
				Assert.False(PowerupHUDController.Instance.powerUpButtons[(int)PowerUpType.Shuffle].isLocked);
				Assert.True(host.RunCommand("click PowerupHUDController/powerUpButtons0"));
				host.RunSeconds(1f);
				Assert.True(ShopManager.Instance.ShopPopup.gameObject.activeSelf);
				// Opening the shop spends no charge.
				Assert.Equal(0, shuffle.quantity);
			}
			Directory.Delete(save, true);
		}
	
		[Fact]
		public void AFreeKickAgainstTheBallHolderWinsTheDuelAndTheBall()
		{
			string save = TestGame.NewSaveFolder();
			// The whistle charge is added on the map, and seed 5 gives the opponent the toss.
			using (GameHost host = MatchPlay.ToKickOff(save, 2, () => PowerupsManager.Instance.GetPowerUp(PowerUpType.Whistle).Add(1), seed: 5))
			{
				GameManager game = GameManager.Instance;
				Assert.False(game.IsPlayerInPossessionOfBall);   // the opponent won the toss
				int position = game.CurrentPitchPosition;
				MatchPlay.UsePowerup(host, PowerUpType.Whistle);
				Assert.Equal(DuelResult.Win, game.CurrentDuelResult);
				Assert.True(game.IsPlayerInPossessionOfBall);
				Assert.True(game.PitchAnimationController.IsFreeKickAvailable);   // and his next move is a free kick
				// The free kick wins the ball without moving the position.
				Assert.Equal(position, game.CurrentPitchPosition);
				Assert.DoesNotContain(StandInEngine.LoggedExceptions, e => !(e is Belvinia.ServerUnreachableException));
			}
			Directory.Delete(save, true);
		}
	}
}
