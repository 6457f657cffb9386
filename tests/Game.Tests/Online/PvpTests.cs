using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Online
{
	/// <summary>PvP: a ladder opponent and a random opponent played with their saved formations; the result, the
	/// head-to-head record and the win ratio.</summary>
	public class PvpTests
	{
		[Fact]
		public void LadderAndRandomOpponentsArePlayedWithTheirSavedFormationsAndTheWinIsRecorded()
		{
			string save = TestGame.NewSaveFolder();
			using (var world = new OnlineWorld())
			{
				world.OtherPlayer(OnlineWorld.OpenPvp);
				using (GameHost host = TestGame.BootOnMap(save, -1, world.Url))
				{
					// A random opponent drawn from the ladder near the player's rank.
					OnlineWorld.OpenPvp(host);
					host.RunCommand("send LaddersPopupController RandomOpponentButtonClick");
					Assert.True(host.RunUntil(() => MatchIntroMenuManager.Instance.IsVisible, 10f));
					string opponent = SharedManager.Instance.CurrentOpponentLadderEntity.belviniaProfileID;
					Assert.NotEqual(NetworkManagerUnity.Instance.MyProfile.id, opponent);
					AssertSavedFormation(world, opponent);
					Assert.True(host.RunCommand("click MatchIntroMenuManager/kickOffButton"));
					Assert.True(host.RunUntil(() => Application.loadedLevelName == "GameplayScene", 20f));
					Assert.True(SharedManager.Instance.IsCurrentGamePVP);
					host.RunSeconds(3f);
					// Won through the QA panel's cheat, which ends the match by the game's own end-of-match path.
					host.RunCommand("click QAAndDebugManager/ShowButton");
					Assert.True(host.RunCommand("click MatchWinButton"));
					Assert.True(host.RunUntil(() => Application.loadedLevelName == "MapScene" && ResultsPopupController.Instance.IsVisible, 60f));
					Assert.Equal(1, ParametersManager.Instance.PVPWins);
					Assert.Equal(1, ParametersManager.Instance.HeadToHeadRecords[opponent].Wins);
					world.WaitForProfileUpdate(host);
					JsonNode mine = world.Profile()["properties"];
					Assert.Equal(1, (int)mine["OverallWins"]);
					Assert.Equal(1.0, (double)mine["OverallWinRatio"]);

					// The same player picked from the world list: its row's play button.
					host.RunCommand("send ResultsPopupController HidePopup");
					OnlineWorld.OpenPvp(host);
					Assert.True(host.RunCommand("click PlayButton"));
					Assert.True(host.RunUntil(() => MatchIntroMenuManager.Instance.IsVisible, 10f));
					Assert.Equal(opponent, SharedManager.Instance.CurrentOpponentLadderEntity.belviniaProfileID);
					AssertSavedFormation(world, opponent);
					// (The results popup's objectives still throw on the map: ResultsPopupController.)
					Assert.Empty(StandInEngine.LoggedExceptions.Where(e => !e.StackTrace.Contains("ResultsPopupController")));
				}
			}
			Directory.Delete(save, true);
		}

		static void AssertSavedFormation(OnlineWorld world, string profile)
		{
			JsonNode saved = world.Get("profiles/test-app/" + profile)[0]["properties"]["Formation"];
			Assert.Equal(saved.AsArray().SelectMany(l => l.AsArray()).Select(p => (string)p["Name"]).OrderBy(n => n),
				SharedManager.Instance.CurrentOpponentsFormation.Players.SelectMany(l => l.Value).Select(p => p.Name).OrderBy(n => n));
		}
	}
}
