/*
 * Parses one reward item into a type plus raw parameter text, and returns null when the type is
 * empty.
 */
using System.Collections;
using System;
using UnityEngine;

public class MapRewardPoolDataEntity
{
    public EnumRewards Type;
    public string Param;
    public MapRewardPoolDataEntity()
    {
    }
    
    public MapRewardPoolDataEntity(EnumRewards rewardType, string param)
    {
        Type = rewardType;
        Param = param;
    }

    public static MapRewardPoolDataEntity CreateFromJSON(Hashtable poolEntityData)
    {
        MapRewardPoolDataEntity ret = new MapRewardPoolDataEntity();
        // MapRewardPoolEntity skips a null result.
        string strType = poolEntityData["Type"].ToString();

        if (string.IsNullOrEmpty(strType))
            return null;

        // The type text is converted by GameGlobals.IDToRewardType, while Param is kept as
        // unparsed text.
        ret.Type = GameGlobals.IDToRewardType(strType);
        ret.Param = poolEntityData["Param"].ToString();
        
        return ret;
    }
}
