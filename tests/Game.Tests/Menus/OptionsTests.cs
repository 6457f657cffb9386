/*
 * Opens the options popup from the map, turns music, sound effects and pushes off, and checks that
 * the audio follows at once. The Facebook button is then used twice: first it logs in through the
 * connect popup, then it logs out. Its label switches between the two localized texts each time. A
 * restart on the same save shows that the three toggles are still off.
 */
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Menus
{
	/// <summary>The options popup of the top bar: its toggles and the Facebook button.</summary>
	public class OptionsTests
	{
		/// <summary>
		/// Music plays from the audio manager's own AudioSource, so its isPlaying tells whether
		/// music is on.
		/// </summary>
		static AudioSource Music => AudioManager.Instance.GetComponent<AudioSource>();

		[Fact]
		public void TheTogglesAreKeptAndTheFacebookButtonConnectsThenLogsOut()
		{
			string save = TestGame.NewSaveFolder();
			GameHost host = TestGame.BootOnMap(save);
			try
			{
				MenuInput.Click(host, "OptionsButton");
				host.RunSeconds(1f);
				Assert.True(OptionsMenuManager.Instance.optionsPopup.gameObject.activeSelf);
				Assert.True(OptionsMenuManager.Instance.MusicToggleButton.IsOn);
				Assert.True(Music.isPlaying);
				MenuInput.Click(host, "MusicToggleButton");
				MenuInput.Click(host, "SFXToggleButton");
				MenuInput.Click(host, "PushesToggleButton");
				Assert.False(SettingsManager.Instance.IsMusicEnabled);
				Assert.False(Music.isPlaying);
				// With the toggles off, the supporters' source is muted as well.
				Assert.True(AudioManager.Instance.SupportersSource.mute);

				// Not connected: the button offers the connect popup, whose button logs in.
				Assert.False(FacebookUnityManager.Instance.IsLoggedIn);
				MenuInput.Click(host, "FacebookButton");
				host.RunSeconds(1f);
				MenuInput.Click(host, "ConnectButton");
				// The login is waited for, up to ten seconds, rather than taken as done by the
				// click.
				Assert.True(host.RunUntil(() => FacebookUnityManager.Instance.IsLoggedIn, 10f));
				Assert.Equal(Localization.instance.Get("ID_OPTIONS_LOGOUT"), OptionsMenuManager.Instance.FacebookBtnText.text);
				// Connected: the same button logs out.
				MenuInput.Click(host, "FacebookButton");
				Assert.True(host.RunUntil(() => !FacebookUnityManager.Instance.IsLoggedIn, 10f));
				Assert.Equal(Localization.instance.Get("ID_OPTIONS_FACEBOOK"), OptionsMenuManager.Instance.FacebookBtnText.text);
				MenuInput.Click(host, "OptionsPopup/CloseButton");
				Assert.True(host.RunUntil(() => !OptionsMenuManager.Instance.optionsPopup.gameObject.activeSelf, 5f));
				Assert.DoesNotContain(StandInEngine.LoggedExceptions, e => !(e is Belvinia.ServerUnreachableException));

				host.Dispose();
				// Restarting on the same save folder reloads the stored settings.
				host = Map.MapPlayer.Restart(save);
				Assert.False(SettingsManager.Instance.IsMusicEnabled);
				Assert.False(SettingsManager.Instance.IsSFXEnabled);
				Assert.False(SettingsManager.Instance.IsPushesEnabled);
				Assert.False(OptionsMenuManager.Instance.SFXToggleButton.IsOn);
				Assert.False(Music.isPlaying);
			}
			finally
			{
				host.Dispose();
				Directory.Delete(save, true);
			}
		}
	}
}
