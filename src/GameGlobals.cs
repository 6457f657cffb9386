using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// The game's central rules: match start, map objectives and requirements, rewards, player
/// creation and ids, stats, orb colours, conversions between data ids and enums, list sorting and
/// the generated backend credentials.
/// </summary>
public static class GameGlobals
{
	/// <summary>
	/// Debug UI and logs; false in a normal start.
	/// </summary>
	public static bool IsDebugBuild = false;

	/// <summary>
	/// The menu manager of the loaded scene (the MapMenuManager on the map).
	/// </summary>
	public static MonoBehaviour CurrentManager;

	#region Match start

	/// <summary>
	/// Starts a match against the formation in opponentFormationJSON ({"Formation":{...}}); an
	/// empty string plays the bundled default opponent. Without a current map the PvP map is used.
	/// showMatchIntro opens the intro popup (requirements, energy, kick-off); otherwise the
	/// gameplay scene is loaded at once.
	/// </summary>
	public static void StartGame(string opponentFormationJSON, bool showMatchIntro)
	{
		GameManager.OpponentJSONData = opponentFormationJSON;
		GameManager.UseSharedManagerFormation = false;
		if (SharedManager.Instance.CurrentMapData == null)
		{
			SharedManager.Instance.CurrentMapData = MapsData.PVPMapDataEntity;
		}
		startMatch(showMatchIntro);
	}

	/// <summary>
	/// Starts a match against SharedManager.CurrentOpponentsFormation on SharedManager.CurrentMapData,
	/// both set by the caller.
	/// </summary>
	public static void StartGameUsingSharedFormation(bool showMatchIntro)
	{
		GameManager.UseSharedManagerFormation = true;
		startMatch(showMatchIntro);
	}

	public static void StartPVPGameUsingSharedFormation(LadderPlayerEntity opponent)
	{
		GameManager.UseSharedManagerFormation = true;
		MatchIntroMenuManager.Instance.Show(true, opponent, false);
	}

	public static void StartTournamentGameUsingSharedFormation(LadderPlayerEntity opponent)
	{
		GameManager.UseSharedManagerFormation = true;
		MatchIntroMenuManager.Instance.Show(true, opponent, true);
	}

	private static void startMatch(bool showMatchIntro)
	{
		if (showMatchIntro)
		{
			MatchIntroMenuManager.Instance.Show(false, null, false);
		}
		else
		{
			SharedManager.Instance.IsCurrentGamePVP = false;
			SharedManager.Instance.IsCurrentGameTournament = false;
			SharedManager.Instance.CurrentOpponentLadderEntity = null;
			SceneChangeManager.LoadLevel(Constants.GameplaySceneName);
		}
	}

	#endregion

	#region Objectives and requirements

	/// <summary>
	/// A forced result (QA win/lose) wins over the rule. The rule reads the running match in
	/// GameManager, or with fromLastMatchResults the last match kept in SharedManager (the
	/// tutorial's restored results).
	/// </summary>
	public static bool MapObjectiveReached(MapObjectiveEntity objective, bool? forcedResult, bool fromLastMatchResults = false)
	{
		if (forcedResult.HasValue)
		{
			return forcedResult.Value;
		}

		int playerScore, opponentScore, skillsUsed;
		if (fromLastMatchResults)
		{
			playerScore = SharedManager.Instance.LastMatchPlayerScore;
			opponentScore = SharedManager.Instance.LastMatchOpponentScore;
			skillsUsed = SharedManager.Instance.PlayerSpecialSkillUsedCounter;
		}
		else
		{
			playerScore = GameManager.Instance.CurrentPlayerScore;
			opponentScore = GameManager.Instance.CurrentOpponentScore;
			skillsUsed = GameManager.Instance.PlayerSpecialSkillUsedCounter;
		}

		int x = objective.ObjectiveParam;
		switch (objective.ObjectiveType)
		{
			case EnumObjectives.WinTheMatch:
			case EnumObjectives.WinTheQuickMatch:
				return playerScore > opponentScore;
			case EnumObjectives.DontLoseAGoal:
				return opponentScore == 0;
			case EnumObjectives.EndWithDifferenceOfXGoals:
				return playerScore - opponentScore >= x;
			case EnumObjectives.DontUsePlayerSpecialSkills:
				return skillsUsed == 0;
			case EnumObjectives.UnleashSpecialSkillXTimes:
				return skillsUsed >= x;
			case EnumObjectives.ScoreAtLeastXGoals:
				return playerScore >= x;
			case EnumObjectives.DrawTheMatch:
				return playerScore == opponentScore;
		}
		return false;
	}

	/// <summary>
	/// False for objectives that more playing time cannot mend once failed: a conceded goal or a
	/// used special skill.
	/// </summary>
	public static bool IsObjectivePassableOnceFailed(EnumObjectives objective)
	{
		return objective != EnumObjectives.DontLoseAGoal && objective != EnumObjectives.DontUsePlayerSpecialSkills;
	}

