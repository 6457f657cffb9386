/*
 * Parses a weighted reward pool made of an optional Chance integer and a required Data array of
 * reward items.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class MapRewardPoolEntity
{
    public int Chance;
    public List<MapRewardPoolDataEntity> Data;
    public MapRewardPoolEntity()
    {
    }
    
    public static MapRewardPoolEntity CreateFromJSON(Hashtable poolRewardEntityData)
    {
        MapRewardPoolEntity ret = new MapRewardPoolEntity();

        // Chance defaults to 0 when absent.
        if (poolRewardEntityData.ContainsKey("Chance"))
        {
            ret.Chance = int.Parse(poolRewardEntityData["Chance"].ToString());
        }
        ret.Data = new List<MapRewardPoolDataEntity>();
        // A missing or non-array Data value gives null, and Count then throws.
        ArrayList entities = poolRewardEntityData["Data"] as ArrayList;
        for (int i = 0; i < entities.Count; i++)
        {
            MapRewardPoolDataEntity entity = MapRewardPoolDataEntity.CreateFromJSON(entities[i] as Hashtable);
            // Items with an empty type come back null and are dropped, so Data may be shorter than
            // the JSON array.
            if (entity != null)
            {
                ret.Data.Add(entity);
            }
        }
        
        return ret;
    }
}
