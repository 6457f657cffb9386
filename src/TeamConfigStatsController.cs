/*
 * Sums every stat of every player in the selected formation's five pitch positions into per-stat
 * totals and one overall rating, and writes them to text meshes. It also switches between the
 * detailed and overall panels. Each Initialize rebuilds the totals from zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class TeamConfigStatsController : MonoBehaviour
{
	public tk2dTextMesh[] TeamConfigStatsTexts;
	public tk2dTextMesh TeamSkillRatingText;

	public GameObject DetailedStats;

	public GameObject OverallStats;

	private bool isDetailsShown;

	void Start()
	{
	}

	void Update()
	{
	}

	public void Initialize()
	{
		int teamSkillRating = 0;
		Dictionary <PlayerStats, int> teamConfigStats = new Dictionary<PlayerStats, int>();
		
		// Keys are created for enum values 0 to 5. A player stat outside these would make the +=
		// below throw KeyNotFoundException.
		for (int i = 0; i < 6; ++i)
		{
			teamConfigStats.Add((PlayerStats)i, 0);
		}
		
		for (int currentPitchPosition = 0; currentPitchPosition < 5; ++currentPitchPosition)
		{
			foreach (PlayerEntity entity in FormationManager.Instance.GetSelectedFormation.Players[(PitchPosition)currentPitchPosition])
			{
				foreach (KeyValuePair<PlayerStats, int> stat in entity.Stats)
				{
					teamConfigStats[stat.Key] += stat.Value;
					// The rating is the sum of all stats of all players. For example, two players
					// whose stats total 40 and 55 give 95.
					teamSkillRating += stat.Value;
				}
			}
		}
		
		for (int i = 0; i < TeamConfigStatsTexts.Length; ++i)
		{
			// Text i shows the stat chosen by ItemIndexToPlayerStats, so the texts must follow
			// that order.
			TeamConfigStatsTexts[i].text = teamConfigStats[ItemIndexToPlayerStats(i)].ToString();
		}
		
		TeamSkillRatingText.text = string.Format("{0} {1}", Localization.instance.Get("ID_SQUAD_TEAM_SKILL_RATING"), teamSkillRating.ToString());

		// Setting the flag to true and then toggling leaves the detailed panel hidden and the
		// overall panel shown. Clear does the same.
		this.isDetailsShown = true;
		this.ToggleStatsDetails();
	}

	void ToggleStatsDetails()
	{
		this.isDetailsShown = !this.isDetailsShown;

		if(this.isDetailsShown)
		{
			this.DetailedStats.SetActive(true);
			this.OverallStats.SetActive(false);
		}
		else
		{
			this.DetailedStats.SetActive(false);
			this.OverallStats.SetActive(true);
		}
	}

	public void Clear()
	{	
		this.isDetailsShown = true;
		this.ToggleStatsDetails();
		this.TeamSkillRatingText.text = Localization.instance.Get("ID_SQUAD_TEAM_SKILL_RATING");
	}
	
	PlayerStats ItemIndexToPlayerStats(int index)
	{
		switch (index)
		{
		case 0:
			return PlayerStats.Stamina;
		case 1:
			return PlayerStats.MidFieldDefense;
		case 2:
			return PlayerStats.MidFieldOffense;
		case 3:
			return PlayerStats.Defense;
		case 4:
			return PlayerStats.Offense;
		case 5:
			return PlayerStats.Goalkeeping;
		default:
			return PlayerStats.Stamina;
		}
	}
	
	/// <summary>
	/// This is the inverse of ItemIndexToPlayerStats, and unknown stats map to index 0.
	/// </summary>
	int PlayerStatsToItemIndex(PlayerStats stat)
	{
		switch (stat)
		{
		case PlayerStats.Stamina:
			return 0;
		case PlayerStats.MidFieldDefense:
			return 1;
		case PlayerStats.MidFieldOffense:
			return 2;
		case PlayerStats.Defense:
			return 3;
		case PlayerStats.Offense:
			return 4;
		case PlayerStats.Goalkeeping:
			return 5;
		default:
			return 0;
		}
	}
}