	/// <summary>
	/// Localized text "ID_OBJECTIVE_&lt;TYPE&gt;" with {0} = the objective's param.
	/// </summary>
	public static string MapObjectiveToString(MapObjectiveEntity objective)
	{
		return string.Format(Localization.instance.Get(LocKey("ID_OBJECTIVE_", objective.ObjectiveType.ToString())), objective.ObjectiveParam);
	}

	/// <summary>
	/// Checked against the selected formation and the manager level. "Above"/"Below" are strict,
	/// "OrAbove"/"AndAbove" (and Below) include the limit.
	/// </summary>
	public static bool MapRequirementReached(MapRequirementEntity requirement)
	{
		FormationManager fm = FormationManager.Instance;
		Formation f = fm.GetSelectedFormation;
		int p1 = requirement.RequirementParam1;
		int p2 = requirement.RequirementParam2;
		switch (requirement.RequirementType)
		{
			case EnumRequirements.BeLevelXOrAbove:
				return XpLevelManager.Instance.Level >= p1;
			case EnumRequirements.WholeSquadFromCountry:
				return fm.AllPlayersFromCountry(f, (EnumNationality)p1);
			case EnumRequirements.AtLeastXPlayersFromCountry:
				return fm.GetPlayersCountFromCountry(f, (EnumNationality)p1) >= p2;
			case EnumRequirements.TotalSquadSkillAboveX:
				return fm.GetFormationSkillValue(f) > p1;
			case EnumRequirements.TotalSquadSkillBelowX:
				return fm.GetFormationSkillValue(f) < p1;
			case EnumRequirements.TotalSquadStaminaAboveX:
				return fm.GetFormationStaminaValue(f) > p1;
			case EnumRequirements.TotalSquadStaminaBelowX:
				return fm.GetFormationStaminaValue(f) < p1;
			case EnumRequirements.TotalPowerSkillXAboveY:
				return fm.GetFormationStatVale(f, (PlayerStats)p1) > p2;
			case EnumRequirements.TotalPowerSkillXBelowY:
				return fm.GetFormationStatVale(f, (PlayerStats)p1) < p2;
			case EnumRequirements.OnlyXStarPlayersAndAbove:
				return fm.GetFormationLowestPlayerLevel(f) >= p1;
			case EnumRequirements.OnlyXStarPlayersAndBelow:
				return fm.GetFormationHighestPlayerLevel(f) <= p1;
			case EnumRequirements.XPlayersWithYStarsOrAbove:
				return fm.GetPlayersNumberWithStarsAbove(f, p2) >= p1;
			case EnumRequirements.XPlayersWithYStarsOrBelow:
				return fm.GetPlayersNumberWithStarsBelow(f, p2) >= p1;
			case EnumRequirements.FormationWith2OnXPosition:
				return f.Players.ContainsKey((PitchPosition)p1) && f.Players[(PitchPosition)p1].Count >= 2;
			case EnumRequirements.AtLeast1PlayerWithAPassiveSkill:
				foreach (List<PlayerEntity> line in f.Players.Values)
				{
					foreach (PlayerEntity p in line)
					{
						if (p.Skill != PlayerSkillType.None && p.Skill != PlayerSkillType.Count)
						{
							return true;
						}
					}
				}
				return false;
		}
		return false;
	}

	/// <summary>
	/// Localized text "ID_REQUIREMENT_&lt;TYPE&gt;" with {0} = param 1 and {1} = param 2; a country
	/// param 1 is given as the localized country, a stat as the localized stat and a position as
	/// its specialization.
	/// </summary>
	public static string MapRequirementToString(MapRequirementEntity requirement)
	{
		object p1 = requirement.RequirementParam1;
		switch (requirement.RequirementType)
		{
			case EnumRequirements.WholeSquadFromCountry:
			case EnumRequirements.AtLeastXPlayersFromCountry:
				p1 = NationalityToLocalizedString((EnumNationality)requirement.RequirementParam1);
				break;
			case EnumRequirements.TotalPowerSkillXAboveY:
			case EnumRequirements.TotalPowerSkillXBelowY:
				p1 = Localization.instance.Get(LocKey("ID_STAT_", ((PlayerStats)requirement.RequirementParam1).ToString()));
				break;
			case EnumRequirements.FormationWith2OnXPosition:
				p1 = PlayerTypeToSpecialization(requirement.RequirementParam1);
				break;
		}
		return string.Format(Localization.instance.Get(LocKey("ID_REQUIREMENT_", requirement.RequirementType.ToString())), p1, requirement.RequirementParam2);
	}

	/// <summary>
	/// The AI never heals on the tutorial level (Level_ID 0).
	/// </summary>
	public static bool IsAIForcedToAttack(int mapId)
	{
		return mapId == 0;
	}

	#endregion

	#region Rewards and gifts

