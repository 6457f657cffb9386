/*
 * Checks that coins, gems, XP and level, the unlocked map index, the tutorial step, the music and
 * sound settings, the squad and the selected formation all come back unchanged after the game is
 * shut and booted again from the same save folder. The first host changes some of these through
 * the QA panel and the options popup, then snapshots everything with State. The second host takes
 * a fresh snapshot and compares it with the first, and also checks the HUD labels against the
 * loaded currencies.
 */
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Services
{
	/// <summary>Coins, gems, squad, progress and settings survive a restart.</summary>
	public class SaveLoadTests
	{
		/// <summary>
		/// Joins every field into one pipe-separated string. The inventory is ordered by key first,
		/// so equal squads give equal strings whatever the dictionary's own order is.
		/// </summary>
		static string State()
		{
			return string.Join("|", ParametersManager.Instance.SoftCurrency, ParametersManager.Instance.HardCurrency, XpLevelManager.Instance.Xp,
				XpLevelManager.Instance.Level, ParametersManager.Instance.CurrentlyUnlockedMapIndex, TutorialManager.Instance.CurrentStep,
				SettingsManager.Instance.IsMusicEnabled, SettingsManager.Instance.IsSFXEnabled,
				string.Join(",", FormationManager.Instance.GlobalInventory.OrderBy(p => p.Key).Select(p => PlayerEntity.CreateJSONFromEntity(p.Value))),
				Formation.CreateJSONFromFormation(FormationManager.Instance.GetSelectedFormation.Players));
		}

		[Fact]
		public void WhatThePlayerHasSurvivesARestart()
		{
			string save = TestGame.NewSaveFolder();
			string before;
			using (GameHost host = Map.MapPlayer.OnMap(save, 3, 2))
			{
				Menus.MenuInput.Click(host, "BuyYACloseButton");   // the academy's offer at the start
				// Coins and gems from the QA panel, the music and sounds off in the options.
				Menus.MenuInput.Click(host, "QAAndDebugManager/ShowButton");
				Menus.MenuInput.Click(host, "AddGoldButton");
				Menus.MenuInput.Click(host, "AddDiamondsButton");
				Menus.MenuInput.Click(host, "HideButton");
				Menus.MenuInput.Click(host, "OptionsButton");
				host.RunSeconds(1f);
				Menus.MenuInput.Click(host, "MusicToggleButton");
				Menus.MenuInput.Click(host, "SFXToggleButton");
				Menus.MenuInput.Click(host, "OptionsPopup/CloseButton");
				host.RunSeconds(1f);
				// Taken after the popup closes and before the host is disposed, so the snapshot
				// holds what the restart is expected to bring back.
				before = State();
				Assert.False(SettingsManager.Instance.IsMusicEnabled);
				// The snapshot is passed as the failure message, so a failing check shows every
				// field at once.
				Assert.True(ParametersManager.Instance.SoftCurrency >= 10000 && ParametersManager.Instance.HardCurrency >= 100 && XpLevelManager.Instance.Level == 3
					&& ParametersManager.Instance.CurrentlyUnlockedMapIndex == 2 && FormationManager.Instance.GlobalInventory.Count > 5, before);
			}
			using (GameHost host = Map.MapPlayer.Restart(save))
			{
				Assert.Equal(before, State());
				// Checks the HUD as well as the managers: its labels must show the loaded amounts
				// as plain integers.
				Assert.Equal(ParametersManager.Instance.SoftCurrency.ToString(), HUDManager.Instance.SoftCurrencyLabel.text);
				Assert.Equal(ParametersManager.Instance.HardCurrency.ToString(), HUDManager.Instance.HardCurrencyLabel.text);
				Assert.Empty(StandInEngine.LoggedExceptions.Where(e => !(e is Belvinia.ServerUnreachableException)));
			}
			Directory.Delete(save, true);
		}
	}
}
