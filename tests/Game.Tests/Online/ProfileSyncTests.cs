using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Online
{
	/// <summary>The profile sync: the account, the session, the data files and the profile a
	/// fresh start makes on the server, kept on a restart, and the batched profile update.</summary>
	public class ProfileSyncTests
	{
		[Fact]
		public void AFreshStartMakesItsAccountAndProfileOnceAndTheBatchedUpdateCarriesThePlayersProgress()
		{
			string save = TestGame.NewSaveFolder();
			using (var world = new OnlineWorld())
			{
				// The first start (fresh) then a restart, on the map with the second stadium won.
				using (GameHost host = TestGame.BootOnMap(save, -1, world.Url, unlockedMap: 2))
				{
					Assert.True(host.RunUntil(() => NetworkManagerUnity.Instance.IsInitiated, 10f));
					Assert.Equal(1, world.Count("POST /accounts "));
					Assert.Equal(2, world.Count("POST /sessions "));
					Assert.Equal(2 * OnlineWorld.GameFiles.Length, world.Count("GET /files/"));
					Assert.Equal(1, world.Count("POST /profiles "));
					JsonNode created = world.Profile();
					Assert.Equal(1, (int)created["properties"]["Level"]);
					Assert.Equal(0, (int)created["properties"]["CurrentStadium"]);

					// The player closes the academy's offer, levels up and gets a match score (QA panel and the map's
					// debug key), saves the squad.
					Assert.True(host.RunCommand("click BuyYACloseButton"));
					host.RunCommand("click QAAndDebugManager/ShowButton");
					Assert.True(host.RunCommand("click AddLevelButton"));
					host.RunCommand("key K");
					host.RunCommand("click SquadBuilding/BuildingButton");
					host.RunSeconds(1f);
					host.RunCommand("click SquadController/Popup/CloseButton");
					Assert.True(host.RunUntil(() => world.Count("PUT /profiles ") > 0, 70f), "no batched update");
					host.RunSeconds(1f);

					JsonNode p = world.Profile()["properties"];
					Assert.Equal(XpLevelManager.Instance.Level, (int)p["Level"]);
					Assert.Equal(2, (int)p["Level"]);
					Assert.Equal(2, (int)p["CurrentStadium"]);
					Assert.Equal(ParametersManager.Instance.GetMatchScores(1).ToString(), (string)p["MatchScores"]["1"]);
					Assert.Equal(FormationManager.Instance.GetSelectedFormation.Players.Sum(l => l.Value.Count), p["Formation"].AsArray().Sum(l => l.AsArray().Count));
					Assert.Equal(1, world.Count("PUT /profiles "));
					Assert.Equal(1, world.Count("POST /scores "));
					Assert.Empty(StandInEngine.LoggedExceptions);
				}
			}
			Directory.Delete(save, true);
		}
	}
}