	/// <summary>
	/// Puts amount of a reward in its store. canExtendMaximum lets energy and PvP tickets go past
	/// their maximum. Player gives amount random bronze-pass players.
	/// </summary>
	public static void AddReward(EnumRewards reward, int amount, bool canExtendMaximum = true)
	{
		switch (reward)
		{
			case EnumRewards.Coins:
				ParametersManager.Instance.AddSoftCurrency(amount, CurrencyOperationType.earned);
				break;
			case EnumRewards.Diamonds:
				ParametersManager.Instance.AddHardCurrency(amount, CurrencyOperationType.earned);
				break;
			case EnumRewards.PvpTicket:
				PvpEnergyManager.Instance.AddPVPEnergy(amount, canExtendMaximum);
				break;
			case EnumRewards.Boost1:
			case EnumRewards.Boost2:
			case EnumRewards.Boost3:
			case EnumRewards.Boost4:
			case EnumRewards.Boost5:
				PowerupsManager.Instance.GetPowerUp((PowerUpType)(reward - EnumRewards.Boost1)).Add(amount);
				break;
			case EnumRewards.Player:
				for (int i = 0; i < amount; i++)
				{
					AddNewPlayerToInventory(CreateRandomedEntity(ScoutingPassRarity.Bronze, true));
				}
				break;
			case EnumRewards.Experience:
				XpLevelManager.Instance.AddXp(amount);
				break;
			case EnumRewards.ScoutingBronze:
				ParametersManager.Instance.AddScoutingBronzeCurrency(amount);
				break;
			case EnumRewards.ScoutingSilver:
				ParametersManager.Instance.AddScoutingSilverCurrency(amount);
				break;
			case EnumRewards.ScoutingGold:
				ParametersManager.Instance.AddScoutingGoldCurrency(amount);
				break;
			case EnumRewards.Energy:
				EnergyManager.Instance.AddEnergy(amount, canExtendMaximum);
				break;
		}
	}

	/// <summary>
	/// Friends' energy gifts go into energy (past the maximum); the social currency has no store
	/// of its own and is only shown.
	/// </summary>
	public static void HandleReceiveGifts()
	{
		NetworkManagerUnity.Instance.ReceiveGifts((energy, socialCurrency) =>
		{
			if (energy <= 0 && socialCurrency <= 0)
			{
				return;
			}
			if (energy > 0)
			{
				EnergyManager.Instance.AddEnergy(energy, true);
			}
			PopupsManager.Instance.ShowReceiveEnergyPopup(energy, socialCurrency);
		});
	}

	#endregion

	#region Players

	/// <summary>
	/// A player of the players data; an id not in the data gives a random player of the id's
	/// variant (its last digit). withNewID gives it a new inventory id.
	/// </summary>
	public static PlayerEntity CreateEntityBasingOnID(string id, bool withNewID = false, int evolution = 0)
	{
		PlayerDataEntity data = PlayersData.PlayerIdExist(id) ? PlayersData.GetPlayer(id) : PlayersData.GetRandomPlayerBasingOnId(id);
		return createEntity(data, evolution, withNewID);
	}

	/// <summary>
	/// A scouting-pass draw: stars by the settings' chances of the pass (a pack uses its single
	/// pass's chances), evolution potential by the settings' potential chances.
	/// </summary>
	public static PlayerEntity CreateRandomedEntity(ScoutingPassRarity rarity, bool withNewID)
	{
		ScoutingPassRarity table = rarity == ScoutingPassRarity.SilverPack6 ? ScoutingPassRarity.Silver : rarity == ScoutingPassRarity.GoldPack6 ? ScoutingPassRarity.Gold : rarity;
		int stars = Utils.RandomIndexBasingOnFloatArray(SettingsData.ScoutingPassProbabilities[table]);
		int potential = Utils.RandomIndexBasingOnFloatArray(SettingsData.ScoutingPassEvolutionPotentialProbabilities);
		PlayerEntity entity = createRandomEntity(stars, potential, withNewID);
		entity.Rarity = rarity;
		return entity;
	}

	/// <summary>
	/// stars is the zero-based star index of the settings tables (0 = one star).
	/// </summary>
	public static PlayerEntity CreateRandomEntityBasingOnStarsAndEvolution(int stars, int evolution)
	{
		return createRandomEntity(stars, evolution, true);
	}

	private static PlayerEntity createRandomEntity(int stars, int potential, bool withNewID)
	{
		List<PlayerDataEntity> candidates = PlayersData.GetPlayersBasingOnStarsAndPotential(stars, potential);
		return createEntity(candidates[UnityEngine.Random.Range(0, candidates.Count)], 0, withNewID);
	}

	private static PlayerEntity createEntity(PlayerDataEntity data, int evolution, bool withNewID)
	{
		PlayerEntity entity = PlayerEntity.CreateFromPlayerDataEntity(data, evolution);
		entity.StartingStars = data.StartingStars;
		if (withNewID)
		{
			entity.ID = GetNewPlayerID(true);
		}
		return entity;
	}

