/*
 * Loads name lists for each nationality from the saved "nationalities_names_data" text into a
 * static dictionary and answers lookups by nationality. LoadData must run before
 * GetNationalityData is called. StoreData only saves text; a later LoadData rebuilds the
 * dictionary.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;

public class NationalitiesNamesData
{
    private static Dictionary<EnumNationality, NationalityDataEntity> NationalitiesDictionary;
    private static JSONFileDataManager DataManager = new JSONFileDataManager("nationalities_names_data");
    public NationalitiesNamesData()
	{}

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

    private static void loadDataFromString(string json)
    {
        // Rebuilt from scratch on each load.
        NationalitiesDictionary = new Dictionary<EnumNationality, NationalityDataEntity>();
		ArrayList members = MiniJSON.JsonDecode(json) as ArrayList;
		for (int i = 0; i < members.Count; i++)
		{            
            NationalityDataEntity entity = NationalityDataEntity.CreateFromJSON(members[i] as Hashtable);
			// Two entries that map to the same nationality make Add throw.
			NationalitiesDictionary.Add(entity.Nationality, entity);
		}
    }
    
	public static NationalityDataEntity GetNationalityData(EnumNationality nationality)
	{        
		// Throws KeyNotFoundException for a nationality that is not in the data.
		return NationalitiesDictionary[nationality];
	}
}
