/*
 * Keeps opponent records keyed by level ID in a static dictionary that is filled from the JSON
 * text returned by JSONFileDataManager. LoadData must run before SetOpponents or any getter,
 * because only loadDataFromString creates the dictionary. Each getter indexes the dictionary
 * directly, so an unknown level ID throws KeyNotFoundException.
 */
using System.Collections;
using System.Collections.Generic;

public class OpponentsData
{
	private static Dictionary<int, OpponentDataEntity> OpponentsDictionary;
	
	private static JSONFileDataManager DataManager = new JSONFileDataManager("all_opponents_data");

	/// <summary>
	/// The callback runs synchronously, after parsing has finished.
	/// </summary>
	public static  void LoadData(System.Action callback = null)
	{
		string text = DataManager.Load();
		
		loadDataFromString(text);
		
		if(callback != null)
		{
			callback();
		}
	}
	
	/// <summary>
	/// Only writes the text; the in-memory dictionary stays as it is until LoadData runs again.
	/// </summary>
	public static void StoreData(string data)
	{		
		DataManager.Store(data);
	}
	
	/// <summary>
	/// Replaces the record for an existing ID or adds a new one.
	/// </summary>
	public static void SetOpponents(int id, OpponentDataEntity ode)
	{
		if(OpponentsDictionary.ContainsKey(id))
		{
			OpponentsDictionary[id] = ode;
		}
		else
		{
			OpponentsDictionary.Add(id, ode);
		}
	}
	
	private static void loadDataFromString(string json)
	{
		// Recreated on every load, which discards entries added through SetOpponents.
		OpponentsDictionary = new Dictionary<int, OpponentDataEntity>();
		
		ArrayList list = MiniJSON.JsonDecode(json) as ArrayList;
		
		for(int i = 0; i < list.Count; i ++)
		{
			OpponentDataEntity op = OpponentDataEntity.CreateFromJSON(list[i] as Hashtable);
			
			// Add throws if two records share a RivalTeam_ID.
			OpponentsDictionary.Add(op.ID, op);
		}
	}
	
	public static Formation GetOpponentsFormation(int levelID)
	{
		// Hands out the result of Formation.CloneFormation rather than the stored formation
		// object.
		return Formation.CloneFormation(OpponentsDictionary[levelID].OpponentsFormation);
	}
	
	public static float GetAIPowerPerLevel(int levelID)
	{
		return OpponentsDictionary[levelID].AIPowerPerLevel;
	}
	
	public static float GetAIGKPowerPerLevel(int levelID)
	{
		return OpponentsDictionary[levelID].AIGKPowerPerLevel;
	}
}
