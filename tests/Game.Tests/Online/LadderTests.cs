using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Online
{
	/// <summary>The global ladder: the player's score submitted and ranked among the other players, the world list.</summary>
	public class LadderTests
	{
		[Fact]
		public void OpeningThePvpBuildingSubmitsTheScoreAndListsTheWorldAroundThePlayer()
		{
			string save = TestGame.NewSaveFolder();
			using (var world = new OnlineWorld())
			{
				// Each other player boots its own save folder, submits its score and quits before
				// the next one starts.
				world.OtherPlayer(OnlineWorld.OpenPvp);
				world.OtherPlayer(OnlineWorld.OpenPvp);
				using (GameHost host = TestGame.BootOnMap(save, -1, world.Url))
				{
					OnlineWorld.OpenPvp(host);
					// One submit per client: the two others plus the player make three.
					Assert.Equal(3, world.Count("POST /scores "));
					// Three equal team ratings: the latest submit ranks last.
					JsonNode mine = world.Get("scores/test-app/" + NetworkManagerUnity.Instance.LeaderboardsService.CurrentLeaderboard.id + "/" + NetworkManagerUnity.Instance.MyProfile.id)[0];
					Assert.Equal(FormationManager.Instance.GetCurrentTeamSkillRating(), (int)mine["value"]);
					Assert.Equal(3, (int)mine["rank"]);
					Assert.Equal(3, ParametersManager.Instance.CurrentWRank);

					var rows = PvpPopupController.Instance.LaddersController.WorldListController.listContainer.GetComponentsInChildren<PvpPlayerContentController>().ToList();
					Assert.Equal(new[] { "1", "2", "3" }, rows.Select(r => r.RankLabel.text));
					// Only the player's own row, last at rank 3, shows the player sign, while the
					// crown marks the row at rank 1.
					Assert.Equal(new[] { false, false, true }, rows.Select(r => r.PlayerSign.activeSelf));
					Assert.True(rows[0].CrownSprite.gameObject.activeSelf);
					Assert.Empty(StandInEngine.LoggedExceptions);
				}
			}
			Directory.Delete(save, true);
		}
	}
}
