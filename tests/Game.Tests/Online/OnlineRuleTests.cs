using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Online
{
	/// <summary>The rules the online features rest on: a server that refuses, an empty ladder, its top, Facebook friends the server doesn't
	/// know.</summary>
	public class OnlineRuleTests
	{
		[Fact]
		public void AServerThatRefusesLeavesTheGameOfflineWithItsOwnDataAndNoAccount()
		{
			string save = TestGame.NewSaveFolder();
			using (var world = new OnlineWorld())
			{
				// The refusal is set before the game boots, so the fresh start meets it from its
				// first request.
				world.Server.FailNext(1000, 500);
				using (GameHost host = TestGame.BootFresh(save, world.Url))
				{
					host.RunSeconds(2f);
					Assert.False(NetworkManagerUnity.Instance.IsInitiated);
					// No account is saved, yet the PvP map data is present, and the account
					// request shows up only once in the server's log.
					Assert.Equal("", SaveLoadManager.Instance.GetString("BelviniaAccount", ""));
					Assert.NotNull(MapsData.PVPMapDataEntity);
					Assert.Equal(1, world.Count("POST /accounts "));
				}
			}
			Directory.Delete(save, true);
		}

		[Fact]
		public void WithoutTheServerThePvpBuildingSaysSoInWordsNotKeys()
		{
			string save = TestGame.NewSaveFolder();
			// Booted without a server URL, so the game never goes online.
			using (GameHost host = TestGame.BootOnMap(save))
			{
				Assert.True(host.RunCommand("click PvpBuilding/BuildingButton"));
				host.RunSeconds(1f);
				Assert.True(PopupsManager.Instance.PurchaseStatusPopup.gameObject.activeSelf);
				// The description is checked only against its localisation key, so a label that
				// still shows the raw key fails the test.
				Assert.Equal("No connection", PopupsManager.Instance.PurchasedMessageTitle.text);
				Assert.NotEqual("ID_PVP_NOT_CONNECTED_DESC", PopupsManager.Instance.PurchasedMessageLabel.text);
			}
			Directory.Delete(save, true);
		}

		[Fact]
		public void OnAnEmptyLadderThePlayerIsFirstAndAloneAndNoRandomOpponentIsFound()
		{
			string save = TestGame.NewSaveFolder();
			using (var world = new OnlineWorld())
			{
				using (GameHost host = TestGame.BootOnMap(save, -1, world.Url))
				{
					OnlineWorld.OpenPvp(host);
					// With only the player's score on the board, the player ranks 1.
					Assert.Equal(1, ParametersManager.Instance.CurrentWRank);
					var rows = PvpPopupController.Instance.LaddersController.WorldListController.listContainer.GetComponentsInChildren<PvpPlayerContentController>();
					Assert.Equal(new[] { "1" }, rows.Select(r => r.RankLabel.text));
					Assert.True(rows[0].PlayerSign.activeSelf);
					host.RunCommand("send LaddersPopupController RandomOpponentButtonClick");
					// Three seconds give the random-opponent lookup time to answer; with no
					// profile besides the player's, no match intro opens.
					host.RunSeconds(3f);
					// (Only the player came back: LaddersPopupController takes the second profile and throws, unmended: the code
					// has no check for it.)
					Assert.False(MatchIntroMenuManager.Instance.IsVisible);
				}
			}
			Directory.Delete(save, true);
		}

		[Fact]
		public void FirstOnTheLadderAfterALostMatchTheRandomOpponentIsTheNextPlayer()
		{
			string save = TestGame.NewSaveFolder();
			using (var world = new OnlineWorld())
			{
				using (GameHost host = TestGame.BootOnMap(save, -1, world.Url))
				{
					// Waiting until online matters: Profile() reads the player's profile by its
					// server id, which the next line needs for the formation.
					Assert.True(host.RunUntil(() => NetworkManagerUnity.Instance.IsInitiated, 10f));
					// Another player under him on the ladder (score 1), with the player's saved formation.
					world.AddLadderPlayers(1, world.Profile()["properties"]["Formation"], 1);
					// A match lost to him from the world list (his row's play button: the player's own has none).
					OnlineWorld.OpenPvp(host);
					Assert.True(host.RunCommand("click PlayButton"));
					Assert.True(host.RunUntil(() => MatchIntroMenuManager.Instance.IsVisible, 10f));
					// Kept so the later random draw can be compared with this same profile.
					string other = SharedManager.Instance.CurrentOpponentLadderEntity.belviniaProfileID;
					Assert.True(host.RunCommand("click MatchIntroMenuManager/kickOffButton"));
					Assert.True(host.RunUntil(() => Application.loadedLevelName == "GameplayScene", 20f));
					host.RunSeconds(3f);
					host.RunCommand("click QAAndDebugManager/ShowButton");
					Assert.True(host.RunCommand("click MatchLoseButton"));
					Assert.True(host.RunUntil(() => Application.loadedLevelName == "MapScene" && ResultsPopupController.Instance.IsVisible, 60f));
					// The default of true makes a missing flag fail the check, so only a saved
					// loss passes.
					Assert.False(SaveLoadManager.Instance.GetBool("WasLastPVPMatchWon", true));

					host.RunCommand("send ResultsPopupController HidePopup");
					OnlineWorld.OpenPvp(host);
					// Still first after the loss, the random draw has to pick the only other
					// ladder player, and the failure message lists any logged exceptions.
					Assert.Equal(1, ParametersManager.Instance.CurrentWRank);
					host.RunCommand("send LaddersPopupController RandomOpponentButtonClick");
					Assert.True(host.RunUntil(() => MatchIntroMenuManager.Instance.IsVisible, 10f), string.Join("\n", StandInEngine.LoggedExceptions));
					Assert.Equal(other, SharedManager.Instance.CurrentOpponentLadderEntity.belviniaProfileID);
				}
			}
			Directory.Delete(save, true);
		}

		[Fact]
		public void AfterAWonMatchTheRandomOpponentIsFoundOnASmallLadder()
		{
			string save = TestGame.NewSaveFolder();
			using (var world = new OnlineWorld())
			{
				// One other client makes a ladder of two with the player.
				world.OtherPlayer(OnlineWorld.OpenPvp);
				using (GameHost host = TestGame.BootOnMap(save, -1, world.Url))
				{
					// After a won match the window reaches ten ranks above the player, past the two on the ladder.
					SaveLoadManager.Instance.SetBool("WasLastPVPMatchWon", true);
					OnlineWorld.OpenPvp(host);
					host.RunCommand("send LaddersPopupController RandomOpponentButtonClick");
					Assert.True(host.RunUntil(() => MatchIntroMenuManager.Instance.IsVisible, 10f), string.Join("\n", StandInEngine.LoggedExceptions));
					// With only two profiles on the ladder, any opponent that is not the player is
					// the other client.
					Assert.NotEqual(NetworkManagerUnity.Instance.MyProfile.id, SharedManager.Instance.CurrentOpponentLadderEntity.belviniaProfileID);
				}
			}
			Directory.Delete(save, true);
		}

		[Fact]
		public void FacebookFriendsTheServerDoesNotKnowLeaveOnlyThePlayerInTheFriendsList()
		{
			string save = TestGame.NewSaveFolder();
			using (var world = new OnlineWorld())
			{
				using (GameHost host = TestGame.BootOnMap(save, -1, world.Url))
				{
					// The friend is marked as playing but has no profile on the server, so neither
					// the friends cache nor the stadium map gets an entry.
					OnlineWorld.LogInToFacebook(host, "fb-me", new FB.StandInFriend { Id = "fb-x", Name = "Xan Nobody", Installed = true });
					Assert.Empty(NetworkManagerUnity.FriendsProfilesListCached);
					Assert.Empty(NetworkManagerUnity.stadiumsInfoCached);
					OnlineWorld.OpenPvp(host);
					host.RunCommand("send LaddersPopupController TabClick 0");
					host.RunSeconds(1f);
					var rows = PvpPopupController.Instance.LaddersController.FriendListController.listContainer.GetComponentsInChildren<PvpPlayerContentController>();
					// The friends tab then holds the player alone, at rank 1.
					Assert.Equal(new[] { "1" }, rows.Select(r => r.RankLabel.text));
					Assert.True(rows[0].PlayerSign.activeSelf);
					Assert.Empty(StandInEngine.LoggedExceptions);
				}
			}
			Directory.Delete(save, true);
		}
	}
}
