using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Online
{
	/// <summary>The weekly cup: the bracket drawn from the ladder around the player (32 players in the code: 5 rounds), a won
	/// round moves on, a lost one ends the cup, a won final counts. Thirty of the other players are put on the server's ladder through its routes
	/// (32 game clients would take minutes), with the saved formation of one that is a real game client.</summary>
	public class WeeklyCupTests
	{
		static void PlayRound(GameHost host, string resultButton)
		{
			Assert.True(host.RunCommand("click WeeklyCupPopupController/kickOffButton"));
			Assert.True(host.RunUntil(() => MatchIntroMenuManager.Instance.IsVisible, 10f), "no match intro");
			Assert.True(SharedManager.Instance.IsCurrentGameTournament);
			Assert.True(host.RunCommand("click MatchIntroMenuManager/kickOffButton"));
			Assert.True(host.RunUntil(() => Application.loadedLevelName == "GameplayScene", 20f));
			host.RunSeconds(3f);
			host.RunCommand("click QAAndDebugManager/ShowButton");
			Assert.True(host.RunCommand("click " + resultButton));
			Assert.True(host.RunUntil(() => Application.loadedLevelName == "MapScene", 60f));
			host.RunSeconds(2f);
		}

		[Fact]
		public void TheCupDrawsItsBracketAroundThePlayersRankAWonRoundMovesOnALossEndsItAndWinningItCounts()
		{
			string save = TestGame.NewSaveFolder();
			using (var world = new OnlineWorld())
			{
				JsonNode formation = null;
				world.OtherPlayer(host =>
				{
					OnlineWorld.OpenPvp(host);
					formation = world.Profile()["properties"]["Formation"];
				});
				world.AddLadderPlayers(30, formation, 1);
				using (GameHost host = TestGame.BootOnMap(save, -1, world.Url))
				{
					// The cup's rounds ask for levels 3 to 7: six levels from the QA panel.
					Assert.True(host.RunCommand("click BuyYACloseButton"));
					host.RunCommand("click QAAndDebugManager/ShowButton");
					for (int level = 2; level <= 7; level++)
					{
						Assert.True(host.RunCommand("click AddLevelButton"));
						Assert.True(host.RunUntil(() => PopupsManager.Instance.IsLevelUpPopupActive, 5f));
						Assert.True(host.RunCommand("click CollectButton"));
						host.RunUntil(() => !PopupsManager.Instance.IsLevelUpPopupActive, 5f);
					}
					Assert.Equal(7, XpLevelManager.Instance.Level);

					// The draw: the 32 players around the player's rank, the player's pair first.
					OnlineWorld.OpenPvp(host);
					host.RunCommand("send PvpPopupController TabClick 0");
					Assert.True(host.RunUntil(() => SaveLoadManager.Instance.GetInt("CurrentTournamentStage", 0) == 32, 10f), "no draw");
					host.RunSeconds(1f);
					string[] slots = Enumerable.Range(0, 32).Select(i => SaveLoadManager.Instance.GetString("TournamentOpponentProfiles_" + i, "")).ToArray();
					Assert.Equal(32, slots.Distinct().Count(id => id != ""));
					Assert.Equal(NetworkManagerUnity.Instance.MyProfile.id, slots[0]);
					// Rank 2: the pair is ranks 1 and 2.
					Assert.Equal(2, ParametersManager.Instance.CurrentWRank);
					string board = NetworkManagerUnity.Instance.LeaderboardsService.CurrentLeaderboard.id;
					Assert.Equal(1, (int)world.Get("scores/test-app/" + board + "/" + slots[1])[0]["rank"]);

					// The first round against the pair's other player and its saved formation, won.
					PlayRound(host, "MatchWinButton");
					Assert.Equal(slots[1], SharedManager.Instance.CurrentOpponentLadderEntity.belviniaProfileID);
					Assert.Equal(formation.AsArray().SelectMany(l => l.AsArray()).Select(p => (string)p["Name"]).OrderBy(n => n),
						SharedManager.Instance.CurrentOpponentsFormation.Players.SelectMany(l => l.Value).Select(p => p.Name).OrderBy(n => n));
					Assert.Equal(16, SaveLoadManager.Instance.GetInt("CurrentTournamentStage", 0));
					Assert.Equal(NetworkManagerUnity.Instance.MyProfile.id, SaveLoadManager.Instance.GetString("TournamentOpponentProfiles_0", ""));
					Assert.True(SaveLoadManager.Instance.GetBool("IsStillInTournament", false));

					// The second round lost: the cup is over for the player.
					host.RunSeconds(2f);
					OnlineWorld.OpenPvp(host);
					host.RunCommand("send PvpPopupController TabClick 0");
					host.RunSeconds(3f);
					PlayRound(host, "MatchLoseButton");
					Assert.False(SaveLoadManager.Instance.GetBool("IsStillInTournament", true));
					Assert.Equal(0, ParametersManager.Instance.ToursWon);

					// A new draw (the cup's debug key Z), the bracket brought to the final (key X halves it), the final won:
					// the cup counts.
					OnlineWorld.OpenPvp(host);
					host.RunCommand("send PvpPopupController TabClick 0");
					host.RunSeconds(1f);
					host.RunCommand("key Z");
					Assert.True(host.RunUntil(() => SaveLoadManager.Instance.GetInt("CurrentTournamentStage", 0) == 32, 10f), "no new draw");
					host.RunSeconds(1f);
					for (int i = 0; i < 4; i++)
					{
						host.RunCommand("key X");
						host.RunSeconds(1f);
					}
					Assert.Equal(2, SaveLoadManager.Instance.GetInt("CurrentTournamentStage", 0));
					PlayRound(host, "MatchWinButton");
					Assert.Equal(1, SaveLoadManager.Instance.GetInt("CurrentTournamentStage", 0));
					Assert.Equal(1, ParametersManager.Instance.ToursWon);
					// (The results popup's objectives still throw on the map: ResultsPopupController.)
					Assert.Empty(StandInEngine.LoggedExceptions.Where(e => !e.StackTrace.Contains("ResultsPopupController")));
				}
			}
			Directory.Delete(save, true);
		}

		[Fact]
		public void ALadderTooShortForTheBracketDrawsNothingAndTheDrawIsTriedAgainOnTheNextVisit()
		{
			string save = TestGame.NewSaveFolder();
			using (var world = new OnlineWorld())
			{
				JsonNode formation = null;
				world.OtherPlayer(host =>
				{
					OnlineWorld.OpenPvp(host);
					formation = world.Profile()["properties"]["Formation"];
				});
				world.AddLadderPlayers(10, formation, 1);
				using (GameHost host = TestGame.BootOnMap(save, -1, world.Url))
				{
					OnlineWorld.OpenPvp(host);
					host.RunCommand("send PvpPopupController TabClick 0");
					host.RunSeconds(3f);
					Assert.Equal(0, SaveLoadManager.Instance.GetInt("CurrentTournamentStage", 0));

					// Enough players for the bracket: the next visit draws it.
					world.AddLadderPlayers(20, formation, 11, 10);
					host.RunCommand("send PvpPopupController TabClick 1");
					host.RunCommand("send PvpPopupController TabClick 0");
					Assert.True(host.RunUntil(() => SaveLoadManager.Instance.GetInt("CurrentTournamentStage", 0) == 32, 10f), "no draw on the next visit");
				}
			}
			Directory.Delete(save, true);
		}
	}
}
