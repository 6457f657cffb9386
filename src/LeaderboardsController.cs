/*
 * Fills the local leaderboard rows from a JSON array saved in preferences. Each element becomes an
 * LBScore, shown as a match label and a "player - opponent" score. When nothing is saved, every
 * score row shows "-".
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class LeaderboardsController : MonoBehaviour
{
    public tk2dSprite Background;
	public tk2dTextMesh[] Matches;
	public tk2dTextMesh[] Scores;
	
	
	// Use this for initialization
	void Start ()
	{
		LoadLocalLeaderboards();
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	public void LoadLocalLeaderboards()
	{
		string serialized = SaveLoadManager.Instance.GetString("PlayerPrefsLocalLeaderboardsScores", string.Empty);
		List<LBScore> leaderboards = new List<LBScore>();
		
		if(!string.IsNullOrEmpty(serialized))
		{
			ArrayList desList = MiniJSON.JsonDecode(serialized) as ArrayList;
			
			for (int counter = 0; counter < desList.Count; counter++)
			{
				// Row counter of the decoded list maps directly to the Matches and Scores arrays.
				leaderboards.Add(new LBScore(desList[counter] as Hashtable));

				Matches[counter].text = leaderboards[counter].Match.ToString();
				Scores[counter].text = String.Format("{0} - {1}",leaderboards[counter].PlayerScore.ToString(),leaderboards[counter].OpponentScore.ToString());
			}
		}
		else
		{
			for(int counter=0 ; counter<Scores.Length ; counter++)
			{
				Scores[counter].text = "-";
			}
		}
	}

}
