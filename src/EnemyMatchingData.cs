/*
 * Loads the saved AI matching table through a shared JSONFileDataManager, decodes it into a static
 * dictionary from entry id to weighted options, and answers lookups by id. LoadData must run
 * before EnemyTeamMatchingMatrix is called, because the dictionary stays null until then.
 * StoreData only saves new text and does not rebuild the dictionary; a later LoadData does that.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;

public class EnemyMatchingData
{
    private static JSONFileDataManager DataManager = new JSONFileDataManager("ai_matching_data");
    /// <summary>
    /// Filled only by loadDataFromString; each list holds (option index, probability) pairs.
    /// </summary>
    private static Dictionary<int, List<IntAndFloat>> enemyTeamMatchingMatrix = null;
    public EnemyMatchingData()
    { }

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
        // Replaced on every load, so a reload discards earlier entries rather than merging with
        // them.
        enemyTeamMatchingMatrix = new Dictionary<int, List<IntAndFloat>>();
        ArrayList members = MiniJSON.JsonDecode(json) as ArrayList;
        
        for (int i = 0; i < members.Count; i++)
        {
            Hashtable member = members[i] as Hashtable;
            int matching = int.Parse(member["id"].ToString());
            List<IntAndFloat> list = new List<IntAndFloat>();
            // Reads one "<index>_pp" column for each enum value in the inclusive range; for
            // example, index 2 reads the key "2_pp".
            for(int j = (int)EnumEnemyMatchings.Standard_3_4_3; j <= (int)EnumEnemyMatchings.Tournament_4_4_2; j++)
            {
                string key = string.Format("{0}_pp", j.ToString());
                int pp = int.Parse(member[key].ToString());
                // Converts a percent to a fraction, so a stored 25 becomes 0.25; the check below
                // drops zero or negative values.
                float chance = ((float)pp)/100.0f;
                if (pp > 0)
                {
                    list.Add(new IntAndFloat(j, chance));
                }
            }
            // A repeated id makes Dictionary.Add throw.
            enemyTeamMatchingMatrix.Add(matching, list);
        }
    }

    public static List<IntAndFloat> EnemyTeamMatchingMatrix(int id)
    {
        // Throws KeyNotFoundException for an id that is not in the loaded data.
        return enemyTeamMatchingMatrix[id];
    }
}
