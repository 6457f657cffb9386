using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Tutorial
{
	/// <summary>The first-run tutorial: its match on preset boards, the team's name, and its steps on the map.</summary>
	public class TutorialTests
	{
		static TutorialStepEntity Step
		{
			get { return TutorialManager.Instance.TutorialSteps[Math.Min(TutorialManager.Instance.CurrentStep, TutorialManager.Instance.TutorialSteps.Count - 1)]; }
		}

		/// <summary>Faults, not the offline game's own refusals (no server here).</summary>
		static string Faults()
		{
			return string.Join("\n", StandInEngine.LoggedExceptions.Where(e => !(e is Belvinia.ServerUnreachableException)));
		}

		static string Orb(Orb o)
		{
			return " {CurrentRow=" + o.CurrentRow + ",CurrentColumn=" + o.CurrentColumn + "}";
		}

		/// <summary>A chain of three adjacent orbs (diagonals too) of one colour, as a player picks one on the board.</summary>
		static string AnyChain()
		{
			Orb[,] board = OrbsManager.Instance.Board;
			foreach (Orb first in board)
			{
				List<Orb> chain = new List<Orb> { first };
				while (first != null && chain.Count < 3)
				{
					Orb last = chain[chain.Count - 1];
					Orb next = board.Cast<Orb>().FirstOrDefault(o => o != null && !chain.Contains(o) && o.Color == first.Color
						&& OrbsManager.Instance.DistanceBetweenOrbs(last, o) == 1);
					if (next == null)
					{
						break;
					}
					chain.Add(next);
				}
				if (chain.Count == 3)
				{
					return "drag" + string.Concat(chain.Select(Orb));
				}
			}
			return "# no chain";
		}

		/// <summary>One move of a player who follows the coach: taps on through his words, drags the path he
		/// highlights, uses the boost he points at; else drags any chain when the board takes one.</summary>
		static void Move(GameHost host)
		{
			bool inTutorial = !TutorialManager.Instance.TutorialIsCompleted;
			if (inTutorial && Step.Condition == TutorialStepCondition.Wait)
			{
				host.RunCommand("tap");
			}
			else if (OrbsManager.Instance != null && OrbsManager.Instance.IsControlsAvailable)
			{
				if (inTutorial && Step.Condition == TutorialStepCondition.UseBoost1)
				{
					host.RunCommand("click powerUpButtons0");
				}
				else if (inTutorial && Step.Condition == TutorialStepCondition.FinishMovingOrb && TutorialManager.Instance.TutorialHighlightedOrbs != null)
				{
					host.RunCommand("drag" + string.Concat(TutorialManager.Instance.TutorialHighlightedOrbs.Select(Orb)));
				}
				else
				{
					host.RunCommand(AnyChain());
				}
			}
			host.RunSeconds(1.5f);
		}

		/// <summary>Plays (see Move) until the condition holds.</summary>
		static bool Play(GameHost host, Func<bool> until, float seconds)
		{
			for (float t = 0; t < seconds && !until(); t += 1.5f)
			{
				Move(host);
			}
			return until();
		}

		/// <summary>A finger on the item the coach points at.</summary>
		static void Touch(GameHost host, Component c)
		{
			Assert.True(c.GetComponent<tk2dUIItem>().SimulateClick(), c.name + " takes no touch");
			host.RunSeconds(1f);
		}

		/// <summary>From the map: the stadium's match intro, kick-off, the coin, the match to its results, closed.</summary>
		static void PlayStadium(GameHost host, int stadium)
		{
			Assert.True(host.RunCommand("click Stadium" + stadium + "/DotSprite"));
			host.RunSeconds(1f);
			Assert.True(host.RunCommand("click MatchIntroMenuManager/kickOffButton"));
			Assert.True(host.RunUntil(() => Application.loadedLevelName == "GameplayScene" && host.Find("Coin01") != null, 15f), "no coin toss: " + Faults());
			host.RunSeconds(1f);
			host.RunCommand("click Coin01");
			Assert.True(Play(host, () => Application.loadedLevelName == "MapScene", 240f), "stadium " + stadium + " not played to the end, step " + TutorialManager.Instance.CurrentStep + ": " + Faults());
			Assert.True(host.RunUntil(() => ResultsPopupController.Instance.IsVisible, 10f), "no results: " + Faults());
			host.RunSeconds(3f);
			Assert.True(host.RunCommand("click ContinueButton"));
			host.RunSeconds(2f);
		}

		[Fact]
		public void FirstRunTutorialMatchEndsOnTheMapWithTheTeamNamedAndARestartStartsThere()
		{
			string save = TestGame.NewSaveFolder();
			StandInEngine.LogToConsole = false;
			using (GameHost host = TestGame.BootFresh(save))
			{
				Assert.True(host.RunUntil(() => Application.loadedLevelName == "GameplayScene" && UnityEngine.Object.FindObjectOfType<TutorialGuideController>() != null, 30f), "no tutorial match: " + Faults());

				// The coach's words, his two preset boards (the second scores), then the match to its final whistle.
				Assert.True(Play(host, () => Application.loadedLevelName == "MapScene", 240f), "the tutorial match stops at step " + TutorialManager.Instance.CurrentStep + ": " + Faults());
				Assert.True(ParametersManager.Instance.GetMatchScores(0) > 0);
				Assert.True(Faults() == "", Faults());
				Assert.True(host.RunUntil(() => ResultsPopupController.Instance.IsVisible, 10f), "no results: " + Faults());
				host.RunSeconds(3f);
				Assert.True(host.RunCommand("click ContinueButton"));

				// The coach's words on the map, then the team's name on the keyboard, confirmed.
				Assert.True(Play(host, () => Step.Condition == TutorialStepCondition.ChooseName, 30f), "no name asked, step " + TutorialManager.Instance.CurrentStep + ": " + Faults());
				host.RunSeconds(1f);
				host.RunCommand("type Tutors");
				Assert.True(host.RunUntil(() => PopupsManager.Instance.GenericConfirmationPopup.gameObject.activeSelf, 5f));
				Assert.True(host.RunCommand("click GenericConfirmationConfirmBtn"));
				host.RunSeconds(1f);

				Assert.Equal(20, SaveLoadManager.Instance.GetInt("TutorialStepPrefix", -1));
				Assert.Equal("Tutors", SaveLoadManager.Instance.GetString("Save_TeamName", ""));
				Assert.Equal("MapScene", Application.loadedLevelName);
				Assert.True(Faults() == "", Faults());
			}

			// Started again: straight onto the map, the tutorial going on from the saved step.
			using (GameHost again = GameHost.Boot(save, output: TextWriter.Null))
			{
				Assert.True(again.RunUntil(() => Application.loadedLevelName == "MapScene" && SharedManager.Instance.IsGameReadyToLaunch, 30f), "not on the map: " + Faults());
				again.RunSeconds(2f);
				Assert.Equal("Tutors", SaveLoadManager.Instance.GetString("Save_TeamName", ""));
				Assert.True(TutorialManager.Instance.IsInitialTutorialCompleted);
				Assert.Equal(TutorialStepCondition.ShowMatchPopup, Step.Condition);
				Assert.True(Faults() == "", Faults());
			}
			StandInEngine.LogToConsole = true;
			Directory.Delete(save, true);
		}

		[Fact]
		public void MapTutorialLeadsFromStadium1ThroughShopScoutingSquadAndTrainingToStadium3()
		{
			string save = TestGame.NewSaveFolder();
			StandInEngine.LogToConsole = false;
			using (GameHost host = TestGame.BootOnMap(save, 20))
			{
				// Stadium 1, won by the tutorial's forced score.
				Assert.Equal(TutorialStepCondition.ShowMatchPopup, Step.Condition);
				PlayStadium(host, 1);
				Assert.True(ParametersManager.Instance.GetMatchScores(1) > 0);

				// The shop unlocks; its boost tab; the first boost for free; closed.
				Assert.True(host.RunUntil(() => Step.Condition == TutorialStepCondition.ShowShop, 15f), "step " + TutorialManager.Instance.CurrentStep + ": " + Faults());
				Assert.True(host.RunCommand("click ShopBuilding/BuildingButton"));
				host.RunSeconds(1f);
				Assert.Equal(TutorialStepCondition.ShowShopBoostTab, Step.Condition);
				int shuffles = PowerupsManager.Instance.GetPowerUp(PowerUpType.Shuffle).quantity;
				int gems = ParametersManager.Instance.HardCurrency;
				Assert.True(host.RunCommand("click tabsButtons4"));
				host.RunSeconds(1f);
				Assert.True(host.RunCommand("click BuyButtonTutorial"));
				host.RunSeconds(1f);
				Assert.Equal(shuffles + 1, PowerupsManager.Instance.GetPowerUp(PowerUpType.Shuffle).quantity);
				Assert.Equal(gems, ParametersManager.Instance.HardCurrency);
				Assert.Equal(TutorialStepCondition.HideShopPopup, Step.Condition);
				Assert.True(host.RunCommand("click ShopCloseButton"));
				host.RunSeconds(1f);

				// Stadium 2, where the coach has the boost used.
				Assert.True(Play(host, () => Step.Condition == TutorialStepCondition.ShowMatchPopup, 10f));
				host.RunSeconds(4f);
				PlayStadium(host, 2);
				Assert.True(TutorialManager.Instance.CurrentStep > TutorialManager.Instance.TutorialSteps.FindIndex(s => s.Condition == TutorialStepCondition.Boost1_AnimationFinished), "step " + TutorialManager.Instance.CurrentStep + ": " + Faults());

				// The scouting building unlocks with a silver pass to use: a player drawn into the squad.
				Assert.True(host.RunUntil(() => Step.Condition == TutorialStepCondition.ShowScoutingPassPopup, 15f), "step " + TutorialManager.Instance.CurrentStep + ": " + Faults());
				int squad = FormationManager.Instance.GlobalInventory.Count;
				Assert.True(host.RunCommand("click NewPlayersBuilding/BuildingButton"));
				host.RunSeconds(1f);
				Assert.Equal(TutorialStepCondition.UseScoutingSilverPass, Step.Condition);
				Assert.True(host.RunCommand("click SilverPass/ActionButton"));
				host.RunSeconds(20f);
				Assert.Equal(squad + 1, FormationManager.Instance.GlobalInventory.Count);
				Assert.Equal(TutorialStepCondition.HideScoutingPass, Step.Condition);
				Assert.True(host.RunCommand("click NewPlayersController/Popup/CloseButton"));

				// The squad building unlocks: the coach's empty place on the pitch, the first player of the list, swapped in.
				Assert.True(host.RunUntil(() => Step.Condition == TutorialStepCondition.ShowSquadManagementPopup, 15f), "step " + TutorialManager.Instance.CurrentStep + ": " + Faults());
				Assert.True(host.RunCommand("click SquadBuilding/BuildingButton"));
				host.RunSeconds(2f);
				SquadController squadMenu = MapMenuManager.Instance.Squad;
				Touch(host, squadMenu.FieldController.PitchLanes[(int)GameGlobals.OrbColorToPitchPosition(OrbColor.Green)].ContainerSecondary.GetComponentInChildren<SquadEmptyMiniPortraitController>());
				Assert.Equal(TutorialStepCondition.SelectSquadManagementPlayerToSwap, Step.Condition);
				SwapPlayerDetailsUIController first = squadMenu.SwapPlayersController.SquadList[0];
				Touch(host, first);
				Touch(host, first.ButtonAccept.transform);
				Assert.Contains(FormationManager.Instance.GetSelectedFormation.Players.Values, line => line.Any(p => p.ID == first.entity.ID));
				Assert.Equal(TutorialStepCondition.HideSquadManagementPopup, Step.Condition);
				Assert.True(host.RunCommand("click SquadController/Popup/CloseButton"));
				host.RunSeconds(1f);

				// The training ground unlocks: the coach's player trained with the card he points at, his new skill shown.
				Assert.True(Play(host, () => Step.Condition == TutorialStepCondition.ShowTrainingGroundPopup, 15f), "step " + TutorialManager.Instance.CurrentStep + ": " + Faults());
				Assert.True(host.RunCommand("click TrainingGroundsBuilding/BuildingButton"));
				host.RunSeconds(2f);
				TrainingGroundController training = TrainingGroundController.Instance;
				Assert.Equal(TutorialStepCondition.ShowTrainingGroundPlayerToTrain, Step.Condition);
				PlayerEntity trained = training.FirstItemOnTrainingList.entity;
				Touch(host, training.FirstItemOnTrainingList.ButtonTrain);
				Touch(host, training.FirstItemToSacrifice);
				Assert.Equal(TutorialStepCondition.StartTrainingEvolvePlayer, Step.Condition);
				Touch(host, training.selectedPlayer.ButtonTrainWithCost);
				Assert.True(host.RunUntil(() => Step.Condition == TutorialStepCondition.ShowPlayerSkillPopup, 40f), "step " + TutorialManager.Instance.CurrentStep + ": " + Faults());
				Assert.Contains(FormationManager.Instance.GlobalInventory.Values, p => p.DataID == trained.DataID && p.CurrentStars > trained.CurrentStars);
				Assert.True(host.RunCommand("press SkillBtn"));
				host.RunSeconds(1f);
				Assert.Equal(TutorialStepCondition.ClosePlayerSkillPopup, Step.Condition);
				Assert.True(host.RunCommand("release SkillBtn"));
				host.RunSeconds(1f);

				// The achievements building unlocks; stadium 3 opens, and its match intro ends the tutorial.
				Assert.True(Play(host, () => Step.Condition == TutorialStepCondition.ShowMatchPopup, 20f), "step " + TutorialManager.Instance.CurrentStep + ": " + Faults());
				host.RunSeconds(4f);
				Assert.True(host.RunCommand("click Stadium3/DotSprite"));
				host.RunSeconds(1f);
				Assert.True(TutorialManager.Instance.TutorialIsCompleted);
				Assert.Equal(TutorialManager.Instance.TutorialSteps.Count - 1, SaveLoadManager.Instance.GetInt("TutorialStepPrefix", -1));
				Assert.Equal(3, SharedManager.Instance.CurrentMapData.ID);
				Assert.True(Faults() == "", Faults());
			}
			StandInEngine.LogToConsole = true;
			Directory.Delete(save, true);
		}
	}
}
