/*
 * Holds the static level catalogues: regular levels keyed by ID, plus a PVP level and tournament
 * levels that come from a second data set. Each set has its own JSONFileDataManager, so loaded
 * text comes from memory, saved storage or bundled defaults, and Store only saves text without
 * reparsing it. The lookups read dictionaries that stay null until LoadData or LoadPVPData has
 * run, and each load replaces the previous dictionary. The load-locally variants bypass the
 * managers and parse the bundled files directly.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;

public static class MapsData
{
	private static Dictionary<int, MapDataEntity> MapsDictionary;
    /// <summary>
    /// Set from element 0 of the PVP data on each LoadPVPData call.
    /// </summary>
    public static MapDataEntity PVPMapDataEntity;

    /// <summary>
    /// Keys are each level's ID minus one, as set in loadPVPDataFromString.
    /// </summary>
    private static Dictionary<int, MapDataEntity> TournamentMapsDictionary;

    private static JSONFileDataManager DataManager = new JSONFileDataManager("all_levels_data");

    private static JSONFileDataManager PVPDataManager = new JSONFileDataManager("pvp_levels_data");

    public static void LoadData(Action callback = null)
    {        
        string jsonString = DataManager.Load();
        loadDataFromString(jsonString);
        
        if(callback != null)
        {
            callback();
        }
    }

    public static void StoreData(string data)
    {
        DataManager.Store(data);
    }

    public static void LoadPVPData(Action callback = null)
    {
        string jsonString = PVPDataManager.Load();
        loadPVPDataFromString(jsonString);
        
        if(callback != null)
        {
            callback();
        }
    }

    public static void StorePVPData(string data)
    {
        PVPDataManager.Store(data);
    }

    private static void loadDataLocally()
    {
        // Reads the bundled file directly, so the cache and saved data are neither used nor
        // updated.
        Debug.LogError("MapsData load locally");
        string jsonString = Resources.Load<TextAsset>("DefaultJsonFiles/all_levels_data").text;
        loadDataFromString(jsonString);
    }

    private static void loadDataFromString(string json)
    {
        MapsDictionary = new Dictionary<int, MapDataEntity>();
        ArrayList members = MiniJSON.JsonDecode(json) as ArrayList;
        // Set to the element count minus one, so 12 levels give 11.
        ParametersManager.Instance.StadiumsCount = members.Count-1;
        for (int i = 0; i < members.Count; i++)
        {
            MapDataEntity entity = MapDataEntity.CreateFromJSON(members[i] as Hashtable);
            // Duplicate level IDs make Dictionary.Add throw.
            MapsDictionary.Add(entity.ID, entity);
        }
    }

    private static void loadPVPDataLocally()
    {
        Debug.LogError("PVPMapsData load locally");
        string jsonString = Resources.Load<TextAsset>("DefaultJsonFiles/pvp_levels_data").text;
        loadPVPDataFromString(jsonString);
    }

    private static void loadPVPDataFromString(string json)
    {
        ArrayList members = MiniJSON.JsonDecode(json) as ArrayList;
        // The first element is taken as the PVP level, so the array must not be empty.
        PVPMapDataEntity = MapDataEntity.CreateFromJSON(members[0] as Hashtable);
        TournamentMapsDictionary = new Dictionary<int, MapDataEntity>();
        for (int i = 1; i < members.Count; i++)
        {
            MapDataEntity entity = MapDataEntity.CreateFromJSON(members[i] as Hashtable);
            // Local id for pvp maps should start from 0 [0..7]
            // But for DB level IDs should start from 1 because level with ID = 0 is single player map
            TournamentMapsDictionary.Add(entity.ID - 1, entity);
        }
    }

	public static Dictionary<int, MapDataEntity>GetAllLevels()
	{
		return MapsDictionary;
	}
	
	public static MapDataEntity GetLevel(int id)
	{
		// Throws KeyNotFoundException for an unknown ID.
		return MapsDictionary[id];
	}

    public static Dictionary<int, MapDataEntity>GetTournamentLevels()
    {
        return TournamentMapsDictionary;
    }

    public static MapDataEntity GetTournamentLevel(int id)
    {
        // Expects the shifted key, for example 0 for the level whose ID is 1.
        return TournamentMapsDictionary[id];
    }

    /// <summary>
    /// Builds a hard-coded PVP level with ID -1, a single win objective, and fixed coin and XP
    /// rewards; its reward Pools slots stay null and ForcedPool is null.
    /// </summary>
    private static void CreatePVPMapDataEntity()
    {
        PVPMapDataEntity = new MapDataEntity();

        PVPMapDataEntity.ID = -1;
        PVPMapDataEntity.EnergyCost = 0;
        PVPMapDataEntity.StadiumType = 0;
        PVPMapDataEntity.StadiumColor = Color.white;
        PVPMapDataEntity.Weather = 0;
        PVPMapDataEntity.PPMovesPattern_AIRival = 10;
        PVPMapDataEntity.PPGenerateRatio_Player = 10;
        PVPMapDataEntity.MatchTime = 10;
        PVPMapDataEntity.Requirements = new List<MapRequirementEntity>();
        PVPMapDataEntity.PlayingFieldType = EnumPlayingField.Grass;

        MapObjectiveEntity listMapObjectiveEntity = new MapObjectiveEntity();
        listMapObjectiveEntity.ObjectiveType = EnumObjectives.WinTheMatch;
        PVPMapDataEntity.Objectives = new List<MapObjectiveEntity>();
        PVPMapDataEntity.Objectives.Add(listMapObjectiveEntity);

        PVPMapDataEntity.Rewards = new MapRewardEntity();
        PVPMapDataEntity.Rewards.CoinsParticipate = 10;
        PVPMapDataEntity.Rewards.CoinsVictory = 30;
        PVPMapDataEntity.Rewards.XpCleanSheet = 5;
        PVPMapDataEntity.Rewards.XpParticipate = 5;
        PVPMapDataEntity.Rewards.XpScoredGoal = 5;
        PVPMapDataEntity.Rewards.XpVictory = 20;
        PVPMapDataEntity.Rewards.ForcedPool = null;
    }
}
