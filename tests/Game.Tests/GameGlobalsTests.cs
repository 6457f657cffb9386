/*
 * Tests GameGlobals' rules for match objectives, map requirements, rewards, random players, player
 * ids and id/name conversions, each class sharing the world that GameGlobalsWorld builds. Its
 * constructor resets StandInEngine, points persistent data at a fresh temp folder, wakes the
 * managers as components, stores and loads small settings, player and nationality tables, and only
 * then stores a six-player inventory and calls Fm.Init, whose entries name IDs from the player
 * table. xUnit builds a new instance for each test, so every test gets its own world, and Dispose
 * resets the engine and removes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// A small world for GameGlobals' rules, set up through the game's own classes: managers woken on
	/// game objects, data tables stored and loaded as the game does (JSONCache), the starting
	/// inventory turned into a squad by FormationManager.Init.
	/// </summary>
	public abstract class GameGlobalsWorld : IDisposable
	{
		/// <summary>
		/// A GUID in "N" format (32 hex digits, no dashes) gives each instance its own save folder,
		/// so no two tests share stored data.
		/// </summary>
		private readonly string dir = Path.Combine(Path.GetTempPath(), "gg-test-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Kept so tests reach the inventory and the selected formation without going through a
		/// singleton.
		/// </summary>
		protected FormationManager Fm;

		// id, stars, evolution range, nationality, stats per evolution (GK, MidDef, MidOff, Stamina, Def, Off), skill
		private static string Player(string id, int stars, string nation, string skill, params int[][] data)
		{
			// Each stat array becomes one entry of Data, and the same skill ID is written into
			// every entry; doubled braces are literal braces in string.Format.
			string evos = string.Join(",", data.Select(s => string.Format(
				"{{\"Goalkeeping\":{0},\"MidFieldDefense\":{1},\"MidFieldOffense\":{2},\"Stamina\":{3},\"Defense\":{4},\"Offense\":{5},\"PassivePowerSkill\":\"{6}\"}}",
				s[0], s[1], s[2], s[3], s[4], s[5], skill)));
			// EvolutionRange is the number of stat arrays minus one: DEF2, given two arrays, gets
			// 1 and every other player gets 0. The Name reuses the ID.
			return string.Format("{{\"ID\":\"{0}\",\"Nationality\":\"{1}\",\"StartingStars\":{2},\"EvolutionRange\":{3},\"Gender\":1,\"SkinColor\":0,\"Name\":\"{0}\",\"Data\":[{4}]}}",
				id, nation, stars, data.Length - 1, evos);
		}

		/// <summary>
		/// Builds a chance table keyed by star count from the position of each argument, e.g.
		/// Stars(0, 1, 0, 0, 0, 0) gives {"1star":0,"2star":1,...,"6star":0}, putting every chance
		/// on two stars.
		/// </summary>
		private static string Stars(params int[] chances)
		{
			// i + 1 makes the keys one-based, so the first argument is the one-star chance.
			return "{" + string.Join(",", chances.Select((c, i) => string.Format("\"{0}star\":{1}", i + 1, c))) + "}";
		}

		protected GameGlobalsWorld()
		{
			// Clears engine state left by any earlier world before this instance's folder becomes
			// the persistent data path.
			StandInEngine.Reset();
			StandInEngine.SetPersistentDataPath(dir);
			// Sound and music flags are stored before any manager is woken.
			SaveLoadManager.Instance.SetBool("SFXEnabled", false);
			SaveLoadManager.Instance.SetBool("MusicEnabled", false);
			// Each manager is woken by AddComponent on its own GameObject; the tests later reach
			// them through their Instance properties.
			new GameObject("Settings").AddComponent<SettingsManager>();
			new GameObject("Audio").AddComponent<AudioManager>();
			new GameObject("Swrve").AddComponent<SwrveManager>();
			new GameObject("Parameters").AddComponent<ParametersManager>();
			new GameObject("Shared").AddComponent<SharedManager>();
			new GameObject("Xp").AddComponent<XpLevelManager>();
			new GameObject("Energy").AddComponent<EnergyManager>();
			new GameObject("PvpEnergy").AddComponent<PvpEnergyManager>();
			// Kept in a local so Initialize can run only after the settings table, with its
			// powerup list, is loaded.
			PowerupsManager powerups = new GameObject("Powerups").AddComponent<PowerupsManager>();
			Fm = new GameObject("Formation").AddComponent<FormationManager>();

			// Five powerup types, each unlocked at level 1 for a cost of 5, in the order the
			// conversion test expects to map to PowerUpType 0 to 4.
			string powerupTypes = string.Join(",", new[] { "b_reshuffle", "b_extime", "b_magic", "b_freekick", "b_injury" }
				.Select(t => "{\"pu_type\":\"" + t + "\",\"pu_unlocklevel\":1,\"pu_cost\":5}"));
			// Every chance on one star, used for all five days of YARules.
			string day = Stars(1, 0, 0, 0, 0, 0);
			// Bronze and Silver put every chance on two stars and Gold on one, which the
			// random-player test checks. NonSkillDamages runs 10 to 60 by star: for the three-star
			// DEF2 and 3, the expected 90 is the third entry, 30, times 3.
			SettingsData.StoreData("{\"ScoutingPassRules\":{\"EvolvePotentialChance_0\":1,\"EvolvePotentialChance_1\":0,\"EvolvePotentialChance_2\":0,"
				+ "\"Bronze\":" + Stars(0, 1, 0, 0, 0, 0) + ",\"Silver\":" + Stars(0, 1, 0, 0, 0, 0) + ",\"Gold\":" + Stars(1, 0, 0, 0, 0, 0) + "},"
				+ "\"YARules\":{\"day1\":" + day + ",\"day2\":" + day + ",\"day3\":" + day + ",\"day4\":" + day + ",\"day5\":" + day + "},"
				+ "\"NonSkillDamages\":" + Stars(10, 20, 30, 40, 50, 60) + ",\"Powerups\":[" + powerupTypes + "]}");
			// Reads back the text StoreData just wrote, the way the game loads its cached tables.
			SettingsData.LoadData();
			powerups.Initialize();

			// Seven rows: five one-star English players and two two-star Brazilians. DEF2's second
			// evolution has Defense 60 and MidFieldDefense 25, the major and minor stats the
			// player test expects; MIDOFF1 alone carries IronHands.
			PlayersData.StoreData("[" + string.Join(",",
				Player("GK1", 1, "England", "", new[] { 40, 0, 0, 200, 0, 0 }),
				Player("DEF1", 1, "England", "", new[] { 0, 10, 0, 180, 30, 0 }),
				Player("MIDDEF1", 1, "England", "", new[] { 0, 35, 0, 170, 5, 0 }),
				Player("MIDOFF1", 1, "England", "IronHands", new[] { 0, 0, 33, 160, 0, 8 }),
				Player("ATT1", 1, "England", "", new[] { 0, 0, 12, 150, 0, 45 }),
				Player("DEF2", 2, "Brazil", "", new[] { 0, 20, 0, 190, 50, 0 }, new[] { 0, 25, 0, 200, 60, 0 }),
				Player("ATT2", 2, "Brazil", "", new[] { 0, 0, 0, 190, 0, 60 })) + "]");
			PlayersData.LoadData();
			// A single nationality row for England with one male and one female name and one
			// non-zero ethnicity weight; the conversion test expects Yellow_Male for England.
			NationalitiesNamesData.StoreData("[{\"nationality\":\"England\",\"males\":[{\"name\":\"A\"}],\"females\":[{\"name\":\"B\"}],"
				+ "\"ethnicities\":[{\"probability\":0},{\"probability\":0},{\"probability\":0},{\"probability\":5},{\"probability\":0}]}]");
			NationalitiesNamesData.LoadData();

			// ATT2 is left out, so DEF2 is the only Brazilian in the squad:
			// AtLeastXPlayersFromCountry holds for one Brazilian and fails for two.
			string[] squad = { "GK1", "DEF1", "MIDDEF1", "MIDOFF1", "ATT1", "DEF2" };
			// Inventory IDs run 1 to 6 by position; the id test needs new players to avoid them.
			// MIDOFF1 keeps IronHands here too, so the squad has a passive skill.
			Fm.StoreData("{\"Inventory\":[" + string.Join(",", squad.Select((id, i) => string.Format(
				"{{\"DataID\":\"{0}\",\"EvolutionLevel\":0,\"EvolutionProgress\":0,\"Skill\":\"{1}\",\"ID\":{2}}}", id, id == "MIDOFF1" ? "IronHands" : "", i + 1))) + "]}");
			Fm.Init();
		}

		public void Dispose()
		{
			// Leaves the engine empty for whichever world is built next.
			StandInEngine.Reset();
			// A folder that cannot be removed is ignored rather than failing a test that already
			// passed.
			try { Directory.Delete(dir, true); } catch (IOException) { }
		}
	}

	public class GameGlobalsObjectiveTests : GameGlobalsWorld
	{
		/// <summary>
		/// The scores and skill counter are written into SharedManager before the check, so each
		/// call overwrites what the previous one left.
		/// </summary>
		private static bool Reached(EnumObjectives type, int param, int player, int opponent, int skills)
		{
			SharedManager.Instance.LastMatchPlayerScore = player;
			SharedManager.Instance.LastMatchOpponentScore = opponent;
			SharedManager.Instance.PlayerSpecialSkillUsedCounter = skills;
			return GameGlobals.MapObjectiveReached(new MapObjectiveEntity(type, param), null, true);
		}

		/// <summary>
		/// EndWithDifferenceOfXGoals with 2: 3-1 has a difference of 2 and is reached, 2-1 is not.
		/// ScoreAtLeastXGoals with 3 is reached at 3-5, so only the player's own goals count, even
		/// in a loss.
		/// </summary>
		[Theory]
		[InlineData(EnumObjectives.WinTheMatch, 0, 2, 1, 0, true)]
		[InlineData(EnumObjectives.WinTheMatch, 0, 1, 1, 0, false)]
		[InlineData(EnumObjectives.WinTheQuickMatch, 0, 1, 0, 0, true)]
		[InlineData(EnumObjectives.WinTheQuickMatch, 0, 0, 1, 0, false)]
		[InlineData(EnumObjectives.DontLoseAGoal, 0, 0, 0, 0, true)]
		[InlineData(EnumObjectives.DontLoseAGoal, 0, 3, 1, 0, false)]
		[InlineData(EnumObjectives.EndWithDifferenceOfXGoals, 2, 3, 1, 0, true)]
		[InlineData(EnumObjectives.EndWithDifferenceOfXGoals, 2, 2, 1, 0, false)]
		[InlineData(EnumObjectives.DontUsePlayerSpecialSkills, 0, 0, 0, 0, true)]
		[InlineData(EnumObjectives.DontUsePlayerSpecialSkills, 0, 0, 0, 1, false)]
		[InlineData(EnumObjectives.UnleashSpecialSkillXTimes, 2, 0, 0, 2, true)]
		[InlineData(EnumObjectives.UnleashSpecialSkillXTimes, 2, 0, 0, 1, false)]
		[InlineData(EnumObjectives.ScoreAtLeastXGoals, 3, 3, 5, 0, true)]
		[InlineData(EnumObjectives.ScoreAtLeastXGoals, 3, 2, 0, 0, false)]
		[InlineData(EnumObjectives.DrawTheMatch, 0, 2, 2, 0, true)]
		[InlineData(EnumObjectives.DrawTheMatch, 0, 2, 1, 0, false)]
		public void Objective_is_reached_by_the_match_result(EnumObjectives type, int param, int player, int opponent, int skills, bool reached)
		{
			Assert.Equal(reached, Reached(type, param, player, opponent, skills));
		}

		[Fact]
		public void A_forced_result_wins_and_only_conceded_goals_or_used_skills_stay_failed()
		{
			// The two-argument call takes its result from the flag whatever the scores: true
			// passes a draw objective and false fails it.
			Assert.True(GameGlobals.MapObjectiveReached(new MapObjectiveEntity(EnumObjectives.DrawTheMatch, 0), true));
			Assert.False(GameGlobals.MapObjectiveReached(new MapObjectiveEntity(EnumObjectives.DrawTheMatch, 0), false));
			Assert.False(GameGlobals.IsObjectivePassableOnceFailed(EnumObjectives.DontLoseAGoal));
			Assert.False(GameGlobals.IsObjectivePassableOnceFailed(EnumObjectives.DontUsePlayerSpecialSkills));
			Assert.True(GameGlobals.IsObjectivePassableOnceFailed(EnumObjectives.WinTheMatch));
			// The expected text is the localized format string with 3 put in its placeholder.
			Assert.Equal(string.Format(Localization.instance.Get("ID_OBJECTIVE_SCORE_AT_LEAST_X_GOALS"), 3), GameGlobals.MapObjectiveToString(new MapObjectiveEntity(EnumObjectives.ScoreAtLeastXGoals, 3)));
		}
	}

	public class GameGlobalsRequirementTests : GameGlobalsWorld
	{
		private static bool Reached(EnumRequirements type, int p1, int p2 = 0)
		{
			return GameGlobals.MapRequirementReached(new MapRequirementEntity(type, p1, p2));
		}

		[Fact]
		public void Each_requirement_is_checked_on_the_selected_formation()
		{
			// Thresholds are read from the selected formation, so the checks below hold for
			// whatever totals the squad has.
			Formation f = Fm.GetSelectedFormation;
			int skill = Fm.GetFormationSkillValue(f);
			int stamina = Fm.GetFormationStaminaValue(f);
			int defense = Fm.GetFormationStatVale(f, PlayerStats.Defense);
			int players = f.Players.Values.Sum(l => l.Count);

			Assert.True(Reached(EnumRequirements.BeLevelXOrAbove, 1));
			Assert.False(Reached(EnumRequirements.BeLevelXOrAbove, 2));
			Assert.True(Reached(EnumRequirements.AtLeastXPlayersFromCountry, (int)EnumNationality.Brazil, 1));
			Assert.False(Reached(EnumRequirements.AtLeastXPlayersFromCountry, (int)EnumNationality.Brazil, 2));
			// Fails while DEF2 is Brazilian; the loop below makes everyone English and it then
			// holds.
			Assert.False(Reached(EnumRequirements.WholeSquadFromCountry, (int)EnumNationality.England));
			// Above and Below are strict: a threshold one under the total passes, the total itself
			// fails.
			Assert.True(Reached(EnumRequirements.TotalSquadSkillAboveX, skill - 1));
			Assert.False(Reached(EnumRequirements.TotalSquadSkillAboveX, skill));
			Assert.True(Reached(EnumRequirements.TotalSquadSkillBelowX, skill + 1));
			Assert.False(Reached(EnumRequirements.TotalSquadSkillBelowX, skill));
			Assert.True(Reached(EnumRequirements.TotalSquadStaminaAboveX, stamina - 1));
			Assert.False(Reached(EnumRequirements.TotalSquadStaminaAboveX, stamina));
			Assert.True(Reached(EnumRequirements.TotalSquadStaminaBelowX, stamina + 1));
			Assert.False(Reached(EnumRequirements.TotalSquadStaminaBelowX, stamina));
			Assert.True(Reached(EnumRequirements.TotalPowerSkillXAboveY, (int)PlayerStats.Defense, defense - 1));
			Assert.False(Reached(EnumRequirements.TotalPowerSkillXAboveY, (int)PlayerStats.Defense, defense));
			Assert.True(Reached(EnumRequirements.TotalPowerSkillXBelowY, (int)PlayerStats.Defense, defense + 1));
			Assert.False(Reached(EnumRequirements.TotalPowerSkillXBelowY, (int)PlayerStats.Defense, defense));
			// The four star checks together bracket the squad between one and two stars.
			Assert.True(Reached(EnumRequirements.OnlyXStarPlayersAndAbove, 1));
			Assert.False(Reached(EnumRequirements.OnlyXStarPlayersAndAbove, 2));
			Assert.True(Reached(EnumRequirements.OnlyXStarPlayersAndBelow, 2));
			Assert.False(Reached(EnumRequirements.OnlyXStarPlayersAndBelow, 1));
			// Exactly one player, DEF2, has two stars or more, so one passes and two fails.
			Assert.True(Reached(EnumRequirements.XPlayersWithYStarsOrAbove, 1, 2));
			Assert.False(Reached(EnumRequirements.XPlayersWithYStarsOrAbove, 2, 2));
			Assert.True(Reached(EnumRequirements.XPlayersWithYStarsOrBelow, players - 1, 1));
			Assert.False(Reached(EnumRequirements.XPlayersWithYStarsOrBelow, players, 1));
			// The Defending slots hold two players, the Offense slots do not.
			Assert.True(Reached(EnumRequirements.FormationWith2OnXPosition, (int)PitchPosition.Defending));
			Assert.False(Reached(EnumRequirements.FormationWith2OnXPosition, (int)PitchPosition.Offense));
			Assert.True(Reached(EnumRequirements.AtLeast1PlayerWithAPassiveSkill, 0));

			// The formation's entities are changed in place, so the later checks see English
			// players with no skill.
			foreach (PlayerEntity p in f.Players.Values.SelectMany(l => l))
			{
				p.Nationality = EnumNationality.England;
				p.Skill = PlayerSkillType.None;
			}
			Assert.True(Reached(EnumRequirements.WholeSquadFromCountry, (int)EnumNationality.England));
			Assert.False(Reached(EnumRequirements.AtLeast1PlayerWithAPassiveSkill, 0));
		}
	}

	public class GameGlobalsRewardAndPlayerTests : GameGlobalsWorld
	{
		[Fact]
		public void Each_reward_lands_in_its_store()
		{
			ParametersManager pm = ParametersManager.Instance;
			// Starting amounts are read first so the checks compare increases rather than fixed
			// values.
			int coins = pm.SoftCurrency, gems = pm.HardCurrency, tickets = PvpEnergyManager.Instance.PVPEnergy, energy = EnergyManager.Instance.Energy;
			int players = Fm.GlobalInventory.Count;

			GameGlobals.AddReward(EnumRewards.Coins, 100);
			GameGlobals.AddReward(EnumRewards.Diamonds, 5);
			GameGlobals.AddReward(EnumRewards.PvpTicket, 2);
			GameGlobals.AddReward(EnumRewards.Energy, 3);
			GameGlobals.AddReward(EnumRewards.ScoutingBronze, 1);
			GameGlobals.AddReward(EnumRewards.ScoutingSilver, 2);
			GameGlobals.AddReward(EnumRewards.ScoutingGold, 3);
			// Relies on Boost1 to Boost5 being consecutive: each boost gets its offset plus one, 1
			// to 5.
			for (EnumRewards boost = EnumRewards.Boost1; boost <= EnumRewards.Boost5; boost++)
			{
				GameGlobals.AddReward(boost, 1 + (boost - EnumRewards.Boost1));
			}
			GameGlobals.AddReward(EnumRewards.Player, 1);

			Assert.Equal(coins + 100, pm.SoftCurrency);
			Assert.Equal(gems + 5, pm.HardCurrency);
			Assert.Equal(tickets + 2, PvpEnergyManager.Instance.PVPEnergy);
			Assert.Equal(energy + 3, EnergyManager.Instance.Energy);
			Assert.Equal(new[] { 1, 2, 3 }, new[] { pm.ScoutingBronzeCurrency, pm.ScoutingSilverCurrency, pm.ScoutingGoldCurrency });
			// Powerup quantities are compared as absolute values, not increases.
			Assert.Equal(new[] { 1, 2, 3, 4, 5 }, Enumerable.Range(0, 5).Select(i => PowerupsManager.Instance.GetPowerUp((PowerUpType)i).quantity));
			Assert.Equal(players + 1, Fm.GlobalInventory.Count);
		}

		[Fact]
		public void A_random_player_has_a_star_count_the_pass_can_give()
		{
			// Creation is random, so it is repeated; every chance sits on one star count, so each
			// draw must match.
			for (int i = 0; i < 10; i++)
			{
				PlayerEntity bronze = GameGlobals.CreateRandomedEntity(ScoutingPassRarity.Bronze, false);
				Assert.Equal(2, bronze.StartingStars);
				Assert.Equal(ScoutingPassRarity.Bronze, bronze.Rarity);
				PlayerEntity gold = GameGlobals.CreateRandomedEntity(ScoutingPassRarity.Gold, false);
				Assert.Equal(1, gold.StartingStars);
				Assert.Equal(1, gold.CurrentStars);
			}
			// Zero stars and evolution zero still give a one-star player.
			Assert.Equal(1, GameGlobals.CreateRandomEntityBasingOnStarsAndEvolution(0, 0).StartingStars);
		}

		[Fact]
		public void New_players_get_ids_no_other_player_has()
		{
			HashSet<int> ids = new HashSet<int>(Fm.GlobalInventory.Keys);
			for (int i = 0; i < 4; i++)
			{
				// Alternates random Silver players with DEF2 created by ID, and each must bring an
				// id not yet seen.
				PlayerEntity p = i % 2 == 0 ? GameGlobals.CreateRandomedEntity(ScoutingPassRarity.Silver, true) : GameGlobals.CreateEntityBasingOnID("DEF2", true, 1);
				Assert.True(ids.Add(p.ID));
				// Adding the player to the inventory makes its id one the next creation must
				// avoid.
				GameGlobals.AddNewPlayerToInventory(p);
			}
			Assert.True(ids.Add(GameGlobals.GetNewPlayerID(true)));
			Assert.DoesNotContain(GameGlobals.GetNewPlayerID(), ids);

			// After a reload the inventory holds the six starting players and the four added, 10,
			// one fewer than the 11 ids seen, since the id from GetNewPlayerID(true) never got a
			// player.
			Fm.ReinitializeFormationManager();
			Assert.Equal(ids.Count - 1, Fm.GlobalInventory.Count);
		}

		[Fact]
		public void Players_get_their_stats_colours_and_damage_from_the_data()
		{
			// DEF2 starts with two stars; at evolution 1 it has three.
			PlayerEntity def = GameGlobals.CreateEntityBasingOnID("DEF2", false, 1);
			Assert.Equal(3, def.CurrentStars);
			Assert.Equal(new OrbColorStat { Orb = OrbColor.Green, Value = 60 }, def.MajorStat);
			Assert.Equal(new OrbColorStat { Orb = OrbColor.Blue, Value = 25 }, def.MinorStat);
			Assert.Equal(90, GameGlobals.CalculateNonSkillDamage(3, def));
			Assert.Equal(PlayerSkillType.IronHands, GameGlobals.CreateEntityBasingOnID("MIDOFF1").Skill);
		}
	}

	public class GameGlobalsConversionTests : GameGlobalsWorld
	{
		[Theory]
		[InlineData("pt_coins", EnumRewards.Coins)]
		[InlineData("pt_diamond", EnumRewards.Diamonds)]
		[InlineData("pt_pvpticket", EnumRewards.PvpTicket)]
		[InlineData("b_reshuffle", EnumRewards.Boost1)]
		[InlineData("b_extime", EnumRewards.Boost2)]
		[InlineData("b_magic", EnumRewards.Boost3)]
		[InlineData("b_freekick", EnumRewards.Boost4)]
		[InlineData("b_injury", EnumRewards.Boost5)]
		[InlineData("pl_player", EnumRewards.Player)]
		[InlineData("pt_xp", EnumRewards.Experience)]
		[InlineData("sp_bronze", EnumRewards.ScoutingBronze)]
		[InlineData("sp_silver", EnumRewards.ScoutingSilver)]
		[InlineData("sp_gold", EnumRewards.ScoutingGold)]
		[InlineData("pt_energy", EnumRewards.Energy)]
		[InlineData("Diamonds", EnumRewards.Diamonds)]
		public void Reward_ids_of_the_data_files(string id, EnumRewards type)
		{
			Assert.Equal(type, GameGlobals.IDToRewardType(id));
		}

		[Fact]
		public void Ids_and_names_of_the_data_files_convert_both_ways()
		{
			string[] powerups = { "b_reshuffle", "b_extime", "b_magic", "b_freekick", "b_injury" };
			for (int i = 0; i < powerups.Length; i++)
			{
				Assert.Equal((PowerUpType)i, GameGlobals.PowerupTypeStringToEnum(powerups[i]));
			}
			// Every skill type converts to its ID and back; the empty ID gives None.
			for (PlayerSkillType t = 0; t < PlayerSkillType.Count; t++)
			{
				Assert.Equal(t, GameGlobals.IDToSkillType(GameGlobals.SkillTypeToID(t), null));
			}
			Assert.Equal(PlayerSkillType.None, GameGlobals.IDToSkillType("", null));
			Assert.Equal(PlayerSkillType.None, GameGlobals.IDToSkillType(GameGlobals.SkillTypeToID(PlayerSkillType.None), null));
			for (EnumNationality n = 0; n < EnumNationality.Count; n++)
			{
				Assert.Equal(n, GameGlobals.StringToNationality(n.ToString()));
			}
			Assert.Equal(SkinColor.Yellow_Male, GameGlobals.NationalityToSkinColor(EnumNationality.England));
			Assert.Equal(3, GameGlobals.BodyPartStringToInt("3"));
			// A body-part name yields the number inside it, "chara_012_ha" giving 12, as a bare
			// "3" gives 3.
			Assert.Equal(12, GameGlobals.BodyPartStringToInt("chara_012_ha"));
			// Every pitch position survives the trip to an orb color and back, and to its best
			// stat and back.
			for (PitchPosition p = 0; p < PitchPosition.Count; p++)
			{
				Assert.Equal(p, GameGlobals.OrbColorToPitchPosition(GameGlobals.PitchPositionToOrbColor(p)));
				Assert.Equal(p, GameGlobals.PlayerStatToBestPitchPosition(GameGlobals.PitchPositionToBestValuableStat(p)));
			}
			Assert.Equal(OrbColor.White, GameGlobals.PlayerStatToOrbColor(PlayerStats.Stamina));
		}
	}
}