	/// <summary>
	/// The next free player id: above the last one handed out (PlayerCardLastID) and above every
	/// id in the inventory. reserve stores it as the last one; without it the same id comes back
	/// until a player with it is added to the inventory.
	/// </summary>
	public static int GetNewPlayerID(bool reserve = false)
	{
		int last = SaveLoadManager.Instance.GetInt(Constants.PlayerCardLastID, 0);
		if (FormationManager.Instance != null && FormationManager.Instance.GlobalInventory != null)
		{
			foreach (int id in FormationManager.Instance.GlobalInventory.Keys)
			{
				last = Math.Max(last, id);
			}
		}
		if (reserve)
		{
			SaveLoadManager.Instance.SetInt(Constants.PlayerCardLastID, last + 1);
		}
		return last + 1;
	}

	/// <summary>
	/// Adds the player (with its id) to the inventory and to every formation's bench, then saves
	/// the inventory.
	/// </summary>
	public static void AddNewPlayerToInventory(PlayerEntity player)
	{
		FormationManager fm = FormationManager.Instance;
		fm.GlobalInventory.Add(player.ID, player);
		if (player.ID > SaveLoadManager.Instance.GetInt(Constants.PlayerCardLastID, 0))
		{
			SaveLoadManager.Instance.SetInt(Constants.PlayerCardLastID, player.ID);
		}
		foreach (List<PlayerEntity> bench in fm.PlayerInventory)
		{
			bench.Add(player);
		}
		fm.SaveCurrentGameInventory();
	}

	/// <summary>
	/// A new player of the players data id through the scouting screen's add (which asks to expand
	/// a full squad); done runs once it is in the inventory.
	/// </summary>
	public static void AddPlayerToInventory(string dataId, Action done)
	{
		PlayerEntity entity = CreateEntityBasingOnID(dataId, true);
		if (NewPlayersController.Instance != null)
		{
			NewPlayersController.Instance.AddNewPlayerCommon(entity, 0f, false, false, false, p =>
			{
				if (done != null)
				{
					done();
				}
			});
			return;
		}
		AddNewPlayerToInventory(entity);
		if (done != null)
		{
			done();
		}
	}

	/// <summary>
	/// The settings' damage per star (keys 0..5 for 1..6 stars) times power.
	/// </summary>
	public static int CalculateNonSkillDamage(int power, PlayerEntity player)
	{
		int starIndex = Mathf.Clamp(player.CurrentStars - 1, 0, SettingsData.NonSkillDamagePerStar.Count - 1);
		return power * SettingsData.NonSkillDamagePerStar[starIndex];
	}

	#endregion

	#region Stats, positions and orb colours

	/// <summary>
	/// The five skill stats (stamina left out) with their orb colours, highest first; equal
	/// values keep the PlayerStats order.
	/// </summary>
	public static List<OrbColorStat> SortedStatsOfPlayer(PlayerEntity player)
	{
		return sortedStats(player.Stats);
	}

	private static List<OrbColorStat> sortedStats(Dictionary<PlayerStats, int> stats)
	{
		List<OrbColorStat> list = new List<OrbColorStat>();
		for (int i = 0; i < (int)PlayerStats.Count; i++)
		{
			PlayerStats stat = (PlayerStats)i;
			if (stat == PlayerStats.Stamina)
			{
				continue;
			}
			OrbColorStat ocs;
			ocs.Orb = PlayerStatToOrbColor(stat);
			ocs.Value = stats.ContainsKey(stat) ? stats[stat] : 0;
			list.Add(ocs);
		}
		// Insertion sort keeps equal values in stat order.
		for (int i = 1; i < list.Count; i++)
		{
			OrbColorStat item = list[i];
			int j = i - 1;
			while (j >= 0 && list[j].Value < item.Value)
			{
				list[j + 1] = list[j];
				j--;
			}
			list[j + 1] = item;
		}
		return list;
	}

	public static OrbColorStat PlayerMajorStat(PlayerEntity player)
	{
		return SortedStatsOfPlayer(player)[0];
	}

	public static OrbColorStat PlayerMinorStat(PlayerEntity player)
	{
		return SortedStatsOfPlayer(player)[1];
	}

	/// <summary>
	/// The players on a lane play with their summed stats; empty slots are skipped.
	/// </summary>
	public static OrbColorStat PlayersMajorStat(List<PlayerController> players)
	{
		return sortedStats(summedStats(players))[0];
	}

	public static OrbColorStat PlayersMinorStat(List<PlayerController> players)
	{
		return sortedStats(summedStats(players))[1];
	}

	public static OrbColorStat PlayerThirdStat(List<PlayerController> players)
	{
		return sortedStats(summedStats(players))[2];
	}

	private static Dictionary<PlayerStats, int> summedStats(List<PlayerController> players)
	{
		Dictionary<PlayerStats, int> sum = new Dictionary<PlayerStats, int>();
		for (int i = 0; i < (int)PlayerStats.Count; i++)
		{
			sum[(PlayerStats)i] = 0;
		}
		foreach (PlayerController pc in players)
		{
			if (pc == null || pc.Entity == null)
			{
				continue;
			}
			foreach (KeyValuePair<PlayerStats, int> stat in pc.Entity.Stats)
			{
				sum[stat.Key] += stat.Value;
			}
		}
		return sum;
	}

