using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The bundled data tables loaded by the game's own start (SharedManager.LoadLocally, offline) on a
	/// fresh store, and the cache taking over from the bundled file once stored.
	/// </summary>
	public class DataLoadTests
	{
		static readonly string[] Tables =
		{
			"nationalities_names_data", "all_players_data", "default_inventory", "all_levels_data", "pvp_levels_data",
			"all_opponents_data", "settings_data", "xp_level_data", "ai_matching_data", "gem_generation_probabilities_data",
			"gem_packs", "bundles"
		};

		[Fact]
		public void A_fresh_start_loads_every_table_from_the_bundled_files()
		{
			string save = Path.Combine(Path.GetTempPath(), "data-load-" + Guid.NewGuid().ToString("N"));
			using (GameHost host = GameHost.Boot(save, output: TextWriter.Null))
			{
				Assert.True(host.RunUntil(() => SharedManager.Instance.IsGameReadyToLaunch, 20f), string.Join("\n", StandInEngine.LoggedExceptions));

				// Each table was written back to the store; a stored text then wins over the bundled file.
				foreach (string table in Tables)
				{
					Assert.Equal(Resources.Load<TextAsset>("DefaultJsonFiles/" + table).text.Trim('\uFEFF'), SaveLoadManager.Instance.GetString("JSONCache_" + table, string.Empty).Trim('\uFEFF'));
				}
				SaveLoadManager.Instance.SetString("JSONCache_gem_packs", "[]");
				Assert.Equal("[]", new JSONFileDataManager("gem_packs").Load());

				Assert.Equal(MapsData.GetAllLevels().Count - 1, ParametersManager.Instance.StadiumsCount);
				foreach (int level in MapsData.GetAllLevels().Keys)
				{
					Assert.NotEmpty(OpponentsData.GetOpponentsFormation(level).Players[PitchPosition.Goalkeeping]);
				}
				Assert.True(ParametersManager.Instance.CurrentTournamentStart < DateTime.Now && ParametersManager.Instance.CurrentTournamentFinish > DateTime.Now);
				Assert.Equal(7, FormationManager.Instance.GlobalInventory.Count);
				Assert.False(TutorialManager.Instance.IsInitialTutorialCompleted);
			}
			Directory.Delete(save, true);
		}
	}
}
