using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Menus
{
	/// <summary>The training ground: a player evolved by fusing others into it.</summary>
	public class TrainingGroundTests
	{
		static TrainingPlayerDetailsUIController Card(PlayerEntity player, TrainingPlayerDetailsUIController.State state)
		{
			return Object.FindObjectsOfType<TrainingPlayerDetailsUIController>().Single(c => c.entity.ID == player.ID && c.ItemState == state);
		}

		static void Touch(GameHost host, Component item)
		{
			Assert.True(item.GetComponent<tk2dUIItem>().SimulateClick(), item.name + " takes no touch");
			host.RunSeconds(0.5f);
		}

		[Fact]
		public void FusedCardsGiveTheirXpEvolveThePlayerForItsCoinsAndLeaveTheSquad()
		{
			string save = TestGame.NewSaveFolder();
			GameHost host = TestGame.BootOnMap(save);
			try
			{
				// A one-star player who may grow two stars, two two-star cards on the bench, coins to pay with.
				PlayerEntity player = GameGlobals.CreateRandomEntityBasingOnStarsAndEvolution(0, 2);
				PlayerEntity[] fused = { GameGlobals.CreateRandomEntityBasingOnStarsAndEvolution(1, 0), GameGlobals.CreateRandomEntityBasingOnStarsAndEvolution(1, 0) };
				foreach (PlayerEntity p in fused.Prepend(player))
				{
					GameGlobals.AddNewPlayerToInventory(p);
				}
				ParametersManager.Instance.AddSoftCurrency(2000, CurrencyOperationType.earned);
				int xp = fused.Sum(p => EvolveManager.XPGrantedFromFusedPlayer(player, p));
				int coins = ParametersManager.Instance.SoftCurrency;
				int squad = FormationManager.Instance.GlobalInventory.Count;
				int[] oldIds = fused.Prepend(player).Select(p => p.ID).ToArray();

				MenuInput.Click(host, "TrainingGroundsBuilding/BuildingButton");
				host.RunSeconds(1f);
				Touch(host, Card(player, TrainingPlayerDetailsUIController.State.OnList).ButtonTrain);
				foreach (PlayerEntity p in fused)
				{
					Touch(host, Card(p, TrainingPlayerDetailsUIController.State.SelectToFuse));
				}
				// The price shown on the card (TrainingRulesTests check it) is what is paid.
				TrainingPlayerDetailsUIController picked = Card(player, TrainingPlayerDetailsUIController.State.SelectedToEvolve);
				int price = int.Parse(picked.trainPriceLabel.text);
				Touch(host, picked.ButtonTrainWithCost);
				host.RunSeconds(5f);

				// One star up (30 XP), the rest of the XP into the next, paid; the evolved card has a new id; the fused cards are gone.
				PlayerEntity evolved = FormationManager.Instance.GlobalInventory.Values.Single(p => p.DataID == player.DataID && p.ID > oldIds.Max());
				Assert.Equal(2, evolved.CurrentStars);
				Assert.Equal(xp - 30, evolved.EvolutionProgress);
				Assert.Equal(coins - price, ParametersManager.Instance.SoftCurrency);
				Assert.Equal(squad - 2, FormationManager.Instance.GlobalInventory.Count);
				Assert.Empty(FormationManager.Instance.GlobalInventory.Keys.Intersect(oldIds));
				Assert.DoesNotContain(StandInEngine.LoggedExceptions, e => !(e is Belvinia.ServerUnreachableException));
			}
			finally
			{
				host.Dispose();
				Directory.Delete(save, true);
			}
		}
	}
}
