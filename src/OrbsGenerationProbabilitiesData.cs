/*
 * Loads a table of four probabilities per ID from JSON and serves them by ID. Each entry's integer
 * percentages for major, minor, stamina and rest are divided by 100, so 25 becomes 0.25. LoadData
 * must run first, and an unknown ID throws KeyNotFoundException.
 */
using System.Collections;
using System.Collections.Generic;

public class OrbsGenerationProbabilitiesData
{

	private static Dictionary<int, float[]> orbGenerationProbabilities;
	
	private static JSONFileDataManager DataManager = new JSONFileDataManager("gem_generation_probabilities_data");

	public static  void LoadData(System.Action callback = null)
	{
		string text = DataManager.Load();
		
		loadDataFromString(text);
		
		if(callback != null)
		{
			callback();
		}
	}
	
	public static void StoreData(string data)
	{		
		DataManager.Store(data);
	}
	
	private static void loadDataFromString(string json)
	{
		// Rebuilt from scratch on each load; a duplicate "id" makes Add throw.
		orbGenerationProbabilities = new Dictionary<int, float[]>();
		
		ArrayList list = MiniJSON.JsonDecode(json) as ArrayList;
		
		for(int i = 0; i < list.Count; i ++)
		{

			Hashtable ht = list[i] as Hashtable;
			int gemId = int.Parse(ht["id"].ToString());
			// The index order that callers read is 0 major, 1 minor, 2 stamina, 3 rest.
			float[] gemProbabilities = new float[4];
			// Parsed with int.Parse, so a fractional percentage such as "12.5" throws instead of
			// being read.
			gemProbabilities[0] = int.Parse(ht["major"].ToString()) / 100.0f;
			gemProbabilities[1] = int.Parse(ht["minor"].ToString()) / 100.0f;
			gemProbabilities[2] = int.Parse(ht["stamina"].ToString()) / 100.0f;
			gemProbabilities[3] = int.Parse(ht["rest"].ToString()) / 100.0f;
			orbGenerationProbabilities.Add(gemId, gemProbabilities);
		}
	}
	
	public static float[] OrbGenerationProbabilities(int id)
	{
		// Returns the stored array itself, so a caller that writes to it changes the table.
		return orbGenerationProbabilities[id];
	}
}
