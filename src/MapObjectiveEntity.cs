/*
 * Parses one level objective, made of a type and a numeric parameter, and returns null for entries
 * with an empty type.
 */
using System.Collections;
using UnityEngine;

public class MapObjectiveEntity
{
    public EnumObjectives ObjectiveType;
    public int ObjectiveParam;
    public bool isPassed;
	public MapObjectiveEntity()
	{
	}
    
    public MapObjectiveEntity(EnumObjectives objectiveType, int objectiveParam)
    {
        ObjectiveType = objectiveType;
        ObjectiveParam = objectiveParam;
    }

    public static MapObjectiveEntity CreateFromJSON(Hashtable mapObjectiveEntityData)
    {
        MapObjectiveEntity ret = new MapObjectiveEntity();
        // Both keys must exist, because a missing key yields null and ToString throws.
        string strType = mapObjectiveEntityData["Objective_Type"].ToString();

        // A null result tells MapDataEntity to skip this entry.
        if (string.IsNullOrEmpty(strType))
            return null;
        
        string strParam = mapObjectiveEntityData["Objective_Param"].ToString();

        ret.ObjectiveType = (EnumObjectives)(int.Parse(strType));

        // An empty parameter string becomes 0 instead of causing a parse error.
        ret.ObjectiveParam = string.IsNullOrEmpty(strParam) ? 0 : int.Parse(strParam);
        ret.isPassed = false;

        return ret;
    }
}
