/*
 * Walks through the squad building on a booted map with the player's touches. A defender is
 * swapped for the first player of the list, and the second player of a two-player lane is removed.
 * Auto-pick then restores the best team and saves it as the first line-up. A second line-up is
 * bought with gems and becomes the selected one, and the squad capacity is expanded. A restart on
 * the same save checks that the line-ups, the selection and the capacity were all kept.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Menus
{
	/// <summary>The squad building: the line-up, its formations and the club's size.</summary>
	public class SquadTests
	{
		/// <summary>
		/// Players of one lane in the selected line-up; index 0 is the first place and 1 the
		/// second.
		/// </summary>
		static List<PlayerEntity> Lane(PitchPosition position) => FormationManager.Instance.GetSelectedFormation.Players[position];

		/// <summary>
		/// Clicks a component's tk2d item directly rather than by name, fails if it takes no touch,
		/// then runs the game for one second.
		/// </summary>
		static void Touch(GameHost host, Component c)
		{
			Assert.True(c.GetComponent<tk2dUIItem>().SimulateClick(), c.name + " takes no touch");
			host.RunSeconds(1f);
		}

		[Fact]
		public void PlayersAreSwappedRemovedAndAutoPickedFormationsAndRoomBoughtAndAllKept()
		{
			string save = TestGame.NewSaveFolder();
			GameHost host = TestGame.BootOnMap(save);
			try
			{
				ParametersManager.Instance.AddHardCurrency(100, CurrencyOperationType.earned);
				MenuInput.Click(host, "SquadBuilding/BuildingButton");
				host.RunSeconds(1f);
				SquadController squad = MapMenuManager.Instance.Squad;
				Assert.True(squad.Popup.gameObject.activeSelf);

				// Swap: the defender's details, the list of the others, one picked and accepted.
				Touch(host, squad.FieldController.PitchLanes[(int)PitchPosition.Defending].GetComponentInChildren<SquadMiniPortraitController>());
				MenuInput.Click(host, "SquadController/PlayerDetails/SwapButton");
				host.RunSeconds(1f);
				// The first row of the swap list is the player who takes the defender's place once
				// accepted.
				SwapPlayerDetailsUIController row = squad.SwapPlayersController.SquadList[0];
				Touch(host, row);
				Touch(host, row.ButtonAccept.transform);
				Assert.Equal(row.entity.ID, Lane(PitchPosition.Defending)[0].ID);

				// Remove: the second player of a lane of two, through the list's first row.
				SquadMiniPortraitsLaneController pair = squad.FieldController.PitchLanes.First(l => l.ContainerSecondary.GetComponentInChildren<SquadMiniPortraitController>() != null);
				// Lanes are laid out in PitchPosition order, so a lane's index is its position.
				PitchPosition paired = (PitchPosition)System.Array.IndexOf(squad.FieldController.PitchLanes, pair);
				Touch(host, pair.ContainerSecondary.GetComponentInChildren<SquadMiniPortraitController>());
				MenuInput.Click(host, "SquadController/PlayerDetails/SwapButton");
				host.RunSeconds(1f);
				Touch(host, squad.SwapPlayersController.Content.GetComponentInChildren<RemovePlayerUIController>());
				Assert.Single(Lane(paired));

				// Auto-pick: the best team is put back and saved.
				MenuInput.Click(host, "AutoPickButton");
				// AutoPickBestTeam returns the line-up in its saved form, so matching the stored
				// string shows that the auto-pick was written to line-up 0.
				Assert.Equal(FormationManager.Instance.AutoPickBestTeam(), SaveLoadManager.Instance.GetString("PlayerFormation0", ""));
				Assert.Equal(2, Lane(paired).Count);

				// A second formation, bought with gems from its locked tab (the tab passes its index).
				int gems = ParametersManager.Instance.HardCurrency;
				Assert.True(host.RunCommand("send SquadController TeamConfigClick 1"));
				MenuInput.Click(host, "BuyTeamConfigButton");
				// The price comes from the slot price table at the tab's index, 1 here.
				Assert.Equal(gems - ParametersManager.Instance.TeamConfigSlotPrice[1], ParametersManager.Instance.HardCurrency);
				Assert.Equal(2, FormationManager.Instance.NumberOfFormations);
				Assert.Equal(1, FormationManager.Instance.SelectedFormation);

				// Room for more players.
				int capacity = ParametersManager.Instance.SquadCapacity;
				MenuInput.Click(host, "SquadCapacityButton");
				host.RunSeconds(1f);
				MenuInput.Click(host, "BuyExpansionButton");
				host.RunSeconds(1f);
				Assert.Equal(capacity + ParametersManager.Instance.SlotsPerExpansion, ParametersManager.Instance.SquadCapacity);
				MenuInput.Click(host, "SquadController/Popup/CloseButton");
				host.RunSeconds(1f);
				// Line-up 0 as saved before the restart, to check that selecting line-up 1 left it
				// unchanged.
				string first = SaveLoadManager.Instance.GetString("PlayerFormation0", "");
				host.Dispose();
				host = Map.MapPlayer.Restart(save);
				Assert.Equal(2, FormationManager.Instance.NumberOfFormations);
				Assert.Equal(1, FormationManager.Instance.SelectedFormation);
				Assert.Equal(first, SaveLoadManager.Instance.GetString("PlayerFormation0", ""));
				Assert.Equal(capacity + ParametersManager.Instance.SlotsPerExpansion, ParametersManager.Instance.SquadCapacity);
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
