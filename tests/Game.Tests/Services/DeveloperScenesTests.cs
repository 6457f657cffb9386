/*
 * Walks through the developer-only scenes and tools of a booted game and checks that each does its
 * job without logging an unexpected exception. Hotkey waits for the game to settle, presses a
 * function key through the host's command line and waits until the named scene has fully loaded;
 * NoErrors is the shared final check. The tests start from a fresh save, the map or a kick-off,
 * and each deletes its save folder at the end. The clothes editor test also restores the JSON file
 * it overwrites.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Services
{
	/// <summary>The developers' scenes and tools reached with the host's hotkeys (F5 the Facebook page, F6 the
	/// local leaderboard, F7 the developers' scene) and the map's editor tool.</summary>
	public class DeveloperScenesTests
	{
		static void Hotkey(GameHost host, string key, string scene)
		{
			// Off the splash (a fresh start goes on to the tutorial's match), no scene change running.
			Assert.True(host.RunUntil(() => Application.loadedLevelName != "SplashScreenScene" && !SceneChangeManager.IsWhileTransition, 20f));
			Assert.True(host.RunCommand("key " + key));
			// The transition flag must be clear as well, so the new scene is fully in before the
			// caller clicks.
			Assert.True(host.RunUntil(() => Application.loadedLevelName == scene && !SceneChangeManager.IsWhileTransition, 20f), "not in " + scene);
		}

		static void NoErrors()
		{
			Assert.Empty(StandInEngine.LoggedExceptions.Where(e => !(e is Belvinia.ServerUnreachableException)));
		}

		[Fact]
		public void TheFacebookPageLogsInPostsInvitesAndOpensTheFriendsPopups()
		{
			string save = TestGame.NewSaveFolder();
			using (GameHost host = TestGame.BootFresh(save))
			{
				// One friend has the game installed and one does not, so the invite below can be
				// checked to reach only the second.
				FB.StandInFriends = new List<FB.StandInFriend> { new FB.StandInFriend { Id = "fb-ann", Name = "Ann", Installed = true }, new FB.StandInFriend { Id = "fb-bob", Name = "Bob" } };
				Hotkey(host, "F5", "FacebookScene");
				tk2dTextMesh label = FacebookSceneManager.Instance.FBLoginButtonTextMesh;
				Assert.Equal("FB_Login", label.text);
				Assert.True(host.RunCommand("click FBLoginButton"));
				// Login is complete once the button's label changes to FB_Logout.
				Assert.True(host.RunUntil(() => label.text == "FB_Logout", 15f));
				Assert.True(host.RunCommand("click FBPostMessageButton"));
				Assert.Single(FB.StandInFeeds);
				Assert.True(host.RunCommand("click FBInviteFriendButton"));
				// Only the friend without the game installed receives the invite.
				Assert.Equal(new[] { "fb-bob" }, FB.StandInRequests.Single().To);
				Assert.True(host.RunCommand("click ShowEnergyPopupButton"));
				Assert.True(host.RunCommand("click ShowDuelPopupButton"));
				host.RunSeconds(1f);
				Assert.True(SendEnergyPopupController.Instance.popup.gameObject.activeSelf);
				Assert.True(FacebookDuelPopupController.Instance.popup.gameObject.activeSelf);
				Assert.True(host.RunCommand("click BackToOptionsButton"));
				Assert.True(host.RunUntil(() => Application.loadedLevelName == "MapScene", 20f));
				NoErrors();
			}
			Directory.Delete(save, true);
		}

		[Fact]
		public void TheLocalLeaderboardShowsTheScoreASurrenderSaved()
		{
			string save = TestGame.NewSaveFolder();
			using (GameHost host = MatchRules.MatchPlay.ToKickOff(save, 1))
			{
				GameManager.Instance.SetScore(2, 0);   // leading when he gives up: still a 0-3 loss
				MatchRules.MatchPlay.Surrender(host);
				// The surrender recorded the match, so the first leaderboard row shows match 1
				// with the 0 - 3 result.
				Hotkey(host, "F6", "LeaderboardsScene");
				LeaderboardsController board = UnityEngine.Object.FindObjectOfType<LeaderboardsController>();
				Assert.Equal("1", board.Matches[0].text);
				Assert.Equal("0 - 3", board.Scores[0].text);
				Assert.True(host.RunCommand("click BackButton"));
				Assert.True(host.RunUntil(() => Application.loadedLevelName == "MapScene", 20f));
				NoErrors();
			}
			Directory.Delete(save, true);
		}

		[Fact]
		public void TheClothesEditorLoadsItsFilesChangesAPartAndSavesItsFile()
		{
			string save = TestGame.NewSaveFolder();
			// The editor writes to this file beside the test binaries, so its original bytes are
			// kept and written back once the host is gone.
			string file = Path.Combine(AppContext.BaseDirectory, "evolution_clothes.json");
			byte[] artists = File.ReadAllBytes(file);
			using (GameHost host = TestGame.BootFresh(save))
			{
				Hotkey(host, "F7", "DeveloperScene");
				ClothesSelectionController editor = UnityEngine.Object.FindObjectOfType<ClothesSelectionController>();
				// The I O keys load the editor's files, and the input label reports "<Loaded>".
				host.RunCommand("key I O");
				Assert.Equal("<Loaded>", editor.TxtInput.text);
				// The chest's label clicked, the name of its second image typed.
				Assert.True(host.RunCommand("mouse TxtParts2"));
				// Each key name is sent as its own key press; together they type gk_m_chc_2, and
				// Return ends the entry.
				foreach (string key in "G K Minus M Minus C H C Minus Alpha2 Return".Split(' '))
				{
					host.RunCommand("key " + key);
				}
				Assert.Equal("Chest: gk_m_chc_2.png", editor.TxtInfo.text);
				host.RunCommand("key I S");
				Assert.Equal("<Saved>", editor.TxtInput.text);
				// Reads the saved file back and follows the first gk entry to its first level,
				// whose chc part must now hold the typed name.
				Hashtable goalkeeper = (Hashtable)((ArrayList)((Hashtable)((ArrayList)((Hashtable)MiniJSON.JsonDecode(File.ReadAllText(file)))["gk"])[0])["levels"])[0];
				Assert.Equal("gk_m_chc_2", goalkeeper["chc"]);
				// The I E keys try an export, which needs an external packing tool. Without that
				// tool, the editor reports that it is not found.
				host.RunCommand("key I E");
				Assert.Equal("<TexturePacker not found>", editor.TxtInput.text);
				NoErrors();
			}
			// Puts back the bytes read before the test so later runs start from the same file.
			File.WriteAllBytes(file, artists);
			Directory.Delete(save, true);
		}

		[Fact]
		public void TheBackendTestsComponentLogsTheServersAnswer()
		{
			string save = TestGame.NewSaveFolder();
			// A local online world gives the game a server, and the host is booted against its
			// URL.
			using (Online.OnlineWorld world = new Online.OnlineWorld())
			using (GameHost host = TestGame.BootFresh(save, world.Url))
			{
				Assert.True(host.RunUntil(() => NetworkManagerUnity.Instance.IsInitiated, 10f), "not online");
				Hotkey(host, "F7", "DeveloperScene");
				List<string> logged = new List<string>();
				// Collects the engine's log messages while the tests component runs. The handler
				// is removed before asserting, so a failed assert does not leave it attached.
				Action<string, string, LogType> log = (message, stack, type) => logged.Add(message);
				StandInEngine.LogWritten += log;
				host.RunCommand("send tests TestRandomProfiles");
				// The server's answer to TestRandomProfiles is logged as [], an empty list.
				bool answered = host.RunUntil(() => logged.Contains("[]"), 5f);
				StandInEngine.LogWritten -= log;
				Assert.True(answered, string.Join("\n", logged));
				// The server side confirms that the component sent a GET under /scores/.
				Assert.Contains(world.Requests, r => r.StartsWith("GET /scores/"));
				NoErrors();
			}
			Directory.Delete(save, true);
		}

		[Fact]
		public void TheMapEditToolsToggleReplacesTheStadiumsWithLargeOnes()
		{
			string save = TestGame.NewSaveFolder();
			using (GameHost host = TestGame.BootOnMap(save))
			{
				// Setting the tool's flag makes it swap the stadiums on the next frame, after
				// which it sets the flag back to false.
				Assert.True(host.RunCommand("set Stadiums AddLargeStadiums true"));
				host.Step(1);
				Assert.False(UnityEngine.Object.FindObjectOfType<StadiumsMapEditTool>().AddLargeStadiums);
				// Each map stadium's graphic must now be one whose name starts with the tool's
				// large-stadium name.
				Assert.All(MapMenuManager.Instance.MapStadiums, s => Assert.StartsWith("StadiumsMapEditTool.LargeStadium", s.GraphicController.name));
				NoErrors();
			}
			Directory.Delete(save, true);
		}
	}
}
