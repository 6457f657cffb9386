/*
 * Keeps one AchievementImpl per AchievementType and turns game events into progress on them. Awake
 * builds the entries from Table when the scene gives none, loads each one and indexes it by type.
 * The HandleAchievements* methods then map each event onto Increment, Unlock, Reach or Reset of
 * particular entries. Per-match counters are zeroed at match start and read when the match result
 * arrives. lostLastMatch carries from one match to the next. Every entry gets OnMatchEnd both when
 * a match starts and after its result.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Owns one AchievementImpl per AchievementType and moves them on from the game's events.
/// The list a scene held in Unity is built here from the table below when none is set.
/// </summary>
public class AchievementsManager : MonoBehaviour
{
	/// <summary>
	/// Set by the first Awake to run; a later instance never replaces it.
	/// </summary>
	private static AchievementsManager _instance = null;
	public static AchievementsManager Instance { get { return _instance; } }

	/// <summary>
	/// Filled in Unity or, when null or empty, rebuilt from Table in Awake; it is the source the
	/// dictionary is built from.
	/// </summary>
	public AchievementImpl[] Achievements;

	/// <summary>
	/// Lookup used by every method below; a type missing from it makes the indexer throw
	/// KeyNotFoundException.
	/// </summary>
	Dictionary<AchievementType, AchievementImpl> achievements = new Dictionary<AchievementType, AchievementImpl>();

	/// <summary>
	/// Length of the current run of won duels within a match; a lost duel puts it back to 0.
	/// </summary>
	int consecutiveDuelsWon;
	int duelsLostThisMatch;
	int goalsConcededThisMatch;
	/// <summary>
	/// Result of the previous match, kept across matches and not cleared at match start, so
	/// BounceBack needs a lost match first.
	/// </summary>
	bool lostLastMatch;

	// Type, steps to complete, kept across matches, medal.
	static readonly object[,] Table =
	{
		{ AchievementType.GreatStart, 1, true, AchievementReward.Bronze },
		{ AchievementType.HatTrick, 3, false, AchievementReward.Silver },
		{ AchievementType.YouShallNotPass, 1, true, AchievementReward.Bronze },
		{ AchievementType.False9, 9, true, AchievementReward.Silver },
		{ AchievementType.BounceBack, 1, true, AchievementReward.Bronze },
		{ AchievementType.GoldenGoal, 1, true, AchievementReward.Bronze },
		{ AchievementType.LastStand, 1, true, AchievementReward.Silver },
		{ AchievementType.SuperStrike, 1, true, AchievementReward.Gold },
		{ AchievementType.ChainReaction, 1, true, AchievementReward.Silver },
		{ AchievementType.SpeedofLight, 1, true, AchievementReward.Silver },
		{ AchievementType.IronWall, 10, true, AchievementReward.Silver },
		{ AchievementType.PowerWithin, 10, true, AchievementReward.Bronze },
		{ AchievementType.Unstoppable, 5, true, AchievementReward.Silver },
		{ AchievementType.FindersKeepers, 1, true, AchievementReward.Bronze },
		{ AchievementType.GreatCatch, 4, true, AchievementReward.Silver },
		{ AchievementType.MyPRECIOUS, 5, true, AchievementReward.Gold },
		{ AchievementType.SkillfulScout, 10, true, AchievementReward.Silver },
		{ AchievementType.MasterHeadhunter, 50, true, AchievementReward.Gold },
		{ AchievementType.SoccerWizard, 1, true, AchievementReward.Bronze },
		{ AchievementType.Rewind, 1, true, AchievementReward.Bronze },
		{ AchievementType.ShakenNotStirred, 1, true, AchievementReward.Bronze },
		{ AchievementType.UnFortunateAccident, 1, true, AchievementReward.Bronze },
		{ AchievementType.PrererableTreatment, 1, true, AchievementReward.Bronze },
		{ AchievementType.FirstSteps, 5, true, AchievementReward.Bronze },
		{ AchievementType.ClimbingTheLadder, 10, true, AchievementReward.Bronze },
		{ AchievementType.MiddleManagement, 20, true, AchievementReward.Silver },
		{ AchievementType.LegendaryLeader, 30, true, AchievementReward.Gold },
		{ AchievementType.BronzeBalls, 10, true, AchievementReward.Bronze },
		{ AchievementType.SilverBalls, 20, true, AchievementReward.Silver },
		{ AchievementType.GoldenBalls, 30, true, AchievementReward.Gold },
		{ AchievementType.HeadToHead, 1, true, AchievementReward.Bronze },
		{ AchievementType.CantTouchThis, 10, true, AchievementReward.Silver },
		{ AchievementType.InItToWinIt, 1, true, AchievementReward.Bronze },
		{ AchievementType.RegionalChamp, 3, true, AchievementReward.Silver },
		{ AchievementType.WinWinSituation, 10, true, AchievementReward.Silver },
		{ AchievementType.WorldDomination, 5, true, AchievementReward.Gold },
		{ AchievementType.OnARoll, 3, true, AchievementReward.Silver },
		{ AchievementType.Flawless, 1, true, AchievementReward.Silver },
		{ AchievementType.OutOfThisWorld, 50, true, AchievementReward.Gold },
		{ AchievementType.FriendlyRivalry, 3, true, AchievementReward.Bronze },
		{ AchievementType.BestFoesForever, 10, true, AchievementReward.Silver },
		{ AchievementType.IGot5OnIt, 5, false, AchievementReward.Gold },
		{ AchievementType.SilverJubilee, 25, true, AchievementReward.Silver },
		{ AchievementType.Centennial, 100, true, AchievementReward.Gold },
		{ AchievementType.Trainee, 1, true, AchievementReward.Bronze },
		{ AchievementType.Evolution, 3, true, AchievementReward.Bronze },
		{ AchievementType.TheresNoLimit, 4, true, AchievementReward.Silver },
		{ AchievementType.FullPotential, 5, true, AchievementReward.Gold },
		{ AchievementType.ItsOver9000, 9, true, AchievementReward.Gold },
		{ AchievementType.UltimateEndurance, 1, true, AchievementReward.Silver },
		{ AchievementType.StrikeTeamAlpha, 1, true, AchievementReward.Silver },
		{ AchievementType.QuickAndDangerous, 1, true, AchievementReward.Silver },
		{ AchievementType.TheIronKeep, 1, true, AchievementReward.Silver },
		{ AchievementType.GoldenGloves, 1, true, AchievementReward.Silver },
		{ AchievementType.Multicultural, 5, true, AchievementReward.Silver },
		{ AchievementType.EpicSquad, 3, true, AchievementReward.Silver },
		{ AchievementType.LegendarySquad, 4, true, AchievementReward.Gold },
		{ AchievementType.GodSquad, 5, true, AchievementReward.Gold },
		{ AchievementType.GirlPower, 5, true, AchievementReward.Silver },
		{ AchievementType.Underdogs, 1, true, AchievementReward.Silver },
		{ AchievementType.Qualified, 1, true, AchievementReward.Bronze },
		{ AchievementType.TheWinnerTakesItAll, 1, true, AchievementReward.Gold },
	};

	void Awake()
	{
		// A second manager leaves at once, so its own Achievements are neither built nor loaded
		// and Instance stays on the first one.
		if (_instance != null)
		{
			return;
		}
		_instance = this;

		if (Achievements == null || Achievements.Length == 0)
		{
			// One entry per Table row, in row order.
			Achievements = new AchievementImpl[Table.GetLength(0)];
			for (int i = 0; i < Achievements.Length; i++)
			{
				AchievementImpl a = new AchievementImpl();
				// The casts unbox, so each column must hold exactly an AchievementType, an int, a
				// bool and an AchievementReward, or this throws InvalidCastException.
				a.AchievementType = (AchievementType)Table[i, 0];
				a.Steps = (int)Table[i, 1];
				a.Persistent = (bool)Table[i, 2];
				a.RewardType = (AchievementReward)Table[i, 3];
				// Gold gives 20 gems, Silver 10, and any other medal 5; SetReward may override
				// this later.
				a.GemReward = a.RewardType == AchievementReward.Gold ? 20 : (a.RewardType == AchievementReward.Silver ? 10 : 5);
				// Localization keys built from the enum name, e.g. "Achievement_HatTrick_Title"
				// and "Achievement_HatTrick_Description".
				a.Title = "Achievement_" + a.AchievementType + "_Title";
				a.Description = "Achievement_" + a.AchievementType + "_Description";
				a.AndroidId = a.iOsId = a.AchievementType.ToString();
				Achievements[i] = a;
			}
		}

		foreach (AchievementImpl a in Achievements)
		{
			// Load runs for scene-set and built lists alike. A later entry of the same type
			// replaces the earlier one in the dictionary.
			a.Load();
			achievements[a.AchievementType] = a;
		}
	}

	public AchievementImpl GetAchievementImpl(AchievementType type)
	{
		return achievements[type];
	}

	public int GetNumberOfUnclaimed()
	{
		// Counts entries that are completed but not yet claimed; with three completed and one
		// claimed this gives 2.
		int result = 0;
		foreach (AchievementImpl a in achievements.Values)
		{
			if (a.Completed && !a.RewardClaimed)
			{
				result++;
			}
		}
		return result;
	}

	/// <summary>
	/// A remote value below zero means no override.
	/// </summary>
	public void SetReward(AchievementType type, int gems)
	{
		// Zero is a valid override meaning no gems, and any negative value leaves the table reward
		// in place.
		if (gems >= 0)
		{
			achievements[type].GemReward = gems;
		}
	}

	public void IncrementAchievement(AchievementType type)
	{
		achievements[type].Increment(1);
	}

	public void UnlockAchievement(AchievementType type)
	{
		achievements[type].Unlock();
	}

	void Reach(AchievementType type, int value)
	{
		// Passes an absolute value with max set, unlike the relative step of one in
		// IncrementAchievement; the callers use it for totals the game already keeps (streak,
		// level, stars, map id, counts).
		achievements[type].Increment(value, absolute: true, max: true);
	}

	void ResetProgress(AchievementType type)
	{
		achievements[type].Reset();
	}

	public void HandleAchievementsOnMatchStart()
	{
		// lostLastMatch is deliberately left alone here so it can still feed BounceBack.
		consecutiveDuelsWon = 0;
		duelsLostThisMatch = 0;
		goalsConcededThisMatch = 0;
		// A match left without results (e.g. the tutorial's) leaves no per-match progress behind.
		foreach (AchievementImpl a in achievements.Values)
		{
			a.OnMatchEnd();
		}
	}

	public void HandleAchievementsOnNewRound()
	{
	}

	public void HandleAchievementsOnNewDuel()
	{
	}

	public void HandleAchievementsOnOrbsMatched(int count)
	{
		// The two thresholds overlap, so a chain of 15 or more unlocks both ChainReaction and
		// SpeedofLight.
		if (count >= 10)
		{
			UnlockAchievement(AchievementType.ChainReaction);
		}
		if (count >= 15)
		{
			UnlockAchievement(AchievementType.SpeedofLight);
		}
		// Integer division: 9 orbs give 2 and 16 give 4, which equals GreatCatch's 4 steps.
		Reach(AchievementType.GreatCatch, count / 4);
	}

	public void HandleAchievementsAfterDuel(bool won)
	{
		if (won)
		{
			consecutiveDuelsWon++;
			// The streak is passed as an absolute value: five wins in a row give 5, Unstoppable's
			// step count.
			Reach(AchievementType.Unstoppable, consecutiveDuelsWon);
		}
		else
		{
			consecutiveDuelsWon = 0;
			duelsLostThisMatch++;
			// A loss ends the streak, clears Unstoppable's progress and counts toward Flawless and
			// LastStand at match end.
			ResetProgress(AchievementType.Unstoppable);
		}
	}

	public void HandleAchievementsAfterGoal(bool byPlayer)
	{
		if (byPlayer)
		{
			IncrementAchievement(AchievementType.HatTrick);
			IncrementAchievement(AchievementType.IGot5OnIt);
			IncrementAchievement(AchievementType.False9);
			IncrementAchievement(AchievementType.OutOfThisWorld);
			// GoldenGoal needs the opponent to have scored earlier in this match, so the player's
			// goal comes from behind or levels the score.
			if (goalsConcededThisMatch > 0)
			{
				UnlockAchievement(AchievementType.GoldenGoal);
			}
		}
		else
		{
			goalsConcededThisMatch++;
		}
	}

	public void HandleAchievementsAfterPowerUpUse(PowerUpType type)
	{
		// Power-up types not listed here unlock nothing.
		switch (type)
		{
			case PowerUpType.Shuffle: UnlockAchievement(AchievementType.ShakenNotStirred); break;
			case PowerUpType.ExtraTime: UnlockAchievement(AchievementType.Rewind); break;
			case PowerUpType.MagicSkill: UnlockAchievement(AchievementType.SoccerWizard); break;
			case PowerUpType.Whistle: UnlockAchievement(AchievementType.PrererableTreatment); break;
			case PowerUpType.RedCard: UnlockAchievement(AchievementType.UnFortunateAccident); break;
		}
	}

	public void HandleAchievementsAfterMatch(bool won, int opponentScore, int mapId, bool isPvp, bool isTournament, int tournamentStage)
	{
		if (won)
		{
			UnlockAchievement(AchievementType.GreatStart);
			IncrementAchievement(AchievementType.OnARoll);
			IncrementAchievement(AchievementType.SilverJubilee);
			IncrementAchievement(AchievementType.Centennial);
			if (opponentScore == 0)
			{
				// A clean sheet unlocks YouShallNotPass and counts toward IronWall. Flawless
				// additionally needs no duel lost in the match.
				UnlockAchievement(AchievementType.YouShallNotPass);
				IncrementAchievement(AchievementType.IronWall);
				if (duelsLostThisMatch == 0)
				{
					UnlockAchievement(AchievementType.Flawless);
				}
			}
			// Reads the previous match's result, so this check must come before lostLastMatch is
			// overwritten below.
			if (lostLastMatch)
			{
				UnlockAchievement(AchievementType.BounceBack);
			}
			// LastStand is a win after both conceding a goal and losing a duel this match.
			if (goalsConcededThisMatch > 0 && duelsLostThisMatch > 0)
			{
				UnlockAchievement(AchievementType.LastStand);
			}
			if (isTournament)
			{
				UnlockAchievement(AchievementType.Qualified);
				// The stage is the number of players left before this match: the final is played at 2.
				if (tournamentStage == 2)
				{
					UnlockAchievement(AchievementType.TheWinnerTakesItAll);
					IncrementAchievement(AchievementType.RegionalChamp);
					IncrementAchievement(AchievementType.WorldDomination);
				}
			}
			// Map progress counts only for map matches. The map id is fed to all three tiers, e.g.
			// map 20 equals SilverBalls' 20 steps and passes BronzeBalls' 10.
			if (!isPvp && !isTournament)
			{
				Reach(AchievementType.BronzeBalls, mapId);
				Reach(AchievementType.SilverBalls, mapId);
				Reach(AchievementType.GoldenBalls, mapId);
			}
		}
		else
		{
			// A loss clears OnARoll, so its 3 steps need 3 wins with no lost match between them.
			ResetProgress(AchievementType.OnARoll);
		}
		lostLastMatch = !won;

		// Runs after all of this match's progress is applied, so that progress is counted before
		// the entries are told the match is over.
		foreach (AchievementImpl a in achievements.Values)
		{
			a.OnMatchEnd();
		}
	}

	public void HandleAchievementsAfterPVPMatch(bool won, LadderPlayerEntity opponent, int winsAgainstOpponent)
	{
		if (won)
		{
			UnlockAchievement(AchievementType.HeadToHead);
			UnlockAchievement(AchievementType.InItToWinIt);
			IncrementAchievement(AchievementType.CantTouchThis);
			IncrementAchievement(AchievementType.WinWinSituation);
			// The running win total against this opponent: 3 equals FriendlyRivalry's 3 steps,
			// while BestFoesForever needs 10.
			Reach(AchievementType.FriendlyRivalry, winsAgainstOpponent);
			Reach(AchievementType.BestFoesForever, winsAgainstOpponent);
		}
	}

	public void HandleAchievementsAfterLevelUp(int level)
	{
		// One level feeds four tiers; level 20 equals MiddleManagement's 20 steps, passes
		// FirstSteps (5) and ClimbingTheLadder (10), and is short of LegendaryLeader (30).
		Reach(AchievementType.FirstSteps, level);
		Reach(AchievementType.ClimbingTheLadder, level);
		Reach(AchievementType.MiddleManagement, level);
		Reach(AchievementType.LegendaryLeader, level);
	}

	public void HandleAchievementsAfterPlayerEvolution(int starsBefore, int starsAfter)
	{
		UnlockAchievement(AchievementType.Trainee);
		// Every evolution adds one to ItsOver9000 (9 steps), while the three star tiers take the
		// new star count (3, 4 and 5 steps).
		IncrementAchievement(AchievementType.ItsOver9000);
		Reach(AchievementType.Evolution, starsAfter);
		Reach(AchievementType.TheresNoLimit, starsAfter);
		Reach(AchievementType.FullPotential, starsAfter);
	}

	public void HandleAchievementsOnScoutingPassUsed(int stars)
	{
		UnlockAchievement(AchievementType.FindersKeepers);
		IncrementAchievement(AchievementType.SkillfulScout);
		IncrementAchievement(AchievementType.MasterHeadhunter);
		// The star count of the drawn player; MyPRECIOUS has 5 steps.
		Reach(AchievementType.MyPRECIOUS, stars);
	}

	public void HandleAchievementsAfterSquadUpdate()
	{
		FormationManager fm = FormationManager.Instance;
		Formation formation = fm.GetSelectedFormation;
		int players = fm.GetPlayersNumberWithStarsAbove(formation, 0);
		// A squad with no counted player changes nothing, so an empty formation cannot unlock the
		// squad achievements.
		if (players == 0)
		{
			return;
		}
		int lowestStars = fm.GetFormationLowestPlayerLevel(formation);
		// The weakest player's stars set all three tiers, so GodSquad (5 steps) needs every player
		// at 5 stars.
		Reach(AchievementType.EpicSquad, lowestStars);
		Reach(AchievementType.LegendarySquad, lowestStars);
		Reach(AchievementType.GodSquad, lowestStars);
		if (fm.GetPlayersNumberWithStarsBelow(formation, 2) == players)
		{
			UnlockAchievement(AchievementType.Underdogs);
		}

		// A set, so each nationality counts once however many players share it; Multicultural
		// needs 5 distinct ones.
		HashSet<EnumNationality> nations = new HashSet<EnumNationality>();
		int women = 0;
		foreach (KeyValuePair<PitchPosition, List<PlayerEntity>> position in formation.Players)
		{
			foreach (PlayerEntity player in position.Value)
			{
				nations.Add(player.Nationality);
				if (player.Gender == GenderType.Female)
				{
					women++;
				}
				// Any 5-star player unlocks the achievement of the line they stand on; keys
				// outside the five listed positions unlock nothing.
				if (player.CurrentStars >= 5)
				{
					switch (position.Key)
					{
						case PitchPosition.Goalkeeping: UnlockAchievement(AchievementType.GoldenGloves); break;
						case PitchPosition.Defending: UnlockAchievement(AchievementType.TheIronKeep); break;
						case PitchPosition.MidFieldDefending: UnlockAchievement(AchievementType.UltimateEndurance); break;
						case PitchPosition.MidFieldOffense: UnlockAchievement(AchievementType.QuickAndDangerous); break;
						case PitchPosition.Offense: UnlockAchievement(AchievementType.StrikeTeamAlpha); break;
					}
				}
			}
		}
		// Both counts cover every player in every line of the selected formation.
		Reach(AchievementType.Multicultural, nations.Count);
		Reach(AchievementType.GirlPower, women);
	}
}
