using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Online
{
	/// <summary>The rules the online jobs rest on: a server that refuses, an empty ladder, Facebook friends the server doesn't
	/// know.</summary>
	public class OnlineRuleTests
	{
		[Fact]
		public void AServerThatRefusesLeavesTheGameOfflineWithItsOwnDataAndNoAccount()
		{
			string save = TestGame.NewSaveFolder();
			using (var world = new OnlineWorld())
			{
				world.Server.FailNext(1000, 500);
				using (GameHost host = TestGame.BootFresh(save, world.Url))
				{
					host.RunSeconds(2f);
					Assert.False(NetworkManagerUnity.Instance.IsInitiated);
					Assert.Equal("", SaveLoadManager.Instance.GetString("BelviniaAccount", ""));
					Assert.NotNull(MapsData.PVPMapDataEntity);
					Assert.Equal(1, world.Count("POST /accounts "));
				}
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
					Assert.Equal(1, ParametersManager.Instance.CurrentWRank);
					var rows = PvpPopupController.Instance.LaddersController.WorldListController.listContainer.GetComponentsInChildren<PvpPlayerContentController>();
					Assert.Equal(new[] { "1" }, rows.Select(r => r.RankLabel.text));
					Assert.True(rows[0].PlayerSign.activeSelf);
					host.RunCommand("send LaddersPopupController RandomOpponentButtonClick");
					host.RunSeconds(3f);
					// (Only the player came back: LaddersPopupController takes the second profile and throws, unmended: the code
					// has no check for it.)
					Assert.False(MatchIntroMenuManager.Instance.IsVisible);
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
					OnlineWorld.LogInToFacebook(host, "fb-me", new FB.StandInFriend { Id = "fb-x", Name = "Xan Nobody", Installed = true });
					Assert.Empty(NetworkManagerUnity.FriendsProfilesListCached);
					Assert.Empty(NetworkManagerUnity.stadiumsInfoCached);
					OnlineWorld.OpenPvp(host);
					host.RunCommand("send LaddersPopupController TabClick 0");
					host.RunSeconds(1f);
					var rows = PvpPopupController.Instance.LaddersController.FriendListController.listContainer.GetComponentsInChildren<PvpPlayerContentController>();
					Assert.Equal(new[] { "1" }, rows.Select(r => r.RankLabel.text));
					Assert.True(rows[0].PlayerSign.activeSelf);
					Assert.Empty(StandInEngine.LoggedExceptions);
				}
			}
			Directory.Delete(save, true);
		}
	}
}
