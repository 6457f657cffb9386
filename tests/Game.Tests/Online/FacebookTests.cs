using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Online
{
	/// <summary>Facebook: login reward, friends found on the server and placed on the map, invites, friend duel, share,
	/// send energy, energy gifts received.</summary>
	public class FacebookTests
	{
		static readonly FB.StandInFriend Bea = new FB.StandInFriend { Id = "fb-bea", Name = "Bea Friend", Installed = true };
		static readonly FB.StandInFriend Cid = new FB.StandInFriend { Id = "fb-cid", Name = "Cid Friend", Installed = false };

		[Fact]
		public void FacebookFriendsWhoPlayAreFoundOnTheServerAndAnInvitedFriendWhoArrivesIsRewarded()
		{
			string save = TestGame.NewSaveFolder();
			StandInEngine.LogToConsole = false;
			using (var world = new OnlineWorld())
			{
				// Bea plays, at the third stadium, logged in to Facebook.
				world.OtherPlayer(host =>
				{
					OnlineWorld.LogInToFacebook(host, Bea.Id);
					OnlineWorld.OpenPvp(host);
					world.WaitForProfileUpdate(host);
				}, unlockedMap: 2);

				using (GameHost host = TestGame.BootOnMap(save, -1, world.Url))
				{
					// The first login pays its gems; Bea is found on the server and placed on her stadium; the friends tab
					// lists her with the player.
					int gems = ParametersManager.Instance.HardCurrency;
					OnlineWorld.LogInToFacebook(host, "fb-me", Bea, Cid);
					Assert.Equal(gems + ParametersManager.Instance.GemsRewardForFacebookLogin, ParametersManager.Instance.HardCurrency);
					Assert.Equal(new[] { Bea.Name }, NetworkManagerUnity.FriendsProfilesListCached.Select(f => f.FBFriendEntity.Name));
					Assert.Equal(new[] { Bea.Id }, NetworkManagerUnity.stadiumsInfoCached[2].Select(f => f.ID));
					OnlineWorld.OpenPvp(host);
					host.RunCommand("send LaddersPopupController TabClick 0");
					host.RunSeconds(1f);
					var rows = PvpPopupController.Instance.LaddersController.FriendListController.listContainer.GetComponentsInChildren<PvpPlayerContentController>();
					Assert.Equal(new[] { FB.StandInUserName, Bea.Name }, rows.Select(r => r.NameLabel.text).OrderBy(n => n != FB.StandInUserName));
					// Cid, who does not play, is invited.
					host.RunCommand("send LaddersPopupController AddFriendButtonClick");
					Assert.Equal(new[] { Cid.Id }, FB.StandInRequests.Single().To);
					Assert.Equal(Cid.Id, SaveLoadManager.Instance.GetString("SaveFriendInvited_0", ""));
					Assert.Empty(StandInEngine.LoggedExceptions);
				}

				// Cid arrives.
				world.OtherPlayer(host =>
				{
					OnlineWorld.LogInToFacebook(host, Cid.Id);
					world.WaitForProfileUpdate(host);
				});

				using (GameHost host = GameHost.Boot(save, world.Url, output: TextWriter.Null))
				{
					Assert.True(host.RunUntil(() => Application.loadedLevelName == "MapScene" && NetworkManagerUnity.Instance.IsInitiated, 30f));
					host.RunSeconds(2f);
					// Logged in again: no second login reward; the invited friend who arrived pays the invite rewards once.
					int gems = ParametersManager.Instance.HardCurrency;
					int coins = ParametersManager.Instance.SoftCurrency;
					OnlineWorld.LogInToFacebook(host, "fb-me", Bea, new FB.StandInFriend { Id = Cid.Id, Name = Cid.Name, Installed = true });
					host.RunSeconds(1f);
					Assert.Equal(Cid.Id, SaveLoadManager.Instance.GetString("SaveFriendInvitedAndRewarded_0", ""));
					Assert.Equal(1, ParametersManager.Instance.FriendsInvitedAndRewardedCounter);
					Assert.Equal(gems + SettingsData.InviteFriendRewards.Where(r => r.Type == EnumRewards.Diamonds).Sum(r => r.Param), ParametersManager.Instance.HardCurrency);
					Assert.Equal(coins + SettingsData.InviteFriendRewards.Where(r => r.Type == EnumRewards.Coins).Sum(r => r.Param), ParametersManager.Instance.SoftCurrency);

					// Share: the level-up popup's share button posts the feed.
					host.RunCommand("send PopupsManager LevelUpShareButton");
					Assert.Single(FB.StandInFeeds);

					// Send energy: the popup lists the friends.
					host.RunCommand("send FacebookUnityManager ShowSendEnergyPopup");
					host.RunSeconds(1f);
					Assert.Equal(2, SendEnergyPopupController.Instance.friendsItems.Count);

					// A friend duel: Bea picked in the duel popup, the match is played against her saved formation.
					host.RunCommand("send HUDManager FacebookDuelPopup");
					host.RunSeconds(1f);
					Assert.True(host.RunCommand("click DuelButton"));
					Assert.True(host.RunUntil(() => Application.loadedLevelName == "GameplayScene", 20f));
					JsonNode bea = world.Get("profiles/test-app?filter.FacebookID=" + Bea.Id)[0];
					Assert.All(bea["properties"]["Formation"].AsArray().SelectMany(l => l.AsArray()), p => Assert.Contains("\"" + (string)p["Name"] + "\"", GameManager.OpponentJSONData));
					Assert.Empty(StandInEngine.LoggedExceptions);
				}
			}
			StandInEngine.LogToConsole = true;
			Directory.Delete(save, true);
		}

		[Fact]
		public void EnergySentToAFriendArrivesOnceAtTheFriendsNextStart()
		{
			string save = TestGame.NewSaveFolder();
			StandInEngine.LogToConsole = false;
			using (var world = new OnlineWorld())
			{
				// Bea plays, logged in to Facebook, and her Facebook ID reaches her profile on the server.
				int energy;
				using (GameHost host = TestGame.BootOnMap(save, -1, world.Url))
				{
					OnlineWorld.LogInToFacebook(host, Bea.Id);
					world.WaitForProfileUpdate(host);
					energy = EnergyManager.Instance.Energy;
				}

				// A friend sends her energy from the send-energy popup.
				world.OtherPlayer(host =>
				{
					OnlineWorld.LogInToFacebook(host, "fb-me", Bea);
					host.RunCommand("send FacebookUnityManager ShowSendEnergyPopup");
					host.RunSeconds(1f);
					Assert.True(host.RunCommand("click SendEnergyButton"));
					Assert.True(host.RunUntil(() => world.Count("POST /messages ") == 1, 5f), "no gift sent");
				});

				// Her next start shows the gift once the academy offer of the start is closed, and adds it to her energy;
				// the one after shows nothing new.
				using (GameHost host = StartAndCloseOffer(save, world.Url))
				{
					Assert.True(host.RunUntil(() => PopupsManager.Instance.ReceiveEnergyPopup.gameObject.activeSelf, 5f), "no gift received");
					Assert.Equal(energy + 1, EnergyManager.Instance.Energy);
				}
				using (GameHost host = StartAndCloseOffer(save, world.Url))
				{
					host.RunSeconds(3f);
					Assert.False(PopupsManager.Instance.ReceiveEnergyPopup.gameObject.activeSelf);
					Assert.Equal(energy + 1, EnergyManager.Instance.Energy);
				}
				Assert.Empty(StandInEngine.LoggedExceptions);
			}
			StandInEngine.LogToConsole = true;
			Directory.Delete(save, true);
		}

		static GameHost StartAndCloseOffer(string save, string url)
		{
			GameHost host = GameHost.Boot(save, url, output: TextWriter.Null);
			Assert.True(host.RunUntil(() => PopupsManager.Instance.IsBuyYAPopupActive && NetworkManagerUnity.Instance.IsInitiated, 30f), "not online on the map");
			Assert.True(host.RunCommand("click BuyYACloseButton"));
			return host;
		}
	}
}