	/// <summary>
	/// The highest value of the stat among the players.
	/// </summary>
	public static int BestStat(List<PlayerController> players, PlayerStats stat)
	{
		int best = 0;
		foreach (PlayerController pc in players)
		{
			if (pc != null && pc.Entity != null && pc.Entity.Stats.ContainsKey(stat))
			{
				best = Math.Max(best, pc.Entity.Stats[stat]);
			}
		}
		return best;
	}

	public static PlayerStats PitchPositionToBestValuableStat(PitchPosition position)
	{
		switch (position)
		{
			case PitchPosition.Goalkeeping:
				return PlayerStats.Goalkeeping;
			case PitchPosition.Defending:
				return PlayerStats.Defense;
			case PitchPosition.MidFieldDefending:
				return PlayerStats.MidFieldDefense;
			case PitchPosition.MidFieldOffense:
				return PlayerStats.MidFieldOffense;
			case PitchPosition.Offense:
				return PlayerStats.Offense;
		}
		return PlayerStats.Count;
	}

	/// <summary>
	/// Stamina belongs to no position and gives Count.
	/// </summary>
	public static PitchPosition PlayerStatToBestPitchPosition(PlayerStats stat)
	{
		for (int i = 0; i < (int)PitchPosition.Count; i++)
		{
			if (PitchPositionToBestValuableStat((PitchPosition)i) == stat)
			{
				return (PitchPosition)i;
			}
		}
		return PitchPosition.Count;
	}

	/// <summary>
	/// Positions and the first five orb colours go by value: Goalkeeping Red, Defending Green,
	/// MidFieldDefending Blue, MidFieldOffense Yellow, Offense Purple.
	/// </summary>
	public static OrbColor PitchPositionToOrbColor(PitchPosition position)
	{
		return position >= PitchPosition.Goalkeeping && position < PitchPosition.Count ? (OrbColor)(int)position : OrbColor.Count;
	}

	/// <summary>
	/// White (stamina) has no position and gives Count.
	/// </summary>
	public static PitchPosition OrbColorToPitchPosition(OrbColor color)
	{
		return color >= OrbColor.Red && color < OrbColor.White ? (PitchPosition)(int)color : PitchPosition.Count;
	}

	/// <summary>
	/// Stamina is the white orb; the other stats take their position's colour.
	/// </summary>
	public static OrbColor PlayerStatToOrbColor(PlayerStats stat)
	{
		return stat == PlayerStats.Stamina ? OrbColor.White : PitchPositionToOrbColor(PlayerStatToBestPitchPosition(stat));
	}

	/// <summary>
	/// The neighbouring line that backs a position up: the keeper's defence, the defence's
	/// defensive midfield, and so on; the forwards fall back on the offensive midfield.
	/// </summary>
	public static PitchPosition PlayerSecondaryType(PitchPosition position)
	{
		switch (position)
		{
			case PitchPosition.Goalkeeping:
				return PitchPosition.Defending;
			case PitchPosition.Defending:
				return PitchPosition.MidFieldDefending;
			case PitchPosition.MidFieldDefending:
				return PitchPosition.Defending;
			case PitchPosition.MidFieldOffense:
				return PitchPosition.Offense;
			case PitchPosition.Offense:
				return PitchPosition.MidFieldOffense;
		}
		return PitchPosition.Count;
	}

	/// <summary>
	/// The position whose colour is the major colour of the players now on the ball, whatever lane
	/// they stand on.
	/// </summary>
	public static PitchPosition RealPithPositionPlayer()
	{
		return OrbColorToPitchPosition(GameManager.Instance.PlayersController.PlayerOrbColor);
	}

	public static Color GetColorBasingOnOrbColor(OrbColor color)
	{
		switch (color)
		{
			case OrbColor.Red:
				return new Color(0.93f, 0.2f, 0.2f, 1f);
			case OrbColor.Green:
				return new Color(0.3f, 0.82f, 0.25f, 1f);
			case OrbColor.Blue:
				return new Color(0.2f, 0.5f, 0.95f, 1f);
			case OrbColor.Yellow:
				return new Color(0.98f, 0.85f, 0.2f, 1f);
			case OrbColor.Purple:
				return new Color(0.65f, 0.3f, 0.9f, 1f);
		}
		return Color.white;
	}

	/// <summary>
	/// The orb's colour, a little translucent, for trails and particles.
	/// </summary>
	public static Color ColorForParticles(OrbColor color)
	{
		Color c = GetColorBasingOnOrbColor(color);
		c.a = 0.75f;
		return c;
	}

	public static Color GetColorBasingOnPlayerType(PitchPosition position)
	{
		return GetColorBasingOnOrbColor(PitchPositionToOrbColor(position));
	}

