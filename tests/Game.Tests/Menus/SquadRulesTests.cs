using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Menus
{
	/// <summary>The squad's rules: the best player for an empty place; a broken save falls back to its backup, a broken
	/// line-up to the best team.</summary>
	public class SquadRulesTests
	{
		static List<PlayerEntity> Lane(PitchPosition position) => FormationManager.Instance.GetSelectedFormation.Players[position];

		static void Touch(GameHost host, Component c)
		{
			Assert.True(c.GetComponent<tk2dUIItem>().SimulateClick(), c.name + " takes no touch");
			host.RunSeconds(1f);
		}

		[Fact]
		public void AnEmptyPlaceTakesTheBestPlayerForItNotInTheLineUp()
		{
			string save = TestGame.NewSaveFolder();
			GameHost host = TestGame.BootOnMap(save);
			try
			{
				for (int i = 0; i < 3; i++)
				{
					GameGlobals.AddNewPlayerToInventory(GameGlobals.CreateRandomedEntity(ScoutingPassRarity.Gold, true));
				}
				MenuInput.Click(host, "SquadBuilding/BuildingButton");
				host.RunSeconds(1f);
				SquadController squad = MapMenuManager.Instance.Squad;

				// The line-up's second player taken off: five players, each lane after the goalkeeper's shows an empty place.
				SquadMiniPortraitsLaneController pair = squad.FieldController.PitchLanes.First(l => l.ContainerSecondary.GetComponentInChildren<SquadMiniPortraitController>() != null);
				Touch(host, pair.ContainerSecondary.GetComponentInChildren<SquadMiniPortraitController>());
				MenuInput.Click(host, "SquadController/PlayerDetails/SwapButton");
				host.RunSeconds(1f);
				Touch(host, squad.SwapPlayersController.Content.GetComponentInChildren<RemovePlayerUIController>());

				// The best defender of those not in the line-up (by card).
				HashSet<string> lineUp = new HashSet<string>(FormationManager.Instance.GetSelectedFormation.Players.Values.SelectMany(l => l).Select(p => p.DataID));
				PlayerEntity best = FormationManager.Instance.GlobalInventory.Values.Where(p => p.Stats[PlayerStats.Defense] > 0 && !lineUp.Contains(p.DataID))
					.OrderByDescending(p => p.Stats[PlayerStats.Defense]).First();
				Touch(host, squad.FieldController.PitchLanes[(int)PitchPosition.Defending].ContainerSecondary.GetComponentInChildren<SquadEmptyMiniPortraitController>());
				MenuInput.Click(host, "AutoPickBestPlayerButton");
				host.RunSeconds(1f);
				Assert.Equal(2, Lane(PitchPosition.Defending).Count);
				Assert.Equal(best.ID, Lane(PitchPosition.Defending)[1].ID);
				Assert.DoesNotContain(StandInEngine.LoggedExceptions, e => !(e is Belvinia.ServerUnreachableException));
			}
			finally
			{
				host.Dispose();
				Directory.Delete(save, true);
			}
		}

		[Fact]
		public void ABrokenSquadSaveIsRestoredFromItsBackupOrTheBestTeam()
		{
			string save = TestGame.NewSaveFolder();
			GameHost host = TestGame.BootOnMap(save);
			try
			{
				// A swapped line-up, so that it differs from the best team.
				int bench = FormationManager.Instance.GetSelectedInventory[0].ID;
				FormationManager.Instance.ChangePlayerInFormation(0, (int)PitchPosition.Goalkeeping, bench);
				string formation = SaveLoadManager.Instance.GetString("PlayerFormation0", "");
				int[] squad = FormationManager.Instance.GlobalInventory.Keys.OrderBy(id => id).ToArray();
				SaveLoadManager.Instance.SetString("PlayerFormation0", "{\"Formation\":{\"PitchPosition_0\":\"x\"}}");
				SaveLoadManager.Instance.SetString("GlobalInventory", "not json");

				host.Dispose();
				host = Map.MapPlayer.Restart(save);
				Assert.Equal(squad, FormationManager.Instance.GlobalInventory.Keys.OrderBy(id => id).ToArray());
				Assert.Equal(formation, SaveLoadManager.Instance.GetString("PlayerFormation0", ""));
				Assert.Equal(bench, FormationManager.Instance.GetSelectedFormation.Players[PitchPosition.Goalkeeping][0].ID);

				// Both copies of the line-up broken: the best team takes its place.
				SaveLoadManager.Instance.SetString("PlayerFormation0", "");
				SaveLoadManager.Instance.SetString("PlayerFormation_backup0", "[]");
				host.Dispose();
				host = Map.MapPlayer.Restart(save);
				Assert.Equal(FormationManager.Instance.AutoPickBestTeam(), SaveLoadManager.Instance.GetString("PlayerFormation0", ""));
				Assert.Equal(FormationManager.Instance.AutoPickBestTeam(), SaveLoadManager.Instance.GetString("PlayerFormation_backup0", ""));
				Assert.NotEqual(bench, FormationManager.Instance.GetSelectedFormation.Players[PitchPosition.Goalkeeping][0].ID);
			}
			finally
			{
				host.Dispose();
				Directory.Delete(save, true);
			}
		}

		[Fact]
		public void AChangeInAnotherLineUpIsSavedToThatLineUpAndANewOneCanBePickedAtOnce()
		{
			string save = TestGame.NewSaveFolder();
			GameHost host = TestGame.BootOnMap(save);
			try
			{
				FormationManager fm = FormationManager.Instance;
				fm.UnlockNewEmptyConfigFormationSlot();
				fm.SelectFormation(1);
				Assert.Equal(fm.GlobalInventory.Count, fm.GetSelectedInventory.Count);   // the new line-up's bench: every player
				fm.SelectFormation(0);
				fm.ReinitializeFormationManager();

				// A player swapped into the second line-up (as evolving a player in it does) leaves the selected one as it was.
				string selected = SaveLoadManager.Instance.GetString("PlayerFormation0", "");
				int bench = fm.PlayerInventory[1][0].ID;
				fm.ChangePlayerInFormation(1, (int)PitchPosition.Goalkeeping, bench);
				Assert.Equal(selected, SaveLoadManager.Instance.GetString("PlayerFormation0", ""));
				fm.ReinitializeFormationManager();
				Assert.Equal(bench, fm.PlayerFormation[1].Players[PitchPosition.Goalkeeping][0].ID);
			}
			finally
			{
				host.Dispose();
				Directory.Delete(save, true);
			}
		}
	}
}
