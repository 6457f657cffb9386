/*
 * Checks the back key's three roles: offering to quit on the map, pausing and resuming a match,
 * and quitting from an open quit popup. It also checks the map menu's news, help and credits
 * popups. Input goes through host commands, and each step waits a second or two of game time so
 * popups finish opening or closing before their state is read. Both tests boot from their own save
 * folder and delete it afterwards.
 */
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Services
{
	/// <summary>The back button and the quit popup; news, help and credits; the team name.</summary>
	public class MenusTests
	{
		[Fact]
		public void BackButtonOffersToQuitAndTheMenuShowsNewsHelpAndCredits()
		{
			string save = TestGame.NewSaveFolder();
			using (GameHost host = TestGame.BootOnMap(save))
			{
				PopupController quit = PopupsManager.Instance.QuitGamePopup;
				host.RunCommand("key Escape");
				host.RunSeconds(1f);
				Assert.True(quit.gameObject.activeSelf);
				Assert.True(host.RunCommand("click QuitGamePopup/CancelButton"));
				host.RunSeconds(1f);
				Assert.False(quit.gameObject.activeSelf);

				Assert.True(host.RunCommand("click NewsButton"));
				host.RunSeconds(2f);
				Assert.True(NewsManager.Instance.Popup.gameObject.activeSelf);
				WebViewObject page = Object.FindObjectOfType<WebViewObject>();
				// The news popup opens a web view at the configured news address and makes it
				// visible.
				Assert.Equal("http://www.news-portal.example", page.StandInUrl);
				Assert.True(page.StandInVisible);

				Assert.True(host.RunCommand("click NewsManager/Popup/CloseButton"));
				host.RunSeconds(2f);
				Assert.False(NewsManager.Instance.Popup.gameObject.activeSelf);
				// Closing the popup has to hide the web view as well.
				Assert.False(page.StandInVisible);

				// Each menu button closes the popup open before it.
				Assert.True(host.RunCommand("click HelpButton"));
				// The help popup's content object has to be active too, not just the popup itself.
				host.RunSeconds(2f);
				Assert.True(HelpManager.Instance.HelpPopup.gameObject.activeSelf);
				Assert.True(HelpManager.Instance.contentObject.activeSelf);

				Assert.True(host.RunCommand("click CreditsButton"));
				host.RunSeconds(2f);
				Assert.False(HelpManager.Instance.HelpPopup.gameObject.activeSelf);
				Assert.True(CreditsMenuManager.Instance.CreditsPopup.gameObject.activeSelf);
				Assert.True(CreditsMenuManager.Instance.contentObject.activeSelf);
				Assert.True(host.RunCommand("click CreditsPopup/CloseButton"));
				host.RunSeconds(2f);
				Assert.False(CreditsMenuManager.Instance.CreditsPopup.gameObject.activeSelf);

				// Back shows the quit popup again; back once more quits.
				host.RunCommand("key Escape");
				host.RunSeconds(1f);
				Assert.True(quit.gameObject.activeSelf);
				// The first Escape only opened the popup. The second Escape, with the popup open,
				// asks to quit at once, without a frame being stepped.
				Assert.False(StandInEngine.QuitRequested);
				host.RunCommand("key Escape");
				Assert.True(StandInEngine.QuitRequested);
				Assert.Empty(StandInEngine.LoggedExceptions.Where(e => !(e is Belvinia.ServerUnreachableException)));
			}
			Directory.Delete(save, true);
		}

		[Fact]
		public void BackOrTheAppInTheBackgroundPausesAMatchBackResumesItAndTheMapGetsTheQuitPopupAgain()
		{
			string save = TestGame.NewSaveFolder();
			using (GameHost host = Map.MapPlayer.OnMap(save, 1, 1))
			{
				Match.MatchPlay.KickOff(host);
				host.RunCommand("key Escape");
				host.RunSeconds(1f);
				// Pausing a match stops game time at timeScale 0 and shows the pause popup instead
				// of the quit popup. The second Escape brings timeScale back to 1.
				Assert.Equal(0f, Time.timeScale);
				Assert.True(GameManager.Instance.PausePopup.gameObject.activeSelf);
				Assert.False(PopupsManager.Instance.QuitGamePopup.gameObject.activeSelf);
				host.RunCommand("key Escape");
				host.RunSeconds(1f);
				Assert.Equal(1f, Time.timeScale);

				// The app sent to the background pauses the match too; back resumes it on return.
				host.RunCommand("background");
				host.RunCommand("foreground");
				host.RunSeconds(1f);
				// The return from the background leaves the match paused until back is pressed.
				Assert.Equal(0f, Time.timeScale);
				Assert.True(GameManager.Instance.PausePopup.gameObject.activeSelf);
				host.RunCommand("key Escape");
				host.RunSeconds(1f);
				Assert.Equal(1f, Time.timeScale);

				// Leaving the match takes its handler away: on the map back offers to quit again.
				SceneChangeManager.LoadLevel("MapScene", null);
				// Waiting out the transition ensures the match's back handling has gone before
				// Escape is pressed on the map.
				Assert.True(host.RunUntil(() => Application.loadedLevelName == "MapScene" && !SceneChangeManager.IsWhileTransition, 20f));
				host.RunCommand("key Escape");
				host.RunSeconds(1f);
				Assert.True(PopupsManager.Instance.QuitGamePopup.gameObject.activeSelf);
				// Only one Escape is pressed here, so the quit popup opens and no quit is
				// requested.
				Assert.False(StandInEngine.QuitRequested);
				Assert.Empty(StandInEngine.LoggedExceptions.Where(e => !(e is Belvinia.ServerUnreachableException)));
			}
			Directory.Delete(save, true);
		}
	}
}