	/// <summary>
	/// Localized "ID_SPECIALIZATION_&lt;POSITION&gt;".
	/// </summary>
	public static string PlayerTypeToSpecialization(int pitchPosition)
	{
		return Localization.instance.Get(LocKey("ID_SPECIALIZATION_", ((PitchPosition)pitchPosition).ToString()));
	}

	/// <summary>
	/// The hair sprite sits on the head's pivot for every skin id; the art gives no per-skin
	/// offsets.
	/// </summary>
	public static Vector3 DefaultHairPosition(int skin, float z)
	{
		return new Vector3(0f, 0f, z);
	}

	/// <summary>
	/// One icon per possible star up to the player's top evolution, the rest hidden: earned stars
	/// full ("training_ground_star_5"), the next one filled by its star parts
	/// ("training_ground_star_&lt;parts&gt;"), later ones empty. wholeStarsOnly leaves the parts out.
	/// </summary>
	public static void SetStars(tk2dBaseSprite[] stars, PlayerEntity player, bool wholeStarsOnly = false)
	{
		for (int i = 0; i < stars.Length; i++)
		{
			if (i >= player.MaxEvolutionLevel)
			{
				stars[i].gameObject.SetActive(false);
				continue;
			}
			stars[i].gameObject.SetActive(true);
			int parts = i < player.CurrentStars ? 5 : (i == player.CurrentStars && !wholeStarsOnly ? player.CurrentStarParts : 0);
			stars[i].SetSprite("training_ground_star_" + parts);
		}
	}

	#endregion

	#region Skills

	private static int[] baseSkillMatchRequirements = { 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10 };
	private static int[][] decreaseSkillMatchRequirements = newDecreaseTable();

	private static int[][] newDecreaseTable()
	{
		int[][] table = new int[(int)PlayerSkillType.Count][];
		for (int i = 0; i < table.Length; i++)
		{
			table[i] = new int[] { 0, 1, 2, 3, 4, 5 };
		}
		return table;
	}

	/// <summary>
	/// Orbs to chain for a skill before the star discount; remote config may change it.
	/// </summary>
	public static int BaseSkillMatchRequirements(PlayerSkillType type)
	{
		return baseSkillMatchRequirements[(int)type];
	}

	public static void SetBaseSkillMatchRequirements(PlayerSkillType type, int value)
	{
		baseSkillMatchRequirements[(int)type] = value;
	}

	/// <summary>
	/// Discount on the orb count per star (index 0 = one star).
	/// </summary>
	public static int[] DecreaseSkillMatchRequirementPerType(PlayerSkillType type)
	{
		return decreaseSkillMatchRequirements[(int)type];
	}

	public static void SetDecreaseSkillMatchRequirementPerType(PlayerSkillType type, int index, int value)
	{
		decreaseSkillMatchRequirements[(int)type][index] = value;
	}

	/// <summary>
	/// Skill ids are the PlayerSkillType names. Empty, "None" or "Count" is no skill, "-1" a
	/// random skill (like "-1" for nationality); an unknown id is logged and gives no skill.
	/// </summary>
	public static PlayerSkillType IDToSkillType(string id, PlayerEntity player)
	{
		if (string.IsNullOrEmpty(id) || id == PlayerSkillType.Count.ToString())
		{
			return PlayerSkillType.None;
		}
		if (id == "-1")
		{
			return (PlayerSkillType)UnityEngine.Random.Range(0, (int)PlayerSkillType.Count);
		}
		PlayerSkillType type;
		if (Enum.TryParse(id, true, out type) && Enum.IsDefined(typeof(PlayerSkillType), type))
		{
			return type;
		}
		Debug.LogError("Unknown skill id " + id + " of player " + player.DataID);
		return PlayerSkillType.None;
	}

	public static string SkillTypeToID(PlayerSkillType type)
	{
		return type.ToString();
	}

	public static string TypeToSkillName(PlayerSkillType type)
	{
		return Localization.instance.Get(LocKey("ID_SKILL_NAME_", type.ToString()));
	}

	public static string TypeToSkillDescription(PlayerSkillType type)
	{
		return Localization.instance.Get(LocKey("ID_SKILL_DESC_", type.ToString()));
	}

	#endregion

	#region Conversions

	/// <summary>
	/// Reward type ids of the levels and settings data, in the style of the bundle shortcuts; the
	/// EnumRewards names are taken too.
	/// </summary>
	private static readonly Dictionary<string, EnumRewards> rewardIds = new Dictionary<string, EnumRewards>
	{
		{ "pt_coins", EnumRewards.Coins },
		{ "pt_diamond", EnumRewards.Diamonds },
		{ "pt_pvpticket", EnumRewards.PvpTicket },
		{ "b_reshuffle", EnumRewards.Boost1 },
		{ "b_extime", EnumRewards.Boost2 },
		{ "b_magic", EnumRewards.Boost3 },
		{ "b_freekick", EnumRewards.Boost4 },
		{ "b_injury", EnumRewards.Boost5 },
		{ "pl_player", EnumRewards.Player },
		{ "pt_xp", EnumRewards.Experience },
		{ "sp_bronze", EnumRewards.ScoutingBronze },
		{ "sp_silver", EnumRewards.ScoutingSilver },
		{ "sp_gold", EnumRewards.ScoutingGold },
		{ "pt_energy", EnumRewards.Energy }
	};

