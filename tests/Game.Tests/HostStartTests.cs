using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The program's start through the host: splash, disclaimer, data, the first-run tutorial match.</summary>
	public class HostStartTests
	{
		[Fact]
		public void FreshStartShowsTheDisclaimerThenLoadsDataAndStartsTheTutorialMatch()
		{
			string save = Path.Combine(Path.GetTempPath(), "host-start-" + Guid.NewGuid().ToString("N"));
			StandInEngine.LogToConsole = false;
			using (GameHost host = GameHost.Boot(save, output: TextWriter.Null))
			{
				Assert.Equal("SplashScreenScene", Application.loadedLevelName);
				Assert.True(host.RunUntil(() => PopupsManager.Instance.DisclaimerPopup.gameObject.activeSelf, 10f), "no disclaimer");

				Assert.True(host.RunCommand("click AcceptButton"));
				Assert.True(ParametersManager.Instance.WasDisclaimerAccepted);

				// The first step of the tutorial match: its board and the coach's guide; two taps lead to the first chain.
				Assert.True(host.RunUntil(() => Application.loadedLevelName == "GameplayScene" && UnityEngine.Object.FindObjectOfType<TutorialGuideController>() != null, 30f), "no tutorial match: " + string.Join("\n", StandInEngine.LoggedExceptions));
				Assert.True(SharedManager.Instance.IsGameReadyToLaunch);
				Assert.Equal(0, TutorialManager.Instance.CurrentStep);
				Assert.NotNull(OrbsManager.Instance.Board[5, 6]);
				host.RunCommand("tap");
				host.RunSeconds(2f);
				host.RunCommand("tap");
				host.RunSeconds(2f);
				Assert.Equal(2, TutorialManager.Instance.CurrentStep);
				Assert.Equal(15, TutorialManager.Instance.TutorialHighlightedOrbs.Count);
			}
			StandInEngine.LogToConsole = true;
			Directory.Delete(save, true);
		}
	}
}
