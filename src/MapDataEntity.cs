/*
 * Parses one level definition from a decoded JSON hashtable into stadium, timing, requirement,
 * objective and reward data. Scalar fields are optional and keep their defaults when absent,
 * except MatchTime, which falls back to 10. The Requirements and Objectives arrays and the Rewards
 * object are required. Each is handed to its own entity parser, and a null result from a parser
 * marks an entry to skip.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;

public class MapDataEntity
{
	public int ID;
	public int EnergyCost;
	public int StadiumType;
	public EnumPlayingField PlayingFieldType;
	public Color StadiumColor;
	public int PPMovesPattern_AIRival;
	public int PPGenerateRatio_Player;
    public int MatchTime;
    /// <summary>
    /// Both dates stay at default(DateTime) when the JSON gives none.
    /// </summary>
    public DateTime  StartDate;
    public DateTime  FinishDate;
    public int Weather;
	public List<MapRequirementEntity> Requirements;
	public List<MapObjectiveEntity> Objectives;
	public MapRewardEntity Rewards;
	public MapDataEntity()
	{
	}

	public static MapDataEntity CreateFromJSON(Hashtable mapEntityData)
	{
		MapDataEntity ret = new MapDataEntity();

        if (mapEntityData.ContainsKey("Level_ID"))
        {
            ret.ID = int.Parse(mapEntityData["Level_ID"].ToString());
        }
        
        if (mapEntityData.ContainsKey("EnergyCost"))
        {
            ret.EnergyCost = int.Parse(mapEntityData["EnergyCost"].ToString());
        }
        
        if (mapEntityData.ContainsKey("Stadium_Type"))
        {
            ret.StadiumType = int.Parse(mapEntityData["Stadium_Type"].ToString());
        }

        if (mapEntityData.ContainsKey("Playing_Field_Type"))
        {
            // The stored integer is cast to the enum without a range check.
            ret.PlayingFieldType = (EnumPlayingField)(int.Parse(mapEntityData["Playing_Field_Type"].ToString()));
        }

        if (mapEntityData.ContainsKey("Stadium_Color"))
        {
            string strColor = mapEntityData["Stadium_Color"].ToString();
            // Trim removes '#' from both ends, so "#FF8800" becomes "FF8800" before conversion.
            strColor = strColor.Trim(new char[] { '#' });
            ret.StadiumColor = Utils.HexToColor(strColor);
        }

        if (mapEntityData.ContainsKey("Weather"))
        {
            ret.Weather = int.Parse(mapEntityData["Weather"].ToString());
        }
        
        if (mapEntityData.ContainsKey("PPMovesPattern_AIRival"))
        {
            ret.PPMovesPattern_AIRival = int.Parse(mapEntityData["PPMovesPattern_AIRival"].ToString());
        }

        if (mapEntityData.ContainsKey("PPGenerateRatio_Player"))
        {
            ret.PPGenerateRatio_Player = int.Parse(mapEntityData["PPGenerateRatio_Player"].ToString());
        }
        if (mapEntityData.ContainsKey("MatchTime"))
        {
            ret.MatchTime = int.Parse(mapEntityData["MatchTime"].ToString());
        }
		else
		{
            // The error is logged only in debug builds, while the fallback applies in every build.
            if (GameGlobals.IsDebugBuild)
            {
                Debug.LogError("no match time specified");
            }
			ret.MatchTime = 10; // set some default if none specified in JSON
		}

        if (mapEntityData.ContainsKey("StartDate"))
        {
            // DateTime.Parse uses the current culture, so the date text must match that culture's
            // format.
            ret.StartDate = DateTime.Parse(mapEntityData["StartDate"].ToString());
        }
        if (mapEntityData.ContainsKey("FinishDate"))
        {
            ret.FinishDate = DateTime.Parse(mapEntityData["FinishDate"].ToString());
        }

		// A missing or non-array Requirements value gives null, which throws on Count.
		ArrayList requirements = mapEntityData["Requirements"] as ArrayList;
		ret.Requirements = new List<MapRequirementEntity>();
		for (int i = 0; i < requirements.Count; i++)
		{
            MapRequirementEntity entity = MapRequirementEntity.CreateFromJSON(requirements[i] as Hashtable);
            // Entries with an empty Requirement_Type come back null and are left out.
            if (entity != null)
            {
			    ret.Requirements.Add(entity);
            }
		}

        ArrayList objectives = mapEntityData["Objectives"] as ArrayList;
		ret.Objectives = new List<MapObjectiveEntity>();
        for (int i = 0; i < objectives.Count; i++)
        {
            MapObjectiveEntity entity = MapObjectiveEntity.CreateFromJSON(objectives[i] as Hashtable);
            if (entity != null)
            {
			    ret.Objectives.Add(entity);
            }
        }

        // A missing Rewards object passes null on to MapRewardEntity.CreateFromJSON.
        ret.Rewards = MapRewardEntity.CreateFromJSON(mapEntityData["Rewards"] as Hashtable);
            
		return ret;
	}

    public override string ToString()
    {
        return "ID = " + ID;
    }
}