	/// <summary>
	/// An unknown id is logged and gives Coins.
	/// </summary>
	public static EnumRewards IDToRewardType(string id)
	{
		EnumRewards type;
		if (rewardIds.TryGetValue(id.Trim().ToLowerInvariant(), out type))
		{
			return type;
		}
		if (Enum.TryParse(id.Trim(), true, out type) && Enum.IsDefined(typeof(EnumRewards), type) && !char.IsDigit(id.Trim()[0]))
		{
			return type;
		}
		Debug.LogError("Unknown reward type " + id);
		return EnumRewards.Coins;
	}

	/// <summary>
	/// Power-up types of the settings data (pu_type), the bundle shortcuts: b_reshuffle,
	/// b_extime, b_magic, b_freekick, b_injury. An unknown one is logged and gives Count.
	/// </summary>
	public static PowerUpType PowerupTypeStringToEnum(string type)
	{
		switch (type.Trim().ToLowerInvariant())
		{
			case "b_reshuffle":
				return PowerUpType.Shuffle;
			case "b_extime":
				return PowerUpType.ExtraTime;
			case "b_magic":
				return PowerUpType.MagicSkill;
			case "b_freekick":
				return PowerUpType.Whistle;
			case "b_injury":
				return PowerUpType.RedCard;
		}
		Debug.LogError("Unknown power-up type " + type);
		return PowerUpType.Count;
	}

	/// <summary>
	/// The shop's localized booster names.
	/// </summary>
	public static string PowerupName(PowerUpType type)
	{
		switch (type)
		{
			case PowerUpType.Shuffle:
				return Localization.instance.Get("ID_SHOP_BUNDLE_RESHUFFLE");
			case PowerUpType.ExtraTime:
				return Localization.instance.Get("ID_SHOP_BUNDLE_EXTRA_TIME");
			case PowerUpType.MagicSkill:
				return Localization.instance.Get("ID_SHOP_BUNDLE_MAGIC_SKILL");
			case PowerUpType.Whistle:
				return Localization.instance.Get("ID_SHOP_BUNDLE_FREE_KICK");
			case PowerUpType.RedCard:
				return Localization.instance.Get("ID_SHOP_BUNDLE_MINOR_INJURY");
		}
		return string.Empty;
	}

	/// <summary>
	/// Nationalities are the EnumNationality names (any case); an unknown one is logged and gives
	/// England.
	/// </summary>
	public static EnumNationality StringToNationality(string nationality)
	{
		EnumNationality n;
		if (Enum.TryParse(nationality.Trim(), true, out n) && n >= EnumNationality.England && n < EnumNationality.Count)
		{
			return n;
		}
		Debug.LogError("Unknown nationality " + nationality);
		return EnumNationality.England;
	}

	public static string NationalityToLocalizedString(EnumNationality nationality)
	{
		return Localization.instance.Get(LocKey("ID_NATIONALITY_", nationality.ToString()));
	}

	/// <summary>
	/// A skin drawn by the nationality's ethnicity weights (index = SkinColor male group 0..4);
	/// without weights White.
	/// </summary>
	public static SkinColor NationalityToSkinColor(EnumNationality nationality)
	{
		int[] weights = NationalitiesNamesData.GetNationalityData(nationality).EthnicityProbability;
		int total = 0;
		foreach (int w in weights)
		{
			total += w;
		}
		if (total <= 0)
		{
			return SkinColor.White_Male;
		}
		int pick = UnityEngine.Random.Range(0, total);
		for (int i = 0; i < weights.Length; i++)
		{
			pick -= weights[i];
			if (pick < 0)
			{
				return (SkinColor)i;
			}
		}
		return SkinColor.White_Male;
	}

	/// <summary>
	/// A body part value of the players data: the sprite id as a number ("3") or as the sprite
	/// name "chara_003_ha"; anything else is logged and gives -1.
	/// </summary>
	public static int BodyPartStringToInt(string value)
	{
		int id;
		if (int.TryParse(value, out id))
		{
			return id;
		}
		Match m = Regex.Match(value, @"^chara_(\d+)_");
		if (m.Success)
		{
			return int.Parse(m.Groups[1].Value);
		}
		Debug.LogError("Unknown body part value " + value);
		return -1;
	}

	#endregion

	#region Lists

	public static string TrainingSortTypeToName(TrainingSortType type)
	{
		return Localization.instance.Get(LocKey("ID_", type.ToString()));
	}

	public static string SquadSortTypeToName(SquadSortType type)
	{
		return Localization.instance.Get(LocKey("ID_", type.ToString()));
	}

	private static readonly Comparison<PlayerEntity> byStars = (a, b) => (b.CurrentStars * 10 + b.CurrentStarParts).CompareTo(a.CurrentStars * 10 + a.CurrentStarParts);
	private static readonly Comparison<PlayerEntity> byLevel = (a, b) => b.EvolutionLevel != a.EvolutionLevel ? b.EvolutionLevel.CompareTo(a.EvolutionLevel) : b.EvolutionProgress.CompareTo(a.EvolutionProgress);

	/// <summary>
	/// Newest = highest id; stars with their parts; level = evolution level with its progress;
	/// position = keeper to forward; lowest required XP = least XP still needed for the next star
	/// (fully evolved cards last). Count leaves the list as it is.
	/// </summary>
	public static void sortTrainingEntitiesList(List<PlayerEntity> list, TrainingSortType type)
	{
		switch (type)
		{
			case TrainingSortType.sort_by_NewestFirst:
				sortList(list, (a, b) => 0);
				break;
			case TrainingSortType.sort_by_HighestStars:
				sortList(list, byStars);
				break;
			case TrainingSortType.sort_by_HighestLevel:
				sortList(list, byLevel);
				break;
			case TrainingSortType.sort_by_Position:
				sortList(list, (a, b) => a.PlayerType.CompareTo(b.PlayerType));
				break;
			case TrainingSortType.sort_by_LowestRequiredXP:
				sortList(list, (a, b) => requiredXP(a).CompareTo(requiredXP(b)));
				break;
		}
	}

	private static int requiredXP(PlayerEntity p)
	{
		return p.CurrentStars >= p.MaxEvolutionLevel ? int.MaxValue : EvolveManager.XpNeededForReachNextLevel(p.CurrentStars) - p.EvolutionProgress;
	}

	/// <summary>
	/// Best for position = the slot's key stat, high first; stamina high first; name A to Z; the
	/// others as in the training list.
	/// </summary>
	public static void sortSquadEntitiesList(List<PlayerEntity> list, SquadSortType type, int pitchPosition)
	{
		PlayerStats key = PitchPositionToBestValuableStat((PitchPosition)pitchPosition);
		switch (type)
		{
			case SquadSortType.sort_by_BestForPosition:
				sortList(list, (a, b) => b.Stats[key].CompareTo(a.Stats[key]));
				break;
			case SquadSortType.sort_by_HighestStars:
				sortList(list, byStars);
				break;
			case SquadSortType.sort_by_HighestLevel:
				sortList(list, byLevel);
				break;
			case SquadSortType.sort_by_HighestStamina:
				sortList(list, (a, b) => b.Stats[PlayerStats.Stamina].CompareTo(a.Stats[PlayerStats.Stamina]));
				break;
			case SquadSortType.sort_by_Name:
				sortList(list, (a, b) => string.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase));
				break;
			case SquadSortType.sort_by_NewestFirst:
				sortList(list, (a, b) => 0);
				break;
		}
	}

	/// <summary>
	/// Ties go newest (highest id) first.
	/// </summary>
	private static void sortList(List<PlayerEntity> list, Comparison<PlayerEntity> cmp)
	{
		list.Sort((a, b) =>
		{
			int c = cmp(a, b);
			return c != 0 ? c : b.ID.CompareTo(a.ID);
		});
	}

	#endregion

	#region Backend credentials

	/// <summary>
	/// "guest" plus a fresh GUID, lower case, so it is unique and fits an e-mail local part.
	/// </summary>
	public static string GetUniqueFullName()
	{
		return "guest" + Guid.NewGuid().ToString("N");
	}

	public static string GetUniqueEmailAddress(string fullName)
	{
		return fullName + NetworkManagerUnity.email_domain;
	}

	/// <summary>
	/// The full name the address was made from.
	/// </summary>
	public static string GetFullNameFromEmail(string email)
	{
		int at = email.IndexOf('@');
		return at >= 0 ? email.Substring(0, at) : email;
	}

	/// <summary>
	/// 16 random letters and digits.
	/// </summary>
	public static string GeneratePassword()
	{
		const string chars = "abcdefghijkmnopqrstuvwxyzABCDEFGHJKLMNPQRSTUVWXYZ23456789";
		byte[] bytes = new byte[16];
		System.Security.Cryptography.RandomNumberGenerator.Fill(bytes);
		StringBuilder sb = new StringBuilder();
		foreach (byte b in bytes)
		{
			sb.Append(chars[b % chars.Length]);
		}
		return sb.ToString();
	}

	#endregion

	/// <summary>
	/// Localization key of an enum name: prefix + the name in upper snake case, e.g.
	/// ("ID_OBJECTIVE_", "WinTheMatch") gives ID_OBJECTIVE_WIN_THE_MATCH.
	/// </summary>
	private static string LocKey(string prefix, string name)
	{
		string s = Regex.Replace(name, "([a-z0-9])([A-Z])", "$1_$2");
		s = Regex.Replace(s, "([A-Z])([A-Z][a-z])", "$1_$2");
		s = Regex.Replace(s, "([A-Za-z])([0-9])", "$1_$2");
		return prefix + s.ToUpperInvariant();
	}
}
